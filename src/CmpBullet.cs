/*
 * Holds a bullet's data and passes every trigger contact, with its type and itself, to
 * BulletGenerator.bulletHit.
 */
using UnityEngine;

public class CmpBullet : MonoBehaviour {
	public Sprite parent;
	public int type;
	public Sprite sprite;
	public Vector3 target;
	public float speed = 380f;

	public void OnTriggerEnter(Collider collider) {
		BulletGenerator.bulletHit(collider.gameObject, type, this);
	}
}
