/*
 * Runs the press-and-release cycle of a guide dialog. A press raycasts from the GUI camera, plays
 * a click sound, and lights and enlarges the hit button. Release restores that button, sends
 * MissionStart to m_GameMain only if it was m_NextBtn, and deactivates the whole dialog.
 */
using UnityEngine;

[System.Serializable]
public class MissionGuideDialog : MonoBehaviour {

	public GameObject m_GuideTitle;
	public GameObject m_NextBtn;
	public GameObject m_GameMain;
	public Camera m_GUICamera;

	public string m_Message;
	
	public GameObject m_OldSelectedBtn;
	
	public AudioClip m_ButtonClickSound;

	public MissionGuideDialog ()
	{
	}
		
	public virtual void onInputBegin ( Vector2 inputPos  )
	{
		RaycastHit hit;
		Ray ray = m_GUICamera.ScreenPointToRay(inputPos);
		
		// Any collider hit counts, so each object hit must carry a Button component.
		if( Physics.Raycast(ray, out hit) )
		{
			SMUtil.PlayOneTime( this.gameObject, m_ButtonClickSound, new Vector3(0,0,0), 0.2F);
			m_OldSelectedBtn = hit.collider.gameObject;
			(m_OldSelectedBtn.GetComponent(typeof(Button)) as Button).ButtonOn();
			(m_OldSelectedBtn.GetComponent(typeof(Button)) as Button).SetButtonScale(1.2F);
		}
	}
	
	public virtual void onInputEnded ( Vector2 inputPos  )
	{
		if( m_OldSelectedBtn != null )
		{	
			(m_OldSelectedBtn.GetComponent(typeof(Button)) as Button).ButtonOff();
			(m_OldSelectedBtn.GetComponent(typeof(Button)) as Button).SetButtonScale(1.0F);
			// Release position is not checked: releasing after pressing any button closes the
			// dialog.
			if( m_OldSelectedBtn == m_NextBtn)
				m_GameMain.SendMessage("MissionStart");
			
			m_OldSelectedBtn = null;
			this.gameObject.SetActiveRecursively(false);
		}
	}

}
