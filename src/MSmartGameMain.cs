/*
 * Runs a mission-mode game on top of SmartGameMain, scoring the player against one mission record
 * read from the database. Start reads that record's reward, comment, criteria and tip pages, fills
 * the reward and mission labels, and hides the tip, result, clear and failed panels it finds by
 * scene path. The '/'-split criteria string drives the rest. Its first field picks the mission
 * kind (coin, rank, hit or steel, where the "End" variants finish the game as soon as the target
 * is met), and its second field is the target. AnswerCoin, SteelCoin, HitUpdate and clearMunje
 * update counters and the mission label, and checkMissionClear compares those counters with the
 * target. showResult then chains timed callbacks through hideResult into MissionResult, which
 * records pass or fail and the reward once before sending user info.
 */
using UnityEngine;
using System.Collections;
using UnityScript.Lang;

[System.Serializable]

public class MSmartGameMain : SmartGameMain

{
	/// <summary>
	/// MissionResult parses this label's text back as the experience to add, so it must hold an
	/// integer string; the points label works the same way.
	/// </summary>
	public UILabel m_ExpLabel;
	public UILabel m_PointLabel;
	/// <summary>
	/// Atlas for tip images, except the four tip sprite names that Start and OnMissionTipNextClick
	/// take from the language-pack atlas.
	/// </summary>
	public UIAtlas m_MissionAtlas;
	
	private GameObject m_TipDlg;
	private UISprite m_I_TipImage;
	private UILabel m_L_TipTitle;
	private UILabel m_L_TipDesc;
	private UILabel m_L_TipNext;
	private UILabel m_L_TipNextShadow;
	/// <summary>
	/// Tip pages from the mission's mis_type field split on '|'; each page is "spriteName^texts",
	/// with per-language texts separated by ':'.
	/// </summary>
	private string[] m_Tips;
	/// <summary>
	/// Index of the next tip page to show; page 0 is filled in Start, so this starts at 1.
	/// </summary>
	private int m_TipsNo;
	private GameObject m_MissionText;
	private UILabel m_MissionText_ExText;
	private ArrayList m_MisssionList;
	private int m_MissionNo;
	/// <summary>
	/// Mission criteria split on '/': [0] is the mission kind, [1] is the target as an integer
	/// string.
	/// </summary>
	private string[] m_Criteria;
	private int m_MissionExp;
	private int m_MissionPoint;
	private Hashtable myMission;
	private GameObject m_Mission_Img;
	private GameObject m_MissionBG;
		
	private GameObject missionClearUI;
	private GameObject missionFailedUI;
	
	/// <summary>
	/// Mission outcome read by MissionResult; set by checkMissionClear in clearMunje, by the "End"
	/// triggers and by showResult.
	/// </summary>
	private bool   isClear;
	private string userid;
	private string myNick;
	private string hitAI_Nick;
	private int    hitCount;
	public int     steelCoinNo = 0;
	/// <summary>
	/// Counts AI cars given a starting coin in SetupCar, so no more are handed out than the steal
	/// target.
	/// </summary>
	private int    aiCoin;
	private int    setupCnt;
	public int     myMissionCoinNo = 0;
	/// <summary>
	/// Time.time of the last counted hit; HitUpdate ignores hits within 3 seconds of it.
	/// </summary>
	public float   lastMissionHitTime;
	/// <summary>
	/// Makes MissionResult record the outcome and send user info only once, even if it runs again.
	/// </summary>
	private bool sended = false;
	
	public override void Awake()
	{
		base.Awake();
	}
	
