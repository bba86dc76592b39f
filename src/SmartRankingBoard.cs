using UnityEngine;

[System.Serializable]
public class SmartRankingBoard : MonoBehaviour {

	public virtual void CurrectAnswer(GameObject car)
	{
	}

	public virtual int GetLocalUserCoin()
	{
		return 0;
	}

	public virtual int GetLocalUserRank()
	{
		return 0;
	}
}
