using UnityEngine;

/// <summary>
/// A pressable button: ButtonOn/ButtonOff show and hide its highlight sprite (enabled, so a parent's
/// SetActiveRecursively leaves it as it is), SetButtonScale scales it
/// from the size it had when first scaled.
/// </summary>
[System.Serializable]
public class Button : MonoBehaviour {

	public GameObject m_Highlight;
	public bool m_IsOn;
	Vector3 m_BaseScale;
	bool m_HasBaseScale;

	public virtual void ButtonOn()
	{
		m_IsOn = true;
		if(m_Highlight)
			(m_Highlight.GetComponent(typeof(UISprite)) as UISprite).enabled = true;
	}

	public virtual void ButtonOff()
	{
		m_IsOn = false;
		if(m_Highlight)
			(m_Highlight.GetComponent(typeof(UISprite)) as UISprite).enabled = false;
	}

	public virtual void SetButtonScale(float scale)
	{
		if(!m_HasBaseScale)
		{
			m_BaseScale = transform.localScale;
			m_HasBaseScale = true;
		}
		transform.localScale = m_BaseScale * scale;
	}
}
