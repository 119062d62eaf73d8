/*
 * In LateUpdate, shows the renderers under this object only while its local z rotation is an exact
 * multiple of 90 degrees. The visible setter changes renderers only when the value differs.
 */
using UnityEngine;

public class AniReporterFrameSnap : MonoBehaviour {

	Renderer[] renders;
	bool m_enabled = true;
	bool _visible = true;
	
	void Start()
	{
		renders = transform.GetComponentsInChildren<Renderer>();
	}
	void LateUpdate()
	{
		if(m_enabled)
		{
			float eulerZ = transform.localEulerAngles.z;
			
			// A z of 180 leaves remainder 0 and shows the renderers; 45 leaves 45 and hides them.
			if(eulerZ % 90 == 0)
				visible = true;
			else
				visible = false;
		}
	}
	public bool _enabled
	{
		get
		{
			return m_enabled;
		}
		set
		{
			m_enabled = value;
			visible = value;
			_visible = value;
		}
	}
	public bool visible
	{
		get
		{
			return _visible;
		}
		set
		{
			if(value != _visible)
			{
				foreach(Renderer rend in renders)
				{
					rend.enabled = value;
				}
				_visible = value;
			}
		}
	}
}
