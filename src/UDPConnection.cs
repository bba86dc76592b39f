/*
 * The host broadcasts its info once a second from Update after StartServer. The client receives on
 * a background thread that fills a synchronized queue. GetHostList drains that queue on the main
 * thread, keeps the latest text for each sender, and drops senders silent for over three seconds.
 * CloseClent and OnDestroy close the sockets.
 */
using UnityEngine;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

// LAN discovery. A host sends "gamePort:info" to m_BroadcastIP:m_Port once a second; a client
// listens on m_Port and lists every host heard in the last 3 seconds as
// "senderPort:senderIP:gamePort:info" (info = "nick:number:modeSprite:startedFlag:joined").
[System.Serializable]
public class UDPConnection : MonoBehaviour
{
	public static string m_BroadcastIP = "127.0.0.1";
	public static int m_Port = 18095;

	public bool connected;
	public bool filterNATHosts;

	private string m_HostInfo;
	private UdpClient m_Server;
	private float m_NextSend;
	private UdpClient m_Client;
	private Queue m_Received = Queue.Synchronized(new Queue());
	private Hashtable m_Hosts = new Hashtable();
	private Hashtable m_HeardAt = new Hashtable();

	public virtual void updateHostInfo(string info) { m_HostInfo = info; }

	public virtual void StartServer()
	{
		m_Server = new UdpClient();
		m_Server.EnableBroadcast = true;
		// Setting the next send time to now makes the first broadcast go out on the next Update.
		m_NextSend = Time.time;
	}

	public virtual void Update()
	{
		if (m_Server == null || Time.time < m_NextSend) return;
		m_NextSend = Time.time + 1;
		byte[] data = Encoding.UTF8.GetBytes(Network.player.port + ":" + m_HostInfo);
		m_Server.Send(data, data.Length, m_BroadcastIP, m_Port);
	}

	public virtual void LoadClient()
	{
		UdpClient client = m_Client = new UdpClient(m_Port);
		Queue received = m_Received; // a closed client's last (empty) read goes to its own, dropped queue
		new Thread(() => {
			try
			{
				while (true)
				{
					IPEndPoint from = null;
					// Receive blocks; closing the client makes it throw, and the empty catch then
					// ends the thread.
					string text = Encoding.UTF8.GetString(client.Receive(ref from));
					received.Enqueue(new string[] { from.ToString(), from.Port + ":" + from.Address + ":" + text });
				}
			}
			catch (System.Exception) { }
		}) { IsBackground = true }.Start();
	}

	public virtual ArrayList GetHostList()
	{
		while (m_Received.Count > 0)
		{
			string[] host = (string[])m_Received.Dequeue();
			// Keyed by the sender's endpoint text, so repeated broadcasts from one host replace
			// its entry instead of adding rows.
			m_Hosts[host[0]] = host[1];
			m_HeardAt[host[0]] = Time.time;
		}
		ArrayList list = new ArrayList();
		// Iterates a copy of the keys because entries are removed inside the loop. Example: a host
		// last heard at 10.0 s is still listed at 13.0 s and is removed at 13.1 s.
		foreach (string key in new ArrayList(m_Hosts.Keys))
		{
			if (Time.time - (float)m_HeardAt[key] > 3) { m_Hosts.Remove(key); m_HeardAt.Remove(key); }
			else list.Add(m_Hosts[key]);
		}
		return list;
	}

	public virtual void CloseClent()
	{
		if (m_Client != null) m_Client.Close();
		m_Client = null;
		// A new queue, so anything the closed client's thread still enqueues is never read.
		m_Received = Queue.Synchronized(new Queue());
		m_Hosts.Clear();
		m_HeardAt.Clear();
	}

	public virtual void OnDestroy()
	{
		CloseClent();
		if (m_Server != null) m_Server.Close();
		m_Server = null;
	}
}
