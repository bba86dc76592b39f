using UnityEngine;
using System.Collections;

/// <summary>
/// Garage main screen: the logged-in user's selected car shown on m_CurParts, the status bar, and
/// the stage that slides aside while a sub-screen (upgrade, tuning) is open.
/// </summary>
[System.Serializable]
public class KLounge_MainUI : MonoBehaviour {

	public CarParts m_CurParts;
	public int m_CurSelectedCar;
	public kRacingDB m_Database;
	public int m_UIModeNum;
	public string userid;

	public Transform m_Stage;
	public Vector3 m_StageHomePos;
	public Vector3 m_StageAsidePos;
	public UILabel m_KpointLabel;

	private SharedData m_SharedData;
	private Hashtable m_MyCarInfo;
	private ArrayList m_ChangedCars = new ArrayList();

	public virtual void Awake()
	{
		GameObject sharedDataObj = GameObject.Find("/SharedData");
		m_SharedData = sharedDataObj.GetComponent<SharedData>();
		m_Database = sharedDataObj.GetComponent<kRacingDB>();
		userid = (string)m_SharedData.getData("Name");
		m_MyCarInfo = (Hashtable)m_SharedData.getData("CarInfo");
		m_CurSelectedCar = (int)m_MyCarInfo["carid"];
	}

	public virtual void Start()
	{
		SetDefaultParts();
		UpdateStatusBar();
	}

	public virtual void AddChangedCar(int carId)
	{
		if ( !m_ChangedCars.Contains(carId) )
			m_ChangedCars.Add(carId);
	}

	public virtual void ReloadMyCarInfo()
	{
		m_MyCarInfo = (Hashtable)m_Database.GetSelectedCarInfo(m_CurSelectedCar, userid)[0];
		m_SharedData.setData("CarInfo", m_MyCarInfo);
	}

	// Puts the car's saved colour and parts on the shown car.
	public virtual void SetDefaultParts()
	{
		m_CurParts.m_CustomColor = (string)m_MyCarInfo["carColor"];
		for ( int i = 0; i < kRacingDB.m_PartColumns.Length; i++ )
			m_CurParts.SetParts(m_CurSelectedCar, (int)m_MyCarInfo[kRacingDB.m_PartColumns[i]], true);
	}

	// Slides the stage aside (a sub-screen opens) or home, over time seconds.
	public virtual void StageMove(float time, bool aside)
	{
		StopAllCoroutines();
		StartCoroutine(MoveStage(time, aside ? m_StageAsidePos : m_StageHomePos));
	}

	IEnumerator MoveStage(float time, Vector3 target)
	{
		Vector3 from = m_Stage.localPosition;
		for ( float t = 0; t < time; t += Time.deltaTime )
		{
			m_Stage.localPosition = Vector3.Lerp(from, target, t / time);
			yield return null;
		}
		m_Stage.localPosition = target;
	}

	public virtual void UpdateStatusBar()
	{
		Hashtable user = (Hashtable)m_Database.GetUserInfo(userid)[0];
		m_SharedData.setData("UserInfo", user);
		m_KpointLabel.text = string.Format("{0}", user["kpoint"]);
	}
}