	public override void Start() {
		base.Start();
		sharedData.setData("prevLevel","MSmart");
		
		m_MissionText = GameObject.Find("/InGameUI (2D)/UI Camera/Panel - Game UI/Anchor - TopLeft/MissionText");
		if (!m_MissionText) SMDebug.LogWarning("m_MissionText(/InGameUI (2D)/UI Camera/Panel - Game UI/Anchor - TopLeft/MissionText) not exist!");
		
		Vector3 pos = new Vector3(0, 0, 0);
		pos.x = 90;
		// Places the mission text under the pause button. For example, with a pause button scale y
		// of 40, y = -20 - 12 = -32, and after the offset the local position is (30, -112, -50).
		pos.y += -pauseBtn.transform.localScale.y*0.5f-12;
		pos.z = -50;
		m_MissionText.transform.localPosition = pos + new Vector3(-60, -80, 0);
		m_MissionText.transform.localScale = new Vector3(32, 32, 1);
		
		m_MisssionList = database.GetMissionList();
		m_MissionNo = (int)sharedData.getData("MissionNo");
		userid = (string)sharedData.getData("Name");
		Hashtable curUser = (Hashtable)database.GetUserInfo(userid)[0];
		
		// The user's "mission" field is space-separated, and its first token is the
		// cleared-mission number; a value above the current number means this mission was cleared
		// before.
		int cleardMissionNo = UnityBuiltins.parseInt( ((string)curUser["mission"]).Split(" "[0])[0] );
		// An out-of-range number is only logged, and the list index on the next statement then
		// fails.
		if(m_MissionNo<1 || m_MissionNo>m_MisssionList.Count)
			SMDebug.LogError("Wrong MissionNo "+m_MissionNo);
		
		myMission = m_MisssionList[ m_MissionNo-1 ] as Hashtable;
		// The reward has the form "first/repeat", each part "points:exp". For example,
		// "100:50/20:10" replayed after clearing further gives 20 points and 10 exp.
		string[] splitArr = ( (string)myMission["reward"] ).Split("/"[0]);
		string[] rewardArr1 = splitArr[0].Split(":"[0]);
		string[] rewardArr2 = splitArr[1].Split(":"[0]);
		
		if(cleardMissionNo>m_MissionNo) //이전에 클리어된 미션이면 
		{
			m_PointLabel.text = rewardArr2[0];// 미션 클리어회수에 따른 보상
			m_ExpLabel.text = rewardArr2[1];
		}
		else
		{	
			m_PointLabel.text = rewardArr1[0]; //처음 미션 성공보상
			m_ExpLabel.text = rewardArr1[1];
		}
		SMDebug.Log(string.Format("Mission Reward Set {0}/{1}",m_PointLabel.text,m_ExpLabel.text));
		
		// The comment holds per-language texts separated by ':', picked by the numeric value of
		// the current language.
		string targetText = ( (string)myMission["comment"] ).Split(":"[0])[(int)ChangeLanguagePack.language];
		m_MissionText_ExText = (UILabel)m_MissionText.GetComponent(typeof(UILabel));
		m_MissionText_ExText.text = targetText;
		
		m_Criteria = (  (string)myMission["criteria"] ).Split("/"[0]);
		
		GameObject tempCar = GameObject.Find("TempCar");
		if(tempCar!=null) Destroy(tempCar);

		m_Mission_Img = GameObject.Find("/InGameUI (2D)/UI Camera/Panel - Game UI/Anchor - Center/Mission_img");
		if (m_Mission_Img) m_Mission_Img.active = false;
		else SMDebug.LogWarning("m_Mission_Img(/InGameUI (2D)/UI Camera/Panel - Game UI/Anchor - Center/Mission_img) not exist!");	
		
		m_MissionBG = GameObject.Find("/InGameUI (2D)/UI Camera/Panel - Game UI/Anchor - TopLeft/MissionBG");
		if (!m_MissionBG) SMDebug.LogWarning("m_MissionBG(/InGameUI (2D)/UI Camera/Panel - Game UI/Anchor - TopLeft/MissionBG) not exist!");
		
		pos = m_MissionText.transform.localPosition;
		m_MissionBG.transform.localPosition = pos + new Vector3(80, -3, 100);
		
		m_ResultWinner = GameObject.Find("/InGameUI (2D)/UI Camera/Panel - Game UI/Anchor - Center/result_clear");
		if (m_ResultWinner) m_ResultWinner.active = false;
		else SMDebug.LogWarning("m_ResultWinner(/InGameUI (2D)/UI Camera/Panel - Game UI/Anchor - Center/result_clear) not exist!");	
		
		m_ResultRaceOver = GameObject.Find("/InGameUI (2D)/UI Camera/Panel - Game UI/Anchor - Center/result_failed");
		if (m_ResultRaceOver) m_ResultRaceOver.active = false;
		else SMDebug.LogWarning("m_ResultRaceOver(/InGameUI (2D)/UI Camera/Panel - Game UI/Anchor - Center/result_failed) not exist!");	
		
		
		// An empty mis_type yields a single empty page; tip setup is then skipped, and
		// CamStartViewFire starts the mission without the guide.
		m_Tips = ( (string)myMission["mis_type"]).Split("|"[0]);
		
		GameObject tempGameObject;
		
		if (m_Tips[0].Length>0)
		{
			// GameObject.Find only returns active objects, so these lookups must run before the
			// tip dialog is deactivated below.
			tempGameObject = GameObject.Find("/UI_Root_2D/Camera/Anchor/ScreenCenter/Offset_Tip/Tip/TipImage/Sprite");
			if (tempGameObject) m_I_TipImage =(UISprite)tempGameObject.GetComponent(typeof(UISprite)); 
			else SMDebug.LogWarning("(/UI_Root_2D/Camera/Anchor/ScreenCenter/Offset_Tip/Tip/TipImage/Sprite) not exist!");
			
			tempGameObject = GameObject.Find("/UI_Root_2D/Camera/Anchor/ScreenCenter/Offset_Tip/Text_Title");
			if (tempGameObject) m_L_TipTitle = (UILabel)tempGameObject.GetComponent(typeof(UILabel));
			else SMDebug.LogWarning("(/UI_Root_2D/Camera/Anchor/ScreenCenter/Offset_Tip/Text_Title) not exist!");

			tempGameObject = GameObject.Find("/UI_Root_2D/Camera/Anchor/ScreenCenter/Offset_Tip/Text_Desc");
			if (tempGameObject) m_L_TipDesc = (UILabel)tempGameObject.GetComponent(typeof(UILabel));
			else SMDebug.LogWarning("(/UI_Root_2D/Camera/Anchor/ScreenCenter/Offset_Tip/Text_Desc) not exist!");

			tempGameObject = GameObject.Find("/UI_Root_2D/Camera/Anchor/ScreenCenter/Offset_Tip/Btn_OK/Label");
			if (tempGameObject) m_L_TipNext = (UILabel)tempGameObject.GetComponent(typeof(UILabel));
			else SMDebug.LogWarning("(/UI_Root_2D/Camera/Anchor/ScreenCenter/Offset_Tip/Btn_OK/Label) not exist!");
			
			tempGameObject = GameObject.Find("/UI_Root_2D/Camera/Anchor/ScreenCenter/Offset_Tip/Btn_OK/Label_Shadow");
			if (tempGameObject) m_L_TipNextShadow = (UILabel)tempGameObject.GetComponent(typeof(UILabel));
			else SMDebug.LogWarning("(/UI_Root_2D/Camera/Anchor/ScreenCenter/Offset_Tip/Btn_OK/Label_Shadow) not exist!");
			
			string[] tmp = m_Tips[0].Split("^"[0]);
			// These four tip sprites come from the language-pack atlas; every other tip sprite
			// comes from m_MissionAtlas.
			if (tmp[0] == "tip_13" || tmp[0] == "tip_12" || tmp[0] == "tip_06" || tmp[0] == "tip_11")
				m_I_TipImage.atlas = ChangeLanguagePack.GetAtlas();
			else
				m_I_TipImage.atlas = m_MissionAtlas;
			
			m_I_TipImage.spriteName = tmp[0];
			m_I_TipImage.MakePixelPerfect();
			
			m_L_TipDesc.text = tmp[1].Split(":"[0])[(int)ChangeLanguagePack.language];
			// The button reads "next" when more pages follow and "start" when this is the only
			// page.
			if (m_Tips.Length >1)
			{
				m_L_TipNext.text = TextList.GetText((int)TextType.TIP_NEXT, ChangeLanguagePack.language);
				m_L_TipNextShadow.text = TextList.GetText((int)TextType.TIP_NEXT, ChangeLanguagePack.language);
			}
			else
			{
				m_L_TipNext.text = TextList.GetText((int)TextType.TIP_START, ChangeLanguagePack.language);
				m_L_TipNextShadow.text = TextList.GetText((int)TextType.TIP_START, ChangeLanguagePack.language);
			}
			m_TipsNo = 1;
		}
		
		m_TipDlg = GameObject.Find("/UI_Root_2D/Camera/Anchor/ScreenCenter/Offset_Tip");
		if (m_TipDlg) m_TipDlg.SetActiveRecursively(false);
		else SMDebug.LogWarning("m_TipDlg(/UI_Root_2D/Camera/Anchor/ScreenCenter/Offset_Tip) not exist!");
		
		missionClearUI = GameObject.Find("/UI_Root_2D/Camera/Anchor/ScreenCenter/Offset_Clear");
		if (missionClearUI) missionClearUI.SetActiveRecursively(false);
		else SMDebug.LogWarning("missionClearUI(/UI_Root_2D/Camera/Anchor/ScreenCenter/Offset_Clear) not exist!");
		
		missionFailedUI = GameObject.Find("/UI_Root_2D/Camera/Anchor/ScreenCenter/Offset_Failed");
		if (missionFailedUI) missionFailedUI.SetActiveRecursively(false);
		else SMDebug.LogWarning("missionFailedUI(/UI_Root_2D/Camera/Anchor/ScreenCenter/Offset_Failed) not exist!");
	}
	
