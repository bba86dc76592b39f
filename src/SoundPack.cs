using UnityEngine;

/// <summary>
/// Holds the scene's sound clips.
/// </summary>
[System.Serializable]
public class SoundPack : MonoBehaviour {
	public AudioClip[] m_Clips;
}
