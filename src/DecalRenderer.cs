using UnityEngine;

/// <summary>
/// Puts a decal texture on the car body.
/// </summary>
[System.Serializable]
public class DecalRenderer : MonoBehaviour {

	public string m_DecalName;
	public Texture m_DecalTexture;

	public virtual void setDecal(string decalName, Texture texture)
	{
		m_DecalName = decalName;
		m_DecalTexture = texture;
	}
}
