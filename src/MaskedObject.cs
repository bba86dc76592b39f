/*
 * Stacks an effect object and a mask object at a base object's local position and, at startup,
 * optionally renames their sprites. Start copies the base object's local position. It places the
 * effect m_Offset_Z lower in z and the mask twice that far lower. It then sets each UISprite's
 * name only when that object has one and the matching name field is non-empty.
 */
using UnityEngine;

[System.Serializable]
public class MaskedObject : MonoBehaviour {

	public GameObject m_GameObject;
	public GameObject m_EffectObject;
	public GameObject m_MaskObject;
	
	public float m_Offset_Z;
	
	public string m_GameObjectName;
	public string m_EffectObjectName;
	public string m_MaskObjectName;

	public MaskedObject ()
	{
		m_Offset_Z = 5.0F;
	}
	
	public virtual void Start ()
	{
		Vector3 localPosition;
		
		localPosition = m_GameObject.transform.localPosition;

		localPosition.z -= m_Offset_Z;		
		m_EffectObject.transform.localPosition = localPosition;
		
		localPosition.z -= m_Offset_Z;		
		m_MaskObject.transform.localPosition = localPosition;
		
		UISprite sprite = m_GameObject.GetComponent(typeof(UISprite)) as UISprite;
		UISprite effect = m_EffectObject.GetComponent(typeof(UISprite)) as UISprite;
		UISprite mask = m_MaskObject.GetComponent(typeof(UISprite)) as UISprite;
		
		if( sprite != null && !System.String.IsNullOrEmpty(m_GameObjectName) )
			sprite.spriteName = m_GameObjectName;
			
		if( effect != null && !System.String.IsNullOrEmpty(m_EffectObjectName) )
			effect.spriteName = m_EffectObjectName;
		
		if( mask != null && !System.String.IsNullOrEmpty(m_MaskObjectName) )
			mask.spriteName = m_MaskObjectName;

	}
	
}
