using UnityEngine;

/// <summary>
/// The train of a CmpNodeStatic: a 400 x 40 target that the first foot on it destroys. Children
/// with "destroy" in their name show the wreck, all others the intact train.
/// </summary>
public class CmpTrain : MonoBehaviour {
	BoxCollider m_boxCollider;
	Renderer[] m_renderers;
	bool m_active;
	bool m_exploded;

	void Awake() {
		m_boxCollider = (BoxCollider)gameObject.AddComponent("BoxCollider");
		m_boxCollider.center = new Vector3(0, 32, 0);
		m_boxCollider.size = new Vector3(400, 64, 40);
		m_boxCollider.isTrigger = true;
		m_renderers = GetComponentsInChildren<Renderer>();
	}

	public void init() {
		m_active = true;
		m_exploded = false;
		fnShow(true, false);
	}

	public void clear() {
		m_active = false;
		fnShow(false, false);
	}

	void OnTriggerEnter(Collider collider) {
		if(collider.gameObject.name.IndexOf("finger") != -1)
			explode();
	}

	void explode() {
		// Once per init, and never while cleared.
		if(!m_exploded && m_active) {
			m_exploded = true;
			fnShow(true, true);

			// Three blasts along the train's length.
			Vector3 p = transform.position;
			FxGenerator.explode(transform.TransformPoint(new Vector3(-128, 0, 0)), CmpExplode.e_type.fullExplosion);
			FxGenerator.explode(p, CmpExplode.e_type.fullExplosion);
			FxGenerator.explode(transform.TransformPoint(new Vector3(128, 0, 0)), CmpExplode.e_type.fullExplosion);
			SfxManager.play("expl", new Vector3(p.x, 400, p.z));
			MasterControl.doShakeCamera(0.7f);

			ScoringControl.score(ScoringControl.e_type.train, p);
		}
	}

	void fnShow(bool visible, bool destroyed) {
		foreach(Renderer r in m_renderers)
			r.enabled = visible && (r.name.IndexOf("destroy") != -1) == destroyed;
	}
}
