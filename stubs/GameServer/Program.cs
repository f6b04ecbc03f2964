// Stands in for the game's server: the console start of GameServer.Server.
// Usage: GameServer --port P [--countdown SECONDS] [--state FILE]
using System;
using System.Globalization;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 5055;
            double countdown = 60;
            string stateFile = null;
            for (int index = 0; index + 1 < args.Length; index += 2)
            {
                switch (args[index])
                {
                    case "--port": port = int.Parse(args[index + 1], CultureInfo.InvariantCulture); break;
                    case "--countdown": countdown = double.Parse(args[index + 1], CultureInfo.InvariantCulture); break;
                    case "--state": stateFile = args[index + 1]; break;
                    default:
                        Console.Error.WriteLine("usage: GameServer --port P [--countdown SECONDS] [--state FILE]");
                        return 2;
                }
            }

            ManualResetEvent stopped = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, eventArgs) => { eventArgs.Cancel = true; stopped.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (sender, eventArgs) => stopped.Set();

            using (Server server = new Server(port, countdown, stateFile) { Log = line => Console.WriteLine(line) })
            {
                server.Start();
                Console.WriteLine("Game server listening on 127.0.0.1:" + server.Port);
                stopped.WaitOne();
            }
            return 0;
        }
    }
}
