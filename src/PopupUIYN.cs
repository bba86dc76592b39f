using UnityEngine;

/// <summary>
/// A Yes/No popup: its buttons send m_Yes or m_No to m_Target, then it closes. An info popup has
/// no target and only closes.
/// </summary>
[System.Serializable]
public class PopupUIYN : MonoBehaviour {

	public UILabel m_Label1;
	public UILabel m_Label2;
	public GameObject m_Target;
	public string m_Yes;
	public string m_No;

	public virtual void OnYes()
	{
		if(m_Target && !string.IsNullOrEmpty(m_Yes))
			m_Target.SendMessage(m_Yes);
		Destroy(gameObject);
	}

	public virtual void OnNo()
	{
		if(m_Target && !string.IsNullOrEmpty(m_No))
			m_Target.SendMessage(m_No, SendMessageOptions.DontRequireReceiver);
		Destroy(gameObject);
	}
}
