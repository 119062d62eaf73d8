/*
 * A bonus pickup: the static init drops it from height 160 at a given point, and it spins while
 * active. A finger object that hits or touches it at least 1.25 s after the drop, while no special
 * power runs, moves it to x -500. That contact also switches both feet to skin 1, plays sound and
 * music, and starts a coroutine that restores skin 0 and game music after
 * Constants.specialPowerDuration. Constants.specialPower gates both the drop and the pickup.
 */
using UnityEngine;
using System.Collections;

public class CmpSurprise : MonoBehaviour
{
	public static CmpSurprise instance;
	
	SphereCollider m_collider;
	Rigidbody m_rigidBody;
	
	bool m_active;
	float m_time;

	public CmpFeet feetA;
	public CmpFeet feetB;

	
	void Start()
	{
		instance = this;
		Constants.specialPower = false;
		
		m_collider = gameObject.AddComponent<SphereCollider>();
		m_collider.radius = 22.0f;

		m_rigidBody = gameObject.AddComponent<Rigidbody>();
		m_rigidBody.mass = 0.8f;
		m_rigidBody.drag = 2.0f;
		m_rigidBody.freezeRotation = true;
	}

	void Update()
	{
		if (m_active)
		{
			float time = 1.1f;
			// It makes one full turn every 1.1 s. At Time.time 0.55 the angle is 0.55/1.1*360 =
			// 180.
			transform.eulerAngles = new Vector3(0, (Time.time % time) / time * 360, 0);
		}
	}

	public void OnCollisionEnter(Collision collision)
	{
		string name = collision.gameObject.name;
		if (name.IndexOf("finger") != -1)
		{
			// The call goes through the static instance, which is the object whose Start ran last.
			instance.setRandomFeet();
		}
	}

	void OnTriggerEnter(Collider collider)
	{
		Transform tranObj = collider.transform;
		if (tranObj.name.IndexOf("finger") != -1)
		{
			instance.setRandomFeet();
		}
	}

	void setRandomFeet()
	{
		if (!Constants.specialPower && Time.time > m_time + 1.25f)
		{
			Constants.specialPower = true;

			transform.position = new Vector3(-500, 0, 0);
			m_active = false;
			m_rigidBody.useGravity = false;

			int id = 1;
			feetA.SetSkin(id);
			feetB.SetSkin(id);

			SfxManager.play("health");
			SfxManager.playSpecialMusic();
			StartCoroutine("e_stopSpecialPower");
		}
	}
	
	IEnumerator e_stopSpecialPower()
	{
		yield return new WaitForSeconds(Constants.specialPowerDuration);
		Constants.specialPower = false;
		
		SfxManager.playMusic("musicGame");

		feetA.SetSkin(0);
		feetB.SetSkin(0);
	}
	
	public static void init(Vector3 pos)
	{
		if (!Constants.specialPower)
		{
			instance.m_time = Time.time;
			
			instance.m_active = true;
			instance.m_rigidBody.useGravity = true;
			pos.y = 160.0f;
			instance.transform.position = pos;
		}
	}

	static float fnGetSinLoop(float intTime)
	{
		return Mathf.Sin((Time.time % intTime) / intTime * 2.0f * Mathf.PI);
	}
}
