using UnityEngine;
using System.Collections;

/// <summary>
/// The quiz race: SpeedGameMain's start, then quiz after quiz; the first car through a quiz's
/// answer gate answers it, and the race ends after the last quiz.
/// </summary>
[System.Serializable]
public class SmartGameMain : SpeedGameMain {

	public SmartRankingBoard rank;
	public bool IsPause;
	public bool m_GameClear;
	public bool m_GameOver;
	public int munjeCount;
	public int m_MunjeCountLimit = 8;
	public int m_MunjeTimeLimit = 60;

	public GameObject Speed;
	public GameObject QuizNumber;
	public GameObject QuizTypeText;
	public GameObject m_QuizBox;
	public GameObject m_QuizO;
	public GameObject m_QuizOEtc;
	public GameObject m_ChanceMark;
	public GameObject m_CoinMark;
	public AudioClip m_CurAnswerSound;
	public AudioClip m_CurAnswerOtherSound;

	public override void Awake()
	{
		base.Awake();
		rank.m_GameMain = this;
	}

	public override void Start()
	{
		base.Start();
		foreach(GameObject car in Cars)
			SetupCar(car.transform.parent.gameObject);
	}

	// The cars stay loaded from race to race, so each starts this one without coins.
	public virtual void SetupCar(GameObject car)
	{
		CarGameLogic carLogic = (CarGameLogic)car.transform.FindChild("Car").gameObject.GetComponent(typeof(CarGameLogic));
		carLogic.Beads = 0;
		carLogic.coinParent.m_Coin = 0;
	}

	public override void StartCounterEnd()
	{
		base.StartCounterEnd();
		munjeCount = 0;
		ShowMunje();
	}

	public virtual void RankingBoardUpdate()
	{
		ActiveCoinMark(rank.GetLocalUserCoin());
	}

	public virtual void WaitForGuide()
	{
	}

	public virtual void MissionStart()
	{
	}

	public virtual void StageClearTimerFire()
	{
	}

	public virtual void clearMunje(GameObject car)
	{
	}

	// A quiz opens: its answer gate stands at the quiz box's next place, and its time runs.
	void ShowMunje()
	{
		Transform place = m_QuizBox.transform.GetChild(munjeCount % m_QuizBox.transform.GetChildCount());
		GameObject answer = (GameObject)Instantiate(Resources.Load("Quiz_Answer"));
		answer.name = "Quiz_Answer_" + munjeCount;
		answer.transform.parent = m_QuizBox.transform;
		answer.transform.position = place.position;
		((QuizGate)answer.GetComponent(typeof(QuizGate))).m_GameMain = this;
		m_MiniMap.AddCurrectAnswer(answer);

		QuizTypeText.active = true;
		QuizNumber.active = true;
		((UILabel)QuizNumber.GetComponent(typeof(UILabel))).text = (munjeCount+1) + "/" + m_MunjeCountLimit;
		ActiveChanceMark(m_MunjeCountLimit - munjeCount);
		RankingBoardUpdate();

		Hashtable timerStruct = new Hashtable();
		timerStruct["Answer"] = answer;
		timerStruct["TimeLeft"] = m_MunjeTimeLimit;
		SMUtil.MakeTimer(this.gameObject, 1, "GameTimerFire", timerStruct);
	}

	// After an answer the next quiz follows a 3-2-1 on the main text.
	public virtual void MunjeClearTimerFire(startTimerStruct timerStruct)
	{
		if (m_GameOver)
			return;
		if (timerStruct.TimeLeft > 0)
		{
			MainTextFontComponent.text = timerStruct.TimeLeft.ToString();
			timerStruct.TimeLeft--;
			timerStruct.Timer = SMUtil.MakeTimer(this.gameObject, 1, "MunjeClearTimerFire", timerStruct);
		}
		else
		{
			MainTextFontComponent.text = string.Empty;
			munjeCount++;
			ShowMunje();
		}
	}

	public virtual void hideOXV()
	{
		m_QuizO.active = false;
		m_QuizOEtc.active = false;
	}

	// Shows the first count marks: the quizzes left to answer.
	public virtual void ActiveChanceMark(int count)
	{
		ShowMarks(m_ChanceMark, count);
	}

	// Shows the first count marks: the player's coins.
	public virtual void ActiveCoinMark(int count)
	{
		ShowMarks(m_CoinMark, count);
	}

	void ShowMarks(GameObject marks, int count)
	{
		int i = 0;
		foreach(Transform mark in marks.transform)
			mark.gameObject.active = i++ < count;
	}

	// The race is over: an open quiz closes and every car is done.
	public virtual void gameClear()
	{
		foreach(Transform child in m_QuizBox.transform)
			if (child.name.Contains("Quiz_Answer_"))
				Destroy(child.gameObject);
		m_MiniMap.ClearAnswer();
		foreach(GameObject car in Cars)
			((CarGameLogic)car.GetComponent(typeof(CarGameLogic))).GameClear();
		myCarControl.readUserInput = false;
		BoosterScrEffOff();
		BoosterDisable();
		StopCoroutine("updateLapTime");
	}

	// A quiz's time runs out second by second; a quiz nobody answered in time closes without a car.
	public virtual void GameTimerFire(Hashtable timerStruct)
	{
		GameObject answer = (GameObject)timerStruct["Answer"];
		if (!answer)
			return;
		timerStruct["TimeLeft"] = (int)timerStruct["TimeLeft"] - 1;
		if ((int)timerStruct["TimeLeft"] > 0)
			SMUtil.MakeTimer(this.gameObject, 1, "GameTimerFire", timerStruct);
		else
			clearMunje(null);
	}

	public virtual void SteelCoin(int count)
	{
	}

	public virtual void AnswerCoin(int count)
	{
	}

	public virtual void HitUpdate(ContactPoint contact)
	{
	}

	public virtual void CarSoundDestroy()
	{
		foreach(GameObject car in Cars)
			Destroy(car.GetComponent(typeof(CarSound)));
	}

	public virtual void showResultCB1()
	{
		m_ResultWinner.active = true;
	}

	public virtual void showResultCB2()
	{
		m_ResultRaceOver.active = true;
	}

	public virtual void StopTimeScale()
	{
	}

	public virtual void OnMissionClearOKClick()
	{
	}

	public virtual void OnMissionFailedNextClick()
	{
	}

	public virtual void OnMissionFailedRetryClick()
	{
	}

	public virtual void OnMissionTipNextClick()
	{
	}

	public virtual void SetBaseUI(bool show)
	{
	}

	public virtual void restart()
	{
	}
}
