using UnityEngine;
using System.Collections;

// The room list panel; its title shows which list it holds: 0 online rooms, 1 Wi-Fi rooms.
[System.Serializable]
public class WaitingRoomList : MonoBehaviour
{
	public GameObject[] m_Titles;

	public virtual void SetTitle(int type)
	{
		for (int i = 0; i < m_Titles.Length; i++)
			m_Titles[i].SetActiveRecursively(i == type);
	}
}
