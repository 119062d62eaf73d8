/*
 * Drives one foot of the player. Start adds a stomp sphere, a kick trigger capsule and a kinematic
 * Rigidbody, and indexes skin meshes from the child hierarchy; SetSkin and SwitchMode need it to
 * have run. SwitchMode moves the foot among hidden, stomp and kick. A stomp raycasts from the
 * touch point to hit buildings, while in kick mode OnTriggerEnter queues touched bodies in
 * arrayKickList. The next SwitchMode call flushes that queue through fnKickObject, and the
 * e_hideAfterSwipe coroutine makes such a call after a fixed delay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class CmpFeet : MonoBehaviour
{
	public enum e_switchModes{stomp, kick, hidden}
	public e_switchModes switchMode = e_switchModes.hidden;

	public enum e_feetSide{left, right}
	public e_feetSide feetSide;

	[HideInInspector]
	public ArrayList arrayKickList = new ArrayList();
	public bool isRestingLeg = false;
	public bool isKicking = false;
	public bool isLeft = false;

	public bool isConnectedGround = false;
	public float pos2FeetFirstSetTime = 0;//used for calculating pos2FeetFirstSet
	public Vector3 pos2FeetFirstSet = new Vector3();//the pos2Feet when the foot is first set on the ground
	public Vector2 posStartTouch = new Vector2(0,0);//screen pos of first swipe

	//the radius of the stomp collider
	private float m_collideRadiusStomp = 39;
	private float m_collideRadiusKick = 42;
	private float m_collideHeightKick = 100;
	
	private SphereCollider m_SphereCollider;
	private CapsuleCollider m_CapsuleCollider;
	private Rigidbody m_RigidBody;

	/// <summary>
	/// Holds one ArrayList per skin child, each with that skin's own children; SwitchMode and
	/// assignKickScale take element 0 as the stomp mesh and element 1 as the kick mesh.
	/// </summary>
	private ArrayList m_feetMeshes = new ArrayList();
	
	[HideInInspector]
	public int m_currentFeetId;
	
	private float m_kickForceScale;
	
	private float scaleFeet = 1.3f;

	
	#region SETUP
	// Use this for initialization
	void Start ()
	{
		m_SphereCollider = (SphereCollider)gameObject.AddComponent("SphereCollider");
		m_SphereCollider.radius = m_collideRadiusStomp;
		m_SphereCollider.center = new Vector3(0,0,22.5f);

		m_CapsuleCollider = (CapsuleCollider)gameObject.AddComponent("CapsuleCollider");
		m_CapsuleCollider.radius = m_collideRadiusKick;
		m_CapsuleCollider.center = new Vector3(0,24,-5);
		m_CapsuleCollider.height = m_collideHeightKick;
		m_CapsuleCollider.direction = 2;//z
		
		
		m_CapsuleCollider.isTrigger = true;
		
		m_RigidBody = (Rigidbody)gameObject.AddComponent("Rigidbody");
		m_RigidBody.angularDrag = 0.05f;
		m_RigidBody.isKinematic = true;
		m_RigidBody.useGravity = false;
		
		if(feetSide == e_feetSide.left){
			isLeft = true;
		}else{
			isLeft = false;
		}
		
		//setup skins
		for(int i=0;i<transform.childCount;i++){
			Transform skin = transform.GetChild(i);
			m_feetMeshes.Add(new ArrayList());

			for(int j=0;j<skin.childCount;j++){
				((ArrayList)m_feetMeshes[i]).Add(skin.GetChild(j).gameObject);
			}
			float scale = 1.5f;
			skin.localScale = new Vector3(scale,scale,scale);
			

		}
	}
	#endregion
	
	public void SetSkin(int id){
		m_currentFeetId = id;
		for(int i=0;i<m_feetMeshes.Count;i++){
			for(int j=0;j<((ArrayList)m_feetMeshes[i]).Count;j++){
				GameObject tmpFeet = (GameObject)((ArrayList)m_feetMeshes[i])[j];
				if(id == i){
					tmpFeet.active = true;
					tmpFeet.renderer.enabled = true;

					if(feetSide == e_feetSide.right){
						tmpFeet.transform.localScale = new Vector3(-1,1,1);
					}
				}else{
					tmpFeet.active = false;
					tmpFeet.renderer.enabled = false;
				}
			}
		}


		// SwitchMode ignores a request for the current mode, so the mode is first forced to stomp
		// to make the hidden branch run and hide the chosen skin's meshes.
		switchMode = e_switchModes.stomp;	
		SwitchMode(e_switchModes.hidden, posStartTouch);
	}

	#region public functions
	public void SwitchMode(e_switchModes mode, Vector2 screenPos)
	{
		// StopCoroutine by name only stops coroutines started by name, which is why
		// e_hideAfterSwipe is started with the string overload; this cancels a pending auto-hide.
		StopCoroutine("e_hideAfterSwipe");
		
		// The queue is flushed on every call, even when the mode equals the current one, and the
		// kick force uses the foot's position at this moment.
		if(arrayKickList.Count > 0){
			foreach(Transform b in arrayKickList){
				fnKickObject(b);
			}
			arrayKickList.Clear();
			arrayKickList = new ArrayList();
		}
		
		GameObject stompMesh = (GameObject)((ArrayList)m_feetMeshes[m_currentFeetId])[0];
		GameObject kickMesh = (GameObject)((ArrayList)m_feetMeshes[m_currentFeetId])[1];
		if(mode != this.switchMode)
		{
			this.switchMode = mode;

			if(mode == e_switchModes.hidden)
			{
				isConnectedGround = false;
				
				stompMesh.renderer.enabled = false;
				stompMesh.active = false;
				kickMesh.renderer.enabled = false;
				kickMesh.active = false;
				kickMesh.transform.localScale = Vector3.one * scaleFeet;

				
				m_SphereCollider.radius = 0;
				m_CapsuleCollider.radius = 0;
				m_CapsuleCollider.height = 0;
				transform.rotation = Quaternion.Euler(0,0,0);
				m_CapsuleCollider.radius = 0;
				m_CapsuleCollider.height = 0;
				transform.position = new Vector3(0,800,0);
				transform.localScale = new Vector3(1,1,1);
				
			}
			else if(mode == e_switchModes.stomp)
			{
				posStartTouch = screenPos;
			 
				stompMesh.renderer.enabled = true;
				stompMesh.active = true;
				kickMesh.renderer.enabled = false;
				kickMesh.active = false;
				
				m_SphereCollider.radius = m_collideRadiusStomp;
				
				
				m_CapsuleCollider.radius = 0;
				m_CapsuleCollider.height = 0;
				// The stomp mesh starts at 1.3 * 1.2 = 1.56 and shrinks back to 1.3 over 0.025 s.
				stompMesh.transform.localScale = Vector3.one * scaleFeet * 1.2f;
				iTween.ScaleTo(stompMesh, iTween.Hash("scale", Vector3.one * scaleFeet, "time", 0.025f, "easetype", iTween.EaseType.easeInBounce));
				 
				// SET RANDOM ROTATION FOR FRESH STOMP
				float rotation = ( 10 + UnityEngine.Random.Range(0f,10f) ) * ( (feetSide==e_feetSide.left) ? -1f : 1f );
				// Yaw is 10 to 20 degrees, negated for the left foot; a random 4 gives 14 on the
				// right and -14 on the left.
				transform.rotation = Quaternion.Euler(0,rotation ,0);
				transform.localScale = new Vector3(1,1,1);
				// ---- raycast instead of collider.
				OnStompRayCast(new Vector3(screenPos.x,screenPos.y,0f));

			}
			else if(mode == e_switchModes.kick)
			{
				stompMesh.renderer.enabled = false;
				stompMesh.active = false;
				kickMesh.renderer.enabled = true;
				kickMesh.active = true;
				m_SphereCollider.radius = 0;
				StartCoroutine("e_hideAfterSwipe");

				
				
			}
		}
	}
	
	public void assignKickScale(float s){
		// Has no effect while hidden. The capsule height grows with s, and its center sits at z =
		// -5 - height/2, so it extends backwards from z = -5. With s = 0.5 the height is 50,
		// center z is -30, the mesh moves to z = -25 and its y scale is max(0.6, 0.5) * 1.6 * 0.9
		// = 0.864.
		if( this.switchMode != e_switchModes.hidden)
		{
			GameObject kickMesh = (GameObject)((ArrayList)m_feetMeshes[m_currentFeetId])[1];
			
			float ss = 1.6f;
			m_kickForceScale = s;
			kickMesh.transform.localScale = new Vector3 (ss, Mathf.Max(0.6f,s)*ss* 0.9f, ss );
			m_CapsuleCollider.radius = m_collideRadiusKick;
			m_CapsuleCollider.height = m_collideHeightKick * s * 1f;
			
			Vector3 tCenter = m_CapsuleCollider.center;
			tCenter.z = -5f - m_CapsuleCollider.height/2;
			m_CapsuleCollider.center = tCenter;
			
			tCenter = kickMesh.transform.localPosition;
			tCenter.z = - m_CapsuleCollider.height/2;
			kickMesh.transform.localPosition = tCenter;
		}
	}
	#endregion
	
	#region Private functions
	private IEnumerator e_hideAfterSwipe()
	{
		// Hiding also flushes arrayKickList through SwitchMode, so queued objects are kicked when
		// this delay ends.
		yield return new WaitForSeconds(Constants.t_feetSwipeBlurVisDuration);
		isConnectedGround = false;
		SwitchMode(e_switchModes.hidden, new Vector2(0,0));     
		
	}
	
	void OnDrawGizmos() {
		Gizmos.color = Color.red;
		if (m_SphereCollider != null)
		{
			Gizmos.color = Color.red;
			Gizmos.DrawWireSphere(m_SphereCollider.transform.position, m_SphereCollider.radius);
		}
		Gizmos.color = Color.yellow;
		
		// tmpRay and tmpHit hold the most recent stomp raycast.
		Gizmos.DrawLine(tmpRay.origin,tmpHit.point);
	}
	Ray tmpRay;
	RaycastHit tmpHit;
	void OnStompRayCast(Vector3 mPos)
	{
		tmpRay = Camera.main.ScreenPointToRay(mPos);
		// Only a collider within 900 units whose name starts with building registers stomp hits,
		// and each stomp registers two.
		if (Physics.Raycast(tmpRay, out tmpHit, 900))
		{
			Transform t = tmpHit.collider.transform;
			if(t.name.IndexOf("building") == 0 ){
				CmpBuilding b = ((CmpBuilding)t.GetComponent(typeof(CmpBuilding)));
					b.stompHit();
					b.stompHit();
			}

		}
	}
	private void OnTriggerEnter(Collider collider)
	{
		Transform t = collider.transform;
		if(t.name == "flee")
			return;
		
		// Unlike the stomp raycast, a building matches anywhere in its name, and this runs in
		// every mode, not only in kick.
		if(t.name.IndexOf("building") != -1){

			CmpBuilding b = ((CmpBuilding)t.GetComponent(typeof(CmpBuilding)));
				b.stompHit();
				b.stompHit();

		
		}
		if(switchMode == e_switchModes.kick)
		{
			// Humans are killed at most once and deco objects react at once. Anything else not
			// named with tile_ is queued once, deduplicated by IndexOf, and gets its force later
			// in fnKickObject.
			if(isKicking){
				CmpVehicle v = (CmpVehicle)t.GetComponent(typeof(CmpVehicle));
				if(v != null)
					v.touched = true;
				
				if(t.name.IndexOf("human_") == 0)
				{
					CmpHuman h = (CmpHuman)(t.GetComponent(typeof(CmpHuman)));
					h.touched = true;
					if(!h.isKilled)
						h.doKill();
				}else if(t.name.IndexOf("decoCollide") != -1){
					CmpDecoCollide deco = (CmpDecoCollide)(t.GetComponent(typeof(CmpDecoCollide)));
					if(deco != null) deco.collide();
				}else if(t.name != "flee" && t.name.IndexOf("tile_") == -1){
					if(arrayKickList.IndexOf(t) == -1){
						arrayKickList.Add(t);
					}
				}
			}
		}
	}
	
	private void fnKickObject(Transform t){
		// Only objects with a Rigidbody are pushed.
		if(t.rigidbody != null){
			CmpVehicle v = (CmpVehicle)t.GetComponent(typeof(CmpVehicle));
			if(v != null)
				v.touched = true;
			
			SfxManager.play("shred");
			
			
			
			float distMax = 100;
			
			// dist is the foot's travel since pos2FeetFirstSet in units of 100, capped at 1. A
			// travel of 50 gives 0.5, a target height of 165 to 214.5 and a base force of 36000 *
			// 0.5 = 18000 before the noise and forceScalar.
			float dist = (this.transform.position - pos2FeetFirstSet).magnitude/distMax;
			dist = Mathf.Min(1f, dist);
			
			Vector3 pos = new Vector3(this.transform.position.x, 330*dist * UnityEngine.Random.Range(1f,1.3f), this.transform.position.z);
			
			Vector3 s = (pos - pos2FeetFirstSet).normalized;
			
			float noiseScalar = 0.3f;
			// The direction's length is scaled by a random 0.7 to 1.3.
			s *= (1 + UnityEngine.Random.Range(-noiseScalar,noiseScalar));
			
			
			float forceScalar = 1;
			// m_kickForceScale is capped at 1, so forceScalar never exceeds 1 before the
			// specialPower doubling. With a kick scale of 0.4 the result is 1+(-0.6/1.5)*0.5 = 0.8.
			forceScalar = 1 + ((Mathf.Min(1f,m_kickForceScale) - 1f)/1.5f) * 0.5f;
			
			if(Constants.specialPower)
				forceScalar *= 2;//super jump!!!
			
			
			
			
			// The force is applied at a random point within 64 units of the object's position,
			// which adds torque as well as push.
			t.rigidbody.AddForceAtPosition(s * forceScalar * (2000 * 18f) * dist, t.position + UnityEngine.Random.insideUnitSphere * 64 );

		}

	}
	#endregion
}
