// Runs the game's server stand-ins on 127.0.0.1:
//   dotnet run --project stubs/GameServer -- [webPort] [loungePort]     (Ctrl+C stops them)
using System;
using System.IO;
using System.Threading;

namespace GameServer
{
    static class Program
    {
        static void Main(string[] args)
        {
            WebServer web = new WebServer(Path.Combine(AppContext.BaseDirectory, "ServerData.txt"), args.Length > 0 ? int.Parse(args[0]) : 18080);
            LoungeServer lounge = new LoungeServer(args.Length > 1 ? int.Parse(args[1]) : 18090);
            web.Start();
            lounge.Start();
            Console.WriteLine("web server on 127.0.0.1:" + web.Port + ", lounge server on 127.0.0.1:" + lounge.Port);
            ManualResetEvent done = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
            done.WaitOne();
            lounge.Stop();
            web.Stop();
        }
    }
}
