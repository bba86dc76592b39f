/*
 * Drives the options dialog by sending OnClick to its buttons and by setting slider values, then
 * checks saved data, player prefs, popups and level loads. The constructor logs player 0 in
 * against a local web server, presets the control, tilt and vibration data and registers the
 * yes/no popup as a resource. It then builds the dialog and fills each of its public fields by
 * reflection, so every button sends OnBtnClick to the dialog unless the field names another
 * method. Dispose stops the server and puts back the language and platform statics that tests
 * change.
 */
using System;
using System.Collections;
using System.IO;
using GameServer;
using UnityEngine;
using Xunit;

public class OptionTests : IDisposable
{
	WebServer server;
	OptionDialog dlg;
	SharedData data;
	kRacingDB db;
	GameObject gui, bgm;
	UILabel level;

	public OptionTests()
	{
		Engine.Reset();
		server = LoadingHost.StartServer();
		// Both values are static, so each test starts from the same volume offset and observer
		// mode.
		SMUtil.musicVolumeOffset = 1;
		NetworkRigidbody.m_ObserverMode = false;
		data = Session.LogIn(0);
		db = data.GetComponent<kRacingDB>();
		data.setData("ControlType", 0); data.setData("TiltMode", 0); data.setData("TiltSensitivity", 0.5f); data.setData("Vibration", 0);
		GameObject popup = new GameObject("Panel-PopupYN");
		PopupUIYN yn = popup.AddComponent<PopupUIYN>();
		yn.m_Label1 = Make("Label1", popup).AddComponent<UILabel>();
		yn.m_Label2 = Make("Label2", popup).AddComponent<UILabel>();
		// Each popup button sends its own name, OnYes or OnNo, to the popup itself.
		foreach (string b in new[] { "OnYes", "OnNo" }) { UIButtonMessage m = Make(b, popup).AddComponent<UIButtonMessage>(); m.target = popup; m.functionName = b; }
		// Tests find the shown copy of this popup by its "(Clone)" name.
		Engine.RegisterResource("PopupUI/Panel-PopupYN", popup);
		Engine.Build(() =>
		{
			new GameObject("SoundPack").AddComponent<SoundPack>();
			bgm = new GameObject("00_BGM_01");
			bgm.AddComponent<AudioSource>();
			GameObject ui = null;
			// Each name is made under the one before, so the chain ends at the UserGrade object
			// that receives the level label.
			foreach (string n in "UI Root (2D)/Camera/Panel - Main UI/Anchor - ScreenTopLeft/Offset - UserGrade/UserGrade".Split('/')) ui = Make(n, ui);
			level = ui.AddComponent<UILabel>();
			// The game GUI starts hidden, and the final OK is expected to show it.
			gui = new GameObject("GameGUI") { active = false };
			dlg = new GameObject("Option").AddComponent<OptionDialog>();
			dlg.m_GameGUI = gui.AddComponent<GameGUI>();
			GameObject ctl = Field("m_ControlOption", dlg.gameObject), snd = Field("m_SoundOption", dlg.gameObject), set = Field("m_Setting", dlg.gameObject);
			foreach (string f in "m_Credit m_DragCredit m_LeftArrowBtn:PageDown m_RightArrowBtn:PageUp m_Btn_OK".Split(' ')) Field(f, dlg.gameObject);
			foreach (string f in "m_ControlTypeABtn m_ControlTypeBBtn m_ControlTypeCBtn m_ControlTypeADesc m_ControlTypeBDesc m_ControlTypeCDesc".Split(' ')) Field(f, ctl);
			foreach (string f in "m_VibrationOnBtnOn m_VibrationOnBtn m_VibrationOffBtnOn m_VibrationOffBtn".Split(' ')) Field(f, snd);
			foreach (string f in "m_LogoutBtn m_LogoutDisableBtn m_CreditBtn m_SignOutBtn".Split(' ')) Field(f, set);
			dlg.m_TiltSlider = Slider(ctl, "OnTiltSliderChange");
			dlg.m_MusicSlider = Slider(snd, "OnMusicSliderChange");
			dlg.m_EffectSlider = Slider(snd, null);
		});
	}

	public void Dispose() { server.Stop(); ChangeLanguagePack.language = Language.KOR; Application.platform = RuntimePlatform.Android; }

	static GameObject Make(string name, GameObject parent)
	{
		GameObject go = new GameObject(name);
		if (parent) go.transform.parent = parent.transform;
		return go;
	}

