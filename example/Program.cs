/*
 * Hosts the Loading scene outside the game and prints what it ends up showing. StartServer starts
 * a local web server on ServerData.txt and waits until it answers. Build then logs a player in and
 * fills SharedData with the mission, stage and next scene, registers every stage, car model and
 * the Loading scene by name, and builds the stage and scene. Run steps frames until the next scene
 * has loaded. Main then reads the labels, sprites, bonus factors and each loaded car's parts and
 * handling.
 */
using System;
using System.IO;
using System.Threading;
using UnityEngine;

// The start: plays the host for the Loading scene and prints what it shows.
public static class Program
{
	public static void Main()
	{
		Engine.Reset();
		GameServer.WebServer server = LoadingHost.StartServer();
		// Car 5 goes to the Dream stage and then MSpeed, and Run waits on that same scene name, so
		// the two must match.
		LoadingMain main = LoadingHost.Build(5, "Dream", "MSpeed");
		LoadingHost.Run("MSpeed");
		SharedData data = main.m_SharedData;
		Console.WriteLine("Stage: " + main.m_StageString.text + " (" + main.m_BackgroundTexture.spriteName + ")");
		Console.WriteLine("Tip: " + main.m_TipSprite.spriteName + " " + main.m_TipString.text);
		Console.WriteLine("Mode: " + main.m_ModeSprite.spriteName);
		Console.WriteLine("Bonus: kp x" + data.getData("kpFactor") + ", exp x" + data.getData("expFactor"));
		// Each child of LoadedCar is a model object built by RegisterCar, holding a "Car" child
		// that carries CarParts, CarControl and CarGameLogic.
		foreach (Transform car in main.m_LoadedCar.transform)
		{
			GameObject obj = car.FindChild("Car").gameObject;
			CarParts parts = obj.GetComponent<CarParts>();
			CarControl control = obj.GetComponent<CarControl>();
			Console.WriteLine(car.name + ": type " + obj.GetComponent<CarGameLogic>().m_Type + ", parts " + string.Join(",", parts.m_Parts) +
				", colour " + parts.m_CustomColor + ", steerMax " + control.steerMax + ", pattern " + control.m_AIPatternString);
		}
		server.Stop();
	}
}

// The host's part of the Loading scene: what the scene file, the stage and the car model scenes hold.
public static class LoadingHost
{
	public static string[] Stages = {"Exciting", "Dream", "Forest", "Rally", "Circus", "IceCream", "Square", "Sky"};

	public static GameServer.WebServer StartServer()
	{
		// Port 0 is passed in, and the port actually used is read back from server.Port
		// afterwards.
		GameServer.WebServer server = new GameServer.WebServer(Path.Combine(AppContext.BaseDirectory, "ServerData.txt"), 0);
		server.Start();
		// The URL is built after Start, so Port holds the port the server reports.
		SMwww.m_ServerURL = "http://127.0.0.1:" + server.Port + "/";
		// Up once it answers.
		WWW www = new WWW(SMwww.m_ServerURL + "getPingLimit");
		while (!www.isDone) Thread.Sleep(1);
		return server;
	}

	// The logged-in player on car carId, bound for stage and then nextScene, as mission 1 leaves it;
	// the scene holds the stage that the scene before kept.
	public static LoadingMain Build(int carId, string stage, string nextScene)
	{
		// These keys are what the Loading scene reads: mission, stage and the scene to load after
		// it.
		SharedData data = Session.LogIn(carId);
		data.setData("MissionNo", 1);
		data.setData("selectedStage", stage);
		data.setData("nextScene", nextScene);
		// Levels are registered before the build so the scene can load stages and cars by name.
		Register();
		LoadingMain main = null;
		// main is set inside the lambda by Scene and returned once the build has run.
		Engine.Build(() =>
		{
			BuildStage();
			main = Scene();
		});
		return main;
	}

