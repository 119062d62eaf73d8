/*
 * Builds the title screen's sprites and buttons in Start and keeps them hidden until e_UiEnter
 * shows them and restarts e_startIntro. That coroutine resets every element to its start spot,
 * then scrolls the background, drops and shakes the title and slides the bottom row in.
 * m_transition is set by enter, exit and intro and is cleared only when the intro ends. Before
 * acting, each button handler stops all tweens and coroutines on this object. e_UiExit fades to
 * black and then hides everything.
 */
using UnityEngine;
using System.Collections;

public class GuiTitle : MonoBehaviour
{
	/// <summary>
	/// Set in Start; if more than one GuiTitle runs Start, the last one is kept.
	/// </summary>
	public static GuiTitle instance;
	public UIToolkit uiToolkit;
	
	public Transform TR_Title;
	public ParticleEmitter FX_titleA;
	public ParticleEmitter FX_titleB;
	public ParticleEmitter FX_SmokeBkg;
	
	/// <summary>
	/// True while the intro or the exit runs. Every handler but the mute toggle ignores touches then.
	/// </summary>
	bool m_transition;
	
	//UI
	UISprite m_sprBkg;
	UISprite m_sprWreath;
	UISprite m_sprPresents;
	UIToggleButton m_btnMute;
	UIButton m_btnSoap;
	UIButton m_btnFacebook;
	UIButton m_btnStart;
	UIButton m_btnHelp;
	UIButton m_btnHighScores;
	UIButton m_btnAchivements;
	/// <summary>
	/// Reference layout size used to turn pixel offsets into screen fractions: 12/640 = 0.01875 of
	/// the width.
	/// </summary>
	float refW = 640;
	float refH = 960;
	void Start()
	{
		instance = this;
		
		m_sprBkg = uiToolkit.addSprite("titleBkgArt_1.png",0,0,1);
		m_sprBkg.zIndex = 40f;
		m_sprBkg.initializeSize();
		
		// Scales width and height by the same factor, so the aspect ratio stays.
		float s = 1.2573674f;
		m_sprBkg.setSize(m_sprBkg.width*s, m_sprBkg.height*s);
		
		GuiTools.setTL_pos(m_sprBkg, 0, 0);
		
		// The cast to int drops any fraction of a pixel from the anchored position.
		int posX = (int)UIRelative.xPercentFrom(UIxAnchor.Left,12/refW,0);
		int posY = (int)UIRelative.yPercentFrom(UIyAnchor.Top,12/refH,0);
		m_btnMute = UIToggleButton.create("muteSfx_1.png","muteSfx_3.png","muteSfx_4.png", posX,posY);
		// A stored mute of 1 shows the button as selected; a missing key counts as 0.
		m_btnMute.selected = PlayerPrefs.GetInt("mute",0) == 1 ? true : false;
		m_btnMute.onToggle += onTouchUpInsideMuteBtn;

		
		posX = (int)UIRelative.xPercentFrom(UIxAnchor.Left,287.5f/refW,0);
		posY = (int)UIRelative.yPercentFrom(UIyAnchor.Bottom,55/refH,0);
		// These spots are only a first placement: fnInitweenTitle moves the wreath and the
		// presents again before each intro.
		m_sprWreath = UI.firstToolkit.addSprite("titleLaurelWreath_1.png",posX,posY);
		m_sprPresents = UI.firstToolkit.addSprite("titleSoapPresents_1.png",posX,posY);
		// The presents sprite's first spot; fnInitweenTitle places it again before each intro.
		GuiTools.setCTR_pos(m_sprPresents, 320,20);
		
		posX = (int)UIRelative.xPercentFrom(UIxAnchor.Left,12/refW,0);
		posY = (int)UIRelative.yPercentFrom(UIyAnchor.Bottom,96/refH,0);
		m_btnSoap = UIButton.create("titleSoapLogo_1.png","titleSoapLogo_2.png",posX,posY);
		m_btnSoap.onTouchUpInside += onTouchUpInsideSoapBtn;

		posX = (int)UIRelative.xPercentFrom(UIxAnchor.Right,117/refW,0);
		posY = (int)UIRelative.yPercentFrom(UIyAnchor.Bottom,96/refH,0);
		m_btnFacebook = UIButton.create("titleFacebook.png","titleFacebook.png",posX,posY);
		m_btnFacebook.onTouchUpInside += onTouchUpInsideFacebookBtn;

		posX = (int)UIRelative.xPercentFrom(UIxAnchor.Left,145/refW,0);
		posY = (int)UIRelative.yPercentFrom(UIyAnchor.Bottom,48/refH,0);
		m_btnHighScores = UIButton.create("titleHighScores_1.png","titleHighScores_2.png",posX,posY);
		m_btnHighScores.onTouchUpInside += onTouchUpInsideHighScoresBtn;
		
		// Made at 0,0, then placed in reference units that setTL_pos scales by GuiTools._scale.
		m_btnAchivements = UIButton.create("titleAchivements_1.png","titleAchivements_2.png",0,0);
		m_btnAchivements.onTouchUpInside += onTouchUpInsideAchievementsBtn;
		GuiTools.setTL_pos(m_btnAchivements,278, 48);
		
		m_btnStart = UIButton.create("titleStart_1.png","titleStart_2.png",0,0);
		m_btnStart.onTouchUpInside += onTouchUpInsideStartBtn;
		GuiTools.setTL_pos(m_btnStart, 179.5f, 446.5f);

		m_btnHelp = UIButton.create("titleHelpBtn_1.png", "titleHelpBtn_2.png",0,0);
		m_btnHelp.onTouchUpInside += onTouchUpInsideHelpBtn;
		GuiTools.setTL_pos(m_btnHelp, 256.5f,556.5f);
	
		// Everything stays hidden until e_UiEnter runs.
		UiVisibileSet(false);
	}
	
