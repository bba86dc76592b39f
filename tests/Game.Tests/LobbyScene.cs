/*
 * Build registers the stage prefab, sky material, BGM and item prefabs, plus a level named after
 * the player's car model, with the engine. It then creates MultiMain and wires every field inside
 * Engine.Build. The small helpers make named children under a parent, so paths and name lookups in
 * MultiMain and the tests resolve. Each Button sends its named function to the MultiMain object
 * when clicked.
 */
using UnityEngine;

// The multiplayer lobby scene as its scene file would hold it: MultiMain and every object its
// inspector fields and paths point at, and the stage, sky, car model and music it loads. Call after
// Session.LogIn. Hidden at first: the challenge panel (tabs, popups, event), room list, messages.
public static class LobbyScene
{
	public static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	public static T Add<T>(GameObject parent, string name) where T : Component { return Child(parent, name).AddComponent<T>(); }

	static UILabel Label(GameObject parent, string name) { return Add<UILabel>(parent, name); }

	/// <summary>
	/// Clicking the button sends functionName to target, and the tests click by sending OnClick to
	/// the button object.
	/// </summary>
	static GameObject Button(GameObject parent, string name, GameObject target, string function)
	{
		UIButtonMessage b = Add<UIButtonMessage>(parent, name);
		b.target = target;
		b.functionName = function;
		return b.gameObject;
	}

	/// <summary>
	/// The same row layout serves the rank-item prefab, the award page rows and the monthly popup's
	/// four rows.
	/// </summary>
	static MultiRankItem RankRow(GameObject go)
	{
		MultiRankItem r = go.AddComponent<MultiRankItem>();
		r.m_Rank = Label(go, "Rank");
		r.m_Car = Add<UISprite>(go, "Car");
		r.m_UserName = Label(go, "Name");
		r.m_UserRating = Label(go, "Rating");
		r.m_UserRatingShadow = Label(go, "Shadow");
		r.m_MyMark = Child(go, "Mine");
		return r;
	}

	/// <summary>
	/// The object is registered under its resource path and also returned, so one call can fill a
	/// field as well.
	/// </summary>
	static GameObject Prefab(string path, GameObject go) { Engine.RegisterResource(path, go); return go; }

