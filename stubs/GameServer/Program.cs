// Stands in for the game's HTTP server: the command line start,
// `dotnet run --project stubs/GameServer -- <port> [speechPort]`, on 127.0.0.1 only.
using System;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port;
            if (args.Length < 1 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: GameServer <port> [speechPort]");
                return 1;
            }

            using (var server = Server.Start(port, args.Length > 1 ? int.Parse(args[1]) : port + 1))
            {
                Console.WriteLine("Game server stand-in on http://127.0.0.1:" + server.Port + ", speech server on 127.0.0.1:" + server.SpeechPort);
                server.WaitForShutdown();
            }
            return 0;
        }
    }
}
