using UnityEngine;
using System.Collections;
using System.Globalization;

/// <summary>
/// The game-over screen of the menu, opened after a game. Builds its sprites and buttons once in
/// Start and keeps them hidden; e_UiEnter shows the finished run: its score, the level's best
/// score and what it destroyed.
/// </summary>
public class GuiGameOver : MonoBehaviour
{
	public static GuiGameOver instance;
	public UIToolkit uiToolkit;
	public TextRenderer txtRender;
	
	/// <summary>
	/// True while the screen fades in or out. The buttons ignore touches while it is set.
	/// </summary>
	bool m_transition;
	
	UISprite m_sprBkg;
	UIButton m_btnPlayAgain;
	UIButton m_btnTitle;
	
	TextRendererData m_txtDta = new TextRendererData();
	
	/// <summary>
	/// Names of the destroyed types, in ScoringControl.e_type order.
	/// </summary>
	string[] m_typeNames = new string[] {
		"CARS", "PIZZA CARS", "PINK CADILLACS", "TAXIS", "AMBULANCES", "POLICE CARS", "ARMY CARS",
		"SCHOOL BUSES", "SWAT BUSES", "TRUCKS", "HELICOPTERS", "TRAINS", "TANKS", "BUILDINGS",
		"CIVILIANS", "COPS", "SOLDIERS"};
	
	void Start()
	{
		instance = this;
		
		initOnceTextData();
		
		m_sprBkg = uiToolkit.addSprite("gameOverBkg_1.png", 0, 0, 1);
		m_sprBkg.zIndex = 40f;
		m_sprBkg.initializeSize();
		
		m_btnPlayAgain = UIButton.create("titleStart_1.png", "titleStart_2.png", 0, 0);
		m_btnPlayAgain.localScale = Vector3.one * 0.8f;
		GuiTools.setCTR_pos(m_btnPlayAgain, 320, 850);
		m_btnPlayAgain.onTouchUpInside += onTouchUpInsideBtnPlayAgain;
		
		m_btnTitle = UIButton.create("uiMainMenu_1.png", "uiMainMenu_2.png", 0, 0);
		GuiTools.setTL_pos(m_btnTitle, 14, 908);
		m_btnTitle.onTouchUpInside += onTouchUpInsideBtnTitle;
		
		// Like the mission screen, the text is laid out at half size and scaled back up on HD, or
		// when the toolkit's parent has no size fix.
		CmpFixUiToolkitSize uiFix = uiToolkit.transform.parent.gameObject.GetComponent<CmpFixUiToolkitSize>();
		transform.localScale = Vector3.one * (uiFix == null || uiFix.isHD ? 2f : 1f);
		
		UiVisibileSet(false);
	}
	
	/// <summary>
	/// Plays the same level again through its mission briefing.
	/// </summary>
	private void onTouchUpInsideBtnPlayAgain(UIButton sender)
	{
		if(!m_transition)
		{
			SfxManager.play("uiBtnDwn");
			InitMenu.GoTo("mission");
		}
	}
	
	private void onTouchUpInsideBtnTitle(UIButton sender)
	{
		if(!m_transition)
		{
			SfxManager.play("uiBtnDwn");
			InitMenu.GoTo("title");
		}
	}
	
	public IEnumerator e_UiEnter(float time)
	{
		m_transition = true;
		fnRenderResults();
		UiVisibileSet(true);
		GuiBlackFade.fade(false, time);
		yield return new WaitForSeconds(0.5f);
		m_transition = false;
	}
	
	public IEnumerator e_UiExit(float time)
	{
		m_transition = true;
		GuiBlackFade.fade(true, time);
		// The screen is hidden only once it is black.
		yield return new WaitForSeconds(time+0.1f);
		UiVisibileSet(false);
	}
	
	private void UiVisibileSet(bool state)
	{
		m_sprBkg.hidden = !state;
		m_btnPlayAgain.hidden = !state;
		m_btnTitle.hidden = !state;
		txtRender.visible = state;
	}
	
