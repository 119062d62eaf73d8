// One test per job of the design: each plays the job through the scenes and touches a user gives.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// Every test calls Play.Start, directly or through Title. It then drives the game with Play.Run
/// commands and Play.Tap, and checks the printed output and static state such as
/// ScoringControl.instance and PlayerPrefs.
/// </summary>
public class JobTests
{
	static string Screen() { return Play.Run("screen"); }

	// Taps the middle of the visible part of a sprite printed by `screen`.
	internal static string TapSprite(string screen, string image)
	{
		// Matches one whole dump line, 'sprite name x y width height', and fails with the dump
		// when the image is absent.
		Match m = Regex.Match(screen, "^sprite " + image + " (\\S+) (\\S+) (\\S+) (\\S+)$", RegexOptions.Multiline);
		Assert.True(m.Success, image + " not on screen:\n" + screen);
		float[] v = Enumerable.Range(1, 4).Select(i => float.Parse(m.Groups[i].Value, CultureInfo.InvariantCulture)).ToArray();
		// Sprite y counts down from the top of the 640 by 960 screen and tap y counts up from the
		// bottom, hence 960 minus the centre: x -4, y 868, width 200, height 100 clips to 0..196
		// by 868..960 and taps (98, 46).
		float x0 = Math.Max(0, v[0]), x1 = Math.Min(640, v[0] + v[2]), y0 = Math.Max(0, v[1]), y1 = Math.Min(960, v[1] + v[3]);
		return Play.Tap((x0 + x1) / 2, 960 - (y0 + y1) / 2);
	}

	// Waits in steps until the output holds the text.
	static string WaitFor(string text, float seconds, string o = "")
	{
		// The given output is checked before any wait, so WaitFor(t, 3) runs at most six 0.5 s
		// waits; the result keeps the given output plus every wait's output.
		for (float t = 0; t < seconds && !o.Contains(text); t += 0.5f) o += Play.Run("wait 0.5");
		Assert.Contains(text, o);
		return o;
	}

	// The title after its intro, then the briefing of level 1 through Start.
	static string Title() { Play.Start(0); Play.Run("wait 3"); return Screen(); }
	static string Briefing() { TapSprite(Title(), "titleStart_1"); Play.Run("wait 1.5"); return Screen(); }
	/// <summary>
	/// The briefing's start button prints under the same image name as the title's, so the game
	/// starts on a second tap of titleStart_1.
	/// </summary>
	static void Game() { TapSprite(Briefing(), "titleStart_1"); Play.Run("wait 2"); }

	// Pixel position of a world point on the main camera, from the bottom-left.
	static Vector2 ToScreen(Vector3 p)
	{
		Camera cam = MasterControl.instance.camMain;
		// fieldOfView is the vertical angle in degrees, so the half-height slope is tan(fov·π/360)
		// and the half-width slope is that times 640/960. A point on the view axis gives (320,
		// 480); with fov 60, d = (0, 57.7, 100) gives y of about 960. Valid only for d.z > 0.
		Vector3 d = cam.transform.InverseTransformDirection(p - cam.transform.position);
		float tan = (float)Math.Tan(cam.fieldOfView * Math.PI / 360);
		return new Vector2((d.x / d.z / (tan * 640 / 960f) + 1) * 320, (d.y / d.z / tan + 1) * 480);
	}

