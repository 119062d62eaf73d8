/*
 * Runs a building prop through three model states (0 intact, 1 damaged, 2 destroyed) as vehicles
 * hit it or stomps land on it. initOnce must run first: it finds the "normal" and "damaged" child
 * models, snapshots their vertices, sizes a box collider from the intact mesh and calls reset.
 * Damage jitters the stored vertices, bounces the scale and lets civilians flee. Destruction turns
 * the collider into a trigger, updates the owning tile's spawning options, plays effects and may
 * spawn a surprise. show and hide switch only the two child model slots, so state 2 leaves both
 * models hidden.
 */
using UnityEngine;
using System.Collections.Generic;

public class CmpBuilding : MonoBehaviour {
	public enum e_typeInside {
		none,
		few,
		normal,
		many
	}
	/// <summary>
	/// Sets how many civilians flee when the building is first damaged: none 0, few 3, normal 8,
	/// many 12.
	/// </summary>
	public e_typeInside humansInside = e_typeInside.none;

	[HideInInspector] public CmpTileSet tileId;

	private BoxCollider m_boxCollider;
	private Bounds m_bbox;

	/// <summary>
	/// show displays only the model slot whose index equals this id, so at 2 neither model is
	/// visible.
	/// </summary>
	[HideInInspector] public int modelStateId;
	[HideInInspector] public bool isDestroyed = false;
	private Vector3 m_initialEularRotation;

	private Vector3 m_orgScale;

	/// <summary>
	/// Grows by 1 per stomp, or by 4 while Constants.specialPower is set; stompHit uses it to pick
	/// the stage.
	/// </summary>
	private int m_stompHits = 0;
	private GameObject[] m_modelStates = new GameObject[3];
	private bool m_doShakeMesh = true;
	/// <summary>
	/// Kept parallel to m_orgVertsSourceMeshes: entry i holds the unjittered vertices of mesh i.
	/// </summary>
	private List<Vector3[]> m_orgVerts = new List<Vector3[]>(); // additionaly stored orgVerts
	private List<Mesh> m_orgVertsSourceMeshes = new List<Mesh>();

	public void initOnce() {
		// For these two building names no vertices are snapshotted, so the jitter and vertex reset
		// do nothing.
		if (name == "building_13" || name == "building_14") m_doShakeMesh = false;

		int i, resolvedModelStateCount = 0;
		for (i=0; i<transform.childCount; i++) {
			Transform t = transform.GetChild(i);
			// Children are matched by substring, so a child named "damaged" never fills the intact
			// slot. Both slots are expected to be filled, since hide and show index slots 0 and 1.
			if (t.name.IndexOf("normal") != -1) { m_modelStates[0] = t.gameObject; resolvedModelStateCount++; }
			if (t.name.IndexOf("damaged") != -1) { m_modelStates[1] = t.gameObject; resolvedModelStateCount++; }
		}
		if (m_doShakeMesh) {
			fnPushIntoOrgVerts(m_modelStates[0]);
			fnPushIntoOrgVerts(m_modelStates[1]);
		}

		m_orgScale = transform.localScale;
		// The collider takes the intact mesh's bounds, so every state shares the same box.
		Bounds bounds = ((MeshFilter) m_modelStates[0].gameObject.GetComponent("MeshFilter")).mesh.bounds;

		gameObject.AddComponent("BoxCollider");
		m_boxCollider = (BoxCollider) gameObject.GetComponent("BoxCollider");
		m_boxCollider.center = bounds.center;
		m_boxCollider.size = bounds.size;

		// reset puts this rotation back together with the original scale.
		m_initialEularRotation = transform.eulerAngles;

		reset();
	}

	private void fnPushIntoOrgVerts(GameObject g) {
		Mesh m = g.GetComponent<MeshFilter>().mesh;

		Vector3[] orgVerts = new Vector3[m.vertices.Length];
		for (int j=0; j<m.vertices.Length; j++) {
			Vector3 v = m.vertices[j];
			orgVerts[j] = new Vector3(v.x, v.y, v.z); // new vertex
		}

		m_orgVertsSourceMeshes.Add(m);
		m_orgVerts.Add(orgVerts);
	}

	private void fnResetToOrgVerts() {
		if (m_doShakeMesh) {
			for (int i=0; i<m_orgVertsSourceMeshes.Count; i++) {
				m_orgVertsSourceMeshes[i].vertices = m_orgVerts[i];
			}
		}
	}

	private void fnRandomToOrgVerts() {
		if (m_doShakeMesh) {
			float rr = 2f;
			for (int i=0; i<m_orgVertsSourceMeshes.Count; i++) {
				Vector3[] newVerts = new Vector3[m_orgVerts[i].Length];
				for (int j=0; j<m_orgVerts[i].Length; j++) {
					Vector3 v = m_orgVerts[i][j];
					// Offsets are taken from the stored originals, not from the current vertices,
					// so repeated shakes never add up to more than 2 units per axis.
					newVerts[j] = new Vector3(v.x + Random.Range(-rr, rr), v.y + Random.Range(-rr, rr), v.z + Random.Range(-rr, rr));
				}
				m_orgVertsSourceMeshes[i].vertices = newVerts;
			}
		}
	}

	public void reset() {
		isDestroyed = false;
		m_stompHits = 0;
		fnResetToOrgVerts();

		transform.eulerAngles = m_initialEularRotation;
		transform.localScale = m_orgScale;

		// State 0 makes the collider solid again after a destruction had turned it into a trigger.
		setModelState(0);
		show();
	}

