/*
 * Runs a breakable decoration prop with one or two child models. Start caches the trigger
 * collider, the children and the starting rotation, then calls init. Vehicles or fingers that
 * enter the trigger call collide, which moves a two-model prop to its second model and hides it
 * entirely on the third hit. init restores it, and clear deactivates it.
 */
using UnityEngine;

public class CmpDecoCollide : MonoBehaviour {
	public enum e_type {
		electric,
		pyro,
		wood,
		concrete,
		metal
	}
	public e_type type = e_type.wood;

	public bool isMoveAble;
	public bool doRandomYRotate;
	private bool m_modelStatesMulti;
	public PhysicMaterial matPhysics;

	Vector3 m_initialRotation;
	BoxCollider m_boxCollider;
	private GameObject[] m_modelStates = new GameObject[2];
	private int m_hitCount;

	private int m_state = 0;

	// Use this for initialization
	void Start() {
		m_boxCollider = (BoxCollider) gameObject.GetComponent("BoxCollider");
		if (m_boxCollider != null) {
			if (name.IndexOf("Park") == -1)
				m_boxCollider.isTrigger = true;
			else
				m_boxCollider.isTrigger = true;
		}

		int i;
		for (i=0; i<transform.childCount; i++) {
			m_modelStates[i] = transform.GetChild(i).gameObject;
		}
		// Model switching happens only with exactly two children. Otherwise setState leaves every
		// model alone.
		if (transform.childCount == 2) m_modelStatesMulti = true;

		m_initialRotation = transform.eulerAngles;

		init();
	}

	private void OnTriggerEnter(Collider collider) {
		string otherName = collider.gameObject.name;
		if (otherName.IndexOf("car") != -1 || otherName.IndexOf("truck") != -1 || otherName.IndexOf("tank") != -1 || otherName.IndexOf("finger") != -1) {
				collide();
		}
	}

	public void collide() {
		// For a single-model prop m_state stays 0, so every hit picks a new random yaw. A
		// two-model prop rotates only on its first hit.
		if (m_state == 0 && doRandomYRotate) {
			transform.eulerAngles = new Vector3(m_initialRotation.x, Random.Range(0f, 360f), m_initialRotation.z);
		}
		// Trace: hits 1 and 2 show model 1 and raise the count to 2. Hit 3 and later ones call
		// setState(-1), which matches no index and so hides both models.
		if (m_hitCount == 2) {
			setState(-1);
		} else {
			setState(1);
			m_hitCount++;
		}
	}

	public void init() {
		transform.eulerAngles = m_initialRotation;
		m_hitCount = 0;
		setState(0);
		setActive(true);
	}

	public void clear() {
		setActive(false);
	}

	/// <summary>
	/// Any id outside 0 and 1 disables every model.
	/// </summary>
	private void setState(int stateId) {
		if (m_modelStatesMulti) {
			m_state = stateId;
			for (int i=0; i<m_modelStates.Length; i++) {
				GameObject o = m_modelStates[i];
				if (i == stateId) {
					o.GetComponent<Renderer>().enabled = true;
					o.active = true;
				} else {
					o.GetComponent<Renderer>().enabled = false;
					o.active = false;
				}
			}
		}
	}

	public void setActive(bool state) {
		gameObject.active = state;

		int modelStatesCount = 1;
		if (m_modelStatesMulti) modelStatesCount = 2;
		// Activation enables the root; the models of a multi-state prop are switched back on by
		// setState, which init calls first, and a single model is switched back on here.
		if (!state || !m_modelStatesMulti) {
			for (int i=0; i<modelStatesCount; i++) {
				GameObject o = m_modelStates[i];
				o.GetComponent<Renderer>().enabled = state;
				o.active = state;
			}
		}
	}
}
