using UnityEngine;

/// <summary>
/// A Yes/No popup: Yes sends m_Yes to m_Target and leaves the popup open (the target closes it
/// when its work ends); No sends m_No and closes it. An info popup has no target: both only close.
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
		else
			Destroy(gameObject);
	}

	public virtual void OnNo()
	{
		if(m_Target && !string.IsNullOrEmpty(m_No))
			m_Target.SendMessage(m_No, SendMessageOptions.DontRequireReceiver);
		Destroy(gameObject);
	}
}
