using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One text string with its glyph quads: where each is drawn and where it comes from in the
/// texture.
/// </summary>
public class TextRendererDataTextInstance
{
	public List<Rect> quadsRender = new List<Rect>();
	public List<Rect> quadsSource = new List<Rect>();
	public int quads;
	public Vector2 pos = new Vector2();
	public float width;
	public string text = string.Empty;
	public float maxHeight;
	
	public TextRendererDataTextInstance (string a_text, Vector2 a_pos, List<Rect> a_quadsSource, List<Rect> a_quadsRender)
	{
		// Empty text leaves the lists empty and quads at 0, so it adds no geometry.
		if(a_text.Length > 0)
		{
		
			update(a_text,a_pos,a_quadsSource,a_quadsRender);
			
			maxHeight = 0;
			foreach(Rect rect in a_quadsRender)
			{
				maxHeight = Mathf.Max(maxHeight, rect.height);
			}
		}
	}
	public void update(string a_text, Vector2 a_pos, List<Rect> a_quadsSource, List<Rect> a_quadsRender)
	{
		if(a_text.Length > 0)
		{
			pos = a_pos;
			text = a_text;
			// Keeps the caller's lists without copying them, so later changes to those lists
			// change this text.
			quadsSource = a_quadsSource;
			quadsRender = a_quadsRender;
			quads = a_quadsRender.Count;
			
			// Width runs from the first glyph's left edge to the last glyph's right edge, assuming
			// the glyphs are in left-to-right order; with no glyph on the sheet it is 0.
			width = quads > 0 ? a_quadsRender[quads-1].x + a_quadsRender[quads-1].width - a_quadsRender[0].x : 0;
		}
	}
}
