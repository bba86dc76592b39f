using UnityEngine;
using System.Collections;

/// <summary>
/// The mission list scene: a clicked mission goes through the Loading scene to its race scene.
/// </summary>
[System.Serializable]
public class MissionMode : MonoBehaviour {

	int m_CurrentMission;

	// Item k shows mission k: open up to the player's current mission, cleared before it, locked after.
	public virtual void Start()
	{
		GameObject shared = GameObject.Find("/SharedData");
		SharedData sharedData = shared.GetComponent(typeof(SharedData)) as SharedData;
		kRacingDB database = shared.GetComponent(typeof(kRacingDB)) as kRacingDB;
		ArrayList missions = database.GetMissionList();
		m_CurrentMission = int.Parse(database.GetCurrentMission(sharedData.getData("Name") as string).Split(' ')[0]);
		Component[] items = GetComponentsInChildren(typeof(MissionItem));
		for(int i = 0; i < items.Length && i < missions.Count; i++)
		{
			Hashtable mission = missions[i] as Hashtable;
			int no = (int)mission["no"];
			string image = ((string)mission["scene"]).Substring(1).ToLower() + "_" + ((string)mission["stage"]).ToLower();
			string state = no < m_CurrentMission ? "clear" : (no > m_CurrentMission ? "lock" : "");
			(items[i] as MissionItem).SetItem(((string)mission["comment"]).Split(':')[(int)ChangeLanguagePack.language], no, image, false, state, no <= m_CurrentMission);
		}
	}

	public virtual void OnItemClick(int no)
	{
		GameObject shared = GameObject.Find("/SharedData");
		SharedData sharedData = shared.GetComponent(typeof(SharedData)) as SharedData;
		kRacingDB database = shared.GetComponent(typeof(kRacingDB)) as kRacingDB;
		// A locked mission, past the player's current one, is not played.
		if(no > m_CurrentMission)
			return;
		Hashtable mission = database.GetMissionList()[no-1] as Hashtable;
		sharedData.setData("MissionNo", no);
		sharedData.setData("selectedStage", mission["stage"]);
		sharedData.setData("selectedMode", 0);
		sharedData.setData("nextScene", mission["scene"]);
		// The kept stage makes way: the Loading scene loads the mission's own.
		GameObject keptStage = GameObject.Find("LoadedStage");
		if(keptStage)
			keptStage.name = "OldLoadedStage";
		Application.LoadLevel("Loading");
	}
}
