/*
 * Drives a reusable traffic vehicle along a 2D path using rigidbody forces. It tracks energy lost
 * in collisions, and turns crashes, finger contacts and tip-overs into destruction, scoring,
 * effects and fleeing occupants. Start sorts the child meshes, snapshots their vertices, adds
 * collider and rigidbody, tunes physics per type and hides the object; initPath then places and
 * shows it. Some caller must invoke the lowercase update every frame: it steers to the next node,
 * aims and fires tank turrets, moves the shadow, and returns the car through
 * CarGenerator.removeCar when it falls, drops behind the clip line or finishes. fnDestroyCar and
 * doFlee each run once per life, until initPath clears their flags.
 */
using UnityEngine;
using System.Collections.Generic;

public class CmpVehicle: MonoBehaviour
{
	/// <summary>
	/// Values are set explicitly and out of declaration order: mini 0, regular 1, van 2, truck 3,
	/// tankLight 4, cop 5, military 6, tankHeavy 7, so each is distinct.
	/// </summary>
	public enum e_type
	{
		mini,
		regular,
		van,
		truck,
		tankLight=4,
        tankHeavy=7,
		cop = 5,
		military = 6
	}

	public e_type type = e_type.regular;
	/// <summary>
	/// HumansInside and HumansType are passed to HumanGenerator.addFleeingHumans in doFlee.
	/// </summary>
	public int HumansInside = 2;
	public CmpHuman.e_type HumansType = CmpHuman.e_type.civilian;
	
    [HideInInspector]
    public float energy = 100f;

	[HideInInspector]
	public CmpTileSet tileId = null;

	public PhysicMaterial matPhysics = null;
	public GameObject shadowPrefab = null;
	private GameObject m_shadow = null;
	/// <summary>
	/// Set in Start to 160 for both tank types and 100 for every other type.
	/// </summary>
	private float m_maxEnergy = 100f;
	private Vector3 m_shadowPos = Vector3.zero;
	/// <summary>
	/// Index 0 holds the "normal" child and index 1 the "destroyed" child; the turret array uses
	/// the same indices for children whose names also contain "turrent_".
	/// </summary>
	private Transform[] m_meshStates = new Transform[2];
	private Transform[] m_meshStatesTurrent = new Transform[2];
	private float m_groundYOffsetShadow = 5f;
	/// <summary>
	/// Never assigned in this class, so it stays 0: spawns sit at y 5 and path targets at y 0.
	/// </summary>
	private float m_groundYOffest;
	private BoxCollider m_boxCollider = null;
	private Rigidbody m_rigidBody = null;
	/// <summary>
	/// Compared against a squared distance, so a node counts as reached within about 17.3 units
	/// (sqrt 300), measured in 3D against a target at ground height.
	/// </summary>
	private float m_nodeRangeNext = 300f;
	private float m_speed = 1.5f;
	private float m_steering = 500f;
	private float m_acceleration = 200f;
	private Vector3 m_sideFriectionForce = Vector3.zero;
	private bool m_killed = false;
	/// <summary>
	/// Gates scoring in fnDestroyCar, spreads to this car from touched cars on contact, and is
	/// passed on to humans hit by the trigger.
	/// </summary>
	[HideInInspector]
	public bool touched = false;//if user already touched this tileSet or got toached by another vehicle
	private bool m_fled = false;
	private bool m_active = true;
	
	private float m_tankShootTimeLast = 0f;
	/// <summary>
	/// Tanks fire at most once every 2 seconds.
	/// </summary>
	private float m_tankShootTimeDekay = 2f;

	//
	// path index to move it along the designated path
	private Vector2[] m_path = null;
	/// <summary>
	/// -1 means not following the path; flee, destroy, stomp, tip-over and removal all set it to
	/// stop the driving forces.
	/// </summary>
	private int m_pathIndex = -1;

	//
	// save original mesh state to distory at runtime
	private List<Vector3[]> m_orgVerts = new List<Vector3[]> ();
	/// <summary>
	/// Parallel to m_orgVerts: entry i of each list belongs to the same mesh.
	/// </summary>
	private List<Mesh> m_orgVertsSourceMeshes = new List<Mesh>();

