/*
 * Forces a full garbage collection once every frameFreq frames.
 */
using UnityEngine;
using System;

class GarbageCollectManager : MonoBehaviour {
	public int frameFreq = 30;

	void Update() {
		if(Time.frameCount%frameFreq == 0)
		{
			GC.Collect();
		}
	}
}
