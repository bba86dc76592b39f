using UnityEngine;

/// <summary>
/// Holds its object on the axes whose motion flag is off, at the position it had when enabled.
/// </summary>
[System.Serializable]
public class ConstrainMotion : MonoBehaviour {

	public bool xMotion = true;
	public bool yMotion = true;
	public bool zMotion = true;
	Vector3 m_Origin;

	public virtual void OnEnable()
	{
		m_Origin = transform.localPosition;
	}

	public virtual void Update()
	{
		Vector3 pos = transform.localPosition;
		if(!xMotion) pos.x = m_Origin.x;
		if(!yMotion) pos.y = m_Origin.y;
		if(!zMotion) pos.z = m_Origin.z;
		transform.localPosition = pos;
	}
}
