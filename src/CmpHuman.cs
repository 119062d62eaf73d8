/*
 * Runs one reusable human character on a Unity object. Start adds trigger colliders, a child
 * "flee" object, shadow and blood holders and three sprite animations, then parks the human
 * inactive. Callers revive it with spawnNewLife and initWalking or initStanding. They then call
 * update each frame, which steers the human toward the next path point with a gradual turn. Armed
 * cops and soldiers near the player run ahead and shoot from a coroutine until out of ammo, then
 * flee. A "finger" trigger kills and possibly scores the human, and anything off-screen is handed
 * back through HumanGenerator.removeHuman.
 */
using UnityEngine;
using System.Collections;

public class CmpHuman : MonoBehaviour {
	/// <summary>
	/// The type picks the sprite row, whether the human attacks, the firing rate, the ammo, the
	/// gun-loop channel and the score category.
	/// </summary>
	public enum e_type
	{
		cop,
		soldier,
		fireman,
		civilian,
	}
	
	public e_type type = e_type.civilian;
	
	public GameObject shadowPrefab;
		
	/// <summary>
	/// Units per second along the path; playWalk sets 40..54 and playRun sets 100..124, so this
	/// starting value is replaced once an animation plays.
	/// </summary>
	private float m_walkSpeed = 4.0f;

	[HideInInspector]
	public	int spriteId;
	[HideInInspector]
	public	CmpTileSet tileId;

	[HideInInspector]
	public	bool	touched;

	[HideInInspector]
	public	bool	screamed;

	SphereCollider	m_collideKill;
	SphereCollider	m_collideFlee;
	
	GameObject	m_fleeTriggerGA;
	CmpHumanFlee m_fleeComponent;

	UVAnimation 	m_uvAni_walk = new UVAnimation();
	UVAnimation 	m_uvAni_run  = new UVAnimation();
	UVAnimation 	m_uvAni_action = new UVAnimation();

	GameObject			m_shadow;
	GameObject			m_blood;

	float				m_walkStartTime;
	SpriteManager		m_spriteManager;
	Sprite 				m_sprite;
	Sprite 				m_sprBlood;		
	Sprite 				m_sprDeath;		

	public	bool	isKilled = false;

	
	/// <summary>
	/// Seconds between shots in e_coverShooting; Start sets 0.15 for soldiers and 0.45 for cops.
	/// </summary>
	float				m_shootRateTime = 0.5f;
	
	/// <summary>
	/// A walking soldier fires once more than this many seconds have passed since its last shot;
	/// each shot rerolls it in 1.5..3.0.
	/// </summary>
	float				m_shootInterval = 1.5f;
	/// <summary>
	/// For this long after a walking shot, the soldier stays turned toward the player instead of
	/// stepping.
	/// </summary>
	float				m_shootStandTime = 0.15f;
	
	public bool	isAttacker;
	/// <summary>
	/// Stays zero until spawnNewLife loads it for cops and soldiers; setActive(false) and doKill
	/// zero it, and doFlee acts only when it is zero or less.
	/// </summary>
	int m_ammoLeft = 0;
	
	float	m_shootLastTime = 0.0f;

	
	/// <summary>
	/// Ends this instance's gun loop: cops on the police channel, every other type on the soldier
	/// channel.
	/// </summary>
	void fn_stopGunSound() {
		
		if(type == e_type.cop)
		{
			SfxGunLoopManager.endGun(SfxGunLoopManager.e_type.police, this);	
			
		} else
		{
			SfxGunLoopManager.endGun(SfxGunLoopManager.e_type.solider, this);		
			
		}
	}
	

	
	
