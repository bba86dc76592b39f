using UnityEngine;

/// <summary>
/// Keeps a networked car in step; in observer mode the player only watches.
/// </summary>
[System.Serializable]
public class NetworkRigidbody : MonoBehaviour {
	public static bool m_ObserverMode;
}