	public override void SetupCar(GameObject car)
	{
		base.SetupCar(car);
		GameObject carObj=car.transform.FindChild("Car").gameObject;
		CarGameLogic carGameLogic = (CarGameLogic)carObj.GetComponent(typeof(CarGameLogic));
		
		// Reloads mission data itself instead of relying on the fields set in Start.
		m_MisssionList = database.GetMissionList();
		m_MissionNo = (int)sharedData.getData("MissionNo");
		userid = (string)sharedData.getData("Name");
		myNick = (string)sharedData.getData("NickName");

		if(m_MissionNo<1 || m_MissionNo>m_MisssionList.Count)
			SMDebug.LogError("Wrong MissionNo "+m_MissionNo);
		
		myMission = m_MisssionList[ m_MissionNo-1 ] as Hashtable;
		
		m_Criteria =  ( (string)myMission["criteria"] ).Split("/"[0]);
		
		// For hit missions the car is flagged, and the target AI nickname is looked up from the
		// user id in the first ':' field of the first '/' entry of joinAI.
		if(m_Criteria[0] == "hit" || m_Criteria[0] == "hitEnd")
		{
			carGameLogic.m_MissionHit = true;
			string joinAi = ( (string)myMission["joinAI"] );
			string[] joinAiArr = joinAi.Split("/"[0])[0].Split(":"[0]);
			Hashtable AiInfo = (Hashtable)database.GetUserInfo(joinAiArr[0])[0];
			hitAI_Nick = (string)AiInfo["nickname"];
		}
		else
			carGameLogic.m_MissionHit = false;
		
		if(m_Criteria[0] == "steelEnd" || m_Criteria[0] == "steel")
		{
			setupCnt++;
			int steelCoinNoLimit = UnityBuiltins.parseInt( m_Criteria[1] );
			// In steal missions each type-2 car gets one coin until aiCoin reaches the target. For
			// example, a target of 3 with five such cars gives coins to the first three set up.
			if(carGameLogic.m_Type == 2 && aiCoin < steelCoinNoLimit)
			{
				carGameLogic.Beads = 1;
				carGameLogic.coinParent.increaseCoin(1);
				aiCoin++;
			}
		}
	}
	