	/// <summary>
	/// Turns off both model slots and every renderer under them, whatever the state.
	/// </summary>
	public void hide() {
		for (int i=0; i<2; i++) {
			m_modelStates[i].active = false;
			m_modelStates[i].renderer.enabled = false;

			// hide children renderers
			Renderer[] renderers = m_modelStates[i].gameObject.GetComponentsInChildren<Renderer>();
			foreach (Renderer r in renderers) {
				r.enabled = false;
			}
		}
	}

	public void show() {
		for (int i=0; i<2; i++) {
			m_modelStates[i].active = i == modelStateId;
			m_modelStates[i].renderer.enabled = i == modelStateId;
			if (i == modelStateId) {
				// show children renderers
				Renderer[] renderers = m_modelStates[i].gameObject.GetComponentsInChildren<Renderer>();
				foreach (Renderer r in renderers) {
					r.enabled = true;
				}
			}
		}
	}

	/// <summary>
	/// Only states 0 and 2 change the collider: the damaged state keeps it solid so a vehicle can
	/// collide a second time.
	/// </summary>
	private void setModelState(int id) {
		modelStateId = id;
		if (id == 0) {
			m_boxCollider.isTrigger = false;
		} else if (id == 2) {
			m_boxCollider.isTrigger = true;
		}
	}

	public void OnCollisionEnter(Collision collision) {
		string n = collision.gameObject.name;
		if (n.IndexOf("car") != -1 || n.IndexOf("truck") != -1 || n.IndexOf("tank") != -1) {
			CmpVehicle car = collision.transform.GetComponent<CmpVehicle>();
			if (car != null) {
				// The first vehicle hit damages the building and the second destroys it. After
				// that the collider is a trigger, so this handler is no longer reached.
				if (modelStateId == 0) {
					fnShakeMesh();
					setModelState(1); // dmg building
					show();

					FxGenerator.explode(transform.position, CmpExplode.e_type.smoke);

					int amountEscapingPeople = 0;
					if (humansInside == e_typeInside.few) amountEscapingPeople = 3;
					else if (humansInside == e_typeInside.normal) amountEscapingPeople = 8;
					else if (humansInside == e_typeInside.many) amountEscapingPeople = 12;

					HumanGenerator.addFleeingHumans(tileId, transform, CmpHuman.e_type.civilian, amountEscapingPeople, true, 60f);
				} else if (modelStateId == 1) {
					fnDestroy();

					// destroy car
					if (car.touched) {
						car.fnDestroyCar();
						ScoringControl.score(ScoringControl.e_type.building, transform.position);
					}
				}
			}
		}
	}

	/// <summary>
	/// Trace with 1 per hit: stomp 1 shakes, stomp 2 adds smoke and releases civilians, stomp 5
	/// shows the damaged model, and stomp 9 destroys and scores. With specialPower the counter goes
	/// 0, 4, 8, so three stomps destroy the building and no civilians flee. Once the state is 2,
	/// further stomps are ignored.
	/// </summary>
	public void stompHit() {
		if (modelStateId != 2) {
			if (m_stompHits < 8) {
				fnShakeMesh();
				if (m_stompHits > 0) {
					FxGenerator.explode(transform.position, CmpExplode.e_type.smoke);
				}
			}

			if (m_stompHits == 1) {
				int amountEscapingPeople = 0;
				if (humansInside == e_typeInside.few) amountEscapingPeople = 3;
				else if (humansInside == e_typeInside.normal) amountEscapingPeople = 8;
				else if (humansInside == e_typeInside.many) amountEscapingPeople = 12;
				HumanGenerator.addFleeingHumans(tileId, transform, CmpHuman.e_type.civilian, amountEscapingPeople, true, 60f);
			}
			if (m_stompHits == 4) {
				setModelState(1);
				show();
			}
			if (m_stompHits >= 8) {
				fnDestroy();
				ScoringControl.score(ScoringControl.e_type.building, transform.position);
			}

			if (Constants.specialPower) {
				m_stompHits += 4;
			} else {
				m_stompHits++;
			}
		}
	}

	private void fnShakeMesh() {
		fnRandomToOrgVerts();

		// Drops to 90% scale, then bounces back to full size over 0.3 s.
		gameObject.transform.localScale = m_orgScale*0.9f;
		iTween.ScaleTo(gameObject, iTween.Hash("scale",m_orgScale*1f,"time",0.3f,"easetype",iTween.EaseType.easeOutBounce));
	}



	private void fnDestroy() {
		isDestroyed = true;
		setModelState(2);

		// The tile is told before the models are hidden and the effects are played.
		tileId.updateSpawningOptions();

		show();

		FxGenerator.explode(transform.position, CmpExplode.e_type.fullExplosion);
		SfxManager.play("blast01", transform.position);

		MasterControl.doShakeCamera(0.5f);

		// Only names that start with "building_05" qualify. The integer Random.Range(0, 2) gives 0
		// or 1, so the surprise appears half the time.
		if (transform.name.IndexOf("building_05") == 0) {
			int c = Random.Range(0, 2);
			if (c == 0) {
				CmpSurprise.init(transform.position);
			}
		}
	}

	void OnDrawGizmos() {
		// Labels only objects whose name contains "_destroy", and only in the editor while not
		// playing.
		if (!Application.isPlaying && Application.isEditor) {
			if (transform.name.IndexOf("_destroy") != -1) {
				TextGizmo.Draw(transform.position, "* " + transform.name, 1000);
			}
		}
	}
}
