/*
 * Draws the label gizmo at the object's position and, when width and height are both positive, a
 * red outline.
 */
using UnityEngine;

public class TextGizmoNode :  MonoBehaviour
{

	public int width;
	public int height;
  public string label = string.Empty;
	
	void OnDrawGizmos()
	{
		TextGizmo.Draw(transform.position, label ); 


		if(height > 0 && width > 0) {
			Vector3 pos = transform.position;
			Gizmos.color = Color.red;
			Gizmos.DrawLine(pos, pos + new Vector3(width, 0, 0));
			// The rectangle lies in the XZ plane, extending along +X by width and along -Z by
			// height from the position.
			Gizmos.DrawLine(pos + new Vector3(width, 0, 0), pos + new Vector3(width, 0, -height));


			Gizmos.DrawLine(pos + new Vector3(width, 0, -height), pos + new Vector3(0, 0, -height));
			Gizmos.DrawLine(pos + new Vector3(0, 0, -height), pos);
		}

	}
}
