/*
 * Holds a single public flag, m_enable, which starts out true.
 */
using UnityEngine;

[System.Serializable]
public class CarSound : MonoBehaviour {
	public bool m_enable = true;
}