	public static MultiMain Build()
	{
		MultiMain m = null;
		// The leading slash limits the search to root objects.
		SharedData data = (SharedData)GameObject.Find("/SharedData").GetComponent(typeof(SharedData));
		// The selected stage must match the registered prefab path "Stage/Stadium".
		data.setData("selectedStage", "Stadium");
		GameObject stage = new GameObject("Stadium");
		// The result position is placed at (0, 1, 8), which is where the lobby tests expect the
		// player's car to stand.
		Child(Child(Child(stage, "Position"), "Position_Result_Camera_01"), "Position_Result_01").transform.localPosition = new Vector3(0, 1, 8);
		Prefab("Stage/Stadium", stage);
		Engine.RegisterResource("ExtremeStadiumSky", new Material());
		string model = (string)data.getData("CarModel");
		// Loading the car model's level creates a root object named after the model with a child
		// "Car" that holds CarControl, CarParts and a disabled ConstrainMotion.
		Engine.RegisterLevel(model, () => {
			GameObject car = Child(new GameObject(model), "Car");
			car.AddComponent<CarControl>();
			car.AddComponent<CarParts>();
			car.AddComponent<ConstrainMotion>().enabled = false;
		});
		Engine.Build(() => {
			m = new GameObject("MultiMain").AddComponent<MultiMain>();
			GameObject lobby = m.gameObject, ui = Child(new GameObject("UI Root (2D)"), "UICamera");
			m.m_MainCamera = new GameObject("Main Camera").AddComponent<Camera>();
			m.m_MainCamera.tag = "MainCamera";
			GameObject bgm = new GameObject("BGM");
			bgm.AddComponent<AudioSource>();
			m.m_BackGroundSoundPrefab = Prefab("Lobby/BGM", bgm);
			GameObject bar = Child(Child(ui, "Panel - InfoBar UI"), "Anchor - ScreenTopLeft");
			// The label name ExpBarLabel is what the tests use to find the exp text.
			Label(Add<UISlider>(Child(bar, "Offset - ExpBar"), "ExpBar").gameObject, "ExpBarLabel");
			Label(Child(bar, "Offset - UserGrade"), "UserGrade");
			m.m_KpointInfo = Label(bar, "Kpoint");

			// Entry, room list (Wi-Fi / online) with its item prefab, messages.
			m.m_MultiEntryUI = Child(ui, "Panel - MultiEntry");
			m.m_ChallengeBtn = Button(m.m_MultiEntryUI, "Challenge", lobby, "OnBtnClick");
			GameObject w = m.m_WaitingUI = Child(ui, "Panel - WaitingRoom");
			m.m_WaitingRoomList = w.AddComponent<WaitingRoomList>();
			// The titles go in this order: online first, then Wi-Fi.
			m.m_WaitingRoomList.m_Titles = new GameObject[] { Child(w, "TitleOnline"), Child(w, "TitleWiFi") };
			m.m_JoinBtn = Button(w, "Join", lobby, "OnJoinRoomBtnClick");
			m.m_L_Join = Label(m.m_JoinBtn, "Label");
			m.m_L_JoinShadow = Label(m.m_JoinBtn, "Shadow");
			m.m_MakeBtn = Button(w, "Make", lobby, "OnCreateRoomBtnClick");
			m.m_L_NoRoomLabel = Label(w, "NoRoom");
			m.m_NoRoomLabel = m.m_L_NoRoomLabel.gameObject;
			m.m_ListCamera = Child(ui, "ListCamera");
			m.m_UIDragCamera = m.m_ListCamera.AddComponent<UIDraggableCamera>();
			m.m_ListGridRoot = Add<UIGrid>(m.m_ListCamera, "Grid").gameObject;
			// The room item is left unparented and serves only as the Lobby/RoomItem prefab. Its
			// checkbox and button send OnActiveRoomItem and OnRoomClick.
			GameObject item = new GameObject("RoomItem");
			item.AddComponent<UICheckbox>().functionName = "OnActiveRoomItem";
			item.AddComponent<UIDragCamera>();
			item.AddComponent<UIButtonMessage>().functionName = "OnRoomClick";
			WaitingRoomListItem wi = item.AddComponent<WaitingRoomListItem>();
			wi.m_HostID = Label(item, "Host");
			wi.m_Info = Label(item, "Info");
			wi.m_Mode = Add<UISprite>(item, "Mode");
			wi.m_JoinCount = Label(item, "Count");
			m.m_ListItemPrefab = Prefab("Lobby/RoomItem", item);
			m.m_PopupDlg = Child(ui, "Popup");
			m.m_DisconnectMsg = Child(ui, "Disconnect");
			m.m_ConnectingRoomMsg = Child(ui, "Connecting");
			m.m_ConnectRefuseUI = Child(ui, "ConnectRefuse");
			m.m_ConnectWaitUI = Child(ui, "ConnectWait");

			// Challenge panel: three tabs, quick buttons, last month's popup, today's event.
			GameObject k = m.m_KChallengePanel = Child(ui, "Panel - KCallenge");
			m.m_WinLabel = Label(k, "Win");
			m.m_LoseLabel = Label(k, "Lose");
			m.m_RatingLabel = Label(k, "Rating");
			m.m_SearchPopup = Child(k, "Search");
			m.m_QuickSpeed = Button(k, "QuickSpeed", lobby, "OnQuickBtnClick");
			m.m_QuickSmart = Button(k, "QuickSmart", lobby, "OnQuickBtnClick");
			m.m_QuickChallenge = Button(k, "QuickChallenge", lobby, "OnQuickChallengeBtnClick");
			m.m_TotalRankBtn = Button(k, "TotalRank", lobby, "OnBtnClick");
			m.m_AwardBtn = Button(k, "Award", lobby, "OnBtnClick");
			// RankRow is applied to a fresh root object that is registered as the Lobby/RankItem
			// prefab.
			m.m_RankItemPrefab = Prefab("Lobby/RankItem", RankRow(new GameObject("RankItem")).gameObject);
			m.m_ChallengeRankPanel = Add<UIPanel>(k, "ChallengeRank").gameObject;
			m.m_WaitingCRanking = Child(k, "WaitingC");
			m.m_TotalRankPanel = Add<UIPanel>(k, "TotalRankPanel");
			m.m_TotalRankPanel.gameObject.AddComponent<SpringPanel>();
			m.m_TotalRankTitle = Child(k, "TotalTitle");
			m.m_WaitingTRanking = Child(k, "WaitingT");
			m.m_AwardPanel = Add<UIPanel>(k, "AwardPanel").gameObject;
			m.m_AwardTitle = Child(k, "AwardTitle");
			// There are twelve month pages, each with a title, a shadow and three rank rows.
			m.m_AwardMonthTitle = new UILabel[12];
			m.m_AwardMonthTitleShadow = new UILabel[12];
			for (int i = 0; i < 12; i++)
			{
				// The pages are created in calendar order, so the tests can reach month n as child
				// n - 1 of the award panel.
				GameObject page = Child(m.m_AwardPanel, "Month" + i);
				m.m_AwardMonthTitle[i] = Label(page, "Title");
				m.m_AwardMonthTitleShadow[i] = Label(page, "Shadow");
				for (int j = 0; j < 3; j++) RankRow(Child(page, "Row" + j));
			}
			// The first days label sits on the challenge panel and the second on the award panel.
			m.m_InitializeDayLabel = new UILabel[] { Label(k, "Days"), Label(m.m_AwardPanel, "Days") };
			GameObject pop = m.m_ChallengeRankPop = Child(k, "Award - Pop");
			m.m_MonthRank0 = RankRow(Child(pop, "Rank0"));
			m.m_MonthRank1 = RankRow(Child(pop, "Rank1"));
			m.m_MonthRank2 = RankRow(Child(pop, "Rank2"));
			m.m_MyRank = RankRow(Child(pop, "MyRank"));
			m.m_ChallengeRankOKBtn = Button(pop, "OK", lobby, "OnBtnClick");
			m.m_TodayEventBtn = Child(k, "TodayEventBtn");
			GameObject ev = m.m_TodayEvent = Child(k, "TodayEvent"), clear = m.m_ClearEvent = Child(k, "ClearEvent");
			m.m_TodayEventLabel0 = Label(ev, "L0");
			m.m_TodayEventLabel1 = Label(ev, "L1");
			m.m_TodayEventLabel2 = Label(ev, "L2");
			m.m_TodayEventLabel3 = Label(ev, "L3");
			m.m_ClearEventLabel0 = Label(clear, "L0");
			m.m_ClearEventLabel1 = Label(clear, "L1");
			// The clear-event OK button is found by the name "OK" and calls ClearTodayEventOK.
			Button(clear, "OK", lobby, "ClearTodayEventOK");
			// These objects and all their children start hidden.
			foreach (GameObject hidden in new GameObject[] { m.m_ChallengeRankPanel, m.m_TotalRankPanel.gameObject, m.m_AwardPanel, pop,
				m.m_SearchPopup, m.m_TodayEventBtn, ev, clear, w, m.m_ListCamera, m.m_PopupDlg, m.m_DisconnectMsg,
				m.m_ConnectingRoomMsg, m.m_ConnectRefuseUI, m.m_ConnectWaitUI })
				hidden.SetActiveRecursively(false);
			// Only the panel itself is switched off, so children not listed above keep their own
			// active flags for when the panel turns on.
			k.active = false;
		});
		return m;
	}
}