	public override void Update () 
	{
		base.Update();
		// Pressing C starts the mission directly, bypassing the tip dialog.
		if (Input.GetKeyDown("c")) {
			MissionStart();
		}
	}
	
	public override void StartCounterEnd()
	{
		base.StartCounterEnd();
		m_MissionText.active = true;
		m_MissionBG.active = true;
		pauseBtn.active = true;
		RankingBoardUpdate();
	}
	
	public override IEnumerator CamStartViewFire(Hashtable timerStruct)
	{
		Destroy( (Object)timerStruct["Timer"]);
		switchCam(1);
		// With no tip pages, the mission starts at once; otherwise WaitForGuide decides whether to
		// show the tips.
		if(m_Tips[0].Length == 0) 
			MissionStart();
		else
			WaitForGuide();
		return UnityRuntimeServices.EmptyEnumerator;
	}

	public override void WaitForGuide()
	{
		SMDebug.Log(string.Format("called WaitForGuide()"));
		// A current-mission string with more than one space-separated token, or the MissionRetry
		// flag set by restart, counts as a retry; tips appear only on a first attempt at this
		// mission.
		string[] missionInfo = database.GetCurrentMission((string)sharedData.getData("Name")).Split(" "[0]);
		bool MissionRetry = false;
		
		if(missionInfo.Length > 1)
			MissionRetry = true;
		else if(Boo.Lang.Runtime.RuntimeServices.ToBool(sharedData.getData("MissionRetry")))
			MissionRetry = true;
		
		int currentMissionNo = UnityBuiltins.parseInt(missionInfo[0]);
		if(currentMissionNo == m_MissionNo && !MissionRetry)
		{
			// Freezing time and input holds the race until OnMissionTipNextClick pages past the
			// last tip and calls MissionStart.
			Time.timeScale = 0f;
			SetBaseUI(false);
			myCarControl.readUserInput = false;
			m_TipDlg.SetActiveRecursively(true);
		}
		else
			MissionStart();
	}
	
	public override void MissionStart()
	{
		SMDebug.Log(string.Format("called MissionStart()"));
		m_MiniMap.gameObject.active = true;
		// Only a pause left by the tip guide is undone here; otherwise the dialog is left as it
		// is.
		if (Time.timeScale == 0) {
			Time.timeScale = 1.0f;
			m_TipDlg.SetActiveRecursively(false);
			SMDebug.Log(string.Format("TimeScale reset 1"));
		}	
		
		CalldGameStartCounter();
	}
	
	public override void StageClearTimerFire()
	{
		SMDebug.Log(string.Format("StageClearTimerFire() "));
	}
	
