/*
 * Runs one enemy helicopter that hovers on sine-wave loops, fires at the player once in range, and
 * crashes and explodes after enough finger hits. init decides from the tile set whether this
 * helicopter spawns and resets its state. Update does the hovering, firing and falling each frame
 * only while it is active and the game is not paused. The trigger callbacks count hits, and
 * explode switches to the wrecked model. It shares the MasterControl shake constant and the
 * SfxManager attached loop with other code, and clear releases both.
 */
using UnityEngine;

public class CmpHelicopter : MonoBehaviour
{
	public enum e_weaponType
	{
		gun,
		rocket,
	}
	
	/// <summary>
	/// Awake uses this to pick the fire delay, init uses it to decide whether to spawn, and Update
	/// uses it for shake strength and projectile pattern.
	/// </summary>
	public e_weaponType weaponType;
	
	/// <summary>
	/// Counts separate finger contacts; the 16th starts the crash.
	/// </summary>
	int m_numHit;
	
	/// <summary>
	/// Hover amplitudes and periods in seconds: x swings ±80 over 6 s, and y swings ±24 over 3 s
	/// around a base of 100.
	/// </summary>
	const float m_heliMoveXdistance = 80;
	const float m_heliMoveXtime = 6;
	const float m_heliMoveYdistance = 24;
	const float m_heliMoveYtime = 3;
	
	Transform m_modelBlade;
	Transform m_modelDestroyed;
	Transform m_modelNormal;
	Transform m_modelShadow;
	
	public bool isDestoyed;
	
	bool m_inRange;
	/// <summary>
	/// Awake replaces this default with 0.15 s for gun or 0.7 s for rocket.
	/// </summary>
	float m_timeShootDelay = 0.4f;
	
	
	const float m_timeShakeHit = 0.7f;
	
	float m_timeLastShot;
	
	bool m_active;
	
	bool m_hitAni;
	float m_hitTime;
	
	SphereCollider m_SphereCollider;
	
	/// <summary>
	/// Shared by both fingers, so a second finger entering while one is already inside adds no hit,
	/// and either finger leaving clears it.
	/// </summary>
	bool m_fingerCollide;
	bool m_destrucMode;
	bool m_exploded;
	
	/// <summary>
	/// Child models are matched by name substrings in else-if order, so a name containing "blade"
	/// takes that slot before any later test is tried.
	/// </summary>
	void Awake()
	{
		for (int i=0; i<transform.childCount; i++)
		{
			Transform thsCld = transform.GetChild(i);
			
			if(thsCld.name.IndexOf("blade") != -1)
			{
				m_modelBlade = thsCld;
			}
			else if(thsCld.name.IndexOf("_destroy") != -1)
			{
				m_modelDestroyed = thsCld;
			}
			else if(thsCld.name.IndexOf("shdw") != -1)
			{
				m_modelShadow = thsCld;
			}
			else if(thsCld.name.IndexOf("_normal") != -1)
			{
				m_modelNormal = thsCld;
			}
		}
		
		if (weaponType == e_weaponType.gun)
		{
			m_timeShootDelay = 0.15f;
		}
		else if (weaponType == e_weaponType.rocket)
		{
			m_timeShootDelay = 0.7f;
		}
		
		// The trigger sphere sits 100 units below the pivot, and init restores these same values
		// on respawn.
		m_SphereCollider = (SphereCollider)gameObject.AddComponent("SphereCollider");
		m_SphereCollider.radius = 78;
		m_SphereCollider.center = new Vector3(0,-100,0);
		m_SphereCollider.isTrigger = true;
	}
	
	public void OnTriggerEnter(Collider collider)
	{
		string strColName = collider.name;
		
		if(strColName == "_finger0" || strColName == "_finger1")
		{
			// Every finger entry shows a scratch at the midpoint and restarts the hit wobble, even
			// when it adds no hit.
			BulletGenerator.scratch( collider.transform.position + (transform.position - collider.transform.position)/2);
			m_hitAni = true;
			m_hitTime = Time.time;
			
			if (!m_fingerCollide)
			{
				m_fingerCollide = true;
				m_numHit ++;
				
				// Any later hit calls this again, which only sets a flag that is already set.
				if (m_numHit >= 16)
				{
					initDestructionSequence();
				}
			}
		}
	}
	
	public void OnTriggerExit(Collider collider)
	{
		string strColName = collider.name;
		
		if(strColName == "_finger0" || strColName == "_finger1")
		{
			m_fingerCollide = false;
		}
	}
	
	void initDestructionSequence()
	{
		m_destrucMode = true;
	}
	
