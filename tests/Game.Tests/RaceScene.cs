using UnityEngine;

// A race scene as the Loading scene leaves it ("LoadedCar", "LoadedStage") and as the race scene
// file holds it (the objects a race main finds or is given). Shared by the race tests.
public static class RaceScene
{
	public const string Ui = "/InGameUI (2D)/UI Camera/Panel - Game UI/", Dlg = "/UI_Root_2D/Camera/Anchor/ScreenCenter/";

	// The object at a "/a/b" path, made where missing.
	public static GameObject Make(string path)
	{
		Transform t = null;
		foreach (string name in path.Trim('/').Split('/'))
		{
			Transform next = t == null ? GameObject.Find("/" + name)?.transform : t.FindChild(name);
			if (next == null) { next = new GameObject(name).transform; next.parent = t; }
			t = next;
		}
		return t.gameObject;
	}

	public static T Add<T>(string path) where T : Component { return Make(path).AddComponent<T>(); }

	// The kept cars (roots named by nickname, the player's first, each with its "Car", inactive) and
	// the stage with its map, lap line and four nodes round a square, node 0 on the lap line;
	// the cars stand in a row past it, the player's in front.
	public static void Kept(string player, params string[] rivals)
	{
		Object.DontDestroyOnLoad(Make("/LoadedCar"));
		for (int i = 0; i <= rivals.Length; i++)
		{
			GameObject car = Make("/LoadedCar/" + (i == 0 ? player : rivals[i - 1]) + "/Car");
			car.transform.position = new Vector3(0, 0, 10 - i * 3);
			car.AddComponent<CarControl>();
			car.AddComponent<CarGameLogic>().m_isMyCar = i == 0;
			car.AddComponent<CarExternalInputAI>();
			car.transform.parent.gameObject.SetActiveRecursively(false);
		}
		Object.DontDestroyOnLoad(Make("/LoadedStage/Map"));
		Add<Collider>("/LoadedStage/LapLine").tag = "Finish";
		for (int i = 0; i < 4; i++)
			Make("/LoadedStage/Nodes/Node" + i).transform.position = new Vector3(i / 2 * 100, 0, (i + 1) % 4 / 2 * 100);
	}

	// One lap of the car: it passes the lap line, then a frame runs.
	public static void Lap(GameObject car)
	{
		car.SendMessage("OnTriggerEnter", GameObject.Find("/LoadedStage/LapLine").GetComponent<Collider>());
		Engine.Step();
	}

	public static T Build<T>() where T : SpeedGameMain
	{
		T main = Add<T>("/GameMain");
		main.m_RankingBoard = main.gameObject.AddComponent<RankingBoard>();
		main.m_RankingBoard.m_GameMain = main;
		main.m_BGM_Sound = main.gameObject.AddComponent<AudioSource>();
		main.m_GameGui = Make(Ui);
		main.pauseBtn = Make(Ui + "Anchor - TopLeft/Pause/Background").transform.parent.gameObject;
		main.MainText = Make(Ui + "Anchor - TopLeft/MainText");
		main.MainTextFontComponent = main.MainText.AddComponent<UILabel>();
		main.driftGage = Make(Ui + "Anchor - Bottom/DriftGage");
		main.m_BoosterScrEff = Make(Ui + "Anchor - Center/BoosterEff");
		main.m_LapCounter = Make(Ui + "Anchor - TopRight/Lap");
		main.m_LapCounter.AddComponent<LapCounter>().m_Label = main.m_LapCounter.AddComponent<UILabel>();
		Add<FinalLapEff>(Ui + "Anchor - Center/Offset - Effect/FinalLap");
		foreach (string name in new[] { "Center/Mission_img", "TopLeft/MissionBG", "Center/result_clear", "Center/result_failed" })
			Make(Ui + "Anchor - " + name);
		main.m_MiniMap = Add<MiniMap>("/MiniMap");
		main.m_MiniMap.m_MinimapCamera = Add<Camera>("/MiniMap/Camera");
		main.m_MiniMap.m_MinimapUI = Make("/MiniMapUI/Radar");
		Add<UISprite>(Dlg + "Offset_Tip/Tip/TipImage/Sprite");
		foreach (string name in new[] { "Text_Title", "Text_Desc", "Btn_OK/Label", "Btn_OK/Label_Shadow" })
			Add<UILabel>(Dlg + "Offset_Tip/" + name);
		foreach (string name in new[] { "Offset_Clear", "Offset_Failed" })
			Make(Dlg + name);
		return main;
	}

	// The mission list scene: MissionMode holding `count` items.
	public static MissionMode MissionList(int count)
	{
		MissionMode list = Add<MissionMode>("/MissionMode");
		for (int i = 1; i <= count; i++)
		{
			string path = "/MissionMode/Item" + i + "/";
			MissionItem item = Add<MissionItem>(path.TrimEnd('/'));
			item.m_Target = list.gameObject;
			item.m_EpisodeBar = Add<UISprite>(path + "Bar");
			item.m_Episode10 = Add<UISprite>(path + "Ten");
			item.m_Episode1 = Add<UISprite>(path + "One");
			item.m_MissionImage = Add<UISprite>(path + "Image");
			item.m_MissionState = Add<UISprite>(path + "State");
			item.m_MissionTitle = Add<UILabel>(path + "Title");
			item.m_MissionTitleShadow = Add<UILabel>(path + "Shadow");
			item.m_SocialMark = Make(path + "Social");
		}
		return list;
	}

	public static MSpeedGameMain Speed()
	{
		MSpeedGameMain main = Build<MSpeedGameMain>();
		main.m_PointLabel = Add<UILabel>(Dlg + "Offset_Clear/Point");
		main.m_ExpLabel = Add<UILabel>(Dlg + "Offset_Clear/Exp");
		main.m_MissionAllClearUI = Make(Dlg + "Offset_AllClear");
		main.m_MissionAllClearUI.active = false;
		return main;
	}
}
