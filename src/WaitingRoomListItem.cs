using UnityEngine;
using System.Collections;

// One room of the room list; it keeps the address the join button connects to.
[System.Serializable]
public class WaitingRoomListItem : MonoBehaviour
{
	public UILabel m_HostID;
	public UILabel m_Info;
	public UISprite m_Mode;
	public UILabel m_JoinCount;

	public string m_IP;
	public int m_Port;
	public bool m_UseNat;

	public virtual void SetItem(string hostId, string info, string mode, string joinCount, string ip, int port, bool useNat)
	{
		m_HostID.text = hostId;
		m_Info.text = info;
		m_Mode.spriteName = mode;
		m_JoinCount.text = joinCount;
		m_IP = ip;
		m_Port = port;
		m_UseNat = useNat;
	}
}
