/*
 * Sends SMwww requests to the local web server and checks that each reply reaches the named method
 * on a receiver. The constructor sets a user name in SharedData next to kRacingDB and puts SMwww
 * and WebReceiver on one object. Wait runs the engine, with a limit of 10, until enough replies
 * have arrived.
 */
using System;
using System.Collections;
using System.IO;
using GameServer;
using UnityEngine;
using Xunit;

public class WebReceiver : MonoBehaviour
{
	public ArrayList m_Got = new ArrayList();
	public void Reply(string text) { m_Got.Add(text); }
	/// <summary>
	/// For callbacks that get a Hashtable, only its "www" entry is kept.
	/// </summary>
	public void ReplyWww(Hashtable para) { m_Got.Add(para["www"]); }
}

public class WebTests : IDisposable
{
	WebServer server;
	SMwww www;
	WebReceiver receiver;

	public WebTests()
	{
		Engine.Reset();
		server = LoadingHost.StartServer();
		GameObject shared = new GameObject("SharedData");
		shared.AddComponent<SharedData>().setData("Name", "player1");
		shared.AddComponent<kRacingDB>();
		GameObject go = new GameObject("Lobby");
		www = go.AddComponent<SMwww>();
		receiver = go.AddComponent<WebReceiver>();
	}

	public void Dispose() { server.Stop(); }

	void Wait(int count)
	{
		Assert.True(Engine.RunUntil(() => receiver.m_Got.Count >= count, 10));
	}

	[Fact]
	public void RankRepliesReachTheirCallbacks()
	{
		www.getRankByIndex("1", "2", receiver.gameObject, "Reply");
		Wait(1);
		www.getRankByID("player1", receiver.gameObject, "Reply");
		Wait(2);
		// Replies arrive in request order: the rank list as text, then this user's rank.
		Assert.Equal(new object[] { "2:DriftKing:2:30:4;3:Nitro:4:30:11;", "4" }, receiver.m_Got.ToArray());
	}

	[Fact]
	public void UserInfoAndLogOutReachTheServer()
	{
		www.SendUserInfo(receiver.gameObject, "Reply");
		Wait(1);
		Assert.Equal("0#player1", receiver.m_Got[0]);
		Assert.Equal("레이서", server.UserInfo["player1"]["nickname"]);
		www.SendLogOut(receiver.gameObject, "ReplyWww");
		Wait(2);
		Assert.Equal("0:player1", ((WWW)receiver.m_Got[1]).text);
		Assert.Equal(new[] { "player1" }, server.LoggedOut);
	}

	[Fact]
	public void AnErrorGivesEmptyTextOrTheFailedWww()
	{
		// With the server stopped, the text callback gets "" and the WWW callback gets a WWW with
		// its error set.
		server.Stop();
		www.getBonusFactor(receiver.gameObject, "Reply");
		Wait(1);
		www.SendSignOut(receiver.gameObject, "ReplyWww");
		Wait(2);
		Assert.Equal("", receiver.m_Got[0]);
		Assert.NotNull(((WWW)receiver.m_Got[1]).error);
	}
}
