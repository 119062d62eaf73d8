/*
 * Shows footprint stamps and smoke puffs where a foot lands, drawing both from pools built in
 * Start from fingerFxObjs' children. stampFx takes a stamp through getStamp, which recycles the
 * oldest stamp in use when none is free. It also takes a smoke emitter, which ieRemoveSmoke
 * returns after two seconds. Update frees stamps once they fall behind clipZPosB.
 */
using UnityEngine;
using System.Collections;

public class FingerFxGenerator : MonoBehaviour
{
	public GameObject		fingerFxObjs;

	public static FingerFxGenerator	instance;
	
	public ArrayList		m_stampsFree = new ArrayList();
	public ArrayList		m_stampsUse = new ArrayList();
	/// <summary>
	/// Holds the time each stamp was last placed, keyed by its name. Start renames stamps with
	/// their child index so the keys are unique.
	/// </summary>
	public Hashtable		m_stampsTime = new Hashtable();
	
	
	public ArrayList		m_smokeFree = new ArrayList();
	public ArrayList		m_smokeUse = new ArrayList();
	
	public float			feetScale = 1.35f;
	
	
	void Start()
	{
		m_smokeUse = new ArrayList();
		m_smokeFree = new ArrayList();
		
		m_stampsFree = new ArrayList();
		m_stampsUse = new ArrayList();
		
		instance = this;
		
		for(int i=0; i<fingerFxObjs.transform.childCount; i++)
		{
			Transform t = fingerFxObjs.transform.GetChild(i);
			string name = t.name;
			
			if((name.IndexOf("fingerStampA") != -1) || (name.IndexOf("fingerStampB") != -1))
			{
				m_stampsFree.Add(t);
				t.localScale = Vector3.one * feetScale;
				t.name = "fingerStamp"+i;
				
				m_stampsTime[t.name] = 0f;
				
				setVisible(t, false, false);
			}
			else
			if(name.IndexOf("fingerStampFx") != -1)
			{
				m_smokeFree.Add(t);
				setVisible(t, false, true);
			}
		}
	}

	void Update()
	{
		if(!Constants.pause)
		{
			ArrayList del = new ArrayList();
			for(int i=0; i<m_stampsUse.Count; i++)
			{
				Transform t = (Transform)m_stampsUse[i];
				// A stamp is freed once its z plus 30 is below clipZPosB. Stamps are collected
				// first and moved afterwards, so m_stampsUse is not changed during the scan.
				if(t.position.z + 30 < MasterControl.instance.clipZPosB)
					del.Add(t);
			}
			
			for(int i=0; i<del.Count; i++)
			{
				Transform t = (Transform)del[i];
				
				setVisible(t, false, false);
				m_stampsUse.Remove(t);
				m_stampsFree.Add(t);
			}
		}
	}

	public static void stampFx(Vector3 pos, bool isLeft)
	{
		// The right foot's print is the left one mirrored, as the feet themselves are.
		Transform t = getStamp();
		// Stamps sit at the fixed height Constants.z_fingerStamp, while the smoke keeps the full
		// pos.
		t.position = new Vector3(pos.x, Constants.z_fingerStamp, pos.z);
		t.localScale = new Vector3(isLeft ? instance.feetScale : -instance.feetScale, instance.feetScale, instance.feetScale);
		setVisible(t, true, false);
		
		ParticleEmitter sm = getSmoke();
		if(sm != null)
		{
			sm.transform.position = pos;
			setVisible(sm.transform, true, true);
			sm.Emit();
			instance.StartCoroutine(instance.ieRemoveSmoke(sm));
		}
	}
	
	private static ParticleEmitter getSmoke()
	{
		if(instance.m_smokeFree.Count > 0)
		{
			int r = Random.Range(0, instance.m_smokeFree.Count);
			
			Transform t = (Transform)instance.m_smokeFree[r];
			instance.m_smokeFree.Remove(t);
			instance.m_smokeUse.Add(t);
			
			return t.GetComponent<ParticleEmitter>();
		}
		
		return null;
	}
	
	private IEnumerator ieRemoveSmoke(ParticleEmitter sm)
	{
		yield return new WaitForSeconds(2);
		
		setVisible(sm.transform, false, true);
		
		m_smokeUse.Remove(sm.transform);
		m_smokeFree.Add(sm.transform);
	}
	
	
	/// <summary>
	/// Chooses a random free stamp. With none free, it reuses the stamp with the earliest time
	/// (times 3.0, 5.2 and 4.1 pick the first), stamps it with the current time and moves it to the
	/// end of the used list.
	/// </summary>
	private static Transform getStamp()
	{
		if(instance.m_stampsFree.Count > 0)
		{
			int r = Random.Range(0, instance.m_stampsFree.Count);
			Transform t = (Transform)instance.m_stampsFree[r];
			instance.m_stampsFree.RemoveAt(r);
			instance.m_stampsUse.Add(t);
			instance.m_stampsTime[t.name] = Time.time;
			return t;
		}
		
		// find oldest
		int oldestIdx = 0;
		float time = Time.time;
		for(int i=0; i<instance.m_stampsUse.Count; i++)
		{
			Transform t = (Transform)instance.m_stampsUse[i];
			if((float)instance.m_stampsTime[t.name] < time)
			{
				time = (float)instance.m_stampsTime[t.name];
				oldestIdx = i;
			}
		}
		Transform oldest = (Transform)instance.m_stampsUse[oldestIdx];
		instance.m_stampsTime[oldest.name] = Time.time;
		instance.m_stampsUse.Remove(oldest);
		instance.m_stampsUse.Add(oldest);
		return oldest;
	}
	
	
	/// <summary>
	/// Toggles only the game object's active state.
	/// </summary>
	private static void setVisible(Transform tr, bool visible, bool isSmoke)
	{
		tr.gameObject.active = visible;
	}
}
