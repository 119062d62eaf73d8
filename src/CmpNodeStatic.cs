/*
 * A placement node that spawns one prefab as its child for the heli, police barrier and train
 * types, then switches the child and itself on and off per use. initOnce must run before init or
 * clear, because for heli and train those calls reach the spawned child's CmpHelicopter or
 * CmpTrain component. For types initOnce does not spawn, the activation calls do nothing. In the
 * editor it draws the footprint for its type.
 */
using UnityEngine;

public class CmpNodeStatic : MonoBehaviour
{
	public enum e_type
	{
		heli,
		train, 
		policeBarrier,
		soliderBarrier,
		tankBarrier,
		concreteBarrier,
	}
	
	public e_type type = e_type.policeBarrier;
	public GameObject sourcePrefab;
	/// <summary>
	/// This child stays null for types that initOnce skips, which is why fnSetActive checks for
	/// null.
	/// </summary>
	GameObject m_gObj0;
	public void initOnce() 
	{
		if (type == e_type.heli)
		{
			m_gObj0 = (GameObject)Instantiate(sourcePrefab, transform.position, Quaternion.identity);
			m_gObj0.transform.parent = transform;
		}
		else if (type == e_type.policeBarrier)
		{
			m_gObj0 = (GameObject)Instantiate(sourcePrefab, transform.position, Quaternion.identity);
			m_gObj0.transform.parent = transform;
		}
		else if (type == e_type.train)
		{
			m_gObj0 = (GameObject)Instantiate(sourcePrefab, transform.position, Quaternion.identity);
			m_gObj0.transform.parent = transform;
		}
	}
	
	public void init(float chanceScale, CmpTileSet tileId) 
	{
		fnSetActive(true);
		
		if (type == e_type.heli)
		{
			// tileId is passed straight through to the helicopter.
			m_gObj0.gameObject.GetComponent<CmpHelicopter>().init(tileId);
		}
		else if (type == e_type.train)
		{
			m_gObj0.gameObject.GetComponent<CmpTrain>().init();
		}
	}
	
	public void clear() 
	{
		fnSetActive(false);
		
		if (type == e_type.heli)
		{
			m_gObj0.gameObject.GetComponent<CmpHelicopter>().clear();
		}
		else if (type == e_type.train)
		{
			m_gObj0.gameObject.GetComponent<CmpTrain>().clear();
		}
	}
	
	void fnSetActive(bool state)
	{
		if (m_gObj0 != null)
		{			
			m_gObj0.active = state;
			gameObject.active = state;
		}
	}
	
	void OnDrawGizmos()
	{
		if (!Application.isPlaying &&
			Application.isEditor)
		{
			// The colour comes from the prefab's name, so sourcePrefab must be assigned for any
			// gizmo to draw.
			if (sourcePrefab.name == "heli0")
			{
				Gizmos.color = Color.blue;
			}
			else
			{
				Gizmos.color = Color.green;
			}
			
			float size = 1.0f;
			float sizeB = 1.0f;
			if (type == e_type.policeBarrier)
			{
				size = 116.0f;
				sizeB = 40;
				Gizmos.DrawWireCube(transform.position, new Vector3(size, 0.01f, sizeB));
			}
			else if (type == e_type.train)
			{
				size = 400.0f;
				sizeB = 40;
				Gizmos.DrawWireCube(transform.position, new Vector3(size, 0.01f, sizeB));
			}
			else if (type == e_type.heli)
			{
				float r = 48;
				float px = 0.0f; 
				float py = 0.0f;
				int poly = 12;
				// k runs to poly inclusive so that the twelfth segment closes the circle of radius
				// 48. px and py hold the previous vertex.
				for (int k = 0; k <= poly; ++k)
				{
					float a = (360.0f/poly) * k * Mathf.Deg2Rad;
					float x = transform.position.x + r * Mathf.Cos(a);
					float y = transform.position.z + r * Mathf.Sin(a);
					
					if (k > 0)
					{
						Gizmos.DrawLine(new Vector3(px, 0, py), new Vector3(x, 0, y));
					}
					px = x;
					py = y;
				}
			}
			else
			{
				Gizmos.DrawWireCube(transform.position, new Vector3(64, 0.01f, 64));
			}
			
			
			// Every type also gets a solid 16-unit cube at its centre.
			Gizmos.DrawCube(transform.position, new Vector3(16, 16, 16));
		}
	}
}
