/*
 * Car handling and AI fields; CarParts.SetAbility writes steerMax.
 */
using UnityEngine;

[System.Serializable]
public class CarControl : MonoBehaviour {

	public float steerMax = 20.0f;
	public bool readUserInput;
	public string m_AIPatternString;
	public Vector3 m_FlipCarPosition;
	public bool RotaterAniStarted;
}