	private Vector2 m_shadowOrgScale;
	/**
	 * Store all mesh type 
	 */
	private void Start()
	{
		Bounds bounds = new Bounds();
		// Children are sorted by name substring; a child matching neither "normal" nor "destroyed"
		// is ignored, and a later match overwrites an earlier one.
		for(int i=0;i<transform.childCount;i++)
		{
			Transform t = transform.GetChild(i);
			if(t.name.IndexOf("normal")!=-1)
			{
				if(t.name.IndexOf("turrent_")!=-1)
				{
					m_meshStatesTurrent[0] = t;
				}
				else
				{
					m_meshStates[0] = t;
				}
			}

			if(t.name.IndexOf("destroyed")!=-1)
			{
				if(t.name.IndexOf("turrent_")!=-1)
				{
					m_meshStatesTurrent[1] = t;
				}
				else
				{
					m_meshStates[1] = t;
				}
			}
		}
		//
		// To set pivot by a random vehicle, same size for all types
		bounds = m_meshStates[0].renderer.bounds;

		// Both body meshes must exist, or this throws. Their vertices are snapshotted and written
		// back so later damage always starts from the undamaged shape.
		fnPushIntoOrgVerts(m_meshStates[0].gameObject);
		fnPushIntoOrgVerts(m_meshStates[1].gameObject);
		fnResetToOrgVerts();

		m_boxCollider = gameObject.AddComponent<BoxCollider>();
		// The collider uses the world bounds of the normal mesh, lifted half its height so its
		// bottom sits at the pivot.
		m_boxCollider.size = bounds.size;
		m_boxCollider.center = new Vector3(0f, bounds.size.y/2f + m_groundYOffest, 0);
		m_boxCollider.material = matPhysics;
		
		m_rigidBody = gameObject.AddComponent<Rigidbody>();
		m_rigidBody.useGravity = true;
		m_rigidBody.collisionDetectionMode = CollisionDetectionMode.Discrete;
		m_rigidBody.drag = 2f;
		m_rigidBody.angularDrag = 2f;
		m_rigidBody.mass = 1.5f;
		m_acceleration = 200f;
		m_steering = 100f;

		//
		m_shadowPos = transform.position;
		m_shadowPos.y = m_groundYOffsetShadow;
		m_shadow = (GameObject)Object.Instantiate(shadowPrefab, m_shadowPos, Quaternion.Euler(270f, 0f, 0f));
		m_shadow.transform.parent = transform;
		float padding = 5f;
		float sx = m_meshStates[0].renderer.bounds.size.x, sz = m_meshStates[0].renderer.bounds.size.z;
		// Worked example: body bounds 20 by 40 with 5 padding per side give a shadow scale of
		// (30/32, 50/58), about (0.94, 0.86).
		m_shadowOrgScale = new Vector2((sx + 2*padding) / 32f, (sz + 2*padding) / 58f);
    
    if(type == e_type.mini)
    {
		    m_shadowOrgScale.y = m_shadowOrgScale.y*0.9f;
		}
		m_shadow.transform.localScale = new Vector3(m_shadowOrgScale.x, m_shadowOrgScale.y, 1);
		
		//
		// assign physics/energy
		if(type == e_type.tankHeavy || type == e_type.tankLight)
		{
			m_rigidBody.mass = 5.5f;
			m_acceleration *= 3;
			m_steering = 400;
		}
		if(type == e_type.truck)
		{
			m_rigidBody.mass = 3.5f;
			m_acceleration *= 3;
			m_steering = 400;
		}

		if(type == e_type.tankHeavy || type == e_type.tankLight)
		{
			m_maxEnergy = 160;
		}
		else
		{
			m_maxEnergy = 100;
		}

		// Net tuning: tanks and trucks end with acceleration 900 and steering 520; other types end
		// with 300 and 130.
		m_acceleration *= 1.5f;
		m_steering *= 1.3f;

		// Hidden and inactive until initPath supplies a path.
		fnSetActive(false);
    }

	/// <summary>
	/// Stores a per-element copy of the vertices at the same list index as its mesh, so the reset
	/// and jitter methods can pair them.
	/// </summary>
	private void fnPushIntoOrgVerts( GameObject g )
	{
		Mesh mesh = g.GetComponent<MeshFilter>().mesh;
		Vector3[] verts = new Vector3[mesh.vertices.Length];
		for( int i = 0; i < mesh.vertices.Length; i++ )
		{
			Vector3 v = mesh.vertices[i];
			verts[i] = new Vector3(v.x, v.y, v.z);
		}
		m_orgVertsSourceMeshes.Add(mesh);
		m_orgVerts.Add(verts);
	}

