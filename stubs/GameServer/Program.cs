// Stands in for the game's HTTP server: the command line start,
// `dotnet run --project stubs/GameServer -- <port> [speechPort] [--update|--forced-update <appVersion>]`,
// on 127.0.0.1 only. --update publishes an app version that older apps are offered, --forced-update one
// they must install.
using System;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port;
            var update = Array.FindIndex(args, a => a == "--update" || a == "--forced-update");
            if (args.Length < 1 || !int.TryParse(args[0], out port) || update >= 0 && update + 1 >= args.Length)
            {
                Console.Error.WriteLine("usage: GameServer <port> [speechPort] [--update|--forced-update <appVersion>]");
                return 1;
            }

            using (var server = Server.Start(port, args.Length > 1 && update != 1 ? int.Parse(args[1]) : port + 1))
            {
                if (update >= 0)
                    server.PublishAppVersion(int.Parse(args[update + 1]), args[update] == "--forced-update");
                Console.WriteLine("Game server stand-in on http://127.0.0.1:" + server.Port + ", speech server on 127.0.0.1:" + server.SpeechPort);
                server.WaitForShutdown();
            }
            return 0;
        }
    }
}
