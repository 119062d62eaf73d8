/*
 * Keeps one gun sound per side playing while any tracked human of that side is firing. startGun
 * and endGun add or remove the CmpHuman in that side's static list. evaluateSounds then compares
 * the list size with the count saved on the previous call, and plays or stops that side's clip
 * when it has changed. reset empties both lists and counts and stops both clips.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SfxGunLoopManager {
	public enum e_type {police, solider};

	private static List<CmpHuman> trackPolice = new List<CmpHuman>();
	private static List<CmpHuman> trackSoldier = new List<CmpHuman>();
	private static int countPolice = 0;
	private static int countSoldier = 0;

	public static void reset(){
		trackPolice = new List<CmpHuman>();
		trackSoldier = new List<CmpHuman>();
		countPolice = 0;
		countSoldier = 0;
		SfxManager.stop("gunPolice01");
		SfxManager.stop("gunSoldier01");
	}

	public static void startGun(e_type type, CmpHuman id){
		if(type == e_type.police){
			// Each human is listed at most once, so a repeated startGun leaves the count
			// unchanged.
			if(trackPolice.IndexOf(id) == -1){
				trackPolice.Add(id);
			}
		} else {
			if(trackSoldier.IndexOf(id) == -1){
				trackSoldier.Add(id);
			}
		}

		evaluateSounds(type, id.transform.position);
	}
	
	public static void endGun(e_type type, CmpHuman id){
		if(type == e_type.police){
			if(trackPolice.IndexOf(id) != -1){
				trackPolice.Remove(id);
			}
		} else {
			if(trackSoldier.IndexOf(id) != -1){
				trackSoldier.Remove(id);
			}
		}
		
		evaluateSounds(type, id.transform.position);
	}

	private static void evaluateSounds(e_type type, Vector3 pos){
		if(type == e_type.police){
			// Play is called again on any change to a nonzero count, for example when firing
			// police go from 1 to 2.
			if(trackPolice.Count != countPolice){
				if(trackPolice.Count == 0){
					SfxManager.stop("gunPolice01");
				} else {
					SfxManager.play("gunPolice01");
				}
			}
		} else if(type == e_type.solider){
			if(trackSoldier.Count != countSoldier){
				if(trackSoldier.Count == 0){
					SfxManager.stop("gunSoldier01");
				} else {
					SfxManager.play("gunSoldier01");
				}
			}
		}

		countPolice = trackPolice.Count;
		countSoldier = trackSoldier.Count;
	}
}
