/*
 * Each connection gets its own reader thread, which tags every line "L" or "G" and queues it;
 * Update drains the queue on the main thread and dispatches on the second word. Connecting is a
 * chain: CONNECTED sends LOGIN, the list requests and a PING, and the matching PONG moves on, the
 * lounge's to LoungeConnected and the game server's to GameConnected. Lists and server info are
 * only stored, for the getters and LoungeConnected to read later.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

// Client of the lounge and of a game (room) server; replies come on socket threads and reach the
// lobby from Update. A quick match (useQuickSpeed/useQuickSmart set) goes on from the lounge by the
// lobby's UpdateLoungeHostList; else (Online button) it connects to the lounge's game server and
// shows its rooms by UpdateOnlineHostList. StartLoungeClient clears both flags of an earlier quick
// match; the Quick button sets one right after it.
[System.Serializable]
public class KRacerClient : MonoBehaviour
{
	public static string m_LoungeIP = "127.0.0.1";
	public static int m_LoungePort = 18090;

	public string gameserverInfo;
	public int ping;
	public int pingLimit = 100;
	public string remoteIP;
	public uint remotePort;

	private SharedData m_SharedData;
	private string m_UserId;
	private string m_LoungeHostList;
	private string m_HostList;
	private TcpClient m_Lounge;
	private TcpClient m_Game;
	/// <summary>
	/// Synchronized because reader threads enqueue while Update dequeues on the main thread.
	/// </summary>
	private Queue m_Received = Queue.Synchronized(new Queue());
	/// <summary>
	/// One watch serves both connections; each CONNECTED restarts it.
	/// </summary>
	private System.Diagnostics.Stopwatch m_PingWatch = new System.Diagnostics.Stopwatch();

	public virtual void Awake()
	{
		m_SharedData = GameObject.Find("/SharedData").GetComponent(typeof(SharedData)) as SharedData;
	}

	public virtual void setUserId(string id) { m_UserId = id; }
	public virtual void StartLoungeClient()
	{
		m_SharedData.removeData("useQuickSpeed");
		m_SharedData.removeData("useQuickSmart");
		m_Lounge = Open(m_LoungeIP, m_LoungePort, "L");
	}
	public virtual void StartClient() { m_Game = Open(remoteIP, (int)remotePort, "G"); }
	public virtual void GetGServerInfo() { Send(m_Lounge, "GSERVER"); }

	// Each returns the last list received and asks for a fresh one.
	public virtual string GetLoungeHostList() { Send(m_Lounge, "LOUNGE"); return m_LoungeHostList; }
	public virtual string GetHostList() { Send(m_Game, "LIST"); return m_HostList; }

	public virtual void JoinRoom(string roomId) { Send(m_Game, "JOIN " + roomId); }
	public virtual void LeaveRoom() { Send(m_Game, "LEAVE"); }

	public virtual void CreateRoom()
	{
		// Without the quick-smart flag, as after the Online button, the speed room is created.
		if (Flag("useQuickSmart")) Send(m_Game, "CREATE 68:list_smart_circus_on");
		else Send(m_Game, "CREATE 69:list_speed_dream_on");
	}

	public virtual string GetExternalIP()
	{
		return ((IPEndPoint)(m_Game ?? m_Lounge).Client.LocalEndPoint).Address.ToString();
	}

	public virtual void Disconnect()
	{
		if (m_Lounge != null) m_Lounge.Close();
		if (m_Game != null) m_Game.Close();
		// With the fields nulled, later Sends become no-ops.
		m_Lounge = m_Game = null;
	}

	public virtual void OnDestroy() { Disconnect(); }

	TcpClient Open(string ip, int port, string tag)
	{
		TcpClient client = new TcpClient(AddressFamily.InterNetwork);
		// Connect and ReadLine block, so they run off the main thread; as a background thread it
		// does not keep the process alive.
		new Thread(() => {
			bool connected = false;
			try
			{
				client.Connect(ip, port);
				connected = true;
				m_Received.Enqueue(tag + " CONNECTED");
				StreamReader reader = new StreamReader(client.GetStream());
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					// Stamped on the reader thread, so time spent waiting in the queue is not
					// counted: a reply read 40 ms after PING queues as "PONG 40".
					if (line == "PONG") line += " " + m_PingWatch.ElapsedMilliseconds;
					m_Received.Enqueue(tag + " " + line);
				}
			}
			catch (System.Exception)
			{
				// Only a failed connect is reported; an error after connecting, such as from a
				// closed stream, queues nothing.
				if (!connected) m_Received.Enqueue(tag + " FAILED");
			}
		}) { IsBackground = true }.Start();
		return client;
	}

	void Send(TcpClient client, string line)
	{
		// Sends before connecting or after Disconnect are dropped; the getters then return their
		// last list, null before any reply.
		if (client == null || !client.Connected) return;
		byte[] data = Encoding.UTF8.GetBytes(line + "\n");
		client.GetStream().Write(data, 0, data.Length);
	}

	public virtual void Update()
	{
		while (m_Received.Count > 0)
		{
			// At most three parts, so the argument keeps its spaces: "G LIST a b" gives G, LIST
			// and "a b".
			string[] msg = ((string)m_Received.Dequeue()).Split(new char[] { ' ' }, 3);
			bool lounge = msg[0] == "L";
			TcpClient client = lounge ? m_Lounge : m_Game;
			string arg = msg.Length > 2 ? msg[2] : "";
			switch (msg[1])
			{
			case "CONNECTED":
				Send(client, "LOGIN " + m_UserId);
				if (lounge) { Send(client, "LOUNGE"); Send(client, "GSERVER"); }
				else Send(client, "LIST");
				m_PingWatch.Reset();
				m_PingWatch.Start();
				Send(client, "PING");
				break;
			case "FAILED": Tell("OnConnectFailedFromOnline"); break;
			case "LOUNGE": m_LoungeHostList = arg; break;
			case "LIST": m_HostList = arg; break;
			case "GSERVER": gameserverInfo = arg; break;
			case "PONG":
				ping = int.Parse(arg);
				if (lounge) LoungeConnected();
				else
				{
					// A slow ping is reported, but the game connection still goes on.
					if (ping > pingLimit) Tell("OnLogPingCheckFailedFromOnline");
					GameConnected();
				}
				break;
			case "CREATED": Tell("OnCreateRoomFromOnline"); break;
			case "JOINED": Tell("OnJoinRoomFromOnline"); break;
			case "JOINFAIL": Tell("OnJoinRoomFailedFromOnline"); break;
			}
		}
	}

	void LoungeConnected()
	{
		if (Quick()) Tell("OnLoungeConnectOKFromOnline");
		else
		{
			// Expects "host:port" from an earlier GSERVER reply; a value ending ":18100" gives
			// remotePort 18100.
			string[] data = gameserverInfo.Split(':');
			remoteIP = data[0];
			remotePort = uint.Parse(data[1]);
			StartClient();
		}
	}

	// A quick match joins the room the lounge list gave, else looks among this server's rooms.
	void GameConnected()
	{
		MultiMain lobby = Object.FindObjectOfType(typeof(MultiMain)) as MultiMain;
		if (lobby == null) return;
		// A quick match with no stored GameRoom searches the challenge list for one instead.
		if (!Quick()) lobby.StartCoroutine("UpdateOnlineHostList");
		else if (m_SharedData.getData("GameRoom") != null) Tell("OnConnectOKFromOnline");
		else lobby.StartCoroutine("UpdateChallengeHostList");
	}

	/// <summary>
	/// A missing key or a non-bool value counts as false.
	/// </summary>
	bool Flag(string key) { return (m_SharedData.getData(key) as bool?) ?? false; }
	bool Quick() { return Flag("useQuickSpeed") || Flag("useQuickSmart"); }

	void Tell(string message)
	{
		MultiMain lobby = Object.FindObjectOfType(typeof(MultiMain)) as MultiMain;
		// Without a lobby in the scene, the message is lost.
		if (lobby != null) lobby.gameObject.SendMessage(message);
	}
}
