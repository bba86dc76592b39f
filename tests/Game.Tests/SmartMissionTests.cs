/*
 * Drives smart (quiz) mission races through the engine world. Each test resets the engine, starts
 * the web server and logs a session in, then Race loads the "MSmart" level, whose registered
 * builder assigns `main`. Race gives every kept car a coin holder and a tagged body collider
 * before the load, then runs up to the first quiz. Answer and Bump feed gate triggers and
 * car-to-car collisions by SendMessage. Tests then read labels, coin counts, the database row and
 * the user info the server received, and Dispose stops the server.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

public class SmartMissionTests : IDisposable
{
	WebServer server;
	SharedData shared;
	kRacingDB db;
	/// <summary>
	/// Null until Race loads the level, because only the MSmart builder registered in the
	/// constructor assigns it.
	/// </summary>
	MSmartGameMain main;

	public SmartMissionTests()
	{
		// Reset comes first so that objects and registrations from an earlier test cannot reach
		// this one.
		Engine.Reset();
		server = LoadingHost.StartServer();
		shared = Session.LogIn(0);
		db = shared.GetComponent<kRacingDB>();
		// This gate prototype has a collider and a QuizGate, so copies placed under the quiz box
		// can take the trigger that Answer sends to the child named "Quiz_Answer_…".
		GameObject gate = new GameObject("Quiz_Answer");
		gate.AddComponent<Collider>();
		gate.AddComponent<QuizGate>();
		Engine.RegisterResource("Quiz_Answer", gate);
		// The scene is registered as a builder, not built here, so it exists only once Race loads
		// the level, and each load stores a fresh main.
		Engine.RegisterLevel("MSmart", () => main = Smart());
	}

	public void Dispose() { server.Stop(); }

	// The smart race scene: the race objects, the mission text, the quiz UI and a quiz box of two places.
	static MSmartGameMain Smart()
	{
		string ui = RaceScene.Ui;
		MSmartGameMain main = RaceScene.Build<MSmartGameMain>();
		main.m_PointLabel = RaceScene.Add<UILabel>(RaceScene.Dlg + "Offset_Clear/Point");
		main.m_ExpLabel = RaceScene.Add<UILabel>(RaceScene.Dlg + "Offset_Clear/Exp");
		RaceScene.Add<UILabel>(ui + "Anchor - TopLeft/MissionText");
		main.rank = main.gameObject.AddComponent<SmartRankingBoard>();
		main.Speed = RaceScene.Make(ui + "Anchor - Bottom/Speed");
		main.QuizTypeText = RaceScene.Make(ui + "Anchor - Top/QuizType");
		main.QuizNumber = RaceScene.Add<UILabel>(ui + "Anchor - Top/QuizNumber").gameObject;
		main.m_QuizO = RaceScene.Make(ui + "Anchor - Center/O");
		main.m_QuizOEtc = RaceScene.Make(ui + "Anchor - Center/OEtc");
		main.m_ChanceMark = RaceScene.Make(ui + "Anchor - Top/Chance");
		main.m_CoinMark = RaceScene.Make(ui + "Anchor - Top/Coin");
		// Five numbered child slots under each of the chance mark and the coin mark.
		for (int i = 0; i < 5; i++) { RaceScene.Make(ui + "Anchor - Top/Chance/" + i); RaceScene.Make(ui + "Anchor - Top/Coin/" + i); }
		// Making Place0 also makes its parent QuizBox, and that parent becomes m_QuizBox, the
		// object Answer searches for the open gate.
		main.m_QuizBox = RaceScene.Make("/QuizBox/Place0").transform.parent.gameObject;
		// Place1 is set 100 units along x, so the two places are apart.
		RaceScene.Make("/QuizBox/Place1").transform.position = new Vector3(100, 0, 0);
		return main;
	}

	// Mission `no` with the kept cars (each with its coin holder and collider; the rivals AI cars),
	// raced up to the first quiz.
	void Race(int no)
	{
		// The level reads both keys on load. Tests vary MissionNo to get different clear and end
		// rules.
		shared.setData("MissionNo", no);
		shared.setData("nextScene", "MSmart");
		// The first nick is the player's car and the other three are rivals.
		RaceScene.Kept("레이서", "AI1", "볼트", "레이비");
		foreach (Transform root in GameObject.Find("/LoadedCar").transform)
		{
			GameObject car = root.FindChild("Car").gameObject;
			CarGameLogic logic = car.GetComponent<CarGameLogic>();
			logic.coinParent = car.AddComponent<CoinParent>();
			// Type 0 marks the player's own car and type 2 every other car.
			logic.m_Type = logic.m_isMyCar ? 0 : 2;
			// Body() looks for this "Player"-tagged collider, and the gate and collision messages
			// pass it.
			RaceScene.Make("/LoadedCar/" + root.name + "/Car/Body/Collider").AddComponent<Collider>().tag = "Player";
		}
		Application.LoadLevel("MSmart");
		// One Step lets the load run. The 6.3 s then cover the start up to the point where quiz 1
		// is open.
		Engine.Step();
		Engine.Run(6.3f);
	}

	static GameObject Car(string nick) { return GameObject.Find("/LoadedCar/" + nick + "/Car"); }
	static Collider Body(GameObject car) { return car.transform.FindChild("Body/Collider").GetComponent<Collider>(); }
	string Label(string path) { return GameObject.Find(path).GetComponent<UILabel>().text; }
	int Coins(GameObject car) { return car.GetComponent<CarGameLogic>().Beads; }
	/// <summary>
	/// A car counts only if its bead count is 1 and its coin holder also shows one coin.
	/// </summary>
	int CarsWithACoin() { return main.Cars.Cast<GameObject>().Count(c => Coins(c) == 1 && c.GetComponent<CarGameLogic>().coinParent.m_Coin == 1); }

	// The car drives through the open quiz's gate; the next quiz opens after the 3-2-1.
	void Answer(GameObject car)
	{
		// Single throws unless exactly one gate is open, so each Answer also checks that only one
		// quiz is open.
		main.m_QuizBox.transform.Cast<Transform>().Single(t => t.name.StartsWith("Quiz_Answer_")).SendMessage("OnTriggerEnter", Body(car));
	}

	// The player's car bumps the rival: the physics tells both cars.
	void Bump(GameObject rival)
	{
		// Each car gets its own collision, with the other car's body as the contact's second
		// collider.
		main.myCar.SendMessage("OnCollisionEnter", new Collision(new ContactPoint(Body(main.myCar), Body(rival), Vector3.zero)));
		rival.SendMessage("OnCollisionEnter", new Collision(new ContactPoint(Body(rival), Body(main.myCar), Vector3.zero)));
	}

	[Fact]
	public void AQuizAnsweredByThePlayerClearsTheCoinMission()
	{
		// Mission 1 passed and mission 2 failed once, so mission 2 is the current try.
		db.MissionPassed(Session.UserId, 1);
		db.MissionFailed(Session.UserId, 2);
		Race(2);
		// A limit of 2 makes the next quiz the last one. The open quiz still reads 1/8, and the
		// next one reads 2/2.
		main.m_MunjeCountLimit = 2;
		Assert.Equal("1/8", Label(RaceScene.Ui + "Anchor - Top/QuizNumber"));
		Assert.Single(main.m_MiniMap.m_Answers);
		Answer(main.myCar);
		// The player's answer shows the O mark, gives one coin and removes the minimap's answer
		// marker.
		Assert.True(main.m_QuizO.active);
		Assert.Equal(1, main.rank.GetLocalUserCoin());
		Assert.Empty(main.m_MiniMap.m_Answers);
		// 4.1 s covers the 3-2-1 before the next quiz opens, with the O mark hidden again.
		Engine.Run(4.1f);
		Assert.Equal("2/2", Label(RaceScene.Ui + "Anchor - Top/QuizNumber"));
		Assert.False(main.m_QuizO.active);
		// The last quiz ends the race, whoever answers it.
		Answer(Car("AI1"));
		Assert.True(main.m_GameOver);
		Engine.Run(5.1f);
		Assert.True(GameObject.Find(RaceScene.Dlg + "Offset_Clear") != null);
		main.MissionResult();
		// The result moves the row's mission to "3" and kpoint/exp to 5400/70.
		Assert.Equal(new object[] { "3", 5400, 70 }, new[] { "mission", "kpoint", "exp" }.Select(k => ((Hashtable)db.GetUserInfo(Session.UserId)[0])[k]));
		Assert.True(Engine.RunUntil(() => server.UserInfo.ContainsKey(Session.UserId), 10));
		Assert.Empty(Engine.Exceptions);
	}

	// Answers by the player and by rivals, hits on the mission's rival, steals; the End kinds end the race at once.
	[Theory]
	[InlineData(2, 1, 0, 0, 0, true, false)]
	[InlineData(2, 0, 1, 0, 0, false, false)]
	[InlineData(4, 3, 0, 0, 0, true, true)]
	[InlineData(4, 2, 0, 0, 0, false, false)]
	[InlineData(10, 0, 1, 0, 0, true, false)]
	[InlineData(10, 0, 2, 0, 0, false, false)]
	[InlineData(6, 0, 0, 2, 0, true, false)]
	[InlineData(12, 0, 0, 3, 0, true, true)]
	[InlineData(12, 0, 0, 2, 0, false, false)]
	[InlineData(8, 0, 0, 0, 1, true, false)]
	[InlineData(14, 0, 0, 0, 2, true, true)]
	[InlineData(14, 0, 0, 0, 1, false, false)]
	[InlineData(19, 7, 0, 0, 0, true, true)]
	public void EachCriterionDecidesTheResult(int no, int mine, int theirs, int hits, int steals, bool clear, bool over)
	{
		Race(no);
		string[] rivals = { "AI1", "볼트", "레이비" };
		// The player answers the first `mine` quizzes and rivals answer the next `theirs` in
		// order. For example, mission 4 with 3 player answers ends the race cleared, and with 2 it
		// does neither.
		for (int i = 0; i < mine + theirs; i++) { Answer(i < mine ? main.myCar : Car(rivals[i - mine])); Engine.Run(4.1f); }
		// Mission 6's rival is "볼트" and the others' is "레이비". The 3.1 s wait keeps the hits more
		// than three seconds apart, so each one counts.
		for (int i = 0; i < hits; i++) { Bump(Car(no == 6 ? "볼트" : "레이비")); Engine.Run(3.1f); }
		// Each steal bumps the first rival car that still holds a coin.
		for (int i = 0; i < steals; i++) Bump(main.Cars.Cast<GameObject>().First(c => c != main.myCar && Coins(c) > 0));
		Assert.Equal(over, main.m_GameOver);
		Assert.Equal(clear, main.checkMissionClear());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void OnlyHitsOnTheMissionsRivalCountAndThoseThreeSecondsApart()
	{
		Race(6);
		// "AI1" is not mission 6's rival, so this bump changes no count.
		Bump(Car("AI1"));
		Bump(Car("볼트"));
		// At 2.9 s after the first hit the next one is ignored (1/2). After 0.2 s more, at 3.1 s,
		// it counts (2/2).
		Engine.Run(2.9f);
		Bump(Car("볼트"));
		Assert.Equal("볼트 충돌 1/2", Label(RaceScene.Ui + "Anchor - TopLeft/MissionText"));
		Engine.Run(0.2f);
		Bump(Car("볼트"));
		Assert.Equal("볼트 충돌 2/2", Label(RaceScene.Ui + "Anchor - TopLeft/MissionText"));
	}

	// A wall is no car, and a car whose race is over takes no more hits: the failed result stands.
	[Fact]
	public void ContactsWithTheTrackOrAfterTheEndCountNothing()
	{
		// Missions 1–11 are passed, so 12 is current and not yet failed.
		for (int i = 1; i < 12; i++) db.MissionPassed(Session.UserId, i);
		Race(12);
		// With one quiz, "AI1" answering it ends the race while the hit count is still 2 of 3.
		main.m_MunjeCountLimit = 1;
		Collider rail = RaceScene.Add<Collider>("/LoadedStage/Rail");
		// A rail is no car, so this contact counts nothing.
		main.myCar.SendMessage("OnCollisionEnter", new Collision(new ContactPoint(Body(main.myCar), rail, Vector3.zero)));
		Bump(Car("레이비"));
		Engine.Run(3.1f);
		Bump(Car("레이비"));
		Answer(Car("AI1"));
		Assert.True(main.m_GameOver);
		Engine.Run(3.1f);
		// This hit comes after the end and more than 3 s after the last one, yet the text stays
		// 2/3.
		Bump(Car("레이비"));
		Assert.Equal("레이비 충돌 2/3", Label(RaceScene.Ui + "Anchor - TopLeft/MissionText"));
		Engine.Run(5.1f);
		Assert.True(GameObject.Find(RaceScene.Dlg + "Offset_Failed") != null);
		// The row's mission becomes "12 1" and kpoint reads 5000.
		Assert.Equal(new object[] { "12 1", 5000 }, new[] { "mission", "kpoint" }.Select(k => ((Hashtable)db.GetUserInfo(Session.UserId)[0])[k]));
		Assert.Empty(Engine.Exceptions);
	}

	// Steal missions give AI cars a coin each up to the target; a retry races the kept cars with
	// the same coins and the counters back at 0.
	[Theory]
	[InlineData(8, 1)]
	[InlineData(14, 2)]
	[InlineData(2, 0)]
	public void ARetryStartsOverWithTheSameCoins(int no, int aiCoins)
	{
		Race(no);
		// Missions 8 and 14 start with 1 and 2 coin-holding AI cars. Mission 2 starts with none.
		Assert.Equal(aiCoins, CarsWithACoin());
		Answer(main.myCar);
		// The player's coin and a steal raise both counters, and the retry click puts them back to
		// 0 on the old main.
		main.SteelCoin(1);
		MSmartGameMain old = main;
		main.OnMissionFailedRetryClick();
		Assert.Equal(new[] { 0, 0 }, new[] { old.steelCoinNo, old.myMissionCoinNo });
		// Two steps run the reload. After that, `main` is the new instance the builder assigned.
		Engine.Step();
		Engine.Step();
		Assert.Equal(aiCoins, CarsWithACoin());
		Assert.Equal(0, Coins(main.myCar));
		Assert.False(main.checkMissionClear());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AQuizNobodyAnswersClosesWhenItsTimeRunsOut()
	{
		Race(4);
		// One second before m_MunjeTimeLimit the quiz still shows. Two seconds later it has
		// closed, and after the 3-2-1 quiz 2 of 8 is open with no coin given.
		Engine.Run(main.m_MunjeTimeLimit - 1);
		Assert.True(main.QuizNumber.active);
		Engine.Run(2);
		Assert.False(main.QuizNumber.active);
		Engine.Run(4.1f);
		Assert.Equal("2/8", Label(RaceScene.Ui + "Anchor - Top/QuizNumber"));
		Assert.Equal(0, main.rank.GetLocalUserCoin());
	}
}
