/*
 * Runs the menu flow. Start stores the instance and launches an init coroutine that resets pause
 * and time scale, plays title music and picks the first screen from the "levelLeave" PlayerPrefs
 * value. GoTo applies per-screen side effects, then starts a transition that fades out the last
 * shown screen and fades in the new one. The static methods run coroutines on the stored instance,
 * so they need Start to have run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class InitMenu : MonoBehaviour {
    public static InitMenu instance;

    private static float timeFade = 0.2f;
    /// <summary>
    /// Screen currently shown; empty until the first transition, which therefore skips the exit
    /// fade.
    /// </summary>
    private static string m_lastState = string.Empty;

    void Start () {
        instance = this;
        StartCoroutine(e_init());
    }

    IEnumerator e_init() {
        m_lastState = string.Empty;
        Constants.pause = false;
        Time.timeScale = 1.0f;
        Constants.initScene();

        yield return new WaitForSeconds(timeFade);


        SfxManager.playMusic("bgm_title");

        // -1 or 0 lead to the title; any other value, say 3, sets level 3 and shows game over, and
        // the key is reset to -1 either way.
        int levelLeaveNr = PlayerPrefs.GetInt("levelLeave", -1);

        if (levelLeaveNr == -1) {
            GoTo("title");
        }
        else if (levelLeaveNr == 0) {
            PlayerPrefs.SetInt("levelLeave",-1);
            GoTo("title");
        }
        else {
            Level.setLevel(levelLeaveNr);
            PlayerPrefs.SetInt("levelLeave", -1);
            GoTo("gameOver");
        }


    }

    public static void GoTo (string state) {
        if (state == "title") {
            PlayerPrefs.SetInt("levelLeave", -1);

            if (GameCenterBinding.isGameCenterAvailable()) {
                print("GAMECENTER IS AVAILABLE");
                GameCenterBinding.authenticateLocalPlayer();
            }

        }
        else if (state == "gameOver") {

            // Counts each entry to the game over screen.
            int numPlayed = PlayerPrefs.GetInt("numPlayed", 0);
            numPlayed++;
            PlayerPrefs.SetInt("numPlayed",numPlayed);

        }

        instance.StartCoroutine(e_GoTo(state));
    }

    public static IEnumerator e_GoTo (string state) {
        if (m_lastState != string.Empty) {
            SfxManager.play("uiFade");
            
            // The exit runs for 0.2 s, then 0.1 s more passes before the new screen enters.
            GoToExit(m_lastState, timeFade);
            yield return new WaitForSeconds(timeFade);
        }

        yield return new WaitForSeconds(0.1f);

        GoToEnter(state, timeFade);
        m_lastState = state;

        yield return new WaitForSeconds(0.1f);

    }

    static void GoToExit(string state, float time) {
        switch (state)
		{
			case "title":
				instance.StartCoroutine(GuiTitle.instance.e_UiExit(time));
				break;
			
            case "mission":
                instance.StartCoroutine(GuiMission.instance.e_UiExit(time));
                break;
			
            case "gameOver":
				instance.StartCoroutine(GuiGameOver.instance.e_UiExit(time));
				break;
			
            // Unknown states only print a message and start no coroutine.
            default:
				print ("CANT EXIT UI: " + state);
				break;
		}
	}
	
	static void GoToEnter(string state, float time) {
		switch (state)
		{
			case "title":
				instance.StartCoroutine(GuiTitle.instance.e_UiEnter(time));
				break;
			
            case "mission":
                instance.StartCoroutine(GuiMission.instance.e_UiEnter(time));
                break;
			
            case "gameOver":
				instance.StartCoroutine(GuiGameOver.instance.e_UiEnter(time));
				break;
			
            default:
				print ("CANT ENTER UI: " + state);
				break;
		}
	}

}
