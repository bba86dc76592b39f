using UnityEngine;

/// <summary>
/// Ranks in the race order of m_GameMain, 0-based (0 the leader).
/// </summary>
[System.Serializable]
public class RankingBoard : MonoBehaviour {

	public SpeedGameMain m_GameMain;

	public virtual int GetLocalUserRank()
	{
		return GetRankByCarGO(m_GameMain.myCar);
	}

	public virtual int GetRankByCarGO(GameObject car)
	{
		for(int i = 0; i < m_GameMain.RankCompareArray.Count; i++)
			if((m_GameMain.RankCompareArray[i] as CompareRank).car == car)
				return i;
		return -1;
	}
}
