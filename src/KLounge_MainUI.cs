using UnityEngine;

[System.Serializable]
public class KLounge_MainUI : MonoBehaviour {

	public CarParts m_CurParts;
	public int m_CurSelectedCar;
	public kRacingDB m_Database;
	public int m_UIModeNum;
	public string userid;

	public virtual void AddChangedCar(int carId)
	{
	}

	public virtual void ReloadMyCarInfo()
	{
	}

	public virtual void SetDefaultParts()
	{
	}

	public virtual void StageMove(float x, bool instant)
	{
	}

	public virtual void UpdateStatusBar()
	{
	}
}