	// A dialog field's object under page; a button sends OnBtnClick (or the named method) to the dialog.
	GameObject Field(string field, GameObject page)
	{
		// A field written as name:Method makes its button send Method instead of OnBtnClick; the
		// arrows page with PageDown and PageUp.
		string[] f = field.Split(':');
		GameObject go = Make(f[0], page);
		// GetField returns null for a name the dialog lacks, so a misspelled field fails here with
		// a NullReferenceException.
		typeof(OptionDialog).GetField(f[0]).SetValue(dlg, go);
		UIButtonMessage m = go.AddComponent<UIButtonMessage>();
		m.target = dlg.gameObject;
		m.functionName = f.Length > 1 ? f[1] : "OnBtnClick";
		return go;
	}

	UISlider Slider(GameObject page, string fn)
	{
		UISlider s = Make("Slider", page).AddComponent<UISlider>();
		s.functionName = fn;
		// A slider without a function name gets no event receiver, as the effect slider does.
		if (fn != null) s.eventReceiver = dlg.gameObject;
		return s;
	}

	/// <summary>
	/// Reads a dialog field by reflection, so buttons are named as strings.
	/// </summary>
	GameObject Get(string field) { return (GameObject)typeof(OptionDialog).GetField(field).GetValue(dlg); }
	void Click(string field) { Get(field).SendMessage("OnClick"); }
	/// <summary>
	/// Null once the popup copy is closed.
	/// </summary>
	static GameObject Popup() { return GameObject.Find("Panel-PopupYN(Clone)"); }
	/// <summary>
	/// The login value in player1's first user-info row of the local database.
	/// </summary>
	object Login() { return ((Hashtable)db.GetUserInfo("player1")[0])["login"]; }

	[Fact]
	public void PagesToTheCreditsAndOkSavesTheOptions()
	{
		// Two pages to the right reach the settings page holding logout, sign-out and credits.
		Click("m_RightArrowBtn");
		Click("m_RightArrowBtn");
		Assert.True(Get("m_Setting").active);
		Assert.False(Get("m_LogoutDisableBtn").active);
		Click("m_CreditBtn");
		Assert.True(Get("m_Credit").active);
		// With the credits open, OK closes only the credits and leaves the dialog up; a second OK
		// saves and closes.
		Click("m_Btn_OK");
		Assert.True(Get("m_Setting").active && !Get("m_Credit").active && dlg.gameObject.active);
		// English is chosen before the final OK and is saved as language 1.
		ChangeLanguagePack.language = Language.ENG;
		Click("m_Btn_OK");
		Assert.Equal("1:1:0:0:0:0.5", PlayerPrefs.GetString("option"));
		Assert.Equal(1, PlayerPrefs.GetInt("language"));
		Assert.False(dlg.gameObject.active);
		Assert.True(gui.active);
		// Closing also refreshes the level label on the main UI.
		Assert.Equal("Lv.1 Rookie", level.text);
		Assert.Empty(Engine.Exceptions);
	}

