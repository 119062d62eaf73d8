using UnityEngine;

/// <summary>
/// iTween calls tweenShake with a value that falls from 1 to 0. Each call moves the title to a
/// random spot within ±4 units of x 160 and its rest y, times that value.
/// </summary>
public class GuiTitleShake : MonoBehaviour
{
	Vector3 subBasePos;
	Transform sub;
	
	
	void Start()
	{
		sub = transform;
		subBasePos = sub.localPosition;
	}
	
	float shakeScale;
	public void tweenShake(float val)
	{	
		shakeScale = val;	
		Vector3 pos = new Vector3();
		float a = 4;
		// x is fixed to 160, not to the rest x, so the title shakes around that column.
		pos.x = 160 + Random.Range(-a,a) * shakeScale;
		pos.y = subBasePos.y + Random.Range(-a,a) * shakeScale;
		pos.z = subBasePos.z;
		sub.localPosition =  pos;
	}
}
