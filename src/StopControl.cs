/*
 * Tracks building and static-helicopter transforms and, each unpaused and initialized frame,
 * lowers blockZ to the smallest z of those still standing, with -1 meaning none. When a scan finds
 * a tracked object destroyed, it resets blockZ, stamps blockTime, drops the object and ends that
 * frame's scan, so blockZ is rebuilt from the survivors on the next frame. TrackAdd and
 * TrackRemove manage the list, and TrackRemove also clears blockZ.
 */
using UnityEngine;
using System.Collections.Generic;

public class StopControl : MonoBehaviour {
	public static StopControl instance;
	public Material material;
	public Transform poolNode;
	private List<Transform> m_track=new List<Transform>();
	/// <summary>
	/// -1 stands for "no blocker"; fnAddTrackPosZ takes the first z it sees in that state.
	/// </summary>
	public static float blockZ=-1;
	/// <summary>
	/// Starts far in the past so any check against Time.time reads as long ago.
	/// </summary>
	public static float blockTime=-2000.0f;
	void Start () {
		instance=this;
		blockZ=-1;
	}
	void Update () {
		if(Constants.pause==false)
		{
		if(Constants.initialized)
		{
		if(m_track.Count>0)
		{
			// blockZ is never reset at the start of a scan, so it only moves down until a
			// destruction or TrackRemove sets it back to -1.
			for(int i=0;i<m_track.Count;i++)
			{
				Transform t=m_track[i];
				string s=t.name;
				// Objects whose names match neither pattern, or that lack the expected component,
				// stay tracked but never affect blockZ.
				if(s.IndexOf("building")!=-1)
				{
					CmpBuilding script=t.gameObject.GetComponent<CmpBuilding>();
					if(script!=null)
					{
						if(script.isDestroyed)
						{
							fnResetBlockZ();
							TrackRemove(t);
							// The scan stops here because TrackRemove just changed the list being
							// looped over.
							break;
						}
						else
						{
							fnAddTrackPosZ(t.position.z);
						}
					}
				}
				else if(s.IndexOf("nodeStatic")!=-1)
				{
					// The helicopter script is looked up on the node or its children.
					CmpHelicopter script=t.gameObject.GetComponentInChildren<CmpHelicopter>();
					if(script!=null)
					{
						if(script.isDestoyed)
						{
							fnResetBlockZ();
							TrackRemove(t);
							break;
						}
						else
						{
							fnAddTrackPosZ(t.position.z);
						}
					}
				}
			}
		}
		}
		}
	}
	private void fnAddTrackPosZ(float z)
	{
		if(blockZ==-1)
		{
			blockZ=z;
		}
		else
		{
			blockZ=Mathf.Min(blockZ,z);
		}
	}
	private static void fnResetBlockZ()
	{
		blockZ=-1;
		blockTime=Time.time;
	}
	public static void TrackAdd(Transform t,float zStop)
	{
		// Adding a transform that is already tracked does nothing.
		if(instance.m_track.IndexOf(t)==-1)
		{
			instance.m_track.Add(t);
		}
	}
	public static void TrackRemove(Transform t)
	{
		// blockZ is cleared even when t was not tracked; blockTime is left alone.
		blockZ=-1;
		if(instance.m_track.IndexOf(t)!=-1)
		{
			instance.m_track.Remove(t);
		}
	}
	private PlanePlain fnCreateBillboardSpr(int nr)
	{
		GameObject g=new GameObject();
		g.transform.parent=poolNode;
		g.layer=MasterControl.LAYER_FX;
		g.name="destroySign"+nr.ToString();
		PlanePlain s=g.AddComponent<PlanePlain>();
		s.material=material;
		float fScale=0.35f;
		float u=0.85546875f;
		float v=0.2265625f;
		// The sign is an 84x112 atlas cell shown at 0.35 scale, 29.4 by 39.2 units, mirrored on x
		// and hidden.
		s.init(84.0f*fScale,112.0f*fScale,u,v,84.0f/1024.0f,112.0f/1024.0f);
		s.transform.localScale=new Vector3(-1,1,1);
		s.visible(false);
		return s;
	}
	private void OnDrawGizmos()
	{
		Gizmos.color=Color.cyan;
		// When no blocker exists the line is drawn at z=-1.
		Gizmos.DrawLine(new Vector3(-300,0,blockZ),new Vector3(300,0,blockZ));
	}
}