	// Use this for initialization
	void Start () {
		// Int Random.Range excludes its max, so civilians get rows 0..13; the row feeds fnGetUvY
		// and the death sprite.
		if(type == e_type.civilian)
		{
			spriteId = Random.Range(0, 14);	
			
		} else if(type == e_type.soldier)
		{
			isAttacker = true;
			m_shootRateTime = 0.15f;
			spriteId = 15;	
		} else if(type == e_type.cop)
		{
			isAttacker = true;
			m_shootRateTime = 0.45f;
			spriteId = 16;	
		} else
		{
			spriteId = 17;				
		}
		
		
		// MasterControl.instance must already exist when Start runs, and fnInitAnimations depends
		// on this manager.
		m_spriteManager = MasterControl.instance.sprManager;
		
		
		#region fleeing
		m_collideKill = (gameObject.AddComponent("SphereCollider") as SphereCollider);
		m_collideKill.radius =10.0f;
		m_collideKill.isTrigger = true;
		
		
		// The child flee trigger is sized after isAttacker is set above: 130 for attackers, 80 for
		// others.
		m_fleeTriggerGA = new GameObject("flee");
		m_fleeTriggerGA.transform.parent = gameObject.transform;
		m_fleeTriggerGA.transform.position = gameObject.transform.position;
		m_fleeComponent =  (m_fleeTriggerGA.AddComponent("CmpHumanFlee") as CmpHumanFlee);
		m_fleeComponent.parent = this;
		
		m_collideFlee = (m_fleeTriggerGA.AddComponent("SphereCollider") as SphereCollider);
		if(isAttacker)
		{
			m_collideFlee.radius = 130.0f;	
		} else
		{
			m_collideFlee.radius = 80.0f;	
		}
		m_collideFlee.isTrigger = true;
		#endregion					
		
		// Moving to the origin first makes the shadow and blood holders, placed at world positions
		// below, keep those values as offsets once parented.
		transform.position = new Vector3(0.0f, 0.0f, 0.0f);

		m_shadow = GameObject.Instantiate(shadowPrefab, new Vector3(0.0f, Constants.z_char_shadow, 0.0f), Quaternion.Euler(270, 0,0)) as GameObject;
		float size = 1.0f;
		m_shadow.transform.localScale = new Vector3(size,size,size);
		m_shadow.transform.position = new Vector3(0.0f, Constants.z_char_shadow, 0.0f);
		m_shadow.transform.parent = transform;
		
		
		m_blood = new GameObject("blood");
		m_blood.transform.position =new Vector3(0.0f, Constants.z_char_shadow, 0.0f);
		m_blood.transform.parent = transform;
		m_blood.transform.eulerAngles = new Vector3(0,0,180.0f);
		

		Vector3 pos = transform.position;
		pos.y = Constants.z_char_body;
		transform.position = pos;
		
		// This needs spriteId, m_spriteManager and m_shadow from above; setActive afterwards needs
		// the sprites it creates.
		fnInitAnimations();
		
		setActive(false);
		fn_stopGunSound();
	}
	
	/// <summary>
	/// The if(this) check uses Unity's destroyed-object test, so a destroyed component does
	/// nothing. An inactive human sits at x = -800, beyond the |x| &gt; 200 removal limit used in
	/// update.
	/// </summary>
	public void setActive( bool state)
	{
		if(this)
		{
			gameObject.active = state;
			Vector3 p = transform.position;
			if(state)
			{
				p.x = 0;
			} else
			{
				p.x = -800.0f;
			}
			transform.position = p;
			m_shadow.renderer.enabled = state;
			m_sprite.hidden = !state;	
			if(state == false)
			{
				m_sprDeath.hidden = true;
				m_sprBlood.hidden = true;
				m_ammoLeft = 0;
				
				if(m_isShooting) 
				{
				
					StopCoroutine("e_coverShooting");					
					m_isShooting = false;	
					
					
				}
			}
		}
	}
	
	
	
	/// <summary>
	/// Shared by all humans; each kill raises it, and doKill uses it modulo 16 to stack corpses at
	/// different heights.
	/// </summary>
	static int m_bloodZCounter = 0;
	/// <summary>
	/// Revives a pooled human. Civilians and firemen get no ammo, so they keep the zero left by
	/// setActive(false).
	/// </summary>
	public void spawnNewLife()
	{
		setActive(true);
		touched = false;
		
		fn_stopGunSound();
		if(m_isShooting) 
		{
		
			StopCoroutine("e_coverShooting");					
			m_isShooting = false;	
		}
		if(type == e_type.cop)
		{
			m_ammoLeft = Constants.num_bulletsCop;
		} else if(type == e_type.soldier)
		{
			m_ammoLeft = Constants.num_bulletsSoldier;
		}
		
	}
	
