using UnityEngine;

/// <summary>
/// Moves its object in a straight line from one point to another over a time.
/// </summary>
[System.Serializable]
public class FlyStraightAnimator : MonoBehaviour {

	Vector3 m_From;
	Vector3 m_To;
	float m_Duration;
	float m_Elapsed;

	public virtual void Set(Vector3 from, Vector3 to, float duration)
	{
		m_From = from;
		m_To = to;
		m_Duration = duration;
		m_Elapsed = 0;
		transform.position = from;
	}

	public virtual void Update()
	{
		m_Elapsed += Time.deltaTime;
		transform.position = Vector3.Lerp(m_From, m_To, m_Duration > 0 ? m_Elapsed/m_Duration : 1);
		if(m_Elapsed >= m_Duration)
			Destroy(this);
	}
}
