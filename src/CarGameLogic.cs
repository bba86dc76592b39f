using UnityEngine;

/// <summary>
/// A car's part in the race: its type, its laps (counted on the lap line, the trigger tagged
/// "Finish", until it clears) and its finishing rank.
/// </summary>
[System.Serializable]
public class CarGameLogic : MonoBehaviour {

	public int m_Type;
	public bool m_isMyCar;
	public int lapcount;
	public bool m_BoosterEnable;
	public bool m_MissionHit;
	public int Beads;
	public CoinParent coinParent;
	public SpeedGameMain speedGameMain;
	public bool m_GameClear;
	public int m_SpeedRank = -1;
	Vector3 m_StartPosition;
	Quaternion m_StartRotation;
	bool m_Placed;

	// A race main takes the car: back to its start place, no laps, an AI car stopped until the count
	// ends; a retry brings the cars of the last race, the player's one still on its free run.
	public virtual void SetRace(SpeedGameMain main)
	{
		if(!m_Placed)
		{
			m_StartPosition = transform.position;
			m_StartRotation = transform.rotation;
			m_Placed = true;
		}
		transform.position = m_StartPosition;
		transform.rotation = m_StartRotation;
		speedGameMain = main;
		lapcount = 0;
		m_GameClear = false;
		m_SpeedRank = -1;
		CarExternalInputAI carAI = GetComponent(typeof(CarExternalInputAI)) as CarExternalInputAI;
		if(carAI)
			carAI.m_Drive = false;
		if(m_isMyCar)
		{
			m_Type = 0;
			Destroy(GetComponent(typeof(CarExternalInputAI)));
			Destroy(GetComponent(typeof(CarExternalInput)));
		}
	}

	public virtual void OnTriggerEnter(Collider other)
	{
		if(other.CompareTag("Finish") && !m_GameClear)
		{
			lapcount++;
			speedGameMain.increaseLapCount(gameObject);
		}
	}

	// The physics' message. A hit mission hands the first contact with a car to the race main; in a quiz
	// race the player's car takes a coin from a car that carries one. Once the race is over, nothing counts.
	public virtual void OnCollisionEnter(Collision collision)
	{
		SmartGameMain smartGameMain = speedGameMain as SmartGameMain;
		if(!smartGameMain || m_GameClear || !collision.contacts[0].otherCollider.CompareTag("Player"))
			return;
		if(m_MissionHit)
			smartGameMain.HitUpdate(collision.contacts[0]);
		CarGameLogic other = collision.contacts[0].otherCollider.transform.parent.parent.GetComponent(typeof(CarGameLogic)) as CarGameLogic;
		if(m_isMyCar && other && other.Beads > 0)
		{
			other.Beads--;
			other.coinParent.increaseCoin(-1);
			Beads++;
			coinParent.increaseCoin(1);
			smartGameMain.RankingBoardUpdate();
			smartGameMain.SteelCoin(1);
		}
	}

	public virtual void GameClear()
	{
		m_GameClear = true;
	}

	// 0-based: 0 for the winner.
	public virtual void SetSpeedRank(int rank)
	{
		m_SpeedRank = rank;
	}
}
