// Stand-in for the gizmo text plug-in: labels drawn in the editor's scene view only; outside the editor it draws nothing.
using UnityEngine;

public static class TextGizmo
{
	public static void Draw(Vector3 position, string text)
	{
	}

	public static void Draw(Vector3 position, string text, int maxDistance)
	{
	}
}
