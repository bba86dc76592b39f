using UnityEngine;

[System.Serializable]
public class LapCounter : MonoBehaviour {

	public virtual void IncreseLapCount()
	{
	}
}
