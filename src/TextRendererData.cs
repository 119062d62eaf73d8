/*
 * Lays out text as rectangles from a glyph sheet: addAbs, addRelRight and addSpace register each
 * character key with its source rectangle, and render turns a string into source and screen
 * rectangle lists stored as indexed text instances. Screen rectangles run left to right from the
 * given position, each scaled and separated by kearning times scale.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TextRendererData
{

	// -- inset, so next character isn't smudged into texture next to the current char we are rendering
	public float insetX = 0.0f;
	
	private float m_lastX;
	private float m_lastY;
	private float m_lastW;
	
	public List<TextRendererDataTextInstance> txtList = new List<TextRendererDataTextInstance>();
	public float scale = 1.0f;
	
	// -- in px
	public float kearning = 8.0f;
	
	public bool alignBaseTop = true;

	private List<Rect> m_rectSrc = new List<Rect>();
	private List<string> m_charSrc = new List<string>();

	public TextRendererData ()
	{
	}

	public void reset() {
		m_rectSrc = new List<Rect>();
		m_charSrc = new List<string>();
		txtList = new List<TextRendererDataTextInstance>();
	}


	public void addAbs(string key, float x, float y, float w, float h) {
		// The source rectangle is shrunk by insetX on both sides, but the unshrunk x and w are
		// remembered so addRelRight continues from the true cell edge; e.g. x=10, w=20, insetX=1
		// gives Rect(11, y, 18, h) and the next cell starts at 30.
		m_rectSrc.Add(new Rect(x + insetX, y,w - (2f * insetX),h));
		m_charSrc.Add(key);

		m_lastX = x;
		m_lastY = y;
		m_lastW = w;
	}
	public void addRelRight(string key, float w, float h) {
		addAbs(key, m_lastX + m_lastW, m_lastY, w, h);
	}

	public void addSpace(string key, float w, float texSize) {
		// The space cell is w wide and 1 px tall, flush right and 4 px up from the sheet's bottom.
		addAbs(key, texSize - w, texSize - 4f, w, 1f);
	}

	public void render(int idx, string txt, Vector2 pos) {
		render(idx, txt, pos, false);
	}
	public void render(int idx, string txt, Vector2 pos, bool centerAtPosX) {
		// An idx equal to the count appends, a smaller idx replaces in place, and a larger one is
		// ignored.
		if(idx == txtList.Count) {
			render (txt, pos, centerAtPosX);
		} else if(idx < txtList.Count) {
			List<Rect> quadsTexSrc = parseText(txt);
			List<Rect> quadsScreen = parseRectScreen(quadsTexSrc, pos);  
			txtList[idx] = new TextRendererDataTextInstance(txt, pos, quadsTexSrc, quadsScreen);

			// Centring needs the laid-out width first, so the instance is built once at pos, then
			// rebuilt shifted left by half that width.
			if(centerAtPosX) {
				float w = txtList[idx].width;
				pos = new Vector2(pos.x - (w/2f), pos.y);
				quadsScreen = parseRectScreen(quadsTexSrc, pos);
				txtList[idx] = new TextRendererDataTextInstance(txt, pos, quadsTexSrc, quadsScreen);		
			}
		}
	}

	public int render(string txt, Vector2 pos) {
		return render(txt, pos, false);
	}
	public int render(string txt, Vector2 pos, bool centerAtPosX) {
		List<Rect> quadsTexSrc = parseText(txt);
		List<Rect> quadsScreen = parseRectScreen(quadsTexSrc, pos);

		TextRendererDataTextInstance txtObj = new TextRendererDataTextInstance(txt, pos, quadsTexSrc, quadsScreen);
		txtList.Add(txtObj);
		int idx = txtList.Count - 1;
		// Appends first, then reuses the indexed overload to replace the entry with the centred
		// layout.
		if(centerAtPosX) {
			render(idx, txt, pos, true);
		}
		return idx;
	}

	private List<Rect> parseRectScreen(List<Rect> quadsTexSrc, Vector2 pos) {
		List<Rect> ret = new List<Rect>();
		
		int len = quadsTexSrc.Count;
		float x = pos.x;
		for (int i = 0; i < len; i++)
		{
			Rect tmp = new Rect(x, pos.y, quadsTexSrc[i].width * scale, quadsTexSrc[i].height * scale);
			// E.g. scale 2, kearning 8 and a 10 px glyph: this quad is 20 wide and the next starts
			// 36 further right.
			x += tmp.width + (kearning * scale);

			ret.Add(tmp);
		}
		return ret;
	}

	private List<Rect> parseText(string txt) {
		List<Rect> ret = new List<Rect>();
		int len = txt.Length;
		for (int i = 0; i < len; i++)
		{
			Rect rect = parseTextGetCharRect(txt, i);
			// Characters with no registered key are dropped, so they take no space in the layout.
			if(rect.x != -1)
				ret.Add(rect);
		}
		
		return ret;
	}

  Rect parseTextGetCharRect(string txt, int charPos) {
		string t = txt.Substring(charPos, 1);
		// Lookup is by one-character substring and the first registration wins, so a duplicate key
		// keeps its first rectangle.
		int idx = m_charSrc.IndexOf(t);
		if(idx != -1)
			return m_rectSrc[idx];

		return new Rect(-1f,0f,0f,0f);
	}
}
