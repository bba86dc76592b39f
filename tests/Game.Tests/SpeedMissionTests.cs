/*
 * Runs speed (lap) missions and the mission list that starts them. Race seeds the database with
 * passed and failed missions and sets MissionNo and nextScene. It keeps the player's car and its
 * rivals (three AI cars by default) and loads "MSpeed" in two steps. MissionList instead registers
 * the loading host and the "MissionMode" level and builds a stage kept across loads. Play clicks
 * an item and waits until the Loading scene reaches the race scene. Tests read shared data, the
 * user row through User, UI objects through Active and the server's copy of the user info through
 * Sent.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

public class SpeedMissionTests : IDisposable
{
	WebServer server;
	SharedData shared;
	kRacingDB db;
	/// <summary>
	/// Assigned by the MSpeed builder each time the level loads, so after a retry or reload it
	/// refers to the new scene.
	/// </summary>
	MSpeedGameMain main;

	public SpeedMissionTests()
	{
		Engine.Reset();
		server = LoadingHost.StartServer();
		shared = Session.LogIn(0);
		db = shared.GetComponent<kRacingDB>();
		Engine.RegisterLevel("MSpeed", () => main = RaceScene.Speed());
	}

	public void Dispose() { server.Stop(); }

	/// <summary>
	/// Reads one key from the first entry GetUserInfo returns, taken as a Hashtable.
	/// </summary>
	object User(string key) { return ((Hashtable)db.GetUserInfo(Session.UserId)[0])[key]; }
	/// <summary>
	/// True when an object exists at the path. GameObject.Find skips inactive objects, so this also
	/// means the object is shown.
	/// </summary>
	bool Active(string path) { return GameObject.Find(path) != null; }
	/// <summary>
	/// Runs the engine until the server holds this user's info, with a limit of 10.
	/// </summary>
	bool Sent() { return Engine.RunUntil(() => server.UserInfo.ContainsKey(Session.UserId), 10); }

	// The player passed the missions before `current` (and failed it once); mission `no` loads as
	// the Loading scene leaves it.
	void Race(int no, int current, bool failed, params string[] rivals)
	{
		// Passing missions 1 to current-1 makes `current` the player's next mission. For example,
		// current 4 means mission 3 was already cleared.
		for (int i = 1; i < current; i++) db.MissionPassed(Session.UserId, i);
		if (failed) db.MissionFailed(Session.UserId, current);
		shared.setData("MissionNo", no);
		shared.setData("nextScene", "MSpeed");
		// Without given rivals, the race has three AI cars.
		RaceScene.Kept("레이서", rivals.Length > 0 ? rivals : new[] { "AI1", "AI2", "AI3" });
		Application.LoadLevel("MSpeed");
		Engine.Step();
		Engine.Step();
	}

	/// <summary>
	/// Three laps finish a car. The final-lap mark shows after the second lap.
	/// </summary>
	void Finish(GameObject car) { for (int i = 0; i < 3; i++) RaceScene.Lap(car); }

	// The mission list scene over the stage the menu kept; its items fill on Start.
	MissionItem[] MissionList()
	{
		LoadingHost.Register();
		Engine.RegisterLevel("MissionMode", () => RaceScene.MissionList(5));
		// DontDestroyOnLoad keeps "LoadedStage" through the list and race loads, so later tests
		// can count it.
		Engine.Build(() => { LoadingHost.BuildStage(); UnityEngine.Object.DontDestroyOnLoad(GameObject.Find("LoadedStage")); });
		Application.LoadLevel("MissionMode");
		return Items();
	}

	static MissionItem[] Items()
	{
		Engine.Step();
		Engine.Step();
		// The items are the MissionItem components under "/MissionMode", filled once the two steps
		// have run Start.
		return GameObject.Find("/MissionMode").GetComponent<MissionMode>().GetComponentsInChildren(typeof(MissionItem)).Cast<MissionItem>().ToArray();
	}

	// The click on mission `no`, then the Loading scene up to the race scene.
	void Play(MissionItem[] items, int no, string scene)
	{
		// Remembers how many levels were already loaded, so the wait below only looks at loads
		// caused by this click.
		int loads = Engine.LoadedLevels.Count;
		items[no - 1].SendMessage("OnClick");
		Assert.True(Engine.RunUntil(() => Engine.LoadedLevels.Skip(loads).Contains(scene), 10));
		// One more step lets the race scene start after it loads.
		Engine.Step();
	}

	[Fact]
	public void TheMissionListRunsEachMissionFromItsItemOnItsOwnStage()
	{
		// Starting values kpoint 5000 and exp 60 let the clear's reward be read off below.
		db.UpdateKPointExp(Session.UserId, 5000, 60);
		MissionItem[] items = MissionList();
		// Mission 1 is open ("_on") and mission 2 is locked ("_off", lock icon).
		Assert.Equal(new[] { "list_speed_dream_on", "list_smart_exciting_off" }, items.Take(2).Select(i => i.m_MissionImage.spriteName));
		Assert.Equal(new[] { "한 바퀴를 완주하세요", "icon_lock" }, new[] { items[0].m_MissionTitle.text, items[1].m_MissionState.spriteName });
		int loads = Engine.LoadedLevels.Count;
		// Clicking the locked item loads no level and leaves MissionNo unset.
		items[1].SendMessage("OnClick");
		Engine.Step();
		Assert.Equal(new object[] { loads, null }, new object[] { Engine.LoadedLevels.Count, shared.getData("MissionNo") });
		Play(items, 1, "MSpeed");
		Assert.Equal(new object[] { 1, "Dream", 0, "MSpeed" }, new[] { "MissionNo", "selectedStage", "selectedMode", "nextScene" }.Select(shared.getData));

		// After 3.1 s the tips are up and pause time (timeScale 0). Two Next clicks page through
		// them, and after the 3-2-1 the player gets input.
		Engine.Run(3.1f);
		Assert.Equal(0f, Time.timeScale);
		main.OnMissionTipNextClick();
		main.OnMissionTipNextClick();
		Engine.Run(3.1f);
		Assert.True(main.myCarControl.readUserInput);
		RaceScene.Lap(main.myCar);
		Assert.Equal(new object[] { "2", false }, new object[] { main.m_LapCounter.GetComponent<UILabel>().text, main.m_FinalLap.active });
		RaceScene.Lap(main.myCar);
		Assert.True(main.m_FinalLap.active);
		RaceScene.Lap(main.myCar);
		// Speed rank 0 is first place, so finishing alone clears.
		Assert.Equal(0, main.myCar.GetComponent<CarGameLogic>().m_SpeedRank);
		Assert.True(Active(RaceScene.Ui + "Anchor - Center/result_clear"));
		Engine.Run(4.1f);

		Assert.True(Active(RaceScene.Dlg + "Offset_Clear"));
		Assert.Equal(true, shared.getData("IsLevelUp"));
		// The clear raises kpoint 5000→5300 and exp 60→110, sets IsLevelUp and makes "2" the
		// current mission.
		Assert.Equal(new object[] { "2", 5300, 110 }, new[] { "mission", "kpoint", "exp" }.Select(User));
		Assert.True(Sent());
		Assert.Equal("2", server.UserInfo[Session.UserId]["mission"]);

		// OK returns to the list. Mission 2 is then open, and playing it loads "MSmart" on the
		// "Exciting" stage while only one "LoadedStage" remains.
		main.OnMissionClearOKClick();
		items = Items();
		Assert.Equal("list_smart_exciting_on", items[1].m_MissionImage.spriteName);
		Play(items, 2, "MSmart");
		Assert.Equal("Exciting", Engine.LoadedLevels.SkipWhile(l => l != "MSpeed").Last(LoadingHost.Stages.Contains));
		Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(Transform)).Cast<Transform>(), t => t.name == "LoadedStage");
		Assert.Empty(Engine.Exceptions);
	}

	// Mission 5 (win/bolt, joinAI "bolt:5"), tried before: its rider races on SportageR in the last place.
	[Fact]
	public void TheWinMissionsRiderRacesAndThePlayerWhoBeatsItClears()
	{
		for (int i = 1; i < 5; i++) db.MissionPassed(Session.UserId, i);
		db.MissionFailed(Session.UserId, 5);
		Play(MissionList(), 5, "MSpeed");
		GameObject rider = GameObject.Find("/LoadedCar/볼트/Car");
		// The rival added for mission 5 is an AI car (type 2) placed at (4, 0, -18).
		Assert.Equal(new object[] { 2, new Vector3(4, 0, -18) }, new object[] { rider.GetComponent<CarGameLogic>().m_Type, rider.transform.position });
		// The car "SportageR" is loaded exactly once after the Loading scene.
		Assert.Single(Engine.LoadedLevels.SkipWhile(l => l != "Loading"), "SportageR");
		Engine.Run(6.2f);
		Finish(main.myCar);
		Engine.Run(4.1f);
		// Beating the rider moves the current mission from 5 to "6".
		Assert.Equal("6", User("mission"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AFailedMissionIsMarkedAndRetried()
	{
		Race(7, 7, false);
		Engine.Run(6.1f);
		// Every rival finishes before the player, so the player is last and the mission fails.
		foreach (GameObject car in main.Cars) if (car != main.myCar) Finish(car);
		Finish(main.myCar);
		Engine.Run(4.1f);
		Assert.True(Active(RaceScene.Dlg + "Offset_Failed"));
		Assert.Equal("7 1", User("mission"));
		Assert.True(Sent());

		// The rivals stand still through the intro and the 3-2-1.
		main.OnMissionFailedRetryClick();
		// At 5.9 s after the retry, no rival drives yet. By 6.2 s all rivals drive, the player has
		// input and the lap count is back to 0.
		Engine.Run(5.9f);
		CarExternalInputAI[] rivals = main.Cars.Cast<GameObject>().Where(c => c != main.myCar).Select(c => c.GetComponent<CarExternalInputAI>()).ToArray();
		Assert.DoesNotContain(rivals, r => r.m_Drive);
		Engine.Run(0.3f);
		Assert.True(main.myCarControl.readUserInput);
		Assert.All(rivals, r => Assert.True(r.m_Drive));
		Assert.Equal(0, main.myCar.GetComponent<CarGameLogic>().lapcount);
		Assert.Null(main.myCar.GetComponent<CarExternalInputAI>());
		Assert.Empty(Engine.Exceptions);
	}

	// Rivals finish in order; `ahead` of them before the player.
	[Theory]
	[InlineData(1, 3, true)]
	[InlineData(3, 2, true)]
	[InlineData(3, 3, false)]
	[InlineData(5, 1, true)]
	[InlineData(5, 2, false)]
	public void CriteriaDecideTheResult(int no, int ahead, bool clear)
	{
		// Mission 1 clears even when the player is last (3 ahead). Mission 3 clears in third place
		// but not fourth, and mission 5 only in second.
		Race(no, 1, false, "AI1", "볼트", "AI3");
		GameObject[] rivals = main.Cars.Cast<GameObject>().Where(c => c != main.myCar).ToArray();
		for (int i = 0; i < ahead; i++) Finish(rivals[i]);
		Finish(main.myCar);
		// The rank is 0-based, so it equals the number of cars finished ahead.
		Assert.Equal(ahead, main.m_RankingBoard.GetLocalUserRank());
		Assert.Equal(clear, Active(RaceScene.Ui + "Anchor - Center/result_clear"));
		Assert.Equal(!clear, Active(RaceScene.Ui + "Anchor - Center/result_failed"));
	}

	[Fact]
	public void TheRaceOrderGoesByLapsThenProgress()
	{
		Race(3, 1, false);
		GameObject[] cars = main.Cars.Cast<GameObject>().ToArray();
		// cars[3] is a lap ahead and leads. Of the cars on lap 0, cars[1] then cars[2] come before
		// cars[0], which was left at its start.
		cars[1].transform.position = new Vector3(100, 0, 40);
		cars[2].transform.position = new Vector3(5, 0, 100);
		RaceScene.Lap(cars[3]);
		Assert.Equal(new[] { cars[3], cars[1], cars[2], cars[0] }, main.RankCompareArray.Cast<CompareRank>().Select(r => r.car));
	}

	[Theory]
	[InlineData(3, false, false, true, "500:90")]
	[InlineData(3, true, false, false, "500:90")]
	[InlineData(3, false, true, false, "500:90")]
	[InlineData(4, false, false, false, "60:15")]
	public void TipsShowOnlyOnTheFirstTryAndAReplayGetsTheSecondReward(int current, bool failed, bool retry, bool tips, string reward)
	{
		// MissionRetry marks the race as a retry, which drops the tips but not the first reward.
		if (retry) shared.setData("MissionRetry", true);
		Race(3, current, failed);
		// Mission 3 as the current mission offers 500 points and 90 exp. Once passed (current 4),
		// its replay offers 60 and 15.
		Assert.Equal(reward, main.m_PointLabel.text + ":" + main.m_ExpLabel.text);
		Engine.Run(3.1f);
		Assert.Equal(tips, Active(RaceScene.Dlg + "Offset_Tip"));
		// Tips pause the race (timeScale 0). Without them time runs at 1.
		Assert.Equal(tips ? 0f : 1f, Time.timeScale);
	}

	[Theory]
	[InlineData(20, 8000, true)]
	[InlineData(21, 5000, false)]
	public void TheLastMissionsFirstClearGivesTheAllClearBonus(int current, int kpoint, bool allClear)
	{
		// The 20th list entry, mission 20, is a speed mission, so this class can race it.
		Assert.Equal("MSpeed", ((Hashtable)db.GetMissionList()[19])["scene"]);
		Race(20, current, false);
		// The first clear (current 20) reads 8000 kpoint and opens the all-clear dialog. A replay
		// (current 21) reads 5000 and returns to "MissionMode".
		main.OnMissionClearOKClick();
		Engine.Step();
		Assert.Equal(kpoint, User("kpoint"));
		Assert.Equal(allClear, Active(RaceScene.Dlg + "Offset_AllClear"));
		Assert.Equal(!allClear, Engine.LoadedLevels.Last() == "MissionMode");
	}

	[Theory]
	[InlineData(12, true, "bar_episode3", "bar_epi_n1", "bar_epi_n2", "list_m_on", "icon_clear")]
	[InlineData(7, false, "", "bar_epi_n0", "bar_epi_n7", "list_m_off", "icon_lock")]
	public void MissionItemNamesItsSprites(int no, bool active, params string[] sprites)
	{
		MissionItem item = null;
		Engine.Build(() => item = (MissionItem)RaceScene.MissionList(1).GetComponentsInChildren(typeof(MissionItem))[0]);
		// Mission 12 (active) shows episode digits 1 and 2, its episode bar and the clear icon.
		// Mission 7 (inactive) shows 0 and 7, an empty bar and the lock.
		item.SetItem("Title", no, "m", false, "clear", active);
		Assert.Equal(sprites, new[] { item.m_EpisodeBar, item.m_Episode10, item.m_Episode1, item.m_MissionImage, item.m_MissionState }.Select(x => x.spriteName));
		Assert.False(item.m_SocialMark.active);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void TheGuidesNextButtonStartsTheMission(bool onNext)
	{
		Race(1, 1, false);
		Engine.Run(3.1f);
		MissionGuideDialog guide = new GameObject().AddComponent<MissionGuideDialog>();
		guide.m_GameMain = main.gameObject;
		guide.m_GUICamera = new GameObject().AddComponent<Camera>();
		// The camera sits at height 50 and the button 5 units ahead of it along z, where the touch
		// at (640, 400) lands.
		guide.m_GUICamera.transform.position = new Vector3(0, 50, 0);
		guide.m_NextBtn = new GameObject();
		GameObject button = onNext ? guide.m_NextBtn : new GameObject();
		button.transform.position = new Vector3(0, 50, 5);
		button.AddComponent<Collider>();
		Button b = button.AddComponent<Button>();
		// A press scales the touched button to 1.2. The release puts it back to 1, turns it off
		// and hides the guide.
		guide.onInputBegin(new Vector2(640, 400));
		Assert.Equal(1.2f, button.transform.localScale.x, 3);
		guide.onInputEnded(new Vector2(640, 400));
		Assert.Equal(new object[] { false, 1f, false }, new object[] { b.m_IsOn, button.transform.localScale.x, guide.gameObject.active });
		// Only the Next button unpauses the race from the tips. Any other button leaves time at 0.
		Assert.Equal(onNext ? 1f : 0f, Time.timeScale);
	}
}
