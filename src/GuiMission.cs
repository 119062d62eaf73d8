/*
 * Runs the mission briefing screen: it builds the buttons, background, help slide sprites and
 * three bitmap text sets in Start, then stays hidden until e_UiEnter shows it. On the first ever
 * entry it loops an animated how-to-play slideshow; on later entries it loops a randomly chosen
 * subtitle set, with the stored best score shown in both cases. The shared flag m_transition
 * blocks the button handlers and subtitle updates while the screen is entering or leaving. It also
 * ends the self-restarting e_subtitles and e_helpSlides loops. The start button runs
 * e_startMission, which fades out the audio and image, saves the level number and loads scene 1.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GuiMission : MonoBehaviour 
{
	public UIToolkit uiToolkit; 
	public UIToolkit uiToolkitTop;

	public TextRenderer txtRender;
	public TextRenderer txtRenderScore;
	public AniReporter aniReporter;
	/// <summary>
	/// Set in Start to the last instance that started; nothing here clears it.
	/// </summary>
	public static GuiMission instance = null;
	
	private TextRendererData txtDtaScore = new TextRendererData();
	private TextRendererData txtDtaTitle = new TextRendererData();
	private TextRendererData txtDtaSub = new TextRendererData();
	/// <summary>
	/// Help slide sprites by index; the fnHelpSlides helpers address them by position, so the order
	/// of the adds in Start fixes the meaning of every index.
	/// </summary>
	private List<UISprite> m_sprHelp = new List<UISprite>();
	
	/// <summary>
	/// True while entering, leaving or starting a mission; button handlers, setSubTitle and both
	/// self-restarting coroutines check it.
	/// </summary>
	private bool m_transition = false;
	
	private UISprite m_sprBkg; 
	
	private UIButton m_btnMainMenu;
	private UIButton m_btnStart;
	private UIToggleButton m_btnMute;
	private UISprite m_sprLoading;
	
	/// <summary>
	/// Index into subtitles picked at random in e_UiEnter; e_subtitles reads it together with
	/// m_subtitleCount.
	/// </summary>
	private int subtitleIndex = 0;
	private CmpFixUiToolkitSize UiFix = null;
	/// <summary>
	/// Chooses help mode over normal mode, and UiVisibileSet reads it to decide whether slides show
	/// and whether aniReporter is hidden.
	/// </summary>
	private bool isFirstTime = false;
	
	void Start()
	{
		instance = this;
		
		// Must run before any render call below, because it registers the glyphs and attaches the
		// text data to their renderers.
		initOnceTextData();

		// Every help slide is created with the same arguments; fifteen adds give indices 0 to 14,
		// the range the helpers are called with.
		float xl = 58;
		// Large Slide Images 
		m_sprHelp.Add(uiToolkit.addSprite("helpTv_00.png", 0, (int)xl, 2));
		m_sprHelp.Add(uiToolkit.addSprite("helpTv_01.png", 0, (int)xl, 2));
		m_sprHelp.Add(uiToolkit.addSprite("helpTv_02.png", 0, (int)xl, 2));
		m_sprHelp.Add(uiToolkit.addSprite("helpTv_03.png", 0, (int)xl, 2));
		m_sprHelp.Add(uiToolkit.addSprite("helpTv_04.png", 0, (int)xl, 2));
		m_sprHelp.Add(uiToolkit.addSprite("helpTv_05.png", 0, (int)xl, 2));
		m_sprHelp.Add(uiToolkit.addSprite("helpTv_06.png", 0, (int)xl, 2));
		m_sprHelp.Add(uiToolkit.addSprite("helpTv_07.png", 0, (int)xl, 2));
		m_sprHelp.Add(uiToolkit.addSprite("helpTv_08.png", 0, (int)xl, 2));
		m_sprHelp.Add(uiToolkit.addSprite("helpTv_09.png", 0, (int)xl, 2));
		m_sprHelp.Add(uiToolkit.addSprite("helpTv_10.png", 0, (int)xl, 2));
		m_sprHelp.Add(uiToolkit.addSprite("helpTv_11.png", 0, (int)xl, 2));
		m_sprHelp.Add(uiToolkit.addSprite("helpTv_12.png", 0, (int)xl, 2));
		m_sprHelp.Add(uiToolkit.addSprite("helpTv_13.png", 0, (int)xl, 2));
		m_sprHelp.Add(uiToolkit.addSprite("helpTv_08.png", 0, (int)xl, 2));
		
		
		

		// Background 
		// -----------------
		m_sprBkg = uiToolkit.addSprite("missionBkg_1.png", -5, 0, 1);
		m_sprBkg.zIndex = 40f;
		m_sprBkg.initializeSize();
		m_sprBkg.localScale = Vector3.one * 1.012f;
		
		// Create Text Data for title and subtitle text. 
		txtDtaTitle.render("DESTROY UNTIL YOU DROP", new Vector2(8, 30));
		txtDtaSub.render("...", new Vector2(10, 538));
		
		
		// Menu Buttom Play
		// --------------------
		m_btnStart = UIButton.create("titleStart_1.png", "titleStart_2.png", (int)(207.6f*GuiTools.scale), (int)(858.4f*GuiTools.scale));
		m_btnStart.localScale = Vector3.one * 0.8f;
		GuiTools.setCTR_pos(m_btnStart, 320, 900); 
		m_btnStart.onTouchUpInside += onTouchUpInsideBtnStart;
		
		
		// Menu Buttom Back
		// --------------------
		m_btnMainMenu = UIButton.create("uiMainMenu_1.png", "uiMainMenu_2.png", (int)(14*GuiTools.scale), (int)(908*GuiTools.scale));
		GuiTools.setTL_pos(m_btnMainMenu, 14, 908);
		m_btnMainMenu.onTouchUpInside += onTouchUpInsideBtnMainMenu;


		// Menu Buttom MUTE
		// --------------------
		m_btnMute = UIToggleButton.create("muteSfx_1.png", "muteSfx_3.png", "muteSfx_4.png", (int)(530*GuiTools.scale), (int)(902*GuiTools.scale));
		GuiTools.setTL_pos(m_btnMute, 520, 898);
		// Stored mute flag: 1 selects the toggle, any other value leaves it off. The handler is
		// attached on the next line, after this assignment.
		m_btnMute.selected = PlayerPrefs.GetInt("mute", 0) == 1 ? true : false;
		m_btnMute.onToggle += onTouchUpInsideMuteBtn;

		
		// Loading Image
		// -------------------
		m_sprLoading = uiToolkitTop.addSprite("uiLoading.png", 0, 0, 1);
		GuiTools.setCTR_pos(m_sprLoading, 320, 480);
		m_sprLoading.hidden = true;
		
		txtRenderScore.updateRender();
		
		
		// Subtitle sets
		// -------------------
		addSubtitleSet("I am thumbstruck. No really/A giant thumb just struck me/Look at my glasses for godâ€™s sake/Whatâ€™s the matter with you people?");
		addSubtitleSet("Is Thumbzilla opposable?/Military scientists think so/as they reveal plans /for giant pair of thumbcuffs");
		addSubtitleSet("Cosmic threat or over-sized hitchhiker?/More at 11./In other news... /I don't know how to put this/but I'm kind of a big deal.");
		addSubtitleSet("Todayâ€™s top story/My wife was caught in bed/with another man/She is a horrible woman/Also, something about a thumb/Yes, Iâ€™m drunk.");
		addSubtitleSet("Are we on?/Geez I wish Jenna would shut up/Every time I ask her/to make me some coffee/she complains about her boyfriend/I couldnâ€™t care less/Maybe we should hire a new intern?/Someone who can make a good coffee/and doesnâ€™t talk.");
		addSubtitleSet("Think youâ€™ve seen it all?/Have you seen man eat his own head?");
		addSubtitleSet("City declared under the thumb/Defiant President says: /Weâ€™re gonna give this thumb the finger.");
		addSubtitleSet("Sweet Lincoln's mullet./Iâ€™ve heard of the hand of God/but this is ridiculous.");
		addSubtitleSet("Thumbwar Day 9/Attempts to capture Thumbzilla/using giant thimble in vain/Rampage continues");
		addSubtitleSet("News just to hand/Weâ€™re all gonna die!/And thatâ€™s how the cookie crumbles.");
		
		
		// get  HD UI Scale from UITOOLKIT
		// ------------------------------------------------------ 
		UiFix = uiToolkit.transform.parent.gameObject.GetComponent<CmpFixUiToolkitSize>();
		// HD gives slidesScale 2, otherwise 1; with no CmpFixUiToolkitSize component it falls back
		// to 2. The helpers multiply every slide position and size by this value.
		if(UiFix != null)
			slidesScale = UiFix.isHD ? 2f : 1f;
		else
			slidesScale = 2f;
		
		transform.localScale = Vector3.one * slidesScale;
		Camera tmpCam = uiToolkit.transform.parent.gameObject.GetComponentInChildren<Camera>();
		if(tmpCam!= null)
			tmpCam.farClipPlane = 510;


		// few stuff about text
		setTitle(string.Empty);

		txtRender.updateRender();
		
		UiVisibileSet(false);
	}
	
	
	
	// --------------------------------------
	// ----------------- MUTE BUTTON 
	public void onTouchUpInsideMuteBtn(UIToggleButton sender, bool active)
	{
		// The toggle state maps directly onto the sound manager mute state.
		if(active)
			SfxManager.setMute(true);
		else
			SfxManager.setMute(false);
	}
	
	
	// --------------------------------------
	// ----------------- BUTTON BACK 
	private void onTouchUpInsideBtnMainMenu(UIButton sender)
	{
		// Ignored during a transition so a tap cannot leave the screen while it is still entering
		// or already leaving.
		if( !m_transition )
		{
			SfxManager.play("uiBtnDwn");
			InitMenu.GoTo("title");
		}
	}

	
  	// --------------------------------------
	// ----------------- BUTTON START MISSION 
	private void onTouchUpInsideBtnStart(UIButton sender)
	{
		if( !m_transition )
		{
			SfxManager.play("uiBtnDwn");
			StartCoroutine("e_startMission");
		}
	}
	

	
	// --------------------------------------
	// ----------------- BUTTON LEVELS 
	private void onTouchUpInsideBtnLevels(UIButton sender)
	{
		if( !m_transition )
		{
			SfxManager.play("uiBtnDwn");
			InitMenu.GoTo("level");
		}
	}
	
	
	
	// =================================
	// START MISSION 
	public IEnumerator e_startMission()
	{
		// Set first so the button handlers and setSubTitle ignore input while the mission loads.
		m_transition = true;
		Constants.initialized = false;
		
		// Stopped by name before the fade so no subtitle or slide frame changes under the black
		// fade.
		StopCoroutine("e_subtitles");
		StopCoroutine("e_helpSlides");
		
		float t = 0.3f;
		GuiBlackFade.fade(true, t);
		
		// Tweens music volume from 1 to 0 over the same 0.3 s as the fade, calling
		// setVolumeUpdateTween each step.
		iTween.ValueTo(gameObject,iTween.Hash("from",1.0f, "to",0.0f, "time",t, "onupdatetarget",gameObject, "onupdate","setVolumeUpdateTween"));
				
		SfxManager.play("uiMissionStart");
		
		// Waits just past the 0.3 s fade, then fades the loading image in over 0.15 s and waits
		// 0.25 s, so the whole sequence takes about 0.7 s before the scene load.
		yield return new WaitForSeconds(0.35f);
		
		m_sprLoading.hidden = false;
		m_sprLoading.alphaFromTo(t/2, 0f, 1f, Easing.Linear.easeIn);
		
		yield return new WaitForSeconds(t/2+0.1f);
		
		aniReporter.stop();
		UiVisibileSet(false);
		
		// The level number is stored under "levelLoad" before scene 1 loads.
		PlayerPrefs.SetInt("levelLoad", Level.level.levelNum);
		
		yield return new WaitForSeconds(0.1f);
		Application.LoadLevel(1);
	}
	
	/// <summary>
	/// iTween callback named in e_startMission; receives the tweened value, going from 1 down to 0.
	/// </summary>
	public void setVolumeUpdateTween(float twVal)
	{
		SfxManager.setMusicVolume(twVal, true);
	}
	
	
	
	// =================================
	// UTILITY for TEXT 
	private void setSubTitle(string text)
	{
		setSubTitle(text, false);
	}
	private void setSubTitle(string text, bool forceUpdate)
	{
		// forceUpdate lets e_helpSlides show its first caption while e_UiEnter still has
		// m_transition set.
		if(!m_transition || forceUpdate)
		{
			// Removes that character sequence; none of its characters is registered in the
			// subtitle glyph set.
			text = text.Replace("â€™", string.Empty);
			// Gives a final scale of 0.575; the anchor (320, 540) is halved like the scale, to
			// (160, 270).
			txtDtaSub.scale = 1.15f;
			txtDtaSub.scale *= 0.5f;
			txtDtaSub.render(0, text, new Vector2(320f, 540f)*0.5f, true);
			txtRender.updateRender();
		}
	}

	
	private void setTitle(string msg)
	{
		// Normal titles end at scale 0.4, "HOW TO PLAY" at 0.7, after the halving below.
		txtDtaTitle.scale = 0.8f; // 80%
		if(msg=="HOW TO PLAY")
			txtDtaTitle.scale = 1.4f;

		txtDtaTitle.scale *= 0.5f;

		// Anchor (320, 14) is halved to (160, 7), matching the halved scale.
		txtDtaTitle.render(0, msg, new Vector2(320f, 14f)*0.5f, true);

		txtRender.updateRender();
	}
	
	
	
	
	
	private void fnRenderFormerBestScore(string msg)
	{
		// Final score scale is 0.65, with the anchor (320, 770) halved to (160, 385).
		txtDtaScore.scale = 1.3f;
		txtDtaScore.scale *= 0.5f;
		txtDtaScore.render(0, msg, new Vector2(320, 770)*0.5f, true);
		txtRenderScore.updateRender();
	}

	
	// Add the text files for numbers an letters, stripped in memory 
	private void initOnceTextData()
	{
		// -------- FORMER BEST SCORE 
		txtDtaScore.scale = GuiTools.scale;
		txtDtaScore.kearning = -3;
		txtDtaScore.alignBaseTop = false;
		
		// The score set covers only digits, comma, "$" and space, exactly the characters
		// fnRenderFormerBestScore produces.
		txtDtaScore.addAbs("0",206, 350,   19,45f);
		txtDtaScore.addAbs("1",320, 454,   13,44f);
		txtDtaScore.addAbs("2",206, 303,   19,45f);
		txtDtaScore.addAbs("3",206, 256,   19,45f);
		txtDtaScore.addAbs("4",175, 411,   20,44f);
		txtDtaScore.addAbs("5",261, 221,   19,44f);
		txtDtaScore.addAbs("6",240, 221,   19,45f);
		txtDtaScore.addAbs("7",151, 426,   20,44f);
		txtDtaScore.addAbs("8",206, 397,   19,45f);
		txtDtaScore.addAbs("9",206, 444,   19,45f);
		txtDtaScore.addAbs(",",227, 303,   11, 16f);
		txtDtaScore.addAbs("$",442, 409,   19,49f);
		
		txtDtaScore.addSpace(" ", 13,512);
		
		// Renders a placeholder before the data is attached to txtRenderScore; e_UiEnter later
		// replaces it with the real score.
		txtDtaScore.render("0,00,00", new Vector2(0,0));
		
		txtRenderScore.addRenderData(txtDtaScore);




		// -------- TITLE 
		txtDtaTitle.scale = GuiTools.scale;
		// Title and subtitle share txtRender, so each of their updates redraws both through
		// updateRender.
		txtRender.addRenderData(txtDtaTitle);
		txtDtaTitle.kearning = -6f;
		txtDtaTitle.alignBaseTop = false;
		
		txtDtaTitle.addSpace(" ", 20,512);
		
		txtDtaTitle.addAbs("A", 275,0  ,39f,71f);
		txtDtaTitle.addAbs("B", 41,74  ,38f,71f);
		txtDtaTitle.addAbs("C", 121,74 ,37f,71f);
		txtDtaTitle.addAbs("D", 81,74  ,38,71f);
		txtDtaTitle.addAbs("E", 275,74 ,35,71f);
		txtDtaTitle.addAbs("F", 80,296 ,34,72f);
		txtDtaTitle.addAbs("G", 316,0  ,39,71f);
		txtDtaTitle.addAbs("H", 41,369	  ,35,73f);
		txtDtaTitle.addAbs("I", 151,221   ,22,71f);
		txtDtaTitle.addAbs("J", 477,0  ,32,71f);
		txtDtaTitle.addAbs("K", 0,149 ,38,73f);
		txtDtaTitle.addAbs("L", 262,147   ,30,72f);
		txtDtaTitle.addAbs("M", 0,0 ,55,72f);
		txtDtaTitle.addAbs("N", 107,0     ,43,71f);
		txtDtaTitle.addAbs("O", 0,298     ,38,72f);
		txtDtaTitle.addAbs("P", 160,74    ,37,71f);
		txtDtaTitle.addAbs("Q", 152,0 ,39,72f);
		txtDtaTitle.addAbs("R", 0,372  ,38,71f);
		txtDtaTitle.addAbs("S", 0,224 ,38,72f);
		txtDtaTitle.addAbs("T", 238,74    ,35,71f);
		txtDtaTitle.addAbs("U", 199,74 ,37,71f);
		txtDtaTitle.addAbs("V", 41,147    ,37,72f);
		txtDtaTitle.addAbs("W", 57,0 ,48,72f);
		txtDtaTitle.addAbs("X", 234,0     ,39,71f);
		txtDtaTitle.addAbs("Y", 437,0     ,38,72f);
		txtDtaTitle.addAbs("Z", 193,0 ,39,72f);
		txtDtaTitle.addAbs("!", 117,426   ,23,71f);
		txtDtaTitle.addAbs("?", 80,221 ,34,73f);
		txtDtaTitle.addAbs("-", 175,221   ,29,48f);
		txtDtaTitle.addAbs("0", 0,74  ,39,73f);
		txtDtaTitle.addAbs("1", 117,353   ,25,71f);
		txtDtaTitle.addAbs("2", 80,147     ,35,72f);
		txtDtaTitle.addAbs("3", 117,147   ,34,72f);
		txtDtaTitle.addAbs("4", 80,370     ,34,72f);
		txtDtaTitle.addAbs("5", 41,295     ,36,72f);
		txtDtaTitle.addAbs("6", 357,0     ,38,72f);
		txtDtaTitle.addAbs("7", 312,74    ,35,71f);
		txtDtaTitle.addAbs("8", 397,0     ,38,72f);
		txtDtaTitle.addAbs("9", 41,221     ,36,72f);
		
		// The subtitle set registers both letter cases, digits and punctuation; only the title set
		// is uppercase-only.
		txtRender.addRenderData(txtDtaSub);
		txtDtaSub.scale = GuiTools.scale;
		txtDtaSub.alignBaseTop = false;
		txtDtaSub.kearning = -5;
		
		txtDtaSub.addSpace(" ", 12 ,512);
		
		txtDtaSub.addAbs("A", 175,457	 ,26,33f);
		txtDtaSub.addAbs("B", 443,221	 ,24,33f);
		txtDtaSub.addAbs("C", 417,221	 ,24,33f);
		txtDtaSub.addAbs("D", 469,221	 ,24,33f);
		txtDtaSub.addAbs("E", 453,268	 ,22,33f);
		txtDtaSub.addAbs("F", 412,313	 ,21,33f);
		txtDtaSub.addAbs("G", 282,221	 ,25,33f);
		txtDtaSub.addAbs("H", 266,438	 ,23,33f);
		txtDtaSub.addAbs("I", 381,448	 ,12,33f);
		txtDtaSub.addAbs("J", 296,418	 ,21,33f);
		txtDtaSub.addAbs("K", 309,221	 ,25,33f);
		txtDtaSub.addAbs("L", 296,313	 ,22,33f);
		txtDtaSub.addAbs("M", 175,341	 ,27,33f);
		txtDtaSub.addAbs("N", 266,333	 ,23,33f);
		txtDtaSub.addAbs("O", 175,306	 ,27,33f);
		txtDtaSub.addAbs("P", 240,463 ,23,33f);
		txtDtaSub.addAbs("Q", 175,376  ,27,33f);
		txtDtaSub.addAbs("R", 336,221	 ,25,33f);
		txtDtaSub.addAbs("S", 266,368	 ,23,33f);
		txtDtaSub.addAbs("T", 240,393	 ,23,33f);
		txtDtaSub.addAbs("U", 240,428	 ,23,33f);
		txtDtaSub.addAbs("V", 390,221	 ,25,33f);
		txtDtaSub.addAbs("W", 206,221	 ,32,33f);
		txtDtaSub.addAbs("X", 240,268	 ,24,33f);
		txtDtaSub.addAbs("Y", 363,221	 ,25,33f);
		txtDtaSub.addAbs("Z", 266,298	 ,23,33f);
		txtDtaSub.addAbs("a",408,378	 ,20,28f);
		txtDtaSub.addAbs("b",151,472	 ,22,33f);
		txtDtaSub.addAbs("c",386,378	 ,20,28f);
		txtDtaSub.addAbs("d",429,268	 ,22,33f);
		txtDtaSub.addAbs("e",482,348	 ,21,28f);
		txtDtaSub.addAbs("f",320,419	 ,18,33f);
		txtDtaSub.addAbs("g",342,378	 ,22,28f);
		txtDtaSub.addAbs("h",366,313	 ,21,33f);
		txtDtaSub.addAbs("i",396,413	 ,12,33f);
		txtDtaSub.addAbs("j",495,221	 ,15,33f);
		txtDtaSub.addAbs("k",343,313	 ,21,33f);
		txtDtaSub.addAbs("l",367,458	 ,12,33f);
		txtDtaSub.addAbs("m",266,268	 ,28,28f);
		txtDtaSub.addAbs("n",459,348	 ,21,28f);
		txtDtaSub.addAbs("o",342,348	 ,23,28f);
		txtDtaSub.addAbs("p",342,468	 ,22,28f);
		txtDtaSub.addAbs("q",367,348	 ,21,28f);
		txtDtaSub.addAbs("r",488,378	 ,18,28f);
		txtDtaSub.addAbs("s",436,348	 ,21,28f);
		txtDtaSub.addAbs("t",470,378	 ,16,33f);
		txtDtaSub.addAbs("u",390,348	 ,21,28f);
		txtDtaSub.addAbs("v",342,438	 ,22,28f);
		txtDtaSub.addAbs("w",266,473	 ,27,28f);
		txtDtaSub.addAbs("x",413,348	 ,21,28f);
		txtDtaSub.addAbs("y",342,408	 ,22,28f);
		txtDtaSub.addAbs("z",430,378	 ,20,28f);
		txtDtaSub.addAbs(".",175,492	 ,12,18f);
		txtDtaSub.addAbs("!",381,413	 ,13,33f);
		txtDtaSub.addAbs("?",477,268	 ,22,33f);
		txtDtaSub.addAbs("-",410,413	 ,16,23f);
		txtDtaSub.addAbs("%",175,271	 ,29,33f);
		txtDtaSub.addAbs("$",320,348	 ,20,34f);
		txtDtaSub.addAbs("/",452,378	 ,16,33f);
		txtDtaSub.addAbs(":",428,413	 ,12,28f);
		txtDtaSub.addAbs("#",266,403	 ,23,33f);
		txtDtaSub.addAbs(",",189,492	 ,12,18f);
		txtDtaSub.addAbs("0",435,313	 ,21,33f);
		txtDtaSub.addAbs("1",367,378	 ,17,33f);
		txtDtaSub.addAbs("2",458,313	 ,21,33f);
		txtDtaSub.addAbs("3",481,313	 ,20,33f);
		txtDtaSub.addAbs("4",389,313	 ,21,33f);
		txtDtaSub.addAbs("5",320,313	 ,21,33f);
		txtDtaSub.addAbs("6",296,453	 ,21,33f);
		txtDtaSub.addAbs("7",320,384	 ,20,33f);
		txtDtaSub.addAbs("8",296,383	 ,21,33f);
		txtDtaSub.addAbs("9",296,348	 ,21,33f);
	
	}
	
	
	
	// =================================
	// UI ENTER 
	public IEnumerator e_UiEnter(float time)
	{
		print("ENTER MISSION");
		
		
		int firstTime = PlayerPrefs.GetInt("firstPlay", 1);
		if(firstTime == 0)
		{
			// Must be set before UiVisibileSet(true) so the help slides stay hidden and
			// aniReporter stays visible.
			isFirstTime = false;
			setTitle("HOW MUCH CAN YOU DESTROY");
			
			m_transition = true;
			UiVisibileSet(true);
			// Int Range excludes the upper bound, so with ten sets this is 0 to 9.
			subtitleIndex = UnityEngine.Random.Range(0, subtitles.Count);
			txtDtaSub.render(0, string.Empty, Vector2.zero);
			txtRender.updateRender();
			
			// Check best score ...
			string keyNr =  Level.level.levelNum.ToString();
			int bestScore = PlayerPrefs.GetInt("score_" + keyNr, 0);
			
			fnRenderFormerBestScore("$ " + fnFormatCommas(bestScore));
			
			m_btnMute.selected = PlayerPrefs.GetInt("mute", 0) == 1 ? true : false;
			
			aniReporter.init(0.5f);
			
			GuiBlackFade.fade(false, time);
			setSubTitle(string.Empty);
			
			yield return new WaitForSeconds(0.5f);
			m_transition = false;
			
			// Restarting at 0 makes the chosen set begin at its first line.
			m_subtitleCount = 0;
			StartCoroutine("e_subtitles");	
		}
		else
		{
			// Set before UiVisibileSet(true) so every help slide is unhidden and aniReporter is
			// hidden again.
			isFirstTime = true;
			setTitle("HOW TO PLAY");
			
			print("HELP MODE");
			
			m_transition = true;
			UiVisibileSet(true);
			
			txtDtaSub.render(0, string.Empty, Vector2.zero);
			setSubTitle(string.Empty);
			txtRender.updateRender();
			
			
			// Check best score ...
			string keyNr =  Level.level.levelNum.ToString();
			int bestScore = PlayerPrefs.GetInt("score_" + keyNr, 0);
			
			fnRenderFormerBestScore("$ " + fnFormatCommas(bestScore));
			
			m_btnMute.selected = PlayerPrefs.GetInt("mute", 0) == 1 ? true : false;
			
			GuiBlackFade.fade(false, time);
	
			// StartCoroutine runs e_helpSlides up to its first yield right away, so ClearAll hides
			// the slides UiVisibileSet just showed within the same call.
			StartCoroutine ("e_helpSlides");
			
			// The 0.5 s with m_transition set blocks taps while the fade-in runs.
			yield return new WaitForSeconds(0.5f);
			m_transition = false;
			
			m_subtitleCount = 0;
		}
		
		// Only runs if the coroutine is not stopped first; UiVisibileSet(false) stops "e_UiEnter"
		// by name.
		PlayerPrefs.SetInt("firstPlay", 0);
	}
	
	
	/// <summary>
	/// One pass shows Walk for 4 s, Stomp for 3 s and Kick for 4 s (11 s in all), then the
	/// coroutine starts itself again unless a transition began.
	/// </summary>
	public IEnumerator e_helpSlides()
	{
		float t_frame = 0.5f;
		float t_break = 0.0f;
		
		// Forced because m_transition is still true when this first runs from e_UiEnter; the later
		// captions rely on the flag being cleared by then.
		setSubTitle("Walk", true);
		
		// Each pass clears all slides, shows a background (0, 1 or 2 per section), places the
		// frame's sprites and holds for t_frame.
		for(int i=0; i<2; i++)
		{
			fnHelpSlidesClearAll();
			fnHelpSlidesSetBkg(0);
			fnHelpSlidesPosLt (3, 	0, 	167);
			
			fnHelpSlidesFlipX (5);
			fnHelpSlidesPosRt (5, 	0,	-11);
			
			fnHelpSlidesPosLt (12, 305, 	   -14);
				
			yield return new WaitForSeconds(t_frame);
			
			fnHelpSlidesClearAll();
			fnHelpSlidesSetBkg(0);
			fnHelpSlidesPosLt (5, 	0, 	114);
			
			fnHelpSlidesFlipX (4);
			fnHelpSlidesPosRt (4, 	0,	64);
			
			fnHelpSlidesPosLt (13, 305, 	36);
			
			yield return new WaitForSeconds(t_frame);
			
			fnHelpSlidesClearAll();
			fnHelpSlidesSetBkg(0);
			fnHelpSlidesPosLt (5, 	0, 	-11);
			
			fnHelpSlidesFlipX (3);
			fnHelpSlidesPosRt (3, 	0,	165);
			
			fnHelpSlidesPosLt (12, 305, 	166);

			yield return new WaitForSeconds(t_frame);

			fnHelpSlidesClearAll();
			fnHelpSlidesSetBkg(0);
			fnHelpSlidesPosLt (4, 	0, 	63);
			
			fnHelpSlidesFlipX (5);
			fnHelpSlidesPosRt (5, 	0,	115);
			
			fnHelpSlidesPosLt (13, 305, 	215);

			yield return new WaitForSeconds(t_frame);
			
		}

		// t_break is 0, so these section gaps currently last one frame.
		yield return new WaitForSeconds(t_break);
		
		
		
		setSubTitle("Stomp");
		
		for(int i=0; i<2; i++)
		{
			fnHelpSlidesClearAll();
			fnHelpSlidesSetBkg(1);
			
			fnHelpSlidesPosRt (6, 	0,	35);
			yield return new WaitForSeconds(t_frame);
			
			fnHelpSlidesClearAll();
			fnHelpSlidesSetBkg(1);
			
			fnHelpSlidesPosRt (7, 	0,	138);
			yield return new WaitForSeconds(t_frame*2.0f);
			
		}
		
		yield return new WaitForSeconds(t_break);

		
		setSubTitle("Kick");
		
		for(int i=0; i<2; i++)
		{
			fnHelpSlidesClearAll();
			fnHelpSlidesSetBkg(2);
			
			fnHelpSlidesPosLt (	10, 	114, 70);
			fnHelpSlidesPosLt (	8,		0,	225);
			fnHelpSlidesFlipX (	14);
			fnHelpSlidesPosRt (	14, 	0, 225);
			
			yield return new WaitForSeconds(t_frame);
			
			fnHelpSlidesClearAll();
			fnHelpSlidesSetBkg(2);
			
			fnHelpSlidesPosLt (	9, 	73, 56);
			fnHelpSlidesPosLt (	11, 	0, 85);
			fnHelpSlidesFlipX (	14);
			fnHelpSlidesPosRt (	14, 	0, 225);

			yield return new WaitForSeconds(t_frame);
			
			fnHelpSlidesClearAll();
			fnHelpSlidesSetBkg(2);
			fnHelpSlidesPosLt (	9, 73, 56);
			fnHelpSlidesPosLt (	8,		0,	225);
			fnHelpSlidesFlipX (	14);
			fnHelpSlidesPosRt (	14, 	0, 225);
			
			yield return new WaitForSeconds(t_frame*2.0f);
			
		}
		
		yield return new WaitForSeconds(t_break);

		
		// The chain ends once m_transition is set, for example by e_startMission or e_UiExit.
		if(!m_transition)
			StartCoroutine(e_helpSlides());
	}
	
	
	
	/// <summary>
	/// Background frame sits at (-40, -58) and 360 by 245, all multiplied by slidesScale; at scale
	/// 2 that is (-80, -116) and 720 by 490.
	/// </summary>
	void fnHelpSlidesSetBkg(int nr)
	{
		m_sprHelp[nr].hidden = false;
		
		m_sprHelp[nr].position = new Vector3((-40f)	, (-58), 0) * slidesScale;
		
		m_sprHelp[nr].setSize(360f * slidesScale, 245f * slidesScale);
		
		m_sprHelp[nr].updateTransform();
	}
	
	/// <summary>
	/// Coordinates are halved, then offset 58 down: (305, -14) gives (152.5, -51), or (305, -102)
	/// at scale 2.
	/// </summary>
	void fnHelpSlidesPosLt(int nr, float x, float y)
	{
		m_sprHelp[nr].hidden = false;
		m_sprHelp[nr].position = new Vector3((x/2), (-58 - y/2), 0) * slidesScale;
		m_sprHelp[nr].updateTransform();
	}
	
	/// <summary>
	/// x is measured from 320 leftward; (0, 225) gives (320, -170.5) before scaling.
	/// </summary>
	void fnHelpSlidesPosRt(int nr, int x, int y)
	{
		m_sprHelp[nr].hidden = false;
		m_sprHelp[nr].position = new Vector3(320-(x/2f), (-58 - y/2f), 0) * slidesScale;
		
		// An unflipped sprite is moved left by its width divided by slidesScale, while a sprite
		// flipped by fnHelpSlidesFlipX keeps the plain anchor. FlipX must therefore run before
		// this call for the same index.
		if(m_sprHelp[nr].localScale.x == 1)
		{
			m_sprHelp[nr].position = new Vector3(320-(x/2f) - (m_sprHelp[nr].width/slidesScale) , (-58 - y/2f), 0) * slidesScale;
		}
		
		m_sprHelp[nr].updateTransform();
	}
	
	
	/// <summary>
	/// The flip persists until fnHelpSlidesClearAll resets it.
	/// </summary>
	void fnHelpSlidesFlipX(int nr)
	{
		m_sprHelp[nr].hidden = false;
		m_sprHelp[nr].localScale = new Vector3(-1f, 1, 1);
		m_sprHelp[nr].updateTransform();
		
	}
	
	/// <summary>
	/// Run at the start of every frame, so only the sprites placed after it show.
	/// </summary>
	void fnHelpSlidesClearAll()
	{
		for(int i=0; i<m_sprHelp.Count; i++)
		{
			// Resetting the flip matters because fnHelpSlidesPosRt picks its offset from
			// localScale.x.
			if(m_sprHelp[i].localScale.x == -1f)
			{
				m_sprHelp[i].localScale = new Vector3(1f, 1, 1);
				m_sprHelp[i].updateTransform();
			}
			
			m_sprHelp[i].hidden = true;
		}
	}

	void fnHelpSlidesHideNr(int nr)
	{
		m_sprHelp[nr].hidden = true;
	}
	
	/// <summary>
	/// Default 2 until Start reads the UI scale component.
	/// </summary>
	private float slidesScale = 2;
	
	
	
	// =================================
	// UI EXIT 
	public IEnumerator e_UiExit(float time)
	{
		// Set at once so taps and self-restarting coroutines stop during the fade.
		m_transition = true;
		
		GuiBlackFade.fade(true, time);
		
		aniReporter.stop();
		StopCoroutine("e_subtitles");
		StopCoroutine("e_helpSlides");
		
		// Waits the fade time plus 0.1 s before hiding, so the UI vanishes behind the black fade.
		yield return new WaitForSeconds(time+0.1f);
		aniReporter.stop();
		UiVisibileSet(false);
		
		// Also ends coroutines started by reference, such as the self-restarts in e_subtitles and
		// e_helpSlides.
		StopAllCoroutines();
	}
	
	
	
	/// <summary>
	/// Shows or hides every element of this screen together.
	/// </summary>
	private void UiVisibileSet(bool state)
	{
		txtRenderScore.visible = state;
		txtRender.visible = state;
		aniReporter.setVisible(state);
		
		m_btnMute.hidden = !state;
		m_btnStart.hidden = !state;
		m_btnMainMenu.hidden = !state;
		
		// Hiding the UI stops the coroutines that were started by name.
		if(!state)
		{
			StopCoroutine("e_subtitles");
			StopCoroutine("e_UiEnter");
			StopCoroutine("e_helpSlides");
		
		}
		
		m_sprBkg.hidden = !state;
		
		// Visibility help slides
		foreach(UISprite spr in m_sprHelp)
			spr.hidden = state?!isFirstTime:true;
	
		// In help mode aniReporter stays hidden even when the screen is shown.
		if(isFirstTime)
			aniReporter.setVisible(false);
		
	}
	
	// =================================
	// Subtitle ?!
	private int m_subtitleCount = 0;
	/// <summary>
	/// Shows one line every 2 s, then starts itself again unless m_transition has been set.
	/// </summary>
	public IEnumerator e_subtitles()
	{
		if(!m_transition)
		{
			// Set bodies come from addSubtitleSet, so each one ends with an empty entry.
			string[] sub 		= subtitles[subtitleIndex];
			
			if(sub.Length > 0)
			{
				// Modulo loops through the set; a set of four lines plus the empty entry has
				// length 5, so the count 7 shows index 2.
				int idx = m_subtitleCount % sub.Length;
				setSubTitle(subtitles[subtitleIndex][idx]);
			}
			m_subtitleCount++;
			
			yield return new WaitForSeconds(2f);
			
			// Checked again after the wait so a transition that began meanwhile ends the chain.
			if(!m_transition)
				StartCoroutine(e_subtitles());
		}
	}
	
	
	
	// =================================
	// UTILITY
	//
	private void addSubtitleSet(string sentence)
	{
		// The added "/" makes Split return a trailing empty string, so "A/B" becomes "A", "B" and
		// "". That empty entry blanks the subtitle for one 2 s step of each cycle.
		sentence += "/"; // this character terminates the slit ...
		string[] subtitleSet = sentence.Split('/');
		
		subtitles.Add(subtitleSet);
	}
	
	
	/// <summary>
	/// Inserts a comma before each index i where i % 3 equals len % 3, except index 0. For example,
	/// 1234567 (len 7, f 1) gives commas before indices 1 and 4: "1,234,567". Values up to three
	/// digits pass through unchanged.
	/// </summary>
	private string fnFormatCommas(int v)
	{
		string inp = v.ToString();
		int len = inp.Length;
		string outp = string.Empty;
		
		if(len > 3)
		{
			int f = len % 3;
			
			for(int i=0; i<len; i++)
			{
				if(i%3 == f && i != len-1 && i != 0)
					outp += ",";
			
				outp += inp.Substring(i,1);
			}
		}
		else
		{
			outp += inp;
		}
		return outp;
	}

	
	/// <summary>
	/// Filled in Start by addSubtitleSet; e_UiEnter and e_subtitles index it.
	/// </summary>
	private List<string[]> subtitles = new List<string[]>();
}
