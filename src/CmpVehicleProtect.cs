/*
 * Drives an escort vehicle up the track with the same force-based steering as the traffic cars. It
 * ends the game through InitGameOver.trigger("protect") when it tips over or its energy runs out.
 * initSetup must run first: it finds the meshes, adds collider and rigidbody, applies speedScale
 * and hides the object. initMove then places it level with the player and shows it, after which
 * Unity's Update drives it while not paused.
 */
using UnityEngine;

public class CmpVehicleProtect: MonoBehaviour
{
	[HideInInspector]
	public float energy = 100f;

	public float speedScale = 1f;

	public PhysicMaterial matPhysics = null;
	/// <summary>
	/// Assigned from outside rather than instantiated; fnSetActive dereferences it, so it must be
	/// set before initSetup.
	/// </summary>
	public GameObject m_shadow = null;
	private float m_maxEnergy = 100f;
	private Vector3 m_shadowPos = Vector3.zero;
	private Transform[] m_meshStates = new Transform[2];
	private float m_groundYOffsetShadow = 5f;
	private float m_groundYOffest;
	private BoxCollider m_boxCollider = null;
	private Rigidbody m_rigidBody = null;
	private float m_speed = 1.5f;
	private float m_steering = 500f;
	private float m_acceleration = 200f;
	private Vector3 m_sideFriectionForce = Vector3.zero;
	private bool m_killed = false;
	private bool m_active = true;

	public void initSetup()
	{
		Bounds bounds = new Bounds();
		// Cleared first so a repeat call cannot keep old children. The destroyed mesh is optional
		// (null checks follow), but the normal mesh must exist.
		m_meshStates[0] = null;
		m_meshStates[1] = null;
		for(int i=0;i<transform.childCount;i++)
		{
			Transform t = transform.GetChild(i);
			if(t.name.IndexOf("normal")!=-1)
			{
					m_meshStates[0] = t;
			}
			if(t.name.IndexOf("destroyed")!=-1)
			{
					m_meshStates[1] = t;
			}
		}
		//
		// To set pivot by a random vehicle, same size for all types
		bounds = m_meshStates[0].renderer.bounds;

		m_boxCollider = gameObject.AddComponent<BoxCollider>();
		m_boxCollider.size = bounds.size;
		m_boxCollider.center = new Vector3(0f, bounds.size.y/2f + m_groundYOffest, 0);
		m_boxCollider.material = matPhysics;
		
		m_rigidBody = gameObject.AddComponent<Rigidbody>();
		m_rigidBody.useGravity = true;
		m_rigidBody.collisionDetectionMode = CollisionDetectionMode.Discrete;
		m_rigidBody.drag = 2f;
		m_rigidBody.angularDrag = 2f;
		m_rigidBody.mass = 1.5f;

		m_acceleration = 300f;
		m_steering = 80f;

		//
		m_shadowPos = transform.position;
		m_shadowPos.y = m_groundYOffsetShadow;
		m_shadow.transform.parent = transform;
		m_shadow.transform.rotation = Quaternion.Euler(270f, 0f, 0f);

		// speedScale scales speed and acceleration but not steering; for example, 2 gives
		// acceleration 600. m_speed only changes dir's length, which narrows the steering dead
		// zone.
		m_speed *= speedScale;
		m_acceleration *= speedScale;

		// Far tougher than traffic vehicles, which get 100 or 160.
		m_maxEnergy = 700;
		
		fnSetActive(false);
	}

	public void initMove(float xPosition)
	{
		transform.position = new Vector3(xPosition, 10f, MasterControl.playerPos.z);
		// A yaw of 180 points local -Z, the driving direction, toward world +z.
		transform.rotation = Quaternion.Euler(0f, 180f, 0f);
		
		energy = m_maxEnergy;
				fnSetActive(true);
	}

  /// <summary>
  /// m_killed keeps the explosion and the game-over trigger to a single run.
  /// </summary>
  public void fnDestroyCar()
  {
    if (!m_killed)
    {
      m_killed = true;
      m_meshStates[0].renderer.enabled = false;
      if (m_meshStates[1] != null)
      m_meshStates[1].renderer.enabled = true;
		FxGenerator.explode(transform.position, CmpExplode.e_type.fireball);
			
      InitGameOver.trigger("protect");
    }
  }

  public void OnTriggerEnter(Collider collider)
  {
    string name = collider.name;
		if(name.IndexOf("human")!=-1)
		{
      		CmpHuman cmpHuman = collider.gameObject.GetComponent<CmpHuman>();
			// Same speed threshold as traffic cars, but without the squash sound or touched
			// marking.
			float velSqr = m_rigidBody.GetPointVelocity(transform.TransformPoint(Vector3.up*10 + Vector3.forward*20)).sqrMagnitude;
			if(velSqr < 100*60)
				cmpHuman.doFlee(transform.position);
			else
			{
				if(!cmpHuman.isKilled)
				{
	      			cmpHuman.doKill();
				}
			}	
		}
  }
 
  public void OnCollisionEnter(Collision collision)
  {
		// Unlike traffic cars, no special-power multiplier and no mesh damage.
		float dmg = collision.impactForceSum.magnitude/5f;
		energy -= dmg;

		if(energy < 0f)
		{
       fnDestroyCar();
		}
  }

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
	
	// Update is called once per frame
	void Update () {
		if(!Constants.pause && m_active)
		{
			float angleCriteria = fnGetRelativeAngle(transform.localEulerAngles.x) + fnGetRelativeAngle(transform.localEulerAngles.z);
			
			// Fires on every frame the tilt stays above 70, not just once.
			if(angleCriteria > 70)
			{
				InitGameOver.trigger("protect");
			}
			
					// The target is always x 0 and 150 units ahead, so the car keeps steering back
					// toward the centre line.
					Vector2 dest = new Vector2(0, transform.position.z + 150); 
					Vector3 from = transform.position, to = new Vector3(dest.x, m_groundYOffest, dest.y);

					Vector3 dir = new Vector3(to.x - from.x, m_groundYOffest, to.z - from.z).normalized*m_speed;
		
					Vector3 forwardDir = transform.TransformDirection (Vector3.forward);
					Vector3 f = transform.TransformPoint(0,5f, 20);
					Vector3 bk = transform.TransformPoint(0,5f, -20);

					m_rigidBody.AddForceAtPosition(forwardDir * -m_acceleration, f);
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

					m_sideFriectionForce.x = -vel.x * 1f;
					m_rigidBody.AddForceAtPosition(transform.TransformDirection(m_sideFriectionForce), f);

			if(m_shadow!=null)
			{
				m_shadowPos = transform.position;
				m_shadowPos.y = m_groundYOffsetShadow;
				// The shadow trails 2 units behind in z and is not scaled by tilt.
				m_shadowPos.z = m_shadowPos.z - 2 ;
				m_shadow.transform.position = m_shadowPos;
				m_shadow.transform.rotation = Quaternion.Euler(270f, transform.eulerAngles.y, 0f);
			}
		}
		
	}

	/// <summary>
	/// Same mesh selection as the traffic car, without turrets; the destroyed mesh may be absent.
	/// </summary>
	private void fnSetActive(bool state)
	{
		m_active = state;
		if(energy>0)
		{
		m_meshStates[0].renderer.enabled = state;
		if(m_meshStates[1]!=null)
		m_meshStates[1].renderer.enabled = false;
   	    }
		else
		{
		m_meshStates[0].renderer.enabled = false;
		if(m_meshStates[1]!=null)
		m_meshStates[1].renderer.enabled = state;
		}
		m_shadow.renderer.enabled = state;
		gameObject.active = state;
	}
}