	// The stage and car model scenes, and the Loading scene.
	public static void Register()
	{
		// Every stage name registers the same BuildStage, so all stages share one layout.
		foreach (string s in Stages) Engine.RegisterLevel(s, BuildStage);
		foreach (string model in LoadingMain.aiModelName)
		{
			RegisterCar(model);
			RegisterCar(model + "SM");
		}
		Engine.RegisterLevel("Loading", () => Scene());
	}

	static LoadingMain Scene()
	{
		LoadingMain main = new GameObject("LoadingMain").AddComponent<LoadingMain>();
		main.m_Loding = new GameObject("Loading");
		main.m_LoadedCar = new GameObject("LoadedCar");
		main.m_TipString = new GameObject("Tip").AddComponent<UILabel>();
		main.m_TipSprite = new GameObject("TipSprite").AddComponent<UISprite>();
		main.m_ModeSprite = new GameObject("Mode").AddComponent<UISprite>();
		main.m_ModeSpriteNames = new[] {"mode_mission", "mode_single", "mode_multi"};
		main.m_StageString = new GameObject("Stage").AddComponent<UILabel>();
		main.m_StageShadowString = new GameObject("StageShadow").AddComponent<UILabel>();
		main.m_BackgroundTexture = new GameObject("Background").AddComponent<UISprite>();
		main.m_StagePrefabNames = Stages;
		main.m_StageNames = new TextType[Stages.Length];
		// This assumes the TextType stage entries follow Stages' order, so "Dream" at index 1 maps
		// to STAGE_EXCITING + 1.
		for (int i = 0; i < Stages.Length; i++) main.m_StageNames[i] = TextType.STAGE_EXCITING + i;
		// Indexed by the car's server id.
		main.m_SpeedCarType = new string[LoadingMain.aiModelName.Length];
		// Model i lands in slot aiPartType[i], so every aiPartType value must lie within
		// 0..aiModelName.Length-1.
		for (int i = 0; i < LoadingMain.aiModelName.Length; i++) main.m_SpeedCarType[LoadingMain.aiPartType[i]] = LoadingMain.aiModelName[i];
		main.m_SmartCarType = Array.ConvertAll(main.m_SpeedCarType, m => m + "SM");
		return main;
	}

	// Steps frames of real time until the next scene loads: the web reply comes in meanwhile.
	public static void Run(string nextScene)
	{
		// The loop gives up after 300 frames, about 4.8 seconds of sleep at 16 ms each.
		for (int i = 0; i < 300 && !Engine.LoadedLevels.Contains(nextScene); i++)
		{
			Engine.Step();
			Thread.Sleep(16);
		}
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	public static void BuildStage()
	{
		GameObject stage = new GameObject("LoadedStage");
		Child(stage, "Map");
		// The lap line's "Finish" tag is what CarGameLogic.OnTriggerEnter counts laps on.
		Child(stage, "LapLine").AddComponent<Collider>().tag = "Finish";
		GameObject fountain = Child(Child(stage, "Effect"), "Ef_Event_Fountain_01");
		fountain.AddComponent<FountainManager>();
		Child(fountain, "Water");
		GameObject places = Child(stage, "Position");
		for (int i = 0; i < 4; i++)
		{
			Transform place = Child(places, "Position_Start").transform;
			// The start places come out at (0,0,0), (4,0,-6), (0,0,-12) and (4,0,-18): two
			// staggered columns, all turned 90 degrees about y.
			place.position = new Vector3(i % 2 * 4, 0, -i * 6);
			place.rotation = Quaternion.Euler(0, 90, 0);
		}
	}

	static void RegisterCar(string model)
	{
		Engine.RegisterLevel(model, () =>
		{
			GameObject car = Child(new GameObject(model), "Car");
			car.AddComponent<CarControl>();
			car.AddComponent<CarGameLogic>();
			car.AddComponent<CarParts>();
			car.AddComponent<CarSound>();
			car.AddComponent<CarExternalInputAI>();
		});
	}
}
