using UnityEngine;

[System.Serializable]
public class ItemSlotRoot : MonoBehaviour {

	public int m_ClickedItemID;
	public int m_ClickedItemIndex;
	public GameObject m_CustomColorBtn;
	public bool m_IsReachTargetPage;
	public int m_ItemSlotCurPage;
	public int m_ItemSlotMaxNum;
	public ItemSlot[] m_ItemSlots;
	public int m_ItemSlotTargetPage;
	public int m_ReachDirection;

	public virtual void SetItems(int partType, int carId)
	{
	}

	public virtual void BuyItem()
	{
	}

	public virtual void EquipItem(bool equip)
	{
	}

	public virtual void SetCarCustomColor()
	{
	}

	public virtual void SetCarDefaultColor()
	{
	}

	public virtual void SetDefaultCustomColor()
	{
	}

	public virtual void SetHSBBar(float h, float s, float b)
	{
	}
}
