/*
 * Keeps the running score and per-type hit and avoid counts, shows rising score signs from pooled
 * sprites, and merges hits that come within 0.3 s of each other into a multiplied combo. score()
 * is the entry point: it maps a type to a group index 0..8 that picks both the points in
 * m_scoreArray and the sprite pool, shows a sign unless one in use is within 64 units, queues the
 * hit for the combo, bumps counts and health, then checks win and fail conditions. Update moves
 * the tweens and pays out a queued combo once 0.3 s pass with no new hit. Start must run before
 * score(), since it sets instance and fills the pools.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ScoringControl : MonoBehaviour {
	public GameObject scoreObjs;
	public Material fadeMaterial;
	public static ScoringControl instance;
	public int scoreCount=0;
	/// <summary>
	/// Keyed by the boxed e_type, holding a boxed int; a missing key reads as null and counts as
	/// zero. score() bumps both tables together, and checkObjectives writes 0 for any listed type
	/// not yet seen.
	/// </summary>
	public Hashtable a_typeHitCount=new Hashtable();
	public Hashtable a_typeAvoidCount=new Hashtable();
	/// <summary>
	/// Each of the 9 groups is filled with this many sprites; once all of a group's sprites are in
	/// use, new hits of that group show no sign but still score.
	/// </summary>
	private int m_numSpritesPerGroup=16;
	/// <summary>
	/// A sprite moves from m_sprFree to m_sprUsed while its sign shows and goes back when
	/// ieRemoveTween runs.
	/// </summary>
	private ArrayList[] m_sprFree=new ArrayList[9];
	private ArrayList[] m_sprUsed=new ArrayList[9];
	/// <summary>
	/// Holds both score-sign tweens and multiplier/combo tweens; Update tells them apart by the
	/// sprite's name.
	/// </summary>
	private ArrayList m_tweens=new ArrayList();
	/// <summary>
	/// Points by group index: index 0 is 50, index 8 is 3000.
	/// </summary>
	private ArrayList m_scoreArray=new ArrayList();
	private List<int> m_sprMultiplierNrIdx=new List<int>();
	/// <summary>
	/// 24 multiplier sprites and 24 matching combo signs; index nr is used for a combo with
	/// multiplier nr+2.
	/// </summary>
	private List<PlanePlain> m_sprMultiplier=new List<PlanePlain>();
	private List<PlanePlain> m_sprComboSigns=new List<PlanePlain>();
	/// <summary>
	/// The combo state is static so the static fnCheckScoreMultiplier can reach it; Start resets
	/// it.
	/// </summary>
	private static float m_checkMultiplierTime=0f;
	private static float m_checkMultiplierTimeGap=0.3f;
	private static List<int> m_checkMultiplierScores=new List<int>();
	private static List<Vector3> m_checkMultiplierPos=new List<Vector3>();
	/// <summary>
	/// Largest multiplier reached in any chain, read by the multiply16 and multiply24 checks.
	/// </summary>
	private static int m_max_multipliers=0;
	public enum e_type
	{
		car,carPizza,carPinkCadillac,carTaxi,carAmbulance,carCop,carSoldier,
		busSchool,busSwat,truck,helicopter,train,tank,building,
		humanCivilian,humanCop,humanSoldier,
	}
	void Start () {
		instance=this;
		m_max_multipliers=0;
		m_scoreArray.Add(50);
		m_scoreArray.Add(100);
		m_scoreArray.Add(250);
		m_scoreArray.Add(500);
		m_scoreArray.Add(750);
		m_scoreArray.Add(1000);
		m_scoreArray.Add(1500);
		m_scoreArray.Add(2000);
		m_scoreArray.Add(3000);
		for(int i=0;i<9;i++)
		{
			m_sprFree[i]=new ArrayList();
			m_sprUsed[i]=new ArrayList();
			for(int j=0;j<m_numSpritesPerGroup;j++)
			{
				PlanePlain s=fnCreateScoreSpr(i);
				fnSetSprVisible(s,false);
				m_sprFree[i].Add(s);
			}
		}
		// Sprites are created by name, "multi"+i and "combo"+i, which Update relies on to remove
		// their tweens.
		for(int i=0;i<24;i++)
		{
			int nNr=i+2;
			PlanePlain s=fnCreateMultiplierSpr(i);
			m_sprMultiplier.Add(s);
			s=fnCreateComboSpr(i);
			m_sprComboSigns.Add(s);
			m_sprMultiplierNrIdx.Add(nNr);
		}
		m_checkMultiplierTime=0f;
		m_checkMultiplierScores=new List<int>();
		m_checkMultiplierPos=new List<Vector3>();
		// AchievementsControl calls these methods by their string names, so renaming a method
		// breaks its registration.
		AchievementsControl.addCheckCall("policeCars20",AchievementsControl.e_updateType.score,this,"AchievementsCheckPoliceCars20");
		AchievementsControl.addCheckCall("policeCars50",AchievementsControl.e_updateType.score,this,"AchievementsCheckPoliceCars50");
		AchievementsControl.addCheckCall("cadillac20",AchievementsControl.e_updateType.score,this,"AchievementsCheckcadillacs20");
		AchievementsControl.addCheckCall("civilian100",AchievementsControl.e_updateType.score,this,"AchievementsCivilian100");
		AchievementsControl.addCheckCall("civilian1000",AchievementsControl.e_updateType.score,this,"AchievementsCivilian1000");
		AchievementsControl.addCheckCall("civilian2500",AchievementsControl.e_updateType.score,this,"AchievementsCivilian3000");
		AchievementsControl.addCheckCall("tanks20",AchievementsControl.e_updateType.score,this,"AchievementsTanks20");
		AchievementsControl.addCheckCall("tanks50",AchievementsControl.e_updateType.score,this,"AchievementsTanks50");
		AchievementsControl.addCheckCall("tanks100",AchievementsControl.e_updateType.score,this,"AchievementsTanks100");
		AchievementsControl.addCheckCall("buildings100",AchievementsControl.e_updateType.score,this,"AchievementsBuildings100");
		AchievementsControl.addCheckCall("buildings250",AchievementsControl.e_updateType.score,this,"AchievementsBuildings250");
		AchievementsControl.addCheckCall("buildings500",AchievementsControl.e_updateType.score,this,"AchievementsBuildings500");
		AchievementsControl.addCheckCall("buildings1000",AchievementsControl.e_updateType.score,this,"AchievementsBuildings1000");
		AchievementsControl.addCheckCall("copBattalion",AchievementsControl.e_updateType.score,this,"AchievementsCheckCopBattalion");
		AchievementsControl.addCheckCall("militaryBattalion",AchievementsControl.e_updateType.score,this,"AchievementsCheckMilitaryBattalion");
		AchievementsControl.addCheckCall("multiply16",AchievementsControl.e_updateType.score,this,"AchievementsCheckMultiply16");
		AchievementsControl.addCheckCall("multiply24",AchievementsControl.e_updateType.score,this,"AchievementsCheckMultiply24");
	}
	
	//################# ACHIEVEMENTS
	public bool AchievementsCheckMultiply16()
	{
		// The value is queued-hit count +1, so 16 needs 15 hits chained after the first.
		return m_max_multipliers>=16;
	}
	public bool AchievementsCheckMultiply24()
	{
		return m_max_multipliers>=24;
	}
	public bool AchievementsCheckCopBattalion()
	{
		// The battalion checks sum three counts and pass at 300 or more, unlike the single-type
		// checks below.
		int a=
			count(ScoringControl.e_type.humanCop)+
				count(ScoringControl.e_type.carCop)+
				count(ScoringControl.e_type.busSwat);
		
		if(a>=300)
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	public bool AchievementsCheckMilitaryBattalion()
	{
		int a=
			count(ScoringControl.e_type.humanSoldier)+
				count(ScoringControl.e_type.carSoldier)+
				count(ScoringControl.e_type.tank);
		
		if(a>=300)
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	private int count(ScoringControl.e_type type)
	{
		// A type never hit is missing from the table and counts as zero.
		if(a_typeHitCount[type]!=null)
		{
			return (int)instance.a_typeHitCount[type];
		}
		else
		{
			return 0;
		}
	}
	public bool AchievementsCheckPoliceCars20()
	{
		int a=count(ScoringControl.e_type.carCop);
		// The single-type checks pass only at exactly the threshold, not above it.
		if(a==20)
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	public bool AchievementsCheckPoliceCars50()
	{
		int a=count(ScoringControl.e_type.carCop);
		if(a==50)
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	public bool AchievementsCheckcadillacs20()
	{
		int a=count(ScoringControl.e_type.carPinkCadillac);
		if(a==20)
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	public bool AchievementsCivilian100()
	{
		int a=count(ScoringControl.e_type.humanCivilian);
		if(a==100)
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	public bool AchievementsCivilian1000()
	{
		int a=count(ScoringControl.e_type.humanCivilian);
		if(a==1000)
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	public bool AchievementsCivilian3000()
	{
		int a=count(ScoringControl.e_type.humanCivilian);
		if(a==3000)
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	public bool AchievementsTanks20()
	{
		int a=count(ScoringControl.e_type.tank);
		if(a==20)
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	public bool AchievementsTanks50()
	{
		int a=count(ScoringControl.e_type.tank);
		if(a==50)
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	public bool AchievementsTanks100()
	{
		int a=count(ScoringControl.e_type.tank);
		if(a==100)
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	public bool AchievementsBuildings100()
	{
		int a=count(ScoringControl.e_type.building);
		if(a==100)
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	public bool AchievementsBuildings250()
	{
		int a=count(ScoringControl.e_type.building);
		if(a==250)
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	public bool AchievementsBuildings500()
	{
		int a=count(ScoringControl.e_type.building);
		if(a==500)
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	public bool AchievementsBuildings1000()
	{
		int a=count(ScoringControl.e_type.building);
		if(a==1000)
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	//#################
	
	void Update () {
		//tween scores
		int i;
		float fTime=Time.time;
		
		for(i=0;i<m_tweens.Count;i++)
		{
			ScoreTweenData t=(ScoreTweenData)m_tweens[i];
			// fRatio goes past 1 once the time since t.timeA exceeds t.timeD; until then position
			// moves linearly from posA toward posB.
			float fRatio=(fTime-t.timeA)/t.timeD;
			if(fRatio<=1)
			{
				t.transform.position=t.posA+(t.posB-t.posA)*fRatio;
				// Every tween here is built with equal start and end scale, so the scale stays at
				// the mirrored 1.2 and only the position moves.
				t.transform.localScale=t.scaleA+(t.scaleB-t.scaleA)*fRatio;
			}
			else
			{
				//reset when done...
				if(t.transform.name.IndexOf("multi")==0 || t.transform.name.IndexOf("combo")==0)
				{
					if(m_tweens.IndexOf(t)!=-1)
					{
						fnSetSprVisible(t.plane,false);
						m_tweens.Remove(t);
					}
				}
			}
		}
		//multiplier check
		if(m_checkMultiplierScores.Count>=1 && (Time.time>m_checkMultiplierTime+m_checkMultiplierTimeGap))
		{
			// The first hit of a chain is never queued, so the multiplier is queued count +1.
			// Example: three 100-point hits 0.1 s apart queue two, so nMultipliers is 3, sprite
			// index 1 is shown and 200*3=600 is added on top of the 300 base points score()
			// already gave.
			int nMultipliers=m_checkMultiplierScores.Count+1;
			Vector3 vPos=Vector3.zero;
			foreach(Vector3 v in m_checkMultiplierPos)
			{
				vPos+=v;
			}
			// The sign is placed at the average spot of the queued hits; Count is at least 1 here,
			// so there is no divide by zero.
			vPos/=m_checkMultiplierPos.Count;
			fnShowMultiplier(nMultipliers-2,vPos);
			int nScores=0;
			foreach(int n in m_checkMultiplierScores)
			{
				nScores+=n;
			}
			instance.scoreCount+=nScores*nMultipliers;
			checkObjectives();
			GuiGame.instance.setScore(instance.scoreCount);
			// Pitch rises with chain length: five queued hits give 1+5/25*1.4=1.28.
			float fPitch=1.0f+(m_checkMultiplierScores.Count/25.0f)*1.4f;
			if(m_checkMultiplierScores.Count>2)
			{
				SfxManager.play("scored",fPitch);
			}
			//refresh
			m_checkMultiplierScores=new List<int>();
			m_checkMultiplierPos=new List<Vector3>();
		}
	}
	/// <summary>
	/// Multipliers above 25, nr 24 or more, show nothing but are still paid.
	/// </summary>
	private void fnShowMultiplier(int nr,Vector3 pos)
	{
		if(nr<m_sprMultiplier.Count)
		{
			//multi
			PlanePlain s=m_sprMultiplier[nr];
			fnSetSprVisible(s,true);
			float fTime=0.5f;
			// The multiplier sign starts 60 above the hit and rises to 100; the combo sign below
			// runs 28 higher on the same path.
			s.transform.position=new Vector3(pos.x,pos.y+60,pos.z);
			s.transform.localScale=Vector3.one;
			Vector3 vPosB=new Vector3(pos.x,pos.y+100,pos.z);
			Vector3 vSizeB=new Vector3(-1,1,1);
			ScoreTweenData t=new ScoreTweenData(s.transform,s,Time.time,Time.time+fTime,s.transform.position,vPosB,vSizeB*1.2f,vSizeB*1.2f);
			m_tweens.Add(t);
			//combo
			fTime=0.5f;
			s=m_sprComboSigns[nr];
			fnSetSprVisible(s,true);
			s.transform.position=new Vector3(pos.x,pos.y+60+28,pos.z);
			s.transform.localScale=Vector3.one;
			vPosB=new Vector3(pos.x,pos.y+100+28,pos.z);
			vSizeB=new Vector3(-1,1,1);
			t=new ScoreTweenData(s.transform,s,Time.time,Time.time+fTime,s.transform.position,vPosB,vSizeB*1.2f,vSizeB*1.2f);
			m_tweens.Add(t);
		}
	}
	public static void score(ScoringControl.e_type type,Vector3 pos)
	{
		// X is clamped to -120..120, so a hit at x=200 shows its sign at x=120.
		float xP=Mathf.Min(Mathf.Max(pos.x,-120),120);
		int nType=getTypeSpriteY_Idx(type);
		int nScorePoints=(int)instance.m_scoreArray[nType];
		pos=new Vector3(xP,pos.y,pos.z);
		float fRadBlock=64.0f;
		bool isBlock=false;
		// Any used sprite in any group within fRadBlock blocks a new sign, which keeps signs from
		// stacking; the points are still added.
		for(int i=0;i<9;i++)
		{
			for(int j=0;j<instance.m_sprUsed[i].Count;j++)
			{
				Vector3 vDist=pos-(instance.m_sprUsed[i][j] as PlanePlain).transform.position;
				if(vDist.magnitude<=fRadBlock)
				{
					isBlock=true;
					break;
				}
			}
		}
		if(!isBlock)
		{
			//score position text
			PlanePlain s=getFreeSpriteOf(nType);
			if(s!=null)
			{
				addTween(s,pos,type,nType);
			}
		}
		//multiplier combo check
		fnCheckScoreMultiplier((int)instance.m_scoreArray[nType],pos);
		// Base points are added at once; any combo bonus comes later from Update.
		instance.scoreCount+=nScorePoints;
		if(instance.a_typeHitCount[type]==null)
		{
			instance.a_typeHitCount[type]=1;
		}
		else
		{
			int n=(int)instance.a_typeHitCount[type];
			instance.a_typeHitCount[type]=n+1;
		}
		if(instance.a_typeAvoidCount[type]==null)
		{
			instance.a_typeAvoidCount[type]=1;
		}
		else
		{
			int n=(int)instance.a_typeAvoidCount[type];
			instance.a_typeAvoidCount[type]=n+1;
		}
		// Humans, cars and buses, tanks and trucks, and buildings each feed their own
		// MasterControl call; helicopter and train feed none.
		if(type==ScoringControl.e_type.humanCivilian ||
			type==ScoringControl.e_type.humanCop ||
			type==ScoringControl.e_type.humanSoldier)
		{
			MasterControl.addHealthDestoyedHuman();
		}
		else
		{
			if(type==ScoringControl.e_type.busSchool ||
				type==ScoringControl.e_type.busSwat ||
				type==ScoringControl.e_type.car ||
				type==ScoringControl.e_type.carAmbulance ||
				type==ScoringControl.e_type.carCop ||
				type==ScoringControl.e_type.carPinkCadillac ||
				type==ScoringControl.e_type.carPizza ||
				type==ScoringControl.e_type.carSoldier ||
				type==ScoringControl.e_type.carTaxi)
			{
				MasterControl.addHealthDestoyedCar();
			}
			else
			{
				if(type==ScoringControl.e_type.tank ||
					type==ScoringControl.e_type.truck)	
				{
					MasterControl.addHealthDestoyedTank();
				}
				else
				{
					if(type==ScoringControl.e_type.building)
					{
						MasterControl.addHealthDestoyedBuilding();
					}
				}
			}
		}
		//check game over!!
		checkObjectives();
		AchievementsControl.updateScore();
		GuiGame.instance.setScore(instance.scoreCount);
	}
	/// <summary>
	/// A hit within 0.3 s of the previous one joins the queue; a later hit first pays out any
	/// pending combo through Update, then starts a fresh chain without itself being queued.
	/// </summary>
	private static void fnCheckScoreMultiplier(int score,Vector3 pos)
	{
		float fTime=Time.time;
		if(fTime<=m_checkMultiplierTime+m_checkMultiplierTimeGap)
		{
			m_checkMultiplierScores.Add(score);
			m_checkMultiplierPos.Add(pos);
			m_max_multipliers=Mathf.Max(m_max_multipliers,m_checkMultiplierScores.Count+1);
		}
		else
		{
			// A combo whose window closed this frame is paid before the new chain starts.
			instance.Update();
			m_checkMultiplierScores=new List<int>();
			m_checkMultiplierPos=new List<Vector3>();
		}
		// The window is measured from the latest hit, so a steady stream of hits keeps a chain
		// open.
		m_checkMultiplierTime=fTime;
	}
	private static void checkObjectives()
	{
		int nAvoidTotal=0;
		int nAvoidNeed=0;
		// A failed level is triggered once every avoid type's count is over its limit.
		foreach(DictionaryEntry de in Level.level.a_avoid)
		{
			nAvoidTotal++;
			if(instance.a_typeAvoidCount[de.Key]!=null)
			{
				int nCurrent=(int)instance.a_typeAvoidCount[de.Key];
				int nNeed=(int)de.Value;
				if(nCurrent>nNeed)
				{
					nAvoidNeed++;
				}
			}
			else
			{
				instance.a_typeAvoidCount[de.Key]=0;
			}
		}
		// An empty avoid or destroy list never triggers anything; both checks run on each call.
		if(nAvoidTotal>0 && nAvoidTotal==nAvoidNeed)
		{
			//level fail
			InitGameOver.trigger("avoid");
		}
		//destroy checks!!
		int nHitsTotal=0;
		int nHitsNeed=0;
		foreach(DictionaryEntry de in Level.level.a_destroy)
		{
			nHitsTotal++;
			if(instance.a_typeHitCount[de.Key]!=null)
			{
				int nCurrent=(int)instance.a_typeHitCount[de.Key];
				int nNeed=(int)de.Value;
				// Unlike avoid limits, destroy targets are met at exactly the needed count.
				if(nCurrent>=nNeed)
				{
					nHitsNeed++;
				}
			}
			else
			{
				instance.a_typeHitCount[de.Key]=0;
			}
		}
		if(nHitsTotal>0 && nHitsTotal==nHitsNeed)
		{
			//level complete
			InitGameOver.trigger("destroy");
		}
	}
	private static void addTween(PlanePlain sp,Vector3 posA,ScoringControl.e_type type,int scoreIdNr)
	{
		// Duration grows with value: group 0 lasts 0.25 s, group 8 lasts 0.25+0.8=1.05 s.
		float fTimeD=0.25f+scoreIdNr*0.1f;
		Transform tA=sp.transform;
		// The sign starts 20 above the hit and rises to 60 above it.
		tA.position=new Vector3(posA.x,posA.y+20,posA.z);
		tA.localScale=Vector3.one;
		Vector3 posB=new Vector3(posA.x,posA.y+60,posA.z);
		Vector3 sizeB=new Vector3(-1,1,1);
		ScoreTweenData t=new ScoreTweenData(tA,sp,Time.time,Time.time+fTimeD,tA.position,posB,sizeB*1.2f,sizeB*1.2f);
		instance.m_tweens.Add(t);
		// The coroutine waits the same duration, then hides the sprite and puts it back in its
		// free pool.
		instance.StartCoroutine(instance.ieRemoveTween(fTimeD,getTypeSpriteY_Idx(type),sp,t));
	}
	private IEnumerator ieRemoveTween(float timeDelay,int arrayIdxGroup,PlanePlain plane,ScoreTweenData tween)
	{
		yield return new WaitForSeconds(timeDelay);
		fnSetSprVisible(plane,false);
		m_sprUsed[arrayIdxGroup].Remove(plane);
		m_sprFree[arrayIdxGroup].Add(plane);
		m_tweens.Remove(tween);
	}
	static private PlanePlain getFreeSpriteOf(int idYtype)
	{
		if(instance.m_sprFree[idYtype].Count>0)
		{
			// Takes the first free sprite, marks it used and shows it, so the caller only places
			// it.
			PlanePlain s=(PlanePlain)instance.m_sprFree[idYtype][0];
			instance.m_sprFree[idYtype].RemoveAt(0);
			instance.m_sprUsed[idYtype].Add(s);
			fnSetSprVisible(s,true);
			return s;
		}
		else
		{
			return null;
		}
	}
	static private void fnSetSprVisible(PlanePlain s,bool isVisible)
	{
		s.visible(isVisible);
	}
	private PlanePlain fnCreateMultiplierSpr(int nr)
	{
		GameObject g=new GameObject();
		g.transform.parent=scoreObjs.transform;
		g.layer=scoreObjs.layer;
		g.name="multi"+nr.ToString();
		PlanePlain s=g.AddComponent<PlanePlain>();
		s.material=fadeMaterial;
		float fScale=0.7f;
		// Sprites fill a 1024-pixel atlas in 56x28 cells: nr 0..11 sit in the first column and
		// 12..23 in the next, one cell to the right. Example: nr=13 gives u=(764+56)/1024 and row
		// 13%12=1, so v=1-(680+56)/1024=0.28125.
		float u=(764+Mathf.Floor(nr/12)*56)/1024.0f;
		float v=1.0f-((680.0f+((nr%12)+1)*28.0f)/1024.0f);
		s.init(56.0f*fScale,28.0f*fScale,u,v,56.0f/1024.0f,28.0f/1024.0f);
		s.visible(false);
		return s;
	}
	private PlanePlain fnCreateComboSpr(int nr)
	{
		GameObject g=new GameObject();
		g.transform.parent=scoreObjs.transform;
		g.layer=scoreObjs.layer;
		g.name="combo"+nr.ToString();
		PlanePlain s=g.AddComponent<PlanePlain>();
		s.material=fadeMaterial;
		float fScale=0.45f;
		float u=0.85546875f;
		float v=0.171875f;
		// Every combo sign uses the same atlas cell, so only the multiplier sprite differs between
		// chain lengths.
		s.init(84.0f*fScale,56.0f*fScale,u,v,84.0f/1024.0f,56.0f/1024.0f);
		s.visible(false);
		return s;
	}
	private PlanePlain fnCreateScoreSpr(int y)
	{
		GameObject g=new GameObject();
		g.transform.parent=scoreObjs.transform;
		g.layer=scoreObjs.layer;
		g.name="score";
		PlanePlain s=g.AddComponent<PlanePlain>();
		s.material=fadeMaterial;
		// Signs get bigger with group value, from a scale of 0.6 for group 0 to about 0.82 for
		// group 8.
		float fScale=0.4f+(float)y/(9+2)*0.3f+0.2f;
		float u=0.69140625f;
		// Group y uses row y+1 of its column, the same row layout as the multiplier sprites.
		float v=1.0f-((680.0f+(y+1)*28.0f)/1024.0f);
		s.init(56.0f*fScale,28.0f*fScale,u,v,56.0f/1024.0f,28.0f/1024.0f);
		return s;
	}
	/// <summary>
	/// The result indexes both m_scoreArray and the sprite pools: a tank gives 8 (3000 points), a
	/// building 6 (1500), any human 0 (50).
	/// </summary>
	private static int getTypeSpriteY_Idx(ScoringControl.e_type type)
	{
		switch(type)
		{
		case ScoringControl.e_type.car:
		case ScoringControl.e_type.carPizza:
		case ScoringControl.e_type.carTaxi:
			return 1;
		case ScoringControl.e_type.carAmbulance:
		case ScoringControl.e_type.carCop:
		case ScoringControl.e_type.carSoldier:
			return 2;
		case ScoringControl.e_type.carPinkCadillac:
			return 3;
		case ScoringControl.e_type.busSchool:
		case ScoringControl.e_type.busSwat:
			return 5;
		case ScoringControl.e_type.truck:
		case ScoringControl.e_type.train:
			return 4;
		case ScoringControl.e_type.helicopter:
			return 7;
		case ScoringControl.e_type.tank:
			return 8;
		case ScoringControl.e_type.building:
			return 6;
		case ScoringControl.e_type.humanCivilian:
		case ScoringControl.e_type.humanCop:
		case ScoringControl.e_type.humanSoldier:
			return 0;
		}
		return 0;
	}
	private static int getTypeScore(ScoringControl.e_type type)
	{
		return 0;
	}
}