	// Two fingers held on the street: one on the human nearest the middle (away from cars), one on the other side.
	// A human spawned less than 0.5 s ago cannot die yet, so the stomp is tried again on another.
	static string Stomp(out CmpHuman target)
	{
		string o = "";
		target = null;
		// The loop ends once the last picked human is both killed and touched; the final assert
		// checks that same human.
		for (int i = 0; i < 30 && (target == null || !target.isKilled || !target.touched); i++)
		{
			CmpHuman pick = null;
			Vector2 at = new Vector2(0, 0);
			Vector3[] cars = Host.objects.Where(g => g.active && g.GetComponent<CmpVehicle>() != null).Select(g => g.transform.position).ToArray();
			foreach (GameObject g in Host.objects.ToArray())
			{
				CmpHuman h = g.GetComponent<CmpHuman>();
				if (h == null || !g.active || h.isKilled) continue;
				Vector3 p = h.transform.position;
				Vector2 s = ToScreen(new Vector3(p.x, 0, p.z));
				// Keeps humans whose ground point projects between 150 and 800 pixels up the
				// screen and lies more than 120 units from every active vehicle, and takes the one
				// nearest x 320; the zeroed at is ignored while pick is null.
				if (s.y > 150 && s.y < 800 && cars.All(c => (c - p).magnitude > 120) && (pick == null || Math.Abs(s.x - 320) < Math.Abs(at.x - 320))) { pick = h; at = s; }
			}
			// When no human is eligible the try still counts, so at most 7.5 s goes to waiting.
			if (pick == null) { o += Play.Run("wait 0.25"); continue; }
			target = pick;
			// Finger 0 holds on the human and finger 1 holds at y 300 on the opposite half (x 560
			// if the human is left of 320, else 80), both for 0.3 s.
			o += Play.Run(string.Format(CultureInfo.InvariantCulture, "down 0 {0} {1}\ndown 1 {2} 300\nwait 0.3\nup 0\nup 1\nwait 0.5", at.x, at.y, at.x < 320 ? 560 : 80));
		}
		Assert.True(target != null && target.isKilled && target.touched, "no stomp killed a human");
		return o;
	}

	/// <summary>
	/// Drags finger 0 from (320, 800) to y 800 minus pixels (y 400 for Walk(400)), with 0.1 s after
	/// each step.
	/// </summary>
	static string Walk(float pixels) { return Play.Run("down 0 320 800\nwait 0.1\nmove 0 320 " + (800 - pixels) + "\nwait 0.1\nup 0\nwait 0.1"); }

	static string[] Texts(string screen) { return Regex.Matches(screen, "^text \"(.*)\"$", RegexOptions.Multiline).Select(m => m.Groups[1].Value).ToArray(); }

	static float Width(string screen, string image)
	{
		Match m = Regex.Match(screen, "^sprite " + image + " \\S+ \\S+ (\\S+)", RegexOptions.Multiline);
		Assert.True(m.Success, image + " not on screen:\n" + screen);
		return float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
	}

	static int Humans()
	{
		ScoringControl s = ScoringControl.instance;
		// A type never hit holds null in a_typeHitCount and counts as 0; the other counts are
		// unboxed, and the three human types are summed.
		return new[] { ScoringControl.e_type.humanCivilian, ScoringControl.e_type.humanCop, ScoringControl.e_type.humanSoldier }
			.Sum(t => s.a_typeHitCount[t] == null ? 0 : (int)s.a_typeHitCount[t]);
	}

	[Fact]
	public void TitleIntroStartsAndLinksOpenAndStartOpensBriefing()
	{
		Play.Start(0);
		string early = Play.Run("wait 0.7\nscreen"), intro = Play.Run("wait 2.3\nscreen");
		Assert.Contains("game center: authenticateLocalPlayer", early);
		Assert.Matches("playing .*explTitle", early);
		Assert.Contains("sprite titleSoapLogo_1 60 990", early); // the bottom row slides in from below
		Assert.Contains("sprite titleSoapLogo_1 -4 868", intro);
		Assert.Contains("sprite titleBkgArt_1 0 -60", intro);
		Assert.Matches("playing .*bgm_title", intro);
		// Play.Tap's output holds the 'open url:' line that Application.OpenURL prints; the later
		// taps reuse the same intro dump.
		Assert.Contains("open url: http://studio.example/iphone/", TapSprite(intro, "titleSoapLogo_1"));
		Assert.Contains("open url: http://www.facebook.com/", TapSprite(intro, "titleFacebook"));
		TapSprite(intro, "titleStart_1");
		string brief = Play.Run("wait 1.5\nscreen");
		Assert.Contains("sprite missionBkg_1", brief);
		Assert.DoesNotContain("titleBkgArt_1", brief);
		Assert.Equal(1, Level.level.levelNum);
	}

