using UnityEngine;
using System.Collections;

// The room list panel; its title shows which list it holds: 0 online rooms, 1 Wi-Fi rooms. The panel
// keeps the title it was given when it is shown again.
[System.Serializable]
public class WaitingRoomList : MonoBehaviour
{
	public GameObject[] m_Titles;
	private int m_Type;

	public virtual void OnEnable() { SetTitle(m_Type); }

	public virtual void SetTitle(int type)
	{
		m_Type = type;
		for (int i = 0; i < m_Titles.Length; i++)
			m_Titles[i].SetActiveRecursively(i == type);
	}
}
