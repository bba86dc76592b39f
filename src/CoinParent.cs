using UnityEngine;

/// <summary>
/// The coin holder a car carries: the coins it holds.
/// </summary>
[System.Serializable]
public class CoinParent : MonoBehaviour {

	public int m_Coin;

	public virtual void increaseCoin(int count)
	{
		m_Coin += count;
	}
}
