using UnityEngine;

/// <summary>
/// The race camera. Mirror mode 0 looks ahead; another mode looks back at the cars behind.
/// </summary>
[System.Serializable]
public class CameraControl : MonoBehaviour {

	public int m_MirrorMode;

	public virtual void SetMirrorMode(int mode)
	{
		m_MirrorMode = mode;
	}
}
