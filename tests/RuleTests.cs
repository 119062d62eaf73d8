// The rules the jobs rest on, each through the game's own code in a scene built as the host builds it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class RuleTests
{
	// What the game prints while a direct call runs.
	static string Out(Action call)
	{
		StringWriter w = new StringWriter();
		TextWriter old = Console.Out;
		Console.SetOut(w);
		try { call(); } finally { Console.SetOut(old); }
		return w.ToString();
	}

	static void Score(ScoringControl.e_type type) { ScoringControl.score(type, new Vector3(0, 0, 500)); }
	static int Points { get { return ScoringControl.instance.scoreCount; } }
	static bool Roars() { return Play.Run("screen").Contains(" roar0"); }
	static int Count(string text, string part) { return Regex.Matches(text, Regex.Escape(part)).Count; }

	// The game scene, playing level N.
	static void Game(int level)
	{
		Play.Start(1);
		PlayerPrefs.SetInt("levelLoad", level);
		Play.Run("wait 1");
	}

	[Fact]
	public void TileSeedingPlaysTheStartSequenceThenSkipsTilesInUseAndDoubleStops()
	{
		Game(1);
		CmpTileSet[] lib = Level.level.getTileLib();
		int stopIdx = Array.FindIndex(lib, t => t.isStopTile);
		// Seeding from the two stop tiles and four others, with the last two picks in use.
		List<CmpTileSet> seedable = lib.Where(t => t.isStopTile).Concat(lib.Where(t => !t.isStopTile).Skip(1).Take(4)).ToList();
		LevelData d = new LevelData();
		d.seedVal = 11;
		d.a_tilesAll.AddRange(lib);
		d.a_tilesSeed.AddRange(seedable);
		d.setInitialFixedTileSequence(new int[] { stopIdx, stopIdx, 0 });
		d.init();
		// The start sequence ignores use, stop spacing and seeding: the same stop tile twice, then the unseeded intro.
		ArrayList use = new ArrayList { lib[stopIdx] };
		Assert.Same(lib[stopIdx], d.getNextTileSeeded(use));
		Assert.Same(lib[stopIdx], d.getNextTileSeeded(use));
		Assert.Same(lib[0], d.getNextTileSeeded(use));
		CmpTileSet last = lib[0];
		int stops = 0;
		HashSet<CmpTileSet> picked = new HashSet<CmpTileSet>();
		use.Clear();
		for (int i = 0; i < 300; i++)
		{
			CmpTileSet t = d.getNextTileSeeded(use);
			Assert.Contains(t, seedable);
			Assert.DoesNotContain(t, use.Cast<CmpTileSet>());
			Assert.False(t.isStopTile && last.isStopTile, "two stop tiles in a row at pick " + i);
			if (t.isStopTile) stops++;
			picked.Add(t);
			use.Add(t);
			if (use.Count > 2) use.RemoveAt(0);
			last = t;
		}
		Assert.InRange(stops, 30, 150);
		// Every seedable tile comes up, the last one too.
		Assert.Contains(seedable[seedable.Count - 1], picked);
	}

	[Fact]
	public void LevelGeneratorAddsOneTileAtATimeAndRecyclesTheOldestButNeverTheLast()
	{
		Game(0);
		LevelData lvl = Level.level;
		CmpTileSet[] lib = lvl.getTileLib();
		Func<int> inUse = () => lib.Count(t => t.gameObject.active);
		lvl.init();
		LevelGenerator.instance.reset(lvl);
		Assert.Equal(0, inUse());
		LevelGenerator.update(1, 0);
		CmpTileSet first = lib[0];
		Assert.True(first.gameObject.active);
		Assert.Equal(0, first.transform.position.z);
		Assert.Equal(640, first.length);
		LevelGenerator.update(1, 0);
		Assert.Equal(1, inUse());
		// A far clip adds one tile per call, each at the end of the one before.
		LevelGenerator.update(9000, 0);
		CmpTileSet second = lib.Single(t => t.gameObject.active && t != first);
		Assert.Equal(640, second.transform.position.z);
		LevelGenerator.update(9000, 0);
		CmpTileSet third = lib.Single(t => t.gameObject.active && t != first && t != second);
		Assert.Equal(640 + second.length, third.transform.position.z);
		// The near clip passing the first tile's end frees it; then the next; the last stays.
		LevelGenerator.update(0, 641);
		Assert.False(first.gameObject.active);
		Assert.Equal(2, inUse());
		LevelGenerator.update(0, 640 + second.length);
		Assert.True(second.gameObject.active);
		LevelGenerator.update(0, 100000);
		Assert.False(second.gameObject.active);
		LevelGenerator.update(0, 100000);
		Assert.True(third.gameObject.active);
		Assert.Equal(1, inUse());
		// A freed tile can come back, placed at the new end.
		LevelGenerator.update(9000, 0);
		Assert.Equal(2, inUse());
		Assert.Equal(640 + second.length + third.length, lib.Single(t => t.gameObject.active && t != third).transform.position.z);
	}

	[Fact]
	public void ScoringPaysPointsPerGroupAndCombosAndTheDestroyGoalEndsTheLevel()
	{
		Game(0);
		Level.level.setDestroy(ScoringControl.e_type.tank, 2);
		PlayerPrefs.SetInt("score_0", 10);
		PlayerPrefs.SetInt("trackCountLast_0", 5);
		int s0 = Points;
		Score(ScoringControl.e_type.humanCivilian);
		Assert.Equal(s0 + 50, Points);
		// A tank within 0.3 s of the human is a two-hit combo: its 3000 again, twice, once the window closes.
		Score(ScoringControl.e_type.tank);
		Assert.Equal(s0 + 3050, Points);
		Play.Run("wait 0.5");
		Assert.Equal(s0 + 9050, Points);
		// A hit after the window starts a new chain and pays no combo; one tank of two ends nothing.
		Score(ScoringControl.e_type.humanCop);
		Play.Run("wait 0.5");
		Assert.Equal(s0 + 9100, Points);
		Assert.Equal(-1, PlayerPrefs.GetInt("levelLeave", -1));
		// Level complete saves a higher score as the best and replaces the counts of the run before.
		Level.setLevelComplete(0);
		Assert.Equal(s0 + 9100, PlayerPrefs.GetInt("score_0"));
		Assert.Equal(0, PlayerPrefs.GetInt("trackCountLast_0"));
		Assert.Equal(1, PlayerPrefs.GetInt("trackCountLast_12"));
		PlayerPrefs.SetInt("score_0", 999999);
		// The second tank meets the goal: the run ends as a success with its score; a higher best stays.
		string log = Out(() => Score(ScoringControl.e_type.tank));
		int s = s0 + 12100;
		Assert.Equal(s, Points);
		Assert.Contains("game center: reportScore " + s + " highscores", log);
		Assert.True(Level.gameOverData.success);
		Assert.Equal(s, Level.gameOverData.score);
		Assert.Equal(0, PlayerPrefs.GetInt("levelLeave"));
		Assert.Equal(s, PlayerPrefs.GetInt("gameOverScore"));
		Assert.Equal(999999, PlayerPrefs.GetInt("score_0"));
		Assert.Equal(2, PlayerPrefs.GetInt("trackCountLast_12"));
		Assert.Equal(1, PlayerPrefs.GetInt("trackCountLast_14"));
		Play.Run("wait 4");
		Assert.Equal(0, Scenes.current);
	}

	[Fact]
	public void TheAvoidGoalFailsTheRunOnlyPastItsLimit()
	{
		Game(0);
		Level.level.setAvoid(ScoringControl.e_type.humanCop, 1);
		Score(ScoringControl.e_type.humanCivilian);
		Score(ScoringControl.e_type.humanCop);
		Score(ScoringControl.e_type.humanCivilian);
		Assert.Equal(-1, PlayerPrefs.GetInt("levelLeave", -1));
		Score(ScoringControl.e_type.humanCop);
		Assert.False(Level.gameOverData.success);
		Assert.Equal(0, PlayerPrefs.GetInt("levelLeave", -1));
	}

	[Fact]
	public void TrafficKeepsItsTileCountsLeavesTheBuildingsAloneAndDropsLandWithinSeconds()
	{
		Game(1);
		BulletGenerator.EXIT(); // the street's own fire would end an idle run
		// A dropped surprise is down on the street, or on a car there, within seconds.
		CmpSurprise.init(new Vector3(0, 160, MasterControl.playerPos.z + 100));
		Play.Run("wait 3");
		Assert.InRange(GameObject.Find("Surprise").transform.position.y, 0, 60);
		// With no foot down the traffic damages no building and scores nothing. A tile counts only the
		// cars that drive on it: a car that found no path gives its slot back.
		for (int i = 0; i < 24; i++)
		{
			Play.Run("wait 0.5");
			foreach (CmpTileSet t in Host.objects.Select(g => g.GetComponent<CmpTileSet>()).Where(t => t != null && t.gameObject.active))
				Assert.True(t.num_cars + t.num_carsCop + t.num_tanks + t.num_carsMilitary + t.num_trucks
					<= CarGenerator.instance.m_carsUse.Cast<CmpVehicle>().Count(v => v.tileId == t), t.name + " counts cars it has not got");
		}
		Assert.DoesNotContain(Host.objects, g => g.GetComponent<CmpBuilding>() != null && g.GetComponent<CmpBuilding>().modelStateId != 0);
		Assert.Equal(0, Points);
	}

	[Fact]
	public void TrapsAndBulletsDrainEnergyRoarInTheirWindowAndGainsStopAt100()
	{
		Game(0);
		BulletGenerator.EXIT(); // the street's own fire would add to the counts
		MasterControl m = MasterControl.instance;
		m.health = 50;
		MasterControl.addHealth();
		Assert.Equal(75, m.health);
		MasterControl.addHealth();
		MasterControl.addHealth();
		Assert.Equal(100, m.health);
		MasterControl.hitTrap(Vector3.zero, true);
		Assert.Equal(75, m.health);
		MasterControl.hitTrap(Vector3.zero, false);
		Assert.Equal(60, m.health);
		Assert.True(Roars());
		// A fresh window: four strong hits count 8 and do not roar, one weak hit more does.
		Play.Run("wait 4.5");
		Assert.False(Roars());
		m.health = 60;
		for (int i = 0; i < 4; i++) MasterControl.hitBullet(Vector3.zero, true);
		Assert.Equal(50, m.health, 3);
		Assert.False(Roars());
		MasterControl.hitBullet(Vector3.zero, false);
		Assert.Equal(49.7f, m.health, 3);
		Assert.True(Roars());
		// Hits in two windows are not added up: 5 + 5 weak hits, 4.5 s apart, do not roar.
		Play.Run("wait 4.5");
		for (int i = 0; i < 5; i++) MasterControl.hitBullet(Vector3.zero, false);
		Play.Run("wait 4.5");
		for (int i = 0; i < 5; i++) MasterControl.hitBullet(Vector3.zero, false);
		Assert.False(Roars());
		m.health = 0.2f;
		MasterControl.hitBullet(Vector3.zero, true);
		Assert.Equal(0, m.health);
	}

	[Fact]
	public void MenuOpensTitleOrTheLeftLevelsGameOverScreen()
	{
		Play.Start(0);
		string title = Play.Run("wait 2\nscreen");
		Assert.Contains("sprite titleBkgArt_1", title);
		PlayerPrefs.SetInt("levelLeave", 0);
		Play.Start(0, restart: true);
		Assert.Contains("sprite titleBkgArt_1", Play.Run("wait 2\nscreen"));
		Assert.Equal(-1, PlayerPrefs.GetInt("levelLeave"));
		Assert.Equal(0, PlayerPrefs.GetInt("numPlayed"));
		PlayerPrefs.SetInt("levelLeave", 2);
		PlayerPrefs.SetInt("score_2", 123456);
		Play.Start(0, restart: true);
		string over = Play.Run("wait 2\nscreen");
		Assert.Contains("sprite gameOverBkg_1", over);
		Assert.DoesNotContain("titleBkgArt_1", over);
		Assert.Contains("text \"TIME TRIAL\"", over);
		Assert.Contains("text \"BEST $ 123,456\"", over);
		Assert.Equal(2, Level.level.levelNum);
		Assert.Equal(-1, PlayerPrefs.GetInt("levelLeave"));
		Assert.Equal(1, PlayerPrefs.GetInt("numPlayed"));
		// Read once: the next start opens the title again.
		Play.Start(0, restart: true);
		Assert.Contains("sprite titleBkgArt_1", Play.Run("wait 2\nscreen"));
	}

	[Fact]
	public void ComboAchievementsAreReportedOnceEach()
	{
		Game(0);
		string log = Out(() => { for (int i = 0; i < 30; i++) Score(ScoringControl.e_type.humanCivilian); });
		Assert.True(ScoringControl.instance.AchievementsCheckMultiply24());
		Play.Run("wait 0.5");
		log += Out(() => { for (int i = 0; i < 30; i++) Score(ScoringControl.e_type.humanCivilian); });
		Assert.Equal(1, Count(log, "game center: reportAchievement multiply16 100"));
		Assert.Equal(1, Count(log, "game center: reportAchievement multiply24 100"));
		Assert.Equal(2, Count(log, "game center: reportAchievement"));
	}

	[Fact]
	public void BriefingShowsTheBestScoreWithCommasInHelpMode()
	{
		Play.Start(0);
		PlayerPrefs.SetInt("score_1", 123456);
		JobTests.TapSprite(Play.Run("wait 3\nscreen"), "titleStart_1");
		string brief = Play.Run("wait 1.5\nscreen");
		Assert.Contains("text \"HOW TO PLAY\"", brief);
		Assert.Contains("text \"$ 123,456\"", brief);
	}

	[Fact]
	public void SpriteQuadsFollowTheirClientAndUvAnimationsStepAtTheirRate()
	{
		Game(0);
		LinkedSpriteManager m = new GameObject("sprites").AddComponent<LinkedSpriteManager>();
		Mesh mesh = m.GetComponent<MeshFilter>().mesh;
		GameObject client = new GameObject("client");
		client.transform.position = new Vector3(10, 0, 20);
		Sprite s = m.AddSprite(client, 4, 2, new Vector2(0.5f, 0.5f), new Vector2(0.25f, 0.25f), false, SpriteManager.SPRITE_PLANE.XZ, 0);
		Play.Run("wait 0.04");
		Assert.Equal(new[] { new Vector3(8, 0, 21), new Vector3(8, 0, 19), new Vector3(12, 0, 19), new Vector3(12, 0, 21) }, mesh.vertices);
		Assert.Equal(new[] { new Vector2(0.5f, 0.75f), new Vector2(0.5f, 0.5f), new Vector2(0.75f, 0.5f), new Vector2(0.75f, 0.75f) }, mesh.uv);
		client.transform.position = new Vector3(0, 5, 100);
		Play.Run("wait 0.04");
		Assert.Equal(new Vector3(-2, 5, 101), mesh.vertices[0]);
		Assert.Equal(new Vector3(2, 5, 99), mesh.vertices[2]);
		// Hidden, the quad collapses and stays put.
		s.hidden = true;
		client.transform.position = new Vector3(50, 0, 0);
		Play.Run("wait 0.04");
		Assert.All(mesh.vertices, p => Assert.Equal(Vector3.zero, p));
		// Three cells of a 2 x 2 sheet at 10 fps, repeated once.
		UVAnimation a = new UVAnimation();
		a.name = "walk";
		a.loopCycles = 1;
		a.BuildUVAnim(new Vector2(0, 0.75f), new Vector2(0.25f, 0.25f), 2, 2, 3, 10);
		s.AddAnimation(a);
		s.PlayAnim("walk");
		s.PauseAnim();
		Func<Vector2> cell = () => { Play.Run("wait 0.04"); return mesh.uv[1]; };
		Assert.Equal(new Vector2(0, 0.75f), cell());
		Assert.True(s.StepAnim(0.05f));
		Assert.Equal(new Vector2(0, 0.75f), cell());
		Assert.True(s.StepAnim(0.06f));
		Assert.Equal(new Vector2(0.25f, 0.75f), cell());
		Assert.True(s.StepAnim(0.1f));
		Assert.Equal(new Vector2(0, 0.5f), cell());
		Assert.True(s.StepAnim(0.1f));
		Assert.Equal(new Vector2(0, 0.75f), cell());
		Assert.True(s.StepAnim(0.2f));
		Assert.False(s.StepAnim(0.1f));
		Assert.Equal(new Vector2(0, 0.5f), cell());
		// Played by the manager, it runs out in 6 cells and holds the last one.
		s.PlayAnim("walk");
		Play.Run("wait 0.1");
		Assert.Equal(new Vector2(0.25f, 0.75f), cell());
		Play.Run("wait 1");
		Assert.Equal(new Vector2(0, 0.5f), cell());
	}

	[Fact]
	public void InputEventsFollowTheFirstFingerOnly()
	{
		Play.Start(0);
		Play.Run("wait 0.5");
		List<string> events = new List<string>();
		InputIOS.fnDelegateMouseEvent click = f => events.Add("click " + f.pos.x + " " + f.pos.y);
		InputIOS.fnDelegateMouseEvent release = f => events.Add("release");
		InputIOS.registerEventClick(click);
		InputIOS.registerEventRelease(release);
		try
		{
			Play.Run("down 1 500 500\nwait 0.2\nup 1\nwait 0.2");
			Assert.Empty(events);
			Play.Run("down 0 100 200\nwait 0.2\nmove 0 150 250\nwait 0.2");
			Assert.Equal(new[] { "click 100 200" }, events);
			Play.Run("up 0\nwait 0.2");
			Assert.Equal(new[] { "click 100 200", "release" }, events);
			InputIOS.removeEvent(click);
			InputIOS.removeEvent(release);
			Play.Tap(100, 200);
			Assert.Equal(2, events.Count);
		}
		finally { InputIOS.removeEvent(click); InputIOS.removeEvent(release); }
	}

	[Fact]
	public void TrapsTrainsAndHelicoptersGoOffUnderTheFeet()
	{
		Game(1);
		BulletGenerator.EXIT(); // the street's own fire would drain energy too
		MasterControl m = MasterControl.instance;
		Transform foot = m._Feet0.transform;
		Func<ScoringControl.e_type, int> hits = t => Convert.ToInt32(ScoringControl.instance.a_typeHitCount[t]);
		// Lifts and plants both feet; a camera shake while planting makes a kick instead, so then it plants again.
		Action plant = () =>
		{
			for (int i = 0; i < 10 && (i == 0 || m._Feet0.switchMode != CmpFeet.e_switchModes.stomp); i++)
				Play.Run("up 0\nup 1\nwait 1.2\ndown 0 200 300\ndown 1 440 300\nwait 0.3");
			Assert.Equal(CmpFeet.e_switchModes.stomp, m._Feet0.switchMode);
		};
		plant();
		// A trap laid under the foot goes off on the next frame and hides, ready for another. The frame
		// drains 1/30 more; a passer-by squashed under the foot in it gives 0.3 back.
		CmpTrap trap = LevelGenerator.instance.traps[0];
		for (int i = 0; i < 2; i++)
		{
			float h = m.health;
			trap.init(foot.position);
			Play.Run("wait 0.034");
			Assert.InRange(h - m.health, 24, 25.04f);
			Assert.True(trap.isHidden);
			Play.Run("wait 0.034");
		}
		// The train of a static node, brought under the foot, explodes once, stomped on again or not.
		CmpNodeStatic node = Host.objects.Single(g => g.name == "train0(Clone)").transform.parent.GetComponent<CmpNodeStatic>();
		node.init(1, null);
		node.transform.position = foot.position;
		Play.Run("wait 0.1");
		Assert.Equal(1, hits(ScoringControl.e_type.train));
		plant();
		Assert.Equal(1, hits(ScoringControl.e_type.train));
		// A flying helicopter counts a hit per contact: moved onto the foot for a frame, then aside (for 3 s
		// after the 15th, which do nothing yet). The 16th brings it down, and it scores once.
		CmpHelicopter heli = Host.objects.Single(g => g.name == "heli0(Clone)").GetComponent<CmpHelicopter>();
		node = heli.transform.parent.GetComponent<CmpNodeStatic>();
		CmpTileSet tile = node.transform.parent.GetComponent<CmpTileSet>();
		tile.max_helicopters = 1;
		node.init(1, tile);
		for (int i = 0; i < 16; i++)
		{
			node.transform.position = foot.position + new Vector3(1000, 0, 0);
			Play.Run(i == 15 ? "wait 3" : "wait 0.034");
			Assert.False(heli.isDestoyed);
			node.transform.position = foot.position - new Vector3(heli.transform.localPosition.x, 0, 0); // it sways sideways
			Play.Run("wait 0.034");
		}
		Play.Run("wait 3");
		Assert.True(heli.isDestoyed);
		Assert.Equal(1, hits(ScoringControl.e_type.helicopter));
	}

	static Transform Copy(Transform t, string name, Transform parent)
	{
		GameObject g = (GameObject)UnityEngine.Object.Instantiate(t.gameObject);
		g.name = name;
		g.transform.parent = parent;
		return g.transform;
	}

	[Fact]
	public void AKilledCopStopsShootingFromCoverAndARecycledCivilianFleesAgain()
	{
		Game(0);
		HumanGenerator.EXIT(); // only the humans of this test move, on the sidewalk, with the traffic stopped
		CarGenerator.EXIT();
		CmpTileSet tile = Level.level.getTileLib()[0];
		Func<CmpHuman.e_type, CmpHuman> pick = type => Host.objects.Select(g => g.GetComponent<CmpHuman>()).Where(h => h != null).OrderBy(h => h.gameObject.active).First(h => h.type == type);
		// A cop at the end of its path shoots from cover; killed, its gun is not heard again.
		CmpHuman cop = pick(CmpHuman.e_type.cop);
		float z = MasterControl.playerPos.z + 150;
		cop.spawnNewLife();
		cop.initWalking(tile, new[] { new Vector2(120, z), new Vector2(120, z + 5) }, false);
		cop.update();
		Assert.Matches("playing .*gunPolice", Play.Run("wait 1.5\nscreen"));
		cop.doKill();
		Assert.True(cop.isKilled);
		Assert.DoesNotContain("gunEmpty", Play.Run(string.Concat(Enumerable.Repeat("wait 0.2\nscreen\n", 10))));
		// A civilian standing in a crowd runs from a stomp beside it until it is off the street; put
		// back into a crowd, it runs again.
		CmpHuman civilian = pick(CmpHuman.e_type.civilian);
		for (int life = 0; life < 2; life++)
		{
			civilian.spawnNewLife();
			civilian.initStanding(tile, 0);
			civilian.transform.position = new Vector3(120, Constants.z_char_body, z);
			civilian.doFlee(new Vector3(70, 0, z));
			for (int i = 0; i < 150 && civilian.gameObject.active; i++)
			{
				Play.Run("wait 0.034");
				civilian.update();
			}
			Assert.False(civilian.gameObject.active, "the civilian did not flee in life " + life);
		}
	}

	[Fact]
	public void AnEscortIsCopiedWholeAndItsLossEndsTheRun()
	{
		Play.Start(1);
		new GameObject("Level").AddComponent<Level>();
		Level.levels[0].setProtect(ScoringControl.e_type.carPizza, 1f);
		// A pizza car template with no wreck, its shadow before its model.
		Transform taxi = Host.objects.First(g => g.name == "car_01").transform, pizza = new GameObject("car_20").transform;
		pizza.parent = taxi.parent;
		Copy(taxi.FindChild("shadow_car_01"), "shadow_car_20", pizza);
		Copy(taxi.FindChild("normal"), "normal", pizza);
		string o = Play.Run("wait 1");
		CmpVehicleProtect escort = GameObject.Find("PROTECT").GetComponent<CmpVehicleProtect>();
		Assert.Equal(new[] { "normal(Clone)", "shadow_car_20" }, escort.transform.Cast<Transform>().Select(t => t.name).OrderBy(n => n));
		o += Out(() => escort.fnDestroyCar());
		Assert.Contains("GAME OVER: \"protect\"", o);
	}

	[Fact]
	public void AMergedTileKeepsEveryWreckAndEveryKeptPropPiece()
	{
		Play.Start(1);
		PlayerPrefs.SetInt("levelLoad", 1);
		CmpTileSet tile = Host.objects.Single(g => g.name == "tile_30").GetComponent<CmpTileSet>();
		Transform merge = tile.GetComponentInChildren<MergeChildren2Mesh>().transform;
		Transform building = tile.GetComponentInChildren<CmpBuilding>().transform, prop = merge.FindChild("decoCollide_hydrant");
		// Two wrecks side by side under a building; a prop whose two pieces are both kept.
		for (int i = 0; i < 2; i++) Copy(building.FindChild("damaged"), "destroyed" + i, building);
		prop.FindChild("hydrant_1").name = "lamp_0";
		Play.Run("wait 1");
		foreach (string piece in new[] { "destroyed0", "destroyed1", "hydrant_0", "lamp_0" })
			Assert.True(merge.FindChild(piece) != null, piece + " is not in the merged mesh");
	}

	[Fact]
	public void BulletsFlyAsFastInGameTimeAtAnyFrameRate()
	{
		Game(0);
		Func<string, float> flight = wait =>
		{
			Vector3 a = new Vector3(0, 400, MasterControl.playerPos.z + 900);
			BulletGenerator.shoot(a, new Vector3(0, 400, MasterControl.playerPos.z - 220), 1);
			Transform b = Host.objects.Single(g => g.GetComponent<CmpBullet>() != null && (g.transform.position - a).magnitude < 0.01f).transform;
			Play.Run(wait);
			return a.z - b.position.z;
		};
		float normal = flight("wait 0.5");
		// Half the time scale: twice the frames in the same game time, as at 60 frames a second.
		Time.timeScale = 0.5f;
		Assert.InRange(flight("wait 1"), normal * 0.9f, normal * 1.1f);
	}

	[Fact]
	public void BriefingRunsWithoutAUiSizeFixAndWithANewsSetOfOneLine()
	{
		Play.Start(0);
		PlayerPrefs.SetInt("firstPlay", 0);
		// A UI root with no size fix, and a news voice set of one line.
		GameObject.Find("UIToolkit").name = "UIRootWithSizeFix";
		GameObject root = new GameObject("UIToolkit");
		root.AddComponent<UI>();
		foreach (string kit in new[] { "main", "top" }) Host.objects.First(g => g.name == kit).transform.parent = root.transform;
		Transform news = GameObject.Find("News").transform;
		while (news.childCount > 1) news.GetChild(1).parent = null;
		JobTests.TapSprite(Play.Run("wait 3\nscreen"), "titleStart_1");
		string brief = Play.Run("wait 1.5\nscreen");
		Assert.Contains("text \"HOW MUCH CAN YOU DESTROY\"", brief);
		// The one line is heard again once its gap has passed.
		int heard = 0;
		bool on = false;
		for (int i = 0; i < 30; i++)
		{
			bool now = Play.Run("wait 0.5\nscreen").Contains("News_01");
			if (now && !on) heard++;
			on = now;
		}
		Assert.True(heard >= 2, "the news line was heard " + heard + " times");
		// A text with no glyph on the sheet lays out as nothing.
		TextRendererData data = new TextRendererData();
		data.addAbs("A", 0, 0, 10, 10);
		Assert.Equal(0, data.txtList[data.render("~", Vector2.zero)].quads);
		// With no UI root at all, layout falls back to full size.
		Host.Reset();
		Assert.Equal(new Vector3(10, -20, 1), GuiTools.getTL_pos(10, 20));
	}
}