	/// <summary>
	/// The score and counts are the ones the game saved when it ended; the run's data is gone
	/// after a restart, and then only its outcome and time are left out.
	/// </summary>
	private void fnRenderResults()
	{
		LevelGameOverData data = Level.gameOverData;
		m_txtDta.txtList.Clear();
		
		fnRender(Level.level.title, 320, 60, 1.2f);
		fnRender((data != null && data.success) ? "MISSION COMPLETE" : "GAME OVER", 320, 130, 1.6f);
		fnRender("$ " + fnFormatCommas(PlayerPrefs.GetInt("gameOverScore", 0)), 320, 220, 2f);
		fnRender("BEST $ " + fnFormatCommas(PlayerPrefs.GetInt("score_" + Level.level.levelNum, 0)), 320, 310, 1f);
		if(data != null)
		{
			int sec = (int)data.time;
			fnRender("TIME " + (sec/60) + ":" + (sec%60).ToString("00"), 320, 360, 1f);
		}
		
		// Only the types destroyed in the run are listed, in two columns.
		int row = 0;
		ScoringControl.e_type[] types = Level.instance.scoreTypes;
		for(int i=0; i<types.Length; i++)
		{
			int count = PlayerPrefs.GetInt("trackCountLast_" + i, 0);
			if(count > 0)
			{
				fnRender(m_typeNames[(int)types[i]] + " " + count, (row%2 == 0) ? 170 : 470, 440 + (row/2)*44, 0.9f);
				row++;
			}
		}
		
		txtRender.updateRender();
	}
	
	/// <summary>
	/// Centres the text at x on the 640 x 960 layout.
	/// </summary>
	private void fnRender(string text, float x, float y, float scale)
	{
		m_txtDta.scale = scale * 0.5f;
		m_txtDta.render(text, new Vector2(x, y) * 0.5f, true);
	}
	
	private string fnFormatCommas(int v)
	{
		return v.ToString("N0", CultureInfo.InvariantCulture);
	}
	
	/// <summary>
	/// The mission screen's subtitle letters, capitals and figures only.
	/// </summary>
	private void initOnceTextData()
	{
		txtRender.addRenderData(m_txtDta);
		m_txtDta.alignBaseTop = false;
		m_txtDta.kearning = -5;
		
		m_txtDta.addSpace(" ", 12 ,512);
		
		m_txtDta.addAbs("A", 175,457	 ,26,33f);
		m_txtDta.addAbs("B", 443,221	 ,24,33f);
		m_txtDta.addAbs("C", 417,221	 ,24,33f);
		m_txtDta.addAbs("D", 469,221	 ,24,33f);
		m_txtDta.addAbs("E", 453,268	 ,22,33f);
		m_txtDta.addAbs("F", 412,313	 ,21,33f);
		m_txtDta.addAbs("G", 282,221	 ,25,33f);
		m_txtDta.addAbs("H", 266,438	 ,23,33f);
		m_txtDta.addAbs("I", 381,448	 ,12,33f);
		m_txtDta.addAbs("J", 296,418	 ,21,33f);
		m_txtDta.addAbs("K", 309,221	 ,25,33f);
		m_txtDta.addAbs("L", 296,313	 ,22,33f);
		m_txtDta.addAbs("M", 175,341	 ,27,33f);
		m_txtDta.addAbs("N", 266,333	 ,23,33f);
		m_txtDta.addAbs("O", 175,306	 ,27,33f);
		m_txtDta.addAbs("P", 240,463 ,23,33f);
		m_txtDta.addAbs("Q", 175,376  ,27,33f);
		m_txtDta.addAbs("R", 336,221	 ,25,33f);
		m_txtDta.addAbs("S", 266,368	 ,23,33f);
		m_txtDta.addAbs("T", 240,393	 ,23,33f);
		m_txtDta.addAbs("U", 240,428	 ,23,33f);
		m_txtDta.addAbs("V", 390,221	 ,25,33f);
		m_txtDta.addAbs("W", 206,221	 ,32,33f);
		m_txtDta.addAbs("X", 240,268	 ,24,33f);
		m_txtDta.addAbs("Y", 363,221	 ,25,33f);
		m_txtDta.addAbs("Z", 266,298	 ,23,33f);
		m_txtDta.addAbs("$",320,348	 ,20,34f);
		m_txtDta.addAbs(":",428,413	 ,12,28f);
		m_txtDta.addAbs(",",189,492	 ,12,18f);
		m_txtDta.addAbs("0",435,313	 ,21,33f);
		m_txtDta.addAbs("1",367,378	 ,17,33f);
		m_txtDta.addAbs("2",458,313	 ,21,33f);
		m_txtDta.addAbs("3",481,313	 ,20,33f);
		m_txtDta.addAbs("4",389,313	 ,21,33f);
		m_txtDta.addAbs("5",320,313	 ,21,33f);
		m_txtDta.addAbs("6",296,453	 ,21,33f);
		m_txtDta.addAbs("7",320,384	 ,20,33f);
		m_txtDta.addAbs("8",296,383	 ,21,33f);
		m_txtDta.addAbs("9",296,348	 ,21,33f);
	}
}
