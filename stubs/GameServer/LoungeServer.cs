// Stand-in of the game's lounge and room server, on 127.0.0.1: one line per request, one line per
// reply. It is at once the lounge (LOUNGE, GSERVER) and the one game server its rooms live on.
//   LOGIN nick -> OK            PING -> PONG               GSERVER -> GSERVER ip:port
//   LOUNGE -> LOUNGE ip:port#room|ip:port#room ...  ("ip:port#" alone when there is no room)
//   LIST -> LIST room|room ...  room = id:owner:ip:port:display:mode:started:joined
//   CREATE display:mode -> CREATED id     JOIN id -> JOINED id | JOINFAIL id (no room, or full: 4)
//   LEAVE -> LEFT   (a closed connection leaves its room too; an empty room is removed)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace GameServer
{
    public class LoungeServer
    {
        public int Port;
        public List<string[]> Rooms = new List<string[]>();
        TcpListener m_Listener;
        List<TcpClient> m_Clients = new List<TcpClient>();
        int m_NextRoom = 1;

        public LoungeServer(int port) { Port = port; }

        public void Start()
        {
            m_Listener = new TcpListener(IPAddress.Loopback, Port);
            m_Listener.Start();
            Port = ((IPEndPoint)m_Listener.LocalEndpoint).Port;
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            m_Listener.Stop();
            lock (this) foreach (TcpClient c in m_Clients) c.Close();
        }

        void Serve()
        {
            try
            {
                while (true)
                {
                    TcpClient client = m_Listener.AcceptTcpClient();
                    lock (this) m_Clients.Add(client);
                    new Thread(() => Talk(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        void Talk(TcpClient client)
        {
            string nick = "", line;
            string[] room = null;
            try
            {
                StreamReader reader = new StreamReader(client.GetStream());
                StreamWriter writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\n" };
                while ((line = reader.ReadLine()) != null)
                {
                    string[] f = line.Split(new[] { ' ' }, 2);
                    string arg = f.Length > 1 ? f[1] : "", reply = "ERROR";
                    lock (this)
                    {
                        if (f[0] == "LOGIN") { nick = arg; reply = "OK"; }
                        else if (f[0] == "PING") reply = "PONG";
                        else if (f[0] == "GSERVER") reply = "GSERVER " + Address();
                        else if (f[0] == "LIST") reply = "LIST " + string.Join("|", Rooms.Select(r => string.Join(":", r)));
                        else if (f[0] == "LOUNGE")
                            reply = "LOUNGE " + (Rooms.Count == 0 ? Address() + "#" : string.Join("|", Rooms.Select(r => Address() + "#" + string.Join(":", r))));
                        else if (f[0] == "CREATE")
                        {
                            Leave(room);
                            string[] d = arg.Split(':');
                            room = new[] { (m_NextRoom++).ToString(), nick, "127.0.0.1", Port.ToString(), d[0], d[1], "0", "1" };
                            Rooms.Add(room);
                            reply = "CREATED " + room[0];
                        }
                        else if (f[0] == "JOIN")
                        {
                            string[] r = Rooms.FirstOrDefault(x => x[0] == arg);
                            reply = "JOINFAIL " + arg;
                            if (r != null && r != room && int.Parse(r[7]) < 4)
                            {
                                Leave(room);
                                room = r;
                                room[7] = (int.Parse(room[7]) + 1).ToString();
                                reply = "JOINED " + arg;
                            }
                        }
                        else if (f[0] == "LEAVE") { Leave(room); room = null; reply = "LEFT"; }
                    }
                    writer.WriteLine(reply);
                }
            }
            catch (Exception) { }
            lock (this) { Leave(room); m_Clients.Remove(client); }
            client.Close();
        }

        string Address() { return "127.0.0.1:" + Port; }

        void Leave(string[] room)
        {
            if (room == null) return;
            room[7] = (int.Parse(room[7]) - 1).ToString();
            if (room[7] == "0") Rooms.Remove(room);
        }
    }
}
