/*
 * Multi-page options dialog whose pages are indexed -1 (control), 0 (sound), 1 (settings) and 2
 * (credits). OnEnable finds the music object and SoundPack, resets to page -1 and calls InitPage.
 * PageUp and PageDown swap the visible panel and arrow buttons for the current index, move the
 * index by one and call InitPage, which loads that page's widgets from SharedData. OnBtnClick
 * writes choices into SharedData, and OK saves them to PlayerPrefs and hides the dialog. Log-out
 * and sign-out open a yes/no popup whose answer starts a web request, and a successful reply
 * clears shared objects and loads Login.
 */
using UnityEngine;
using System.Collections;
using System;


[Serializable]
public class OptionDialog : MonoBehaviour {


	public  GameObject    m_ControlOption;
	public  GameObject    m_Setting;
	public  GameObject    m_SoundOption;
    public  GameObject	  m_Credit;
    public  GameObject    m_DragCredit;
    public  GameObject 	  m_LeftArrowBtn;
	public  GameObject    m_RightArrowBtn;
	    
    /// <summary>
    /// Each vibration choice has a plain object and an "On" object. InitPage hides the pair that
    /// does not match the stored Vibration value.
    /// </summary>
    public  GameObject 	  m_VibrationOnBtnOn;
    public  GameObject 	  m_VibrationOnBtn;
	public  GameObject    m_VibrationOffBtnOn;
    public  GameObject    m_VibrationOffBtn;
    
    public  GameObject    m_LogoutBtn;
	public  GameObject    m_LogoutDisableBtn;
	public  GameObject    m_CreditBtn;
	public  GameObject    m_SignOutBtn;
	
	public  GameObject    m_Btn_OK;
	public  GameGUI  m_GameGUI;
	public  GameGUI m_BannerGUI;
	    
    public  GameObject    m_ControlTypeABtn;
    public  GameObject    m_ControlTypeBBtn;
    public  GameObject    m_ControlTypeCBtn;
    
    public  GameObject    m_ControlTypeADesc;
    public  GameObject    m_ControlTypeBDesc;
    public  GameObject    m_ControlTypeCDesc;
    
    
    public  UISlider      m_TiltSlider;

	public  UISlider      m_MusicSlider;
	public  UISlider      m_EffectSlider;
	public  GameObject    m_BackgroundSound;
	public  SoundPack     m_SoundPack;
	
    /// <summary>
    /// Page index from -1 to 2. OnEnable resets it, and PageUp and PageDown change it by one after
    /// switching panels.
    /// </summary>
    private int           m_PageIndex;
    /// <summary>
    /// Holds the last popup created by LogOutUI or SignOutUI, so the response handlers can destroy
    /// it when the request fails.
    /// </summary>
    private GameObject    popupUI;
    
    public virtual    void Show()
    {
        
    }
    
    public virtual    void OnEnable()
    {
    	// Tries the music objects in this order and keeps the first one found. If none is found
    	// the field stays null, and OnMusicSliderChange then skips the volume update.
    	if(null == m_BackgroundSound)    
			m_BackgroundSound = GameObject.Find("/00_BGM_02");
		if(null == m_BackgroundSound)    
			m_BackgroundSound = GameObject.Find("/00_BGM_01");
		if(null == m_BackgroundSound)    
			m_BackgroundSound = GameObject.Find("LoadedSound");
		
		m_SoundPack = GameObject.Find ("SoundPack").GetComponent(typeof(SoundPack)) as SoundPack;
		if(m_SoundPack == null)
			SMDebug.Log("Cannot Get Component(SoundPack)");
			
        m_ControlOption.SetActiveRecursively(true);
        m_SoundOption.SetActiveRecursively(false);
        m_Setting.SetActiveRecursively(false);      
        // The credit panel is optional here, unlike in the paging methods, which use it unguarded.
        if(m_Credit)
          m_Credit.SetActiveRecursively(false);
        
        m_LeftArrowBtn.SetActiveRecursively(false);
        m_RightArrowBtn.SetActiveRecursively(true);
        
        m_PageIndex = -1;
        InitPage(m_PageIndex);  
    }
        
