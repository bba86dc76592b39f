using System.Collections;
using UnityEngine;

// The host's part of a logged-in session: the "/SharedData" object with the player's database, and
// the values that the Login and garage scenes would put into it, taken from the database rows.
public static class Session
{
	public const string UserId = "player1";

	public static SharedData LogIn(int carId)
	{
		GameObject go = new GameObject("SharedData");
		Object.DontDestroyOnLoad(go);
		SharedData data = go.AddComponent<SharedData>();
		kRacingDB db = go.AddComponent<kRacingDB>();
		Hashtable user = (Hashtable)db.GetUserInfo(UserId)[0];
		data.setData("Name", UserId);
		data.setData("NickName", user["nickname"]);
		data.setData("UserInfo", user);
		data.setData("CarInfo", db.GetSelectedCarInfo(carId, UserId)[0]);
		data.setData("CarModel", LoadingMain.aiModelName[System.Array.IndexOf(LoadingMain.aiPartType, carId)]);
		data.setData("trialMode", 0);
		data.setData("selectedMode", 0);
		return data;
	}
}
