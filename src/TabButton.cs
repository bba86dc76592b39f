using UnityEngine;
using System.Collections;

/// <summary>
/// A top-menu tab of the garage: ActiveObj marks it the open tab and the tabs beside it closed.
/// </summary>
[System.Serializable]
public class TabButton : MonoBehaviour {

	public GameObject m_ActiveMark;

	public virtual void ActiveObj()
	{
		foreach ( Transform t in transform.parent )
		{
			TabButton tab = t.GetComponent<TabButton>();
			if ( tab )
				tab.m_ActiveMark.active = tab == this;
		}
	}
}
