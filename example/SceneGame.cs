// Scene building in code: the game scene (1) with its tiles, templates, feet, cameras and managers.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	public static void BuildGame()
	{
		// Commands prints this number as the scene on a "screen" command.
		current = 1;
		UIToolkit main, top;
		Transform ui = UiRoot(out main, out top);
		Fade();
		// Each Series call starts with a space, so it joins onto the list; Sfx splits on spaces,
		// giving music ids 60-second clips, the heli loops 3 seconds and all others 1 second.
		Sfx("musicGame musicSpecial uiBtnDwn setPause gameOverLost health blast01 stomp rocketLaunch heliLoop01 heliLoop02 gunEmpty shotTank policeSiren carAlarm scored"
			+ Series("expl", 5) + Series("whoosh", 4) + Series("squash", 9) + Series("shred", 5) + Series("horn", 4) + Series("gunPolice", 4)
			+ Series("gunSoldier", 4) + Series("ricochet", 3) + Series("carDoor", 2) + Series("roar", 5));
		// Each voice set is a node whose children are sources named 01, 02 and so on; the scream
		// set has four, the others three.
		SfxSetupVoicesGame voices = Add<SfxSetupVoicesGame>("VoicesGame");
		voices.tDirCopsAttack = Voices("copsAttack", 3);
		voices.tDirCopsFlee = Voices("copsFlee", 3);
		voices.tDirCopsDrive = Voices("copsDrive", 3);
		voices.tDirCopsNotice = Voices("copsNotice", 3);
		voices.tDirHelicopter = Voices("helicopter", 3);
		voices.tDirCivCarExit = Voices("civCarExit", 3);
		voices.tDirCivFlee = Voices("civFlee", 3);
		voices.tDirTank = Voices("tank", 3);
		voices.tDirScream = Voices("Scream", 4);

		// The camera rig: MasterControl lifts it to camHeight and turns the cameras down by camAngle.
		LinkedSpriteManager sprites = Add<LinkedSpriteManager>("SpriteManager");
		sprites.material = Mat(Color.white);
		// Both foot names contain "finger", which CmpTrain and CmpTrap look for in the name of
		// whatever enters their triggers.
		CmpFeet feetA = Feet("_finger0", CmpFeet.e_feetSide.left), feetB = Feet("_finger1", CmpFeet.e_feetSide.right);
		GameObject rig = Obj("MasterControl");
		// All three cameras hang under the shake node, so moving that node shakes them together.
		Transform shake = Obj("CameraShake", rig.transform).transform;
		MasterControl master = rig.AddComponent<MasterControl>();
		master.camMain = Add<Camera>("Main Camera", shake);
		master.camFx = Add<Camera>("FxCamera", shake);
		master.camFinger = Add<Camera>("FingerCamera", shake);
		master.nodeShake = shake;
		master.sprManager = sprites;
		master._Feet0 = feetA;
		master._Feet1 = feetB;
		master.dbgFingA = Box("dbgFingA", null, 10, 10, 10);
		master.dbgFingB = Box("dbgFingB", null, 10, 10, 10);
		// The finish line is 470 wide, the width of each tile's road, and sits 1000 units behind
		// the street's start.
		master.finishLine = Box("finishLine", null, 470, 1, 8, 0, 0, -1000);

		Add<AchievementsControl>("AchievementsControl");
		ScoringControl scoring = Add<ScoringControl>("ScoringControl");
		scoring.scoreObjs = Obj("ScoreObjs");
		scoring.scoreObjs.layer = MasterControl.LAYER_FX;
		scoring.fadeMaterial = Mat(Color.white);
		Add<InitGameOver>("InitGameOver").scoreControl = scoring;

		// Templates, kept far off the street.
		PhysicMaterial physics = new PhysicMaterial();
		// One shadow template, parked far off, is shared by every human and car template.
		GameObject shadow = Box("shadowTemplate", null, 32, 1, 58, -3000, 0, -3000);
		HumanGenerator humans = Add<HumanGenerator>("HumanGenerator");
		humans.humanObjs = Obj("Humans", null, -3000);
		// Eighteen humans spaced 50 apart: indexes 0 to 9 are civilians, 10 to 13 cops and 14 to
		// 17 soldiers.
		for (int k = 0; k < 18; k++)
		{
			CmpHuman h = Add<CmpHuman>("human_" + k.ToString("00"), humans.humanObjs.transform, 0, 0, k * 50);
			h.type = k < 10 ? CmpHuman.e_type.civilian : k < 14 ? CmpHuman.e_type.cop : CmpHuman.e_type.soldier;
			h.shadowPrefab = shadow;
		}
		CarGenerator cars = Add<CarGenerator>("CarGenerator");
		cars.carObjs = Obj("Cars", null, -3000, 0, 3000);
		Transform c = cars.carObjs.transform;
		CmpHuman.e_type civ = CmpHuman.e_type.civilian, cop = CmpHuman.e_type.cop, soldier = CmpHuman.e_type.soldier;
		// Arguments after the human type are width, height and depth of the body; a repeated line
		// gives the pool a second car of that kind.
		Car(c, "car_01", CmpVehicle.e_type.regular, civ, 40, 30, 80, physics, shadow);
		Car(c, "car_01", CmpVehicle.e_type.regular, civ, 40, 30, 80, physics, shadow);
		Car(c, "car_08", CmpVehicle.e_type.regular, civ, 40, 30, 90, physics, shadow);
		Car(c, "car20", CmpVehicle.e_type.mini, civ, 34, 28, 60, physics, shadow);
		Car(c, "car_03", CmpVehicle.e_type.van, civ, 44, 40, 90, physics, shadow);
		Car(c, "car_17", CmpVehicle.e_type.cop, cop, 40, 30, 84, physics, shadow);
		Car(c, "car_17", CmpVehicle.e_type.cop, cop, 40, 30, 84, physics, shadow);
		Car(c, "car_06", CmpVehicle.e_type.military, soldier, 44, 36, 90, physics, shadow);
		Car(c, "car_06", CmpVehicle.e_type.military, soldier, 44, 36, 90, physics, shadow);
		Car(c, "truck_01", CmpVehicle.e_type.truck, civ, 50, 50, 150, physics, shadow);
		Car(c, "truck_03", CmpVehicle.e_type.truck, civ, 50, 50, 150, physics, shadow);
		Car(c, "truck_06", CmpVehicle.e_type.truck, cop, 50, 50, 130, physics, shadow);
		Car(c, "tank_01", CmpVehicle.e_type.tankLight, soldier, 60, 30, 100, physics, shadow);
		Car(c, "tank_02", CmpVehicle.e_type.tankHeavy, soldier, 64, 34, 110, physics, shadow);

		BulletGenerator bullets = Add<BulletGenerator>("BulletGenerator");
		bullets.bulletObjs = Obj("Bullets");
		bullets.matMuzzle = Mat(Color.yellow);
		FxGenerator fx = Add<FxGenerator>("FxGenerator");
		fx.fxObjs = Obj("Fx", null, -3000);
		// The loop casts t to the explosion type, so these counts must follow that enum's order;
		// thirteen effects in all, named such as "fx_smoke0".
		int[] pool = { 3, 3, 4, 3 }; // smoke, fireball, fullExplosion, muzzleFlash
		for (int t = 0; t < 4; t++)
			for (int k = 0; k < pool[t]; k++)
			{
				CmpExplode e = Add<CmpExplode>("fx_" + (CmpExplode.e_type)t + k, fx.fxObjs.transform);
				e.type = (CmpExplode.e_type)t;
				e.chunk = Emitter("chunk", e.transform);
				e.smoke = Emitter("smoke", e.transform);
				e.blast = Emitter("blast", e.transform);
			}
		FingerFxGenerator fingerFx = Add<FingerFxGenerator>("FingerFxGenerator");
		fingerFx.fingerFxObjs = Obj("FingerFx", null, -3000);
		// Four stamp sets, each two stamp boxes and an emitter.
		for (int k = 0; k < 4; k++)
		{
			Box("fingerStampA" + k, fingerFx.fingerFxObjs.transform, 50, 1, 80);
			Box("fingerStampB" + k, fingerFx.fingerFxObjs.transform, 50, 1, 80);
			Emitter("fingerStampFx" + k, fingerFx.fingerFxObjs.transform);
		}
		StopControl stop = Add<StopControl>("StopControl");
		stop.material = Mat(Color.red);
		stop.poolNode = Obj("StopSigns").transform;
		CmpSurprise surprise = Add<CmpSurprise>("Surprise", null, -500);
		surprise.feetA = feetA;
		surprise.feetB = feetB;
		Box("surpriseModel", surprise.transform, 30, 30, 30);
		Box("healthModel", Add<CmpHealth>("Health", null, -500).transform, 30, 30, 30);

		// Static-node prefabs and the street tiles.
		GameObject heliGun = Heli("heli0", CmpHelicopter.e_weaponType.gun), heliRocket = Heli("heli1", CmpHelicopter.e_weaponType.rocket);
		GameObject train = Obj("train0", null, -3000, 0, -2000);
		Box("train_normal", train.transform, 400, 60, 40);
		Box("train_destroyed", train.transform, 400, 30, 40);
		train.AddComponent<CmpTrain>();
		GameObject barrier = Box("policeBarrier0", null, 116, 20, 40, -3000, 0, -2500);
		// The helicopters stay asleep until a static node activates a copy (their Awake adds a collider
		// that a copy would get twice); the train's copy is cleared at once, so it must be awake.
		heliGun.active = heliRocket.active = barrier.active = false;
		GameObject tiles = Obj("Tiles");
		// Two intro tiles plus 24 numbered ones, padded to two digits, make 26 tiles indexed 0 to
		// 25 in this order.
		List<string> names = new List<string> { "tile_intro_1", "tile_intro_3" };
		foreach (int n in new int[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 15, 17, 18, 19, 20, 21, 30, 31, 32, 33, 34, 35, 36 })
			names.Add("tile_" + n.ToString("00"));
		for (int i = 0; i < names.Count; i++)
			Tile(tiles.transform, names[i], i, heliGun, heliRocket, train, barrier);

		LevelGenerator generator = Add<LevelGenerator>("LevelGenerator");
		generator.tilesObjs = tiles;
		// Three mines, parked at z -4000, -4100 and -4200.
		generator.traps = new CmpTrap[3];
		for (int k = 0; k < 3; k++)
		{
			generator.traps[k] = Add<CmpTrap>("trap" + k, null, -3000, 0, -4000 - k * 100);
			Box("mine", generator.traps[k].transform, 30, 6, 30);
		}

		GuiGame gui = Add<GuiGame>("GuiGame", ui);
		gui.txtRender = Text("txtRender", gui.transform);
		gui.GO_pauseBkg = Box("pauseBkg", gui.transform, 640, 960, 1);

		LevelParser parser = Add<LevelParser>("LevelParser");
		parser.uiToolkitTop = top;
		parser.carsNode = cars.carObjs;
		parser.matPhysics = physics;
		parser.tilesNodes = tiles.transform;
		parser.feetA = feetA;
		parser.feetB = feetB;
		parser.guiGame = gui;

		// The manager is added by its type name as a string.
		Obj("GarbageCollectManager").AddComponent("GarbageCollectManager");
		Add<InputIOS>("InputIOS");
	}

	/// <summary>
	/// Series("expl", 3) returns " expl01 expl02 expl03", the leading space letting it append
	/// straight to an id list.
	/// </summary>
	static string Series(string id, int count)
	{
		string s = "";
		for (int i = 1; i <= count; i++) s += " " + id + i.ToString("00");
		return s;
	}

	// A foot: skins as children, each with a stomp mesh [0] and a kick mesh [1]; skin 1 is the special power's.
	static CmpFeet Feet(string name, CmpFeet.e_feetSide side)
	{
		// Each foot starts 800 units above the street.
		CmpFeet f = Add<CmpFeet>(name, null, 0, 800, 0);
		f.feetSide = side;
		// Two skins, so the special power's skin is index 1.
		for (int s = 0; s < 2; s++)
		{
			Transform skin = Obj("skin" + s, f.transform).transform;
			Box("stomp", skin, 50, 20, 80);
			Box("kick", skin, 50, 20, 110);
		}
		return f;
	}

	/// <summary>
	/// The counter is static and never reset, so it keeps counting across builds of the game scene.
	/// </summary>
	static int carCount;

	static void Car(Transform parent, string name, CmpVehicle.e_type type, CmpHuman.e_type humans, float w, float h, float d, PhysicMaterial physics, GameObject shadow)
	{
		// Multiplication runs before the modulo, so templates stand 300 apart and wrap every 20
		// cars: the 14 cars of one build take 0 to 3900, and a second build continues at 4200 up
		// to 5700 and back to 0.
		CmpVehicle v = Add<CmpVehicle>(name, parent, 0, 0, 300 * carCount++ % 6000);
		v.type = type;
		v.HumansType = humans;
		v.matPhysics = physics;
		v.shadowPrefab = shadow;
		Box("normal", v.transform, w, h, d);
		// The wreck is the same box at 60 percent of the height.
		Box("destroyed", v.transform, w, h * 0.6f, d);
		// Tanks get turret boxes, half the body's size, raised onto its roof; other vehicles get a
		// hidden shadow box named after the car.
		if (type == CmpVehicle.e_type.tankLight || type == CmpVehicle.e_type.tankHeavy)
		{
			Box("turrent_normal", v.transform, w / 2, h / 2, d / 2, 0, h, 0);
			Box("turrent_destroyed", v.transform, w / 2, h / 3, d / 2, 0, h, 0);
		}
		else Box("shadow_" + name, v.transform, w, 1, d).renderer.enabled = false;
	}

	static GameObject Heli(string name, CmpHelicopter.e_weaponType weapon)
	{
		// Parked far off the street; the blade box is raised 30 above the body.
		GameObject g = Obj(name, null, -3000, 0, -3000);
		g.AddComponent<CmpHelicopter>().weaponType = weapon;
		Box("blade", g.transform, 120, 2, 120, 0, 30, 0);
		Box("heli_destroyed", g.transform, 50, 30, 120);
		Box("heli_shdw", g.transform, 50, 1, 120);
		Box("heli_normal", g.transform, 50, 30, 120);
		return g;
	}

	static void Node(Transform tile, string name, CmpNode.e_type type, float x, float z)
	{
		CmpNode n = Add<CmpNode>(name, tile, x, 0, z);
		n.type = type;
		// Every node is drawn at double scale.
		n.transform.localScale = new Vector3(2, 2, 2);
	}

	static CmpNodeStatic Static(Transform tile, string name, CmpNodeStatic.e_type type, GameObject prefab, float x, float z)
	{
		// Static nodes are named with a "nodeStatic_" prefix before the given name.
		CmpNodeStatic n = Add<CmpNodeStatic>("nodeStatic_" + name, tile, x, 0, z);
		n.type = type;
		n.sourcePrefab = prefab;
		return n;
	}

	// A street tile: the origin is its near edge, "roads" gives its length; buildings, car and human
	// nodes on both sides; some tiles also have a crowd, static nodes, a stop or props. It waits out of
	// the way until LevelGenerator places it on the street. Car nodes stand at the cross streets on the
	// tile's edges; the buildings stand beside the road, mid-tile, clear of the traffic crossing there.
	static void Tile(Transform tiles, string name, int i, GameObject heliGun, GameObject heliRocket, GameObject train, GameObject barrier)
	{
		// Tile length cycles with its index in steps of 128: index 0 gives 640, 1 gives 768, 2
		// gives 896, 3 gives 1024, and 4 starts again at 640.
		float len = 640 + i % 4 * 128;
		CmpTileSet tile = Add<CmpTileSet>(name, tiles, 0, 0, -3000);
		// Only tile_15 is marked as a T section.
		tile.isTSection = name == "tile_15";
		Transform t = tile.transform;
		// The road box is centred at half the length, so it covers z 0 to len, and at y -1 its top
		// lies at ground level.
		Box("roads", t, 470, 1, len, 0, -1, len / 2);
		GameObject firstBuilding = null;
		for (int k = 0; k < 4; k++)
		{
			// Even k stand left at -255, odd k right at 255; z fractions are 0.5, 0.3, 0.7 and 0.5
			// of the length for k 0 to 3. Names cycle through 01 to 14, so index 3 uses buildings
			// 13, 14, 01 and 02.
			GameObject b = Obj("building_" + ((i * 4 + k) % 14 + 1).ToString("00"), t, k % 2 == 0 ? -255 : 255, 0, len * (0.5f - 0.2f * (k % 2) + 0.2f * (k / 2)));
			// The first four kinds of occupants rotate with tile and building index.
			b.AddComponent<CmpBuilding>().humansInside = (CmpBuilding.e_typeInside)((i + k) % 4);
			// Heights run 150, 175, 200 or 225, and the damaged box is 60 percent of that.
			float h = 150 + 25 * ((i + k) % 4);
			Box("normal", b.transform, 110, h, 110);
			Box("damaged", b.transform, 110, h * 0.6f, 110);
			// The first building made, the left one at mid-tile, is the one tile_33's stop target
			// uses.
			if (firstBuilding == null) firstBuilding = b;
		}
		for (int k = 0; k < 4; k++)
			Node(t, "node_car" + k, CmpNode.e_type.car, k % 2 == 0 ? -210 : 210, k < 2 ? 0 : len);
		for (int k = 0; k < 6; k++)
			Node(t, "node_human" + k, CmpNode.e_type.human, k % 2 == 0 ? -70 : 70, len * (0.1f + 0.4f * (k / 2)));
		// Every third tile index, 0, 3 up to 24, gets a crowd: nine tiles in all.
		if (i % 3 == 0)
		{
			CmpCrowd crowd = Add<CmpCrowd>("crowd0", t, 90, 0, len * 0.7f);
			crowd.width = 64;
			crowd.height = 24;
		}
		if (name == "tile_31" || name == "tile_34")
		{
			// tile_31 carries the gun helicopter and tile_34 the rocket one, both at mid-tile.
			CmpNodeStatic heli = Static(t, "heli", CmpNodeStatic.e_type.heli, name == "tile_31" ? heliGun : heliRocket, 0, len * 0.5f);
			// On tile_34 the stop ahead of the helicopter lists that static node as its target.
			if (name == "tile_34") Add<CmpStopDestroy>("stopDestroy0", t, 0, 0, len * 0.3f).targets = new List<GameObject> { heli.gameObject };
		}
		if (name == "tile_33") Add<CmpStopDestroy>("stopDestroy0", t, 0, 0, len * 0.1f).targets = new List<GameObject> { firstBuilding };
		if (name == "tile_32") Static(t, "train", CmpNodeStatic.e_type.train, train, 0, len * 0.45f);
		if (name == "tile_05" || name == "tile_35") Static(t, "barrier", CmpNodeStatic.e_type.policeBarrier, barrier, 0, len * 0.9f);
		if (name == "tile_02" || name == "tile_30")
		{
			// On tile_30 the hydrant goes under a MergeChildren2Mesh node; on tile_02 it sits on
			// the tile itself.
			Transform parent = name == "tile_30" ? Add<MergeChildren2Mesh>("mergedProps", t).transform : t;
			GameObject prop = Obj("decoCollide_hydrant", parent, 110, 0, len * 0.4f);
			prop.AddComponent<CmpDecoCollide>();
			// The collider is centred 15 up, so its 30-unit height rests on the ground like the
			// boxes.
			BoxCollider box = prop.AddComponent<BoxCollider>();
			box.size = new Vector3(20, 30, 20);
			box.center = new Vector3(0, 15, 0);
			Box("hydrant_0", prop.transform, 20, 30, 20);
			Box("hydrant_1", prop.transform, 20, 10, 20);
		}
	}
}
