/*
 * Drives the multiplayer lobby scene: it restores the stage, car and camera, lists rooms found
 * over local Wi-Fi (UDPConnection) or from the online server (KRacerClient), and moves to a room
 * scene on create or join. In parallel it fetches ranking, award, ping-limit and daily-event data
 * through an SMwww component, whose replies arrive later as calls to the handler methods named in
 * each request. State shared across scenes lives in SharedData keys and PlayerPrefs, and whether
 * m_WifiNetwork is set decides if room buttons take their Wi-Fi or online branch. The Wi-Fi and
 * online list coroutines poll once a second until stopped or a scene load ends them.
 */
using UnityEngine;
using UnityScript.Lang;
using static UnityScript.Lang.UnityBuiltins;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class MultiMain : MonoBehaviour 
{
	public SharedData m_SharedData;

	public Camera m_MainCamera;
	public UIDraggableCamera m_UIDragCamera;
	public GameObject m_LoadedStage;
	public GameObject m_WaitingUI;
	public GameObject m_ListCamera;
	public GameObject m_PopupDlg;
	
	public GameObject m_NoRoomLabel;

	public WaitingRoomList m_WaitingRoomList;
	public GameObject m_SelectedRoom;
	public GameObject m_ListGridRoot;
	public GameObject m_ListItemPrefab;
	
	public kRacingDB m_Database;
	
	public GameObject m_WifiNetwork;
	public GameObject m_OnlineNetwork;
	public GameObject m_DisconnectMsg;
	
	public KRacerClient m_KRacerClient;
	
	public GameObject m_MultiEntryUI;
	
	public GameObject m_ConnectingRoomMsg;
	
	public GameObject m_JoinBtn;
	public GameObject m_MakeBtn;
	public UILabel	m_L_Join;
	public UILabel	m_L_JoinShadow;
	public UILabel	m_L_NoRoomLabel;
	
	public GameObject m_ConnectRefuseUI;
	public GameObject m_ConnectWaitUI;
	
	//Challenge UI
	public UILabel m_WinLabel;
	public UILabel m_LoseLabel;
	public UILabel m_RatingLabel;
	public MultiRankItem m_MonthRank0;
	public MultiRankItem m_MonthRank1;
	public MultiRankItem m_MonthRank2;
	public MultiRankItem m_MyRank;
	public GameObject m_SearchPopup;
	public GameObject m_QuickSpeed;
	public GameObject m_QuickSmart;
	public GameObject m_QuickChallenge;
	public GameObject m_ChallengeBtn;
	public GameObject m_TotalRankBtn;
	public GameObject m_AwardBtn; 
	public GameObject m_RankItemPrefab;
	public GameObject m_KChallengePanel;
	public GameObject m_ChallengeRankPanel;
	public GameObject m_ChallengeRankPop;
	public GameObject m_ChallengeRankOKBtn;
	public GameObject m_WaitingCRanking;
	
	//Rank UI
	public UIPanel m_TotalRankPanel;
	public GameObject m_TotalRankTitle; //For English, French
	/// <summary>
	/// Row objects of the total-rank panel, kept in screen order from top to bottom, so
	/// ReloadTotalRankPanel can add at the front with Unshift and drop from the back with Pop, or
	/// the reverse with Add and Shift.
	/// </summary>
	private Array rankObjArray = new Array();
	/// <summary>
	/// Total number of ranked players, from GetRankNum; every window index below is clamped to
	/// 0..rankNum-1.
	/// </summary>
	int rankNum;
	/// <summary>
	/// Zero-based position of this player in the total ranking, or -1 when the server answered 0.
	/// </summary>
	int myRankIndex = 0;
	/// <summary>
	/// Absolute rank index held by totalRankArray[0]; rows are read as totalRankArray[i -
	/// tmpTopIndex].
	/// </summary>
	int tmpTopIndex = 0;
	/// <summary>
	/// topIndex and bottomIndex are the first and last absolute rank indices whose rows are
	/// currently built in the total-rank panel.
	/// </summary>
	int topIndex = 0;
	int tmpBottomIndex = 0;
	int bottomIndex = 0;
	/// <summary>
	/// Paging unit: the panel shows about 2*unitList+1 rows and each fetch asks for 6*unitList+1,
	/// so 21 and 61 with the value 10.
	/// </summary>
	int unitList = 10;

	//Award UI
	public GameObject m_WaitingTRanking;
	public GameObject m_AwardPanel;
	public GameObject m_AwardTitle; //For English, French
	public UILabel [] m_AwardMonthTitle;
	public UILabel [] m_AwardMonthTitleShadow; //Latin System's shadow label
	public UILabel [] m_InitializeDayLabel;

	public GameObject m_BackGroundSoundPrefab;
	private int m_Kpoint;
	
	/// <summary>
	/// This player's row, replaced whenever a ranking reply holds a row whose user id equals the
	/// NickName; the challenge tab reads its win and loss counts.
	/// </summary>
	RankItem myRank = new RankItem();
	/// <summary>
	/// Rows of the challenge ranking from GetRankArray; totalRankArray holds only the fetched slice
	/// of the total ranking.
	/// </summary>
	ArrayList rankArray = new ArrayList();
	ArrayList totalRankArray = new ArrayList();
	/// <summary>
	/// Twelve months times four slots: slots 0 to 2 of a month are its top three rows and slot 3 is
	/// this player's own row, so month m starts at (m-1)*4.
	/// </summary>
	RankItem [] awardArray = new RankItem[48];
 
	private string m_MasterServerIP = "203.0.113.10";
	private int m_MasterServerPort = 50504;
	private int m_FacilitatorPort = 50505;
	
	/// <summary>
	/// Port the Wi-Fi host listens on when OnCreateRoomBtnClick starts a server.
	/// </summary>
	private int m_ChiefPort = 25001;
	
	//For Challenge
	private int m_PingLimit = 100;
	public UILabel m_KpointInfo;
	public GameObject m_TodayEventBtn;
	public GameObject m_TodayEvent;
	public UILabel m_TodayEventLabel0;
	public UILabel m_TodayEventLabel1;
	public UILabel m_TodayEventLabel2;
	public UILabel m_TodayEventLabel3;
	public GameObject m_ClearEvent;
	public UILabel m_ClearEventLabel0;
	public UILabel m_ClearEventLabel1;
	
	//for observer
	private bool observerMode = false;
	/// <summary>
	/// When true in observer mode, each room row drawn by the list coroutines is selected and
	/// joined one second later through OnRoomClick.
	/// </summary>
	private bool observerAuto = true;
	
	private SMwww smwww;
	public bool m_ChallengeOK = false;
	/// <summary>
	/// Time.time when the ping-limit request was sent in Awake; GetPingLimit measures the reply
	/// delay from it.
	/// </summary>
	private float m_PingRequestTime;

	public virtual void Awake() 
	{
		// SharedData is looked up by its root path, so a /SharedData object carrying both
		// SharedData and kRacingDB must already exist when this scene wakes.
		m_SharedData = GameObject.Find("/SharedData").GetComponent(typeof(SharedData)) as SharedData;
		m_Database = m_SharedData.GetComponent(typeof(kRacingDB)) as kRacingDB;
		
		// Master server and NAT facilitator settings are set before any Wi-Fi server or connection
		// starts; NAT is used only when this device lacks a public address.
		MasterServer.ipAddress = m_MasterServerIP;
		MasterServer.port = m_MasterServerPort;
		Network.natFacilitatorPort = m_FacilitatorPort;
		Network.useNat = !Network.HavePublicAddress();
		
		//Create SMwww Myself!
		smwww = gameObject.AddComponent(typeof(SMwww)) as SMwww;
		// Each request names the method below that handles its reply; replies come later and in no
		// fixed order, so the handlers check which panels are open before redrawing.
		smwww.getRank("0", "100", gameObject, "GetRankArray");
		smwww.getRankNum(gameObject, "GetRankNum");
		// The award slots are filled with blank rows before getAward is sent, so LastMonthRank and
		// the award panel read a row object even for months the reply leaves out.
		for(int i=0;i<awardArray.Length;i++) awardArray[i] = new RankItem();
		smwww.getAward(m_SharedData.getData("Name") as string, gameObject, "GetAwardArray");
		smwww.getChallengeOK(gameObject, "GetChallengeOK");
		// The timestamp is taken right before the ping-limit request so GetPingLimit measures only
		// that round trip.
		m_PingRequestTime = Time.time;
		smwww.getPingLimit(gameObject, "GetPingLimit");
		
		// LastPlayTime holds the day of year of the last session; 0 means it was never stored,
		// since a real day of year starts at 1. On first run or on a new day the daily play count
		// restarts at 0.
		if(PlayerPrefs.GetInt("LastPlayTime") == 0)
		{
          	PlayerPrefs.SetInt ("LastPlayTime", System.DateTime.Now.DayOfYear);
          	PlayerPrefs.SetInt ("PlayNumber", 0);
		}
		else if(System.DateTime.Now.DayOfYear != PlayerPrefs.GetInt("LastPlayTime"))
		{
          	PlayerPrefs.SetInt ("LastPlayTime", System.DateTime.Now.DayOfYear);
          	PlayerPrefs.SetInt ("PlayNumber", 0);
		}
		
		smwww.getTodayEvent(gameObject, "GetTodayEvent");
		// Runs while m_ChallengeOK is still false, so on iPhone the challenge button starts hidden
		// until GetChallengeOK answers.
		updateChallengeBtnStatus();
    }
    
    public virtual void GetTodayEvent(string info)
    {
      	//info is like "0:0:0:0"
        if(null != info && info.Length>0)
        {
          	// Fields are event type, target clear count, reward K-point and reward exp; for
          	// example "2:5:300:40" gives GameMode 2, ClearNumber 5, RewardKpoint 300 and RewardExp
          	// 40.
          	string[] str_result = info.Split(':');
          	//0 is event's type
          	if(parseInt(str_result[0]) != PlayerPrefs.GetInt ("GameMode"))
			{
            	// A changed event type restarts the local progress, so plays counted for the old
            	// event don't count toward the new one.
            	PlayerPrefs.SetInt ("GameMode", parseInt(str_result[0]));
            	//clear local_db info
       
            	PlayerPrefs.SetInt ("PlayNumber", 0);
            	//clear local_db info's mode
            	PlayerPrefs.SetInt ("ClearTodayEvent",0);
			}
			
			// GameMode 0 means no event; then counts, rewards and labels are left as they were.
			if(PlayerPrefs.GetInt ("GameMode") != 0)
			{
          		//1 is today's challenge number
          		if(parseInt(str_result[1]) != PlayerPrefs.GetInt ("ClearNumber"))
          		{
            		// A new target count also restarts the play count and the cleared flag.
            		PlayerPrefs.SetInt ("ClearNumber", parseInt(str_result[1]));
            	
            		PlayerPrefs.SetInt ("PlayNumber", 0);
            		//clear local_db info's mode
            		PlayerPrefs.SetInt ("ClearTodayEvent",0);
          		}
          		//2 RewardKpoint;
          		PlayerPrefs.SetInt ("RewardKpoint", parseInt(str_result[2]));
          		//3 RewardExp;
          		PlayerPrefs.SetInt ("RewardExp", parseInt(str_result[3]));

          		//Set Label's Text
          		if(1 == PlayerPrefs.GetInt ("GameMode"))
				{
            		// Mode 1 is shown as the SMART race and mode 2 as SPEED; the second label
            		// shows progress as play count against target.
            		m_TodayEventLabel0.text = string.Format (ChangeLanguagePack.GetText( TextType.MESSAGE121), ChangeLanguagePack.GetText(TextType.SMART), PlayerPrefs.GetInt("ClearNumber"));
            		m_TodayEventLabel1.text = string.Format (ChangeLanguagePack.GetText( TextType.MESSAGE122), ChangeLanguagePack.GetText(TextType.SMART), PlayerPrefs.GetInt("PlayNumber"), PlayerPrefs.GetInt("ClearNumber"));
          		}
          		else if(2 == PlayerPrefs.GetInt ("GameMode"))
				{
            		m_TodayEventLabel0.text = string.Format (ChangeLanguagePack.GetText( TextType.MESSAGE121), ChangeLanguagePack.GetText(TextType.SPEED), PlayerPrefs.GetInt("ClearNumber"));
            		m_TodayEventLabel1.text = string.Format (ChangeLanguagePack.GetText( TextType.MESSAGE122), ChangeLanguagePack.GetText(TextType.SPEED), PlayerPrefs.GetInt("PlayNumber"), PlayerPrefs.GetInt("ClearNumber"));
          		}
			
          		// Reward values are shown as the received text, both on the event panel and on the
          		// clear popup.
          		m_TodayEventLabel2.text = str_result[2];
	       	  	m_TodayEventLabel3.text = str_result[3];
          		//pop Up Label Text
          		m_ClearEventLabel0.text = str_result[2];
          		m_ClearEventLabel1.text = str_result[3];
          	}
        }
        else//exception case
        {
          	// A null or empty reply turns the event off, which also keeps the event button hidden
          	// in OnBtnClick.
          	PlayerPrefs.SetInt ("GameMode", 0);
        }
    }
    
	public virtual void GetRankArray(string val)
	{
		// The reply is rows joined by ';' with a trailing ';', each row
		// rank:userId:carId:wins:losses. The loop stops at Length-1 to skip the empty piece after
		// the last ';'; "1:a:5:10:2;2:b:3:8:4;" yields two rows.
		string []rankList = val.Split(';');
		for(int i =0;i<rankList.Length-1;i++)
		{
			string []rankinfo = rankList[i].Split(':');
			int rank = parseInt(rankinfo[0]);
			int carId = parseInt(rankinfo[2]);
			string userId = rankinfo[1];
			int userWin = parseInt(rankinfo[3]);
			int userLose = parseInt(rankinfo[4]);
			// Server ranks start at 1 and are stored 0-based, so rank 1 becomes 0.
			RankItem obj = new RankItem(rank-1, carId, userId, userWin, userLose);
			rankArray.Add(obj);
			
			//set myRank
			if(object.Equals(userId, m_SharedData.getData("NickName"))) myRank = obj;
		}
		
		//activate OnBtnClick's ChallengeMode Event
		if(m_ChallengeRankPanel.active) OnBtnClick(m_ChallengeBtn);
		// An open panel is redrawn through its button handler, so data arriving after the panel
		// opened still shows.
		if(m_TotalRankPanel.gameObject.active) OnBtnClick(m_TotalRankBtn);
	}
	
	public virtual void GetRankNum(string val)
	{
		// The rank count must be known before GetRankByID clamps its window, so the own-rank
		// request is sent only from here.
		rankNum = parseInt(val);
		smwww.getRankByID(m_SharedData.getData("Name") as string, gameObject, "GetRankByID" );
	}
	
	public virtual void GetRankByID(string val)
	{
		// Example: rankNum 200 and reply "57" give myRankIndex 56, tmpTopIndex 26 and
		// tmpBottomIndex 86, and 61 rows are asked for from index 26. A reply of "0" gives -1 and
		// a fetch from index 0.
		myRankIndex = (parseInt(val))==0 ? -1 : parseInt(val)-1;
		tmpTopIndex = Mathf.Clamp(myRankIndex-(unitList*3), 0, rankNum-1);
		tmpBottomIndex = Mathf.Clamp(myRankIndex+(unitList*3), 0, rankNum-1);
		smwww.getRankByIndex(string.Format("{0}", tmpTopIndex), string.Format("{0}",unitList*6+1), gameObject, "GetRankByIndex");
	}

	public virtual void InitRank()
	{
		// Starts the chain GetRankNum, GetRankByID, GetRankByIndex, which refills totalRankArray
		// and redraws the panel if it is open.
		smwww.getRankNum(gameObject, "GetRankNum");
		// Destroy is deferred to the end of the frame, so the child count stays fixed while this
		// loop walks every child.
		for ( int i=0; i<m_TotalRankPanel.transform.childCount ; i++ )
			Destroy( m_TotalRankPanel.transform.GetChild(i).gameObject );
		// Panel offset and clip centre are reset together so the first row is in view; the
		// SpringPanel target is zeroed too so it doesn't pull the panel back to its old place.
		float startPos = 0;
		Vector3 cPos = m_TotalRankPanel.transform.localPosition;
        cPos.y = startPos;
        m_TotalRankPanel.transform.localPosition = cPos;
		
		int clipStartPos = -25;
		Vector4 clipRange = m_TotalRankPanel.clipRange;
		clipRange.y = clipStartPos;
		m_TotalRankPanel.clipRange = clipRange;
		
		if( null != m_TotalRankPanel.transform.GetComponent(typeof(SpringPanel)) )
                ((SpringPanel) m_TotalRankPanel.transform.GetComponent(typeof(SpringPanel))).target.y = 0;
		
		// Cleared after the rank request is sent; the reply arrives in a later frame, so it still
		// lands in an empty list.
		totalRankArray.Clear();
		rankObjArray.Clear();
	}
	
	public virtual void ReloadRank()
	{
		// Re-fetches 61 rows starting 20 above the current top row; for example topIndex 40
		// fetches from index 20. ReloadRankArray recomputes the same start from topIndex to number
		// them.
		int tmpLoadTopIndex = Mathf.Clamp(topIndex-(unitList*2), 0, rankNum-1);
		smwww.getRankByIndex(string.Format("{0}", tmpLoadTopIndex), string.Format("{0}",unitList*6+1), gameObject, "ReloadRankArray");
	}
	
	public virtual void ReloadRankArray(string val)
	{
		// Must match the start used in ReloadRank, which holds while topIndex has not moved
		// between request and reply.
		tmpTopIndex = Mathf.Clamp(topIndex-(unitList*2), 0, rankNum-1);
		tmpBottomIndex = Mathf.Clamp(bottomIndex+(unitList*2), 0, rankNum-1);
		// The old slice is replaced, not extended, so offsets i - tmpTopIndex refer to the new
		// slice only.
		totalRankArray.Clear();
		
		string []rankList = val.Split(';');
		for(int i =0;i<rankList.Length-1;i++)
		{
			string []rankinfo = rankList[i].Split(':');
			int rank = parseInt(rankinfo[0]);
			int carId = parseInt(rankinfo[2]);
			string userId = rankinfo[1];
			int userWin = parseInt(rankinfo[3]);
			int userLose = parseInt(rankinfo[4]);
			// Each row carries both its absolute list index and its 0-based server rank.
			RankItem obj = new RankItem(tmpTopIndex+i, rank-1, carId, userId, userWin, userLose);
			totalRankArray.Add(obj);
			
			//set myRank
			if(object.Equals(userId, m_SharedData.getData("NickName"))) myRank = obj;
		}
	}

	public virtual void GetRankByIndex(string val)
	{
		//tmpTopIndex is ready before smwww.getRankByIndex() and holds the correct top index
		string []rankList = val.Split(';');
		
		for(int i =0;i<rankList.Length-1;i++)
		{
			string []rankInfo = rankList[i].Split(':');
			int rank = parseInt(rankInfo[0]);
			int carId = parseInt(rankInfo[2]);
			string userId = rankInfo[1];
			int userWin = parseInt(rankInfo[3]);
			int userLose = parseInt(rankInfo[4]);
			RankItem obj = new RankItem(tmpTopIndex+i, rank-1, carId, userId, userWin, userLose);
			// Rows are appended, so totalRankArray must be empty beforehand (InitRank clears it)
			// for i - tmpTopIndex to land on the right row.
			totalRankArray.Add(obj);
			
			//set myRank
			if(object.Equals(userId, m_SharedData.getData("NickName"))) 
				myRank = obj;
		}
		
		//activate OnBtnClick's ChallengeMode Event
		if(m_ChallengeRankPanel.active) OnBtnClick(m_ChallengeBtn);
		if(m_TotalRankPanel.gameObject.active) OnBtnClick(m_TotalRankBtn);
	}
	
	//Award Event
	public virtual void GetAwardArray(string val)
	{
		// Rows are filed by the month in the last two digits of field 5; cnt counts rows within
		// the current month and restarts when that month changes.
		string[] awardList = val.Split(';');

		// cur starts at month 1, so a first January row counts as no change and begins at slot 0.
		int cur = 1;
		int cnt = 0;

		for(int i=0; i<awardList.Length-1; i++)
		{
			string[] awardinfo = awardList[i].Split(':');
			int rank = parseInt(awardinfo[0]);
			int carId = parseInt(awardinfo[2]);
			string userId = awardinfo[1];
			int userWin = parseInt(awardinfo[3]);
			int userLose = parseInt(awardinfo[4]);
			RankItem obj = new RankItem(rank-1, carId, userId, userWin, userLose);

			// This stores the player's own row in slot 3 of the row's own month (field 5), so a
			// row that starts a new month is filed under that month, not under the previous
			// month's slot 3.
			if(object.Equals(userId, m_SharedData.getData("NickName"))) awardArray[(parseInt(awardinfo[5]) % 100 - 1)*4+3] = obj;

			//Monthly xxxth!
			if(parseInt(awardinfo[5]) % 100 != cur) 
			{
				cur = parseInt(awardinfo[5]) % 100;
				cnt = 0;
			}
			// Example: field 5 ending in 03 selects month 3, so its rows go to slots 8, 9 and 10
			// in order, and the player's own row also goes to slot 11.
			int idx = (cur - 1) * 4 + cnt;
			awardArray[idx] = obj;
			
			cnt++;
		}
		// Redraws the award panel only if it was opened before the reply came.
		if(m_AwardPanel.active) OnBtnClick(m_AwardBtn);
	}
	
	public virtual void Start() 
	{
		// Runs before the flags left in SharedData by an earlier scene are read below.
		SMUtil.DestroyNetConnection();
		if( m_SharedData.getData("DisconnectedFromServer")!=null && (bool)m_SharedData.getData("DisconnectedFromServer") )
		{
			var preloadedLevel = m_SharedData.getData("prevLevel") as string;
			SMDebug.Log("preloadedLevel : " + preloadedLevel);
			// The disconnect message is skipped when coming back from this same scene, after the
			// room's back button, or in observer mode; the three flags are removed either way so
			// it shows at most once.
			if(preloadedLevel != "MultiPlayMain" &&  null==m_SharedData.getData("MultiRoomBackBtn"))
				if(false == ((m_SharedData.getData("ObserverMode") as bool?) ?? false))
					m_DisconnectMsg.SetActiveRecursively(true);
			
			// Consume our flag
			m_SharedData.removeData("DisconnectedFromServer");
			m_SharedData.removeData("MultiRoomBackBtn");
			m_SharedData.removeData("prevLevel");
		}
		
		// Set after the check above, so the next visit sees this scene as its previous level.
		m_SharedData.setData("prevLevel", "MultiPlayMain");
		
		// The stage and the car survive scene loads through DontDestroyOnLoad, so each is reused
		// when found by name and built only when missing.
		m_LoadedStage = GameObject.Find("LoadedStage");
		if(m_LoadedStage == null) {
			m_LoadedStage = GameObject.Instantiate( Resources.Load("Stage/" + m_SharedData.getData("selectedStage")) ) as GameObject;
			m_LoadedStage.name = "LoadedStage";
			DontDestroyOnLoad(m_LoadedStage);
		}
		m_LoadedStage.SetActiveRecursively( true );
		
		//Tinted texture disappears
		if(GameObject.Find("BoosterScreenEff")!=null)
		{
			var fireTextures = GameObject.Find("BoosterScreenEff").transform;
	       	for( var j=0 ; j<fireTextures.childCount; ++j )
				fireTextures.GetChild (j).gameObject.active = false;
		}
		
		LoadSkyBox("ExtremeStadiumSky");
		
		//Camera's position setting
		var cameraPos = m_LoadedStage.transform.FindChild("Position").FindChild("Position_Result_Camera_01").transform;
		//Car's position setting
		var spawnPos = cameraPos.FindChild("Position_Result_01").transform;
		
		// An existing TempCar gets its wheel colliders back on; the room-scene transitions below
		// turn them off before loading.
		var selectVehicle = GameObject.Find("TempCar");
		if(selectVehicle) SMUtil.SetActiveCarWheelCollider(selectVehicle.transform.GetChild(0).gameObject, true);
		else
		{
			// The empty holder exists at once while SpawnCar fills it over later frames.
			selectVehicle = new GameObject("TempCar");
			//Vehicle setting on top of the Path
			StartCoroutine(SpawnCar(selectVehicle.transform, "user", m_SharedData.getData("NickName") as string,  m_SharedData.getData("CarModel") as string, spawnPos.position, spawnPos.eulerAngles));
		}
		DontDestroyOnLoad(selectVehicle);

		//Camera setting
		m_MainCamera.transform.position = cameraPos.position;
		m_MainCamera.transform.rotation = cameraPos.rotation;
		// The camera flies from the result-camera pose one unit along its own right vector.
		Vector3 camNewPosition = m_MainCamera.transform.position + m_MainCamera.transform.right;
		var flyAnimator = m_MainCamera.gameObject.AddComponent(typeof(FlyStraightAnimator)) as FlyStraightAnimator;
		flyAnimator.Set( m_MainCamera.transform.position, camNewPosition, 0.8f) ;
		
		// RedirectHostList is left by another scene to reopen the lobby directly: with useONLINE
		// set it drops the online connection and opens the challenge tab, otherwise it restarts
		// the Wi-Fi room list.
		if(null != m_SharedData.getData("RedirectHostList"))
		{
			// Consume our flag
			m_SharedData.removeData("RedirectHostList");
			m_MultiEntryUI.SetActiveRecursively(false);
			
			if(null != m_SharedData.getData("useONLINE"))
			{
				var netConnection = GameObject.Find("/NetConnection");
				m_OnlineNetwork = netConnection.transform.FindChild("OnlineNetwork").gameObject; 
				m_KRacerClient = m_OnlineNetwork.GetComponent(typeof(KRacerClient)) as KRacerClient;
				m_KRacerClient.Disconnect();
				Destroy( GameObject.Find("NetConnection") );
				m_MultiEntryUI.SetActiveRecursively(false);
				//Challenge
				m_KChallengePanel.SetActiveRecursively(true);
				//Pop Up's target need to be off
				GameObject.Find("/UI Root (2D)/UICamera/Panel - KCallenge/Award - Pop").SetActiveRecursively(false);
				m_SearchPopup.SetActiveRecursively(false);
				//Reset Challenge UI and Click Challenge when todayevent's prefs settle happened.
				m_TodayEventBtn.SetActiveRecursively(false);
				m_TodayEvent.SetActiveRecursively(false);
				m_ClearEvent.SetActiveRecursively(false);
				// Clicking the challenge button here rebuilds the event button and popups from
				// PlayerPrefs after they were hidden just above.
				OnBtnClick(m_ChallengeBtn);
			}
			else
				OnWiFiBtnClick();
			
			m_SharedData.removeData("useONLINE");
			m_SharedData.removeData("useWIFI");
		}
		
		// Both labels get the same count of days left in the month.
		m_InitializeDayLabel[0].text = string.Format(ChangeLanguagePack.GetText( TextType.MESSAGE107), CalInitializeDay());
		m_InitializeDayLabel[1].text = string.Format(ChangeLanguagePack.GetText( TextType.MESSAGE107), CalInitializeDay());
		
	    //ChangeLanguagePack for Award Panel's Sentence
	    string[] monthArray = null;
	    // Korean shows month numbers; every other language shows the English month names.
	    if (ChangeLanguagePack.language == Language.KOR) 	monthArray = new string[]{"1", "2", "3", "4", "5", "6", "7", "8", "9", "10", "11", "12"};
	    else monthArray = new string[]{"January", "February", "March", "April", "May", "June", "July", "August", "September", "October", "November", "December"};
		// monthArray has 12 entries and the shadow labels are indexed alongside the titles, so the
		// shadow array must be at least as long as m_AwardMonthTitle.
		for(int i=0; i<m_AwardMonthTitle.Length; i++) 
		{
			m_AwardMonthTitle[i].text = string.Format( ChangeLanguagePack.GetText(TextType.MESSAGE110), monthArray[i]);
			//For Latin System's Shadow Font
			m_AwardMonthTitleShadow[i].text = string.Format( ChangeLanguagePack.GetText(TextType.MESSAGE110), monthArray[i]);
		}
		

		//Change the Background Music
		GameObject bgm = GameObject.Find ("LoadedSound");
		// Background music is created once and kept across scenes; later visits find it by name
		// and leave it playing.
		if(bgm == null) {
			bgm = GameObject.Instantiate( m_BackGroundSoundPrefab ) as GameObject;
			bgm.audio.volume = SMUtil.musicVolume;
			bgm.audio.Play();
			bgm.transform.name = "LoadedSound";
			DontDestroyOnLoad(bgm);
		}
		
		// TryChalleneTime is a Time.time mark left by another scene; a mark under two seconds old
		// means the challenge was asked for, so its button is clicked once and the mark reset to
		// 0.
		float chalTime = PlayerPrefs.GetFloat("TryChalleneTime");
		SMDebug.Log("time("+Time.time+") vs chalTime("+chalTime+")");
		if((Time.time - chalTime) < 2)
		{
			PlayerPrefs.SetFloat("TryChalleneTime", 0);
			SMDebug.Log("Participate K-Challenge button automatically!");
			m_ChallengeBtn.SendMessage("OnClick");
		}
		else SMDebug.Log ("NO K-Challenge Event!");
		
		
		// goChallenge is a one-shot flag, reset to 0 before the click so it fires only once.
		int goChallenge = PlayerPrefs.GetInt("goChallenge");
		if(1==goChallenge)
		{
			PlayerPrefs.SetInt("goChallenge", 0);
			if(null != m_ChallengeBtn)
				m_ChallengeBtn.SendMessage("OnClick");
			else
				SMDebug.LogWarning("m_ChallengeBtn is null!");
		}
	}
	
#region BackKey
	public virtual void Update ()
	{
        //For Android's Back Button
        if (Input.GetKeyUp (KeyCode.Escape)) {
			SMDebug.Log("Back : KeyCode.Escape");
            // A non-null result ends the handling here; when null, a button named OK is looked up
            // and clicked, and nothing happens if there is none.
            var targetObj = SMUtil.escapeKey();
            //No popupMessage is active!
            if(null == targetObj)
            {
				//if "Cancel" is not exist! ,Find OKButton and call OnClick
				targetObj = SMUtil.findObjByName("OK", false);
				if(null != targetObj)
	            	targetObj.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
				
				if(null == targetObj)
					SMDebug.Log("No button to process!");
			}
		}
	}
#endregion	

	//For Skybox
	public virtual void LoadSkyBox(string path)
	{	
        // A copy of the material is assigned, so changes to the skybox don't touch the loaded
        // asset.
        RenderSettings.skybox = Instantiate( Resources.Load(path) ) as Material;
	}
	
	public virtual IEnumerator SpawnCar(Transform parent, string usertype, string username, string carModel, Vector3 spawnPosition, Vector3 spawnRotation)
	{
        // LoadLevelAdditiveAsync returns immediately so you must wait for it to finish before accessing
    		var async = Application.LoadLevelAdditiveAsync(carModel);
        while( !async.isDone )
            yield return null;

	   	// After the additive load the car root is found by the level name, so its root object must
	   	// be named as carModel; it is then moved under the holder.
	   	var car = GameObject.Find(carModel);
     	car.transform.parent = parent;
		var carObj = car.transform.FindChild("Car").gameObject;

		//Car Motion Setting
    	var carcontrol = carObj.GetComponent(typeof(CarControl)) as CarControl;
		// Input is off so the displayed car doesn't respond to controls.
		carcontrol.readUserInput = false;
  
		var posX = spawnPosition.x;
		var posY = spawnPosition.y;
		var posZ = spawnPosition.z;

        var rotX = spawnRotation.x;
        var rotY = spawnRotation.y;
        var rotZ = spawnRotation.z;
        
        carcontrol.transform.position = new Vector3(posX, posY, posZ);

		// Euler angles are written one axis at a time, each step re-reading the rotation, ending
		// at the spawn rotation.
		rotX = spawnRotation.x;
        var cRot = carcontrol.transform.rotation;
        var cEuler = cRot.eulerAngles;
        cEuler.x = rotX;
        cRot.eulerAngles = cEuler;
        carcontrol.transform.rotation = cRot;
       
        rotY = spawnRotation.y;
        cRot = carcontrol.transform.rotation;
        cEuler = cRot.eulerAngles;
        cEuler.y = rotY;
        cRot.eulerAngles = cEuler;
        carcontrol.transform.rotation = cRot;
       
        rotZ = spawnRotation.z;
        cRot = carcontrol.transform.rotation;
        cEuler = cRot.eulerAngles;
        cEuler.z = rotZ;
        cRot.eulerAngles = cEuler;
        carcontrol.transform.rotation = cRot;
		
		// The car is renamed to the user name, so later lookups by carModel no longer find it.
		car.gameObject.name = username;
		
		
		var carParts = carObj.GetComponent(typeof(CarParts)) as CarParts;
		// CarInfo must hold int values for carid and each part id; every part is applied to the
		// same car id.
		var carinfo = m_SharedData.getData("CarInfo") as System.Collections.Hashtable;
		carParts.CarDecoAni = true;
		carParts.SetParts(((System.Int32) carinfo["carid"]), ((System.Int32) carinfo["p_bumperID"]),  true);
		carParts.SetParts(((System.Int32) carinfo["carid"]), ((System.Int32) carinfo["p_wheelID"]), true);
		carParts.SetParts(((System.Int32) carinfo["carid"]), ((System.Int32) carinfo["p_mufflerID"]), true);
		carParts.SetParts(((System.Int32) carinfo["carid"]), ((System.Int32) carinfo["p_spoilerID"]), true);
		carParts.SetParts(((System.Int32) carinfo["carid"]), ((System.Int32) carinfo["p_colorID"]), true);
		carParts.SetParts(((System.Int32) carinfo["carid"]), ((System.Int32) carinfo["p_decalID"]), true);
		// Vertical motion is locked while x and z stay free.
		var consM = carObj.GetComponent(typeof(ConstrainMotion)) as ConstrainMotion;
		consM.xMotion = true;
		consM.yMotion = false;
		consM.zMotion = true;
		consM.enabled = true;
	}
	
	public virtual IEnumerator UpdateHostList(UDPConnection udpConn)
	{
		m_WaitingRoomList.SetTitle(1);
	
		m_SharedData.setData("WiFi", true);
		// Observer mode lists only rooms whose start flag is "1"; otherwise only rooms flagged
		// "0".
		string roomStartFlag = "0";
		if(((m_SharedData.getData("ObserverMode") as bool?) ?? false) == true)
			roomStartFlag = "1";
		
		ArrayList hostList = null;
		
		while(true)
		{
			// Each entry is colon-separated: fields 1 and 2 are host IP and port, 3 to 5 are shown
			// on the row, 6 is the start flag and 7 the player count shown as n/4.
			hostList = udpConn.GetHostList();
			if( hostList.Count > 0 )
			{
				// Existing rows are reused in order before new prefab rows are added, so the list
				// is not rebuilt from scratch each second.
				int cCount = m_ListGridRoot.transform.GetChildCount();
				int i = 0;
				foreach(string element in hostList)
				{
					if(udpConn.filterNATHosts) continue;
					string[] data = element.Split(':');
					if(data[6] != roomStartFlag) continue; //for observer
					SMDebug.Log("UpdateHostList......" + i + " observerAuto=" + observerAuto);
					GameObject cObj = null;
					if( i < cCount ) 
					{
						cObj = m_ListGridRoot.transform.GetChild(i).gameObject;
						i++;
					}
					else 
					{
						// New rows send their checkbox and button events to this object and share
						// one radio group, so only one room is checked at a time.
						cObj = NGUITools.AddChild(m_ListGridRoot, m_ListItemPrefab);
						( cObj.GetComponent( typeof(UICheckbox) ) as UICheckbox ).eventReceiver = gameObject;
						( cObj.GetComponent( typeof(UICheckbox) ) as UICheckbox ).radioButtonRoot = m_ListGridRoot.transform;
						( cObj.GetComponent( typeof(UIDragCamera) ) as UIDragCamera ).draggableCamera = m_UIDragCamera;
						( cObj.GetComponent( typeof(UIButtonMessage) ) as UIButtonMessage ).target = gameObject;
					}
					
					var listItem = cObj.GetComponent( typeof(WaitingRoomListItem) ) as WaitingRoomListItem;
					listItem.SetItem( data[3], data[4], data[5], string.Format("{0}/4", data[7]), data[1], parseInt(data[2]), false);

					// Each matching row in observer mode becomes m_SelectedRoom and queues
					// OnRoomClick; OnRoomClick joins only if its row is still selected, so the
					// last row drawn wins.
					if( observerAuto && ((m_SharedData.getData("ObserverMode") as bool?) ?? false)==true && cObj!=null)
					{
						m_SelectedRoom = cObj;
						SMUtil.MakeTimer(gameObject, 1f, "OnRoomClick", cObj);
						SMDebug.Log("SMakeTimer  OnRoomClick");
					}
				}
				// Rows left over from a longer previous list are destroyed before the grid is laid
				// out again.
				if(i != cCount)
				{
					for( ; i<cCount; cCount-- ) 
						if( m_ListGridRoot.transform.GetChild(i) != null)
							NGUITools.Destroy(m_ListGridRoot.transform.GetChild(i).gameObject);
				}
				( m_ListGridRoot.GetComponent( typeof(UIGrid) ) as UIGrid ).Reposition();
			}
			else
			{
				int cCount = m_ListGridRoot.transform.GetChildCount();
				int i = 0;
				for( ; i<cCount; i++ )
					NGUITools.Destroy(m_ListGridRoot.transform.GetChild(0).gameObject);
			}
			
			// The empty-list label follows the child count after the cleanup above.
			if(m_ListGridRoot.transform.GetChildCount() == 0)
				m_NoRoomLabel.SetActiveRecursively(true);
			else
				m_NoRoomLabel.SetActiveRecursively(false);
			
			// Polls once a second until stopped by StopAllCoroutines.
			yield return new WaitForSeconds(1);
		}
	}
	
	public virtual IEnumerator UpdateLoungeHostList()
	{
		string roomStartFlag = "0";
		if(((m_SharedData.getData("ObserverMode") as bool?) ?? false) == true)
			roomStartFlag = "1";
			
		//For Challenger's Ping!
		m_KRacerClient.GetGServerInfo();
		
		for(int i =0; i<3; i++)
		{
			// Entries are split by '|', each as serverIP:port#roomFields; room fields are 0 room
			// id, 2 host IP, 3 host port, 5 mode text, 6 start flag and 7 player count.
			var hostListStr = m_KRacerClient.GetLoungeHostList();
			
			if( hostListStr != null && hostListStr.Length > 0)
			{
				SMDebug.Log("hostListStr : " + hostListStr);
				var hostList = hostListStr.Split('|');
				foreach(var element in hostList)
				{
					var splitData = element.Split('#');
					var serverinfo = splitData[0].Split(':');
					var data = splitData[1].Split(':');

					if(data.Length==1) {
						continue;
					} 
					
					var joinedMemeber = parseInt(data[7]);
					// A room is taken only with under four players and the wanted start flag, and
					// only if its mode text contains "speed" or "smart" as useQuickSpeed selects.
					if( joinedMemeber < 4 && data.Length > 6 && data[6] == roomStartFlag)
					{
						string mode = null;
						if (((m_SharedData.getData("useQuickSpeed") as bool?) ?? false)) mode = "speed";
						else  mode = "smart";
						
						if( data[5].Contains(mode) )
						{
							// GameRoom is stored so OnConnectOKFromOnline joins this room after
							// the client connects to its server.
							m_SharedData.setData("HostIP", data[2]);
							m_SharedData.setData("HostPort", data[3]);
							m_SharedData.setData("HostUseNat", false);
							m_SharedData.setData("GameRoom", data[0]);
							//for RoomNum
						
							m_KRacerClient.remoteIP = serverinfo[0];
							m_KRacerClient.remotePort = (uint)parseInt(serverinfo[1]);
							m_KRacerClient.StartClient();
							// Stops at the first match.
							yield break;
						}
					}
				}
			}
			yield return new WaitForSeconds(1);
		}
	  	// No match after three tries: connect to the server from GetGServerInfo instead, with no
	  	// GameRoom stored by this search, so OnConnectOKFromOnline creates a room. Without server
	  	// info the search fails with a popup.
	  	if(null == m_KRacerClient.gameserverInfo)
 			OnConnectFailedFromOnline();
		else
		{
			string[] data = m_KRacerClient.gameserverInfo.Split(':');
			m_KRacerClient.remoteIP = data[0];
			m_KRacerClient.remotePort = (uint)parseInt(data[1]);
			m_KRacerClient.StartClient();
		}
	}
	
	public virtual IEnumerator UpdateChallengeHostList()
	{
		var roomStartFlag = "0";
		if(((m_SharedData.getData("ObserverMode") as bool?) ?? false) == true)
			roomStartFlag = "1";
		
		for(int i =0; i<3; i++)
		{
			// Same room filter as the lounge search, but entries carry no server part and a match
			// is joined directly by room id.
			var hostListStr = m_KRacerClient.GetHostList();
			if(null != hostListStr)
			{
				SMDebug.Log("hostListStr : " + hostListStr);
				string[] hostList = hostListStr.Split('|');
				foreach(string element in hostList)
				{
					string[] data = element.Split(':');
					if(data.Length==1) {
						continue;
					} 
					 
					var joinedMemeber = parseInt(data[7]);
					if( joinedMemeber < 4 && data.Length > 6 && data[6] == roomStartFlag)
					{
						string mode = null;
						if (((m_SharedData.getData("useQuickSpeed") as bool?) ?? false)) mode = "speed";
						else  mode = "smart";
						
						if( data[5].Contains(mode) )
						{
							m_SharedData.setData("HostIP", data[2]);
							m_SharedData.setData("HostPort", data[3]);
							m_SharedData.setData("HostUseNat", false);
							//JoinRoom!
							m_KRacerClient.JoinRoom(data[0]);
							yield break;
						}
					}
				}
			}
			yield return new WaitForSeconds(1);
		}
		// After three tries with no match the player hosts a room instead.
		OnCreateRoomBtnClick();
	}
	
	public virtual IEnumerator UpdateOnlineHostList()
	{
		//set title
		m_WaitingRoomList.SetTitle(0);
		
		string roomStartFlag = "0";
		if(((m_SharedData.getData("ObserverMode") as bool?) ?? false) == true)
			roomStartFlag = "1";
		string hostListStr = null;

		while(true)
		{
			hostListStr = m_KRacerClient.GetHostList();

			if( hostListStr != null)
			{
				string[] hostList = hostListStr.Split('|');
				var cCount = m_ListGridRoot.transform.GetChildCount();
				int i = 0;
				foreach(string element in hostList)
				{
					string[] data = element.Split(':');
					// Entries with seven or fewer fields or the wrong start flag are skipped; here
					// field 0 is the room id shown first on the row, and fields 2 and 3 are IP and
					// port.
					if(data.Length > 6 && data[6] == roomStartFlag)
					{
						SMDebug.Log("element : " + element);
						GameObject cObj = null;
						if( i < cCount ) 
						{
							cObj = m_ListGridRoot.transform.GetChild(i).gameObject;
							i++;
						}
						else 
						{
							cObj = NGUITools.AddChild(m_ListGridRoot, m_ListItemPrefab);
							( cObj.GetComponent( typeof(UICheckbox) ) as UICheckbox ).eventReceiver = gameObject;
							( cObj.GetComponent( typeof(UICheckbox) ) as UICheckbox ).radioButtonRoot = m_ListGridRoot.transform;
							( cObj.GetComponent( typeof(UIDragCamera) ) as UIDragCamera ).draggableCamera = m_UIDragCamera;
							( cObj.GetComponent( typeof(UIButtonMessage) ) as UIButtonMessage ).target = gameObject;
						}
						var listItem = cObj.GetComponent( typeof(WaitingRoomListItem) ) as WaitingRoomListItem;
						// The count is parsed to an int before formatting, giving the n/4 text
						// that OnJoinRoomBtnClick splits to test for a full room.
						listItem.SetItem( data[0], data[4], data[5], string.Format("{0}/4", parseInt(data[7])), data[2] , parseInt(data[3]), false);
						
						
						if( observerAuto && ((m_SharedData.getData("ObserverMode") as bool?) ?? false)==true && cObj!=null)
						{
							m_SelectedRoom = cObj;
							SMUtil.MakeTimer(gameObject, 1f, "OnRoomClick", cObj);
							SMDebug.Log("SMakeTimer  OnRoomClick");
						}
					}
				}
				
				if(i != cCount)
				{
					for( ; i<cCount; cCount-- ) 
						if( m_ListGridRoot.transform.GetChild(i) != null)
							NGUITools.Destroy(m_ListGridRoot.transform.GetChild(i).gameObject);
				}
				( m_ListGridRoot.GetComponent( typeof(UIGrid) ) as UIGrid ).Reposition();
			}
			else
			{
				int cCount = m_ListGridRoot.transform.GetChildCount();
				int i = 0;
				for( ; i<cCount; i++ )
					NGUITools.Destroy(m_ListGridRoot.transform.GetChild(0).gameObject);
			}
			
			
			if(m_ListGridRoot.transform.GetChildCount() == 0)
				m_NoRoomLabel.SetActiveRecursively(true);
			else
				m_NoRoomLabel.SetActiveRecursively(false);
			
			yield return new WaitForSeconds(1);
		}
	}
	
	public virtual void OnConnectOKFromOnline()
	{
		// A GameRoom left by UpdateLoungeHostList is consumed and joined; without one, a new room
		// is created.
		string tmp = m_SharedData.getData("GameRoom") as string;
		if(tmp != null && tmp.Length >0){
			m_SharedData.removeData("GameRoom");
			m_KRacerClient.JoinRoom(tmp);
		}
		else OnCreateRoomBtnClick();
		
	}

	public virtual void OnConnectFailedFromOnline()
	{
		m_SearchPopup.SetActiveRecursively(false);
		// Drops the whole network holder, so the next online click builds a new one.
		Destroy( GameObject.Find("/NetConnection") );
      	SMUtil.PopupInfoMessage( TextType.MESSAGE117);
	}
	
	public virtual void OnLoungeConnectOKFromOnline()
    {
        StartCoroutine ("UpdateLoungeHostList");
    }	

	public virtual void OnOnlineBtnClick()
	{
		var shareData = GameObject.Find("/SharedData").GetComponent(typeof(SharedData)) as SharedData;
		if(shareData)
		{
			shareData.setData("useONLINE", true);
			shareData.removeData("useWIFI");
		}
		var netConnection = GameObject.Find("/NetConnection");
		// Only a newly built NetConnection starts the lounge client; an existing one is reused,
		// and a missing OnlineNetwork child is added without starting a client.
		if(null == netConnection)
		{
			netConnection = new GameObject("NetConnection");
			
			m_OnlineNetwork = new GameObject("OnlineNetwork");
			m_KRacerClient = m_OnlineNetwork.AddComponent(typeof(KRacerClient)) as KRacerClient;
			m_OnlineNetwork.AddComponent(typeof(NetworkLevelLoad_Online));
	
			m_OnlineNetwork.transform.parent = netConnection.transform;
			m_KRacerClient.setUserId(m_SharedData.getData("NickName") as string);
			m_KRacerClient.StartLoungeClient();
		}
		else
		{
			if(null == netConnection.transform.FindChild("OnlineNetwork"))
			{
				m_OnlineNetwork = new GameObject("OnlineNetwork");
				m_KRacerClient = m_OnlineNetwork.AddComponent(typeof(KRacerClient)) as KRacerClient;
				m_OnlineNetwork.AddComponent(typeof(NetworkLevelLoad_Online));
		
				m_OnlineNetwork.transform.parent = netConnection.transform;
			}
			m_OnlineNetwork = netConnection.transform.FindChild("OnlineNetwork").gameObject;
			m_KRacerClient = m_OnlineNetwork.GetComponent(typeof(KRacerClient)) as KRacerClient;
		}
		// The ping limit from GetPingLimit is copied on every click, whichever client is used.
		m_KRacerClient.pingLimit = m_PingLimit;
		
		m_WaitingUI.SetActiveRecursively(true);
		m_NoRoomLabel.SetActiveRecursively(false);
		m_ListCamera.SetActiveRecursively(true);
	}
	
	public virtual void OnWiFiBtnClick()
	{
		// Each call builds a new WifiNetwork; m_WifiNetwork being set is what switches the create,
		// join, back and main buttons to their Wi-Fi branch.
		m_WifiNetwork = new GameObject("WifiNetwork");
		
		m_WifiNetwork.AddComponent(typeof(NetworkView));
		// State sync is off, so the view sends no transform updates; it sits in network group 3.
		m_WifiNetwork.networkView.observed = m_WifiNetwork.transform;
		m_WifiNetwork.networkView.stateSynchronization = NetworkStateSynchronization.Off;
	 	m_WifiNetwork.networkView.group = 3;
		m_WifiNetwork.AddComponent(typeof(NetworkLevelLoad));
		m_SharedData.removeData("useONLINE");
		m_SharedData.setData("useWIFI", true);
		
		UDPConnection udpConn = m_WifiNetwork.AddComponent(typeof(UDPConnection)) as UDPConnection;
		// The UDP client is loaded before the list coroutine first polls it.
		udpConn.LoadClient();
		
		GameObject netConnection = new GameObject("NetConnection");
		m_WifiNetwork.transform.parent = netConnection.transform;

		StartCoroutine(UpdateHostList(udpConn));
	
		m_WaitingUI.SetActiveRecursively(true);
		m_NoRoomLabel.SetActiveRecursively(false);
		m_ListCamera.SetActiveRecursively(true);
		
		// Observer mode hides room creation, moves the join button to x 140 and switches the join
		// and empty-list labels to observer texts.
		if(((m_SharedData.getData("ObserverMode") as bool?) ?? false)==true)
		{
			m_MakeBtn.SetActiveRecursively(false);
			m_JoinBtn.transform.localPosition = new Vector3(140, m_JoinBtn.transform.localPosition.y, m_JoinBtn.transform.localPosition.z);
			m_L_Join.text = ChangeLanguagePack.GetText(TextType.OBSVJOIN);
			m_L_JoinShadow.text = m_L_Join.text;
			m_L_NoRoomLabel.text = "게임시작을\n 기다리고있습니다.";
			m_ConnectWaitUI.SetActiveRecursively(true);
		}
		else
		{
			m_MakeBtn.SetActiveRecursively(true);
			m_JoinBtn.transform.localPosition = new Vector3(0, m_JoinBtn.transform.localPosition.y, m_JoinBtn.transform.localPosition.z);
			m_L_Join.text = ChangeLanguagePack.GetText(TextType.JOIN);
			m_L_JoinShadow.text = m_L_Join.text;
			m_L_NoRoomLabel.text = "해당방에는\n입장할 수 없습니다.";
		}

	}
	
	public virtual void OnCreateRoomBtnClick()
	{
		SMDebug.Log("OnCreateRoomBtnClick");
		if(m_WifiNetwork != null) // Wi-Fi
		{
			var udpConn = m_WifiNetwork.GetComponent(typeof(UDPConnection)) as UDPConnection;
			// Up to five peers may connect on m_ChiefPort. On success list polling stops,
			// NetConnection survives the scene load, the host info string follows useQuickSmart,
			// and the lobby car's colliders go off before MultiRoom loads.
			if( Network.InitializeServer(5, m_ChiefPort) == NetworkConnectionError.NoError)
			{
				StopAllCoroutines();
				
				DontDestroyOnLoad( GameObject.Find("NetConnection") );
				
				MasterServer.updateRate = 1;
				
				string nickName = m_SharedData.getData("NickName") as string;
				if (((m_SharedData.getData("useQuickSmart") as bool?) ?? false)) udpConn.updateHostInfo(nickName + ":68:list_smart_circus_on:0:1");
				else udpConn.updateHostInfo(nickName + ":69:list_speed_dream_on:0:1");
				udpConn.StartServer();
				
				m_SharedData.setData("useWIFI", true);
				
				var selectVehicle = GameObject.Find("TempCar");
				SMUtil.SetActiveCarWheelCollider(selectVehicle.transform.GetChild(0).gameObject, false);
				Application.LoadLevel("MultiRoom");
			}
			else
				SMDebug.Log("InitializeServer Failed!");
		}
		else // Online
		{
			// Online: leaves any current room before creating; the connecting message stays until
			// OnCreateRoomFromOnline loads the room scene.
			m_KRacerClient.LeaveRoom();
			m_KRacerClient.CreateRoom();
			m_ConnectingRoomMsg.SetActiveRecursively(true);
		}
	}
	
	public virtual void OnCreateRoomFromOnline()
	{
		SMDebug.Log("OnCreateRoom");
		m_ConnectingRoomMsg.SetActiveRecursively(false);
		DontDestroyOnLoad( GameObject.Find("NetConnection") );
		
		var selectVehicle = GameObject.Find("TempCar");
		SMUtil.SetActiveCarWheelCollider(selectVehicle.transform.GetChild(0).gameObject, false);
		Application.LoadLevel("MultiRoomOnline");
	}
	
	public virtual void OnRoomClick(GameObject item)
	{
		// Serves both row clicks and the delayed observer timer: only the row still selected is
		// joined, so an older timer for another row does nothing.
		if(null == m_SelectedRoom)
		{
			return;
		}
		if(m_SelectedRoom == item)
			OnJoinRoomBtnClick();
	}
	
	public virtual void OnJoinRoomBtnClick()
	{ 
		SMDebug.Log("OnJoinRoomBtnClick");
		if(null == m_SelectedRoom)
		{
			return;
		}
		
		if( m_WifiNetwork != null ) // Wi-Fi
		{
			var item = m_SelectedRoom.GetComponent(typeof(WaitingRoomListItem)) as WaitingRoomListItem;
			// Observer joins skip the full check and store the row for the room scene.
			if( ((m_SharedData.getData("ObserverMode") as bool?) ?? false)==true)
			{
				m_SharedData.setData("ObserverRoomListItem", item);
				observerAuto = true;// it automatically send observer packet!
				m_ConnectWaitUI.SetActiveRecursively(false);
			}
			else
			{
				// Example: "4/4" gives 4 >= 4, so the join is refused and the refuse popup shows.
				string[] joinCount = item.m_JoinCount.text.Split('/');
				var joinedMemeber = parseInt(joinCount[0]);
				var allMemeber = parseInt(joinCount[1]);
				if(joinedMemeber >= allMemeber) //is Full?
				{
					SMDebug.LogWarning("Room Full......");
					m_ConnectRefuseUI.SetActiveRecursively(true);
					return;
				}
			}
			m_ConnectingRoomMsg.SetActiveRecursively(true);
			
			// Host data goes to SharedData for the room scene; NAT use is taken from the row.
			m_SharedData.setData("HostIP", item.m_IP);
			m_SharedData.setData("HostPort", item.m_Port);
			m_SharedData.setData("HostUseNat", item.m_UseNat);
			Network.useNat = item.m_UseNat;
			
			if( Network.useNat )
				SMDebug.Log( "Using Nat punchthrough to connect");
			else
				SMDebug.Log( "Connecting directly to host" );

			var udpConn = m_WifiNetwork.GetComponent(typeof(UDPConnection)) as UDPConnection;
			
			// connected is set before connecting; OnFailedToConnect sets it back to false.
			udpConn.connected = true;
			var connectErr =  Network.Connect(item.m_IP, item.m_Port);
			if(NetworkConnectionError.NoError != connectErr)
			{
				SMDebug.LogWarning("Network.Connect("+ item.m_IP + ":" + item.m_Port.ToString() +"===>" + connectErr.ToString() );
				OnFailedToConnect(connectErr);
			}
		}
		else // Online
		{
			// Online polling is stopped before joining so rows don't change under the selection.
			StopCoroutine("UpdateOnlineHostList");
			m_ConnectingRoomMsg.SetActiveRecursively(true);
			var item = m_SelectedRoom.GetComponent(typeof(WaitingRoomListItem)) as WaitingRoomListItem;
			string[] joinCount = item.m_JoinCount.text.Split('/');
			var joinedMemeber = parseInt(joinCount[0]);
			var allMemeber = parseInt(joinCount[1]);
			if(joinedMemeber >= allMemeber) //is Full?
			{
				SMDebug.LogWarning("Room Full......");
				m_ConnectRefuseUI.SetActiveRecursively(true);
				return;
			}
			SMDebug.Log("JoinRoom : " + item.m_HostID.text);
			m_KRacerClient.JoinRoom(item.m_HostID.text);
		}
	}
	
	public virtual void OnJoinRoomFromOnline()
	{	
		SMDebug.Log("OnJoinRoom");
		DontDestroyOnLoad( GameObject.Find("NetConnection") );
		
		var selectVehicle = GameObject.Find("TempCar");
		SMUtil.SetActiveCarWheelCollider(selectVehicle.transform.GetChild(0).gameObject, false);
		Application.LoadLevel("MultiRoomOnline");
	}
	
	public virtual void OnJoinRoomFailedFromOnline()
	{
		SMDebug.Log("OnJoinRoomFailed");
		// A failed join falls back to creating a room.
		OnCreateRoomBtnClick(); 
	}
	
	// Client function
	public virtual void OnConnectedToServer()
	{
		m_SharedData.removeData("useONLINE");
		m_SharedData.setData("useWIFI", true);

		// Sending on group 0 and the message queue are paused before MultiRoom loads, so no
		// network messages are handled during the level change.
		Network.SetSendingEnabled(0, false);
		Network.isMessageQueueRunning = false;
		
		DontDestroyOnLoad( GameObject.Find("NetConnection") );
		
		var selectVehicle = GameObject.Find("TempCar");
		SMUtil.SetActiveCarWheelCollider(selectVehicle.transform.GetChild(0).gameObject, false);//Car's motion off
		Application.LoadLevel("MultiRoom");
	}
	
	// Client function
	public virtual void OnFailedToConnect(NetworkConnectionError error)
	{
		SMDebug.Log("Connection Failed!");
		m_ConnectingRoomMsg.SetActiveRecursively(false);
		// Resets the Wi-Fi client and restarts polling, which selecting a row had stopped.
		var udpConn = m_WifiNetwork.GetComponent(typeof(UDPConnection)) as UDPConnection;
		udpConn.connected = false;
		
		udpConn.CloseClent();
		udpConn.LoadClient();
		StartCoroutine(UpdateHostList(udpConn));
	}
	
	public virtual void OnActiveRoomItem(bool active)
	{
		if(active)
		{
			// Checking a row stops every coroutine, list polling included, so the chosen row keeps
			// its data; only the first checked row is taken.
			StopAllCoroutines();
			var cCount = m_ListGridRoot.transform.GetChildCount();
			for( var i=0; i<cCount; i++ )
			{
				var cObj = m_ListGridRoot.transform.GetChild(i);
				var checkbox = cObj.GetComponent(typeof(UICheckbox)) as UICheckbox;
				if( checkbox.isChecked )
				{
					m_SelectedRoom = cObj.gameObject;
					SMDebug.Log("Select Room : " + i);
					break;
				}
			}
		}
	}
	
	public virtual void OnMainBtnClick()
	{
		// TempCar must exist here; its colliders are turned off before leaving.
		var selectVehicle = GameObject.Find("TempCar");
		SMUtil.SetActiveCarWheelCollider(selectVehicle.transform.GetChild(0).gameObject, false);//Car's motion off
		if(m_WifiNetwork != null)
		{
			var udpConn = m_WifiNetwork.GetComponent(typeof(UDPConnection)) as UDPConnection;
			udpConn.CloseClent();
			Destroy( GameObject.Find("NetConnection") );
		}

		Application.LoadLevel("selectMode");
	}
	
	public virtual void OnBackBtnClick()
	{
		// Stops list polling first, then tears down whichever connection is active; the Wi-Fi
		// branch also returns to the entry UI.
		StopAllCoroutines();
		if(m_WifiNetwork != null)
		{
			m_SharedData.removeData("useWIFI");
			var udpConn = m_WifiNetwork.GetComponent(typeof(UDPConnection)) as UDPConnection;
			udpConn.CloseClent();
			Destroy( GameObject.Find("NetConnection") );
			m_WifiNetwork = null;
			m_MultiEntryUI.SetActiveRecursively(true);
			
			updateChallengeBtnStatus();
		}
		else
		{
			// This clears the "useONLINE" flag that OnOnlineBtnClick and OnQuickBtnClick set, so
			// the lobby no longer counts as online.
			m_SharedData.removeData("useONLINE");
			m_KRacerClient.Disconnect();
			Destroy( GameObject.Find("NetConnection") );
			m_OnlineNetwork = null;
		}
	}
	
	//Quick Join
	public virtual void OnQuickBtnClick(GameObject obj)
	{
		//1. Connect to Lounge Server (Copy From OnOnlineBtnClick() )
		m_SharedData.setData("useONLINE", true);
		m_SharedData.removeData("useWIFI");
		// Same connection setup as OnOnlineBtnClick without opening the room list; the quick flags
		// set below are read by the lounge and challenge searches and by the Wi-Fi host setup.
		var netConnection = GameObject.Find("/NetConnection");
		if(null == netConnection)
		{
			netConnection = new GameObject("NetConnection");
			
			m_OnlineNetwork = new GameObject("OnlineNetwork");
			m_KRacerClient = m_OnlineNetwork.AddComponent(typeof(KRacerClient)) as KRacerClient;
			m_OnlineNetwork.AddComponent(typeof(NetworkLevelLoad_Online));
	
			m_OnlineNetwork.transform.parent = netConnection.transform;
			m_KRacerClient.pingLimit = m_PingLimit;
			m_KRacerClient.setUserId(m_SharedData.getData("NickName") as string);
			m_KRacerClient.StartLoungeClient();
		}
		else
		{
			if(null == netConnection.transform.FindChild("OnlineNetwork"))
			{
				m_OnlineNetwork = new GameObject("OnlineNetwork");
				m_KRacerClient = m_OnlineNetwork.AddComponent(typeof(KRacerClient)) as KRacerClient;
				m_OnlineNetwork.AddComponent(typeof(NetworkLevelLoad_Online));
		
				m_OnlineNetwork.transform.parent = netConnection.transform;
			}
			m_OnlineNetwork = netConnection.transform.FindChild("OnlineNetwork").gameObject;
			m_KRacerClient = m_OnlineNetwork.GetComponent(typeof(KRacerClient)) as KRacerClient;
			m_KRacerClient.pingLimit = m_PingLimit;
		}
		//2. SharedData setData QuickMode add!
		if(m_QuickSpeed == obj)
		{
			// Any object other than m_QuickSpeed selects smart mode.
			SMDebug.Log("Quick Speed!");
			m_SharedData.setData("useQuickSpeed", true);
			m_SharedData.setData("useQuickSmart", false);
		}
		else
		{
			SMDebug.Log("Quick Smart!");
			m_SharedData.setData("useQuickSpeed", false);
			m_SharedData.setData("useQuickSmart", true);
		}
	}
	
	public virtual void OnQuickChallengeBtnClick()
	{
		if(null!=m_QuickSmart)
		{
			m_QuickSmart.SetActiveRecursively(true);
			m_QuickSmart.SendMessage("OnClick");
		}
		else
			SMDebug.LogWarning("m_QuickSmart is null!");
	}
#region  Challenge

	//LastMonth's Rank is under QuickChallenge
	public virtual void LastMonthRank()
	{
		bool bMyID;
		int idx;
		int month;
		// Previous month as 1..12: January gives 12, so its slots start at (12-1)*4 = 44.
		month = (System.DateTime.Now.Month==1) ? 12 : System.DateTime.Now.Month - 1;
		
		// The popup shows once per calendar month; the OK button stores the current month in
		// isReadChallengeRankPop.
		if(PlayerPrefs.GetInt("isReadChallengeRankPop") != System.DateTime.Now.Month)
		{
			m_ChallengeRankPop.SetActiveRecursively(true);
			//Default Award is from 1st to 3th
			idx = (month - 1) * 4 + 0;
			bMyID = (object.Equals(m_SharedData.getData("NickName"), awardArray[idx].userID)) ? true : false;
			m_MonthRank0.SetRankItem(0, awardArray[idx].carID, awardArray[idx].userID, awardArray[idx].userWin, awardArray[idx].userLose, bMyID);
			m_MonthRank0.m_UserRating.text = awardArray[idx].userWin + ChangeLanguagePack.GetText( TextType.WIN );
			m_MonthRank0.m_UserRatingShadow.text = awardArray[idx].userWin + ChangeLanguagePack.GetText( TextType.WIN );
			
			idx = (month - 1) * 4 + 1;
			bMyID = (object.Equals(m_SharedData.getData("NickName"), awardArray[idx].userID)) ? true : false;
			m_MonthRank1.SetRankItem(1, awardArray[idx].carID, awardArray[idx].userID, awardArray[idx].userWin, awardArray[idx].userLose, bMyID);
			m_MonthRank1.m_UserRating.text = awardArray[idx].userWin + ChangeLanguagePack.GetText( TextType.WIN );
			m_MonthRank1.m_UserRatingShadow.text = awardArray[idx].userWin + ChangeLanguagePack.GetText( TextType.WIN );

			idx = (month - 1) * 4 + 2;
			bMyID = (object.Equals(m_SharedData.getData("NickName"), awardArray[idx].userID)) ? true : false;
			m_MonthRank2.SetRankItem(2, awardArray[idx].carID, awardArray[idx].userID, awardArray[idx].userWin, awardArray[idx].userLose, bMyID);
			m_MonthRank2.m_UserRating.text = awardArray[idx].userWin + ChangeLanguagePack.GetText( TextType.WIN );
			m_MonthRank2.m_UserRatingShadow.text = awardArray[idx].userWin + ChangeLanguagePack.GetText( TextType.WIN );
			
			idx = (month - 1) * 4 + 3;
			// An own row with user id "-" gets this player's CarId so it still shows their car; a
			// missing CarId gives 0.
			if(awardArray[idx].userID == "-") awardArray[idx].carID = m_SharedData.getData("CarId") as int? ?? default(int);
			m_MyRank.SetRankItem(awardArray[idx].rank, awardArray[idx].carID, awardArray[idx].userID, awardArray[idx].userWin, awardArray[idx].userLose, true);
		}
		else m_ChallengeRankPop.SetActiveRecursively(false);
	}
	public virtual void PopClearTodayEvent()
	{
		m_ClearEvent.SetActiveRecursively(true);
		
		//reward in
		var userinfoHash = m_SharedData.getData("UserInfo") as System.Collections.Hashtable;
		// UserInfo must hold int kpoint, exp and level.
		string userid = m_SharedData.getData ("Name") as string;
		
		int my_kpoint = (((System.Int32)userinfoHash["kpoint"]));
		int my_exp= ((System.Int32)userinfoHash["exp"]);
		
		// Rewards are added to the current totals; 1200 kpoint plus a 300 reward writes 1500.
		int prefs_kpoint = PlayerPrefs.GetInt ("RewardKpoint")+my_kpoint;
		int prefs_exp= PlayerPrefs.GetInt ("RewardExp")+my_exp;
		
		//mainInfo Kpoint, Exp set
		//need to Duplicate (top of MainInfo, MainGarage, GarageMechanic, GarageRegister)
		UISlider uiSlider = ((UISlider)GameObject.Find("/UI Root (2D)/UICamera/Panel - InfoBar UI/Anchor - ScreenTopLeft/Offset - ExpBar/ExpBar").GetComponent(typeof(UISlider)));
		UILabel expLabel = ((UILabel)GameObject.Find("/UI Root (2D)/UICamera/Panel - InfoBar UI/Anchor - ScreenTopLeft/Offset - ExpBar/ExpBar/ExpBarLabel").GetComponent(typeof(UILabel)));   
		UILabel gradeLabel = ((UILabel)GameObject.Find("/UI Root (2D)/UICamera/Panel - InfoBar UI/Anchor - ScreenTopLeft/Offset - UserGrade/UserGrade").GetComponent(typeof(UILabel))); 
    
		// Writes the summed values, then sends user info; ClearTodayEvent is reset at the end so
		// OnBtnClick doesn't grant the reward again.
		m_Database.UpdateKPointExp (userid, prefs_kpoint,prefs_exp);
		
		smwww.SendUserInfo(gameObject, "ResSendUserInfo");
		
		//Kpoint Exp Part				
		var level = (((System.Int32)userinfoHash["level"]));
		float nextLevelExp = m_Database.arrayLevelExp[level];
		float currentExp = System.Convert.ToSingle(userinfoHash["exp"]);
		// Bar fill is exp over the next level's exp, so 450/1000 gives 0.45; a target of 0 or less
		// shows 0.1 instead of dividing.
		uiSlider.sliderValue = nextLevelExp <= 0	? 0.1f	: currentExp / nextLevelExp;
		expLabel.text = currentExp + "/" + nextLevelExp;
		gradeLabel.text = string.Format(ChangeLanguagePack.GetText(TextType.LEVEL_TEXT), userinfoHash["level"], ChangeLanguagePack.GetLevelString( (((System.Int32)userinfoHash["level"]))));
		//main's kpointInfo change
		m_KpointInfo.text = string.Format("{0}",prefs_kpoint);

		//clear event saveData clear
		PlayerPrefs.SetInt("ClearTodayEvent", 0);
		
	}
    public virtual void ClearTodayEventOK()
    {
		// Closing the clear popup leads to the last-month popup, which OnBtnClick skipped while
		// this popup showed.
		m_ClearEvent.SetActiveRecursively(false);
		LastMonthRank();
	}
	
	public virtual void OnBtnClick(GameObject obj)
	{
		int i = 0;
		GameObject item = null;
		
		bool bMyID;
		int idx;
		int month;
		
		// Challenge tab: hides the waiting mark once ranks exist, shows the event button while
		// plays are below target, then one of the two popups, the stats and the ranking rows.
		if(obj == m_ChallengeBtn)
		{
			if(rankArray.Count >0) m_WaitingCRanking.active = false;
			if(PlayerPrefs.GetInt ("ClearNumber") > PlayerPrefs.GetInt("PlayNumber") && PlayerPrefs.GetInt ("GameMode") !=0)
            	m_TodayEventBtn.SetActiveRecursively(true);
			
			if(1==PlayerPrefs.GetInt("ClearTodayEvent"))	PopClearTodayEvent();
			else LastMonthRank();
			
			m_WinLabel.text = string.Format ("{0}", myRank.userWin + myRank.userLose);
			m_LoseLabel.text = string.Format ("{0}", myRank.userWin);
			// Percentage of wins in all games, truncated: 7 wins and 3 losses give 70; no games
			// gives 0.
			i = (int)( ((myRank.userWin + myRank.userLose) !=0) ? (parseFloat(myRank.userWin)/parseFloat(myRank.userWin + myRank.userLose)*100) : 0 );
			m_RatingLabel.text = string.Format ("{0}{1}%", ChangeLanguagePack.GetText( TextType.RATING), i);

			//delete Old Rank item if click Challenge Button
			for( i=0 ; i<m_ChallengeRankPanel.transform.childCount ; i++ )
				GameObject.Destroy( m_ChallengeRankPanel.transform.GetChild(i).gameObject );
			
			for(i=0; i<rankArray.Count; i++)
			{
				item = NGUITools.AddChild(m_ChallengeRankPanel, m_RankItemPrefab);
				// Rows are 88 units apart, going down from y 166.
				var itemPosValue = 166 - 88*i;
                var itemPos = item.transform.localPosition;
                itemPos.y = itemPosValue;
                item.transform.localPosition = itemPos;
                bMyID = (object.Equals((rankArray[i] as RankItem).userID, m_SharedData.getData("NickName"))) ? true : false;
				// When the player's row is below the top three (rank over 2), the panel scrolls so
				// that row sits at the top of the clip area.
				if(bMyID && (rankArray[i] as RankItem).rank>2)
				{
					var seekPos = -item.transform.localPosition.y;
                    var seekVector3 = m_ChallengeRankPanel.transform.localPosition;
					seekVector3.y = seekPos;
					m_ChallengeRankPanel.transform.localPosition = seekVector3;
	
					Vector4 clipRange = ((UIPanel)m_ChallengeRankPanel.GetComponent(typeof(UIPanel))).clipRange;
					clipRange.y = item.transform.localPosition.y-25;
					((UIPanel)m_ChallengeRankPanel.GetComponent(typeof(UIPanel))).clipRange = clipRange;
				}
				((MultiRankItem) item.GetComponent(typeof(MultiRankItem))).SetRankItem((rankArray[i] as RankItem).rank, (rankArray[i] as RankItem).carID, (rankArray[i] as RankItem).userID, (rankArray[i] as RankItem).userWin, (rankArray[i] as RankItem).userLose, bMyID);
			}
			
			// ChallengeEvent above 0 swaps both quick buttons for the challenge quick button.
			month = PlayerPrefs.GetInt ("ChallengeEvent");
			if(month > 0)
            {
            	if(m_QuickSpeed)	m_QuickSpeed.SetActiveRecursively(false);
            	if(m_QuickSmart)	m_QuickSmart.SetActiveRecursively(false);
            	if(m_QuickChallenge) m_QuickChallenge.SetActiveRecursively(true);
			}
            else
            	if(m_QuickChallenge)	m_QuickChallenge.SetActiveRecursively(false);
		}
		else if(obj == m_TotalRankBtn)
		{
			//set title
			if(ChangeLanguagePack.language != Language.KOR) m_TotalRankTitle.active = false;
			
			if(totalRankArray.Count >0) m_WaitingTRanking.active = false;
			
			for ( i=0 ; i<m_TotalRankPanel.transform.childCount ; i++ )
				GameObject.Destroy( m_TotalRankPanel.transform.GetChild(i).gameObject );
			rankObjArray.Clear();
			// Until the indexed ranking reply comes, the waiting mark stays and no row is drawn.
			if(totalRankArray.Count == 0) return;
			
			// Not ranked: rows 0 to 20 are shown from the top; tmpTopIndex is 0 in this case, so i
			// indexes totalRankArray directly.
			if(-1 == myRankIndex)
			{
				topIndex = 0;
				bottomIndex = Mathf.Clamp(unitList*2, 0, rankNum-1);
				for( i=0 ; i<(bottomIndex+1) ; i++ )
				{
					item = NGUITools.AddChild(m_TotalRankPanel.gameObject, m_RankItemPrefab);
					rankObjArray.Add( item );
					var itemPosValue = 166 - 88*i;
                  var itemPos = item.transform.localPosition;
                  itemPos.y = itemPosValue;
                  item.transform.localPosition = itemPos;
					((MultiRankItem) item.GetComponent(typeof(MultiRankItem))).SetRankItem((totalRankArray[i] as RankItem).rank, (totalRankArray[i] as RankItem).carID, (totalRankArray[i] as RankItem).userID, (totalRankArray[i] as RankItem).userWin, (totalRankArray[i] as RankItem).userLose, false);
				}
				if( null != m_TotalRankPanel.transform.GetComponent(typeof(SpringPanel)) )
					 ((SpringPanel) m_TotalRankPanel.transform.GetComponent(typeof(SpringPanel))).enabled= false;

				var startPos =  10;
	               Vector3 cPos = m_TotalRankPanel.transform.localPosition;
	               cPos.y = startPos;
	               m_TotalRankPanel.transform.localPosition = cPos;
			
				var clipStartPos = -35;
				Vector4 clipRange = m_TotalRankPanel.clipRange;
				clipRange.y = clipStartPos;
				m_TotalRankPanel.clipRange = clipRange;
				
			}
			else
			{
				// Fewer than 22 players: every row is shown.
				if(rankNum < unitList*2+2)
				{
					topIndex =0;
					bottomIndex = rankNum-1;
				}
				else
				{
					// Otherwise 21 rows centred on the player, shifted at the ends. With 200
					// players, index 3 gives 0..13, then the bottom grows by 7 to 20; index 195
					// gives 185..199, then the top drops by 6 to 179.
					topIndex = Mathf.Clamp(myRankIndex-unitList, 0, rankNum-1);
					bottomIndex = Mathf.Clamp(myRankIndex+unitList, 0, rankNum-1);
					
					if(myRankIndex-unitList < 0)
					{
						bottomIndex += (unitList-myRankIndex);
					}
					else if((rankNum-1) < myRankIndex+unitList)
					{
						topIndex -= (myRankIndex+unitList - (rankNum-1));
					}
				}
				for( i=topIndex ; i<(bottomIndex+1); i++)
				{
					// Absolute index minus tmpTopIndex gives the position in the fetched slice.
					idx = i - tmpTopIndex; //accessing Array
					item = NGUITools.AddChild(m_TotalRankPanel.gameObject, m_RankItemPrefab);
					rankObjArray.Add( item );
					var itemPosValue = 166 - 88*i;
                  var itemPos = item.transform.localPosition;
                  itemPos.y = itemPosValue;
                  item.transform.localPosition = itemPos;
					if(i==myRankIndex)
					{
						// Rows past the top three are scrolled into view; the SpringPanel is
						// disabled so it doesn't pull the panel back.
						if(i > 2)
						{
							if( null != m_TotalRankPanel.transform.GetComponent(typeof(SpringPanel)) )
 								((SpringPanel) m_TotalRankPanel.transform.GetComponent(typeof(SpringPanel))).enabled= false;
							var seekPos = -item.transform.localPosition.y;
                        	var seekVector3 = m_TotalRankPanel.transform.localPosition;
							seekVector3.y = seekPos;
							m_TotalRankPanel.transform.localPosition = seekVector3;
	
							Vector4 clipRange = m_TotalRankPanel.clipRange;
							clipRange.y = item.transform.localPosition.y-25;
							m_TotalRankPanel.clipRange = clipRange;
						}
						((MultiRankItem) item.GetComponent(typeof(MultiRankItem))).SetRankItem( (totalRankArray[idx] as RankItem).rank, (totalRankArray[idx] as RankItem).carID, (totalRankArray[idx] as RankItem).userID, (totalRankArray[idx] as RankItem).userWin, (totalRankArray[idx] as RankItem).userLose, true);
					}
					else
						((MultiRankItem) item.GetComponent(typeof(MultiRankItem))).SetRankItem( (totalRankArray[idx] as RankItem).rank, (totalRankArray[idx] as RankItem).carID, (totalRankArray[idx] as RankItem).userID, (totalRankArray[idx] as RankItem).userWin, (totalRankArray[idx] as RankItem).userLose, false);
				}
			}
		}
		else if(obj == m_AwardBtn)
		{
			//set title
			if(ChangeLanguagePack.language != Language.KOR) m_AwardTitle.active = false;
			
            // Each of the 12 month children holds its three rank items at child indices 2 to 4,
            // placed 88 apart from y 50.
            for(i =0; i<12; i++)
			{
				for(int j =0; j<3; j++)
				{
					var rankItem = (MultiRankItem) m_AwardPanel.transform.GetChild(i).GetChild(j+2).GetComponent(typeof(MultiRankItem));
					var itemPosValue = 50 - j*88;
                  var itemPos = rankItem.transform.localPosition;
                  itemPos.y = itemPosValue;
                  rankItem.transform.localPosition = itemPos;
					bMyID = (object.Equals(awardArray[i * 4 + j].userID, m_SharedData.getData("NickName"))) ? true : false;
					rankItem.SetRankItem(awardArray[i * 4 + j].rank, awardArray[i * 4 + j].carID, awardArray[i * 4 + j].userID, awardArray[i * 4 + j].userWin, awardArray[i * 4 + j].userLose, bMyID);
				}
			}
			
			// Scrolls to the previous month at 385 units per month: in March, month 2 gives panel
			// y 385 and clip centre -410.
			month = (System.DateTime.Now.Month==1) ?  12 : System.DateTime.Now.Month - 1;
			var fMonth = parseFloat(month);
			var trg = 385 * ( fMonth -1 );
			var awardPanelPos = m_AwardPanel.transform.localPosition;
            awardPanelPos.y = trg;
            m_AwardPanel.transform.localPosition = awardPanelPos;
			
			var clipStartPos = -(385 * ( fMonth -1 )) - 25;
			Vector4 clipRange = ((UIPanel)m_AwardPanel.GetComponent(typeof(UIPanel))).clipRange;
			clipRange.y = clipStartPos;
			((UIPanel)m_AwardPanel.GetComponent(typeof(UIPanel))).clipRange = clipRange;
		}
		else if(obj == m_ChallengeRankOKBtn)
		{
           // Storing the month keeps LastMonthRank from showing the popup again until the month
           // changes.
           PlayerPrefs.SetInt ("isReadChallengeRankPop",  System.DateTime.Now.Month);
			m_ChallengeRankPop.SetActiveRecursively(false);
		}
	}
	
	//moving Total Ranking UI
	public virtual void ReloadTotalRankPanel()
	{
		// Short lists are fully shown, so they never page. Paging also stays off while the
		// challenge panel is open, and until the ranks have come.
		if(rankNum < unitList*2+2 || m_ChallengeRankPanel.active || totalRankArray.Count == 0) return;
		GameObject item = null;
		int tmpTBIndex = 0;
		int i;
		int j;
		int itemRankNum;
		//first top to bottom
		if(topIndex>0)
		{
			// Near the top edge (clip centre above row topIndex+5), up to 10 rows are added above
			// and as many removed from the bottom, keeping the row count: rows 30..50 become
			// 20..40.
			if(m_TotalRankPanel.clipRange.y > 166 - 88*(topIndex+5))
			{
				//Load New list, add panel, and remove bottom-parts panel
				tmpTBIndex = Mathf.Clamp(topIndex-unitList, 0, rankNum-1);
				j = bottomIndex-(topIndex-tmpTBIndex);
				for( i=topIndex-1; i>tmpTBIndex-1; i-- )
				{
					itemRankNum = i - tmpTopIndex;
					item = NGUITools.AddChild(m_TotalRankPanel.gameObject, m_RankItemPrefab);
					// Rows are built from the bottom up, so Unshift keeps rankObjArray in screen
					// order.
					rankObjArray.Unshift(item); //add Array's 1st position
					var itemPosValue = 166 - 88*(i);
                    var itemPos = item.transform.localPosition;
                    itemPos.y = itemPosValue;
                    item.transform.localPosition = itemPos;
					if(i == myRankIndex)
						((MultiRankItem) item.GetComponent(typeof(MultiRankItem))).SetRankItem((totalRankArray[itemRankNum] as RankItem).rank, (totalRankArray[itemRankNum] as RankItem).carID, (totalRankArray[itemRankNum] as RankItem).userID, (totalRankArray[itemRankNum] as RankItem).userWin, (totalRankArray[itemRankNum] as RankItem).userLose, true);
					else
						((MultiRankItem) item.GetComponent(typeof(MultiRankItem))).SetRankItem((totalRankArray[itemRankNum] as RankItem).rank, (totalRankArray[itemRankNum] as RankItem).carID, (totalRankArray[itemRankNum] as RankItem).userID, (totalRankArray[itemRankNum] as RankItem).userWin, (totalRankArray[itemRankNum] as RankItem).userLose, false);
				}
				for( i=0; i<topIndex-tmpTBIndex; i++) Destroy(rankObjArray.Pop() as UnityEngine.Object );//remove last array
				topIndex = tmpTBIndex;
				bottomIndex = j;
				// The slice is refetched around the new window so the next page is at hand; return
				// keeps it to one page step per call.
				ReloadRank();
				return;
			}
		}
		//endding bottom
		if(bottomIndex < rankNum-1)
		{
			// Mirror case near the bottom edge: up to 10 rows are appended and as many dropped
			// from the top, so with 200 players rows 30..50 become 40..60.
			if(m_TotalRankPanel.clipRange.y < 166 - 88*(bottomIndex-5))
			{
				//Load New list, add panel, and remove top-parts panel
				tmpTBIndex = Mathf.Clamp(bottomIndex+unitList,0, rankNum-1);
				j = topIndex+(tmpTBIndex-bottomIndex);
				for(i=bottomIndex+1; i<tmpTBIndex+1; i++)
				{
					itemRankNum = i - tmpTopIndex;
					item = NGUITools.AddChild(m_TotalRankPanel.gameObject, m_RankItemPrefab);
					rankObjArray.Add( item );
					var itemPosValue = 166 - 88*(i);
                    var itemPos = item.transform.localPosition;
                    itemPos.y = itemPosValue;
                    item.transform.localPosition = itemPos;
					if(i == myRankIndex)
						((MultiRankItem) item.GetComponent(typeof(MultiRankItem))).SetRankItem((totalRankArray[itemRankNum] as RankItem).rank, (totalRankArray[itemRankNum] as RankItem).carID, (totalRankArray[itemRankNum] as RankItem).userID, (totalRankArray[itemRankNum] as RankItem).userWin, (totalRankArray[itemRankNum] as RankItem).userLose, true);
					else
						((MultiRankItem) item.GetComponent(typeof(MultiRankItem))).SetRankItem((totalRankArray[itemRankNum] as RankItem).rank, (totalRankArray[itemRankNum] as RankItem).carID, (totalRankArray[itemRankNum] as RankItem).userID, (totalRankArray[itemRankNum] as RankItem).userWin, (totalRankArray[itemRankNum] as RankItem).userLose, false);
				}
				for( i=0; i<tmpTBIndex-bottomIndex; i++) Destroy(rankObjArray.Shift() as UnityEngine.Object );
				topIndex = j;
				bottomIndex = tmpTBIndex;
				ReloadRank();
			}
		}
	}
#endregion

	public virtual int CalInitializeDay() {
		int[] monthDays = {31, 28, 31,30,31,30,31,31,30,31,30,31};
		if(System.DateTime.Now.Year % 4 == 0) monthDays[1]=29;
		
		// Days left in the month counting today: April 10 gives 30 - 10 + 1 = 21.
		var remainDays = monthDays[System.DateTime.Now.Month-1] - System.DateTime.Now.Day + 1;
		return remainDays;
	}
	
	public virtual void GetPingLimit(string val)
	{
		SMDebug.Log("GetPingLimit : "+val);
		// The limit is compared in milliseconds with the reply delay: with a limit of 100, a reply
		// 0.25 s after the request is 250 ms, over 200, so the challenge button is hidden.
		m_PingLimit = parseInt(val);
		
		float  deltaT = Time.time - m_PingRequestTime ;
		SMDebug.Log("delta time: " + (deltaT*1000));
		
      	if(deltaT*1000 > 2*m_PingLimit)
      	{
      	  	SMDebug.Log ("deltaT > PingLimit");
      	  	m_ChallengeBtn.SetActiveRecursively(false);
      	}
      	else
      	{
      	  	SMDebug.Log ("deltaT < PingLimit");
      	  	m_ChallengeBtn.SetActiveRecursively(true);
      	}
	}
	public virtual void OnLogPingCheckFailedFromOnline()
	{  
		// Reports this client's external IP and last ping; the reply only goes to the log.
		smwww.sendPingCheckFailLog(m_KRacerClient.GetExternalIP(), m_KRacerClient.ping.ToString(), gameObject, "ResLogPingCheckFailed");
	}

	public virtual void ResLogPingCheckFailed(string data)
	{
		SMDebug.Log( string.Format("ResLogPingCheckFailed response = {0}" , data) );
	}
	
	public virtual void GetChallengeOK(string val)
	{
		SMDebug.Log("GetChallengeOK : "+val);
		// Only the exact text "OK" enables challenge; the status call below acts only on iPhone.
		if(val.Equals("OK"))
			m_ChallengeOK = true;
		else m_ChallengeOK = false;
		
		updateChallengeBtnStatus();
	}
	
	public virtual void ShowMultiEntry()
	{
		m_MultiEntryUI.SetActiveRecursively(true);
		updateChallengeBtnStatus();
	}
	
	public virtual void updateChallengeBtnStatus()
	{
      	// Only the iPhone player changes the button here; elsewhere its visibility is left to
      	// GetPingLimit.
      	if(RuntimePlatform.IPhonePlayer == Application.platform)
      	{      
            if(null != m_ChallengeBtn) 
            {
          		//Challenge mode's hidden command is here!
          		var uname = m_SharedData.getData("Name") as string;
          		// A Name containing either of two fixed substrings forces m_ChallengeOK on; Name
          		// must not be null here.
          		if(uname.Contains("lorledex") || 
                    uname.Contains("dordelia"))
                {
                    m_ChallengeOK = true;
                }
                
          		if(m_ChallengeOK)
                    m_ChallengeBtn.SetActiveRecursively(true);
                else
                    m_ChallengeBtn.SetActiveRecursively(false);
            }
            else SMDebug.LogWarning ("ChallengeBtn is null!");
       	} 
	}
}
