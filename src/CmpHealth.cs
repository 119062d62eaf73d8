/*
 * Runs a single health pickup through the static instance. Start must run before init because it
 * adds the sphere collider and rigidbody. init drops the pickup from height 64 with gravity on,
 * and it spins while active. A finger touch, by collision or by trigger, adds health and parks it
 * at x = -500 with gravity off.
 */
using UnityEngine;

public class CmpHealth : MonoBehaviour {
	public static CmpHealth instance;

	private SphereCollider m_collider;
	private Rigidbody m_rigidBody;

	private bool m_active;

	void Start() {
		instance = this;

		m_collider = gameObject.AddComponent<SphereCollider>();
		m_collider.radius = 22f;

		m_rigidBody = gameObject.AddComponent<Rigidbody>();
		m_rigidBody.mass = 0.8f;
		m_rigidBody.drag = 2f;
		m_rigidBody.freezeRotation = true;
	}

	void Update() {
		if (m_active) {
			float d = 1.1f;
			// Makes one full turn every 1.1 s. For example, Time.time 0.55 gives 0.55/1.1*360 =
			// 180 degrees.
			transform.eulerAngles = new Vector3(0f, Time.time%d/d*360f, 0f);
		}
	}

	public void OnCollisionEnter(Collision collision) {
		string n = collision.gameObject.name;
		if(n.IndexOf("finger") != -1) {
			MasterControl.addHealth();
			// Parks the pickup off to the side rather than deactivating it, so init can reuse it.
			transform.position = new Vector3(-500f, 0f, 0f);
			m_active = false;
			m_rigidBody.useGravity = false;
		}
	}

	private void OnTriggerEnter(Collider collider) {
		Transform trans = collider.transform;
		if (trans.name.IndexOf("finger") != -1) {
			MasterControl.addHealth();
			transform.position = new Vector3(-500f, 0f, 0f);
			m_active = false;
			m_rigidBody.useGravity = false;
		}
	}

	public static void init(Vector3 pos) {
		instance.m_active = true;
		instance.m_rigidBody.useGravity = true;
		pos.y = 64f;
		instance.transform.position = pos;
	}

	private static float fnGetSinLoop(float intTime) {
		return Mathf.Sin(Time.time%intTime/intTime*2f*Mathf.PI);
	}
}
