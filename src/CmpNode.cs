/*
 * A car or human spawn node that picks random ground points around itself. Its radius follows the
 * x scale at Start, and in the editor it shows a coloured cube.
 */
using UnityEngine;

public class CmpNode : MonoBehaviour
{
	public enum e_type
	{
		car, 
		human
	}

	public e_type type;
	public float radius = 10.0f;
	void Start()
	{
		radius = 8.0f * transform.localScale.x;
	}

	public Vector2 getPos()
	{
		Vector2 ret = new Vector2();
		float a = Random.Range(0.0f, 360.0f);
		// The point lies within half the radius, and the node's x and z become the returned x and
		// y.
		float r = Random.Range(0.0f, 1.0f) * (radius * 0.5f);
		ret.x = transform.position.x + r * Mathf.Cos(a);
		ret.y = transform.position.z + r * Mathf.Sin(a);
		return ret;
	}
	
	void OnDrawGizmos()
	{
		if (!Application.isPlaying)
		{
			if (type == e_type.car)
			{
				Gizmos.color = Color.green;
			}
			else if (type == e_type.human)
			{
				Gizmos.color = Color.yellow;
			}
			
			float radius = 8.0f * transform.localScale.x;
			// For scale 1 the edge is min(8,8)*2-4 = 12.
			float size = Mathf.Min(radius, 8.0f) * 2.0f - 4.0f;
			Gizmos.DrawCube(transform.position, new Vector3(size, size, size));
		}
	}
}
