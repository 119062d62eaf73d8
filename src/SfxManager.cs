/*
 * Plays pooled AudioSources by lowercase id and thins out overlapping sounds. Awake collects every
 * child AudioSource under its lowercased object name. addSfxSource appends each one to parallel
 * lists that share one index. The static calls forward to the single instance. _play resolves the
 * id, asks checkDoNotMergeSkip whether to sound it, and passes ids it cannot find to playSet.
 * Music, one attached loop and the voice sets are tracked separately, and setMute stores the mute
 * flag in PlayerPrefs.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class SfxManager : MonoBehaviour {
	/// <summary>
	/// Parallel to m_ids: index nr in each list refers to the same sound.
	/// </summary>
	private List<AudioSource> m_srcs 			= new List<AudioSource>();
	private List<float> m_srcsVolume 			= new List<float>();
	private List<string> m_ids 					= new List<string>();

	private AudioSource m_musicSrc;
	private AudioSource m_loopAttachedSrc;

	private List<float> m_timePlay				= new List<float>();
	private List<Vector3> m_mergeTimeSpace		= new List<Vector3>();
	private List<int> m_mergeRecentPlayIds		= new List<int>();
	private int m_mergeMaxItems					= 4;
	private float m_mergeSnapRadius				= 90;

	/// <summary>
	/// Set in Awake, and most static methods dereference it, so they must not run before this
	/// component has awoken.
	/// </summary>
	public static SfxManager instance 			= null;
	public static bool isMuted;

	private void Awake () {
		instance 		= this;
		m_srcs 			= new List<AudioSource>();
		m_ids 			= new List<string>();
		m_timePlay		= new List<float>();
		m_srcsVolume 	= new List<float>();

		//get all sfx sources
		var srcs 	= transform.GetComponentsInChildren<AudioSource>();
		int i 		= 0;
		foreach(AudioSource src in srcs){
			addSfxSource (src, src.gameObject.name.ToLower ());
			i++;
		}

		scaleVolume("horn01", 1.5f);
		scaleVolume("horn02", 1.5f);
		scaleVolume("horn03", 1.5f);
		scaleVolume("horn04", 1.5f);
		isMuted = PlayerPrefs.GetInt("mute") == 1 ? true : false;
		setMute (isMuted);
	}

	private void Start () {
	}

	/// <summary>
	/// Returns true when the clip at nr should sound. A clip whose id contains one of the listed
	/// words always plays. Any other clip is dropped when pos.z is beyond MasterControl.clipZPosA,
	/// or while its own previous play is still running. It is also dropped when another recent clip
	/// is still playing within m_mergeSnapRadius (90); that distance is taken between the positions
	/// stored at each clip's last play.
	/// </summary>
	private static bool checkDoNotMergeSkip(int nr, Vector3 pos){
		string id = instance.m_ids [nr];

		//whitelisted sounds to skip merge
		if(
			 id.IndexOf("news") != -1
		  || id.IndexOf ("expl") != -1 
		  || id.IndexOf ("stomp") != -1
		  || id.IndexOf ("whoosh") != -1
		  || id.IndexOf ("gun") != -1
		  || id.IndexOf ("ui") != -1
		  || id.IndexOf ("roar") != -1
		  || id.IndexOf ("rocket") != -1	
		  )
		{
			return true;
		}

		//SKIP ALL SOUNDS DISTANT FROM PLAYER + Z CLIP THRESHOLD
		if(MasterControl.instance != null){
			if(pos.z > MasterControl.instance.clipZPosA){
				return false;
			}
		}

		// m_timePlay holds the time the clip's last play ends, and is 0 before its first play.
		if(Time.time > instance.m_timePlay[nr]){
			//check if snap to most recently played clip is close enough to group in one sfx
			foreach(int recentPlayId in instance.m_mergeRecentPlayIds){
				if(recentPlayId != nr){
					if(Time.time < instance.m_timePlay[recentPlayId]){
						var v = instance.m_mergeTimeSpace[recentPlayId] - instance.m_mergeTimeSpace[nr];
						float dist = v.magnitude;

						if(dist <= instance.m_mergeSnapRadius){
							return false;
						}
					}
				}
			}
			//if not group, add and clear
			if(instance.m_mergeRecentPlayIds.Count < instance.m_mergeMaxItems){
				instance.m_mergeRecentPlayIds.Add (nr);
			} else {
				instance.m_mergeRecentPlayIds.Insert(0, nr);
				instance.m_mergeRecentPlayIds.RemoveAt(instance.m_mergeMaxItems);
			}

			return true;
		}
		return false;
	}

	/// <summary>
	/// Appends one entry to every parallel list, so the new index matches across them, and resets
	/// playback settings the source may carry over. Called from Awake and by SfxVoiceSet for voice
	/// clips.
	/// </summary>
	public static void addSfxSource(AudioSource src, string id){
		//add safe values in case of inheriting from other sounds
		src.playOnAwake 	= false;
		src.minDistance 	= 50;
		src.maxDistance 	= 500;
		src.dopplerLevel 	= 0;

		instance.m_srcs.Add(src);
		instance.m_srcsVolume.Add(src.volume);
		instance.m_timePlay.Add(0);
		instance.m_mergeTimeSpace.Add(Vector3.zero);

		instance.m_ids.Add (id);


	}

	private void scaleVolume(string id, float s){
		int nr = m_ids.IndexOf (id);
		if(nr != -1){
			AudioSource src = m_srcs [nr];
			if(src.clip != null){
			}
		}
	}

	private static float getRandomPitch(){
		return 1.0f + Random.Range (0.0f, 0.2f);
	}

	public static void play(string id, Vector3 pos, float pitch){
		instance._play (id, pos, pitch);
	}
	public static void play(string id, float pitch){
		instance._play (id, Vector3.zero, pitch);
	}
	public static void play(string id, Vector3 pos){
		instance._play (id, pos, getRandomPitch ());
	}
	public static void play(string id){
		instance._play (id, Vector3.zero, getRandomPitch ());
	}

	public static void stop(string id){
		instance._stop (id);
	}
	public void _stop(string id){
		id = id.ToLower ();
		int nr = m_ids.IndexOf (id);

		if(nr != -1 && nr < m_srcs.Count && m_srcs[nr] != null){
			AudioSource src	= m_srcs [nr];
			src.transform.position = new Vector3(999999, 0, 0);
			src.Stop();
			src.Pause();
		}
	}

	/// <summary>
	/// Unknown ids go to playSet, whose random pick comes back here with a concrete id. A found
	/// source only sounds if checkDoNotMergeSkip agrees and it has a clip.
	/// </summary>
	public void _play(string id, Vector3 pos, float pitch){
		id = id.ToLower ();
		int nr = m_ids.IndexOf (id);

		if(nr != -1 && nr < m_srcs.Count){
			if(m_srcs[nr] != null && checkDoNotMergeSkip(nr, pos)){
				AudioSource src	= m_srcs [nr];
				src.pitch 			= pitch;

				if(src.clip != null){
					// Vector3.zero stands for no position given, so the sound is placed at the
					// player.
					if(pos == Vector3.zero){
						src.transform.position = MasterControl.playerPos;
					} else {
						src.transform.position = pos;
					}
					//Merge timers
					m_timePlay[nr] = Time.time + src.clip.length;
					m_mergeTimeSpace[nr] = src.transform.position;
					
					src.Play ();
				}
			}
		} else {
			playSet (id, pos);
		}
	}

	public static void setMusicVolume(float p){
		setMusicVolume (p, false);
	}

	public static void setMusicVolume(float p, bool absolute){
		if(instance.m_musicSrc != null){
			// Without absolute, p from 0 to 1 maps linearly onto 10% to 100% of sMax. For example,
			// p = 0 gives about 0.0357 and p = 1 gives sMax.
			float sMax 						= 0.3565217f;

			if(!absolute){
				instance.m_musicSrc.volume 		= p * (0.9f * sMax) + 0.1f * sMax;
			} else {
				instance.m_musicSrc.volume 		= p;
			}
		}
	}

	public static void playMusic(string id){
		instance._playMusic (id);
	}

	/// <summary>
	/// Acts only while regular music is playing: that track is paused and the special track starts.
	/// </summary>
	public static void playSpecialMusic(){
		if(instance.m_musicSrc.isPlaying){
			instance.m_musicSrc.Pause();
			instance._playMusic ("musicSpecial");
		}
	}

	public void _playMusic(string id){
		id = id.ToLower ();
		int nr = m_ids.IndexOf (id);

		if(nr != -1 && nr < m_srcs.Count && m_srcs[nr] != null){
			AudioSource src	= m_srcs [nr];

			if(src.clip != null){
				// The special track restarts from its beginning and is not made the music source.
				// m_musicSrc therefore stays on the paused regular track, and the setMusicVolume
				// call below changes that one.
				if(id == "musicspecial"){
					src.Stop ();
				} else {
					m_musicSrc			= src;
					src.loop			= true;
				}
				src.Play();
				setMusicVolume(1);
			}
		}
	}

	/// <summary>
	/// Only one attached loop is remembered; a new call replaces the reference without stopping the
	/// earlier source.
	/// </summary>
	public static void playAttachedLoop(string id, Vector3 pos){
		print ("PLAY LOOP ATTACHED "+id);
		id = id.ToLower ();
		int nr = instance.m_ids.IndexOf (id);

		if(nr != -1 && nr < instance.m_srcs.Count && instance.m_srcs[nr] != null){
			AudioSource src	= instance.m_srcs [nr];

			if(src.clip != null){
				instance.m_loopAttachedSrc	= src;
				src.transform.position		= pos;
				src.loop					= true;
				src.Play();
			}
		}
	}

	public static void stopAttachedLoop(){
		if(instance.m_loopAttachedSrc != null){
			instance.m_loopAttachedSrc.Stop();
		}
	}

	private void playSet(string id){
		playSet(id, Vector3.zero);
	}
	/// <summary>
	/// Maps a set name to its member ids and plays one chosen at random; play lowercases the choice
	/// again. An unknown name plays nothing and is logged only in debug.
	/// </summary>
	private void playSet(string id, Vector3 pos){
		List<string> ids = new List<string>();
		switch(id){
		case "expl":
			ids = new List<string>(){"expl01", "expl02", "expl03", "expl04", "expl05"};
			break;
		case "whoosh":
			ids = new List<string>(){"whoosh01", "whoosh02", "whoosh03", "whoosh04"};
			break;
		case "squash":
			ids = new List<string>(){"squash01", "squash02", "squash03", "squash04", "squash05", "squash06", "squash07", "squash08", "squash09"};
			break;
		case "shred":
			ids = new List<string>(){"shred01", "shred02", "shred03", "shred04", "shred05"};
			break;
		case "horn":
			ids = new List<string>(){"horn01", "horn02", "horn03", "horn04"};
			break;
		case "gunpolice":
			ids = new List<string>(){"gunPolice01", "gunPolice02", "gunPolice03", "gunPolice04"};
			break;
		case "gunsoldier":
			ids = new List<string>(){"gunSoldier01", "gunSoldier02", "gunSoldier03", "gunSoldier04"};
			break;
		case "ricochet":
			ids = new List<string>(){"ricochet01", "ricochet02", "ricochet03"};
			break;
		case "cardoor":
			ids = new List<string>(){"carDoor01", "carDoor02"};
			break;
		case "roar":
			ids = new List<string>(){"roar01", "roar02", "roar03", "roar04", "roar05"};
			break;
		default:
			if(Constants.debug){
				Debug.Log ("GCAN'T PLAYBACK SOUND-SET WITH ID: >"+id+"<");
			}
		break;
		}
		
		if(ids.Count > 0){
			string idT = ids[Random.Range(0, ids.Count)];
			play(idT, pos);
		}
	}

	private List<SfxVoiceSet> voiceSetsData 	= new List<SfxVoiceSet>();
	private List<string> voiceSetsId 			= new List<string>();

	public static void addVoiceSet(SfxVoiceSet voiceSet){
		instance.voiceSetsData.Add(voiceSet);
		instance.voiceSetsId.Add(voiceSet.id);
	}
	/// <summary>
	/// The id is lowercased to match SfxVoiceSet.id, which is the lowercased name of the folder
	/// transform. Unknown ids are ignored, and with duplicate ids the first set registered wins.
	/// </summary>
	public static void playVoiceSet(string id, Vector3 pos){
		id 			= id.ToLower ();
		int nr 		= instance.voiceSetsId.IndexOf(id);
		if(nr != -1){
			instance.voiceSetsData[nr].play(pos);
		}
	}

	public static void setMute(bool state){
		isMuted 									= state;
		PlayerPrefs.SetInt ("mute", isMuted?1:0);
		AudioListener.volume 						= state ? 0 : 1;
		AudioListener.pause							= state;
	}
}