	void explode()
	{
		// The guard lets this run only once per init, although Update keeps calling it every frame
		// after the helicopter reaches the ground.
		if (!m_exploded && m_active)
		{
			m_exploded = true;
			isDestoyed = true;
			ScoringControl.score(ScoringControl.e_type.helicopter, transform.position);
			
			m_modelDestroyed.renderer.enabled = true;
			m_modelNormal.renderer.enabled = false;
			m_modelBlade.renderer.enabled = false;
			
			float fltLength = 64;
			
			float fltAngleR = transform.eulerAngles.y * Mathf.PI/180;
			
			// Side blasts go 64 units out either side along the heading; at yaw 0 they land at x
			// ±64 from the center.
			Vector3 vec0 = new Vector3( transform.position.x + Mathf.Cos(fltAngleR)*fltLength, 0, transform.position.z + Mathf.Sin(fltAngleR)*fltLength);
			Vector3 vec1 = new Vector3( transform.position.x - Mathf.Cos(fltAngleR)*fltLength, 0, transform.position.z - Mathf.Sin(fltAngleR)*fltLength);
			
			FxGenerator.explode( vec0, CmpExplode.e_type.fullExplosion);
			FxGenerator.explode( vec1, CmpExplode.e_type.fullExplosion);
			
			FxGenerator.explode( transform.position, CmpExplode.e_type.fullExplosion);
			
			Vector3 vecSfxPos = new Vector3(transform.position.x, 400, transform.position.z);
			SfxManager.play("expl", vecSfxPos);
			
			MasterControl.doShakeCamera(0.7f);
			
			// The wreck becomes a solid sphere of radius 50 at the pivot instead of a trigger.
			m_SphereCollider.radius = 50;
			m_SphereCollider.center = new Vector3(0,0,0);
			m_SphereCollider.isTrigger = false;
			
			SfxManager.stopAttachedLoop();
		}
	}
	
	void Update() 
	{	
		if(!Constants.pause && m_active)
		{
			if (m_modelBlade != null && !isDestoyed && !m_exploded)
			{
				m_modelBlade.RotateAroundLocal(Vector3.up, Time.deltaTime * 16);
				
				float fltShakeMag = 2;
				if (weaponType == e_weaponType.gun)
				{
					fltShakeMag = 1.5f;
				}
				MasterControl.instance.shakeConstant = fltShakeMag;
			}
			else
			{
				MasterControl.instance.shakeConstant = 0;
			}
			
			if (m_destrucMode)
			{
				// The helicopter spins and drops 80 units per second until y reaches 0, and only
				// then explodes.
				if(transform.position.y > 0)
				{
					transform.RotateAroundLocal(Vector3.up, Time.deltaTime * 2);
					transform.Translate(Vector3.up * Time.deltaTime*(-80));
				}
				else
				{
					explode();
				}
			}
			else
			{
				if (m_modelDestroyed != null && m_modelDestroyed.renderer.enabled)
				{
					m_modelDestroyed.renderer.enabled = false;
				}
				
				if (m_hitAni)
				{
					Vector3 vecPos0 = new Vector3(fnGetSinLoop(m_heliMoveXtime)*m_heliMoveXdistance, 100, 0);
					Vector3 vecPos1 = new Vector3(fnGetSinLoop(m_heliMoveXtime)*m_heliMoveXdistance, 100 + fnGetSinLoop(m_heliMoveYtime)*m_heliMoveYdistance, 0);
					
					float roll0 = fnGetSinLoop(0.8f)*16;
					float pitch0 = -fnGetSinLoop(0.8f)*20;
					
					float roll1 = fnGetSinLoop(4)*4;
					float pitch1 = -fnGetSinLoop(6)*6;
					
					// Progress runs from 0 to 1 over 0.7 s. At 0.35 s it is 0.5, so the pose sits
					// halfway between a fast wobble with a 0.8 s period and the normal hover pose.
					float fltTimeProgress = (Time.time - m_hitTime) / m_timeShakeHit;
					
					if (Time.time > m_hitTime + m_timeShakeHit)
					{
						m_hitAni = false;
					}
					else
					{
						transform.localEulerAngles = new Vector3(0, roll0 + (roll1-roll0)*fltTimeProgress, pitch0 + (pitch1-pitch0)*fltTimeProgress);
						transform.localPosition = vecPos0 + (vecPos1-vecPos0)*fltTimeProgress;
					}
				}
				else if (!isDestoyed)
				{
					transform.localPosition = new Vector3(fnGetSinLoop(m_heliMoveXtime)*m_heliMoveXdistance, 100 + fnGetSinLoop(m_heliMoveYtime)*m_heliMoveYdistance, 0);
		
					transform.localEulerAngles = new Vector3(0, fnGetSinLoop(4)*4, -fnGetSinLoop(6)*6);
					
					if(!m_inRange)
					{
						float fltZRange = 360;
						// The helicopter comes into range once the player comes within 360 units
						// along z; the shot timer starts then, so the first shot waits a full
						// delay.
						if (transform.position.z - fltZRange < MasterControl.playerPos.z)
						{
							m_inRange = true;
							m_timeLastShot = Time.time;		
						}
					}
					else
					{
						// For gun, a shot is taken at most every 0.15 s.
						if(Time.time > m_timeLastShot + m_timeShootDelay)
						{
							m_timeLastShot = Time.time;	
							
							// Fires only while the helicopter is still ahead of the player along
							// z.
							if (transform.position.z > MasterControl.playerPos.z)
							{	
								SfxManager.playVoiceSet("helicopter",transform.position);
								
								Vector3 vecPos;
								
								if (weaponType == e_weaponType.gun)
								{
									vecPos = new Vector3(transform.position.x, 100, transform.position.z - 10);
									BulletGenerator.shootAtPlayer(vecPos, 0);
									SfxManager.play("gunsoldier", transform.position);
								}
								else
								{
									// Rockets launch in pairs, 30 units to either side.
									vecPos = new Vector3(transform.position.x - 30, 100, transform.position.z - 10);
									BulletGenerator.shootAtPlayer(vecPos, 1);
									
									vecPos = new Vector3(transform.position.x + 30, 100, transform.position.z - 10);
									BulletGenerator.shootAtPlayer(vecPos, 1);
									
									SfxManager.play("rocketLaunch", transform.position);
								}
							}
						}
					}
				}
			}
			
			// The shadow is kept flat at y=5 under the helicopter and follows its yaw, including
			// while it falls.
			if (m_modelShadow != null)
			{
				m_modelShadow.position = new Vector3(transform.position.x,5,transform.position.z);
				m_modelShadow.eulerAngles = new Vector3(270,transform.eulerAngles.y,0);
			}
		}
	}
	
