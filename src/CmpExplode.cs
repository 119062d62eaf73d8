/*
 * Hides the assigned particle emitters at start, then on fx() turns each assigned one back on and
 * fires one emission burst from it. fx() also schedules fnRemove, which hands the component to
 * FxGenerator.removeParticle after a delay set by type: 1.5 s for a muzzle flash, 2 s for a
 * fireball, 3 s for a full explosion or smoke. In the editor, while not playing, a ring and a flat
 * cube tinted by type mark where the effect sits.
 */
using UnityEngine;

public class CmpExplode : MonoBehaviour {
	public enum e_type
	{
		smoke,fireball,fullExplosion,muzzleFlash
	}
	public e_type type;
	public ParticleEmitter chunk;
	public ParticleEmitter smoke;
	public ParticleEmitter blast;
	/// <summary>
	/// The emitters are switched off here so nothing shows until fx() runs; any of the three slots
	/// may be left empty, hence the null checks.
	/// </summary>
	public void Start()
	{
		if(chunk!=null)
		{
			chunk.gameObject.active=false;
		}
		if(smoke!=null)
		{
			smoke.gameObject.active=false;
		}
		if(blast!=null)
		{
			blast.gameObject.active=false;
		}
	}
	public void fx()
	{
		switch(type)
		{
		case e_type.fireball:
			{
				if(chunk!=null)
				{
					chunk.gameObject.active=true;
					chunk.Emit();
				}
				if(smoke!=null)
				{
					smoke.gameObject.active=true;
					smoke.Emit();
				}
				if(blast!=null)
				{
					blast.gameObject.active=true;
					blast.Emit();
				}
				// Invoke finds fnRemove by its string name, so renaming that method stops the
				// effect from ever being handed back to FxGenerator.
				Invoke("fnRemove",2.0f);
			}
			break;
		case e_type.fullExplosion:
		{
			if(chunk!=null)
			{
				chunk.gameObject.active=true;
				chunk.Emit();
			}
			if(smoke!=null)
			{
				smoke.gameObject.active=true;
				smoke.Emit();
			}
			if(blast!=null)
			{
				blast.gameObject.active=true;
				blast.Emit();
			}
			Invoke("fnRemove",3.0f);
		}
		break;
		// This case uses only the smoke emitter and leaves chunk and blast inactive.
		case e_type.smoke:
		{
			smoke.gameObject.active=true;
			smoke.Emit();
			Invoke("fnRemove",3.0f);
		}
		break;
		case e_type.muzzleFlash:
		{
			if(chunk!=null)
			{
				chunk.gameObject.active=true;
				chunk.Emit();
			}
			if(smoke!=null)
			{
				smoke.gameObject.active=true;
				smoke.Emit();
			}
			if(blast!=null)
			{
				blast.gameObject.active=true;
				blast.Emit();
			}
			Invoke("fnRemove",1.5f);
		}
		break;
		}
	}
	/// <summary>
	/// Reached only through the delayed Invoke calls in fx().
	/// </summary>
	private void fnRemove()
	{
		FxGenerator.removeParticle(this);
	}
	private void OnDrawGizmos()
	{
		// The marker is drawn only in edit mode, so it never shows while playing.
		if(Application.isPlaying==false && Application.isEditor)
		{
			if(type==e_type.fireball)
			{
				Gizmos.color=new Color(255.0f/255.0f,186.0f/255.0f,0.0f/255.0f);
			}
			else if(type==e_type.fullExplosion)
			{
				Gizmos.color=new Color(255.0f/255.0f,90.0f/255.0f,0.0f/255.0f);
			}
			else if(type==e_type.smoke)
			{
				Gizmos.color=new Color(176.0f/255.0f,150.0f/255.0f,136.0f/255.0f);
			}
			else if(type==e_type.muzzleFlash)
			{
				Gizmos.color=new Color(255.0f/255.0f,244.0f/255.0f,223.0f/255.0f);
			}
			// The ring radius is r*0.5, so the ring drawn is 10 units from the object's position.
			float r=20.0f;
			Vector3 p0=new Vector3(0,0,0);
			int n=8;
			// With n=8 the loop visits i=0..8, nine points, so the last point lands on the first
			// and closes the octagon; i=0 only seeds p0 and draws nothing. For example, i=2 gives
			// 360/8*2=90 degrees, or PI/2 radians, so that point sits straight along +z.
			for(int i=0;i<=n;i++)
			{
				float a=360.0f/n*i*Mathf.PI/180.0f;
				float x=transform.position.x+r*0.5f*Mathf.Cos(a);
				float z=transform.position.z+r*0.5f*Mathf.Sin(a);
				if(i>0)
				{
					// Segments are drawn at y=0 whatever the object's own height.
					Gizmos.DrawLine(p0,new Vector3(x,0,z));
				}
				p0.x=x;
				p0.z=z;
			}
			Gizmos.DrawCube(transform.position,new Vector3(8.0f,1,8.0f));
		}
	}
}
