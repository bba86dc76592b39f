using UnityEngine;

[System.Serializable]
public class CarGameLogic : MonoBehaviour {

	public int m_Type;
	public bool m_isMyCar;
	public int lapcount;
	public bool m_BoosterEnable;
	public bool m_MissionHit;
	public int Beads;
	public CoinParent coinParent;

	public virtual void GameClear()
	{
	}

	public virtual void SetSpeedRank(int rank)
	{
	}
}
