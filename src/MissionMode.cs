using UnityEngine;
using System.Collections;

/// <summary>
/// The mission list scene: a clicked mission goes through the Loading scene to its race scene.
/// </summary>
[System.Serializable]
public class MissionMode : MonoBehaviour {

	public virtual void OnItemClick(int no)
	{
		GameObject shared = GameObject.Find("/SharedData");
		SharedData sharedData = shared.GetComponent(typeof(SharedData)) as SharedData;
		kRacingDB database = shared.GetComponent(typeof(kRacingDB)) as kRacingDB;
		Hashtable mission = database.GetMissionList()[no-1] as Hashtable;
		sharedData.setData("MissionNo", no);
		sharedData.setData("selectedStage", mission["stage"]);
		sharedData.setData("selectedMode", 0);
		sharedData.setData("nextScene", mission["scene"]);
		Application.LoadLevel("Loading");
	}
}