	public void onTouchUpInsideMuteBtn(UIToggleButton sender, bool active)
	{
		// active is the toggle's new state, so a selected button means mute on.
		if(active)
		{
			SfxManager.setMute(true);
		}
		else
		{
			SfxManager.setMute(false);
		}
	}
	public void onTouchUpInsideStartBtn (UIButton sender) 
	{ 
		if(!m_transition)
		{
			SfxManager.play("uiBtnDwn");
			// Stops every tween and the intro so nothing keeps moving the UI after leaving for the
			// mission screen.
			iTween.Stop();
			iTween.Stop(gameObject);
			StopCoroutine("e_startIntro");
			StopAllCoroutines();
			
			Level.setLevel(1);
			InitMenu.GoTo("mission");		
		}
	}

	public void onTouchUpInsideHelpBtn (UIButton sender) 
	{ 
		if(!m_transition)
		{
			PlayerPrefs.SetInt("firstPlay",1);
			print("HELP BUTTON MODE");
			// Calls this only after firstPlay is stored, so the briefing it opens reads the flag.
			onTouchUpInsideStartBtn(sender);
		}
	}

	public void onTouchUpInsideSoapBtn(UIButton sender) 
	{ 
		if(!m_transition)
		{
			SfxManager.play("uiBtnDwn");
			iTween.Stop();
			iTween.Stop(gameObject);
			StopCoroutine("e_startIntro");
			StopAllCoroutines();
			
			// Leaves for an external page after stopping the intro the same way as the start
			// button.
			Application.OpenURL("http://studio.example/iphone/");
		}
	}
	public void onTouchUpInsideFacebookBtn(UIButton sender) 
	{ 
		if(!m_transition)
		{
			SfxManager.play("uiBtnDwn");
			iTween.Stop();
			iTween.Stop(gameObject);
			StopCoroutine("e_startIntro");
			StopAllCoroutines();
			
			Application.OpenURL("http://www.facebook.com/pages/Thumbzilla/229793710412553");
		}
	}
	public void onTouchUpInsideHighScoresBtn(UIButton sender) 
	{ 
		if(!m_transition)
		{
			SfxManager.play("uiBtnDwn");
			iTween.Stop();
			iTween.Stop(gameObject);
			StopCoroutine("e_startIntro");
			StopAllCoroutines();
			
			// When the service is unavailable, the press only plays the sound and stops the intro.
			if(GameCenterBinding.isGameCenterAvailable())
			{
				print("OPEN HIGHSCORES ALL TIME");
				GameCenterBinding.showLeaderboardWithTimeScope(GameCenterLeaderboardTimeScope.AllTime);
			}
		}
	}

	public void onTouchUpInsideAchievementsBtn(UIButton sender) 
	{ 
		if(!m_transition)
		{
			SfxManager.play("uiBtnDwn");
			iTween.Stop();
			iTween.Stop(gameObject);
			StopCoroutine("e_startIntro");
			StopAllCoroutines();
			
			if(GameCenterBinding.isGameCenterAvailable())
			{
				print("SHOW ACHIEVEMENTS");
				GameCenterBinding.showAchievements();
			}
		}
		
	}