	/// <summary>
	/// eulerAngle is in radians, converted by fnAngleFix. The walk animation is started and paused,
	/// showing a still figure, and resetting m_walkStartTime gives 0.5 s in which doKill is
	/// ignored.
	/// </summary>
	public void initStanding(CmpTileSet tileId, float eulerAngle)
	{
		this.tileId = tileId;
		
		fn_stopGunSound();
		if(m_isShooting) 
		{
		
			StopCoroutine("e_coverShooting");					
			m_isShooting = false;	
		
		}
		
		isKilled = false;
		screamed = false;
		m_isFleeing = false;
		
		m_walkStartTime = Time.time;
		m_sprDeath.hidden = true;
		m_sprBlood.hidden 		= true;
		
		
		
		transform.eulerAngles	= new Vector3(0,fnAngleFix(eulerAngle),0);
		
		m_shadow.renderer.enabled = true;
		m_shadow.transform.position = new Vector3(transform.position.x, Constants.z_char_shadow, transform.position.z);
		m_shadow.transform.rotation = Quaternion.Euler(270,0,0);
		
		playWalk();
		
		m_sprite.PauseAnim();
		
	}
	
	/// <summary>
	/// Places the human at path[0] and faces it toward path[1]. Following starts at segment 0;
	/// doFleeRun selects run speed and animation and marks the human as fleeing, which blocks
	/// doFlee.
	/// </summary>
	public void initWalking(CmpTileSet tileId,  UnityEngine.Vector2[] path, bool doFleeRun)
	{	
		this.tileId = tileId;
	
	
		
		
		// An empty path changes only tileId. Any other path needs at least two points,
		// because path[1] is read.
		if(path.Length > 0)
		{
			
			fn_stopGunSound();
			if(m_isShooting) 
			{
			
				StopCoroutine("e_coverShooting");					
				m_isShooting = false;	
			}
			
			screamed = false;
			isKilled = false;
			m_walkStartTime = Time.time;
	
			m_sprDeath.hidden = true;
			m_sprBlood.hidden		= true;
			
			transform.position  = new Vector3(path[0].x,  Constants.z_char_body, path[0].y);			
			
			
			float deltaX = path[1].x-path[0].x;
			float deltaY = path[1].y-path[0].y;

			m_angle = Mathf.Atan2(deltaY,deltaX);
			
			transform.eulerAngles	= new Vector3(0,fnAngleFix(m_angle),0);
			
			
			m_shadow.renderer.enabled = true;
			m_shadow.transform.position = new Vector3(transform.position.x, Constants.z_char_shadow, transform.position.z);
			m_shadow.transform.rotation = Quaternion.Euler(270,0,0);
			

			m_path = path;
			m_walkingIndex =0;
			m_isFleeing = doFleeRun;
				
			if(doFleeRun)
			{
				playRun();
			} else
			{
				playWalk();
			}
		}
	}
	
	
	/// <summary>
	/// Start index of the current segment, so m_path[m_walkingIndex+1] is the target; -1 means no
	/// path is being followed.
	/// </summary>
	int m_walkingIndex = -1;
	UnityEngine.Vector2[] m_path;
	/// <summary>
	/// Heading in radians in the x-z plane, from Atan2(dz, dx).
	/// </summary>
	float 			m_angle;
	
	
	/// <summary>
	/// Lets doTakeCover act at most once every 1.6 s.
	/// </summary>
	float	m_lastTakeCover;
	bool	m_isShooting;
	bool	m_isFleeing;
	/// <summary>
	/// Lowercase, so Unity does not call it; it runs only when called. Humans more than 20 units
	/// behind clipZPosB are returned to HumanGenerator.
	/// </summary>
	public void update()
	{
		if(!Constants.pause && transform != null && MasterControl.instance != null)
		{
			if(transform.position.z + 20.0f<  MasterControl.instance.clipZPosB || Mathf.Abs(transform.position.x) > 200)
			{		
				m_walkingIndex = -1;
				setActive(false);
				HumanGenerator.removeHuman(this, tileId);
				
			} else
			{
				if(!isKilled && isAttacker)
				{
					// Living attackers whose z is below the player's z + 70 try to take cover
					// every frame; the 1.6 s throttle limits how often it acts.
					if(transform.position.z < MasterControl.playerPos.z+70)
					{	
						doTakeCover();	
					}
				}
			
				if(m_walkingIndex>=0 && !isKilled)
				{					
					Vector3 pos = transform.position;
					
					Vector2 posA = new Vector2(pos.x, pos.z);
					Vector2 posB = m_path[m_walkingIndex+1];
			
					float deltaX = posB.x-posA.x;
					float deltaY = posB.y-posA.y;
					float angleNext = Mathf.Atan2(deltaY,deltaX);
					// Wraps the turn into -π..π so the turn takes the short way: heading 3.0 and
					// target -3.0 give about +0.28, not -6.0.
					float angleDelta = Mathf.Atan2(Mathf.Sin(angleNext-m_angle), Mathf.Cos(angleNext-m_angle));
			
					
					// Turning closes 3.2 times the remaining angle per second, and the step below
					// follows the current heading, so the path curves toward the target.
					m_angle += angleDelta*3.2f* Time.deltaTime;
					
					transform.eulerAngles	= new Vector3(0,fnAngleFix(m_angle),0);
					
					float d = m_walkSpeed* Time.deltaTime;
					pos.x +=d*Mathf.Cos(m_angle);
					pos.z +=d*Mathf.Sin(m_angle);

					pos.y = Constants.z_char_body;
					
					// More than 10 units from the target means keep walking; within 10 the segment
					// is finished.
					if(((posB-posA).magnitude)>10)
					{
						
						if(type == e_type.soldier)
						{
							if(transform.position.z<MasterControl.instance.clipZPosA	 && m_ammoLeft >0 &&!m_isShooting)
							{
								
								// This branch is taken when the interval has elapsed, which fires
								// now, or within m_shootStandTime of the last shot. With a shot at
								// t = 10 and a reroll of 2.0, the soldier faces the player until
								// 10.15, walks until 12, then fires again.
								if(Time.time-m_shootLastTime> m_shootInterval  || Time.time-m_shootLastTime<m_shootStandTime)
								{
									
									if(Time.time-m_shootLastTime> m_shootInterval)
									{
										playAction();
										SfxManager.playVoiceSet("copsAttack", transform.position);
										BulletGenerator.shootAtPlayer(transform.position, 0);
										m_ammoLeft--;
										m_shootLastTime = Time.time;
										m_shootInterval = Random.Range(1.5f, 3.0f);
										pos = transform.position;
									}
									// Resetting pos to the current position drops the step
									// computed above, so the soldier stands still while facing the
									// player.
									pos = transform.position;
									deltaX = MasterControl.playerPos.x-pos.x;
									deltaY = MasterControl.playerPos.z-pos.z;

									float losAngle = Mathf.Atan2(deltaY,deltaX);

									transform.eulerAngles	= new Vector3(0,fnAngleFix(losAngle),0);
								
								} 						
							}
						}	
					
						transform.position = pos;
						
					} else
					{
						
						transform.position =pos;
						
						
						
						m_walkingIndex++;	
						// Arriving at the last point ends the path. Attackers start cover
						// shooting, and everyone else is deactivated and returned.
						if(m_walkingIndex == m_path.Length-1)
						{
							m_walkingIndex =-1;
							
							if(isAttacker)
							{
									
								if(!m_isShooting)
								{
									float angleFromPlayer = Mathf.Atan2(
						                                       transform.position.x-
							                                   MasterControl.playerPos.x, 
							                                   transform.position.z-
							                                   MasterControl.playerPos.z);
									
									
									
									transform.eulerAngles	= new Vector3(0,angleFromPlayer,0);
									
									
									playAction();
								
									// The flag must be set before the coroutine starts, because
									// its firing loop runs only while the flag is true.
									// StopCoroutine by name works here because the coroutine is
									// started by name.
									m_isShooting = true;
									
									
									StartCoroutine("e_coverShooting");
								} 
							} else
							{
								setActive(false);
								HumanGenerator.removeHuman(this, tileId);								
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Converts a math angle in radians, measured from +x toward +z, into a Unity yaw in degrees: 0
	/// rad gives 90°, and π/2 gives 0°.
	/// </summary>
	float fnAngleFix(float inp)
	{
		float f = inp * 180.0f/ Mathf.PI;
		return f * -1.0f +90.0f;
		
	}
	
	/// <summary>
	/// Ignored if already dead or within 0.5 s of m_walkStartTime; doTakeCover and e_fleeSequence
	/// set that time to 0 so runners can be killed at once. Scoring happens only when touched is
	/// set.
	/// </summary>
	public void doKill()
	{
		fn_stopGunSound();
		
		if(!isKilled && Time.time > (m_walkStartTime+0.5f))
		{

			
			
			isKilled = true;

			fn_stopGunSound();
			if(m_isShooting) 
			{
			
				StopCoroutine("e_coverShooting");					
				m_isShooting = false;
			
			}
			m_ammoLeft = 0;
			
			
			m_sprite.hidden = true;
			m_sprDeath.hidden = false;
			m_sprBlood.hidden 		= false;
			m_bloodZCounter++;

			Vector3 p = transform.position;
			// For example, the 17th kill gives 17 % 16 = 1, which raises the corpse by 0.2 above
			// z_char_blood.
			p.y = Constants.z_char_blood +(m_bloodZCounter%16)*0.2f;	
			transform.position = p;
			
			
			// This keeps the shadow's world height at z_char_shadow after the body drops. The
			// blood sprite hangs on the shadow, so the random 0..359 yaw turns the splat.
			m_shadow.transform.localPosition = new Vector3(0.0f, Constants.z_char_shadow-Constants.z_char_blood, 0.0f);
			m_shadow.transform.rotation = Quaternion.Euler(180.0f, Random.Range(0, 360),0);
			m_shadow.renderer.enabled = false;
			if(touched) {
				
				if(type == e_type.cop)
				{
					ScoringControl.score(ScoringControl.e_type.humanCop, transform.position);	
					
				} else if(type == e_type.soldier)
				{
				
					ScoringControl.score(ScoringControl.e_type.humanSoldier, transform.position);	
				} else
				{
					ScoringControl.score(ScoringControl.e_type.humanCivilian, transform.position);
				}
					
				
			}
				
			
		}

				
	}
	
	public void playRun()
	{
		
		
		// The int range gives 90..109, so cops and soldiers run at 105..124 and others at
		// 100..119.
		if(type == e_type.cop || type == e_type.soldier)
		{
			m_walkSpeed = UnityEngine.Random.Range(90, 110)+15;
		} else
		{
			m_walkSpeed = UnityEngine.Random.Range(90, 110)+10;	
		}
		m_sprite.PlayAnim("run");
	}
	
	public void playWalk()
	{
		m_walkSpeed = UnityEngine.Random.Range(25, 40)+15;
		m_sprite.PlayAnim("walk");
	}
	
	public void playAction()
	{
		m_sprite.PlayAnim("action");
	}
	
	/// <summary>
	/// Acts only for a living human and only 1.6 s after the last call. It cancels shooting and
	/// runs to a random x in -50..50, 310..320 units beyond the player's z.
	/// </summary>
	public void doTakeCover()
	{
		if(Time.time>m_lastTakeCover+1.6f && !isKilled)
		{
			m_isShooting = false;
			fn_stopGunSound();	
			StopCoroutine("e_coverShooting");
			m_lastTakeCover = Time.time;
			playRun();
			SfxManager.playVoiceSet("copsNotice", transform.position);
			
            UnityEngine.Vector2[] runPath = new Vector2[2];
            runPath[0] = new Vector2(transform.position.x, transform.position.z);
            
           
            
            runPath[1] = new Vector2(0.0f + UnityEngine.Random.Range(-50.0f, 50.0f), MasterControl.playerPos.z+310+UnityEngine.Random.Range(0.0f, 10.0f));

            
            initWalking(tileId, runPath, true);

			m_walkStartTime = 0.0f;

			
		}
	}
	
	
	/// <summary>
	/// Waits 0.5 s, then fires one bullet per m_shootRateTime until ammo is gone or m_isShooting is
	/// cleared. The gun loop restarts on even ammo counts. Without ammo the human clicks empty,
	/// clears m_isFleeing so doFlee passes its check, and flees. If z is not below clipZPosA it
	/// calls doFlee straight away, which does nothing while ammo remains.
	/// </summary>
	IEnumerator e_coverShooting()
	{
		
		transform.eulerAngles	= new Vector3(0, 180, 0);
			yield return new WaitForSeconds(0.5f);

		if(transform.position.z< MasterControl.instance.clipZPosA)
		{
			SfxManager.playVoiceSet("copsAttack", transform.position);
			while(m_ammoLeft>0 && m_isShooting)
			{
				
				BulletGenerator.shootAtPlayer(transform.position, 0);					
				if(m_ammoLeft%2==0)
				{
					if(type == CmpHuman.e_type.cop)
					{				
						SfxGunLoopManager.startGun(SfxGunLoopManager.e_type.police, this);			
					} else
					{				
						SfxGunLoopManager.startGun(SfxGunLoopManager.e_type.solider, this);		
					}
				}
		
			

				m_ammoLeft--;
				yield return new WaitForSeconds(m_shootRateTime);
			}
			
			if(m_ammoLeft <= 0)
			{
				
				m_sprite.PauseAnim();
				
				SfxManager.play("gunEmpty");
				fn_stopGunSound();
				yield return new WaitForSeconds(0.2f);
				
				SfxManager.playVoiceSet("copsFlee", transform.position);
				
				m_isFleeing = false;
				doFlee(transform.position);
				
			} 
		} else
		{
			doFlee(transform.position);	
			fn_stopGunSound();
		}
	
	}
		
		
	/// <summary>
	/// Proceeds only for an active human that is not fleeing and has no ammo, so armed cops and
	/// soldiers ignore it.
	/// </summary>
	public	void doFlee( Vector3 a_stompPosition )
	{ 
		if(gameObject.active == true && !m_isFleeing && m_ammoLeft <= 0)
		{
		
			fn_stopGunSound();
		
			m_isFleeing = true;
		
			StartCoroutine(e_fleeSequence(a_stompPosition));
		
			playRun();
		}
		
	}
	
	/// <summary>
	/// A stomp more than 3500 units away makes the human stop and play its action for 1..2.5 s
	/// first. It then runs to x = ±200 on the side away from the stomp, at the stomp's z, where
	/// update's |x| &gt; 200 check removes it.
	/// </summary>
	IEnumerator e_fleeSequence( Vector3 a_stompPosition )
	{
		yield return new WaitForSeconds(0.2f);
			
		float stompDistance = (a_stompPosition - transform.position).magnitude;
		
	 
		
		if(stompDistance > 3500)
		{
			m_walkingIndex = -1;
			
			playAction();
			yield return new WaitForSeconds(UnityEngine.Random.Range(1,2.5f));
		}
		
		SfxManager.playVoiceSet("civFlee", transform.position);
		
		if(!isKilled && tileId != null)
		{
			UnityEngine.Vector2[] runPath = new Vector2[2];
			runPath[0] = new Vector2(transform.position.x, transform.position.z);
			
			if(a_stompPosition.x > transform.position.x)
			{
				runPath[1] = new Vector2(-200.0f, a_stompPosition.z);
			} else
			{
				runPath[1] = new Vector2(200.0f, a_stompPosition.z);
			}
			
			initWalking(tileId, runPath, true);
			
			m_walkStartTime = 0.0f;
		}
		
		yield return new WaitForSeconds(2.0f);
	}
	
	
	/// <summary>
	/// Any collider whose object name contains "finger" squashes the human. touched is set before
	/// doKill so the kill scores, and it stays set even when doKill ignores the hit during the
	/// grace period.
	/// </summary>
	void OnTriggerEnter(Collider collider)
	{
		
		if(collider.gameObject.name.IndexOf("finger")>-1)
		{
			SfxManager.play("squash", transform.position);
			if(!isKilled)
			{
				SfxManager.playVoiceSet("scream", transform.position);
			}
			touched = true;
			doKill();
		}
	}
	
	
	#region initialize animation

	/// <summary>
	/// Uses a 1024 px atlas with 28 px cells; the body sprite is 14 units square (20 × 0.7). Walk
	/// and run share the frame order 0,1,2,2,1,0 and differ only in BuildUVAnim's last argument,
	/// while action uses two cells starting at column 3.
	/// </summary>
	void fnInitAnimations()
	{
		float texDimension = 1024.0f;
		
		Vector2 spriteSize = new Vector2(28.0f/texDimension, 28.0f/texDimension);
		
		float fLY,  fX;
		
			
		float scale = 1.0f;
		float scaleHuman = 0.7f;
		
    	fX = 0.0f/texDimension;
    	fLY = fnGetUvY(spriteId);    	
		m_sprite = m_spriteManager.AddSprite(gameObject, 20.0f*scaleHuman, 20.0f*scaleHuman, new Vector2(fX,fLY), spriteSize,  false,  SpriteManager.SPRITE_PLANE.XZ, 0);

        
       	m_uvAni_walk.BuildUVAnim(fnGetRowSpriteSetPos (fLY, 0), spriteSize, 3, 1, 3, 14);
	
		Vector2[] arFrame = new Vector2[6];
		
		arFrame[0] = fnGetRowSpriteSetPos (fLY, 0);
		arFrame[1] = fnGetRowSpriteSetPos (fLY, 1);
		arFrame[2] = fnGetRowSpriteSetPos (fLY, 2);
		arFrame[3] = fnGetRowSpriteSetPos (fLY, 2);
		arFrame[4] = fnGetRowSpriteSetPos (fLY, 1);
		arFrame[5] = fnGetRowSpriteSetPos (fLY, 0);
		
		m_uvAni_walk.SetAnim(arFrame);
		m_uvAni_walk.name = "walk";
		m_uvAni_walk.loopCycles = -1;

       	m_uvAni_run.BuildUVAnim(fnGetRowSpriteSetPos (fLY, 0), spriteSize, 3, 1, 3, 35);
		m_uvAni_run.SetAnim(arFrame);
		m_uvAni_run.name = "run";
		m_uvAni_run.loopCycles = -1;
		
       	m_uvAni_action.BuildUVAnim(fnGetRowSpriteSetPos (fLY, 3), spriteSize, 2, 1, 2, 4);
		m_uvAni_action.name = "action";
		m_uvAni_action.loopCycles = -1;
		
		
		m_sprite.AddAnimation(m_uvAni_walk);
		m_sprite.AddAnimation(m_uvAni_run);
		m_sprite.AddAnimation(m_uvAni_action);
		
		
		
		// Picks one of four 56 px blood cells at x 708, 764, 820 or 876.
		fX = 708.0f+Random.Range(0, 4)*56;
    	
		fLY = 596.0f;
				
			
		scale = 78.0f/84.0f;
		m_sprBlood = m_spriteManager.AddSprite(m_shadow, -56.0f*scale*scaleHuman, 84.0f*scale*scaleHuman, fnGetUVCoord(fX, fLY), new Vector2(56.0f/texDimension, 84.0f/texDimension),  false,  SpriteManager.SPRITE_PLANE.XZ, 0);
		
	

		fX = 652.0f;
    	
		// The death row follows the sprite row; a soldier (15) gives y = 540 + 420 = 960.
		fLY = 540.0f+spriteId*28;
				
			
		scale = 48.0f/84.0f;
		m_sprDeath = m_spriteManager.AddSprite(gameObject, 56.0f*scale*scaleHuman, 28.0f*scale*scaleHuman, fnGetUVCoord(fX, fLY), new Vector2(56.0f/texDimension, 28.0f/texDimension),  false,  SpriteManager.SPRITE_PLANE.XZ, 0);
		
		
	}
	

	
	/// <summary>
	/// Row 0 gives (1024 - 28 + 512) / 1024 ≈ 1.473, and each further row lowers the value by
	/// 28/1024.
	/// </summary>
	float fnGetUvY( int row)
	{
		float texRes = 1024.0f;
		
		return ((texRes-((row+1)*28.0f)+(texRes*0.5f)) / texRes);
	}
		
	/// <summary>
	/// Turns top-left pixel coordinates into UV with y flipped: (652, 540) gives about (0.637,
	/// 0.473).
	/// </summary>
	Vector2 fnGetUVCoord(float x, float y)
	{
		float texRes = 1024.0f;
		
		return new Vector2(x/texRes, (texRes -y)/texRes);
		
	}
	
	/// <summary>
	/// Columns start at pixel 512 and are 28 px apart: frame 2 gives 568/1024 ≈ 0.555.
	/// </summary>
	Vector2 fnGetRowSpriteSetPos( float yInp, int frame)
	{
		float fX = ((512.0f)+frame*28.0f)/1024.0f;
		
		return new Vector2(fX,yInp);
	}
	#endregion
}
