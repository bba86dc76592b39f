// Engine stand-in: WWW makes a real HTTP request; Network's server and client are real loopback TCP
// sockets, whose outcome reaches the scripts as OnConnectedToServer / OnFailedToConnect.
// MasterServer only stores its settings: it is never contacted.
using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW
	{
		static HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		Task m_Task;
		string url;
		public string text { get; private set; }
		public string error { get; private set; }
		public bool isDone { get { return m_Task.IsCompleted; } }

		public WWW(string url)
		{
			this.url = url;
			m_Task = Fetch();
		}

		async Task Fetch()
		{
			try
			{
				HttpResponseMessage res = await s_Client.GetAsync(url).ConfigureAwait(false);
				text = await res.Content.ReadAsStringAsync().ConfigureAwait(false);
				if (!res.IsSuccessStatusCode) error = (int)res.StatusCode + " " + res.ReasonPhrase;
			}
			catch (Exception e)
			{
				text = "";
				error = e.Message;
			}
		}

		public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
		public static string UnEscapeURL(string s) { return Uri.UnescapeDataString(s.Replace('+', ' ')); }
		/// <summary>
		/// This stub ignores the encoding argument and always decodes as UTF-8, unlike Unity, which
		/// uses the encoding it is given.
		/// </summary>
		public static string UnEscapeURL(string s, Encoding e) { return UnEscapeURL(s); }
	}

	public enum NetworkConnectionError { NoError = 0, CreateSocketOrThreadFailure = -1, ConnectionFailed = 15 }
	public enum NetworkStateSynchronization { Off, ReliableDeltaCompressed, Unreliable }

	public class NetworkView : Behaviour
	{
		public Component observed;
		public NetworkStateSynchronization stateSynchronization = NetworkStateSynchronization.ReliableDeltaCompressed;
		public int group;
	}

	public struct NetworkPlayer
	{
		public string ipAddress;
		public int port;
	}

	public static class Network
	{
		static TcpListener s_Server;
		static TcpClient s_Client;
		public static bool useNat;
		public static int natFacilitatorPort;
		public static bool isMessageQueueRunning = true;

		public static NetworkPlayer player
		{
			get { return new NetworkPlayer { ipAddress = "127.0.0.1", port = s_Server == null ? 0 : ((IPEndPoint)s_Server.LocalEndpoint).Port }; }
		}
		public static bool HavePublicAddress() { return false; }
		/// <summary>
		/// This stub has an empty body, so switching sending for a group on or off has no effect,
		/// unlike Unity.
		/// </summary>
		public static void SetSendingEnabled(int group, bool enabled) { }

		public static NetworkConnectionError InitializeServer(int connections, int listenPort)
		{
			try
			{
				s_Server = new TcpListener(IPAddress.Loopback, listenPort);
				s_Server.Start();
				_ = Accept(s_Server);
				return NetworkConnectionError.NoError;
			}
			catch (SocketException)
			{
				s_Server = null;
				return NetworkConnectionError.CreateSocketOrThreadFailure;
			}
		}

		static async Task Accept(TcpListener server)
		{
			try { while (true) await server.AcceptTcpClientAsync(); }
			catch (Exception) { }
		}

		public static NetworkConnectionError Connect(string ip, int remotePort)
		{
			TcpClient client = s_Client = new TcpClient();
			client.ConnectAsync(ip, remotePort).ContinueWith(t => Engine.Post(() =>
			{
				if (client != s_Client) return;
				if (t.IsFaulted) s_Client = null;
				Broadcast(t.IsFaulted ? "OnFailedToConnect" : "OnConnectedToServer", NetworkConnectionError.ConnectionFailed, t.IsFaulted);
			}));
			return NetworkConnectionError.NoError;
		}

		static void Broadcast(string message, object value, bool hasValue)
		{
			foreach (GameObject go in Engine.SceneObjects())
				if (go.active)
					foreach (Component c in go.m_Components.ToArray())
						if (c is MonoBehaviour) Engine.Call(c, message, value, hasValue);
		}

		public static void Disconnect()
		{
			if (s_Client != null) s_Client.Close();
			if (s_Server != null) s_Server.Stop();
			s_Client = null;
			s_Server = null;
		}
	}

	public static class MasterServer
	{
		public static string ipAddress;
		public static int port;
		public static int updateRate;
	}
}
