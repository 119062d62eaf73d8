/*
 * Keeps static per-type lists of achievement checks. When a score or tile-block update is
 * signalled, it runs each check, reports passing ones to Game Center at 100 percent and drops them
 * from their list. Start must run before any addCheckCall, because Start allocates the lists.
 */
using UnityEngine;
using System.Collections.Generic;

public class AchievementsControl : MonoBehaviour {
	//scoring, tile blocks, kill vehicles, kill humans
	public enum e_updateType{
		score = 0,
		tileBlock,
		killVehicle,
		killHuman,
		timeInterval
	}
	
	/// <summary>
	/// Indexed by the integer value of e_updateType; Start creates entries for indices 0 and 1
	/// only, which are score and tileBlock.
	/// </summary>
	private static List<AchievementsControlInstance>[] list;
	
	void Start () {
		int numTypes = 2;
		list = new List<AchievementsControlInstance>[numTypes];
		for(int i=0;i<numTypes;i++){
			list[i] = new List<AchievementsControlInstance>();
		}
	}
	
	public static void addCheckCall(string id, e_updateType updateType, MonoBehaviour c, string functionName){
		int intType = (int)updateType;
		AchievementsControlInstance o = new AchievementsControlInstance(id, c, functionName);
		list[intType].Add(o);
	}
	
	public static void updateScore(){
		updateType(e_updateType.score);
	}
	
	public static void updateTileBlock(){
		updateType(e_updateType.tileBlock);
	}
	
	private static void updateType(e_updateType type){
		// Passing checks are collected here and removed after the loop, because removing from a
		// List while foreach walks it throws. They are removed even when Game Center is
		// unavailable, so each registration is reported at most once.
		List<AchievementsControlInstance>  achievemented = new List<AchievementsControlInstance>();	
		foreach(AchievementsControlInstance o in list[(int)type]){	
			bool isAchievemented = o.Check();
			if(isAchievemented){
				achievemented.Add(o);
				if (GameCenterBinding.isGameCenterAvailable()) {
					print("ACHIEVEMENT UNLOCKED: "+o.id+" = 100f");
					GameCenterBinding.reportAchievement(o.id, 100f);
				}else{
					print("CAN't SUBMIT ACHIEVEMENT");
				}			
			}
		}
		if(achievemented.Count > 0){
			foreach(AchievementsControlInstance o in achievemented){
				list[(int)type].Remove(o);	
			}
		}
	}
}
