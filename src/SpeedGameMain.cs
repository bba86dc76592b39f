/*
 * Runs a race scene from setup to the start. Awake finds the shared data and database. Start
 * collects the cars kept under LoadedCar, the stage nodes and the track map, then schedules
 * CamStartViewFire three seconds later through an SMTimer. That call switches the camera and
 * starts the 3-2-1 coroutine. When the coroutine ends, the player gets input, each AI car is
 * started and the lap clock runs. Update re-sorts RankCompareArray every frame, and subclasses
 * fill in the empty hooks.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// The race start shared by the race mains: the cars and stage the Loading scene kept, the intro
/// camera, the 3-2-1 count and the race order (RankCompareArray, index 0 the leader).
/// </summary>
[System.Serializable]
public class SpeedGameMain : MonoBehaviour {

	public SharedData sharedData;
	public kRacingDB database;
	public ArrayList Cars = new ArrayList();
	public ArrayList RankCompareArray = new ArrayList();
	public GameObject myCar;
	public CarControl myCarControl;
	public int MaxLapCount = 3;
	public bool gameOver;
	public Transform[] Nodes;
	public RankingBoard m_RankingBoard;
	public int m_CamMode;
	public float m_LapTime;

	public GameObject driftGage;
	public GameObject pauseBtn;
	public GameObject MainText;
	public UILabel MainTextFontComponent;
	public GameObject m_FinalLap;
	public GameObject m_GameGui;
	public GameObject m_LapCounter;
	public GameObject m_LoadedCar;
	public GameObject m_Map;
	public GameObject m_Stage;
	public MiniMap m_MiniMap;
	public GameObject m_ResultRaceOver;
	public GameObject m_ResultWinner;
	public GameObject m_BoosterScrEff;
	public AudioSource m_BGM_Sound;
	public AudioClip m_GameClearSound;
	public AudioClip m_GameWinnerSound;

	public virtual void Awake()
	{
		// Awake needs a root object named SharedData that carries both SharedData and kRacingDB;
		// without it the GetComponent calls throw.
		GameObject shared = GameObject.Find("/SharedData");
		sharedData = shared.GetComponent(typeof(SharedData)) as SharedData;
		database = shared.GetComponent(typeof(kRacingDB)) as kRacingDB;
	}

	public virtual void Start()
	{
		// LoadedCar and LoadedStage are looked up by name anywhere in the scene; each child of
		// LoadedCar is one car root with a Car child.
		m_LoadedCar = GameObject.Find("LoadedCar");
		m_Stage = GameObject.Find("LoadedStage");
		m_FinalLap = GameObject.Find("/InGameUI (2D)/UI Camera/Panel - Game UI/Anchor - Center/Offset - Effect/FinalLap");
		// The track map leaves the stage while racing; the mains put it back before a level load.
		m_Map = m_Stage.transform.FindChild("Map").gameObject;
		m_Map.transform.parent = null;
		// The stage's nodes in order; node 0 stands on the lap line.
		Transform nodes = m_Stage.transform.FindChild("Nodes");
		// A stage without a Nodes child gets an empty array instead of failing.
		Nodes = new Transform[nodes ? nodes.childCount : 0];
		for(int i = 0; i < Nodes.Length; i++)
			Nodes[i] = nodes.GetChild(i);

		foreach(Transform root in m_LoadedCar.transform)
		{
			// Turns on the root and all its children before the Car's components are read.
			root.gameObject.SetActiveRecursively(true);
			GameObject car = root.FindChild("Car").gameObject;
			CarGameLogic carGameLogic = car.GetComponent(typeof(CarGameLogic)) as CarGameLogic;
			carGameLogic.SetRace(this);
			// Only a car flagged m_isMyCar becomes myCar and the minimap target. If several are
			// flagged the last one wins; if none is, myCar stays null and StartCounterEnd throws.
			if(carGameLogic.m_isMyCar)
			{
				myCar = car;
				myCarControl = car.GetComponent(typeof(CarControl)) as CarControl;
				m_MiniMap.m_Target = car;
			}
			else
				m_MiniMap.AddOtherCar(car);
			// Cars and RankCompareArray start in the same order, one CompareRank per car;
			// afterwards Update reorders only RankCompareArray.
			Cars.Add(car);
			CompareRank rank = new CompareRank();
			rank.car = car;
			RankCompareArray.Add(rank);
		}

		Hashtable timerStruct = new Hashtable();
		// The Hashtable holds the timer so CamStartViewFire can destroy it. The Hashtable is
		// passed by reference, so the timer sees this entry even though it is set after MakeTimer
		// returns.
		timerStruct["Timer"] = SMUtil.MakeTimer(gameObject, 3.0f, "CamStartViewFire", timerStruct);
	}

	// Keeps the race order: more laps first, then further on the lap; finished cars keep their order.
	public virtual void Update()
	{
		// All progress is refreshed first, so every comparison in the sort uses this frame's
		// values.
		foreach(CompareRank rank in RankCompareArray)
			rank.UpdateProgress(Nodes);
		// Insertion sort: each entry moves toward index 0 while it is ahead of the entry before
		// it. Entries that are not ahead keep their order. Example: in [A,B,C], with C ahead of B
		// but not of A, the result is [A,C,B].
		for(int i = 1; i < RankCompareArray.Count; i++)
			for(int j = i; j > 0 && (RankCompareArray[j] as CompareRank).IsAhead(RankCompareArray[j-1] as CompareRank, MaxLapCount); j--)
			{
				object rank = RankCompareArray[j];
				RankCompareArray[j] = RankCompareArray[j-1];
				RankCompareArray[j-1] = rank;
			}
	}

	public virtual void CalldGameStartCounter()
	{
		StartCoroutine(GameStartCounter());
	}

	IEnumerator GameStartCounter()
	{
		// Counts 3, 2, 1 one second apart, so StartCounterEnd runs about three seconds after the
		// call.
		for(int count = 3; count > 0; count--)
		{
			SMDebug.Log("StartCounter " + count);
			yield return new WaitForSeconds(1.0f);
		}
		StartCounterEnd();
	}

	public virtual void StartCounterEnd()
	{
		// Player input and the booster stay off until the count ends; myCar must have been set by
		// Start.
		myCarControl.readUserInput = true;
		(myCar.GetComponent(typeof(CarGameLogic)) as CarGameLogic).m_BoosterEnable = true;
		foreach(GameObject car in Cars)
		{
			CarExternalInputAI carAI = car.GetComponent(typeof(CarExternalInputAI)) as CarExternalInputAI;
			// Only cars with a CarExternalInputAI are driven by AI; each gets this race and the
			// node path before GameStart.
			if(carAI)
			{
				carAI.speedGameMain = this;
				carAI.SetNodes(Nodes);
				carAI.GameStart();
			}
		}
		// Started by name so that StopCoroutine("updateLapTime"), as in SmartGameMain.gameClear,
		// can stop it.
		StartCoroutine("updateLapTime");
	}

	IEnumerator updateLapTime()
	{
		// The clock starts at zero when the race starts and adds frame time until the coroutine is
		// stopped; nothing here resets it per lap.
		m_LapTime = 0;
		while(true)
		{
			m_LapTime += Time.deltaTime;
			yield return null;
		}
	}

	public virtual IEnumerator CamStartViewFire(Hashtable timerStruct)
	{
		Destroy((Object)timerStruct["Timer"]);
		switchCam(1);
		CalldGameStartCounter();
		yield break;
	}

	// 0 the start view, 1 behind the player's car, 3 the view after the finish.
	public virtual void switchCam(int mode)
	{
		m_CamMode = mode;
	}

	public virtual void increaseLapCount(GameObject car)
	{
	}

	public virtual void showFinalLap(bool show)
	{
		m_FinalLap.SetActiveRecursively(show);
	}

	public virtual bool checkMissionClear()
	{
		return false;
	}

	public virtual void missionOver()
	{
		gameOver = true;
	}

	public virtual void BoosterDisable()
	{
		(myCar.GetComponent(typeof(CarGameLogic)) as CarGameLogic).m_BoosterEnable = false;
	}

	public virtual void BoosterScrEffOff()
	{
		m_BoosterScrEff.SetActiveRecursively(false);
	}

	public virtual void showResult(bool isWin)
	{
		// Turns on exactly one of the two result panels; hideResult turns both off.
		if(isWin)
			m_ResultWinner.active = true;
		else
			m_ResultRaceOver.active = true;
	}

	public virtual void hideResult()
	{
		m_ResultWinner.active = false;
		m_ResultRaceOver.active = false;
	}

	public virtual void MissionResult()
	{
	}

	public virtual void ResSendUserInfo(string result)
	{
	}
}
