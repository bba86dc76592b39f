using UnityEngine;

[System.Serializable]
public class MultiRankItem : MonoBehaviour {

	public UILabel m_UserRating;
	public UILabel m_UserRatingShadow;

	public virtual void SetRankItem(int rank, int carId, string userId, int win, int lose, bool isMine)
	{
	}
}
