/*
 * Drives the car tuning screen, with six part categories (bumper, wheel, muffler, spoiler, color,
 * decal, numbered 0 to 5 by the tab handlers), each with its own ItemSlotRoot in m_ItemSlotRoots.
 * m_PartType selects the active category, and most handlers just forward buying, equipping, colour
 * and paging actions to that root. Tab handlers turn the car model to a set angle, apply the item
 * picked in the category being left, switch m_PartType, refresh the car through the main lounge
 * script and refill the new category's slots. The back button either closes the custom colour
 * state or leaves the screen for main mode 0.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class KLounge_TunningUI : MonoBehaviour {

	public GameObject m_MainUI;
	public KLounge_MainUI m_MainUIScript;
	
	public GameObject m_AvoidEventBox;
	
	public GameObject m_LeftArrowBtn;
	public GameObject m_RightArrowBtn;
	public GameObject m_BumperBtn;
	public GameObject m_WheelBtn;
	public GameObject m_MufflerBtn;
	public GameObject m_SpoilerBtn;
	public GameObject m_ColorBtn;
	public GameObject m_DecalBtn;
	
	public GameObject m_TweenPosition;
	
	// database
	public SharedData m_SharedData;
	public kRacingDB m_Database;
	
	private ArrayList m_MyCarInfoTbl;
	/// <summary>
	/// Filled by LoadDB; only its count is logged here.
	/// </summary>
	private ArrayList m_PartsTbl;
	
	public int m_CurSelectedCar;
	
	/// <summary>
	/// Index of the active category into m_ItemSlotRoots and offset for localized label keys; it
	/// must stay below the array length.
	/// </summary>
	public int m_PartType;
	public int m_MaxPartNum = 6;
	
	public GameObject[] m_TopMenuBtns;
	public ItemSlotRoot[] m_ItemSlotRoots;
	
	public UILabel[] m_PartsLabel;
	
	private string[] m_PartsText0;
	private string[] m_PartsText1;
	private string[] m_PartsText2;
	private string[] m_PartsText3;
	
	public void Start ()
	{
		Init();
	}
	
	public void Update () {
		
	}
	
	public void Init()
	{
		// initialize text array
		m_PartsText0 = new string[m_MaxPartNum];
		m_PartsText1 = new string[m_MaxPartNum];
		m_PartsText2 = new string[m_MaxPartNum];
		m_PartsText3 = new string[m_MaxPartNum];
		
		// load database from DB
		LoadDB();
	}
	
	public void LoadDB()
	{
		// get database info
		GameObject sharedDataObj = GameObject.Find("/SharedData");
		// Requires a root object named SharedData carrying both SharedData and kRacingDB
		// components. Parts are read for the part type current at Start, which is 0 unless set in
		// the inspector.
		m_SharedData = sharedDataObj.GetComponent<SharedData>();
		m_Database = sharedDataObj.GetComponent<kRacingDB>();
		
		m_CurSelectedCar = m_MainUIScript.m_CurSelectedCar;
		m_PartsTbl = m_Database.GetParts(m_PartType, m_CurSelectedCar);
		
		SMDebug.Log("m_PartsTbl.Count : " + m_PartsTbl.Count);
	}
	
	public void SetPartType(int partType)
	{
		m_PartType = partType;
	}
	
	public void OnBumperBtnClick()
	{
		// SetParts runs before SetPartType, so it applies the item clicked in the category being
		// left, not in the bumper category. Only this handler refreshes m_CurSelectedCar from the
		// main script; the other tabs use the stored value.
		m_BumperBtn.SendMessage("ActiveObj");
		m_CurSelectedCar = m_MainUIScript.m_CurSelectedCar;
		m_MainUIScript.m_CurParts.rotateAnim(250);
		m_MainUIScript.m_CurParts.SetParts(m_CurSelectedCar, m_ItemSlotRoots[m_PartType].m_ClickedItemID, false);
		SetPartType(0);
		m_MainUIScript.ReloadMyCarInfo();
		m_MainUIScript.SetDefaultParts();
		m_ItemSlotRoots[m_PartType].SetItems(m_PartType, m_CurSelectedCar);
	}
	
	public void OnWheelBtnClick()
	{
		// Same steps as the other tabs, except that the new slots are filled before the car info
		// reload rather than after it.
		m_WheelBtn.SendMessage("ActiveObj");
		m_MainUIScript.m_CurParts.rotateAnim(330);
		m_MainUIScript.m_CurParts.SetParts(m_CurSelectedCar, m_ItemSlotRoots[m_PartType].m_ClickedItemID, false);
		SetPartType(1);
		m_ItemSlotRoots[m_PartType].SetItems(m_PartType, m_CurSelectedCar);
		m_MainUIScript.ReloadMyCarInfo();
		m_MainUIScript.SetDefaultParts();
	}
	
	public void OnMufflerBtnClick()
	{
		m_MufflerBtn.SendMessage("ActiveObj");
		m_MainUIScript.m_CurParts.rotateAnim(30);
		m_MainUIScript.m_CurParts.SetParts(m_CurSelectedCar, m_ItemSlotRoots[m_PartType].m_ClickedItemID, false);
		SetPartType(2);
		m_MainUIScript.ReloadMyCarInfo();
		m_MainUIScript.SetDefaultParts();
		m_ItemSlotRoots[m_PartType].SetItems(m_PartType, m_CurSelectedCar);
	}
	
	public void OnSpoilerBtnClick()
	{
		m_SpoilerBtn.SendMessage("ActiveObj");
		m_MainUIScript.m_CurParts.rotateAnim(100);
		m_MainUIScript.m_CurParts.SetParts(m_CurSelectedCar, m_ItemSlotRoots[m_PartType].m_ClickedItemID, false);
		SetPartType(3);
		m_MainUIScript.ReloadMyCarInfo();
		m_MainUIScript.SetDefaultParts();
		m_ItemSlotRoots[m_PartType].SetItems(m_PartType, m_CurSelectedCar);
	}
	
	public void OnColorBtnClick()
	{
		m_ColorBtn.SendMessage("ActiveObj");
		m_MainUIScript.m_CurParts.rotateAnim(340);
		m_MainUIScript.m_CurParts.SetParts(m_CurSelectedCar, m_ItemSlotRoots[m_PartType].m_ClickedItemID, false);
		SetPartType(4);
		m_MainUIScript.ReloadMyCarInfo();
		m_MainUIScript.SetDefaultParts();
		m_ItemSlotRoots[m_PartType].SetItems(m_PartType, m_CurSelectedCar);
	}
	
	public void OnDecalBtnClick()
	{
		m_DecalBtn.SendMessage("ActiveObj");
		m_MainUIScript.m_CurParts.rotateAnim(180);
		m_MainUIScript.m_CurParts.SetParts(m_CurSelectedCar, m_ItemSlotRoots[m_PartType].m_ClickedItemID, false);
		SetPartType(5);
		m_MainUIScript.ReloadMyCarInfo();
		m_MainUIScript.SetDefaultParts();
		m_ItemSlotRoots[m_PartType].SetItems(m_PartType, m_CurSelectedCar);
	}
	
	/// <summary>
	/// This handler and the following ones act only on the active category's slot root.
	/// </summary>
	public void OnBuyItemBtnClick()
	{
		m_ItemSlotRoots[m_PartType].BuyItem();
	}
	
	public void OnEquipItemBtnClick()
	{
		m_ItemSlotRoots[m_PartType].EquipItem(true);
	}
	
	public void OnUnEquipItemBtnClick()
	{
		m_ItemSlotRoots[m_PartType].EquipItem(false);
	}
	
	public void OnDefaultColorBtnClick()
	{
		m_ItemSlotRoots[m_PartType].SetCarDefaultColor();
	}
	
	public void OnDefaultDecalBtnClick()
	{
		// Clears the decal on the object tagged CarBody, then unequips the selected decal item. If
		// no such object exists, the call throws before the unequip.
		DecalRenderer decalRenderer = GameObject.FindWithTag("CarBody").GetComponent<DecalRenderer>();
		decalRenderer.setDecal("", null);
		
		m_ItemSlotRoots[m_PartType].EquipItem(false);
	}
	
	public void OnSetCustomColorBtnClick()
	{
		m_ItemSlotRoots[m_PartType].EquipItem(true);
	}
	
	public void OnDefaultCustomColorBtnClick()
	{
		m_ItemSlotRoots[m_PartType].SetDefaultCustomColor();
	}
	
	public void OnLeftArrowBtnClick()
	{
		// Shows m_AvoidEventBox and asks the slot root to page one step left; the root performs
		// the move from the target page, direction and not-reached flag set here.
		m_AvoidEventBox.active = true;
		
		m_ItemSlotRoots[m_PartType].m_ItemSlotTargetPage = m_ItemSlotRoots[m_PartType].m_ItemSlotCurPage - 1;
		m_ItemSlotRoots[m_PartType].m_ReachDirection = -1;
		m_ItemSlotRoots[m_PartType].m_IsReachTargetPage = false;
	}
	
	public void OnRightArrowBtnClick()
	{
		m_AvoidEventBox.active = true;
		
		m_ItemSlotRoots[m_PartType].m_ItemSlotTargetPage = m_ItemSlotRoots[m_PartType].m_ItemSlotCurPage + 1;
		m_ItemSlotRoots[m_PartType].m_ReachDirection = 1;
		m_ItemSlotRoots[m_PartType].m_IsReachTargetPage = false;
	}
	
	public void OnHSBSliderDrag(float h, float s, float b)
	{
		m_ItemSlotRoots[m_PartType].SetHSBBar(h, s, b);
	}
	
	public void SetPartLabel(string text)
	{
		// The format key is PART_LABEL offset by m_PartType, so the language pack needs one
		// consecutive entry per category, e.g. part type 3 reads PART_LABEL + 3. Only the first of
		// the four labels is filled; the rest are cleared.
		m_PartsLabel[0].text = string.Format(ChangeLanguagePack.GetText(TextType.PART_LABEL + m_PartType), text);
		m_PartsLabel[1].text = string.Empty;
		m_PartsLabel[2].text = string.Empty;
		m_PartsLabel[3].text = string.Empty;
	}
	
	public void SetPartLabel2(string text)
	{
		// Shows the text as given, with no localized format string.
		m_PartsLabel[0].text = text;
		m_PartsLabel[1].text = string.Empty;
		m_PartsLabel[2].text = string.Empty;
		m_PartsLabel[3].text = string.Empty;
	}
	
	public void SetDefaultPartLabel()
	{
		// Uses the ITEM key offset by m_PartType, with the same one-entry-per-category layout as
		// SetPartLabel.
		m_PartsLabel[0].text = ChangeLanguagePack.GetText(TextType.ITEM + m_PartType);
		m_PartsLabel[1].text = string.Empty;
		m_PartsLabel[2].text = string.Empty;
		m_PartsLabel[3].text = string.Empty;
	}
	
	public void SetNonePartLabel()
	{
		m_PartsLabel[0].text = string.Empty;
		m_PartsLabel[1].text = string.Empty;
		m_PartsLabel[2].text = string.Empty;
		m_PartsLabel[3].text = string.Empty;
	}
	
	public void OnBackBtnClick()
	{
		// While the active root's custom colour button is shown, back applies the custom colour
		// and rebuilds the slots, staying on this screen.
		if ( m_ItemSlotRoots[m_PartType].m_CustomColorBtn.active )
		{
			ItemSlotRoot itemSlotRoot = m_ItemSlotRoots[m_PartType];
			
			itemSlotRoot.SetCarCustomColor();
			
			// SetItems can change the clicked index and ID, so both are saved first and restored
			// afterwards, with only the saved slot marked clicked.
			int clickedItemIndex = itemSlotRoot.m_ClickedItemIndex;
			int clickedItemID = itemSlotRoot.m_ClickedItemID;
			
			itemSlotRoot.SetItems(m_PartType, m_CurSelectedCar);
			
			for ( int i=0; i<itemSlotRoot.m_ItemSlotMaxNum; i++ )
			{
				itemSlotRoot.m_ItemSlots[i].SetClicked(false);
			}
			
			itemSlotRoot.m_ClickedItemIndex = clickedItemIndex;
			itemSlotRoot.m_ItemSlots[itemSlotRoot.m_ClickedItemIndex].SetClicked(true);
			
			itemSlotRoot.m_ClickedItemID = clickedItemID;
			
			SetDefaultPartLabel();
		}
		else
		{
			// Otherwise leave tuning: main mode 0, reload the car and its default parts, turn it
			// to 270 and send ActiveObj with this object to the main UI.
			m_MainUIScript.m_UIModeNum = 0;
			m_MainUIScript.ReloadMyCarInfo();
			m_MainUIScript.SetDefaultParts();
			m_MainUIScript.m_CurParts.rotateAnim(270);
			m_MainUIScript.StageMove(0.25f, false);
			
			m_MainUI.SendMessage("ActiveObj", this.gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public void OnBtnPress(GameObject obj)
	{
		GameObject btn;
		Vector3 pos;
		
		// Every tab button is pushed back to z 0 and its grandchild sprite to depth 0 before the
		// pressed one is brought forward.
		btn = m_BumperBtn;
		pos = btn.transform.localPosition;
		pos.z = 0;
		btn.transform.localPosition = pos;
		btn.transform.GetChild(0).GetChild(0).GetComponent<UISprite>().depth = 0;

		btn = m_WheelBtn;
		pos = btn.transform.localPosition;
		pos.z = 0;
		btn.transform.localPosition = pos;
		btn.transform.GetChild(0).GetChild(0).GetComponent<UISprite>().depth = 0;
		
		btn = m_MufflerBtn;
		pos = btn.transform.localPosition;
		pos.z = 0;
		btn.transform.localPosition = pos;
		btn.transform.GetChild(0).GetChild(0).GetComponent<UISprite>().depth = 0;
		
		btn = m_SpoilerBtn;
		pos = btn.transform.localPosition;
		pos.z = 0;
		btn.transform.localPosition = pos;
		btn.transform.GetChild(0).GetChild(0).GetComponent<UISprite>().depth = 0;
		
		btn = m_ColorBtn;
		pos = btn.transform.localPosition;
		pos.z = 0;
		btn.transform.localPosition = pos;
		btn.transform.GetChild(0).GetChild(0).GetComponent<UISprite>().depth = 0;
		
		btn = m_DecalBtn;
		pos = btn.transform.localPosition;
		pos.z = 0;
		btn.transform.localPosition = pos;
		btn.transform.GetChild(0).GetChild(0).GetComponent<UISprite>().depth = 0;
		
		// obj is taken to be the first child of a tab button. Its parent gets z -1 and its own
		// first child sprite gets depth 1, matching the GetChild(0).GetChild(0) path reset above,
		// so the pressed tab draws over the others.
		pos = obj.transform.parent.localPosition;
		pos.z = -1;
		obj.transform.parent.localPosition = pos;
		obj.transform.GetChild(0).GetComponent<UISprite>().depth = 1;
	}
}