	private void fnResetToOrgVerts()
	{
		for( int i=0; i<m_orgVertsSourceMeshes.Count; i++ )
		{
			m_orgVertsSourceMeshes[i].vertices = m_orgVerts[i];
		}
	}

	/// <summary>
	/// Each vertex is offset from the snapshot, not from its current position, by an independent
	/// value in [-1.3, 1.3] per axis. Repeated hits therefore re-scramble the shape rather than
	/// piling up damage.
	/// </summary>
	private void fnRandomToOrgVerts()
	{
		float range = 1.3f;
		for( int i=0; i<m_orgVertsSourceMeshes.Count; i++ )
		{
			Vector3[] randomVerts = new Vector3[m_orgVerts[i].Length];
			for( int j=0; j<m_orgVerts[i].Length; j++ )
			{
				Vector3 v = m_orgVerts[i][j];
				randomVerts[j] = new Vector3(v.x + Random.Range(-range, range), v.y + Random.Range(-range, range), v.z + Random.Range(-range, range));
			}
			m_orgVertsSourceMeshes[i].vertices = randomVerts;
		}
	}

	public void reset()
	{
    }

	/// <summary>
	/// Does nothing for an empty path. Otherwise it reads path[2], so it expects at least three
	/// points. It undoes stomp scaling and mesh damage, clears the per-life flags, and restarts the
	/// tank fire timer so the first shot waits 2 seconds.
	/// </summary>
	public void initPath(CmpTileSet tileId, Vector2[] path)
	{
		//
		// fix a bug that sometime car is not reseted
		if(path.Length>0)
		{
			m_meshStates[0].localScale = new Vector3(1f, 1f, 1f);
			m_meshStates[1].localScale = new Vector3(1f, 1f, 1f);
			fnResetToOrgVerts();

			touched = false;//if user already touched this tileSet or got toached by another vehicle
			m_fled = false;
			m_killed = false;
			m_tankShootTimeLast = Time.time;

			this.tileId = tileId;

			m_path = path;
			// Path x maps to world x and path y to world z; the car drops from 5 units up.
			transform.position = new Vector3(path[0].x, m_groundYOffest + 5, path[0].y);

			// calculate angle from path[0] to path[2]
			float dx = path[2].x - path[0].x;
			float dy = path[2].y - path[0].y;
			float ang = Mathf.Atan2(dy,dx);
			transform.eulerAngles = new Vector3(0, fnAngleFix(ang), 0);

			energy = m_maxEnergy;
			m_pathIndex = 0;
			fnSetActive(true);
		}
	}

	/// <summary>
	/// Folds any Euler angle to its distance from 0 in [0, 180]; for example, 350 gives 10 and -200
	/// gives 160.
	/// </summary>
	private float fnGetRelativeAngle(float inp)
	{
		inp = Mathf.Abs(inp);
		inp %= 360;

		if(inp > 180)
		{
			inp = 360 - inp;
		}

		return inp;
	}

