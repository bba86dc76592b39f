using UnityEngine;

[System.Serializable]
public class CarParts : MonoBehaviour {

	public bool CarDecoAni;
	public string m_CustomColor;

	public virtual void SetParts(int carId, int partId, bool applyNow)
	{
	}

	public virtual void SetAbility()
	{
	}

	public virtual void SetAbility(string abilityName)
	{
	}

	public virtual int GetCid()
	{
		return 0;
	}

	public virtual void rotateAnim(float angle)
	{
	}
}
