/*
 * A stop marker that registers each target transform with StopControl in init, paired with this
 * marker's z position, and unregisters them in clear. In the editor it draws a labelled red circle
 * of radius 160, plus lines and small cubes to the non-null targets.
 */
using UnityEngine;
using System.Collections.Generic;

public class CmpStopDestroy : MonoBehaviour 
{
	public List<GameObject> targets;

	public static float stopZ = 0;

	public void init() 
	{ 	
		foreach (GameObject gObj in targets)
		{
			// Each target is tracked by its own z (the marker's z is unused); clear must run with
			// the same list to remove them.
			StopControl.TrackAdd(gObj.transform, transform.position.z);
		}	
	}
	
		
	public void clear() 
	{ 
		foreach (GameObject gObj in targets)
		{
			StopControl.TrackRemove(gObj.transform);
		}	
	}
	
	void OnDrawGizmos()
	{
		if (!Application.isPlaying &&
			Application.isEditor)
		{
			TextGizmo.Draw(transform.position, "* STOP", 3000);
			Gizmos.color = Color.red;
			
			int k;
			float r = 160;
			float px = 0.0f; 
			float py = 0.0f;
			int poly = 16;
			// The loop is inclusive so that segment 16 returns to the start. px and py carry the
			// previous vertex.
			for (k = 0; k <= poly; ++k)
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
			// A solid 40-unit cube marks the centre.
			Gizmos.DrawCube(transform.position, Vector3.one * 40);
			
			
			for (k = 0; k < targets.Count; ++k)
			{
				if (targets[k] != null)
				{
					Gizmos.DrawLine(transform.position, targets[k].transform.position);
					Gizmos.DrawCube(targets[k].transform.position, Vector3.one * 10);
				}
			}
		}
	}
}
