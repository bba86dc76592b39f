using UnityEngine;

/// <summary>
/// The player's lap on the game GUI.
/// </summary>
[System.Serializable]
public class LapCounter : MonoBehaviour {

	public UILabel m_Label;
	public int m_Lap = 1;

	public virtual void IncreseLapCount()
	{
		m_Lap++;
		m_Label.text = m_Lap.ToString();
	}
}
