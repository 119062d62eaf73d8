using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class SfxVoiceSet {
	public string id 								= string.Empty;
	private List<string> sfxIds 					= new List<string>();
	private List<float> sfxLength 					= new List<float>();
	private float timeGap 							= 4.0f;
	private float time;
	private static float timeGlobal;
	private int playedLast							= -1;

	public SfxVoiceSet(Transform dirSfx, float timeGap, float chance){
		this.timeGap = timeGap;

		id 											= dirSfx.name.ToLower ();
		var srcs 									= dirSfx.GetComponentsInChildren<AudioSource>();
		foreach(AudioSource src in srcs){
			//add some general variations
			src.volume			= 1.0f;
			src.panLevel 		= 0.2f;
			src.priority		= 190;

			string sfxId		= (this.id + "_" + src.transform.name.ToLower());
			SfxManager.addSfxSource (src, sfxId);
			sfxIds.Add(sfxId);

			sfxLength.Add(src.clip.length);
		}
		time = timeGlobal 							= Time.time;
	}
	
	public void play(Vector3 pos){
		pos.y = 450;
		// time is when the last line ends. For example, a 2 s clip started at 10 with timeGap 4
		// allows the next line only after 16.
		if(Time.time > time + timeGap){
			// scream ignores the shared gap, and neither scream nor news moves it forward below.
			if(Time.time > timeGlobal + 1.5f || id == "scream"){
				//no repeat last clip
				List<int> sfxIdsT = new List<int>();
				for(int i = 0; i < sfxIds.Count; i++){
					// Excludes the last clip, unless the set has only that one.
					if(i != playedLast || sfxIds.Count == 1){
						sfxIdsT.Add(i);
					}
				}

				//distinct voice pitch as another variation
				float pitch = 1.0f;
				if(id.IndexOf("tank") == -1 && id.IndexOf("cop") == -1){
					pitch 	= 1.0f + Random.Range(0.0f, 0.2f);
				}

				int nr 				= sfxIdsT[Random.Range (0, sfxIdsT.Count)];
				playedLast 			= nr;
				SfxManager.play (sfxIds[nr], pos, pitch);
				time				= Time.time + sfxLength[nr];
				if(id != "scream" && id != "news"){
					timeGlobal			= time;
				}
			}
		}
	}
}
