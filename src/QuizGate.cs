using UnityEngine;

/// <summary>
/// A quiz's answer gate: the car that drives through it answers the quiz.
/// </summary>
[System.Serializable]
public class QuizGate : MonoBehaviour {

	public SmartGameMain m_GameMain;

	public virtual void OnTriggerEnter(Collider other)
	{
		// The car sits two levels above its collider.
		if (other.CompareTag("Player"))
			m_GameMain.clearMunje(other.transform.parent.transform.parent.gameObject);
	}
}