    public virtual    void PageUp()
    {
        // PageUp reads the previous level name to decide whether the settings page may be reached.
        SharedData shardData = GameObject.Find("/SharedData").GetComponent(typeof(SharedData)) as SharedData;
        object loadedLevelName = shardData.getData("prevLevel");
        
        switch (m_PageIndex)
        {
        // Leaving the control page for the sound page. The right arrow is hidden when the previous
        // level is one of the listed modes. For example, prevLevel "MSpeed" leaves no way forward
        // to settings.
        case -1:
        {
            m_LeftArrowBtn.SetActiveRecursively(true);
            if(object.Equals(loadedLevelName, "test") || object.Equals(loadedLevelName, "SpeedMode") || object.Equals(loadedLevelName, "WSmartMode") || object.Equals(loadedLevelName, "WSpeedMode") || object.Equals(loadedLevelName, "MSpeed") || object.Equals(loadedLevelName, "MSmart"))
				m_RightArrowBtn.SetActiveRecursively(false);
			else
				m_RightArrowBtn.SetActiveRecursively(true);	
            m_SoundOption.SetActiveRecursively(true);
            m_ControlOption.SetActiveRecursively(false);
            break;
        }
        case 0:
        {
            m_LeftArrowBtn.SetActiveRecursively(true);
            m_RightArrowBtn.SetActiveRecursively(false);
            m_Setting.SetActiveRecursively(true);
            m_SoundOption.SetActiveRecursively(false);
            break;
        }          
        case 1:
        {
            m_LeftArrowBtn.SetActiveRecursively(false);
            m_RightArrowBtn.SetActiveRecursively(false);
            m_Credit.SetActiveRecursively(true);
            m_DragCredit.SetActiveRecursively(true);
            m_Setting.SetActiveRecursively(false);
            break;
        }              
        default:
            break;
        }           
        
        // The switch acts on the old index, and the pre-increment hands the new index to InitPage.
        // From -1 the sound page is shown and InitPage(0) fills its widgets.
        InitPage(++m_PageIndex);
    }
    
    public virtual  void PageDown()
    {
        // Mirrors PageUp: each case hides the current page's panel and shows the one below it.
        switch (m_PageIndex)
        {
        case 0:
        {
            m_LeftArrowBtn.SetActiveRecursively(false);
            m_RightArrowBtn.SetActiveRecursively(true);
            m_ControlOption.SetActiveRecursively(true);
            m_SoundOption.SetActiveRecursively(false);
            break;
        }
        case 1:
        {
            m_RightArrowBtn.SetActiveRecursively(true);
            m_SoundOption.SetActiveRecursively(true);
            m_Setting.SetActiveRecursively(false);
            break;
        }
        case 2:
        {
            m_LeftArrowBtn.SetActiveRecursively(true);
            m_Setting.SetActiveRecursively(true);
            m_Credit.SetActiveRecursively(false);
            m_DragCredit.SetActiveRecursively(false);
            break;
        }                   
        default:
            break;
        }
        
            
        // Pre-decrement, so InitPage loads the page just shown. For example, going back from 2
        // reloads the logout state for settings.
        InitPage(--m_PageIndex);  
    }
    
    public virtual void InitPage(int pageIndex)
   
