using UnityEngine;
using System.Collections;

/// <summary>
/// One slot of an ItemSlotRoot page: shows one part (name, owned and equipped marks); a click
/// hands its index to the root. An empty slot is hidden.
/// </summary>
[System.Serializable]
public class ItemSlot : MonoBehaviour {

	public ItemSlotRoot m_Root;
	public int m_Index;
	public int m_PartID = -1;
	public UILabel m_NameLabel;
	public GameObject m_ClickedMark;
	public GameObject m_OwnedMark;
	public GameObject m_EquippedMark;

	public virtual void SetItem(int partId, string name, bool owned, bool equipped)
	{
		m_PartID = partId;
		gameObject.active = partId != -1;
		m_NameLabel.text = name;
		m_OwnedMark.active = owned;
		m_EquippedMark.active = equipped;
	}

	public virtual void SetClicked(bool clicked)
	{
		m_ClickedMark.active = clicked;
	}

	public virtual void OnClick()
	{
		m_Root.OnItemClick(m_Index);
	}
}
