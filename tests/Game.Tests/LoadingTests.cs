/*
 * Checks the loading step that comes before a race. The main theory builds a loading scene for car
 * 5 with a local GameServer.WebServer, runs it into MSpeed, and inspects the player's car and
 * three AI rivals left under LoadedCar. The other tests call LoadingMain's lookups directly: level
 * bands, AI parts and colours, weighted AI patterns, car-type and stage indexes, and bonus factors
 * from a web reply. CarParts slot placement and its turning animation are checked too. Dispose
 * stops the server only in tests that started one.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

public class LoadingTests : IDisposable
{
	GameServer.WebServer server;

	public LoadingTests() { Engine.Reset(); }

	public void Dispose() { if (server != null) server.Stop(); }

	[Theory]
	[InlineData(1, false)]
	[InlineData(25, true)]
	public void LoadingKeepsTheFourCarsAndLoadsTheNextScene(int level, bool oldStage)
	{
		server = LoadingHost.StartServer();
		LoadingMain main = LoadingHost.Build(5, "Rally", "MSpeed");
		SharedData data = GameObject.Find("/SharedData").GetComponent<SharedData>();
		kRacingDB db = data.GetComponent<kRacingDB>();
		// Only slots 0 and 4 get parts. The other four stay -1, as the assertion on the player's
		// car expects.
		db.SetCarPart("player1", 5, 0, 111);
		db.SetCarPart("player1", 5, 4, 451);
		// The car row is copied into shared data after the parts are set, so the loader sees them.
		data.setData("CarInfo", db.GetSelectedCarInfo(5, "player1")[0]);
		((Hashtable)data.getData("UserInfo"))["level"] = level;
		// When the current stage has been renamed to OldLoadedStage, the Rally level is expected
		// to load as well as MSpeed.
		if (oldStage) GameObject.Find("LoadedStage").name = "OldLoadedStage";
		LoadingHost.Run("MSpeed");

		Assert.Empty(Engine.Exceptions);
		Assert.Equal("MSpeed", Engine.LoadedLevels.Last());
		Assert.Equal(oldStage, Engine.LoadedLevels.Contains("Rally"));
		Assert.False(GameObject.Find("/LoadedStage/Effect/Ef_Event_Fountain_01").GetComponent<FountainManager>().m_Playing);
		Transform cars = GameObject.Find("/LoadedCar").transform;
		Assert.Equal(4, cars.childCount);
		// Level 1 falls in band 0 and level 25 in band 2. The band picks the AI types, names,
		// patterns and steering bonus.
		int band = main.Getais_stage(level);
		ArrayList rivals = new ArrayList();
		foreach (Transform car in cars)
		{
			Transform obj = car.FindChild("Car");
			CarParts parts = obj.GetComponent<CarParts>();
			float steerMax = obj.GetComponent<CarControl>().steerMax;
			if (obj.GetComponent<CarGameLogic>().m_isMyCar)
			{
				Assert.Equal((string)data.getData("NickName"), car.name);
				Assert.Equal(new[] { 111, -1, -1, -1, 451, -1 }, parts.m_Parts);
				Assert.Equal(24f, steerMax);
				continue;
			}
			// An AI car's parts are kept under its model's part type.
			int id = Array.IndexOf(LoadingMain.aiPartType, parts.GetCid());
			rivals.Add(id);
			Assert.Contains(id.ToString(), LoadingMain.aiTypeByStage[band].Split(','));
			Assert.Equal(LoadingMain.aiTypeName[id].Split('|')[band].Split(':')[(int)ChangeLanguagePack.language], car.name);
			// AI steering is the type's base value plus 3 per band, so band 2 adds 6.
			Assert.Equal(CarParts.m_AbilitySteer[id] + band * 3, steerMax);
			Assert.Contains(obj.GetComponent<CarControl>().m_AIPatternString, LoadingMain.aiPatternByStage[band].Split('|'));
		}
		// All three rivals must be of different types.
		Assert.Equal(3, rivals.ToArray().Distinct().Count());
	}

	[Fact]
	public void PartsGoOnTheirTableSlotsAndMinus1TakesOffWhatTheRowLeavesEmpty()
	{
		Session.LogIn(0).GetComponent<kRacingDB>().SetCarPart("player1", 0, 0, 101);
		CarParts parts = new GameObject("Car").AddComponent<CarParts>();
		// Each id goes to the slot its table says: 102 to slot 0 (replacing the saved 101), 21 to
		// slot 1 and 501 to slot 5.
		parts.SetParts(0, 102, true);
		parts.SetParts(0, 21, true);
		parts.SetParts(0, 501, true);
		Assert.Equal(new[] { 102, 21, -1, -1, -1, 501 }, parts.m_Parts);
		// -1 reloads the saved row. Slots that the row leaves empty drop to -1, while slot 0,
		// which the row fills, keeps 102.
		parts.SetParts(0, -1, true);
		Assert.Equal(new[] { 102, -1, -1, -1, -1, -1 }, parts.m_Parts);
		// The garage turns the car the shorter way: 0 to 270 through 315.
		parts.rotateAnim(270);
		Engine.Run(0.25f);
		// A quarter second in, the angle sits near 315, so the car is turning down from 360 rather
		// than up through 90.
		Assert.InRange(parts.transform.localEulerAngles.y, 310f, 320f);
		Engine.Run(0.5f);
		Assert.Equal(270f, parts.transform.localEulerAngles.y, 2);
	}

	[Theory]
	[InlineData(0, 3)]
	[InlineData(1, 0)]
	[InlineData(10, 0)]
	[InlineData(11, 1)]
	[InlineData(20, 1)]
	[InlineData(30, 2)]
	[InlineData(31, 3)]
	public void LevelsFallIntoBands(int level, int band)
	{
		// Levels 1 to 10 fall in band 0, 11 to 20 in band 1, and 21 to 30 in band 2. Level 0 and
		// levels above 30 fall in band 3.
		Assert.Equal(band, new LoadingMain().Getais_stage(level));
	}

	[Fact]
	public void AIPartsAndColourComeFromTheModelsBand()
	{
		LoadingMain main = new LoadingMain();
		// Morning, band 1: "프리덤:.:브레이브:.:스파이더".
		Assert.Equal(new[] { 111, -1, 201, -1, 529 }, main.GetAIParts(0, 1));
		// Model 12 has no AI parts in band 1, so every slot is -1, and its colour is "".
		Assert.Equal(new[] { -1, -1, -1, -1, -1 }, main.GetAIParts(12, 1));
		Assert.Equal("421", main.GetAIPartColor(0, 0));
		Assert.Equal("-1:1 0.3374837 0.6679716", main.GetAIPartColor(0, 1));
		Assert.Equal("", main.GetAIPartColor(12, 0));
	}

	[Fact]
	public void PatternsFallIntoTheirWeightedBuckets()
	{
		int[] count = new int[4];
		// Band 2, lane 2: "20,30,0,50".
		for (int i = 0; i < 2000; i++) count[new LoadingMain().GetAIPattern(2, 2)]++;
		Assert.InRange(count[0], 340, 460);
		Assert.InRange(count[1], 540, 660);
		Assert.Equal(0, count[2]);
		Assert.InRange(count[3], 900, 1100);
	}

	[Theory]
	[InlineData("K5", "Rally", 1, 3)]
	[InlineData("GTSM", "Sky", 7, 7)]
	[InlineData("Bus", "Moon", 0, 0)]
	public void UnknownCarTypeAndStageGive0(string car, string stage, int carIdx, int stageIdx)
	{
		LoadingMain main = LoadingHost.Build(0, "Dream", "MSpeed");
		// Each name maps to its own index, and names not in the tables fall back to 0, as Bus and
		// Moon show.
		Assert.Equal(carIdx, main.GetCarTypeIdx(car));
		Assert.Equal(stageIdx, main.GetStageName(stage));
	}

	[Fact]
	public void BonusFactorsComeFromTheReplyOrAre1()
	{
		server = LoadingHost.StartServer();
		GameObject go = new GameObject("Loading");
		LoadingMain main = go.AddComponent<LoadingMain>();
		main.enabled = false;
		SharedData data = main.m_SharedData = go.AddComponent<SharedData>();
		// The reply is sent as the GetBonusFactor message to this object. RunUntil waits until
		// expFactor is stored or its limit runs out.
		go.AddComponent<SMwww>().getBonusFactor(go, "GetBonusFactor");
		Assert.True(Engine.RunUntil(() => data.getData("expFactor") != null, 10));
		// The server's reply gives a K-point factor of 2 and an exp factor of 1.
		Assert.Equal(new object[] { 2, 1 }, new[] { data.getData("kpFactor"), data.getData("expFactor") });
		// SMwww answers "" when the request fails.
		main.GetBonusFactor("");
		// An empty reply sets both factors to 1.
		Assert.Equal(new object[] { 1, 1 }, new[] { data.getData("kpFactor"), data.getData("expFactor") });
	}
}
