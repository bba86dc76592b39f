/*
 * Holds a single public float scale value and has no behavior.
 */
using UnityEngine;

[System.Serializable]
public class MiniMapScale : MonoBehaviour {

	public float m_Scale;

	public MiniMapScale ()
	{
	}
	
}
