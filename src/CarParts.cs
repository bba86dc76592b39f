using UnityEngine;
using System.Collections;

/// <summary>
/// The parts a car wears, one on each slot (the parts table's types: 0 bumper, 1 wheel, 2 muffler,
/// 3 spoiler, 4 colour, 5 decal), its custom colour, its handling, and its turn on the garage stage.
/// </summary>
[System.Serializable]
public class CarParts : MonoBehaviour {

	public bool CarDecoAni;
	public string m_CustomColor;
	public int[] m_Parts = {-1, -1, -1, -1, -1, -1};
	public float m_RotateTime = 0.5f;

	// Handling (CarControl.steerMax) of the AI cars by ability name.
	public static string[] m_AbilityNames = {"AIMorning", "AIRay", "AIPride", "AIK3", "AISoul", "AIK5", "AISportageR", "AISorentoR", "AIMohave", "AIK7", "AIK9", "AIGT"};
	public static float[] m_AbilitySteer = {20, 20, 21, 22, 22, 24, 23, 23, 24, 25, 26, 28};

	int m_Cid;
	float m_FromAngle, m_ToAngle, m_RotateLeft;

	// Puts the part on its slot from the parts table. -1 names no slot: it takes off the parts that the
	// car's saved row leaves empty.
	public virtual void SetParts(int carId, int partId, bool applyNow)
	{
		m_Cid = carId;
		if(partId == -1)
		{
			Hashtable car = CarInfo();
			for(int i = 0; i < m_Parts.Length; i++)
				if((int)car[kRacingDB.m_PartColumns[i]] == -1)
					m_Parts[i] = -1;
			return;
		}
		foreach(Hashtable part in Database().GetPart(partId))
			m_Parts[(int)part["type"]] = partId;
	}

	public virtual void SetAbility()
	{
		Control().steerMax = (int)CarInfo()["handling"];
	}

	public virtual void SetAbility(string abilityName)
	{
		for(int i = 0; i < m_AbilityNames.Length; i++)
			if(m_AbilityNames[i].Equals(abilityName))
				Control().steerMax = m_AbilitySteer[i];
	}

	public virtual int GetCid()
	{
		return m_Cid;
	}

	// Turns the car to the y angle over m_RotateTime, the shorter way round.
	public virtual void rotateAnim(float angle)
	{
		m_FromAngle = transform.localEulerAngles.y;
		m_ToAngle = m_FromAngle + ((angle - m_FromAngle) % 360 + 540) % 360 - 180;
		m_RotateLeft = m_RotateTime;
	}

	public virtual void Update()
	{
		if(m_RotateLeft <= 0)
			return;
		m_RotateLeft -= Time.deltaTime;
		Vector3 angles = transform.localEulerAngles;
		angles.y = m_ToAngle + (m_FromAngle - m_ToAngle) * Mathf.Clamp01(m_RotateLeft / m_RotateTime);
		transform.localEulerAngles = angles;
	}

	// The saved row of the car whose parts this holds.
	Hashtable CarInfo()
	{
		string userid = (string)((SharedData)GameObject.Find("/SharedData").GetComponent(typeof(SharedData))).getData("Name");
		return (Hashtable)Database().GetSelectedCarInfo(m_Cid, userid)[0];
	}

	kRacingDB Database()
	{
		return (kRacingDB)GameObject.Find("/SharedData").GetComponent(typeof(kRacingDB));
	}

	CarControl Control()
	{
		return (CarControl)GetComponent(typeof(CarControl));
	}
}