	public IEnumerator e_UiEnter(float time)
	{
		// Stays true after this coroutine ends and is cleared only at the end of e_startIntro, so
		// touches wait for the whole intro.
		m_transition = true;
		UiVisibileSet(true);
		// Reads the mute setting again, since it may have changed while the title was hidden.
		m_btnMute.selected = PlayerPrefs.GetInt("mute",0) == 1 ? true : false;
		fnStartTweenTitle();
		GuiBlackFade.fade(false, time);
		// The coroutine ends after 0.2 s, whatever fade time is passed.
		yield return new WaitForSeconds(0.2f);
	}
	public IEnumerator e_UiExit(float time)
	{
		// Left true after exit, so handlers stay blocked until the next intro finishes.
		m_transition = true;
		SfxManager.play("roar");
		GuiBlackFade.fade(true, time);
		// Hides only after the fade plus 0.1 s, e.g. 0.6 s for a time of 0.5.
		yield return new WaitForSeconds(time+0.1f);
		iTween.Stop();
		UiVisibileSet(false);
	}
	void stopUIToolkitAnimation(UISprite sp)
	{
		if(sp.manager.animation != null)
		{
			print ("there is animation");
		}
	}
	void UiVisibileSet(bool state)
	{
		// Hiding stops the intro and smoke; showing does not restart the smoke, which e_startIntro
		// turns on later.
		if(!state) StopCoroutine("e_startIntro");
		if(!state) FX_SmokeBkg.emit = state;

		m_sprBkg.hidden = !state;
		
		m_btnMute.hidden = !state;
		m_sprWreath.hidden = !state;
		m_sprPresents.hidden = !state;
		m_btnSoap.hidden = !state;
		m_btnFacebook.hidden = !state;
		m_btnHighScores.hidden = !state;
		m_btnAchivements.hidden = !state;
		
		m_btnStart.hidden = !state;
		m_btnHelp.hidden = !state;
		
		//Title
		FX_titleA.renderer.enabled = state;
		FX_titleB.renderer.enabled = state;
		FX_SmokeBkg.renderer.enabled = state;
		Renderer[] rendList = TR_Title.GetComponentsInChildren<Renderer>();
		foreach(Renderer rend in rendList)
		{
			rend.enabled = state;
		}
		

		// Runs after the general assignment, so these three stay hidden even when state is true;
		// the intro still tweens them while they are hidden.
		m_btnHighScores.hidden = true; //not theacheivemnts & stats
		m_btnAchivements.hidden = true;
		
		m_sprWreath.hidden = true; //not theacheivemnts & stats
	}
	void fnStartTweenTitle()
	{
		// Stopping first means two intros never run at once.
		StopCoroutine("e_startIntro");
		StartCoroutine("e_startIntro");
	}
	void fnInitweenTitle()
	{
		// Puts every element at its start: background scroll at 0, bottom items below the 960
		// edge, mute above the top.
		fnTweenBkgScroll(0);
		TR_Title.position = new Vector3(160,-101,-152.6804f);
		
		GuiTools.setCTR_pos(m_sprPresents, 320,0);
		GuiTools.setTL_pos(m_btnHighScores, 145,-10);
		GuiTools.setTL_pos(m_btnAchivements, 362,-10);
		
		GuiTools.setTL_pos(m_btnMute, 8,-56);
		GuiTools.setTL_pos(m_btnSoap, 60,990);
		GuiTools.setTL_pos(m_btnFacebook, 580,990);
		
		GuiTools.setCTR_pos(m_sprWreath, 320,996);
		GuiTools.setCTR_pos(m_btnHighScores, 210,980);
		GuiTools.setCTR_pos(m_btnAchivements, 430,980);
	
		// Makes the start button fully transparent at once, until the intro fades it in.
		m_btnStart.alphaFrom(0,0,Easing.Linear.easeInOut);
	}
	IEnumerator e_startIntro ()
	{
		// Timeline: 0.1 s wait; 0.8 s background scroll; presents slide; 0.04 s later the start
		// fade, title drop and a 0.96 s shake; 0.2 s later the burst; 0.28 s later the wreath;
		// then two 0.2 s steps for the bottom rows; 0.5 s later touches open.
		FX_SmokeBkg.emit = false;
		m_transition = true;
		fnInitweenTitle();
		
		yield return new WaitForSeconds(0.1f);
		
		float t = 0.8f;
		if(m_transition) iTween.ValueTo(gameObject, iTween.Hash("from", 0f,"to",1f,"time",t,"delay",0f,"onupdate","fnTweenBkgScroll","onUpdateTarget",gameObject,"easetype", iTween.EaseType.easeOutCubic));
		
		t = 0.4f;
		Vector3 fromPos, toPos;
		if(m_transition) 
		{
			fromPos = GuiTools.getCTR_pos(m_sprPresents, 320,-10);
			toPos = GuiTools.getCTR_pos(m_sprPresents, 320,32);
			m_sprPresents.positionFromTo(0.5f,fromPos, toPos, Easing.Linear.easeInOut);
			yield return new WaitForSeconds(t*0.1f);
			m_btnStart.alphaFromTo(1.2f, 0,1, Easing.Linear.easeInOut);
			iTween.MoveTo(TR_Title.gameObject, iTween.Hash("z",-39,"time",t,"delay",0f,"easetype", iTween.EaseType.easeInBounce));
			// Feeds a value falling from 1 to 0 to tweenShake on the title, so the shake dies out.
			iTween.ValueTo(TR_Title.gameObject, iTween.Hash("from", 1f,"to",0f,"time",t*2.4f,"delay",0f,"onupdate","tweenShake","onUpdateTarget",TR_Title.gameObject,"easetype", iTween.EaseType.easeInOutCirc));
		}
		
		yield return new WaitForSeconds(t*0.5f);
		FX_titleA.Emit();
		SfxManager.play("explTitle");	
		yield return new WaitForSeconds(t*0.7f);
		
		float yBtmTxt = 915;
		float yBtmIco = 900;
		if(m_transition) 
		{
			FX_SmokeBkg.emit = true;
			fromPos = GuiTools.getCTR_pos(m_sprWreath, 320,996);
			toPos = GuiTools.getCTR_pos(m_sprWreath, 320,914);
			m_sprWreath.positionFromTo(0.5f,fromPos, toPos, Easing.Linear.easeInOut);
		}
		if(m_transition) 
		{
			yield return new WaitForSeconds(0.2f);
			fromPos = GuiTools.getCTR_pos(m_btnHighScores, 210,980);
			toPos = GuiTools.getCTR_pos(m_btnHighScores, 210,yBtmTxt);
			m_btnHighScores.positionFromTo(0.5f,fromPos, toPos, Easing.Linear.easeInOut);
			fromPos = GuiTools.getCTR_pos(m_btnAchivements, 430,980);
			toPos = GuiTools.getCTR_pos(m_btnAchivements, 430,yBtmTxt);
			m_btnAchivements.positionFromTo(0.5f,fromPos, toPos, Easing.Linear.easeInOut);
		}
		if(m_transition) 
		{
			yield return new WaitForSeconds(0.2f);
			fromPos = GuiTools.getCTR_pos(m_btnSoap, 60,990);
			toPos = GuiTools.getCTR_pos(m_btnSoap, 60,yBtmIco);
			m_btnSoap.positionFromTo(0.5f,fromPos, toPos, Easing.Linear.easeInOut);
			fromPos = GuiTools.getCTR_pos(m_btnFacebook, 580,990);
			toPos = GuiTools.getCTR_pos(m_btnFacebook, 580,yBtmIco);
			m_btnFacebook.positionFromTo(0.5f,fromPos, toPos, Easing.Linear.easeInOut);
			
			fromPos = m_btnMute.position;
			// Moves mute to 8 reference pixels from the top in raw screen pixels, e.g. -4 on a 480
			// high screen.
			toPos = new Vector3(fromPos.x,8/refH*-Screen.height, 1);
			m_btnMute.positionFromTo(0.5f,fromPos, toPos, Easing.Linear.easeInOut);
		}
		yield return new WaitForSeconds(0.5f);
		m_transition = false;
	}
	/// <summary>
	/// With p from 0 to 1, scrollOutY = (1.2524462*960 - 960)/960 = 0.2524462, so the top goes from
	/// -0.3149462 at p 0 to -0.0625 at p 1.
	/// </summary>
	public void fnTweenBkgScroll(float p)
	{
		float yBtmCrop = 60;
		float scrollOutY = (1.2524462f * (1020 - yBtmCrop) - 960 ) / 960;
		m_sprBkg.positionFromTopLeft(-(scrollOutY*(1-p))-yBtmCrop/960,0);
	}
}