    {
        SharedData shardData = GameObject.Find("/SharedData").GetComponent(typeof(SharedData)) as SharedData;
        object loadedLevelName = shardData.getData("prevLevel");
        SMDebug.Log("loadedLevelName : " + loadedLevelName);
       
        switch (pageIndex)
        {
        case -1:
        {
            object controlType = shardData.getData("ControlType");
            
            // object.Equals compares boxed values by type as well as value, so ControlType must be
            // stored as an int. OnBtnClick stores 0, 1 or 2. A stored long or string matches no
            // branch, and then all descriptions stay visible.
            if(object.Equals(controlType, 0))
            {
                m_ControlTypeBDesc.SetActiveRecursively(false);
                m_ControlTypeCDesc.SetActiveRecursively(false);
            } 
            else if(object.Equals(controlType, 1))
            {
                m_ControlTypeADesc.SetActiveRecursively(false);
                m_ControlTypeCDesc.SetActiveRecursively(false);
            }
            else if(object.Equals(controlType, 2))
            {
                m_ControlTypeADesc.SetActiveRecursively(false);
                m_ControlTypeBDesc.SetActiveRecursively(false);
            }
               
            // Convert.ToSingle turns a missing (null) value into 0, so the slider then starts at
            // zero.
            float tiltSensitivity = Convert.ToSingle(shardData.getData("TiltSensitivity"));
            m_TiltSlider.sliderValue = tiltSensitivity;
            SMDebug.Log ("TiltSensitivity : "+ tiltSensitivity);
            break;
        }
        case 0:
        {
            
            // Convert.ToBoolean treats the stored 1 as true and 0 (or null) as false.
            if(Convert.ToBoolean(shardData.getData("Vibration")))
            {
                m_VibrationOnBtn.SetActiveRecursively(false);
                m_VibrationOffBtnOn.SetActiveRecursively(false);
            } 
            else 
            {
                m_VibrationOffBtn.SetActiveRecursively(false);
                m_VibrationOnBtnOn.SetActiveRecursively(false);
            }
            
            
            
            // The music slider shows the volume offset, not the scaled musicVolume that
            // OnMusicSliderChange derives from it.
            m_MusicSlider.sliderValue = SMUtil.musicVolumeOffset;
        	m_EffectSlider.sliderValue = NGUITools.soundVolume;
            
            
            break;
        }          
        case 1:
        {
    		// Same level list as in PageUp. For those modes the disabled-logout object is shown in
    		// place of the usable button.
    		if (object.Equals(loadedLevelName, "test") || object.Equals(loadedLevelName, "SpeedMode") || object.Equals(loadedLevelName, "WSmartMode") || object.Equals(loadedLevelName, "WSpeedMode") || object.Equals(loadedLevelName, "MSpeed") || object.Equals(loadedLevelName, "MSmart")){
                m_LogoutDisableBtn.SetActiveRecursively(true);	        
            }   
            else {
                m_LogoutDisableBtn.SetActiveRecursively(false);	     
			}          
            break;
        }              
        default:
            break;
        }
    }
    
    public virtual void OnBtnClick(GameObject obj){
        SharedData shardData = GameObject.Find("/SharedData").GetComponent(typeof(SharedData)) as SharedData;
          
        if ( obj ==  m_VibrationOnBtn){
             shardData.setData("Vibration",1);
             // Turning vibration on also gives an immediate vibration as feedback.
             SMUtil.VibrateDevice();
             
             // On the Windows player and the Windows or OSX editor, choosing vibration on also
             // enables observer mode, both in SharedData and on NetworkRigidbody.
             if(RuntimePlatform.WindowsPlayer == Application.platform
		      || RuntimePlatform.WindowsEditor == Application.platform || RuntimePlatform.OSXEditor == Application.platform)
				{
					shardData.setData("ObserverMode",true);
					NetworkRigidbody.m_ObserverMode = true;
				}
      }
        
        else if ( obj ==  m_VibrationOffBtn)        { shardData.setData("Vibration",0);}        
        
        else if ( obj ==  m_LogoutBtn)              { LogOutUI(); }
        
        else if ( obj ==  m_CreditBtn)              { PageUp(); }
        
        else if ( obj ==  m_SignOutBtn)             { SignOutUI(); }
        
		else if ( obj ==  m_ControlTypeABtn)        
        { 
            // Only type C sets TiltMode to 1. Types A and B both set it to 0.
            shardData.setData("TiltMode",0);
            shardData.setData("ControlType",0);
        }
        
		else if ( obj ==  m_ControlTypeBBtn)        
        {
            shardData.setData("TiltMode",0); //A,B 는 지원인함
            shardData.setData("ControlType",1);    
        }
        
		else if ( obj ==  m_ControlTypeCBtn)        
        {
            shardData.setData("TiltMode",1);
            shardData.setData("ControlType",2);   
        }
        
        
        else if ( obj ==  m_Btn_OK)                 
        {
            // On the credits page, OK steps back one page instead of closing the dialog.
            if(m_PageIndex==2)
                PageDown();//credit
            else 
            {
                // Saves six values, colon-separated, in the order music offset, effect volume,
                // Vibration, ControlType, TiltMode, TiltSensitivity. For example:
                // "0.5:1:1:2:1:0.7".
                PlayerPrefs.SetString("option",string.Format("{0}:{1}:{2}:{3}:{4}:{5}",
                     SMUtil.musicVolumeOffset,
                     NGUITools.soundVolume,
                     shardData.getData("Vibration"),
                     shardData.getData("ControlType"),
                     shardData.getData("TiltMode"),
                     shardData.getData("TiltSensitivity")
                     ));
                     
                     
                 PlayerPrefs.SetInt("language",(int)ChangeLanguagePack.language);
                 
                // The dialog is deactivated before the game GUI and banner are shown again.
                this.gameObject.SetActiveRecursively(false); 
                if(m_GameGUI)
                    m_GameGUI.Show();
                    
                 // Refreshes the level label at this fixed scene path. It is skipped when no
                 // object exists there.
                 GameObject levelUI = GameObject.Find ("/UI Root (2D)/Camera/Panel - Main UI/Anchor - ScreenTopLeft/Offset - UserGrade/UserGrade");
			     if(levelUI!=null) {
			   	     SharedData  shared_data = GameObject.Find("/SharedData").GetComponent(typeof(SharedData)) as SharedData;
			   	     
       			     // The level is read from the UserInfo table and converted to int to look up
       			     // its display string.
       			     System.Collections.Hashtable userInfo = shared_data.getData("UserInfo") as System.Collections.Hashtable;
                     (levelUI.GetComponent(typeof(UILabel)) as UILabel).text
                          = string.Format(ChangeLanguagePack.GetText(TextType.LEVEL_TEXT ),userInfo["level"], ChangeLanguagePack.GetLevelString(Convert.ToInt32(userInfo["level"])) );
			     }        
			     
			    if(m_BannerGUI) 
                    m_BannerGUI.Show();
                 																
            }
        }     
	}
	