	public override void clearMunje(GameObject car)
	{
		foreach(Transform child in m_QuizBox.transform)
		{
			if(child.name.Contains("Quiz_Answer_"))
			{
				Destroy(child.gameObject);
			}
		}
			
		m_MiniMap.ClearAnswer();
		
		// On the last quiz, or once the game is over or cleared, the game ends; showResult ignores
		// its argument and judges by checkMissionClear.
		if (munjeCount == m_MunjeCountLimit-1 || m_GameOver || m_GameClear)
		{
			m_GameOver = true;
			ActiveChanceMark(0);
			ActiveCoinMark(0);
			gameClear();
			showResult(false);
			MainTextFontComponent.text = string.Empty;
			QuizTypeText.active = false;
			QuizNumber.active = false;
		}
		else
		{
			MainTextFontComponent.text = string.Empty;
			
			QuizTypeText.active = false;
			QuizNumber.active = false;
			
			if (car != null)
			{
				if (((CarGameLogic)car.GetComponent(typeof(CarGameLogic))).m_isMyCar)
				{
					hideOXV();
					m_QuizO.active = true;
					SMUtil.PlayOneTime(this.gameObject,m_CurAnswerSound, Vector3.zero, 0.2f);
					// Only the player's own correct answer re-evaluates the mission, which also
					// refreshes the label for coin missions.
					isClear = checkMissionClear();
				}
				else
				{
					hideOXV();
					m_QuizOEtc.active = true;	
					SMUtil.PlayOneTime(this.gameObject,m_CurAnswerOtherSound, Vector3.zero, 0.2f);
				}
				
				MainText.transform.localScale = new Vector3(50, 50, 1);
				string carOwner = car.transform.parent.gameObject.name;
				MainTextFontComponent.text = string.Format( ChangeLanguagePack.GetText(TextType.MESSAGE65), carOwner);
				SMUtil.Callback(this.gameObject,0.7f,"hideOXV");

				rank.CurrectAnswer( car );
			}

			// A met coinEnd mission ends the game now; otherwise a 1-second timer counts 3 ticks
			// toward MunjeClearTimerFire.
			if(m_Criteria[0]=="coinEnd" && isClear)
			{
				m_GameOver = true;
				ActiveChanceMark(0);
				ActiveCoinMark(0);
				gameClear();
				showResult( true );
			}
			else
			{
				startTimerStruct timerStruct = new startTimerStruct();
				timerStruct.TimeLeft= 3;
				timerStruct.Timer= SMUtil.MakeTimer(this.gameObject,1,"MunjeClearTimerFire",timerStruct);
			}
		}
	}
	
	public override void GameTimerFire (Hashtable timerStruct)
	{
		// Delegates to the base timer unless both the over and clear flags are set.
		if(!m_GameOver || !m_GameClear)
			base.GameTimerFire( timerStruct );
	}
	
	/// <summary>
	/// Returns false for an unknown kind or an empty target. Coin missions with target 1 use the
	/// player's own count, while other targets use the rank board's local coin count. Rank missions
	/// convert the zero-based rank to one-based, so rank 0 passes a target of 1.
	/// </summary>
	public override bool checkMissionClear()
	{
		int curVal;
		int targetVal;
		
		if(m_Criteria[0] == "coinEnd" || m_Criteria[0] == "coin")
		{
			if(m_Criteria[1].Length>0)
			{
				targetVal = UnityBuiltins.parseInt( m_Criteria[1] );
				if(targetVal == 1) // 본인만. 상대 획득 코인 추가.
					curVal = myMissionCoinNo;
				else
					curVal = rank.GetLocalUserCoin();
				
				// Clamps the shown count to the target. For example, 7 coins against a target of 5
				// shows 5/5 and returns true.
				if(curVal>targetVal) curVal=targetVal;
				m_MissionText_ExText.text = string.Format( ChangeLanguagePack.GetText(TextType.GETMEDAL), curVal, targetVal);
				
				if( curVal >= targetVal)
					return true;
			}
		}
		else if(m_Criteria[0] == "rank")
		{
			if(m_Criteria[1].Length>0)
			{
				curVal  = rank.GetLocalUserRank()+1;
				targetVal = UnityBuiltins.parseInt( m_Criteria[1] );
				SMDebug.Log(string.Format("Mission Criteria Rank {0} / {1}", curVal, targetVal ));
				if(curVal <= targetVal)
					return true;
			}
		}
		else if(m_Criteria[0] == "hitEnd" || m_Criteria[0] == "hit")
		{
			if(m_Criteria[1].Length>0)
			{
				targetVal = UnityBuiltins.parseInt( m_Criteria[1] );
				
				if(hitCount >= targetVal)
					return true;
			}
		}
		else if(m_Criteria[0] == "steelEnd" || m_Criteria[0] == "steel")
		{
			if(m_Criteria[1].Length>0)
			{
				targetVal = UnityBuiltins.parseInt( m_Criteria[1] );
				
				if(steelCoinNo >= targetVal)
					return true;
			}			
		}
		
		return false;
	}
	
