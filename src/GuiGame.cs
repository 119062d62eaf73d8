/*
 * Builds and drives the in-game HUD: mute and pause buttons, a pause overlay, an energy bar, a
 * countdown timer, a pulsing score counter and pooled shot-hole sprites. init must run first,
 * because it sets the static instance, creates every sprite and registers two glyph tables with
 * txtRender; Update and the setters rely on all of these. Gameplay reaches the HUD through the
 * static showBulletHit and the instance setters, while Constants.pause, Time.timeScale and
 * GuiBlackFade link pausing and leaving the level. Text changes are written into TextRendererData
 * entries and appear only after txtRender.updateRender.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class GuiGame : MonoBehaviour
{
    // ----- INSTANCE
    public static GuiGame instance;
    public TextRenderer txtRender;
	public GameObject  GO_pauseBkg;
	
	private TextRendererData txtDtaTime = new TextRendererData();
	private TextRendererData txtDtaNumbers = new TextRendererData();
    #region Variables
	
	// buttons
	private UIToggleButton m_btnMute;
	private UIButton m_btnPause;
	private UIButton m_btnResume;
	private UIButton m_btnMainMenu;
	
	// 
	private UISprite m_sprBar;
	private UISprite m_sprBarBkg;
    private UISprite m_sprPauseTitle;
    private UISprite m_sprMoveOn;
	
	//
	private string m_lastRenderTime = "0:00";
	private bool m_initialized;
	
	//
	private CmpFixUiToolkitSize UiFix;

    //
    private List<UISprite> m_sprShotHoles = new List<UISprite>();
    /// <summary>
    /// These counters choose the next shot-hole slot; being static and untouched by init, the
    /// rotation carries on from its last value.
    /// </summary>
    static int m_stepBullet = 0;
    static int m_stepRocket = 0;
    /// <summary>
    /// Slots per weapon: bullets cycle through sprites 0–3 and rockets through 4–7.
    /// </summary>
    static int m_countBullets = 4;
    
    //
    private bool m_isScoreTweening;
    private string m_scoreRenderString = String.Empty;
    #endregion

    #region Init
    public void init()
    {
        UiFix = transform.parent.gameObject.GetComponent<CmpFixUiToolkitSize>();
        
        // HD doubles the root scale; setEnergy works the other way, halving sizes when not HD.
        transform.localScale *= UiFix.isHD ? 2 : 1;

        instance = this;
		
        int i = 0;
        m_btnMute = UIToggleButton.create("muteSfx_1.png", "muteSfx_3.png", "muteSfx_4.png", 0, 0);
		GuiTools.setTL_pos(m_btnMute, 10, 17);

		// The toggle starts from the stored "mute" preference, where 1 means muted.
		m_btnMute.selected  = PlayerPrefs.GetInt("mute", 0) == 1 ? true : false;
        m_btnMute.onToggle += this.onTouchUpInsideMuteBtn;
        //----------------
        m_btnPause = UIButton.create("gamePause_1.png", "gamePause_2.png", 580, 17);
        GuiTools.setTL_pos(m_btnPause, 580, 17);
        
        print("-----------------------------------------\nUiFix.isHD: " + UiFix.isHD);

        m_btnPause.onTouchUpInside += this.onTouchUpInsidePauseBtn;




        //-----------------
        // BARRA DE VIDA
        //
        m_sprBarBkg = UI.firstToolkit.addSprite("gameEnergy_block.png", 0, 0, depth: 2);
        //
        m_sprBar = UI.firstToolkit.addSprite("gameEnergy_1.png", 0, 0, depth: 1);
        
        //-----------------
        // PAUSE
        //
        m_sprPauseTitle = UI.firstToolkit.addSprite("pauseTitle.png", 0, 0, depth: 10);
        GuiTools.setTL_pos(m_sprPauseTitle, 181.5f, 400);
        //
        m_btnResume = UIButton.create("pauseResume_1.png", "pauseResume_2.png", 0, 0);
        GuiTools.setTL_pos(m_btnResume, 202.5f, 480);
        //
        m_btnResume.onTouchUpInside += this.onTouchUpInsidePauseBtn;
        //
        m_btnMainMenu = UIButton.create("pauseMainMenu_1.png", "pauseMainMenu_2.png", 0, 0);
        GuiTools.setTL_pos(m_btnMainMenu, 10, 912);
        //
        m_btnMainMenu.onTouchUpInside += this.onTouchUpInsideMainMenuBtn;
        
        //-----------------
        // INGAME MESSAGES
        //
        m_sprMoveOn = UI.firstToolkit.addSprite("gameMoveOn.png", (int)(237 * GuiTools.scale), (int)(28 * GuiTools.scale), depth: 10);
        GuiTools.setCTR_pos(m_sprMoveOn, 320,52);

        //-----------------
        // SHOT CROSSES
        //
        m_sprShotHoles.Add(UI.firstToolkit.addSprite("shotBullet_0.png", 60, 40, 10));
        m_sprShotHoles.Add(UI.firstToolkit.addSprite("shotBullet_1.png", 80, 40, 10));
        m_sprShotHoles.Add(UI.firstToolkit.addSprite("shotBullet_0.png", 100, 40, 10));
        m_sprShotHoles.Add(UI.firstToolkit.addSprite("shotBullet_1.png", 120, 40, 10));
        m_sprShotHoles.Add(UI.firstToolkit.addSprite("shotBullet_2.png", 60, 40, 10));
        m_sprShotHoles.Add(UI.firstToolkit.addSprite("shotBullet_2.png", 80, 40, 10));
        m_sprShotHoles.Add(UI.firstToolkit.addSprite("shotBullet_2.png", 100, 40, 10));
        m_sprShotHoles.Add(UI.firstToolkit.addSprite("shotBullet_2.png", 120, 40, 10));

        // All shot holes start hidden; showBulletHit reveals one per hit.
        for (i = 0; i < m_sprShotHoles.Count; i++)
        {
            m_sprShotHoles[i].hidden = true;
        }

        //
        m_btnMute.highlightedTouchOffsets = new UIEdgeOffsets(30);
        m_btnPause.highlightedTouchOffsets = new UIEdgeOffsets(30);
        m_btnResume.highlightedTouchOffsets = new UIEdgeOffsets(30);
        m_btnMainMenu.highlightedTouchOffsets = new UIEdgeOffsets(30);

		setEnergy(1);

		// TEXT RENDERER
		txtDtaTime.scale = GuiTools.scale;
		txtDtaTime.kearning = -1;
		txtDtaTime.alignBaseTop = false;
		txtDtaTime.insetX = 1;
		
		txtDtaTime.addAbs("0", 353,268,17,43);
		txtDtaTime.addAbs("1", 367,413,12,43);
		txtDtaTime.addAbs("2", 334,268,17,43);
		txtDtaTime.addAbs("3", 372,268,17,43);
		txtDtaTime.addAbs("4", 240,348,18,43);
		txtDtaTime.addAbs("5", 315,268,17,43);
		txtDtaTime.addAbs("6", 391,268,17,43);
		txtDtaTime.addAbs("7", 240,303,18,43);
		txtDtaTime.addAbs("8", 410,268,17,43);
		txtDtaTime.addAbs("9", 296,268,17,43);
		// Only digits and the colon are defined, which is all Update's "mm:ss" text needs.
		txtDtaTime.addAbs(":", 227,256,10,34);

        // Without a time limit the timer entry is empty, but index 0 still exists for later
        // redraws.
        if (Level.level.timeMax > 0)
        {
            txtDtaTime.render("00:0", new Vector2(546, 16));
        }
        else
        {
            txtDtaTime.render(String.Empty, new Vector2(546, 16));
        }
        txtRender.addRenderData(txtDtaTime);
        
        //
		// TEXT RENDERER
		//
		txtDtaNumbers.scale = GuiTools.scale;
		txtDtaNumbers.kearning = -8;
		txtDtaNumbers.alignBaseTop = false;

		// These glyphs cover the dollar sign, comma and digits of setScore's "$ 1,234" format; the
		// space comes from addSpace.
		txtDtaNumbers.addAbs("$",162,0,35,53);
		txtDtaNumbers.addAbs(",",102,59,25,28);
		txtDtaNumbers.addAbs("0",0,0,37,56);
		txtDtaNumbers.addAbs("1",72,59,26,54);
		txtDtaNumbers.addAbs("2",82,0,36,55);
		txtDtaNumbers.addAbs("3",0,60,33,54);
		txtDtaNumbers.addAbs("4",0,118,33,54);
		txtDtaNumbers.addAbs("5",0,176,32,54);
		txtDtaNumbers.addAbs("6",201,0,33,55);
		txtDtaNumbers.addAbs("7",37,60,31,55);
        txtDtaNumbers.addAbs("8", 41, 0, 37, 55);
        txtDtaNumbers.addAbs("9", 122, 0, 36, 55);

        txtDtaNumbers.addSpace(" ", 13, 512);


        // The score is shown only for levels with a positive number, the same check setScore
        // makes.
        if (Level.level.levelNum > 0)
        {
            txtDtaNumbers.render("0", new Vector2(0, 0));
        }
        else
        {
            txtDtaNumbers.render(String.Empty, new Vector2(0, 0));
        }

        txtRender.addRenderData(txtDtaNumbers);
        txtRender.updateRender();
        setScore(0);
        
        // Update does nothing until this is set, so no frame runs against half-built sprites.
        m_initialized = true;

        setPause(false);
    }
    #endregion
    
    public static void showBulletHit(float xSource, bool isBullet)
    {
        int step;
        UISprite sp;
        if (isBullet) 
        {
            // Example: bullet counter 5 gives slot 5 % 4 = 1; rockets add 4 to land in the second
            // half of the list.
            step = m_stepBullet % m_countBullets;
            sp = instance.m_sprShotHoles[step];
            m_stepBullet++;
        }
        else
        {
            step = (m_stepRocket % m_countBullets) + 4;
            sp = instance.m_sprShotHoles[step];
            m_stepRocket++;
        }
        
        sp.hidden = false;
        
        float miny = 0.2f;
        
        float screenX = Screen.width;
        float screenY = Screen.height;

        // When the UI root has the size fixer, its world size replaces the pixel screen size.
        CmpFixUiToolkitSize cCmpFixUiToolkitSize = UIToolkit.instance.transform.parent.GetComponent<CmpFixUiToolkitSize>();
		if (cCmpFixUiToolkitSize)
		{
			screenX = cCmpFixUiToolkitSize.worldWidth;
			screenY = cCmpFixUiToolkitSize.worldHeight;
        }

        // xSource is a percentage from the screen centre: with width 640, xSource 50 gives
        // 50/100*320+320 = 480 and -100 gives 0.
        float px = xSource / 100f * screenX / 2 + screenX / 2;
        // py falls between 72% and 80% of the height; it is negated when placed below.
        float py = screenY - UnityEngine.Random.Range(miny, miny + 0.08f) * screenY;

        // Subtracting half the width centres the sprite on px.
        sp.position = new Vector3(px - sp.width / 2, -py, 10);
        sp.updateTransform();

        instance.StartCoroutine(instance.e_buttelHide(sp));
    }

    IEnumerator e_buttelHide(UISprite sp)
    {
        // Alpha runs from 1 to 0 over 0.3 s; the sprite stays unhidden but transparent until its
        // slot is reused.
        var ani = sp.alphaFromTo(0.3f, 1, 0, Easing.Linear.easeIn);
        yield return ani.chain();
    }

    #region onTouchUpInside
	public void onTouchUpInsideMuteBtn(UIToggleButton sender, bool active)
	{
		if (active)
		{
			SfxManager.setMute(true);
		} else {
			SfxManager.setMute(false);
        }
        
	}

	public void onTouchUpInsidePauseBtn(UIButton sender) 
	{
        Constants.pause = !Constants.pause;

        SfxManager.play("uiBtnDwn");

        if (Constants.pause)
        {
            SfxManager.setMusicVolume(0);
            // With timeScale 0, Time.time stops, so the countdown in Update loses no time while
            // paused.
            Time.timeScale = 0;
            SfxGunLoopManager.reset();
        } else
        {
            SfxManager.setMusicVolume(1);
            Time.timeScale = 1;
        }

		SfxManager.play("setPause");
        setPause(Constants.pause);
	}

	public void onTouchUpInsideMainMenuBtn(UIButton sender) 
    {
        // Leaving is reported at once; the fade and scene load follow in e_fadeInAndExit.
        InitGameOver.LEAVE_GAME();
        Debug.Log("Main Menu");
        SfxManager.play("uiBtnDwn");
        
        StartCoroutine("e_fadeInAndExit");
	}
	
	public IEnumerator e_fadeInAndExit() 
	{
        // PAUSE GAME
        Constants.pause = true;
		// timeScale goes back to 1 because WaitForSeconds runs on scaled time; leaving from the
		// pause menu at scale 0 would otherwise wait forever.
		Time.timeScale = 1;
        // WAIT FOR FADE
		GuiBlackFade.fade(true, 0.4f);
		// The wait matches the 0.4 s fade, so the screen is black when scene 0 loads.
		yield return new WaitForSeconds(0.4f);
		// LOAD LEVEL
		print("LoadLevel");
		Application.LoadLevel(0);
	}
    
    public IEnumerator e_fadeInAndExitLevelMenu() 
	{
        // PAUSE GAME
        Constants.pause = true;
		Time.timeScale = 1;
        // WAIT FOR FADE
		GuiBlackFade.fade(true, 0.4f);
		yield return new WaitForSeconds(0.4f);
		// LOAD LEVEL
		Application.LoadLevel(0);
	}
    #endregion
    
    #region SET FUNCTIONS
	public void setEnergy(float p) 
	{
        if (m_sprBar != null && m_sprBar.client.transform != null)
        {
			// Example: non-HD with p 0.5 gives a width of 648*0.5*0.5 = 162 and a height of 14*0.5
			// = 7.
			m_sprBar.setSize(648* p * (UiFix.isHD ? 1 : 0.5f) , 14* (UiFix.isHD ? 1 : 0.5f));
        }
        if (m_sprBarBkg != null && m_sprBarBkg.client.transform != null)
        {
            m_sprBarBkg.setSize(648 * (UiFix.isHD ? 1 : 0.5f), 16 * (UiFix.isHD ? 1 : 0.5f));
        }

        // Energy at or below zero ends the game with reason "death", on every call that passes
        // such a value.
        if (p <= 0)
        {
            InitGameOver.trigger("death");
        }
	}

	public void setScore(int score) 
	{
        if (Level.level.levelNum > 0) 
        {
            // Example: 1234567 becomes "$ 1,234,567".
            m_scoreRenderString = "$ " + fnFormatCommas(score);

            // With no pulse running, the text is drawn once at rest scale right away.
            if(!m_isScoreTweening)
            {
                setScorePuleUpdateTween(0.55f);
            }

            setScorePulse();
        }
	}

    public void setScorePulse()
	{
        m_isScoreTweening = true;
        float time = 0.15f;
        // Scale tweens from 0.7 down to the 0.55 rest value over 0.15 s, passing each value to
        // setScorePuleUpdateTween; the finish callback clears the flag.
        iTween.ValueTo(gameObject, iTween.Hash("from", 0.7f, "to", 0.55f,
                                                       "time", time,
                                                       "onupdatetarget", gameObject, "onupdate", "setScorePuleUpdateTween",
                                                       "oncompletetarget", gameObject, "oncomplete", "setScorePuleFinishedTween"));
	}
    
    public void setScorePuleFinishedTween()
    {
        m_isScoreTweening = false;
    }
    
    public void setScorePuleUpdateTween(float twVal)
    {
        float pulseScale = twVal;
        float restScale = 0.55f;

        // This rest-scale render only measures: txtList[0].width then holds the rest-scale width
        // used below.
        txtDtaNumbers.scale = restScale;
        txtDtaNumbers.render(0, m_scoreRenderString, Vector2.zero);

        txtDtaNumbers.scale = pulseScale;
        // Halving (640 - (w + 4) * 2, 78) gives x = 320 - (w + 4) and y = 39, computed from the
        // rest width even while the scale pulses.
        txtDtaNumbers.render(0, m_scoreRenderString, (new Vector2(640 - (txtDtaNumbers.txtList[0].width + 4) * 2, 78)) * 0.5f, false);

        txtRender.updateRender();
    }

    private void setPause(bool state)
    {
        // The pause background, title, Resume and Main Menu share one visibility state.
        GO_pauseBkg.renderer.enabled = state;
        m_sprPauseTitle.hidden = !state;

        m_btnMainMenu.hidden = !state;
        m_btnResume.hidden = !state;
        
        if(state)
        { 
            // Pausing hides the move-on hint; unpausing leaves it hidden until setMoveOnVisibility
            // shows it again.
            m_sprMoveOn.hidden = true;
        }
    }

    #region SHOW/HIDE MOVE ON
    public void setMoveOnVisibility(bool doShow)
    {
        // The hint changes only when the requested state differs and the pause background is off,
        // so it never appears over the pause menu.
        if (m_sprMoveOn.hidden != !doShow && GO_pauseBkg != null && !GO_pauseBkg.renderer.enabled)
        {
            m_sprMoveOn.hidden = !doShow;
        }
    }

    public bool getMoveOnVisibility()
    {
        return !m_sprMoveOn.hidden;
    }
    #endregion
	
    #endregion

    #region UPDATE
    void Update()
    {
        if (!Constants.pause)
        {
            if (m_initialized)
            {
                if (Level.level != null && Level.level.timeMax > 0)
                {
                    // Remaining time is the limit minus the seconds since the level started.
                    float time = Level.level.timeMax - (Time.time - Level.level.timeStart);
                    // Example: 125.7 s left gives seconds (int)5.7 = 5 and minutes (int)2.095 = 2,
                    // shown as "02:05"; negative time clamps to 0.
                    int seconds = (int)Mathf.Max(0, time % 60);
                    int minutes = (int)Mathf.Max(0, ((time / 60) % 60));
                
                    string t = fnFormatInt(minutes, 2) + ":" + fnFormatInt(seconds, 2);
                    if (time <= 0)
                    {
                        // This fires on every unpaused frame once time has run out, not just once.
                        InitGameOver.trigger("time");
                    }
                
                    if (t != m_lastRenderTime) // dont render everytime
                    {
                        m_lastRenderTime = t;
                        // The first render at the origin only measures; the second right-aligns
                        // the text 16 units from the 640 edge, with the width divided by
                        // GuiTools.scale.
                        txtDtaTime.render(0, t, Vector2.zero);
                        float w = txtDtaTime.txtList[0].width  / GuiTools.scale;
                        txtDtaTime.render(0, t, new Vector2(640 - w - 16, 16));
                    
                        txtRender.updateRender();
                    }
                }
            }
        }
	}
    #endregion

    #region Helper
	string fnFormatInt(int v, int length)
	{
		string value = v + "";
		// Pads with leading zeros up to length, e.g. 7 with length 2 gives "07"; longer values
		// come back unchanged.
		for (int i = value.Length; i < (length); i ++)
        {
            value = "0" + value;
        }
		return value;
	}

    string fnFormatCommas(int v)
    {
        string value = v + "";
        int l = value.Length;
        string output = String.Empty;

        if (l > 3)
        {
            // mod is where groups begin: "1234567" (l 7, mod 1) gets commas before indexes 1 and
            // 4; with six digits mod is 0, and i != 0 blocks a leading comma.
            int mod = l % 3;
            for (int i = 0; i < l ; i ++)
            {
                if (i % 3 == mod && i != l - 1 && i != 0)
                {
                    output += ",";
                }
                output += value.Substring(i, 1);
            }
        } else
        {
            // Three digits or fewer need no separator.
            output += value;
        }
        return output;
    }
    #endregion


}