	[Fact]
	public void MuteIsKeptAcrossRestartAndWorksInGame()
	{
		TapSprite(Title(), "muteSfx_1");
		Assert.Contains("muted yes", Screen());
		// restart: true starts scene 0 again, and the mute must survive it, shown as muted yes and
		// muteSfx_3.
		Play.Start(0, restart: true);
		string again = Play.Run("wait 3\nscreen");
		Assert.Contains("muted yes", again);
		Assert.Contains("sprite muteSfx_3", again);
		TapSprite(again, "titleStart_1");
		TapSprite(Play.Run("wait 1.5\nscreen"), "titleStart_1");
		string game = Play.Run("wait 2\nscreen");
		Assert.Contains("scene 1", game);
		Assert.Contains("muted yes", game);
		TapSprite(game, "muteSfx_3");
		Assert.Contains("muted no", Screen());
	}

	[Fact]
	public void BriefingShowsBestScoreReporterAndSubtitlesAndBackReturns()
	{
		string first = Briefing();
		Assert.Contains("text \"HOW TO PLAY\"", first);
		TapSprite(first, "uiMainMenu_1");
		// Set after the main-menu tap and before the title is dumped, so the second briefing reads
		// it and must print '$ 1,234,567'.
		PlayerPrefs.SetInt("score_1", 1234567);
		TapSprite(Play.Run("wait 3\nscreen"), "titleStart_1");
		string brief = Play.Run("wait 1.5\nscreen");
		Assert.Contains("text \"HOW MUCH CAN YOU DESTROY\"", brief);
		Assert.Contains("text \"$ 1,234,567\"", brief);
		Assert.DoesNotContain("helpTv_", brief);
		string later = Play.Run(string.Concat(Enumerable.Repeat("wait 0.5\nscreen\n", 14)));
		Assert.Matches("playing .*News_0", brief + later);
		// Over the 7 s of dumps, the news clip must play and at least four distinct text lines
		// must appear, counting the briefing dump.
		Assert.True(Regex.Matches(brief + later, "^text .*$", RegexOptions.Multiline).Select(m => m.Value).Distinct().Count() >= 4, "subtitles do not change:\n" + later);
		TapSprite(later, "uiMainMenu_1");
		string title = Play.Run("wait 1\nscreen");
		Assert.Contains("sprite titleStart_1 179.5 446.5", title);
		Assert.DoesNotContain("missionBkg_1", title);
	}

	[Fact]
	public void HelpShowsLoopingSlidesWithCaptions()
	{
		string title = Title();
		PlayerPrefs.SetInt("firstPlay", 0);
		Assert.Contains("HELP BUTTON MODE", TapSprite(title, "titleHelpBtn_1"));
		string help = Play.Run("wait 1\nscreen");
		Assert.Contains("text \"HOW TO PLAY\"", help);
		Assert.Contains("sprite helpTv_00", help);
		Assert.DoesNotContain("News_", help);
		string captions = "", slides = "";
		// 48 dumps 0.25 s apart cover 12 s. First throws unless each dump has a Walk, Stomp or
		// Kick caption, and a caption is appended only when it changes.
		for (int i = 0; i < 48; i++)
		{
			string s = Play.Run("wait 0.25\nscreen");
			string c = Texts(s).First(t => t == "Walk" || t == "Stomp" || t == "Kick");
			if (!captions.EndsWith(c + " ")) captions += c + " ";
			slides += string.Join(" ", Regex.Matches(s, "helpTv_\\d+").Select(m => m.Value)) + "|";
		}
		Assert.StartsWith("Walk Stomp Kick Walk", captions);
		Assert.Contains("helpTv_01", slides);
		Assert.Contains("helpTv_02", slides);
		// The trailing '|' leaves an empty last entry, which counts among the 6 distinct ones.
		Assert.True(slides.Split('|').Distinct().Count() >= 6, "slides do not change: " + slides);
	}

