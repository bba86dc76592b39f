using UnityEngine;
using System.Collections;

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
	public AudioSource m_BGM_Sound;
	public AudioClip m_GameClearSound;
	public AudioClip m_GameWinnerSound;

	public virtual void Awake()
	{
	}

	public virtual void Start()
	{
	}

	public virtual void Update()
	{
	}

	public virtual void CalldGameStartCounter()
	{
	}

	public virtual void StartCounterEnd()
	{
	}

	public virtual IEnumerator CamStartViewFire(Hashtable timerStruct)
	{
		yield break;
	}

	public virtual void switchCam(int mode)
	{
	}

	public virtual void increaseLapCount(GameObject car)
	{
	}

	public virtual void showFinalLap(bool show)
	{
	}

	public virtual bool checkMissionClear()
	{
		return false;
	}

	public virtual void missionOver()
	{
	}

	public virtual void BoosterDisable()
	{
	}

	public virtual void BoosterScrEffOff()
	{
	}

	public virtual void showResult(bool isWin)
	{
	}

	public virtual void hideResult()
	{
	}

	public virtual void MissionResult()
	{
	}

	public virtual void ResSendUserInfo(string result)
	{
	}
}
