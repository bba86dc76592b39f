/*
 * Runs the car stat upgrade screen for four stats (speed, handling, accel and armor), kept in
 * parallel arrays indexed 0 to 3. Init maps each index to its database column names and finds the
 * child widgets of each upgrade button. LoadInfoFromDB copies the selected car's levels, values
 * and per-level costs, plus the user's kpoint balance, from the database held by the main lounge
 * script. Each OnUpgradeBtnClick spends kpoint and raises a level only in memory, then redraws the
 * bars and buttons. OnCompleteBtnClick writes the result to the database, while OnCancelBtnClick
 * and OnBackBtnClick discard it by reloading. LoadInfoFromDB must run before the draw and click
 * handlers, which read the arrays it fills.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class KLounge_UpgradeUI : MonoBehaviour {

	private int m_Index;
	
	public GameObject m_MainUI;
	public KLounge_MainUI m_MainUIScript;
	
	/// <summary>
	/// Back sliders show the value including this session's pending upgrades. Forward sliders keep
	/// the value last loaded, so the two differ once an upgrade is pending.
	/// </summary>
	public UISlider[] m_UpgradeBwSliders;
	public UISlider[] m_UpgradeFwSliders;
	public GameObject[] m_UpgradeBtns;
	/// <summary>
	/// Per-button widgets found by child name in Init, stored untyped and cast back with as at each
	/// use.
	/// </summary>
	private UnityScript.Lang.Array m_BtnNumSprites = new UnityScript.Lang.Array();
	private UnityScript.Lang.Array m_BtnLabels = new UnityScript.Lang.Array();
	private UnityScript.Lang.Array m_SelectedSprites = new UnityScript.Lang.Array();
	private UnityScript.Lang.Array m_CoinSprites = new UnityScript.Lang.Array();
	private UnityScript.Lang.Array m_BtnCount = new UnityScript.Lang.Array();
	
	public UILabel m_TotalKpointLabel;
	public UISprite m_CoinSprite;
	public GameObject m_CompleteBtn;
	public GameObject m_CancelBtn;
	public UILabel m_BarKpoint;
	
	private UnityScript.Lang.Array m_ScrSliderValue = new UnityScript.Lang.Array();
	private UnityScript.Lang.Array m_DesSliderValue = new UnityScript.Lang.Array();
	
	/// <summary>
	/// Number sprite names are built as prefix plus the next level, e.g. upgrade_number_on_3; the
	/// max sprite name is used whole.
	/// </summary>
	private string m_WNumSpriteStr;
	private string m_RNumSpriteStr;
	private string m_MaxSpriteStr;
	
	/// <summary>
	/// Database column names per stat index. Current values and levels come from the car row; max
	/// values, max levels and costs come from the upgrade table row.
	/// </summary>
	private UnityScript.Lang.Array m_CurValueStr = new UnityScript.Lang.Array();
	private UnityScript.Lang.Array m_CurLevelStr = new UnityScript.Lang.Array();
	private UnityScript.Lang.Array m_MaxValueStr = new UnityScript.Lang.Array();
	private UnityScript.Lang.Array m_MaxLevelStr = new UnityScript.Lang.Array();
	private UnityScript.Lang.Array m_uKpointStr = new UnityScript.Lang.Array();
	
	/// <summary>
	/// Per-stat slider ranges, in the same order as the stat keys below (speed, handling, accel,
	/// armor). The "end" entry is the value at the full end of the bar, not a span.
	/// </summary>
	private float[] m_SliderEnd = new float[] {145f, 40f, 15f, 1700f};
	/// <summary>
	/// Value at the empty end of each bar; SetUpgradeBars maps a stat value between start and end
	/// onto the slider.
	/// </summary>
	private float[] m_SliderStart = new float[] {40f, 0f, 0f, 300f};
	
	/// <summary>
	/// Working copies of the stat data, filled by LoadInfoFromDB and changed in place by pending
	/// upgrades until they are committed or reloaded.
	/// </summary>
	private UnityScript.Lang.Array m_CurValue = new UnityScript.Lang.Array();
	private UnityScript.Lang.Array m_UnitValue = new UnityScript.Lang.Array();
	private UnityScript.Lang.Array m_CurLevel = new UnityScript.Lang.Array();
	private UnityScript.Lang.Array m_MaxValue = new UnityScript.Lang.Array();
	private UnityScript.Lang.Array m_MaxLevel = new UnityScript.Lang.Array();
	private UnityScript.Lang.Array m_uKpoint = new UnityScript.Lang.Array();
	
	private string userid;
	
	private int m_CurSelectedCar;
	
	// database
	private kRacingDB m_Database;
	
	/// <summary>
	/// Balance after pending upgrades are deducted; it reaches the database only in
	/// OnCompleteBtnClick.
	/// </summary>
	private int m_MyKpoint;
	/// <summary>
	/// Total spent across all stats in the current unsaved session; m_TotalUpgradeKpoint holds the
	/// same total per stat.
	/// </summary>
	private int m_TotalKpoint;
	private int[] m_TotalUpgradeKpoint;
	
	private Hashtable m_HT_MyCarInfo;
	private Hashtable m_HT_MyUpgradeInfo;
	private Hashtable m_HT_MyInfo;
	
	public GameObject m_PopupBox;
	
	/// <summary>
	/// Number of pending upgrades per stat; a nonzero count switches that stat's number sprite to
	/// the on variant.
	/// </summary>
	private int[] m_UpgradeCount;
	/// <summary>
	/// True once any upgrade is pending. It stops SetUpgradeBtns and SetUpgradeBars from resetting
	/// labels, button visibility and the forward sliders.
	/// </summary>
	private bool m_isUpgraded = false;
	
	public GameObject m_TweenPosition;
	
	public void Start ()
	{
		Init();
	}
	
	public void Update () {
		
	}
	
	public void Init()
	{
		m_CurValueStr[0] = "speed";
		m_CurValueStr[1] = "handling";
		m_CurValueStr[2] = "accel";
		m_CurValueStr[3] = "armor";
		
		m_CurLevelStr[0] = "upSpeedLevel";
		m_CurLevelStr[1] = "upHandlingLevel";
		m_CurLevelStr[2] = "upAccelLevel";
		m_CurLevelStr[3] = "upArmorLevel";
		
		m_MaxValueStr[0] = "speed";
		m_MaxValueStr[1] = "handling";
		m_MaxValueStr[2] = "accel";
		m_MaxValueStr[3] = "armor";
		
		m_MaxLevelStr[0] = "maxSpeedLevel";
		m_MaxLevelStr[1] = "maxHandlingLevel";
		m_MaxLevelStr[2] = "maxAccelLevel";
		m_MaxLevelStr[3] = "maxArmorLevel";
		
		m_uKpointStr[0] = "Kp_speed";
		m_uKpointStr[1] = "Kp_handling";
		m_uKpointStr[2] = "Kp_accel";
		m_uKpointStr[3] = "Kp_armor";
		
		m_TotalKpoint = 0;
		
		m_WNumSpriteStr = "upgrade_number_off_";
		m_RNumSpriteStr = "upgrade_number_on_";
		m_MaxSpriteStr = "upgrade_number_max";
		
		// Both per-stat counters are sized from the inspector button array, so that array must
		// hold one button per stat key.
		m_UpgradeCount = new int[m_UpgradeBtns.Length];
		m_TotalUpgradeKpoint = new int[m_UpgradeBtns.Length];
		
		if ( m_UpgradeBtns.Length > 0 )
		{
			for ( int i = 0; i < m_UpgradeBtns.Length; i++ )
			{
				// Each button needs children named UpgradeNum, Label, SelectSprite and CoinSprite,
				// or the chained lookup fails with a null reference.
				m_BtnNumSprites[i] = m_UpgradeBtns[i].transform.FindChild("UpgradeNum").gameObject.GetComponent<UISprite>();
				m_BtnLabels[i] = m_UpgradeBtns[i].transform.FindChild("Label").gameObject.GetComponent<UILabel>();
				m_SelectedSprites[i] = m_UpgradeBtns[i].transform.FindChild("SelectSprite").gameObject;
				m_CoinSprites[i] = m_UpgradeBtns[i].transform.FindChild("CoinSprite").gameObject;
				
				m_TotalUpgradeKpoint[i] = 0;
			}
		}
	}
	
	public void LoadInfoFromDB()
	{
		// Database, user and car come from the main lounge script, so its selection decides which
		// car is upgraded. Only the first row of each query is used.
		m_Database = m_MainUIScript.m_Database;
		userid = m_MainUIScript.userid;
		m_CurSelectedCar = m_MainUIScript.m_CurSelectedCar;
		
		ArrayList arr = m_Database.GetSelectedCarInfo(m_CurSelectedCar, userid);
		m_HT_MyCarInfo = (Hashtable)arr[0];
		
		arr = m_Database.GetUpgradeTableForCar( m_CurSelectedCar );
		m_HT_MyUpgradeInfo = (Hashtable)arr[0];
		
		arr = m_Database.GetUserInfo(userid);
		m_HT_MyInfo = (Hashtable)arr[0];
		
		m_MyKpoint = System.Convert.ToInt32(m_HT_MyInfo["kpoint"]);
		
		for ( int i = 0; i < m_UpgradeBtns.Length; i++ )
		{
			m_CurValue[i] = m_HT_MyCarInfo[m_CurValueStr[i]];
			m_CurLevel[i] = m_HT_MyCarInfo[m_CurLevelStr[i]];
			
			m_MaxValue[i] = m_HT_MyUpgradeInfo[m_MaxValueStr[i]];
			m_MaxLevel[i] = m_HT_MyUpgradeInfo[m_MaxLevelStr[i]];
			m_uKpoint[i] = m_HT_MyUpgradeInfo[m_uKpointStr[i]];
			
			float crValue = System.Convert.ToSingle(m_CurValue[i]);
			int crLevel = System.Convert.ToInt32(m_CurLevel[i]);
			float mValue = System.Convert.ToSingle(m_MaxValue[i]);
			int mLevel = System.Convert.ToInt32(m_MaxLevel[i]);
			
			// Average gain per remaining level, e.g. value 100 at level 2 with max 140 at level 6
			// gives (140-100)/(6-2) = 10.
			m_UnitValue[i] = (mValue - crValue) / (mLevel - crLevel);
		}
	}
	
	public void SetUpgradeBtns()
	{
		for ( int i = 0; i < m_UpgradeBtns.Length; i++ )
		{
			int level = System.Convert.ToInt32(m_CurLevel[i]);
			Vector3 scale;
			
			// A stat at max level gets the wide max sprite (98x36). Otherwise the sprite shows the
			// next level to buy: level 2 shows upgrade_number_on_3 if this stat has a pending
			// upgrade, and upgrade_number_off_3 if not.
			if ( System.Convert.ToInt32(m_CurLevel[i]) == System.Convert.ToInt32(m_MaxLevel[i]) )
			{
				(m_BtnNumSprites[i] as UISprite).spriteName = m_MaxSpriteStr;
				scale = (m_BtnNumSprites[i] as UISprite).gameObject.transform.localScale;
				scale.x = 98;
				(m_BtnNumSprites[i] as UISprite).gameObject.transform.localScale = scale;
				scale = (m_BtnNumSprites[i] as UISprite).gameObject.transform.localScale;
				scale.y = 36;
				(m_BtnNumSprites[i] as UISprite).gameObject.transform.localScale = scale;
			}
			else
			{
				(m_BtnNumSprites[i] as UISprite).spriteName = (m_UpgradeCount[i] != 0) ? m_RNumSpriteStr + (level + 1) : m_WNumSpriteStr + (level + 1);
				scale = (m_BtnNumSprites[i] as UISprite).gameObject.transform.localScale;
				scale.x = 46;
				(m_BtnNumSprites[i] as UISprite).gameObject.transform.localScale = scale;
				scale = (m_BtnNumSprites[i] as UISprite).gameObject.transform.localScale;
				scale.y = 52;
				(m_BtnNumSprites[i] as UISprite).gameObject.transform.localScale = scale;
			}
			
			// While upgrades are pending, the labels keep the per-stat kpoint totals written by
			// OnUpgradeBtnClick, so they are reset only when nothing is pending.
			if ( !m_isUpgraded )
			{
				if ( System.Convert.ToInt32(m_CurLevel[i]) == System.Convert.ToInt32(m_MaxLevel[i]) )
				{
					m_UpgradeBtns[i].active = false;
					(m_BtnLabels[i] as UILabel).text = string.Empty;
				}
				else
				{
					m_UpgradeBtns[i].active = true;
					(m_BtnLabels[i] as UILabel).text = ChangeLanguagePack.GetText(TextType.UPGRADE);
				}
			}
		}
	}
	
	public void SetUpgradeBars()
	{
		for ( int i = 0; i < m_UpgradeBtns.Length; i++ )
		{
			float crValue = System.Convert.ToSingle(m_CurValue[i]);
			
			// Normalizes to the slider range and adds a fixed 0.04, e.g. speed 92.5 gives
			// (92.5-40)/(145-40)+0.04 = 0.54.
			m_UpgradeBwSliders[i].sliderValue = (crValue - m_SliderStart[i]) / (m_SliderEnd[i] - m_SliderStart[i]) + 0.04f;
			
			if ( !m_isUpgraded )
				m_UpgradeFwSliders[i].sliderValue = m_UpgradeBwSliders[i].sliderValue;
		}
	}
	
	public void OnUpgradeBtnClick(int index)
	{
		int level = System.Convert.ToInt32(m_CurLevel[index]);
		
		// Reads the upgrade row for the next level. If the row exists, its cost and value columns
		// overwrite this stat's entries; if not, the previously loaded cost and value are reused.
		ArrayList uTbl = m_Database.GetUpgradeTableForCarByLevel( m_CurSelectedCar, level + 1 );
		
		if ( uTbl.Count != 0 )
		{
		 	m_HT_MyUpgradeInfo = (Hashtable)uTbl[0];
			
		 	m_uKpoint[index] = m_HT_MyUpgradeInfo[m_uKpointStr[index]];
		 	
		 	m_MaxValue[index] = m_HT_MyUpgradeInfo[m_MaxValueStr[index]];
		}
		
		int uKpoint = System.Convert.ToInt32(m_uKpoint[index]);
		
		// The cost is deducted only from the in-memory balance; nothing is saved until
		// OnCompleteBtnClick.
		if ( m_MyKpoint >= uKpoint )
		{
			m_isUpgraded = true;
			m_UpgradeCount[index]++;
			
			m_MyKpoint -= uKpoint;
			m_TotalKpoint += uKpoint;
			m_TotalKpointLabel.text = string.Format("{0}", m_TotalKpoint);
			
			// The new level's value column becomes the current value, so the bar jumps straight to
			// that level's value.
			m_CurLevel[index] = ++level;
			
			float mValue = System.Convert.ToSingle(m_MaxValue[index]);
			
			m_CurValue[index] = mValue;
			
			// Bars and buttons are redrawn after m_isUpgraded is set, so the per-stat total label
			// written below is not overwritten.
			SetUpgradeBars();
			SetUpgradeBtns();
			
			if ( System.Convert.ToInt32(m_CurLevel[index]) == System.Convert.ToInt32(m_MaxLevel[index]) )
			{
				m_UpgradeBtns[index].active = false;
				(m_CoinSprites[index] as GameObject).active = false;
			}
			
			// The button label now shows what this stat has cost in the session, e.g. upgrades at
			// 300 and 450 show 750.
			m_TotalUpgradeKpoint[index] += uKpoint;
			(m_BtnLabels[index] as UILabel).text = string.Format("{0}", m_TotalUpgradeKpoint[index]);
			
			(m_SelectedSprites[index] as GameObject).active = true;
			(m_CoinSprites[index] as GameObject).active = true;
			
			m_CoinSprite.gameObject.active = true;
			
			m_CompleteBtn.active = true;
			m_CancelBtn.active = true;
			
			m_MainUIScript.AddChangedCar(m_CurSelectedCar);
		}
		else
		{
			// With too little kpoint nothing changes, and a localized message pops up.
			PopupBox( ChangeLanguagePack.GetText(TextType.MESSAGE21) );
		}
	}
	
	public void OnCompleteBtnClick()
	{
		// Values are truncated to int when saved, and the fixed indices 0 to 3 below require four
		// stats.
		CarParts curParts = m_MainUIScript.m_CurParts;
		
		float[] crValue = new float[m_UpgradeBtns.Length];
		int[] level = new int[m_UpgradeBtns.Length];
		for ( int i = 0; i < m_UpgradeBtns.Length; i++ )
		{
			crValue[i] = System.Convert.ToSingle(m_CurValue[i]);
			level[i] = System.Convert.ToInt32(m_CurLevel[i]);
		}
		
		// These writes must happen before OnCancelBtnClick, which reloads from the database and
		// would otherwise drop the pending levels, values and balance.
		m_Database.UpdateKPoint(userid, m_MyKpoint);
		m_Database.UpdateCarInfoLV(level[0],level[1],level[2],level[3], (int)crValue[0], (int)crValue[1], (int)crValue[2], (int)crValue[3], userid, curParts.GetCid());
		
		m_BarKpoint.text = string.Format("{0}", m_MyKpoint);
		
		SMDebug.Log("m_MyKpoint : " + m_MyKpoint);
		
		OnCancelBtnClick();
		
		m_MainUIScript.UpdateStatusBar();
	}
	
	public void OnCancelBtnClick()
	{
		// Session state is cleared first so the redraw below resets labels, buttons and forward
		// sliders. The database reload then restores the balance and stats, undoing any unsaved
		// upgrades.
		m_isUpgraded = false;
		
		for (int i = 0; i < m_UpgradeBtns.Length; i++ )
		{
			m_UpgradeCount[i] = 0;
			m_TotalUpgradeKpoint[i] = 0;
			(m_SelectedSprites[i] as GameObject).active = false;
			(m_CoinSprites[i] as GameObject).active = false;
		}
		
		m_CoinSprite.gameObject.active = false;
		
		m_CompleteBtn.active = false;
		m_CancelBtn.active = false;
		
		m_TotalKpoint = 0;
		m_TotalKpointLabel.text = "";
		
		LoadInfoFromDB();
		
		SetUpgradeBars();
		SetUpgradeBtns();
	}
	
	public void PopupBox(string message)
	{
		// A null or empty message leaves the popup hidden.
		if ( !string.IsNullOrEmpty(message) )
		{
			m_PopupBox.transform.FindChild("Label").gameObject.GetComponent<UILabel>().text = message;
			m_PopupBox.SetActiveRecursively(true);
		}
	}
	
	public void OnBackBtnClick()
	{
		// Discards pending upgrades, returns to main mode 0 with the car turned to 270, and sends
		// ActiveObj with this object to the main UI.
		m_MainUIScript.m_UIModeNum = 0;
		OnCancelBtnClick();
		m_MainUIScript.m_CurParts.rotateAnim(270);
		m_MainUIScript.StageMove(0.25f, false);
		
		m_MainUI.SendMessage("ActiveObj", this.gameObject, SendMessageOptions.DontRequireReceiver);
	}
}
