using UnityEngine;

/// <summary>
/// The final-lap banner: slides from fromPos to toPos when shown.
/// </summary>
[System.Serializable]
public class FinalLapEff : MonoBehaviour {

	public Vector3 fromPos;
	public Vector3 toPos;
	public float m_Duration = 1.0f;
	float m_Elapsed;

	public virtual void OnEnable()
	{
		m_Elapsed = 0;
		transform.localPosition = fromPos;
	}

	public virtual void Update()
	{
		m_Elapsed += Time.deltaTime;
		transform.localPosition = Vector3.Lerp(fromPos, toPos, m_Elapsed/m_Duration);
	}
}