	/// <summary>
	/// In steal missions any positive num adds exactly one, so num 3 still counts as a single
	/// steal.
	/// </summary>
	public override void SteelCoin(int num)
	{
		int targetVal = 0;
		int totalCorrectCoin = rank.GetLocalUserCoin();
		if(m_Criteria[0] == "steelEnd" || m_Criteria[0] == "steel")
		{
			SMDebug.Log(string.Format("MSmartGameMain SteelCoin {0}", num ));
			targetVal = UnityBuiltins.parseInt( m_Criteria[1] );
			
			if(num>0)	steelCoinNo ++;
			
			m_MissionText_ExText.text = string.Format( ChangeLanguagePack.GetText(TextType.STEELMEDAL),steelCoinNo, targetVal );	
			
			if(m_Criteria[0] == "steelEnd" && steelCoinNo>=targetVal)
			{
				isClear = true;
				m_GameOver = true;
				ActiveChanceMark(0);
				ActiveCoinMark(0);
				gameClear();
				showResult(true);
			}
		}
		else if(m_Criteria[0] == "coinEnd" || m_Criteria[0] == "coin")
		{
			targetVal = UnityBuiltins.parseInt( m_Criteria[1] );
			// With target 1, num is added only while the rank board's coin count is below
			// myMissionCoinNo, and this branch never ends the game.
			if(targetVal == 1) // 본인만. 상대 획득 코인 추가.
			{
				if(totalCorrectCoin < myMissionCoinNo)
				{
					targetVal = UnityBuiltins.parseInt( m_Criteria[1] );
					myMissionCoinNo += num;
					totalCorrectCoin = myMissionCoinNo;
					m_MissionText_ExText.text = string.Format( ChangeLanguagePack.GetText(TextType.GETMEDAL), totalCorrectCoin, targetVal);
				}
				SMDebug.Log(string.Format("Mission I SteelCoin No {0}", myMissionCoinNo ));
			}
			else
			{
				// For other targets the count mirrors the rank board's coin total, and the shown
				// value is clamped to the target.
				myMissionCoinNo = totalCorrectCoin;
				if(myMissionCoinNo > targetVal) 
					totalCorrectCoin = targetVal;
				m_MissionText_ExText.text = string.Format( ChangeLanguagePack.GetText(TextType.GETMEDAL), totalCorrectCoin, targetVal );	
				
				if(m_Criteria[0]=="coinEnd" && myMissionCoinNo>=targetVal)
				{
					isClear = true;
					m_GameOver = true;
					ActiveChanceMark(0);
					ActiveCoinMark(0);
					gameClear();
					showResult(true);
				}
				SMDebug.Log(string.Format("Mission Other SteelCoin Yes {0}", myMissionCoinNo ));
			}
		}
	}
	
	public override void AnswerCoin(int coin)
	{
		if(m_Criteria[0] == "coinEnd" || m_Criteria[0] == "coin")
		{
			// Adds the answer coins. For example, a count of 8 plus 3 against a target of 10 gives
			// 11, shows 10/10, and ends a coinEnd mission.
			myMissionCoinNo += coin;
			
			int targetVal = UnityBuiltins.parseInt( m_Criteria[1] );
			int totalCorrectCoin = myMissionCoinNo;
			if(myMissionCoinNo > targetVal)
				totalCorrectCoin = targetVal;
			m_MissionText_ExText.text = string.Format( ChangeLanguagePack.GetText(TextType.GETMEDAL), totalCorrectCoin, targetVal );	
			
			if(m_Criteria[0] == "coinEnd" && myMissionCoinNo >= targetVal)
			{
				isClear = true;
				m_GameOver = true;
				ActiveChanceMark(0);
				ActiveCoinMark(0);
				gameClear();
				showResult(true);
			}
		}
	}
	
