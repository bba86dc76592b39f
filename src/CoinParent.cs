using UnityEngine;

[System.Serializable]
public class CoinParent : MonoBehaviour {

	public int m_Coin;

	public virtual void increaseCoin(int count)
	{
		m_Coin += count;
	}
}
