using UnityEngine;

[System.Serializable]
public class ItemSlot : MonoBehaviour {

	public virtual void SetClicked(bool clicked)
	{
	}
}
