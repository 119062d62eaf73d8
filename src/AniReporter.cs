/*
 * Drives a looping reporter animation. Start sets clip speeds, adds frame-snap components to two
 * named children and ends by calling stop, so the reporter starts hidden. init turns the animation
 * on, shows the renderers and starts e_animate. e_animate plays a random clip with a voice sound,
 * waits for the clip's length and starts itself again. Update swings the TV background on x while
 * active, and stop ends the loop and rewinds every clip.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AniReporter : MonoBehaviour 
{
	public Animation ani;
	bool m_active;
	
	List<AniReporterFrameSnap> aniFrameStops = new List<AniReporterFrameSnap>();
	
	public GameObject tvBackground;
	float m_shakeDis = 20;
	List<string> clips = new List<string>();
	string m_lastClipId = string.Empty;
	
	void Start()
	{
		// Duplicates weight the random pick: of the 8 entries, mouth1 and mic have 3 each, so each
		// comes up 3 times in 8.
		clips.Add("eye0");
		clips.Add("mouth0");
		clips.Add("mouth1");
		clips.Add("mouth1");
		clips.Add("mouth1");
		clips.Add("mic");
		clips.Add("mic");
		clips.Add("mic");
		
		foreach(AnimationState state in ani)
		{
			state.speed = 0.75f;
		}
		
		ArrayList frameSnapNames = new ArrayList();
		frameSnapNames.Add("d_mouthSwitch");
		frameSnapNames.Add("d_eyeSwitch");
	
		Transform[] subs = ani.transform.GetComponentsInChildren<Transform>();
		foreach(Transform sub in subs)
		{
			if(frameSnapNames.IndexOf(sub.name) != -1)
			{
				aniFrameStops.Add(sub.gameObject.AddComponent<AniReporterFrameSnap>());
			}
		}
	
		tvBackground.transform.localScale = Vector3.one*GuiTools._scale;
		
		stop ();
	}
	public void stop()
	{
		m_active = false;
		foreach(string clip in clips)
		{
			ani.Stop(clip);
			ani.Rewind(clip);
		}
		ani.Stop();
		ani.enabled = false;
		
		foreach(AniReporterFrameSnap aniFrameStop in aniFrameStops)
		{
			aniFrameStop.enabled = false;
		}
		
		setVisible(false);
		StopCoroutine("e_animate");
		StopAllCoroutines();
	}
	void Update()
	{
		if(m_active)
		{
			// With m_shakeDis at 20, x goes from 4.951172 - 40 = -35.048828 when the sine is -1 up
			// to 4.951172 when the sine is 1.
			float posX = 4.951172f-m_shakeDis;
			posX += fnGetSinLoop(10.5f)*m_shakeDis;
			
			tvBackground.transform.position = new Vector3(posX,tvBackground.transform.position.y, tvBackground.transform.position.z);
		}
	}
	public void init(float panicScale)
	{
		ani.enabled = true;
		foreach(AniReporterFrameSnap aniFrameStop in aniFrameStops)
		{
			aniFrameStop.enabled = true;
		}

		setVisible(true);
		
		m_active = true;
		StartCoroutine("e_animate");
	}
	
	string getClip()
	{
		// The int version of Random.Range leaves out the upper bound, so every entry in clips
		// can be chosen.
		int rnd = Random.Range(0,clips.Count);
		return clips[rnd];
	}
	
	IEnumerator e_animate()
	{
		if(m_lastClipId != string.Empty )
		{
			ani.Stop(m_lastClipId);
		}
		
		string clip = getClip();
		float t = play(clip);
		SfxManager.playVoiceSet("news", transform.position);
		
		yield return new WaitForSeconds(t+0.1f);
		StartCoroutine("e_animate");
	}
	
	float play(string id)
	{
		if(ani.GetClip(id) != null)
		{
			float a = ani.GetClip(id).length;
			ani.Play(id);
			return a;
		}
		else
		{
			// A missing clip gives a length of 0, so e_animate waits only 0.1 s before it picks
			// again.
			return 0;
		}
		
	}
	
	public void setVisible(bool state)
	{
		Renderer[] rendList = ani.transform.GetComponentsInChildren<Renderer>();
		foreach(Renderer rend in rendList)
		{
			rend.enabled = state;
		}
		
		tvBackground.renderer.enabled = state;
	}
	float fnGetSinLoop(float intTime)
	{
		// Gives one full sine period every intTime seconds: with 10.5, a Time.time of 2.625 is a
		// quarter turn and returns 1.
		return Mathf.Sin((Time.time % intTime) / intTime * Mathf.PI *2);
	}
}