	public override void HitUpdate( ContactPoint contact)
	{
		if(m_Criteria[0] == "hit" || m_Criteria[0] == "hitEnd")
		{
			// Climbs two parents from each collider to the car object; the name of that object's
			// parent is the owner nickname.
			GameObject tempObj1 = contact.thisCollider.transform.parent.transform.parent.gameObject;
			GameObject tempObj2 = contact.otherCollider.transform.parent.transform.parent.gameObject;
			
			string ownerName1 = tempObj1.transform.parent.gameObject.name;
			string ownerName2 = tempObj2.transform.parent.gameObject.name;
			
			// Counts only contacts where this side is the player and the other side is the
			// mission's target AI.
			if(ownerName1 == myNick && ownerName2 == hitAI_Nick)
			{
				float timeGap = Time.time - lastMissionHitTime;
				// Debounces repeated contacts: a hit counts only when more than 3 seconds have
				// passed since the last counted one.
				if( timeGap>3 ) // 최초 충돌로부터 3초 이상 되었을 때 한번만 충돌로 인식.
				{
					lastMissionHitTime = Time.time;
					
					int targetHitCount = UnityBuiltins.parseInt( m_Criteria[1] );
					hitCount ++;
					// The label text type depends on the target AI's nickname, and the shown count
					// is clamped to the target.
					if(hitAI_Nick == "볼트")
						m_MissionText_ExText.text = string.Format( ChangeLanguagePack.GetText(TextType.COL_BOLT), (hitCount<=targetHitCount? hitCount:targetHitCount), targetHitCount ); 
					else
						m_MissionText_ExText.text = string.Format( ChangeLanguagePack.GetText(TextType.COL_LAYB), (hitCount<=targetHitCount? hitCount:targetHitCount), targetHitCount ); 
					
					if(m_Criteria[0] == "hitEnd" && hitCount >= targetHitCount)
					{
						isClear = true;
						m_GameOver = true;
						ActiveChanceMark(0);
						ActiveCoinMark(0);
						gameClear();
						showResult(true);
					}
					SMDebug.Log(string.Format("{0} Hit {1} in TimeGap={2:0.0}", myNick, hitAI_Nick, timeGap));
				}
				else
				{
					SMDebug.Log(string.Format("{0} Hit {1} but TimeGap={2:0.0}", myNick, hitAI_Nick, timeGap));
				}
			}
		}
	}
	
	public override void hideResult()
	{
		base.hideResult();
		m_Mission_Img.active = false;
		// Ends the chain showResult, 1 s callback, 3 s hideResult, then 1 s later MissionResult.
		SMUtil.Callback(this.gameObject,1.0f,"MissionResult");
	}
	
	public override void showResultCB1()
	{
		base.showResultCB1();
		m_Mission_Img.active = true;
	}
	
	public override void showResultCB2()
	{
		base.showResultCB2();
		m_Mission_Img.active = true;
	}
	
	public override void showResult(bool isMyCar)
	{
	
		// The outcome comes from checkMissionClear, not from isMyCar; a clear also sets the over
		// and clear flags.
		if (checkMissionClear())
		{
			if (m_ResultWinner)
			{
				if(m_ResultRaceOver) m_ResultRaceOver.active = false;

				SMUtil.PlayOneTime(this.gameObject,m_GameWinnerSound, Vector3.zero, 0.2f);
				SMUtil.Callback(this.gameObject,1.0f,"showResultCB1");
				SMUtil.Callback(this.gameObject,3.0f,"hideResult");
				isClear = true;
				m_GameOver = true;
				m_GameClear = true;
			}
			else SMDebug.LogWarning("m_ResultWinner(/InGameUI (2D)/UI Camera/Panel - Game UI/Anchor - Center/result_winner) not exist!");		
		}			
		else
		{
			isClear = false;
			if (m_ResultRaceOver)
			{
				if(m_ResultWinner) m_ResultWinner.active = false;
				SMUtil.PlayOneTime(this.gameObject,m_GameClearSound, Vector3.zero, 0.2f);
				SMUtil.Callback(this.gameObject,1.0f,"showResultCB2");
				SMUtil.Callback(this.gameObject,3.0f,"hideResult");
			}
			else SMDebug.LogWarning("m_ResultWinner(/InGameUI (2D)/UI Camera/Panel - Game UI/Anchor - Center/result_raceover) not exist!");					
		}
	}
	
	public override void MissionResult()
	{
		// Restores time and stops in-game audio and UI before the clear or failed panel is shown.
		Time.timeScale = 1.0f;
		m_BGM_Sound.Stop();
		m_Map.transform.parent = m_Stage.transform;
		
		m_MiniMap.gameObject.active = false;
		pauseBtn.active = false;
		IsPause = true;
		m_GameGui.SetActiveRecursively(false);
		CarSoundDestroy();
		
		if(!sended)
		{
			if(isClear)
			{
				missionClearUI.SetActiveRecursively(true);
				missionFailedUI.SetActiveRecursively(false);

				database.MissionPassed( userid, m_MissionNo);

				// Adds the points and exp shown in the reward labels to the stored totals, and
				// keeps UpdateKPointExp's return value as IsLevelUp.
				Hashtable curUser = (Hashtable)database.GetUserInfo(userid)[0];
				int kpoint = (int)curUser["kpoint"];
				int exp = (int)curUser["exp"];
				kpoint += UnityBuiltins.parseInt(m_PointLabel.text);
				exp    += UnityBuiltins.parseInt(m_ExpLabel.text);
				sharedData.setData("IsLevelUp",database.UpdateKPointExp( userid,kpoint,exp));
			}
			else
			{
				missionClearUI.SetActiveRecursively(false);
				missionFailedUI.SetActiveRecursively(true);
				
				database.MissionFailed( userid, m_MissionNo);
			}
			sended = true;
			// The added SMwww component reports back through ResSendUserInfo on this object.
			SMwww www = (SMwww)this.gameObject.AddComponent( typeof(SMwww) );
			www.SendUserInfo( this.gameObject,"ResSendUserInfo");
		}
		SetBaseUI(false);
		BoosterDisable();
		BoosterScrEffOff();
	}
	
