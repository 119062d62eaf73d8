/*
 * Pools bullet sprites and muzzle-flash planes for shots, and moves live bullets on a fixed tick.
 * Start builds three bullet pools of 20 hidden sprites and four muzzle pools of eight hidden
 * planes, then starts ieUpdate. The static shoot and shootAtPlayer calls take a bullet and a
 * muzzle from the free lists, aim the bullet from A toward B and schedule the muzzle's return.
 * ieUpdate advances every used bullet and hands it back through removeBullet when it reaches
 * clipZPosC or leaves the lane. Every static entry point goes through instance, which is set in
 * Start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BulletGenerator : MonoBehaviour
{
	private SpriteManager					m_spriteManager;
	
	public GameObject						bulletObjs;
	public static BulletGenerator			instance;
	
	
	/// <summary>
	/// Fixed size of each bullet pool. Pools never grow, so getFreeBullet returns null once all 20
	/// of a type are in flight.
	/// </summary>
	private int								m_numSpritesPerGroup = 20;
	/// <summary>
	/// Index 0 holds machine-gun bullets, 1 tank shells and 2 police ammo, matching the shellType
	/// given to fnCreateBulletSpr. A bullet moves between the free and used list of its own index.
	/// </summary>
	private ArrayList[]						m_sprFree = new ArrayList[3];
	private ArrayList[]						m_sprUsed = new ArrayList[3];
	
	/// <summary>
	/// The outer index is the muzzle type. That type is also stored in PlanePlain.id, so
	/// fnMuzzleDispose can find the right lists.
	/// </summary>
	private List<List<PlanePlain>>			m_plnMuzzleFree = new List<List<PlanePlain>>();
	private List<List<PlanePlain>>			m_plnMuzzleUsed = new List<List<PlanePlain>>();
	
	public Material							matMuzzle;
	
	
	void Start()
	{
		instance = this;
		
		// MasterControl's sprite manager must already exist here, because every bullet sprite
		// below is added through it.
		m_spriteManager = MasterControl.instance.sprManager;
		
		m_sprFree[0] = new ArrayList();
		m_sprFree[1] = new ArrayList();
		m_sprFree[2] = new ArrayList();
		
		m_sprUsed[0] = new ArrayList();
		m_sprUsed[1] = new ArrayList();
		m_sprUsed[2] = new ArrayList();
		
		
		for(int i=0; i<m_numSpritesPerGroup; i++)
		{
			CmpBullet b = fnCreateBulletSpr(0);
			fnSetSprVisible(b.sprite, false);
			
			m_sprFree[0].Add(b);
		}
		
		for(int i=0; i<m_numSpritesPerGroup; i++)
		{
			CmpBullet b = fnCreateBulletSpr(1);
			fnSetSprVisible(b.sprite, false);
			
			m_sprFree[1].Add(b);
		}
		
		for(int i=0; i<m_numSpritesPerGroup; i++)
		{
			CmpBullet b = fnCreateBulletSpr(2);
			fnSetSprVisible(b.sprite, false);
			
			m_sprFree[2].Add(b);
		}
		
		// There are four muzzle types with eight planes each. Type 3 is used only by scratch.
		for(int n=0; n<4; n++)
		{
			m_plnMuzzleFree.Add(new List<PlanePlain>());
			m_plnMuzzleUsed.Add(new List<PlanePlain>());
			
			for(int i=0; i<8; i++)
				m_plnMuzzleFree[n].Add(fnMuzzleCreate(n));
		}
		
		StartCoroutine(ieUpdate());
	}
	
	
	
	/// <summary>
	/// Returns the first free plane of a type, shown and moved to the used list. Returns null when
	/// the type is out of range or all its planes are busy.
	/// </summary>
	private PlanePlain fnMuzzleGetFree(int id)
	{
		PlanePlain pl = null;
		
		if(id < m_plnMuzzleUsed.Count && id < m_plnMuzzleFree.Count)
		{
			if(m_plnMuzzleFree[id].Count > 0)
			{
				pl = m_plnMuzzleFree[id][0];
				pl.visible(true);
				
				m_plnMuzzleFree[id].Remove(pl);
				m_plnMuzzleUsed[id].Add(pl);
			}
		}
		
		return pl;
	}
	
	/// <summary>
	/// Always hides the plane, but moves it back only if it is still in the used list. A plane
	/// already returned by ieCleanUpMuzzles is therefore not added to the free list twice when its
	/// own ieRemoveMuzzle fires later.
	/// </summary>
	private void fnMuzzleDispose(PlanePlain pl)
	{
		int muzzleType = pl.id;
		pl.visible(false);
		
		if(muzzleType < m_plnMuzzleUsed.Count && muzzleType < m_plnMuzzleFree.Count)
		{
			if(m_plnMuzzleUsed[muzzleType].IndexOf(pl) != -1)
			{
				m_plnMuzzleUsed[muzzleType].Remove(pl);
				m_plnMuzzleFree[muzzleType].Add(pl);
			}
		}
	}
	
	private PlanePlain fnMuzzleCreate(int type)
	{
		GameObject obj = new GameObject();
		obj.layer = MasterControl.LAYER_FX;
		obj.name = "muzzle"+type.ToString();
		obj.transform.parent = bulletObjs.transform;
		
		PlanePlain pl = obj.AddComponent<PlanePlain>();
		pl.id = type;
		pl.material = matMuzzle;
		
		// uv: type
		float uvY = 1f;
		float f = 1f;
		
		// w x h
		if(type == 0)
		{
			f = 0.25f;
			uvY = 0.5f;
		}
		else if(type == 1)
		{
			f = 0.8f;
			uvY = 0.5f;
		}
		else if(type == 2)
		{
			f = 0.6f;
			uvY = 0.5f;
		}
		else if(type == 3)
		{
			f = 0.4f;
			uvY = 0f;
		}
		
		// Sizes come from a 64-unit square scaled per type: 16 for type 0, 51.2 for 1, 38.4 for 2
		// and 25.6 for 3. Types 0 to 2 map to uv rect (0, 0.5, 0.5, 0.5) and type 3 to (0, 0, 0.5,
		// 0.5).
		int a = 0;
		float width = 64f*f;
		float height = 64f*f;
		// Because a is 0, uvX is always 0 whatever LAYER_FX holds.
		float uvW,uvH,uvX = a*MasterControl.LAYER_FX;
		uvW = 0.5f;
		uvH = 0.5f;
		
		pl.init(width,height,uvX,uvY,uvW,uvH);
		pl.visible(false);
		
		return pl;
	}
	
	
	/// <summary>
	/// Stops every coroutine on the instance, including ieUpdate and any pending muzzle removals,
	/// so bullets stay where they are.
	/// </summary>
	public static void EXIT()
	{
		instance.StopCoroutine("ieUpdate");
		instance.StopAllCoroutines();
	}

	private IEnumerator ieUpdate()
	{
		// The tick is both the wait between steps and the time that turns speed into distance. A
		// machine-gun bullet at speed 760 moves 22.8 units per step.
		const float TIME = 0.03f;
		
		while(true)
		{
			if(!Constants.pause)
			{
				for(int j=0; j<3; j++)
				{
					if(m_sprUsed[j] != null)
					{
						for(int i=0; i<m_sprUsed[j].Count; i++)
						{
							CmpBullet b = (CmpBullet)m_sprUsed[j][i];
							
							// move spr
							Transform t = b.sprite.clientTransform;
							Vector3 pos = t.position;
							
							// A bullet hits once it is within 20 units of clipZPosC in z, or past
							// it, while still inside the lane of |x| <= 140. j>0 marks tank shells
							// and police ammo for hitBullet and the camera shake.
							float dis = pos.z - MasterControl.instance.clipZPosC;
							if(dis <= 20f && Mathf.Abs(pos.x) <= 140f)
							{
								MasterControl.hitBullet(pos, j>0);
								GuiGame.showBulletHit(pos.x, j==0);
								
								removeBullet(j,b);
								// removeBullet takes b out of m_sprUsed[j], so the next bullet
								// shifts into slot i and the index must step back to visit it.
								i--;
								if(j != 0)
									MasterControl.doShakeCamera(0.7f);
							}
							else if(Mathf.Abs(pos.x) > 140f)
							{
								removeBullet(j,b);
								i--;
							}
							else
							{
								// shoot stored the heading as negated degrees, so negating it
								// again gives the atan2 angle of the aim in the xz plane. Cos and
								// sin then split the step d between x and z.
								float ay = t.eulerAngles.y *-1f * Mathf.Deg2Rad;
								float d = b.speed*TIME;
								pos.x += d * Mathf.Cos(ay);
								pos.z += d * Mathf.Sin(ay);
								
								// The z euler angle holds the negated pitch toward B, so y changes
								// by d times its sine.
								float ax = t.eulerAngles.z *-1f * Mathf.Deg2Rad;
								pos.y += d * Mathf.Sin(ax);
								
								t.position = pos;
							}
						}
					}
				}
			}
			
			yield return new WaitForSeconds(TIME);
		}
	}
	
	/// <summary>
	/// Aims at a point 400 high and 220 units behind the player's z. Shell types 0 and 2 add up to
	/// 20 units of random x spread; other types keep A.x.
	/// </summary>
	public static void shootAtPlayer(Vector3 A, int shellType)
	{
		Vector3 B;
		if(shellType == 0 || shellType == 2)
			B = new Vector3(A.x+Random.Range(-20f,20f), 400f, MasterControl.playerPos.z - 220f);
		else
			B = new Vector3(A.x, 400f, MasterControl.playerPos.z - 220f);
		
		shoot(A,B,shellType);
	}
	
	/// <summary>
	/// shellType 0 takes bullet pool 0 with muzzle 0, 1 takes pool 1 with muzzle 2, and any other
	/// value takes pool 2 with muzzle 1. If no bullet is free, the shot is dropped and its muzzle
	/// is handed back.
	/// </summary>
	public static void shoot(Vector3 A, Vector3 B, int shellType)
	{
		CmpBullet b;
		PlanePlain muzzle;
		if(shellType == 0)
		{
			b = instance.getFreeBullet(0);
			muzzle = instance.fnMuzzleGetFree(0);
		}
		else if(shellType == 1)
		{
			b = instance.getFreeBullet(1);
			muzzle = instance.fnMuzzleGetFree(2);
		}
		else
		{
			b = instance.getFreeBullet(2);
			muzzle = instance.fnMuzzleGetFree(1);
		}

		if(b != null)
		{
			if(muzzle != null)
			{
				// The flash sits 8 units from A along the line of fire and is returned after 0.15
				// seconds.
				Vector3 muzzlePos = A + (B-A).normalized * 8;
				muzzle.transform.position = muzzlePos; 
				instance.StartCoroutine(instance.ieRemoveMuzzle(muzzle, 0.15f));
			}
			
			Sprite s = b.sprite;
			
			// init vars
			b.target = B;
			
			// init position
			s.client.transform.position = A;
			
			// Heading and pitch are stored negated in euler y and z, and ieUpdate reads them back.
			// Example: A at the origin and B at (0,0,100) give atan2(100,0) = 90, stored as -90.
			float ay = Mathf.Atan2(B.z-A.z, B.x-A.x) * Mathf.Rad2Deg * -1f;
			float ax = Mathf.Atan2(B.y-A.y, B.z-A.z) * Mathf.Rad2Deg * -1f;
			s.client.transform.eulerAngles = new Vector3(0, ay, ax);
			
			// Each successful shot also schedules ieCleanUpMuzzles, which returns all used muzzles
			// of every type after 0.25 seconds.
			instance.StartCoroutine(instance.ieCleanUpMuzzles());
		}
		else if(muzzle != null)
			instance.fnMuzzleDispose(muzzle);
	}
	
	/// <summary>
	/// Shows a type 3 plane 8 units above pos for 0.25 seconds. It does nothing if a type 3 plane
	/// in use already lies within 32 units, so repeated scratches at one spot do not stack.
	/// </summary>
	public static void scratch(Vector3 pos)
	{
		float minMuzzleDis = 32;
		bool oneClose = false;
		foreach(PlanePlain pln in instance.m_plnMuzzleUsed[3])
		{
			Vector3 d = pln.transform.position - pos;
			if(d.magnitude <= minMuzzleDis)
			{
				oneClose = true;
				break;
			}
		}
		
		if(oneClose)
			return;
		
		PlanePlain plane = instance.fnMuzzleGetFree(3);
		if(plane != null)
		{
			Vector3 muzzlePos = new Vector3(pos.x, pos.y+8, pos.z); 
			plane.transform.position = muzzlePos; 
			instance.StartCoroutine(instance.ieRemoveMuzzle(plane, 0.25f));
		}
	}
	
	/// <summary>
	/// Each used list is copied before its planes are moved, so the list is not changed while it is
	/// being enumerated.
	/// </summary>
	public IEnumerator ieCleanUpMuzzles()
	{
		yield return new WaitForSeconds(0.250f);
		
		for(int i=0; i<m_plnMuzzleUsed.Count; i++)
		{
			List<PlanePlain> del = new List<PlanePlain>();
			foreach(PlanePlain m in m_plnMuzzleUsed[i])
				del.Add(m);
			
			foreach(PlanePlain m in del)
			{
				m_plnMuzzleUsed[i].Remove(m);
				m_plnMuzzleFree[i].Add(m);
				m.visible(false);
			}
		}
	}
	
	public IEnumerator ieRemoveMuzzle(PlanePlain muzzle, float time)
	{
		yield return new WaitForSeconds(time);
		fnMuzzleDispose(muzzle);
	}
	
	
	/// <summary>
	/// Takes the first free bullet of the pool, shows it and marks it used. Returns null when the
	/// pool is empty.
	/// </summary>
	private CmpBullet getFreeBullet(int type)
	{
		if(m_sprFree[type].Count > 0)
		{
			CmpBullet b = (CmpBullet)m_sprFree[type][0];
			m_sprFree[type].Remove(b);
			m_sprUsed[type].Add(b);
			
			fnSetSprVisible(b.sprite, true);
			
			return b;
		}
		
		return null;
	}

	
	/// <summary>
	/// t is the pool index, not b.type, which fnCreateBulletSpr sets only to 0 or 1. The bullet is
	/// parked at x = -200, outside the lane, until shoot places it again.
	/// </summary>
	private void removeBullet(int t, CmpBullet b)
	{
		fnSetSprVisible(b.sprite, false);
		
		m_sprFree[t].Add(b);
		m_sprUsed[t].Remove(b);
		
		// hide
		b.sprite.clientTransform.position = new Vector3(-200f,0,0);
	}
	
	/// <summary>
	/// Only targets whose names contain "car_", "truck_" or "tank" return the bullet. type must be
	/// the bullet's pool index for removeBullet.
	/// </summary>
	public static void bulletHit(GameObject target, int type, CmpBullet b)
	{
		if(target.name.IndexOf("car_") != -1 || target.name.IndexOf("truck_") != -1 || target.name.IndexOf("tank") != -1)
		{
			instance.removeBullet(type, b);
		}
	}
	
	private CmpBullet fnCreateBulletSpr(int shellType)
	{
		GameObject obj = new GameObject();
		obj.transform.parent = bulletObjs.transform;
		
		CmpBullet b = obj.AddComponent<CmpBullet>();
		b.type = shellType;
		
		// SIZE
		float S = 0.8f;
		
		// create sprite
		Vector2 uvSize;
		// ax and ay are texel positions that fnGetUVCoord turns into uv. For the machine gun,
		// (988, 512+17) gives (0.965, 0.483).
		float spr_w,spr_h,ax=988;
		float ay;
		if(shellType == 0)
		{
			// machine gun
			uvSize = new Vector2(18f/2048, 34/2048f);
			
			// Integer halves of the texel size: 9 by 17 for the machine gun, which S scales to 4.5
			// by 8.5.
			spr_w = 18/2;
			spr_h = 34/2;
			
			ay = 512f;
			
			S = 0.50f;
		}
		else if(shellType == 1)
		{
			// tank shell
			uvSize = new Vector2(20f/2048, 68/2048f);
			
			spr_w = 20/2;
			spr_h = 68/2;
			
			ax += 9f;
			ay = 512f;
		}
		else
		{
			// police ammo
			uvSize = new Vector2(18f/2048, 18/2048f);
			
			spr_w = 18/2;
			spr_h = 18/2;
			
			ay = 546f;
		}
		
		Sprite spr = m_spriteManager.AddSprite(obj, 
			spr_w*S, 
			spr_h*S, 
			fnGetUVCoord(ax,ay+spr_h),
			uvSize, 
			true, 
			SpriteManager.SPRITE_PLANE.XY, 0);
		
		spr.SetDrawLayer(0);
		b.sprite = spr;
		b.parent = spr;
		
		// Machine-gun and police bullets share type 0 and base speed 380; tank shells get type 1
		// and 160. After doubling they move at 760 and 320 units per second.
		if(shellType == 0 || shellType == 2)
		{
			b.type = 0;
			b.speed = 380;
		}
		else
		{
			b.type = 1;
			b.speed = 160;
		}
		
		// double the speed
		b.speed *= 2f;
		
		return b;
	}
	
	
	/// <summary>
	/// Divides by 1024 and flips y, so rows counted from the top become uv counted from the bottom.
	/// </summary>
	private Vector2 fnGetUVCoord(float x, float y)
	{
		return new Vector2((         x/1024),
			               ((1024-y) /1024));
	}
	
	/// <summary>
	/// Deactivates the sprite's client object and also sets the sprite manager's hidden flag.
	/// </summary>
	private static void fnSetSprVisible(Sprite s, bool isVisible)
	{
		// hide sprite
		s.client.active = isVisible;
		s.hidden = !isVisible;
	}
}