	public virtual    void OnTiltSliderChange( float val ){
	    SharedData  shared_data  = GameObject.Find("/SharedData").GetComponent(typeof(SharedData)) as SharedData;
	    shared_data.setData("TiltSensitivity",val);
	}
	
	 // Music Volume 조절. 
	    public virtual    void OnMusicSliderChange( float val )
    {
        SMUtil.musicVolumeOffset  = val;
        // Example: val 0.5 gives musicVolume equal to half of MaxMusicVolume.
        SMUtil.musicVolume = SMUtil.MaxMusicVolume * SMUtil.musicVolumeOffset;
		if(m_BackgroundSound != null)	
			m_BackgroundSound.audio.volume = SMUtil.musicVolume;
    }
    
    public virtual    void LogOutUI()
    {
        // The popup gets this object and the method names LogOutYes and LogOutNo as its answer
        // targets.
        popupUI = GameObject.Instantiate(Resources.Load("PopupUI/Panel-PopupYN", typeof(GameObject)))as GameObject;
        PopupUIYN popup = popupUI.GetComponent(typeof(PopupUIYN)) as PopupUIYN;
        popup.m_Target = this.gameObject;
        popup.m_Yes = "LogOutYes";
        popup.m_No = "LogOutNo";
        popup.m_Label1.text = ChangeLanguagePack.GetText(TextType.MESSAGE102 );
        popup.m_Label2.text = ChangeLanguagePack.GetText(TextType.MESSAGE103);
    }
    
    public virtual    void LogOutYes()
    {
        // A new SMwww component is added for each request. It reports back to ResSendLogOut with a
        // Hashtable holding the "www" entry.
        SMwww smw = this.gameObject.AddComponent(typeof(SMwww)) as SMwww;
        smw.SendLogOut(this.gameObject, "ResSendLogOut");
    }
    
