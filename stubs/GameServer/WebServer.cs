// Stand-in of the game's web server (the pages SMwww asks for), on 127.0.0.1. Rankings, awards,
// events and settings come from the data file; what the game sends is kept in the public lists.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;

namespace GameServer
{
    public class WebServer
    {
        public int Port;
        public List<string[]> Ranks = new List<string[]>();   // name, nickname, carId, win, lose
        public List<string[]> Awards = new List<string[]>();  // yyyymm, rank, name, nickname, carId, win, lose
        public Dictionary<string, string> Events = new Dictionary<string, string>(); // day of week -> "type:count:kpoint:exp"
        public Dictionary<string, string> Settings = new Dictionary<string, string>(); // pinglimit, challenge, bonus
        public Dictionary<string, NameValueCollection> UserInfo = new Dictionary<string, NameValueCollection>();
        public List<string> LoggedOut = new List<string>(), SignedOut = new List<string>(), PingFailLogs = new List<string>();
        TcpListener m_Listener;

        public WebServer(string dataFile, int port)
        {
            Port = port;
            foreach (string line in File.ReadAllLines(dataFile))
            {
                string[] f = line.Split('|');
                if (f[0] == "rank") Ranks.Add(f.Skip(1).ToArray());
                else if (f[0] == "award") Awards.Add(f.Skip(1).ToArray());
                else if (f[0] == "event") Events[f[1]] = string.Join(":", f.Skip(2));
                else if (f.Length == 2) Settings[f[0]] = f[1];
            }
        }

        public void Start()
        {
            m_Listener = new TcpListener(IPAddress.Loopback, Port);
            m_Listener.Start();
            Port = ((IPEndPoint)m_Listener.LocalEndpoint).Port;
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop() { m_Listener.Stop(); }

        void Serve()
        {
            try
            {
                while (true)
                    using (TcpClient client = m_Listener.AcceptTcpClient())
                    using (NetworkStream stream = client.GetStream())
                    try
                    {
                        StreamReader reader = new StreamReader(stream);
                        Uri uri = new Uri(new Uri("http://127.0.0.1/"), reader.ReadLine().Split(' ')[1]);
                        while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                        string body;
                        lock (this) body = Answer(uri.AbsolutePath.Trim('/'), HttpUtility.ParseQueryString(uri.Query));
                        byte[] data = Encoding.UTF8.GetBytes(body ?? "");
                        byte[] head = Encoding.ASCII.GetBytes((body == null ? "HTTP/1.1 404 Not Found" : "HTTP/1.1 200 OK") +
                            "\r\nContent-Type: text/plain; charset=utf-8\r\nContent-Length: " + data.Length + "\r\nConnection: close\r\n\r\n");
                        stream.Write(head, 0, head.Length);
                        stream.Write(data, 0, data.Length);
                    }
                    catch (IOException) { }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
            catch (InvalidOperationException) { }
        }

        // Ranking order: most wins first, then fewest losses.
        List<string[]> Ranked()
        {
            return Ranks.OrderByDescending(r => int.Parse(r[3])).ThenBy(r => int.Parse(r[4])).ToList();
        }

        static string Row(int rank, string[] r) { return rank + ":" + string.Join(":", r.Skip(1)) + ";"; }

        string Answer(string page, NameValueCollection q)
        {
            List<string[]> ranked = Ranked();
            string id = q["id"];
            bool known = ranked.Any(r => r[0] == id) || (id != null && UserInfo.ContainsKey(id));
            switch (page)
            {
                case "getRank":
                case "getRankByIndex":
                    int start = int.Parse(q["start"]);
                    return string.Concat(ranked.Skip(start).Take(int.Parse(q["count"])).Select((r, i) => Row(start + i + 1, r)));
                case "getRankNum": return ranked.Count.ToString();
                case "getRankByID": return (ranked.FindIndex(r => r[0] == id) + 1).ToString();
                case "getAward":
                    // Per month: places 1 to 3 (blank where no one placed), then the player's own row ("-" when absent).
                    StringBuilder sb = new StringBuilder();
                    foreach (string month in Awards.Select(a => a[0]).Distinct().OrderBy(m => m))
                    {
                        List<string[]> rows = Awards.Where(a => a[0] == month).OrderBy(a => int.Parse(a[1])).ToList();
                        string[] mine = rows.Find(a => a[2] == id) ?? new[] { month, "0", "", "-", "0", "0", "0" };
                        string[] blank = { month, "0", "", "", "0", "0", "0" };
                        foreach (string[] a in Enumerable.Range(1, 3).Select(k => rows.Find(r => int.Parse(r[1]) == k) ?? blank).Append(mine))
                            sb.Append(a[1] + ":" + string.Join(":", a.Skip(3)) + ":" + month + ";");
                    }
                    return sb.ToString();
                case "getTodayEvent":
                    string ev;
                    return Events.TryGetValue(((int)DateTime.Now.DayOfWeek).ToString(), out ev) ? ev : "0:0:0:0";
                case "getPingLimit": return Settings["pinglimit"];
                case "getChallengeOK": return Settings["challenge"] == "1" ? "OK" : "NO";
                case "getBonusFactor": return Settings["bonus"];
                case "SendUserInfo":
                    UserInfo[id] = q;
                    return "0#" + id;
                case "SendLogOut":
                    if (!known) return "-1:unknown user";
                    LoggedOut.Add(id);
                    return "0:" + id;
                case "SendSignOut":
                    if (!known) return "-1:unknown user";
                    SignedOut.Add(id);
                    Ranks.RemoveAll(r => r[0] == id);
                    UserInfo.Remove(id);
                    return "0:" + id;
                case "sendPingCheckFailLog":
                    PingFailLogs.Add(q["ip"] + " " + q["ping"]);
                    return "0";
            }
            return null;
        }
    }
}
