/*
 * Drives one player row in a multiplayer room list by switching between an empty placeholder and
 * an online view. SetActiveSlot fills the online view with a user ID, car and ping sprite names
 * and a numeric ready code, then passes the resulting flag to SetReady. SetReady shows either the
 * ready sprite or the not-ready label and shadow pair. SetUnactiveSlot switches back to the
 * placeholder.
 */
using UnityEngine;
using System;


[Serializable]
public class MultiRoomPlayerSlot : MonoBehaviour {

    public GameObject m_EmptySlot;
    public GameObject m_OnlineSlot;

    public UILabel     m_UserID;
    public UISprite    m_CarType;
    public UISprite    m_Ping;

    public GameObject  m_ReadySprite;
    public GameObject  m_ReadyLabel;
    public GameObject  m_ReadyLabelShadow;

    public bool        m_Ready;

    public string      m_NetGUID;

    string             m_ReadySpriteName;

    public virtual   void SetActiveSlot(string userID, string carType, string ping, int ready, string netGUID)
    {
        m_EmptySlot.SetActiveRecursively(false);
        m_OnlineSlot.SetActiveRecursively(true);      
        
        m_UserID.text = userID;
        // Saves the car icon's local scale and restores it after the sprite swap, so the icon
        // keeps its scale whatever sprite is set.
        Vector3 carScale = m_CarType.gameObject.transform.localScale;
        m_CarType.spriteName = carType;
        m_CarType.gameObject.transform.localScale = carScale;
        m_Ping.spriteName = ping;

        // Any positive code counts as ready, so both 1 and 2 give true, while 0 or a negative code
        // gives false.
        if(ready > 0)
            m_Ready = true;
        else
            m_Ready = false;

        UISprite readySprite = m_ReadySprite.GetComponent(typeof(UISprite)) as UISprite;
        // The first call caches the ready sprite's starting name. A later call with a code other
        // than 2 can then restore it after code 2 swapped in the master bar. For example, ready=2
        // then ready=1 puts the cached name back.
        if(m_ReadySpriteName == null)
            m_ReadySpriteName = readySprite.spriteName;
        if( ready == 2)  //방장은 2
        {
            readySprite.spriteName = "list_bar_master";
            SMDebug.Log("userID : " + userID);
        }
        else
            readySprite.spriteName = m_ReadySpriteName;
        m_NetGUID = netGUID;
       
        // This runs after the online view was activated above, so the guard in SetReady passes.
        SetReady(m_Ready);
    }

    public virtual  void SetUnactiveSlot()
    {
        m_OnlineSlot.SetActiveRecursively(false);
        m_EmptySlot.SetActiveRecursively(true);
    }

    public virtual  void SetReady(bool ready)
    {
        // While the online view is inactive the call does nothing, and m_Ready keeps its previous
        // value.
        if(m_OnlineSlot.active)
        {
            m_Ready = ready;
            if(m_Ready)    
            {
                m_ReadySprite.active = true;
                m_ReadyLabel.active = false;
                m_ReadyLabelShadow.active = false;
            }
            else
            {
                m_ReadySprite.active = false;
                m_ReadyLabel.active = true;
                m_ReadyLabelShadow.active = true;
            }
        }
    }

	public virtual  void Main(){}
}
