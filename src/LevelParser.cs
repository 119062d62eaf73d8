/*
 * Builds the level once scene loading has finished. Update calls init a single time, which resets
 * MasterControl, ensures a Level component exists, reads the level index from the "levelLoad"
 * preference (default 0) and parses it. parse links the tiles, resets the generator and builds
 * escort vehicles by copying a template car for each a_protect entry. It then sets the shoe skins,
 * starts the GUI, the fade-in and the music, and unpauses. e_fadeIn fades out the loading splash
 * and restarts the level clock.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LevelParser : MonoBehaviour {
	public UIToolkit uiToolkitTop;
	public GameObject carsNode;
	public PhysicMaterial matPhysics;
	public Transform tilesNodes;
	public CmpFeet feetA;
	public CmpFeet feetB;

	private UISprite m_sprLoading;
	private bool m_initialized;

	public GuiGame guiGame;

	private List<CmpVehicleProtect> m_protectCars = new List<CmpVehicleProtect>();

	void Start() {
		// The loading splash stays visible from Start until e_fadeIn fades it out.
		m_sprLoading = uiToolkitTop.addSprite("uiLoading.png", 0, 0, 100);
		GuiTools.setCTR_pos(m_sprLoading, 320f, 480f);
	}

	public void init() {
		MasterControl.instance.reset();

		if (Level.instance == null) this.gameObject.AddComponent<Level>();

		int levelLoad = PlayerPrefs.GetInt("levelLoad", 0);
		SfxGunLoopManager.reset();

		Level.setLevel(levelLoad);
		parse(Level.level);
	}

	// delayed Start;
	public void Update() {
		// The flag makes init run exactly once, on the first frame after loading has finished.
		if (!Application.isLoadingLevel && !m_initialized) {
			m_initialized = true;
			init();
		}
	}

	private void parse(LevelData lvl) {
		Debug.Log("parse lvl: " + lvl.title);
		// Set again at the end of e_fadeIn, so level time excludes the fade.
		lvl.timeStart = Time.time;
		lvl.init();
		lvl.parseAndLinkTiles(tilesNodes);
		LevelGenerator.instance.reset(lvl);
		// Each a_protect entry maps a ScoringControl.e_type to a speed scale
		// for an escort vehicle.
		foreach (DictionaryEntry e in Level.level.a_protect) {
			print(">> protect: " + e.Key + ", " + e.Value);
			ScoringControl.e_type type = (ScoringControl.e_type) e.Key;

			int i;
			Transform protectVehicle = null;
			// The first child whose name matches the entry's type is used. If none matches, that
			// entry gets no escort.
			for (i=0; i<carsNode.transform.childCount; i++) {
				Transform c = carsNode.transform.GetChild(i);
				if (type == ScoringControl.e_type.busSchool && c.name == "truck_03") {
					protectVehicle = c;
					break;
				} else if (type == ScoringControl.e_type.busSwat && c.name == "truck_06") {
					protectVehicle = c;
					break;
				} else if (type == ScoringControl.e_type.carAmbulance && c.name == "car_03") {
					protectVehicle = c;
					break;
				} else if (type == ScoringControl.e_type.carCop && (c.name == "car_17" || c.name == "car07_normal")) {
					protectVehicle = c;
					break;
				} else if (type == ScoringControl.e_type.carPinkCadillac && c.name == "car_08") {
					protectVehicle = c;
					break;
				} else if (type == ScoringControl.e_type.carPizza && c.name == "car_20") {
					protectVehicle = c;
					break;
				} else if (type == ScoringControl.e_type.carSoldier && c.name == "car_06") {
					protectVehicle = c;
					break;
				} else if (type == ScoringControl.e_type.carTaxi && c.name == "car_01") {
					protectVehicle = c;
					break;
				} else if (type == ScoringControl.e_type.truck && c.name == "truck_01") {
					protectVehicle = c;
					break;
				}
			}

			if (protectVehicle != null) {
				GameObject protectCar = new GameObject("PROTECT");

				GameObject carShadow = null;
				for (i=0; i<protectVehicle.childCount; i++) {
					// Non-shadow children are copied; the shadow child itself is moved (not
					// copied) under the new PROTECT object, so it leaves the template car and
					// the next child takes its index.
					if (protectVehicle.GetChild(i).name.IndexOf("shadow_") == -1) {
						GameObject copyChild = (GameObject) Instantiate(protectVehicle.GetChild(i).gameObject);
						copyChild.transform.parent = protectCar.transform;
					}
					// Example: children body, shadow_a, wheel. At i=0 body is copied. At i=1
					// shadow_a is moved and i drops back to 0, so the next pass at 1 reads wheel.
					if (protectVehicle.GetChild(i).name.IndexOf("shadow_") == 0) {
						carShadow = protectVehicle.GetChild(i).gameObject;
						carShadow.transform.parent = protectCar.transform;
						i--;
					}
				}

				CmpVehicleProtect cmpCarProtect = protectCar.AddComponent<CmpVehicleProtect>();
				cmpCarProtect.m_shadow = carShadow;
				// The entry's value has to be a boxed float for this cast to succeed.
				cmpCarProtect.speedScale = (float) e.Value;
				cmpCarProtect.matPhysics = matPhysics;
				cmpCarProtect.initSetup();

				m_protectCars.Add(cmpCarProtect);
			}

			// This loop sits inside the entry loop, so after each entry every escort created so
			// far gets initMove(0).
			for (i=0; i<m_protectCars.Count; i++) {
				m_protectCars[i].initMove(0f);
			}
		}

		feetA.SetSkin(lvl.shoeNr);
		feetB.SetSkin(lvl.shoeNr);

		guiGame.init();
		// The coroutine is started by name, so the string must match the method's name.
		StartCoroutine("e_fadeIn");

		SfxManager.playMusic("musicGame");

		Constants.initialized = true;
		Constants.pause = false;
	}

	public IEnumerator e_fadeIn() {
		float dur = 0.25f;
		m_sprLoading.hidden = false;
		// Fades the splash's parent to alpha 0 over 0.25 s, then calls fnDoneFadeLoadingSplash by
		// name to hide the sprite.
		iTween.FadeTo(m_sprLoading.parent.gameObject, iTween.Hash("alpha",0f, "time",dur, "oncompletetarget",gameObject, "oncomplete","fnDoneFadeLoadingSplash"));
		// The black fade starts halfway through the splash fade, and the clock is reset 0.3 s
		// later.
		yield return new WaitForSeconds(dur/2f);
		GuiBlackFade.fade(false, 0.3f);
		yield return new WaitForSeconds(0.3f);

		// zero start time
		Level.level.timeStart = Time.time;
	}
	public void fnDoneFadeLoadingSplash() {
		m_sprLoading.hidden = true;
	}
}