	[Fact]
	public void StartMissionFadesShowsLoadingAndLoadsLevel()
	{
		string brief = Briefing();
		TapSprite(brief, "titleStart_1");
		string loading = Play.Run(string.Concat(Enumerable.Repeat("wait 0.1\nscreen\n", 5)));
		Assert.Matches("playing .*uiMissionStart", loading);
		Assert.Contains("sprite uiLoading", loading);
		string game = Play.Run("wait 0.8\nscreen");
		Assert.Contains("parse lvl: DESTROY UNTIL YOU DROP", game);
		Assert.Contains("scene 1", game);
		Assert.Equal(1, Level.level.levelNum);
		Assert.Contains("sprite gamePause_1", game);
		Assert.Contains("text \"$ 0\"", game);
	}

	[Fact]
	public void WalkingAdvancesStreamsTilesBlinksPromptAndReachesGoal()
	{
		// The tutorial, loaded when no level was chosen, ends at its distance goal and returns to the title.
		Play.Start(1);
		PlayerPrefs.SetInt("trackCountLast_0", 5);
		string o = Play.Run("wait 1") + Walk(400) + Walk(400);
		// The run gets one second and two 400-pixel walks, then up to 3 s more for the distance
		// goal; Assert.Single requires exactly one game over in all that output.
		Assert.Single(Regex.Matches(WaitFor("GAME OVER: \"distance\"", 3, o), "GAME OVER"));
		// The run's own counts replace those of the run before.
		object cars = ScoringControl.instance.a_typeHitCount[ScoringControl.e_type.car];
		Assert.Equal(cars == null ? 0 : (int)cars, PlayerPrefs.GetInt("trackCountLast_0"));
		Assert.Matches("scene 0 .*\n(.*\n)*sprite titleStart_1", Play.Run("wait 5\nscreen"));
		Game();
		Func<string[]> tiles = () => Host.objects.Where(g => g.active && g.GetComponent<CmpTileSet>() != null).Select(g => g.name).ToArray();
		string[] before = tiles();
		Play.Run("wait 11");
		// After 11 s in level 1, the prompt must show in some but not all of fifteen dumps 0.1 s
		// apart.
		int shown = Enumerable.Range(0, 15).Count(i => Play.Run("wait 0.1\nscreen").Contains("sprite gameMoveOn"));
		Assert.InRange(shown, 1, 14);
		float z = MasterControl.playerPos.z;
		Walk(400);
		Assert.True(MasterControl.playerPos.z > z + 300, "did not walk: " + z + " -> " + MasterControl.playerPos.z);
		Assert.DoesNotContain("gameMoveOn", Play.Run("wait 0.1\nscreen\nwait 0.1\nscreen\nwait 0.1\nscreen"));
		// Up to six more walks until a starting tile is gone; the assert then also wants a tile
		// name that was not there before.
		for (int i = 0; i < 6 && !before.Except(tiles()).Any(); i++) Walk(400);
		Assert.True(before.Except(tiles()).Any() && tiles().Except(before).Any(), "tiles did not stream: " + string.Join(" ", before) + " / " + string.Join(" ", tiles()));
	}

	[Fact]
	public void StompKillsHumanForPointsAndKickSwipes()
	{
		Play.Start(1);
		Play.Run("wait 3");
		int score = ScoringControl.instance.scoreCount, humans = Humans();
		CmpHuman target;
		Stomp(out target);
		Assert.True(Humans() > humans);
		Assert.True(ScoringControl.instance.scoreCount >= score + 50);
		// Both fingers slide from y 300 to 500 within 0.1 s, and the dump comes before they lift.
		string kick = Play.Run("down 0 200 300\ndown 1 440 300\nwait 0.1\nmove 0 200 500\nmove 1 440 500\nwait 0.1\nscreen\nup 0\nup 1");
		Assert.Equal(CmpFeet.e_switchModes.kick, MasterControl.instance._Feet0.switchMode);
		Assert.Matches("playing .*whoosh", kick);
	}

	[Fact]
	public void EnemiesShootDrainingEnergyAndMarkingHud()
	{
		Game();
		// From 100,000 points on, soldiers, tanks and helicopters join the police in new tiles.
		ScoringControl.instance.scoreCount = 600000;
		bool hit = false;
		for (int i = 0; i < 30 && !hit; i++)
		{
			Walk(50);
			// Each 0.034 s wait is just over one 1/30 s frame. A hit is a health drop above 0.25
			// in one step with a bullet sprite in the same dump, tried over at most 30 walks of 60
			// steps.
			for (int f = 0; f < 60 && !hit; f++)
			{
				float health = MasterControl.instance.health;
				string s = Play.Run("wait 0.034\nscreen");
				hit = health - MasterControl.instance.health > 0.25f && s.Contains("sprite shotBullet_");
			}
		}
		Assert.True(hit, "no shot hit the player");
	}

