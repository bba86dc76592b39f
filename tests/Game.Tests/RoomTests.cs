/*
 * Runs the lobby against a local web server, an in-process lounge server and real UDP and Unity
 * networking, and checks the room lists, joins and room creation that follow. The constructor
 * gives the lounge and the UDP discovery free ports, logs player 0 in and opens the lobby, and
 * Open waits until its web replies are in and the car is built. Room adds a row straight to the
 * lounge's list, and tests change those rows to make rooms fill or close. Dispose disconnects the
 * network and stops both servers.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using GameServer;
using UnityEngine;
using Xunit;

// The lobby's rooms, Wi-Fi (LAN discovery, Network) and online (the lounge/room server stand-in).
public class RoomTests : IDisposable
{
	WebServer web;
	/// <summary>
	/// Port 0 lets the lounge take any free port, read back from Port after Start.
	/// </summary>
	LoungeServer lounge = new LoungeServer(0);
	SharedData data;
	MultiMain lobby;
	string nick;

	public RoomTests()
	{
		Engine.Reset();
		web = LoadingHost.StartServer();
		lounge.Start();
		KRacerClient.m_LoungePort = lounge.Port;
		// Binds a UDP client to port 0 and releases it, taking the free port it got as the
		// discovery port.
		using (UdpClient u = new UdpClient(0)) UDPConnection.m_Port = ((IPEndPoint)u.Client.LocalEndPoint).Port;
		data = Session.LogIn(0);
		// The logged-in nickname, which rooms the player hosts or creates carry as host name.
		nick = (string)data.getData("NickName");
		Open();
	}

	public void Dispose() { Network.Disconnect(); lounge.Stop(); web.Stop(); }

	void Open()
	{
		lobby = LobbyScene.Build();
		LobbyReplies replies = lobby.gameObject.AddComponent<LobbyReplies>();
		// All eight web replies of Awake are in, and the car stands.
		Assert.True(Engine.RunUntil(() => replies.m_Count >= 8 && GameObject.Find("TempCar").transform.childCount > 0, 10));
	}

	WaitingRoomListItem Item(int i)
	{
		Transform grid = lobby.m_ListGridRoot.transform;
		// Null until the list grid holds more than i rows, so RunUntil can poll it.
		return grid.childCount > i ? grid.GetChild(i).GetComponent<WaitingRoomListItem>() : null;
	}

	/// <summary>
	/// True once the first row shows the given join count, such as 4/4.
	/// </summary>
	bool Listed(string count) { return Engine.RunUntil(() => Item(0) != null && Item(0).m_JoinCount.text == count); }

	string[] Room(string id, string mode, string joined)
	{
		// Index 0 is shown as the host ID online, 1 is the host name, 5 the mode sprite and 7 the
		// join count; the array stays in the lounge's list, so changing it changes what the server
		// reports.
		string[] r = { id, "ann", "127.0.0.1", lounge.Port.ToString(), "69", mode, "0", joined };
		lounge.Rooms.Add(r);
		return r;
	}

	[Fact]
	public void WiFiRoomIsHostedListedRefusedWhenFullAndJoined()
	{
		lobby.OnWiFiBtnClick();
		lobby.OnCreateRoomBtnClick();
		Engine.Step();
		// Hosting loads MultiRoom at once.
		Assert.Equal("MultiRoom", Engine.LoadedLevels.Last());
		// Another device lists it: the host's network lives on under another name, its listener closed.
		GameObject host = GameObject.Find("/NetConnection");
		host.name = "HostDevice";
		UDPConnection hostUdp = host.transform.GetChild(0).GetComponent<UDPConnection>();
		hostUdp.CloseClent();
		// The host advertises a full room, 4 joined of 4.
		hostUdp.updateHostInfo(nick + ":69:list_speed_dream_on:0:4");
		Open();
		lobby.OnWiFiBtnClick();
		Assert.True(Listed("4/4"));
		Assert.Equal(new[] { false, true }, lobby.m_WaitingRoomList.m_Titles.Select(t => t.active));
		WaitingRoomListItem item = Item(0);
		Assert.Equal(new object[] { nick, "list_speed_dream_on", "127.0.0.1", Network.player.port },
			new object[] { item.m_HostID.text, item.m_Mode.spriteName, item.m_IP, item.m_Port });
		// Clicking a full room shows the refusal without the connecting message.
		item.SendMessage("OnClick");
		Assert.True(lobby.m_ConnectRefuseUI.active);
		Assert.False(lobby.m_ConnectingRoomMsg.active);

		// Back, and in again: there is room now but the host's server is down; the failed connect
		// starts the search again, which shows the host's next news.
		lobby.OnBackBtnClick();
		Network.Disconnect();
		// With the network down, the advertised count drops to 1, so the next click tries to join
		// and fails.
		hostUdp.updateHostInfo(nick + ":69:list_speed_dream_on:0:1");
		lobby.OnWiFiBtnClick();
		Assert.True(Listed("1/4"));
		Item(0).SendMessage("OnClick");
		Assert.True(lobby.m_ConnectingRoomMsg.active);
		// The connecting message clears once the connect fails.
		Assert.True(Engine.RunUntil(() => !lobby.m_ConnectingRoomMsg.active));
		// Serving again and advertising 2 lets the next click join, and MultiRoom loads a second
		// time.
		Network.InitializeServer(5, 0);
		hostUdp.updateHostInfo(nick + ":69:list_speed_dream_on:0:2");
		Assert.True(Listed("2/4"));
		Item(0).SendMessage("OnClick");
		Assert.True(Engine.RunUntil(() => Engine.LoadedLevels.Count(l => l == "MultiRoom") == 2));
		Assert.True((bool)data.getData("useWIFI"));
		Assert.Empty(Engine.Exceptions);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void QuickMatchJoinsARoomOfItsModeOrMakesOne(bool smart)
	{
		// One speed room holding one player; the array is kept to see the server change its count.
		string[] speed = Room("7", "list_speed_dream_on", "1");
		lobby.OnQuickBtnClick(smart ? lobby.m_QuickSmart : lobby.m_QuickSpeed);
		Assert.True(Engine.RunUntil(() => Engine.LoadedLevels.Contains("MultiRoomOnline"), 10));
		// A speed quick match joins it, raising its count to 2; a smart one leaves it at 1 and
		// makes a second room in the smart mode.
		Assert.Equal(smart ? "1" : "2", speed[7]);
		Assert.Equal(smart ? 2 : 1, lounge.Rooms.Count);
		Assert.Equal(smart ? "list_smart_circus_on" : "list_speed_dream_on", lounge.Rooms.Last()[5]);
		// Out of the room and back in the lobby, the Online button shows the room list.
		SMUtil.DestroyNetConnection();
		Open();
		lobby.OnOnlineBtnClick();
		Assert.True(Engine.RunUntil(() => Item(0) != null && lobby.m_WaitingRoomList.m_Titles[0].active));
		Assert.Single(Engine.LoadedLevels, "MultiRoomOnline");
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void OnlineListFillsAndAJoinTheServerRefusesMakesARoom()
	{
		// Room 3 is full and room 4 has one place left.
		Room("3", "list_speed_dream_on", "4");
		string[] open = Room("4", "list_smart_circus_on", "3");
		lobby.OnOnlineBtnClick();
		lobby.OnBackBtnClick(); // back out of online play, and in again
		// The ?? makes the check pass only when useONLINE is null and NetConnection is gone after
		// backing out.
		Assert.Null(data.getData("useONLINE") ?? GameObject.Find("/NetConnection"));
		lobby.OnOnlineBtnClick();
		Assert.True(Engine.RunUntil(() => Item(1) != null));
		// Online rows show the room id as host ID and the count as joined/4.
		Assert.Equal("3 4/4 4 3/4", string.Join(" ", Item(0).m_HostID.text, Item(0).m_JoinCount.text, Item(1).m_HostID.text, Item(1).m_JoinCount.text));
		Item(0).SendMessage("OnClick");
		Assert.True(lobby.m_ConnectRefuseUI.active);
		open[7] = "4"; // full by now: the server refuses the join and the lobby makes a room
		Item(1).SendMessage("OnClick");
		Assert.True(Engine.RunUntil(() => Engine.LoadedLevels.Contains("MultiRoomOnline")));
		// The refused join made a third room hosted by the player.
		Assert.Equal(new[] { "3", nick }, new[] { lounge.Rooms.Count.ToString(), lounge.Rooms.Last()[1] });
		Assert.Empty(Engine.Exceptions);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void RoomListDropsRoomsThatCloseTogether(bool wifi)
	{
		UDPConnection[] hosts = new UDPConnection[3];
		for (int i = 0; i < 3; i++)
		{
			// Each room exists both on the lounge and as a UDP host, so either list sees three.
			Room("" + i, "list_speed_dream_on", "1");
			hosts[i] = new GameObject("Host" + i).AddComponent<UDPConnection>();
			hosts[i].StartServer();
			hosts[i].updateHostInfo(i + ":69:list_speed_dream_on:0:1");
		}
		if (wifi) lobby.OnWiFiBtnClick();
		else lobby.OnOnlineBtnClick();
		Assert.True(Engine.RunUntil(() => Item(2) != null));
		// Two rooms close between two refreshes.
		lock (lounge) lounge.Rooms.RemoveRange(1, 2);
		UnityEngine.Object.Destroy(hosts[1].gameObject);
		UnityEngine.Object.Destroy(hosts[2].gameObject);
		Assert.True(Engine.RunUntil(() => Item(1) == null));
		Assert.Equal("0", Item(0).m_HostID.text);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void UnreachableLoungeShowsMessage117()
	{
		// Binding to port 0 and stopping at once leaves a port with nothing listening for the
		// lounge client.
		TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
		closed.Start();
		KRacerClient.m_LoungePort = ((IPEndPoint)closed.LocalEndpoint).Port;
		closed.Stop();
		// The search popup is shown first so its hiding on failure can be checked.
		lobby.m_SearchPopup.SetActiveRecursively(true);
		lobby.OnQuickBtnClick(lobby.m_QuickSpeed);
		Assert.True(Engine.RunUntil(() => GameObject.Find("PopupInfo") != null));
		Assert.Equal(ChangeLanguagePack.GetText(TextType.MESSAGE117), GameObject.Find("PopupInfo").GetComponent<PopupUIYN>().m_Label1.text);
		Assert.False(lobby.m_SearchPopup.active);
		Assert.Null(GameObject.Find("/NetConnection"));
		Assert.Empty(Engine.Exceptions);
	}

	[Theory]
	[InlineData(0)]
	[InlineData(1)]
	[InlineData(2)]
	public void PlayerSlotShowsReadyNotReadyOwnerAndEmpty(int ready)
	{
		// ready 0 is not ready, 1 is ready, and 2 is ready and owner, whose mark gets
		// list_bar_master; the others leave the sprite name empty.
		GameObject go = new GameObject("Slot"), on = LobbyScene.Child(go, "Online");
		MultiRoomPlayerSlot s = go.AddComponent<MultiRoomPlayerSlot>();
		s.m_EmptySlot = LobbyScene.Child(go, "Empty");
		s.m_OnlineSlot = on;
		s.m_UserID = LobbyScene.Add<UILabel>(on, "ID");
		s.m_CarType = LobbyScene.Add<UISprite>(on, "Car");
		s.m_Ping = LobbyScene.Add<UISprite>(on, "Ping");
		UISprite mark = LobbyScene.Add<UISprite>(on, "Ready");
		s.m_ReadySprite = mark.gameObject;
		s.m_ReadyLabel = LobbyScene.Child(on, "Label");
		s.m_ReadyLabelShadow = LobbyScene.Child(on, "Shadow");
		// Clearing first makes the checks show that SetActiveSlot itself shows the online part and
		// hides the empty one.
		s.SetUnactiveSlot();
		s.SetActiveSlot("ann", "car_05", "ping_1", ready, "guid");
		Assert.Equal(new object[] { true, false, "ann", "car_05", "ping_1", "guid" },
			new object[] { on.active, s.m_EmptySlot.active, s.m_UserID.text, s.m_CarType.spriteName, s.m_Ping.spriteName, s.m_NetGUID });
		Assert.Equal(new[] { ready > 0, ready > 0, ready == 0, ready == 0 },
			new[] { s.m_Ready, s.m_ReadySprite.active, s.m_ReadyLabel.active, s.m_ReadyLabelShadow.active });
		Assert.Equal(ready == 2 ? "list_bar_master" : "", mark.spriteName);
		s.SetUnactiveSlot();
		s.SetReady(ready == 0); // an empty slot keeps its state
		// m_Ready keeps its value and the slot stays empty after the opposite SetReady.
		Assert.Equal(new[] { ready > 0, true, false }, new[] { s.m_Ready, s.m_EmptySlot.active, on.active });
	}
}
