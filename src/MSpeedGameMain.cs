/*
 * Runs one mission race on top of the speed-race base. At Start it loads the selected mission
 * record, picks first-time or replay rewards, shows the localized mission text, and caches scene
 * UI objects found by path. After the start camera, it either pauses the game (Time.timeScale 0)
 * to page through the mission's tips, or goes straight to MissionStart and the countdown. When the
 * player's car finishes, AI takes over, the criteria are checked, and the result is shown, hidden
 * after a delay, then written to the database with points and experience. Button handlers reload
 * the mission menu or the race scene.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class MSpeedGameMain : SpeedGameMain {
	
	
	//MissionMode Script
	public GameObject m_RankingBoardUI;
	public UILabel m_ExpLabel;
	public UILabel m_PointLabel;
	public GameObject m_MissionAllClearUI;
	public UIAtlas m_MissionAtlas;
	
	/// <summary>
	/// Tip dialog root and its widgets; the widgets are looked up in Start only when the mission
	/// has tips, so otherwise they stay null.
	/// </summary>
	GameObject m_TipDlg;
	UISprite m_I_TipImage;
	UILabel m_L_TipTitle;
	UILabel m_L_TipDesc;
	UILabel m_L_TipNext;
	UILabel m_L_TipNextShadow;
	
	/// <summary>
	/// Tip pages from the mission's "mis_type" split on '|', each as sprite^localized text;
	/// m_TipsNo is the index of the next page to show.
	/// </summary>
	string[] m_Tips;
	int m_TipsNo;
	
	/// <summary>
	/// Every mission record from the database; m_MissionNo is a 1-based index into it, read from
	/// sharedData.
	/// </summary>
	ArrayList m_MisssionList;
	int m_MissionNo;
	/// <summary>
	/// Criteria split on '/': the first element is "play", "rank" or "win" and the second is the
	/// rank limit or the rival's user id.
	/// </summary>
	string[] m_Criteria;
	int m_MissionExp;
	int m_MissionPoint;
	Hashtable myMission;
	
	GameObject m_Mission_Img;
	GameObject m_MissionBG;
	
	GameObject missionClearUI;
	GameObject missionFailedUI;
	
	/// <summary>
	/// Set by showResult and read later by MissionResult, which runs after two delayed callbacks.
	/// </summary>
	bool isClear;
	/// <summary>
	/// True when this mission has not been passed before; it selects first-time rewards and allows
	/// the all-clear screen after mission 20.
	/// </summary>
	bool isNewMission;
	
	string userid;
	int arriveCount;
	
	public virtual void Awake() {
		base.Awake();
	}
	
	public virtual void Start () {
		base.Start();
		sharedData.setData("prevLevel","MSpeed");
		
		// Screens up to about 888 px tall (0.9 × height / 800 ≤ 1) use a reference height of 800;
		// taller ones divide 800 by the GUI's x scale. Example: 1280×720 gives refHeight 800, rate
		// 1.111, refWidth 1422.2, halfWidth 711.1.
		float refHeight = Screen.height/800.0f*0.9f <= 1f ? 800.0f : 800.0f/m_GameGui.transform.localScale.x;
		float rate = refHeight/Screen.height;
		float refWidth = Screen.width*rate;
		float halfHeight = refHeight*0.5f;
		float halfWidth = refWidth*0.5f;
		SMDebug.Log("halfWidth : "+halfWidth);
		SMDebug.Log("halfWidth : "+halfWidth);
		

		// The anchor is x 90, just below half the pause button background's height minus 12; z is
		// overwritten to 0 before use.
		Vector3 pos = new Vector3();
		pos.z = 5;
		pos.x = 90;
		pos.y = -(
		    pauseBtn.transform.FindChild("Background").localScale.y*0.5f)-12;
		pos.z = 0;
		
		MainText.transform.localPosition = pos+new Vector3(-80,-100,0);
		MainText.transform.localScale = new Vector3(32,32,1);
		
		m_MisssionList = database.GetMissionList();
		m_MissionNo = System.Convert.ToInt32(sharedData.getData("MissionNo"));
		userid = (string)sharedData.getData("Name");
		Hashtable userData = database.GetUserInfo(userid)[0] as Hashtable;
		// Only the first space-separated token of the user's "mission" field is parsed as their
		// current mission number.
		int currMissionNo = int.Parse((userData["mission"] as string).Split(" "[0])[0]);
		
		if( m_MissionNo<1 || m_MissionNo > m_MisssionList.Count )
			SMDebug.LogError("Wrong MissionNo "+m_MissionNo);
		
		// m_MissionNo is 1-based, so mission 1 reads index 0.
		myMission = m_MisssionList[m_MissionNo-1] as Hashtable;
		// Reward text is "firstPoints:firstExp/replayPoints:replayExp"; for example
		// "500:100/50:10" gives 500 points and 100 exp on a first clear.
		string[] reward = (myMission["reward"] as string).Split("/"[0]);
		string [] firstReward = reward[0].Split(":"[0]);
		string [] replayReward = reward[1].Split(":"[0]);
		
		// A user whose current mission is past this one has already cleared it and gets replay
		// rewards. The labels also hold these amounts, which MissionResult parses back.
		if (currMissionNo > m_MissionNo) {
			m_PointLabel.text = replayReward[0];
			m_ExpLabel.text = replayReward[1];
		}
		else {
			m_PointLabel.text = firstReward[0];
			m_ExpLabel.text = firstReward[1];
			isNewMission = true;
		}
		
		// The comment holds one text per language separated by ':', indexed by the language enum;
		// line breaks become spaces.
		string comment = (myMission["comment"] as string).Split(":"[0])[(int)ChangeLanguagePack.language];
		comment = comment.Replace("\n"," ");
		MainTextFontComponent.text =  comment;
		
			
		m_Criteria = (myMission["criteria"] as string).Split("/"[0]);
		
		//Destory temp car
		GameObject tempCar = GameObject.Find("TempCar");
		if(tempCar != null)
			Destroy(tempCar);
		
		m_Mission_Img = GameObject.Find("/InGameUI (2D)/UI Camera/Panel - Game UI/Anchor - Center/Mission_img");
		if(m_Mission_Img)
			m_Mission_Img.active = false;
		else
			SMDebug.LogWarning("m_Mission_Img(/InGameUI (2D)/UI Camera/Panel - Game UI/Anchor - Center/Mission_img) not exist!");
		
		m_MissionBG = GameObject.Find("/InGameUI (2D)/UI Camera/Panel - Game UI/Anchor - TopLeft/MissionBG");
		if(!m_MissionBG)
			SMDebug.LogWarning("m_MissionBG(/InGameUI (2D)/UI Camera/Panel - Game UI/Anchor - TopLeft/MissionBG) not exist!");
	
		pos = MainText.transform.localPosition;
		m_MissionBG.transform.localPosition = pos+new Vector3(80,-3,100);
	
		m_ResultWinner = GameObject.Find("/InGameUI (2D)/UI Camera/Panel - Game UI/Anchor - Center/result_clear");
		if(m_ResultWinner)
			m_ResultWinner.active = false;
		else
			SMDebug.LogWarning("m_ResultWinner(/InGameUI (2D)/UI Camera/Panel - Game UI/Anchor - Center/result_clear) not exist!");
		
		m_ResultRaceOver = GameObject.Find("/InGameUI (2D)/UI Camera/Panel - Game UI/Anchor - Center/result_failed");
		if(m_ResultRaceOver)
			m_ResultRaceOver.active = false;
		else
			SMDebug.LogWarning("m_ResultRaceOver(/InGameUI (2D)/UI Camera/Panel - Game UI/Anchor - Center/result_failed) not exist!");
		
		// An empty first element means the mission has no tips: no tip widgets are looked up, and
		// CamStartViewFire skips the guide.
		m_Tips = (myMission["mis_type"] as string).Split("|"[0]);
		if (m_Tips[0].Length > 0) {
			GameObject obj = GameObject.Find("/UI_Root_2D/Camera/Anchor/ScreenCenter/Offset_Tip/Tip/TipImage/Sprite");
			if(obj)
				m_I_TipImage = obj.GetComponent(typeof(UISprite)) as UISprite;
			else
				SMDebug.LogWarning("(/UI_Root_2D/Camera/Anchor/ScreenCenter/Offset_Tip/Tip/TipImage/Sprite) not exist!");
			
			obj = GameObject.Find("/UI_Root_2D/Camera/Anchor/ScreenCenter/Offset_Tip/Text_Title");
			if(obj)
				m_L_TipTitle = obj.GetComponent(typeof(UILabel)) as UILabel;
			else
				SMDebug.LogWarning("(/UI_Root_2D/Camera/Anchor/ScreenCenter/Offset_Tip/Text_Title) not exist!");
			
			obj = GameObject.Find("/UI_Root_2D/Camera/Anchor/ScreenCenter/Offset_Tip/Text_Desc");
			if(obj)
				m_L_TipDesc = obj.GetComponent(typeof(UILabel)) as UILabel;
			else
				SMDebug.LogWarning("(/UI_Root_2D/Camera/Anchor/ScreenCenter/Offset_Tip/Text_Desc) not exist!");
			
			obj = GameObject.Find("/UI_Root_2D/Camera/Anchor/ScreenCenter/Offset_Tip/Btn_OK/Label");
			if(obj)
				m_L_TipNext = obj.GetComponent(typeof(UILabel)) as UILabel;
			else
				SMDebug.LogWarning("(/UI_Root_2D/Camera/Anchor/ScreenCenter/Offset_Tip/Btn_OK/Label) not exist!");
			
			obj = GameObject.Find("/UI_Root_2D/Camera/Anchor/ScreenCenter/Offset_Tip/Btn_OK/Label_Shadow");
			if(obj)
				m_L_TipNextShadow = obj.GetComponent(typeof(UILabel)) as UILabel;
			else
				SMDebug.LogWarning("(/UI_Root_2D/Camera/Anchor/ScreenCenter/Offset_Tip/Btn_OK/Label_Shadow) not exist!");
			
			// These four sprite names come from the language-dependent atlas and all others from
			// m_MissionAtlas; OnMissionTipNextClick repeats the same choice.
			string[] imageNtext = m_Tips[0].Split("^"[0]);
			if(imageNtext[0] == "tip_13" || imageNtext[0] == "tip_12" || imageNtext[0] == "tip_06" || imageNtext[0] == "tip_11")
				m_I_TipImage.atlas = ChangeLanguagePack.GetAtlas();
			else
				m_I_TipImage.atlas = m_MissionAtlas;
			
			m_I_TipImage.spriteName = imageNtext[0];
			m_I_TipImage.MakePixelPerfect();
			m_L_TipDesc.text = imageNtext[1].Split(":"[0])[(int)ChangeLanguagePack.language];
			// With more pages left the button reads "next"; a single-page guide shows "start" at
			// once.
			if (m_Tips.Length > 1) {
				m_L_TipNext.text = TextList.GetText((int)TextType.TIP_NEXT,ChangeLanguagePack.language) ;
				m_L_TipNextShadow.text = TextList.GetText((int)TextType.TIP_NEXT,ChangeLanguagePack.language);
			}
			else {
				m_L_TipNext.text = TextList.GetText((int)TextType.TIP_START,ChangeLanguagePack.language);
				m_L_TipNextShadow.text = TextList.GetText((int)TextType.TIP_START,ChangeLanguagePack.language);
			}

			// Page 0 is now filled in, so the next click shows page 1.
			m_TipsNo = 1;
		}
		
		// The dialog is hidden only after its widgets are found, because GameObject.Find does not
		// return inactive objects.
		m_TipDlg = GameObject.Find("/UI_Root_2D/Camera/Anchor/ScreenCenter/Offset_Tip");
		if(m_TipDlg)
			m_TipDlg.SetActiveRecursively(false);
		else
			SMDebug.LogWarning("m_TipDlg(/UI_Root_2D/Camera/Anchor/ScreenCenter/Offset_Tip) not exist!");
		
		if(m_FinalLap == null)
			SMDebug.LogWarning("can't find /InGameUI (2D)/UI Camera/Panel - Game UI/Anchor - Center/Offset - Effect/FinalLap!!");
		else {
		
			// The final-lap banner slides from 80 to 40 reference units below the top edge.
			FinalLapEff finalLapEff = m_FinalLap.GetComponent(typeof(FinalLapEff)) as FinalLapEff;
			finalLapEff.fromPos =  new Vector3(0,halfHeight-80,0);
			finalLapEff.toPos =  new Vector3(0,halfHeight-40,0);
			m_FinalLap.active = false;
		}
		
		missionClearUI = GameObject.Find("/UI_Root_2D/Camera/Anchor/ScreenCenter/Offset_Clear");
		if(missionClearUI)
			missionClearUI.SetActiveRecursively(false);
		else
			SMDebug.LogWarning("missionClearUI(/UI_Root_2D/Camera/Anchor/ScreenCenter/Offset_Clear) not exist!");
		missionFailedUI = GameObject.Find("/UI_Root_2D/Camera/Anchor/ScreenCenter/Offset_Failed");
		if(missionFailedUI)
			missionFailedUI.SetActiveRecursively(false);
		else
			SMDebug.LogWarning("missionFailedUI(/UI_Root_2D/Camera/Anchor/ScreenCenter/Offset_Failed) not exist!");
	}

	public override void Update () {
		base.Update();
		
		// Pressing C while the tip dialog is visible starts the mission directly, skipping any
		// remaining pages.
		if (Input.GetKeyDown (KeyCode.C) && m_TipDlg.active)
			MissionStart();
	}
	
	// *** gameTimer ***// 
	public override void StartCounterEnd() {
		base.StartCounterEnd();
		// The mission text and its background appear only once the start countdown ends.
		MainText.active = true;
		m_MissionBG.active = true;
	}
	
	/// <summary>
	/// Returns an empty enumerator, so when run as a coroutine it ends at once after choosing
	/// between the guide and a direct start.
	/// </summary>
	public override IEnumerator CamStartViewFire(Hashtable timerStruct) {
		Destroy((Object)timerStruct["Timer"]);
		switchCam(1);
		if (m_Tips[0].Length == 0)
			MissionStart();
		else
			WaitForGuide();
		return new ArrayList().GetEnumerator();
	}
	// *** gameTimer ***//
	public virtual void WaitForGuide () {
		SMDebug.Log(string.Format("called WaitForGuide()"));
		// A current-mission string with more than one space-separated token, or the shared
		// "MissionRetry" flag, counts as a retry. The guide is shown only on a first attempt at
		// the user's current mission, with time paused and input off.
		string[] mis = database.GetCurrentMission(sharedData.getData("Name") as string).Split(" "[0]);
		bool missionRetry = false;
		if (mis.Length > 1)
			missionRetry = true;
		else if (true.Equals(sharedData.getData("MissionRetry")))
			missionRetry = true;
		
		if (int.Parse(mis[0]) == m_MissionNo && !missionRetry) {
			Time.timeScale = 0.0f;
			SetBaseUI(false);
			myCarControl.readUserInput = false;
			m_TipDlg.SetActiveRecursively(true);
		}
		else
			MissionStart ();
	}
	
	public virtual void MissionStart () {
		SMDebug.Log(string.Format("called MissionStart()"));
		m_MiniMap.gameObject.active = true;
		// A zero time scale means the guide paused the game, so time is restored and the dialog
		// hidden before the base countdown starts.
		if (Time.timeScale == 0) {
			Time.timeScale = 1.0f;
			m_TipDlg.SetActiveRecursively(false);
			SMDebug.Log(string.Format("TimeScale reset 1"));
		}
		
		CalldGameStartCounter ();
	}
	
	
	public override void increaseLapCount (GameObject car) {
		CarGameLogic carGameLogic = car.GetComponent(typeof(CarGameLogic)) as CarGameLogic;
		

		// On finishing, the car's rank is its 0-based index in RankCompareArray, the race order
		// with the leader at 0.
		if(MaxLapCount<=carGameLogic.lapcount)
		{
			// Only the player's car triggers missionOver and the result. A finished car's rank is
			// found by searching RankCompareArray for it.
			arriveCount++;
			carGameLogic.GameClear();
			for (int i = 0 ; i<RankCompareArray.Count ; i++) {
				if((RankCompareArray[i] as CompareRank).car == car) {
					carGameLogic.SetSpeedRank(i);
					break;
				}
			}
			
			if (myCar == car) {
				// missionOver hands the car to AI before the criteria are checked against the
				// ranking board.
				missionOver();
				
				showResult(checkMissionClear());
			}
		}
		else
		{
			if (myCar == car) {
				
				// Only the player's car moves the on-screen lap counter. The final-lap banner
				// shows when one lap remains, for example lapcount 2 of MaxLapCount 3.
				LapCounter obj = m_LapCounter.GetComponent(typeof(LapCounter)) as LapCounter;
				obj.IncreseLapCount ();
				
				if (MaxLapCount == carGameLogic.lapcount + 1)
					showFinalLap(true);
			}
		}
	}
	
	//MissionMode Script
	public override bool checkMissionClear() {
		// Ranks are 1-based. "rank" passes when myRank ≤ the limit, so limit "3" with local index
		// 2 (rank 3) clears. "win" passes only when strictly ahead of the car whose parent object
		// is named after the rival's nickname. If no such car is found, otherRank stays 1 and the
		// mission fails. Any other criterion returns false.
		int myRank = 1;
		int otherRank = 1;
		
		if (m_Criteria[0] == "play")
			return true;
		
		if (m_Criteria[0] == "rank") {
			if (m_Criteria[1].Length > 0) {
				myRank = m_RankingBoard.GetLocalUserRank()+1;
				otherRank = int.Parse(m_Criteria[1]);
				
				if (myRank <= otherRank)
					return true;
			}
		}
		else if (m_Criteria[0] == "win") {
			if (m_Criteria[1].Length > 0) {
				
				for( int i = 0 ; i < Cars.Count ; i++ )
				{
					GameObject car = Cars[i] as GameObject;
					if(car.transform.parent.gameObject.name == (database.GetUserInfo(m_Criteria[1])[0] as Hashtable)["nickname"] as string)
					{
						otherRank = m_RankingBoard.GetRankByCarGO(car)+1;
						break;
					}
				}
				
				myRank = m_RankingBoard.GetLocalUserRank()+1;
				
				SMDebug.Log("Mission Criteria Win myRank "+myRank+" / otherRank "+otherRank);
				if (myRank<otherRank)
					return true;
			}
		}
		
		
		return false;
	}
	
	public override void missionOver () {
		// Player input is replaced by AI components that free-run the car along Nodes after the
		// finish. Booster and the lap-time coroutine stop, and the camera switches to view 3.
		gameOver = true;
		BoosterScrEffOff();
		BoosterDisable();
		myCarControl.readUserInput = false;
		myCar.AddComponent(typeof(CarExternalInput));
		CarExternalInputAI carAI = (CarExternalInputAI)myCar.AddComponent(typeof(CarExternalInputAI));
		carAI.speedGameMain = this;
		carAI.m_AICarObj = myCar;

		carAI.Nodes = Nodes;
		carAI.SetNodes(Nodes);
		carAI.GameStart();
		carAI.StartFreeRun(Nodes);
		
		CarGameLogic carGameLogic = myCar.GetComponent(typeof(CarGameLogic)) as CarGameLogic;
		carGameLogic.m_Type = 2;	
		carGameLogic.m_BoosterEnable = false;
		
		switchCam(3);
		
		StopCoroutine("updateLapTime");
		m_FinalLap.SetActiveRecursively(false);
		SetBaseUI(false);
	}
	

	
	public override void showResult(bool clear) {
		// Both outcomes schedule hideResult by name after 3 seconds; the stored flag decides which
		// panel MissionResult opens.
		isClear = clear;
		if (clear) {
			SMUtil.PlayOneTime(gameObject , m_GameWinnerSound ,new Vector3(0,0,0) , 0.2f);
			m_ResultWinner.active = true;
			SMUtil.Callback(gameObject, 3f, "hideResult");
		}
		else {
			SMUtil.PlayOneTime(gameObject , m_GameClearSound ,new Vector3(0,0,0) , 0.2f);
			m_ResultRaceOver.active = true;
			SMUtil.Callback(gameObject, 3f, "hideResult");
		}
		
		m_Mission_Img.active = true;
		m_BGM_Sound.Stop();
	}
	
	public override void hideResult () {
		base.hideResult();
		if(m_ResultWinner)
			m_Mission_Img.active = false;
		else
			SMDebug.LogWarning("m_ResultWinner(/InGameUI (2D)/UI Camera/Panel - Game UI/Anchor - Center/Mission_img) not exist!");
		// MissionResult follows one second after the result banner is hidden.
		SMUtil.Callback(gameObject, 1f, "MissionResult");
	}
	
	public override void MissionResult () {
		// Time is unpaused and the map is reparented under the stage before the game GUI is
		// hidden.
		Time.timeScale = 1.0f;
		
		m_Map.transform.parent = m_Stage.transform;
		m_MiniMap.gameObject.active = false;
		pauseBtn.active = false;
		m_GameGui.SetActiveRecursively(false);
		if (isClear) {
			missionClearUI.SetActiveRecursively(true);
			missionFailedUI.SetActiveRecursively(false);
			
			// On a clear, the reward amounts shown on the labels are added to the stored totals,
			// for example kpoint 1000 + "500" = 1500. The level-up result is kept in sharedData.
			database.MissionPassed (userid,m_MissionNo);
			Hashtable userData = database.GetUserInfo(userid)[0] as Hashtable;
			int kpoint = System.Convert.ToInt32(userData["kpoint"]);
			int userExp = System.Convert.ToInt32(userData["exp"]);
			kpoint += int.Parse(m_PointLabel.text);
			userExp += int.Parse(m_ExpLabel.text);
			sharedData.setData("IsLevelUp", database.UpdateKPointExp(userid,kpoint,userExp));
		}
		else {
			missionClearUI.SetActiveRecursively(false);
			missionFailedUI.SetActiveRecursively(true);
			
			database.MissionFailed (userid,m_MissionNo);
		}
		
		// The updated user info is sent via an added SMwww component; ResSendUserInfo only logs
		// the response.
		SMwww smWWW = gameObject.AddComponent(typeof(SMwww)) as SMwww;
		smWWW.SendUserInfo(gameObject,"ResSendUserInfo");
		
		SetBaseUI(false);
		
		BoosterDisable();
		BoosterScrEffOff();
	}
	
	//MissionMode.cs
	public override void ResSendUserInfo(string data) {
		SMDebug.Log(string.Format("ResSendUserInfo response = {0}",data));
	}
	//MissionMode Script
	public virtual void StopTimeScale () {
		Time.timeScale = 0.0f;
	}
	
	public virtual void OnMissionClearOKClick () {
		SMDebug.Log(string.Format("called OnMissionClearOKClick()"));
		
		Time.timeScale = 1.0f;
		m_Map.transform.parent = m_Stage.transform;
		// Only a first clear of mission 20 opens the all-clear screen; every other case returns to
		// the mission menu and clears the retry flag.
		if (m_MissionNo == 20 && isNewMission)
			MissionAllClear();
		else {
			sharedData.setData("selectedMode",0);
			Application.LoadLevel("MissionMode");
			Destroy(m_LoadedCar);
			 
			if (true.Equals(sharedData.getData("MissionRetry"))) sharedData.removeData("MissionRetry");
		}
	}
	
	public virtual void MissionAllClear () {
		SMDebug.Log(string.Format("MissionAllClear"));
		
		missionClearUI.SetActiveRecursively(false);
		m_MissionAllClearUI.SetActiveRecursively(true);
		
		Hashtable userData = database.GetUserInfo(userid)[0] as Hashtable;
		int kpoint = System.Convert.ToInt32(userData["kpoint"]);
		int userExp = System.Convert.ToInt32(userData["exp"]);
		// The all-clear bonus adds 3000 points and leaves experience unchanged.
		kpoint += 3000;
		sharedData.setData("IsLevelUp", database.UpdateKPointExp(userid,kpoint,userExp));
	}
	
	public virtual void OnMissionAllClick () {
		SMDebug.Log(string.Format("called OnMissionAllClick()"));
		sharedData.setData("selectedMode",0);
		Application.LoadLevel("MissionMode");
		Destroy(m_LoadedCar);
		
		if (true.Equals(sharedData.getData("MissionRetry"))) sharedData.removeData("MissionRetry");
	}
	
	public virtual void OnMissionFailedNextClick () {	
		SMDebug.Log(string.Format("called OnMissionFailedNextClick()"));
		Time.timeScale = 1.0f;
		m_Map.transform.parent = m_Stage.transform;
		
		sharedData.setData("selectedMode",0);
		Application.LoadLevel("MissionMode");
		Destroy(m_LoadedCar);
		
		if (true.Equals(sharedData.getData("MissionRetry"))) sharedData.removeData("MissionRetry");
	}
	
	public virtual void OnMissionFailedRetryClick () {
		SMDebug.Log(string.Format("called OnMissionFailedRetryClick()"));
		restart ();
	}
	
	public virtual void OnMissionTipNextClick () {
		// With three tips, Start leaves m_TipsNo at 1. One click shows page 1 (m_TipsNo becomes
		// 2), the next shows page 2 with a "start" label (3), and a third click hides the dialog
		// and restores the base UI before starting.
		if (m_TipsNo < m_Tips.Length) {
			string [] imageNtext = m_Tips[m_TipsNo].Split("^"[0]);
			if(imageNtext[0] == "tip_13" || imageNtext[0] == "tip_12" || imageNtext[0] == "tip_06" || imageNtext[0] == "tip_11")
				m_I_TipImage.atlas = ChangeLanguagePack.GetAtlas();
			else
				m_I_TipImage.atlas = m_MissionAtlas;
			
			m_I_TipImage.spriteName = imageNtext[0];
			m_I_TipImage.MakePixelPerfect();
			m_L_TipDesc.text = imageNtext[1].Split(":"[0])[(int)ChangeLanguagePack.language];
			if (m_TipsNo == m_Tips.Length-1) {
				m_L_TipNext.text = TextList.GetText((int)TextType.TIP_START,ChangeLanguagePack.language);
				m_L_TipNextShadow.text = TextList.GetText((int)TextType.TIP_START,ChangeLanguagePack.language);
			}
			m_TipsNo++;
		}
		else {
			m_TipDlg.SetActiveRecursively(false);
			SetBaseUI(true);
			MissionStart();
		}
	}
	
	public virtual void SetBaseUI(bool b) {
		// The drift gauge and minimap are always toggled together.
		driftGage.SetActiveRecursively(b);
		m_MiniMap.gameObject.active = b;
	}
	
	//MissionMode Script
	public virtual void restart () {
		// The flag survives the scene reload, so WaitForGuide skips the tips on the retried race.
		sharedData.setData("MissionRetry", true);
		Time.timeScale = 1.0f;
		m_Map.transform.parent = m_Stage.transform;
		string nextScene = (string)sharedData.getData("nextScene");
		SMDebug.Log("nextScene : " + nextScene);
		Application.LoadLevel(nextScene);
	}
}