	[Fact]
	public void HudShowsScoreEnergyClockAndPauses()
	{
		Play.Start(1);
		PlayerPrefs.SetInt("levelLoad", 2); // the time trial, as its briefing stores it
		string a = Play.Run("wait 2\nscreen");
		// Reads the single 'mm:ss' text as seconds, so '00:57' gives 57; Single fails on none or
		// several.
		Func<string, int> clock = s => Texts(s).Where(t => Regex.IsMatch(t, "^\\d\\d:\\d\\d$")).Select(t => int.Parse(t.Substring(0, 2)) * 60 + int.Parse(t.Substring(3))).Single();
		Assert.InRange(clock(a), 55, 59);
		Assert.Contains("text \"$ 0\"", a);
		CmpHuman target;
		Stomp(out target);
		int scored = ScoringControl.instance.scoreCount;
		string b = Play.Run("wait 1\nscreen");
		int shown = int.Parse(Texts(b).Single(t => t.StartsWith("$ ")).Substring(2).Replace(",", ""));
		// The shown score is bounded below by the score just after the stomp (and by 50) and above
		// by the current score.
		Assert.InRange(shown, Math.Max(50, scored), ScoringControl.instance.scoreCount);
		// The energy bar is 6.48 pixels per unit of health, so health 50 gives 324.
		Assert.InRange(Width(b, "gameEnergy_1"), 6.48f * MasterControl.instance.health - 0.1f, 6.48f * MasterControl.instance.health + 0.1f);
		TapSprite(b, "gamePause_1");
		string p = Screen(), p2 = Play.Run("wait 2\nscreen");
		foreach (string sprite in new[] { "pauseTitle", "pauseResume_1", "pauseMainMenu_1" }) Assert.Contains("sprite " + sprite, p);
		Assert.Equal(clock(p), clock(p2));
		Assert.Equal(Width(p, "gameEnergy_1"), Width(p2, "gameEnergy_1"));
		TapSprite(p2, "pauseResume_1");
		string r = Play.Run("wait 2\nscreen");
		Assert.DoesNotContain("pauseTitle", r);
		// 2 s after resuming, the countdown must have dropped by 1 to 3 s.
		Assert.InRange(clock(r), clock(p) - 3, clock(p) - 1);
		TapSprite(r, "gamePause_1");
		TapSprite(Screen(), "pauseMainMenu_1");
		string menu = Play.Run("wait 3\nscreen");
		Assert.Contains("scene 0", menu);
		Assert.Contains("sprite titleStart_1", menu);
	}

	[Fact]
	public void DeathEndsRunWithSavedResultsAndPlayAgain()
	{
		Game();
		CmpHuman target;
		Stomp(out target);
		int scored = ScoringControl.instance.scoreCount;
		string over = WaitFor("GAME OVER: \"death\"", 150);
		// The score comes from the Game Center report line; it must match the saved score_1 and be
		// no lower than the score after the stomp.
		int score = int.Parse(Regex.Match(over, "game center: reportScore (\\d+) highscores").Groups[1].Value);
		Assert.True(score >= scored && scored > 0);
		Assert.Equal(score, PlayerPrefs.GetInt("score_1"));
		string screen = Play.Run("wait 5\nscreen");
		string n = score.ToString("N0", CultureInfo.InvariantCulture);
		Assert.Contains("sprite gameOverBkg_1", screen);
		Assert.Contains("text \"GAME OVER\"", screen);
		Assert.Contains("text \"$ " + n + "\"", screen);
		Assert.Contains("text \"BEST $ " + n + "\"", screen);
		Assert.Matches("text \"(CIVILIANS|COPS|SOLDIERS) [1-9]", screen);
		TapSprite(screen, "titleStart_1");
		string brief = Play.Run("wait 1.5\nscreen");
		Assert.Contains("sprite missionBkg_1", brief);
		Assert.Contains("text \"$ " + n + "\"", brief);
	}