  /// <summary>
  /// Lowercase, so Unity does not call it; it works only while m_active is set.
  /// </summary>
  public void update()
  {
		if( m_active && transform != null )
		{
			if(tileId != null && MasterControl.instance != null) {
				// The car is handed back when it falls below y -20 or lies more than 20 units
				// behind MasterControl.instance.clipZPosB.
				if(transform.position.y < -20f || transform.position.z + 20f < MasterControl.instance.clipZPosB) {
					m_pathIndex=-1;
					fnSetActive(false);
					CarGenerator.removeCar(this, tileId);
				}
			}
			// Sum of pitch and roll away from level. For example, a roll of 50 and a pitch of 25
			// give 75, which counts as tipped: occupants flee and driving stops. At exactly 70
			// neither branch runs.
			float angleCriteria = fnGetRelativeAngle(transform.localEulerAngles.x) + fnGetRelativeAngle(transform.localEulerAngles.z);
			
			if(angleCriteria > 70 && m_pathIndex != -1)
			{
				doFlee();
				
				m_pathIndex = -1;
			}
			
			if( angleCriteria < 70 && !m_killed) 
			{
				if(type == e_type.tankHeavy || type == e_type.tankLight)
				{
					// The turret aims 80 units behind the player in z; y 400 only matters for the
					// shot direction.
					Vector3 tankTarget = MasterControl.playerPos;
					tankTarget.y = 400;
					tankTarget.z -= 80;
		     
					float dx = tankTarget.x - transform.position.x;
					float dy = tankTarget.z - transform.position.z;
					float angle = Mathf.Atan2(dy, dx);
					// The same radians-to-yaw conversion as fnAngleFix; body yaw is then
					// subtracted because the turret rotates in local space.
					angle = ((angle*180/Mathf.PI)+90)*-1;
		            m_meshStatesTurrent[0].localEulerAngles = new Vector3(270, 0, (angle-transform.eulerAngles.y));

					// A tank fires only while it is ahead of the player in z, less than 300 units
					// ahead, and at least 2 seconds after its last shot.
					if(transform.position.z > MasterControl.playerPos.z)
					{
					float range = 300;
					if(Time.time > m_tankShootTimeLast + m_tankShootTimeDekay)
					      if(transform.position.z - range < MasterControl.playerPos.z)
					      {
					      m_tankShootTimeLast = Time.time;
						  Vector3 shotOrigin = new Vector3(transform.position.x, transform.position.y+10, transform.position.z);
						  // The shot starts 10 units up and 60 units toward the target, away from
						  // the tank body.
						  shotOrigin = shotOrigin + (tankTarget - shotOrigin).normalized*60;
					      SfxManager.playVoiceSet("tank", transform.position);
						  BulletGenerator.shoot(shotOrigin, tankTarget, 2);
						SfxManager.play("shotTank", transform.position);
						FxGenerator.explode(shotOrigin, CmpExplode.e_type.muzzleFlash);
						Vector3 p2 = new Vector3(tankTarget.x,transform.position.y,tankTarget.z);
						// Recoil moves the tank 5 units directly away from the target in the
						// horizontal plane.
						transform.position -= (p2 - transform.position).normalized *5f;
					      }
						}
				}
			}			
 
			//
			// move along the path
			if(m_pathIndex>=0)
			{
				if(m_pathIndex < m_path.Length -1)
				{
					Vector2 pn = m_path[m_pathIndex+1];
					Vector3 from = transform.position, to = new Vector3(pn.x, m_groundYOffest, pn.y);
					if((to-from).sqrMagnitude < m_nodeRangeNext)
					{
						if(HumansType==CmpHuman.e_type.cop)
						{
						SfxManager.playVoiceSet("copsDrive", transform.position);
						}
						m_pathIndex++;
					}
					// dir keeps only the horizontal offset (y 0) and has length m_speed; it
					// decides the steering side and nothing else.
					Vector3 dir = new Vector3(to.x - from.x, m_groundYOffest, to.z - from.z).normalized*m_speed;
		
					Vector3 forwardDir = transform.TransformDirection (Vector3.forward);
					Vector3 f = transform.TransformPoint(0,5f, 20);
					Vector3 bk = transform.TransformPoint(0,5f, -20);

					// The vehicle drives along its local -Z. The push is applied at a point 20
					// units behind the pivot.
					m_rigidBody.AddForceAtPosition(forwardDir * -m_acceleration, f);
					// The y of the cross product is m_speed times the sine of the angle to the
					// target, so the ±0.3 dead zone means about 11.5 degrees; inside it no
					// steering force is applied.
					Vector3 steerDir = transform.TransformDirection (Vector3.left);
					Vector3 frontToDir = Vector3.Cross(transform.forward, dir);
					if(frontToDir.y > 0.3f)
					{
						m_rigidBody.AddForceAtPosition(steerDir * -m_steering, bk);
					}
					else if(frontToDir.y <= -0.3f)
					{
						m_rigidBody.AddForceAtPosition(steerDir * m_steering, bk);
					}
					
					Vector3 vel = transform.InverseTransformDirection(m_rigidBody.velocity);

					// Cancels sideways slip by pushing against the local x velocity with unit
					// gain.
					m_sideFriectionForce.x = -vel.x * 1f;
					m_rigidBody.AddForceAtPosition(transform.TransformDirection(m_sideFriectionForce), f);
				}
				else // end of path
				{
				// Past the last node, the car hides itself and hands itself back just like a
				// fallen car.
				m_pathIndex=-1;
				fnSetActive(false);
				CarGenerator.removeCar(this, tileId);
				}
			}

			if(m_shadow!=null)
			{
				m_shadowPos = transform.position;
				m_shadowPos.y = m_groundYOffsetShadow;
				m_shadow.transform.position = m_shadowPos;
				m_shadow.transform.rotation = Quaternion.Euler(270f, transform.eulerAngles.y, 0f);
		
				// Each of roll and pitch is folded to [0, 180]. ok = |90 - ang| / 90 is 1 when
				// level or upside down and 0 on the side. The scale factor 0.4 + 0.6·ok then runs
				// from 0.4 to 1; for example, a roll of 45 gives 0.7 on X.
				float rotZ = (transform.localEulerAngles.z + 360)%360, angZ;
				if(rotZ < 180)
				{
					angZ = rotZ;
				}
				else
				{
					angZ = 360 - rotZ;
				}
				float angZOk = Mathf.Abs(90 - angZ)/90f;
		
				float rotX = (transform.localEulerAngles.x + 360)%360, angX;
				if(rotX < 180)
				{
					angX = rotX;
				}
				else
				{
					angX = 360 - rotX;
				}
				float angXOk = Mathf.Abs(90 - angX)/90f;
			
				m_shadow.transform.localScale = new Vector3(m_shadowOrgScale.x*(0.4f + angZOk*0.6f), m_shadowOrgScale.y*(0.4f + angXOk*0.6f), 1f);
			}
		}
  }
  
