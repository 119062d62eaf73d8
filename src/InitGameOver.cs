/*
 * Ends a level once. trigger stops the generators, records time, score and level number with a
 * success flag, stores the score in PlayerPrefs and reports it to Game Center. It then starts
 * e_fadeLeave on the instance set in Start, which fades out and loads scene 0.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class InitGameOver : MonoBehaviour {
	public static InitGameOver instance = null;
	public ScoringControl scoreControl;
	
	private static bool m_doExit;

	void Start () {
		instance = this;
		m_doExit = false;
	}
	
	public static void LEAVE_GAME(){
		m_doExit = true;
		Constants.pause = true;
		HumanGenerator.EXIT();
		BulletGenerator.EXIT();
		CarGenerator.EXIT();
	}
	
	
	
	#region Game Over Triggers
	public static void trigger(string id){
		// LEAVE_GAME sets m_doExit, so any later trigger before the next Start is ignored.
		if(!m_doExit){
			Debug.Log("GAME OVER: \""+id+"\"");
			LEAVE_GAME();
			
			LevelGameOverData go = new LevelGameOverData();
			go.time = Time.time - Level.level.timeStart;
			go.score = ScoringControl.instance.scoreCount;
			go.levelNum = Level.level.levelNum;
			// Only destroy and distance count as success; an unknown id is logged and success is
			// not assigned.
			switch(id){
			case "time":					
				go.success = false;
				break;
			case "avoid":
				go.success = false;
				break;
			case "destroy":
				go.success = true;
				break;
			case "protect":
				go.success = false;
				break;
			case "death":
				go.success = false;
				break;
				case "distance":
				go.success = true;
				break;
			default :
				Debug.Log("GAME OVER NO MATCHING ID!?! >"+id+"<");
				break;
			}
			Level.gameOverData = go;
			
			

			//Game Center post scores
			PlayerPrefs.SetInt("gameOverScore", ScoringControl.instance.scoreCount);
			PlayerPrefs.SetInt("levelLeave", Level.level.levelNum);
			
			SfxManager.play("gameOverLost");
			
			
			
			
			// Every id marks the level complete, including the failing ids.
				Level.setLevelComplete(Level.level.levelNum);
			
			if (GameCenterBinding.isGameCenterAvailable()) {
				print("REPORT HIGHSCORE: "+ScoringControl.instance.scoreCount );
				GameCenterBinding.reportScore(ScoringControl.instance.scoreCount, "highscores");
			}
			 
			instance.StartCoroutine("e_fadeLeave");
		}
	}
	#endregion
	#region routine
	public IEnumerator e_fadeLeave(){
		yield return new WaitForSeconds(1.5f);
		SfxManager.play("roar02");
		float t = 1.5f;
		GuiBlackFade.fade(true, t);
		yield return new WaitForSeconds(t+0.1f);
		// Time scale is zeroed only after both waits, since WaitForSeconds uses scaled time.
		Time.timeScale = 0f;
		Application.LoadLevel(0);
	}
	#endregion
	
}