    //로그아웃
    public virtual    void ResSendLogOut(Hashtable para)
    {
        WWW www = para["www"] as WWW;

        // On a transport error, only the popup is destroyed and the user stays logged in.
        if (www.error != null)
        {
            SMDebug.Log (string.Format("ResSendLogOut Error = {0} " , www.error) );
       		GameObject.Destroy(popupUI);            
            return;
        }
        
        string inputString =  WWW.UnEscapeURL(www.text, System.Text.Encoding.UTF8);
        // Splits the reply on ':' into a status and a message. The logging below reads ret[1], so
        // the reply needs at least two fields.
        string[] ret = inputString.Split(":"[0]); 
        
        SMDebug.Log (string.Format("ResSendLogOut Res{0} " , ret[1]) );        
        
        // A status of "-1" returns before anything is destroyed or recorded.
        if (ret[0].Equals("-1") ) { //실패
		 	return;
 		}
	   	
	   
	   SharedData  shared_data  = GameObject.Find("/SharedData").GetComponent(typeof(SharedData)) as SharedData;
	   
	   kRacingDB kRacingdb = shared_data.GetComponent(typeof(kRacingDB)) as kRacingDB;
	   
	   // The kRacingDB component lives on the SharedData object, so this record must happen before
	   // that object is destroyed below.
	   kRacingdb.SetLogoutUser (shared_data.getData("Name") as string);
	   
	   
	   // Destroys these objects by name before loading the Login scene. Find returns null for any
	   // object that is absent.
	   Destroy(GameObject.Find("SharedData"));
	   Destroy(GameObject.Find("LoadedStage"));
	   Destroy(GameObject.Find("RankedCar"));
	   Destroy(GameObject.Find("TempCar"));
	   Destroy(GameObject.Find("NetConnection"));
	   Destroy(GameObject.Find("BackGroundSound"));

	   Application.LoadLevel("Login");
    }
    
    
    public virtual    void SignOutUI()
    {
        popupUI = GameObject.Instantiate(Resources.Load("PopupUI/Panel-PopupYN", typeof(GameObject)))as GameObject;
        PopupUIYN popup = popupUI.GetComponent(typeof(PopupUIYN)) as PopupUIYN;
        popup.m_Target = this.gameObject;
        popup.m_Yes = "SignOutYes";
        popup.m_No = "SignOutNo";
        popup.m_Label1.text = ChangeLanguagePack.GetText(TextType.MESSAGE104);
        popup.m_Label2.text = ChangeLanguagePack.GetText(TextType.MESSAGE105);
        
    }
    
     public virtual    void SignOutYes()
    {
        // Same flow as LogOutYes, but the reply goes to ResSendSignOut.
        SMwww smw = this.gameObject.AddComponent(typeof(SMwww)) as SMwww;
        smw.SendSignOut(this.gameObject, "ResSendSignOut");
    }
    
    public virtual    void ResSendSignOut(Hashtable para)
    {
        WWW www = para["www"] as WWW;

        if (www.error != null)
        {
            SMDebug.Log (string.Format("ResSendSignOut Error = {0} " , www.error) );
        	GameObject.Destroy(popupUI);
            return;
        }
	   	
	   	// Same reply format as in ResSendLogOut: status, then message, split on ':'.
	   	string inputString =  WWW.UnEscapeURL(www.text, System.Text.Encoding.UTF8);      
        string[] ret = inputString.Split(":"[0]);  
         
        SMDebug.Log (string.Format("ResSendSignOut OK {0} " , ret[1]) );  
         
        if (ret[0].Equals("-1") ) { //실패
		 	return;
 		}
	   
        
	   SharedData  shared_data  = GameObject.Find("/SharedData").GetComponent(typeof(SharedData)) as SharedData;
	   
	   kRacingDB kRacingdb = shared_data.GetComponent(typeof(kRacingDB)) as kRacingDB;
	   // Sign-out records the user with SetSignoutUser, and it must happen before SharedData is
	   // destroyed, just as in the log-out path.
	   kRacingdb.SetSignoutUser(shared_data.getData("Name") as string);
	   
	   Destroy(GameObject.Find("SharedData"));
	   Destroy(GameObject.Find("LoadedStage"));
	   Destroy(GameObject.Find("RankedCar"));
	   Destroy(GameObject.Find("TempCar"));
	   Destroy(GameObject.Find("NetConnection"));
	   Destroy(GameObject.Find("BackGroundSound"));
	   Application.LoadLevel("Login");
    }



	public virtual    void Main(){}
}