	/// <summary>
	/// When energy is above 0, only the normal mesh can show; otherwise only the destroyed mesh
	/// can. Turret meshes are touched only for tanks, and the shadow and GameObject follow the
	/// state.
	/// </summary>
	private void fnSetActive(bool state)
	{
		m_active = state;
		if(energy>0)
		{
            m_meshStates[0].renderer.enabled = state;
            m_meshStates[1].renderer.enabled = false;
			if(type == e_type.tankHeavy || type == e_type.tankLight)
			{
                m_meshStatesTurrent[0].renderer.enabled = state;
                m_meshStatesTurrent[1].renderer.enabled = false;
			}
   	    }
		else
		{
            m_meshStates[0].renderer.enabled = false;
            m_meshStates[1].renderer.enabled = state;
			if(type == e_type.tankHeavy || type == e_type.tankLight)
			{
                m_meshStatesTurrent[0].renderer.enabled = false;
                m_meshStatesTurrent[1].renderer.enabled = state;
			}
		}
		m_shadow.renderer.enabled = state;
		gameObject.active = state;
	}

        /// <summary>
        /// Runs once per life because of m_killed. It swaps to the destroyed meshes, scores only if
        /// touched, plays explosions and lets occupants out.
        /// </summary>
        public void fnDestroyCar()
        {
            if (!m_killed)
            {
                m_killed = true;
                m_pathIndex = -1;
                SfxManager.play("shred", transform.position);
                m_meshStates[0].renderer.enabled = false;
                m_meshStates[1].renderer.enabled = true;
					if(type == e_type.tankHeavy || type == e_type.tankLight)
					{
            		m_meshStatesTurrent[0].renderer.enabled = false;
            		m_meshStatesTurrent[1].renderer.enabled = true;
					}
				
				// Compared with == on the whole name, unlike the substring checks used for
				// scoring.
				if(transform.name == "car_03")
					CmpHealth.init(transform.position);

                // The score kind comes from type first, then from name substrings; the first match
                // wins and unmatched types score as a plain car.
                if (touched)
                {
                    if (type == e_type.cop)
                    {
                        ScoringControl.score(ScoringControl.e_type.carCop, transform.position);
                    }
                    else if (type == e_type.military)
                    {
                        ScoringControl.score(ScoringControl.e_type.carSoldier, transform.position);
                    }
                    else if (type == e_type.tankHeavy || type == e_type.tankLight)
                    {
                        ScoringControl.score(ScoringControl.e_type.tank, transform.position);
                    }
                    else if (type == e_type.mini && this.name.IndexOf("car20")!=-1)
                    {
                        ScoringControl.score(ScoringControl.e_type.carPizza, transform.position);
                    }
                    else if (type == e_type.truck)
                    {
					if(this.name.IndexOf("truck_06")!=-1)
						ScoringControl.score(ScoringControl.e_type.busSwat, transform.position);
					else if(this.name.IndexOf("truck_03")!=-1)
						ScoringControl.score(ScoringControl.e_type.busSchool, transform.position);
					else
                        ScoringControl.score(ScoringControl.e_type.truck, transform.position);
                    }
                    else if (type == e_type.regular)
                    {
                        if (this.name.IndexOf("car_08") != -1)
                        {
                            ScoringControl.score(ScoringControl.e_type.carPinkCadillac, transform.position);
                        }
                        else if (this.name.IndexOf("car_01") != -1)
                        {
                            ScoringControl.score(ScoringControl.e_type.carTaxi, transform.position);
                        }
                        else
                        {
                            ScoringControl.score(ScoringControl.e_type.car, transform.position);
                        }
                    }
                    else if (type == e_type.van)
                    {
                        if (this.name.IndexOf("car_03") != -1)
                        {
                            ScoringControl.score(ScoringControl.e_type.carAmbulance, transform.position);
                        }
                        else
                        {
                            ScoringControl.score(ScoringControl.e_type.car, transform.position);
                        }
                    }
                    else
                    {
                        ScoringControl.score(ScoringControl.e_type.car, transform.position);
                    }
                }

                // p1 and p2 lie 64 units on either side of the car, at y 0, along the x-z
                // direction given by yaw plus 90 degrees. Trucks other than the two named ones get
                // three full explosions, tanks get a fireball and a full explosion, and every
                // other type gets one fireball.
                float ang = (transform.eulerAngles.y + 90) * Mathf.PI / 180;
                Vector3 p1, p2;
			float dist = 64f;
                if (type == e_type.truck && this.name.IndexOf("truck_06")==-1 && this.name.IndexOf("truck_03")==-1)
                {
                    p1 = new Vector3(transform.position.x + Mathf.Cos(ang) * dist, 0, transform.position.z + Mathf.Sin(ang) * dist);
                    p2 = new Vector3(transform.position.x - Mathf.Cos(ang) * dist, 0, transform.position.z - Mathf.Sin(ang) * dist);
                    FxGenerator.explode(p1, CmpExplode.e_type.fullExplosion);
                    FxGenerator.explode(p2, CmpExplode.e_type.fullExplosion);
                    FxGenerator.explode(transform.position, CmpExplode.e_type.fullExplosion);
                }
                else if (type == e_type.tankHeavy || type == e_type.tankLight)
                {
                    p1 = new Vector3(transform.position.x + Mathf.Cos(ang) * dist, 0, transform.position.z + Mathf.Sin(ang) * dist);
                    p2 = new Vector3(transform.position.x - Mathf.Cos(ang) * dist, 0, transform.position.z - Mathf.Sin(ang) * dist);
                    FxGenerator.explode(p1, CmpExplode.e_type.fireball);
                    FxGenerator.explode(p2, CmpExplode.e_type.fullExplosion);
                }
                else
                {
                    FxGenerator.explode(transform.position, CmpExplode.e_type.fireball);
                }

                doFlee();
            }
        }

