/*
 * Show turns this GUI object and all its children on.
 */
using UnityEngine;

[System.Serializable]
public class GameGUI : MonoBehaviour {

	public virtual void Show()
	{
		gameObject.SetActiveRecursively(true);
	}
}
