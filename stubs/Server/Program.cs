// Part of the server stand-in (stubs/Server): console entry. Usage: Server [--http 5080] [--tcp 11500]
// [--min-version 0]. Runs until standard input closes or Ctrl+C.
using System;
using System.Threading;

namespace Server
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int http = 5080, tcp = 11500;
            string minimumVersion = "0";
            for (int i = 0; i < args.Length; i++)
            {
                string next = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    case "--http" when int.TryParse(next, out http): i++; break;
                    case "--tcp" when int.TryParse(next, out tcp): i++; break;
                    case "--min-version" when next != null: minimumVersion = next; i++; break;
                    default:
                        Console.Error.WriteLine("usage: Server [--http <port>] [--tcp <port>] [--min-version <v>]");
                        return 2;
                }
            }

            StandInServer server = StandInServer.Start(http, tcp);
            server.MinimumVersion = minimumVersion;
            Console.WriteLine("Server stand-in listening on http://127.0.0.1:{0}/ and tcp 127.0.0.1:{1}", server.HttpPort, server.TcpPort);

            var done = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; done.Set(); };
            var stdin = new Thread(() => { try { while (Console.In.ReadLine() != null) { } } catch (Exception) { } done.Set(); }) { IsBackground = true };
            stdin.Start();
            done.Wait();
            server.Stop();
            return 0;
        }
    }
}