	private void doFlee()
	{
		// Guarded by m_fled, so occupants spawn once per life. For cops, Random.Range(0,10) gives
		// 0 to 9, and ≤3 makes the siren a 40% chance.
		if(!m_fled)
		{
		if(type == e_type.cop)
		{
			if(Random.Range(0,10)<=3)
			{
				SfxManager.play("policeSiren", transform.position);
			}
		}
		SfxManager.play("cardoor", transform.position);
		SfxManager.playVoiceSet("civCarExit", transform.position);

        m_pathIndex = -1;
		m_fled = true;

		// human will walk together in group
		HumanGenerator.addFleeingHumans(tileId, transform, HumansType, HumansInside, false, 20);
		}
	}

  /// <summary>
  /// Contact speed is sampled 10 up and 20 along local +Z. Below sqrt(6000), about 77.5 units/s,
  /// the human flees; faster, it is squashed once. A touched car also marks the human touched and
  /// lets its own occupants out.
  /// </summary>
  public void OnTriggerEnter(Collider collider)
  {
    string name = collider.name;
		if(name.IndexOf("human")!=-1)
		{
      		CmpHuman cmpHuman = collider.gameObject.GetComponent<CmpHuman>();
			if(touched)
			{
				cmpHuman.touched = true;
				m_pathIndex = -1;
				doFlee();
			}
			float velSqr = m_rigidBody.GetPointVelocity(transform.TransformPoint(Vector3.up*10 + Vector3.forward*20)).sqrMagnitude;
			if(velSqr < 100*60)
	        	cmpHuman.doFlee(transform.position);
			else
			{
				SfxManager.play("squash");
				if(!cmpHuman.isKilled)
				{
	      			cmpHuman.doKill();
				}
			}	
		}
  }
 
