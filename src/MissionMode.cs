using UnityEngine;

[System.Serializable]
public class MissionMode : MonoBehaviour {

	public virtual void OnItemClick(int no)
	{
	}
}
