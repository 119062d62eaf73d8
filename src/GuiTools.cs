/*
 * Static helpers that place UIToolkit sprites from layout coordinates. Each input is multiplied by
 * _scale, which is 1 for HD and 0.5 otherwise, and y is negated so larger inputs sit lower. The
 * button overloads place the sprite and then call fixBtnTouchFrame.
 */
using UnityEngine;

public class GuiTools 
{
	private static UI _ui;
	
	public static void setCTR_pos (UIButton btn,float inpX, float inpY)
	{
		setCTR_pos((UISprite)btn,inpX,inpY);
		fixBtnTouchFrame(btn);
	}
	
	public static void setCTR_pos (UISprite spr,float inpX, float inpY)
	{
		spr.position = getCTR_pos(spr,inpX,inpY);
		spr.updateTransform ();
	}
	public static Vector3 getCTR_pos (UISprite spr,float inpX, float inpY)
	{
		// Centers the sprite on the point: at a _scale of 0.5, a 100 wide sprite at x 320 gets a
		// left edge of 160 - 50 = 110.
		return new Vector3(
			(inpX*_scale)-spr.width/2,
			(-inpY*_scale)+spr.height/2,
			1);
	}
	
	public static void setTL_pos (UIButton btn,float inpX, float inpY)
	{
		setTL_pos((UISprite)btn,inpX,inpY);
		fixBtnTouchFrame(btn);
	}

	public static void setTL_pos (UISprite spr,float inpX, float inpY)
	{
		spr.localPosition = getTL_pos(spr,inpX,inpY);
		spr.updateTransform ();
	}
	public static Vector3 getTL_pos (UISprite spr,float inpX, float inpY)
	{
		return new Vector3(
			(inpX*_scale),
			(-inpY*_scale),
			1);
	}
	
	public static Vector3 getTL_pos (float inpX, float inpY)
	{
		return new Vector3(
			(inpX*_scale),
			(-inpY*_scale),
			1);
	}
	
	public static void setTR_pos (UIButton btn,float inpX, float inpY)
	{
		setTR_pos((UISprite)btn,inpX,inpY);
		fixBtnTouchFrame(btn);
	}
	
	public static void setTR_pos (UISprite spr,float inpX, float inpY)
	{
		spr.localPosition = getTR_pos(spr,inpX,inpY);
		spr.updateTransform ();
	}
	public static Vector3 getTR_pos (UISprite spr,float inpX, float inpY)
	{
		return new Vector3(
			Screen.width-(inpX*_scale),
			(-inpY*_scale),
			1);
	}
	public static Vector3 getTR_pos (float inpX, float inpY)
	{
		return new Vector3(
			Screen.width-(inpX*_scale),
			(-inpY*_scale),
			1);
	}
	public static float _scale
	{
		get
		{
			// Searches for the UIToolkit object only while _ui is unset; if it is not found, the
			// scale is 1 and the search runs again on the next call.
			GameObject root = _ui == null ? GameObject.Find("UIToolkit") : null;
			if(root != null) _ui = root.GetComponent<UI>();
			if(_ui != null)
			{
				if(_ui.isHD) return 1;
				else  		return 0.5f;
			}
			else
			{
				return 1;
			}
		}
	}
	static void fixBtnTouchFrame(UIButton btn)
	{
		
	}
	public static float scale		
	{
		get
		{
			// Separate from _scale: a screen 640 wide gives 0.5.
			return (320f/Screen.width);
		}
	}
}