  public void OnCollisionEnter(Collision collision)
  {
		// Damage is the impact force magnitude divided by 5, tripled under Constants.specialPower.
		// For example, a force of 150 costs 30, or 90 with special power.
		float dmg = collision.impactForceSum.magnitude/5f;
		if(Constants.specialPower) dmg = dmg*3;
		energy -= dmg;
		// Below 30% (30 for cars, 48 for tanks) every hit re-jitters the mesh; below 50% while
		// still driving, each hit honks and has a 30% chance of an alarm.
		if(energy < m_maxEnergy*0.3f)
		{
			fnRandomToOrgVerts();
		}
		if(energy < m_maxEnergy*0.5f && m_pathIndex>-1)
		{
			if(Random.Range(0, 10)<3)
			{
			SfxManager.play("carAlarm", transform.position);
			}

	    SfxManager.play("horn", transform.position);
	}

    string name = collision.gameObject.name;
    if (name.IndexOf("finger") != -1)
    {
      touched = true;
      CmpFeet feet = collision.gameObject.GetComponent<CmpFeet>();
      // In hidden mode a finger only marks the car touched and leaves a scratch; in any other mode
      // the car stops and its occupants flee.
      if (feet.switchMode != CmpFeet.e_switchModes.hidden)
      {
        m_pathIndex = -1;
        if (feet.switchMode == CmpFeet.e_switchModes.stomp)
        {
          // In stomp mode only regular, mini and cop vehicles are crushed: flattened, emptied of
          // energy and destroyed at once. initPath restores the scale.
          if (type == e_type.regular || type == e_type.mini || type == e_type.cop)
          {
          m_meshStates[0].localScale = new Vector3(1.05f, 1.05f, 0.85f);
          m_meshStates[1].localScale = new Vector3(1.05f, 1.05f, 0.85f);
          m_pathIndex = -1;
          energy = 0f;
		   
          fnDestroyCar();
          }
        }
        doFlee();
      }
      BulletGenerator.scratch(transform.position + (collision.transform.position - transform.position) / 2f);
    }
    else if (name.IndexOf("car") != -1 || name.IndexOf("truck") != -1 || name.IndexOf("tank") != -1)
    {
      // Touched spreads one way: this car takes it from a touched car, never the reverse.
      BulletGenerator.scratch(transform.position + (collision.transform.position - transform.position) / 2f);
      CmpVehicle cmpVehicle = collision.gameObject.GetComponent<CmpVehicle>();
      if (cmpVehicle.touched)
      {
        touched = true;
      }
    }

    // A stomp sets energy to exactly 0 and destroys through its own call; this catches energy
    // driven below 0 by damage.
    if (energy < 0f)
    {
      fnDestroyCar();
		m_pathIndex = -1;
    }
  }
  
	private void OnDrawGizmos()
	{
		// Draws the remaining path in green at y 0 while the car is alive and driving; any
		// exception is swallowed.
		try
		{
		//
		// debug path
		if(energy>0 && !m_killed && m_pathIndex!=-1 && m_path!=null)
		{
			Gizmos.color = Color.green;
			for(int i=0; i<m_path.Length-1; i++) {
				Gizmos.DrawLine(new Vector3(m_path[i].x, 0, m_path[i].y), new Vector3(m_path[i+1].x, 0, m_path[i+1].y));
			}
		}
		}
		catch {}
	}

	/// <summary>
	/// Converts an atan2 angle in radians, counterclockwise from +x, into a Unity yaw so that local
	/// -Z points along it. For example, 0 gives -90 and π/2 gives -180.
	/// </summary>
	private float fnAngleFix(float inp)
	{
		float ang_fix;
		ang_fix = inp*180/Mathf.PI;
		return ang_fix * -1 - 90;
	}
}
