using UnityEngine;

[System.Serializable]
public class RankingBoard : MonoBehaviour {

	public virtual int GetLocalUserRank()
	{
		return 0;
	}

	public virtual int GetRankByCarGO(GameObject car)
	{
		return 0;
	}
}
