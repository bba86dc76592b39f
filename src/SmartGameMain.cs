using UnityEngine;
using System.Collections;

[System.Serializable]
public class SmartGameMain : SpeedGameMain {

	public SmartRankingBoard rank;
	public bool IsPause;
	public bool m_GameClear;
	public bool m_GameOver;
	public int munjeCount;
	public int m_MunjeCountLimit = 5;

	public GameObject Speed;
	public GameObject QuizNumber;
	public GameObject QuizTypeText;
	public GameObject m_QuizBox;
	public GameObject m_QuizO;
	public GameObject m_QuizOEtc;
	public AudioClip m_CurAnswerSound;
	public AudioClip m_CurAnswerOtherSound;

	public virtual void SetupCar(GameObject car)
	{
	}

	public virtual void RankingBoardUpdate()
	{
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

	public virtual void MunjeClearTimerFire(startTimerStruct timerStruct)
	{
	}

	public virtual void hideOXV()
	{
	}

	public virtual void ActiveChanceMark(int count)
	{
	}

	public virtual void ActiveCoinMark(int count)
	{
	}

	public virtual void gameClear()
	{
	}

	public virtual void GameTimerFire(Hashtable timerStruct)
	{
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
	}

	public virtual void showResultCB1()
	{
	}

	public virtual void showResultCB2()
	{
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