	/// <summary>
	/// Maps time into a phase of 0 to 1 within the period and returns a value from -1 to 1. A
	/// period of 6 gives one full cycle every 6 s. The period must not be 0.
	/// </summary>
	float fnGetSinLoop( float intTime)
    {
        return Mathf.Sin( (Time.time % intTime) / intTime * 2 * Mathf.PI);
    }

	public void init(CmpTileSet tileId)
	{
		// A gun helicopter needs at least one slot and a rocket helicopter at least two, so a tile
		// with 1 spawns only the gun.
		if ( (tileId.max_helicopters >= 1 && weaponType == e_weaponType.gun) ||
			(tileId.max_helicopters >= 2 && weaponType == e_weaponType.rocket) )
		{
			transform.localPosition = new Vector3(0,0,0);
			m_destrucMode = false;
			m_exploded = false;
		
			m_numHit = 0;
			m_hitAni = false;
			m_active = true;
			isDestoyed = false;
			
			m_fingerCollide = false;
			
			m_modelDestroyed.renderer.enabled = false;
			m_modelNormal.renderer.enabled = true;
			m_modelBlade.renderer.enabled = true;
			m_modelShadow.renderer.enabled = true;
			
			m_SphereCollider.radius = 78;
			m_SphereCollider.center = new Vector3(0,-100,0);
			m_SphereCollider.isTrigger = true;
			
			// Update replaces this position with the hover position on the next active frame.
			transform.localPosition = new Vector3(0, 60, 0);
			
			if (weaponType == e_weaponType.gun)
			{
				SfxManager.playAttachedLoop("heliLoop01",transform.position);
			}
			else
			{
				SfxManager.playAttachedLoop("heliLoop02",transform.position);
			}
		}
		
		else 
		{
			// A helicopter that does not spawn is parked off to the side and marked destroyed, so
			// Update skips it entirely.
			transform.localPosition = new Vector3(-500, 0, 0);
			
			m_numHit = 0;
			m_active = false;
			
			m_modelDestroyed.renderer.enabled = false;
			m_modelNormal.renderer.enabled = false;
			m_modelBlade.renderer.enabled = false;
			m_modelShadow.renderer.enabled = false;
			
			isDestoyed = true;
		}
		
	}
	
	public void clear()
	{
		// Stops Update from driving the helicopter, and clears the camera shake and engine loop it
		// was holding.
		m_active = false;
		MasterControl.instance.shakeConstant = 0;
		SfxManager.stopAttachedLoop();
	}
}
