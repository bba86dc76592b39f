using UnityEngine;

// One row of the challenge, total and award rankings: place, car, player, rating; the player's own
// row is marked.
[System.Serializable]
public class MultiRankItem : MonoBehaviour {

	public UILabel m_Rank;
	public UISprite m_Car;
	public UILabel m_UserName;
	public UILabel m_UserRating;
	public UILabel m_UserRatingShadow;
	public GameObject m_MyMark;

	// rank is 0-based; an unranked row (below 0) shows "-".
	public virtual void SetRankItem(int rank, int carId, string userId, int win, int lose, bool isMine)
	{
		m_Rank.text = rank < 0 ? "-" : string.Format("{0}", rank + 1);
		// carId is the server id (LoadingMain.aiPartType of the model).
		m_Car.spriteName = LoadingMain.aiModelName[System.Array.IndexOf(LoadingMain.aiPartType, carId)];
		m_UserName.text = userId;
		m_UserRating.text = string.Format("{0}{1}%", ChangeLanguagePack.GetText(TextType.RATING), (win + lose) != 0 ? win * 100 / (win + lose) : 0);
		m_UserRatingShadow.text = m_UserRating.text;
		m_MyMark.active = isMine;
	}
}
