// Stand-in for the game's server: the command line that runs it from the repository root until killed.
using System;
using System.Globalization;
using System.IO;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        // dotnet run --project stubs/GameServer [-- --port N --level-money M]; the port defaults to the settings' ServerURL.
        public static int Main(string[] args)
        {
            string root = Directory.GetCurrentDirectory();
            string url = Server.Setting(root, "ServerURL");
            int port = url == null ? 8089 : new Uri(url).Port;
            decimal levelMoney = 1;
            for (int i = 0; i < args.Length; i += 2)
            {
                if (args[i] == "--port" && i + 1 < args.Length)
                {
                    port = int.Parse(args[i + 1], CultureInfo.InvariantCulture);
                }
                else if (args[i] == "--level-money" && i + 1 < args.Length)
                {
                    levelMoney = decimal.Parse(args[i + 1], CultureInfo.InvariantCulture);
                }
                else
                {
                    Console.Error.WriteLine("usage: GameServer [--port N] [--level-money M]");
                    return 2;
                }
            }
            Server server = new Server(root, port, levelMoney);
            server.Start();
            Console.WriteLine("GameServer listening on " + server.BaseUrl + " (resources " + server.ResUrl + server.ResName + ")");
            ManualResetEventSlim stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            stop.Wait();
            server.Stop();
            return 0;
        }
    }
}
