/*
 * Pools explosion effects of four kinds, each with its own free and in-use list, filled in Awake
 * from fxObjs' children. explode spawns an effect through fnGetFreeParticle only inside the z
 * range between clipZPosB and clipZPosA, and only if no effect of the same kind is active within
 * 128 units. It then plays the "expl" sound. removeParticle moves an effect back to its free list.
 */
using UnityEngine;
using System.Collections;

public class FxGenerator : MonoBehaviour {

	public static FxGenerator	instance;
	
	public GameObject			fxObjs;
	
	private ArrayList			m_expl0_free = new ArrayList();
	private ArrayList			m_expl0_use = new ArrayList();
	
	private ArrayList			m_expl1_free = new ArrayList();
	private ArrayList			m_expl1_use = new ArrayList();
	
	private ArrayList			m_expl2_free = new ArrayList();
	private ArrayList			m_expl2_use = new ArrayList();
	
	private ArrayList			m_expl3_free = new ArrayList();
	private ArrayList			m_expl3_use = new ArrayList();
	
	void Awake()
	{
		instance = this;
		
		for(int i=0; i<fxObjs.transform.childCount; i++)
		{
			Transform t = fxObjs.transform.GetChild(i);
			
			// Every child must carry a CmpExplode, since cS is read without a null check.
			CmpExplode cS = t.GetComponent<CmpExplode>();
			if(cS.type == CmpExplode.e_type.smoke)
				m_expl0_free.Add(cS);
			
			if(cS.type == CmpExplode.e_type.fireball)
				m_expl1_free.Add(cS);
			
			if(cS.type == CmpExplode.e_type.fullExplosion)
				m_expl2_free.Add(cS);
			
			if(cS.type == CmpExplode.e_type.muzzleFlash)
				m_expl3_free.Add(cS);
		}
	}
	
	public static void explode(Vector3 pos, CmpExplode.e_type type)
	{
		if(pos.z > MasterControl.instance.clipZPosB && pos.z < MasterControl.instance.clipZPosA)
		{
			float checkRadius = 128;
			bool oneClose = false;
			ArrayList active;
			// Any type other than smoke, fireball and fullExplosion uses the muzzle-flash lists,
			// here and in both methods below.
			if(type == CmpExplode.e_type.smoke)
				active = instance.m_expl0_use;
			else if(type == CmpExplode.e_type.fireball)
				active = instance.m_expl1_use;
			else if(type == CmpExplode.e_type.fullExplosion)
				active = instance.m_expl2_use;
			else
				active = instance.m_expl3_use;
			
			// Only effects of the same kind block a new one, so a fireball next to active smoke
			// still plays.
			foreach(CmpExplode expl in active)
			{
				Vector3 d = pos - expl.transform.position;
				if(d.magnitude <= checkRadius)
				{
					oneClose = true;
					break;
				}
			}
			
			if(!oneClose)
			{
				// A null result means this kind's pool is exhausted, and the explosion and its
				// sound are skipped.
				CmpExplode ex = fnGetFreeParticle(type);
				if(ex != null)
				{
					ex.transform.position = pos;
					
					SfxManager.play("expl", pos);
					
					ex.fx();
				}
			}
		}
	}
	
	private static CmpExplode fnGetFreeParticle(CmpExplode.e_type type)
	{
		ArrayList free;
		ArrayList use;
		
		if(type == CmpExplode.e_type.smoke)
		{
			free = instance.m_expl0_free;
			use = instance.m_expl0_use;
		}
		else if(type == CmpExplode.e_type.fireball)
		{
			free = instance.m_expl1_free;
			use = instance.m_expl1_use;
		}
		else if(type == CmpExplode.e_type.fullExplosion)
		{
			free = instance.m_expl2_free;
			use = instance.m_expl2_use;
		}
		else
		{
			free = instance.m_expl3_free;
			use = instance.m_expl3_use;
		}

		if(free.Count > 0)
		{
			// find a normal free one
			int r = -1;
			// Takes the first free entry whose type matches. Since the lists are filled by type,
			// this is normally index 0.
			for(int i=0; i<free.Count; i++)
			{
				CmpExplode ex = (CmpExplode)free[i];
				if(ex.type == type)
				{
					r= i;
					break;
				}
			}
			
			// we found one
			if(r != -1)
			{
				CmpExplode ex = (CmpExplode)free[r];
				
				free.RemoveAt(r);
				use.Add(ex);
				
				return ex;
			}
		}
		
		return null;
	}
	
	public static void removeParticle(CmpExplode e)
	{
		ArrayList free;
		ArrayList use;
		
		if(e.type == CmpExplode.e_type.smoke)
		{
			free = instance.m_expl0_free;
			use = instance.m_expl0_use;
		}
		else if(e.type == CmpExplode.e_type.fireball)
		{
			free = instance.m_expl1_free;
			use = instance.m_expl1_use;
		}
		else if(e.type == CmpExplode.e_type.fullExplosion)
		{
			free = instance.m_expl2_free;
			use = instance.m_expl2_use;
		}
		else
		{
			free = instance.m_expl3_free;
			use = instance.m_expl3_use;
		}

		// An effect not found in its in-use list is ignored, so returning it twice does not add it
		// to the free list twice.
		int r = use.IndexOf(e);
		if(r != -1)
		{
			use.RemoveAt(r);
			free.Add(e);
		}
	}
}
