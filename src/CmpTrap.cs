using UnityEngine;

/// <summary>
/// A mine laid on the street by CmpTileSet on high scores. It waits hidden until init places it,
/// goes off under a foot, and is hidden again for a later tile.
/// </summary>
public class CmpTrap : MonoBehaviour {
	[HideInInspector]
	public bool isHidden = true;

	SphereCollider m_collider;

	void Start() {
		m_collider = gameObject.AddComponent<SphereCollider>();
		m_collider.radius = 24f;
		m_collider.isTrigger = true;
		fnSetHidden(true);
	}

	void Update() {
		// A trap left behind the near clip is taken back, like the humans and the stamps.
		if(!isHidden && transform.position.z + 30 < MasterControl.instance.clipZPosB)
			fnSetHidden(true);
	}

	public void init(Vector3 pos) {
		transform.position = pos;
		fnSetHidden(false);
	}

	void OnTriggerEnter(Collider collider) {
		if(!isHidden && collider.gameObject.name.IndexOf("finger") != -1) {
			// The solid stomp sphere hurts more than the kick's trigger capsule brushing it.
			MasterControl.hitTrap(transform.position, !collider.isTrigger);
			fnSetHidden(true);
		}
	}

	/// <summary>
	/// A hidden trap is parked off the street with its renderers off.
	/// </summary>
	void fnSetHidden(bool state) {
		isHidden = state;
		if(state)
			transform.position = new Vector3(-700f, 0f, 0f);
		foreach(Renderer r in GetComponentsInChildren<Renderer>())
			r.enabled = !state;
	}
}
