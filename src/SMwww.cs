/*
 * Wraps the server's ranking, event and user pages as requests that return at once. Each public
 * method names a page and its query arguments and starts the Request coroutine. Request builds the
 * URL, waits for the reply and delivers it by SendMessage to the callback method on the target
 * object. Most callbacks receive the reply text; SendLogOut and SendSignOut receive a Hashtable
 * holding the WWW itself.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class SMwww : MonoBehaviour
{
	/// <summary>
	/// This is the base of every request URL and page names are appended directly to it, so it must
	/// end with a slash.
	/// </summary>
	public static string m_ServerURL = "http://127.0.0.1:18080/";

	public virtual void getRank(string startIndex, string count, GameObject target, string callback)
	{
		StartCoroutine(Request("getRank", target, callback, false, "start", startIndex, "count", count));
	}

	public virtual void getRankByIndex(string startIndex, string count, GameObject target, string callback)
	{
		StartCoroutine(Request("getRankByIndex", target, callback, false, "start", startIndex, "count", count));
	}

	public virtual void getRankByID(string userName, GameObject target, string callback)
	{
		StartCoroutine(Request("getRankByID", target, callback, false, "id", userName));
	}

	public virtual void getRankNum(GameObject target, string callback)
	{
		StartCoroutine(Request("getRankNum", target, callback, false));
	}

	public virtual void getAward(string userName, GameObject target, string callback)
	{
		StartCoroutine(Request("getAward", target, callback, false, "id", userName));
	}

	public virtual void getTodayEvent(GameObject target, string callback)
	{
		StartCoroutine(Request("getTodayEvent", target, callback, false));
	}

	public virtual void getPingLimit(GameObject target, string callback)
	{
		StartCoroutine(Request("getPingLimit", target, callback, false));
	}

	public virtual void getChallengeOK(GameObject target, string callback)
	{
		StartCoroutine(Request("getChallengeOK", target, callback, false));
	}

	public virtual void getBonusFactor(GameObject target, string callback)
	{
		StartCoroutine(Request("getBonusFactor", target, callback, false));
	}

	public virtual void sendPingCheckFailLog(string externalIP, string ping, GameObject target, string callback)
	{
		StartCoroutine(Request("sendPingCheckFailLog", target, callback, false, "ip", externalIP, "ping", ping));
	}

	public virtual void SendUserInfo(GameObject target, string callback)
	{
		// The player name comes from SharedData under "Name" and the user row from kRacingDB on
		// the same object; an unknown name leaves the result empty and the [0] index throws.
		GameObject shared = GameObject.Find("/SharedData");
		string name = ((SharedData)shared.GetComponent(typeof(SharedData))).getData("Name") as string;
		Hashtable user = ((kRacingDB)shared.GetComponent(typeof(kRacingDB))).GetUserInfo(name)[0] as Hashtable;
		// Each value passes through Convert.ToString, so the database's integers are sent as their
		// decimal text.
		StartCoroutine(Request("SendUserInfo", target, callback, false, "id", name, "nickname", user["nickname"], "level", user["level"],
			"kpoint", user["kpoint"], "exp", user["exp"], "mission", user["mission"]));
	}

	public virtual void SendLogOut(GameObject target, string callback)
	{
		SharedData shared = (SharedData)GameObject.Find("/SharedData").GetComponent(typeof(SharedData));
		// With hash set the callback receives the WWW and must check its error itself.
		StartCoroutine(Request("SendLogOut", target, callback, true, "id", shared.getData("Name")));
	}

	public virtual void SendSignOut(GameObject target, string callback)
	{
		SharedData shared = (SharedData)GameObject.Find("/SharedData").GetComponent(typeof(SharedData));
		StartCoroutine(Request("SendSignOut", target, callback, true, "id", shared.getData("Name")));
	}

	// Sends page?key=value&... and, when the reply ends, callback(reply text, "" on an error) to
	// target, or callback(Hashtable "www" = the WWW) when hash is set.
	IEnumerator Request(string page, GameObject target, string callback, bool hash, params object[] args)
	{
		string url = m_ServerURL + page + "?";
		// Arguments come as key, value pairs; an odd count makes args[i+1] throw. Only values are
		// escaped and keys go in as given. Example: getRankByID with id "a b" gives
		// getRankByID?id=a%20b&.
		for(int i = 0; i < args.Length; i += 2)
			url += args[i] + "=" + System.Uri.EscapeDataString(System.Convert.ToString(args[i+1])) + "&";
		WWW www = new WWW(url);
		// Yielding the WWW suspends the coroutine until the download ends, whether it succeeded or
		// failed.
		yield return www;
		if(hash)
		{
			Hashtable para = new Hashtable();
			para["www"] = www;
			// SendMessage requires a receiver here, so a target without the callback method logs
			// an error.
			target.SendMessage(callback, para);
		}
		else target.SendMessage(callback, www.error == null ? www.text : "");
	}
}