	[Theory]
	[InlineData("m_ControlTypeABtn", 0, 0, "m_ControlTypeADesc")]
	[InlineData("m_ControlTypeBBtn", 1, 0, "m_ControlTypeBDesc")]
	[InlineData("m_ControlTypeCBtn", 2, 1, "m_ControlTypeCDesc")]
	public void AControlTypeSetsTiltAndShowsOnlyItsDescription(string btn, int type, int tilt, string desc)
	{
		// TiltMode starts at 5 so each case shows the button overwrote it: type C sets 1, A and B
		// set 0.
		data.setData("TiltMode", 5);
		Click(btn);
		Assert.Equal(new object[] { type, tilt }, new[] { data.getData("ControlType"), data.getData("TiltMode") });
		// Closing and reopening the dialog means the visibility checked below is what the reopened
		// dialog shows: only the chosen type's description.
		dlg.gameObject.active = false;
		dlg.gameObject.active = true;
		foreach (string d in new[] { "m_ControlTypeADesc", "m_ControlTypeBDesc", "m_ControlTypeCDesc" })
			Assert.Equal(d == desc, Get(d).active);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void VibrationOnVibratesAndOnDesktopsTurnsObserverModeOn(bool on)
	{
		// On a desktop platform, turning vibration on is expected to switch the static observer
		// mode on as well.
		Application.platform = RuntimePlatform.WindowsPlayer;
		// Vibration starts at the opposite setting so each click makes a change.
		data.setData("Vibration", on ? 0 : 1);
		Click("m_RightArrowBtn");
		Click(on ? "m_VibrationOnBtn" : "m_VibrationOffBtn");
		Assert.Equal(on ? 1 : 0, data.getData("Vibration"));
		Assert.Equal(on, Engine.Log.Contains("Vibrate"));
		Assert.Equal(on, NetworkRigidbody.m_ObserverMode);
		// Paging away and back redraws the page, where the button for the current setting is
		// hidden and the other shown.
		Click("m_LeftArrowBtn");
		Click("m_RightArrowBtn");
		Assert.Equal(!on, Get("m_VibrationOnBtn").active);
		Assert.Equal(on, Get("m_VibrationOffBtn").active);
	}

	[Fact]
	public void SlidersSetTiltAndScaleTheMusic()
	{
		// Only sliderValue is set; the value reaches the dialog through the slider's function name
		// and receiver.
		dlg.m_TiltSlider.sliderValue = 0.3f;
		Assert.Equal(0.3f, data.getData("TiltSensitivity"));
		Click("m_RightArrowBtn");
		dlg.m_MusicSlider.sliderValue = 0.5f;
		Assert.Equal(0.5f, SMUtil.musicVolumeOffset);
		// The music slider sets the static offset to 0.5 and the background music volume to 0.4.
		Assert.Equal(0.4f, bgm.audio.volume, 5);
	}

	[Theory]
	[InlineData("MSpeed", false)]
	[InlineData("Lobby", true)]
	public void TheRightArrowIsHiddenInRaceLevels(string prevLevel, bool shown)
	{
		// After MSpeed the right-arrow click hides the arrow; after Lobby it stays shown.
		data.setData("prevLevel", prevLevel);
		Click("m_RightArrowBtn");
		Assert.Equal(shown, Get("m_RightArrowBtn").active);
	}

	[Theory]
	[InlineData(false, 0)]
	[InlineData(true, -1)]
	public void ConfirmedLogoutOrSignOutMarksTheUserAndLoadsLogin(bool signOut, int login)
	{
		Click("m_RightArrowBtn");
		Click("m_RightArrowBtn");
		// Logout and sign-out each open the yes/no popup with their own message.
		Click(signOut ? "m_SignOutBtn" : "m_LogoutBtn");
		Assert.Equal(ChangeLanguagePack.GetText(signOut ? TextType.MESSAGE104 : TextType.MESSAGE102), Popup().GetComponent<PopupUIYN>().m_Label1.text);
		Popup().transform.Find("OnYes").SendMessage("OnClick");
		// Yes sends the request; the Login level must load before RunUntil's limit of 10.
		Assert.True(Engine.RunUntil(() => Engine.LoadedLevels.Contains("Login"), 10));
		// Logout leaves login 0 and sign-out -1, and the server lists the player under the
		// matching call.
		Assert.Equal(login, Login());
		Assert.Equal(new[] { "player1" }, signOut ? server.SignedOut : server.LoggedOut);
		Assert.Null(GameObject.Find("SharedData"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ALogoutTheServerRefusesKeepsThePopupAndTheUser()
	{
		// With player1 gone from the server's ranks, the server refuses the logout.
		server.Ranks.RemoveAll(r => r[0] == "player1");
		Click("m_RightArrowBtn");
		Click("m_RightArrowBtn");
		Click("m_LogoutBtn");
		Popup().transform.Find("OnYes").SendMessage("OnClick");
		// Waits for the reply to be logged, then steps once more so the dialog has handled it.
		Assert.True(Engine.RunUntil(() => Engine.Log.Exists(l => l.StartsWith("ResSendLogOut Res")), 10));
		Engine.Step();
		Assert.NotNull(Popup());
		Assert.DoesNotContain("Login", Engine.LoadedLevels);
		// The user stays logged in with login 1, no level loads, and the popup stays until No
		// closes it.
		Assert.Equal(1, Login());
		Popup().transform.Find("OnNo").SendMessage("OnClick");
		Assert.Null(Popup());
		// Neither popup message went unanswered by a receiver.
		Assert.DoesNotContain(Engine.Log, l => l.Contains("no receiver"));
		Assert.Empty(Engine.Exceptions);
	}
}