	[Fact]
	public void AchievementIsReportedOnce()
	{
		Play.Start(1);
		Play.Run("wait 3");
		// 300 cops, cop cars and SWAT buses make the cop battalion; the next points check it.
		ScoringControl.instance.a_typeHitCount[ScoringControl.e_type.humanCop] = 300;
		CmpHuman a, b;
		string o = Stomp(out a) + Play.Run("wait 1") + Stomp(out b);
		Assert.Single(Regex.Matches(o, "game center: reportAchievement copBattalion 100"));
	}

	[Fact]
	public void LandscapeReadingsTurnTheScreen()
	{
		Title();
		// A Portrait reading after LandscapeLeft leaves the screen as it was; only landscape
		// readings turn it.
		Assert.Contains("scene 0 LandscapeLeft", Play.Run("orient LandscapeLeft\nwait 0.1\nscreen"));
		Assert.Contains("scene 0 LandscapeLeft", Play.Run("orient Portrait\nwait 0.1\nscreen"));
		Assert.Contains("scene 0 LandscapeRight", Play.Run("orient LandscapeRight\nwait 0.1\nscreen"));
	}

	[Fact]
	public void InputIOSReportsClicksAndReleasesOnTheScreenAndOnObjects()
	{
		int clicks = 0, releases = 0;
		Vector2 at = new Vector2(0, 0);
		InputIOS.fnDelegateMouseEvent click = s => { clicks++; at = s.pos; }, release = s => releases++;
		List<GameObject> objectEvents = new List<GameObject>();
		InputIOS.fnDelegateMouseEvent objectRelease = s => objectEvents.Add(s.gameObject);
		// InputIOS registration is static, so these handlers are removed in finally to keep them
		// out of other tests.
		InputIOS.registerEventClick(click);
		InputIOS.registerEventRelease(release);
		try
		{
			Play.Start(0);
			Play.Run("wait 0.2\ndown 0 100 200\nwait 0.2");
			Assert.Equal(1, clicks);
			Assert.Equal(0, releases);
			Assert.True(at.x == 100 && at.y == 200);
			Play.Run("up 0\nwait 0.2");
			Assert.Equal(1, clicks);
			Assert.Equal(1, releases);
			// A box button in front of a main camera: its click and release come only from taps on it.
			new GameObject("Main Camera").AddComponent<Camera>();
			GameObject button = new GameObject("button");
			button.AddComponent<BoxCollider>().size = new Vector3(40, 40, 40);
			// The button sits 300 units along the ray through screen point (100, 200), so taps
			// there hit its 40-unit box.
			button.transform.position = Camera.main.ScreenPointToRay(new Vector3(100, 200, 0)).GetPoint(300);
			InputIOS.registerEventGameObjectClick(button, s => objectEvents.Add(s.gameObject));
			InputIOS.registerEventGameObjectRelease(objectRelease);
			Play.Tap(100, 200);
			// One tap gives an object click and an object release, both naming the button. The
			// miss at (400, 700) adds none, while the screen-wide release counts every lift: 1 + 2
			// = 3.
			Assert.Equal(new[] { button, button }, objectEvents);
			Play.Tap(400, 700);
			Assert.Equal(2, objectEvents.Count);
			Assert.Equal(3, releases);
			// A destroyed button calls nothing and its registration is dropped at the next touch.
			UnityEngine.Object.Destroy(button);
			Play.Run("wait 0.1");
			Play.Tap(100, 200);
			Assert.Equal(2, objectEvents.Count);
			Assert.Empty(InputIOS.m_fnCallsGameObjectClick);
		}
		finally
		{
			InputIOS.removeEvent(click);
			InputIOS.removeEvent(release);
			InputIOS.removeEvent(objectRelease);
			// Cleared directly because the object-click handler is a lambda with no kept reference
			// to remove it by.
			InputIOS.m_fnCallsGameObjectClick.Clear();
		}
	}
}