	public override void ResSendUserInfo( string data )
	{
		SMDebug.Log(string.Format("ResSendUserInfo response = {0}",data));
	}
	
	public override void StopTimeScale()
	{
		Time.timeScale = 0.0f;
	}
	
	public override void OnMissionClearOKClick()
	{
		SMDebug.Log(string.Format("called OnMissionClearOKClick()"));
		Time.timeScale = 1.0f;
		m_Map.transform.parent = m_Stage.transform;
		
		sharedData.setData("selectedMode", 0);
		Application.LoadLevel ("MissionMode");
	
		Destroy(m_LoadedCar);
		// Clears the retry flag, so the next mission entry shows its tips again.
		if(Boo.Lang.Runtime.RuntimeServices.ToBool(sharedData.getData("MissionRetry")))
			sharedData.removeData("MissionRetry");
	}

	public override void OnMissionFailedNextClick()
	{
		SMDebug.Log(string.Format("called OnMissionFailedNextClick()"));
		Time.timeScale = 1.0f;
		m_Map.transform.parent = m_Stage.transform;
		
		sharedData.setData("selectedMode", 0);
		Application.LoadLevel ("MissionMode");
		
		Destroy(m_LoadedCar);
		if(Boo.Lang.Runtime.RuntimeServices.ToBool(sharedData.getData("MissionRetry")))
			sharedData.removeData("MissionRetry");
	}
	
	public override void OnMissionFailedRetryClick()
	{
		SMDebug.Log(string.Format("called OnMissionFailedRetryClick()"));
	
		restart();
	}
	
	public override void OnMissionTipNextClick()
	{
		SMDebug.Log(string.Format("called OnMissionTipNextClick()"));
		// Shows page m_TipsNo and switches the button to "start" on the last page; after the last
		// page it closes the dialog, restores the UI and unpauses through MissionStart.
		if (m_TipsNo<m_Tips.Length)
		{
			string[] tmp = m_Tips[m_TipsNo].Split("^"[0]);
			if (tmp[0] == "tip_13" || tmp[0] == "tip_12" || tmp[0] == "tip_06" || tmp[0] == "tip_11")
				m_I_TipImage.atlas = ChangeLanguagePack.GetAtlas();
			else
				m_I_TipImage.atlas = m_MissionAtlas;
			m_I_TipImage.spriteName = tmp[0];
			m_I_TipImage.MakePixelPerfect();
			
			m_L_TipDesc.text = tmp[1].Split(":"[0])[(int)ChangeLanguagePack.language];
			if (m_TipsNo == m_Tips.Length-1)
			{
				m_L_TipNext.text = TextList.GetText((int)TextType.TIP_START, ChangeLanguagePack.language);
				m_L_TipNextShadow.text = TextList.GetText((int)TextType.TIP_START, ChangeLanguagePack.language);
			}
			m_TipsNo++;
		}
		else
		{
			m_TipDlg.SetActiveRecursively(false);
			SetBaseUI(true);
			MissionStart();
		}
	}
	
	/// <summary>
	/// Shows or hides the drift gauge, the speedometer and the minimap together.
	/// </summary>
	public override void SetBaseUI( bool b)
	{
		driftGage.SetActiveRecursively(b);
		Speed.SetActiveRecursively(b);
		m_MiniMap.gameObject.active = b;
	}
	
	public override void restart()
	{
		// Resets the per-attempt counters and sets MissionRetry, so that WaitForGuide skips the
		// tips when the scene named by nextScene reloads.
		hitCount = 0;
		steelCoinNo = 0;
		aiCoin = 0;
		setupCnt = 0;
		myMissionCoinNo = 0;
		isClear = false;
		sharedData.setData("MissionRetry", true);
		Time.timeScale = 1.0f;
		m_Map.transform.parent = m_Stage.transform;
		
		string nextScene = (string)sharedData.getData("nextScene");
		SMDebug.Log("nextScene : "+nextScene);
		Application.LoadLevel(nextScene);		
	}
}
