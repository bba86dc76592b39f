using UnityEngine;
using System.Collections;

/// <summary>
/// The quiz race's ranking: a car's coins are the beads it carries, and its answers are counted
/// here; more coins rank higher, then more answers.
/// </summary>
[System.Serializable]
public class SmartRankingBoard : MonoBehaviour {

	public SmartGameMain m_GameMain;
	public Hashtable m_Answers = new Hashtable();

	// A right answer earns the car a coin.
	public virtual void CurrectAnswer(GameObject car)
	{
		m_Answers[car] = GetAnswers(car) + 1;
		CarGameLogic carLogic = (CarGameLogic)car.GetComponent(typeof(CarGameLogic));
		carLogic.Beads++;
		carLogic.coinParent.increaseCoin(1);
		m_GameMain.RankingBoardUpdate();
		if (carLogic.m_isMyCar)
			m_GameMain.AnswerCoin(1);
	}

	public virtual int GetLocalUserCoin()
	{
		return GetCoin(m_GameMain.myCar);
	}

	// 0-based place of the player.
	public virtual int GetLocalUserRank()
	{
		GameObject myCar = m_GameMain.myCar;
		int rank = 0;
		foreach(GameObject car in m_GameMain.Cars)
			if (GetCoin(car) > GetCoin(myCar) || GetCoin(car) == GetCoin(myCar) && GetAnswers(car) > GetAnswers(myCar))
				rank++;
		return rank;
	}

	int GetCoin(GameObject car)
	{
		return ((CarGameLogic)car.GetComponent(typeof(CarGameLogic))).Beads;
	}

	int GetAnswers(GameObject car)
	{
		return m_Answers.ContainsKey(car) ? (int)m_Answers[car] : 0;
	}
}
