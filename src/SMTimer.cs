using UnityEngine;

/// <summary>
/// Sends m_Method (with m_Param) to its own object once m_Interval seconds of game time have
/// passed, then removes itself.
/// </summary>
[System.Serializable]
public class SMTimer : MonoBehaviour {

	public float m_Interval;
	public string m_Method;
	public object m_Param;
	public bool m_HasParam;
	float m_Elapsed;

	public virtual void Update()
	{
		m_Elapsed += Time.deltaTime;
		if(m_Elapsed < m_Interval)
			return;
		Destroy(this);
		if(m_HasParam)
			gameObject.SendMessage(m_Method, m_Param);
		else
			gameObject.SendMessage(m_Method);
	}
}
