// Stand-in game server entry point: serves on 127.0.0.1 (--port N, default 5080) until killed, one log line per request;
// --data FILE keeps the users in FILE between starts.
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = 5080;
            string data = null;
            for (int i = 0; i + 1 < args.Length; i++)
                if (args[i] == "--port")
                    port = int.Parse(args[i + 1]);
                else if (args[i] == "--data")
                    data = args[i + 1];

            using var server = new Server(data) { Log = Console.WriteLine }.Start(port);
            Console.WriteLine($"GameServer listening on http://127.0.0.1:{server.Port}");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
