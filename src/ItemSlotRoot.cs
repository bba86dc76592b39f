using UnityEngine;
using System.Collections;

/// <summary>
/// The parts of one type for the selected car, m_ItemSlotMaxNum to a page on m_ItemSlots. The
/// clicked part is tried on the car; it can be bought with kpoint, equipped and unequipped. The
/// colour root also mixes a custom colour on the HSB bar; m_CustomColorBtn shows until it is set.
/// </summary>
[System.Serializable]
public class ItemSlotRoot : MonoBehaviour {

	public KLounge_TunningUI m_TunningUI;
	public int m_ClickedItemID = -1;
	public int m_ClickedItemIndex;
	public GameObject m_CustomColorBtn;
	public bool m_IsReachTargetPage = true;
	public int m_ItemSlotCurPage;
	public int m_ItemSlotMaxNum;
	public ItemSlot[] m_ItemSlots;
	public int m_ItemSlotTargetPage;
	public int m_ReachDirection;
	public string m_DefaultColor = "1 1 1";

	private KLounge_MainUI m_MainUI;
	private kRacingDB m_Database;
	private string userid;
	private int m_PartType;
	private int m_CarId;
	private ArrayList m_Items = new ArrayList();

	// Turns a page a frame in m_ReachDirection until the target page, kept within the pages.
	public virtual void Update()
	{
		if ( m_IsReachTargetPage )
			return;
		int target = Mathf.Clamp(m_ItemSlotTargetPage, 0, (m_Items.Count - 1) / m_ItemSlotMaxNum);
		if ( m_ItemSlotCurPage != target )
			m_ItemSlotCurPage += m_ReachDirection;
		ShowPage();
		if ( m_ItemSlotCurPage == target )
		{
			m_IsReachTargetPage = true;
			m_TunningUI.m_AvoidEventBox.active = false;
		}
	}

	// Lists the parts from page 0; the part the car wears counts as clicked.
	public virtual void SetItems(int partType, int carId)
	{
		m_MainUI = m_TunningUI.m_MainUIScript;
		m_Database = m_MainUI.m_Database;
		userid = m_MainUI.userid;
		m_PartType = partType;
		m_CarId = carId;
		m_Items = m_Database.GetParts(partType, carId);
		m_ItemSlotCurPage = 0;
		m_ItemSlotTargetPage = 0;
		m_IsReachTargetPage = true;
		m_ClickedItemIndex = 0;
		m_ClickedItemID = (int)CarInfo()[kRacingDB.m_PartColumns[partType]];
		m_CustomColorBtn.active = false;
		ShowPage();
		ShowPartLabel();
	}

	public virtual void OnItemClick(int index)
	{
		m_ClickedItemIndex = index;
		m_ClickedItemID = m_ItemSlots[index].m_PartID;
		m_CustomColorBtn.active = false;
		for ( int i = 0; i < m_ItemSlotMaxNum; i++ )
			m_ItemSlots[i].SetClicked(i == index);
		m_MainUI.m_CurParts.SetParts(m_CarId, m_ClickedItemID, true);
		ShowPartLabel();
	}

	public virtual void BuyItem()
	{
		Hashtable part = Part(m_ClickedItemID);
		if ( part == null || m_Database.HasPart(userid, m_ClickedItemID) )
			return;
		int price = (int)part["price"];
		if ( System.Convert.ToInt32(((Hashtable)m_Database.GetUserInfo(userid)[0])["kpoint"]) < price )
		{
			SMUtil.PopupInfoMessage(TextType.MESSAGE21);
			return;
		}
		m_Database.BuyPart(userid, m_ClickedItemID, price);
		m_MainUI.UpdateStatusBar();
		ShowPage();
		ShowPartLabel();
	}

	// Equips the clicked part if owned (or sets the mixed custom colour), or takes the part off.
	public virtual void EquipItem(bool equip)
	{
		if ( equip && m_CustomColorBtn.active )
		{
			m_Database.SetCarColor(userid, m_CarId, m_MainUI.m_CurParts.m_CustomColor);
			m_CustomColorBtn.active = false;
			m_MainUI.ReloadMyCarInfo();
			return;
		}
		if ( equip && !m_Database.HasPart(userid, m_ClickedItemID) )
			return;
		if ( !equip )
			m_ClickedItemID = -1;
		m_Database.SetCarPart(userid, m_CarId, m_PartType, m_ClickedItemID);
		m_MainUI.ReloadMyCarInfo();
		m_MainUI.SetDefaultParts();
		ShowPage();
		ShowPartLabel();
	}

	// Back from mixing: the car shows its saved colour again.
	public virtual void SetCarCustomColor()
	{
		m_MainUI.SetDefaultParts();
		m_CustomColorBtn.active = false;
	}

	// The car's default colour: no colour part, default custom colour.
	public virtual void SetCarDefaultColor()
	{
		m_Database.SetCarColor(userid, m_CarId, m_DefaultColor);
		EquipItem(false);
	}

	public virtual void SetDefaultCustomColor()
	{
		MixColor(m_DefaultColor);
	}

	// Hue, saturation and brightness (0..1) to the "r g b" custom colour.
	public virtual void SetHSBBar(float h, float s, float b)
	{
		string rgb = "";
		foreach ( int n in new int[] {5, 3, 1} )
		{
			float k = (n + h * 6f) % 6f;
			rgb += (b - b * s * System.Math.Max(0f, System.Math.Min(System.Math.Min(k, 4f - k), 1f))) + " ";
		}
		MixColor(rgb.Trim());
	}

	void MixColor(string color)
	{
		m_MainUI.m_CurParts.m_CustomColor = color;
		m_CustomColorBtn.active = true;
	}

	void ShowPage()
	{
		int equipped = (int)CarInfo()[kRacingDB.m_PartColumns[m_PartType]];
		for ( int i = 0; i < m_ItemSlotMaxNum; i++ )
		{
			int n = m_ItemSlotCurPage * m_ItemSlotMaxNum + i;
			Hashtable part = n < m_Items.Count ? (Hashtable)m_Items[n] : null;
			int id = part != null ? (int)part["id"] : -1;
			m_ItemSlots[i].SetItem(id, part != null ? Name(part) : "", m_Database.HasPart(userid, id), id != -1 && id == equipped);
			m_ItemSlots[i].SetClicked(id != -1 && id == m_ClickedItemID);
		}
	}

	// The clicked part's name, with its price while it is not owned; none when nothing is clicked.
	void ShowPartLabel()
	{
		Hashtable part = Part(m_ClickedItemID);
		if ( part == null )
			m_TunningUI.SetNonePartLabel();
		else if ( m_Database.HasPart(userid, m_ClickedItemID) )
			m_TunningUI.SetPartLabel(Name(part));
		else
			m_TunningUI.SetPartLabel2(string.Format("{0} : {1}", Name(part), part["price"]));
	}

	Hashtable CarInfo()
	{
		return (Hashtable)m_Database.GetSelectedCarInfo(m_CarId, userid)[0];
	}

	Hashtable Part(int partId)
	{
		foreach ( Hashtable part in m_Items )
			if ( (int)part["id"] == partId )
				return part;
		return null;
	}

	string Name(Hashtable part)
	{
		return ((string)part["name"]).Split(':')[(int)ChangeLanguagePack.language];
	}
}
