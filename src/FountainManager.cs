using UnityEngine;

/// <summary>
/// The stage's fountain effect: StopFountain turns its children off.
/// </summary>
[System.Serializable]
public class FountainManager : MonoBehaviour {

	public bool m_Playing = true;

	public virtual void StopFountain()
	{
		m_Playing = false;
		foreach(Transform child in transform)
			child.gameObject.SetActiveRecursively(false);
	}
}
