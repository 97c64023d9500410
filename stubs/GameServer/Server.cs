// Stands in for the game's HTTP server (and starts the speech server, SpeechServer): a Kestrel program
// on 127.0.0.1 that answers by path whatever the host, so the client reaches it through an HTTP
// proxy with its own host names. Start both with Server.Start; dispose the handle to stop them.
using System;
using System.Linq;
using System.Net;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace GameServer
{
    public static class Server
    {
        // Folder for state.json when Start is given none; without either the state lives in memory.
        public const string STATE_DIR_VARIABLE = "GAMESERVER_STATE_DIR";

        // Port 0 takes a free port (for either server); the handle tells which.
        public static ServerHandle Start(int port, int speechPort, string stateDir = null)
        {
            var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.UseKestrel(options => options.Listen(IPAddress.Loopback, port));

            var app = builder.Build();
            var speech = new SpeechServer(speechPort);
            var state = GameState.Open(stateDir ?? Environment.GetEnvironmentVariable(STATE_DIR_VARIABLE));
            var routes = new Routes(System.IO.Path.Combine(AppContext.BaseDirectory, "data"), state, speech.Port);
            app.Run(routes.Handle);
            app.StartAsync().GetAwaiter().GetResult();

            var address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            routes.Port = new Uri(address).Port;
            return new ServerHandle(app, routes, speech);
        }
    }

    public sealed class ServerHandle : IDisposable
    {
        private readonly WebApplication _app;
        private readonly Routes _routes;
        private readonly SpeechServer _speech;

        internal ServerHandle(WebApplication app, Routes routes, SpeechServer speech)
        {
            _app = app;
            _routes = routes;
            _speech = speech;
        }

        public int Port
        {
            get { return _routes.Port; }
        }

        public int SpeechPort
        {
            get { return _speech.Port; }
        }

        // Stands in for the store's receipt check: closeOrder pays an order only with a receipt
        // accepted here, and only once.
        public void AcceptStoreReceipt(string receiptData)
        {
            lock (_routes.State)
            {
                _routes.Receipts.Add(receiptData);
            }
        }

        // Stands in for publishing an app build in the stores: apps older than version are offered
        // it from now on, and with forced they must install it.
        public void PublishAppVersion(int version, bool forced)
        {
            lock (_routes.State)
            {
                _routes.State.LatestAppVersion = version;
                _routes.State.MinAppVersion = forced ? version : Math.Min(_routes.State.MinAppVersion, version);
                _routes.State.Save();
            }
        }

        // Blocks until the process is asked to stop (Ctrl+C or SIGTERM).
        public void WaitForShutdown()
        {
            _app.WaitForShutdownAsync().GetAwaiter().GetResult();
        }

        // Stops both servers.
        public void Dispose()
        {
            _speech.Dispose();
            _app.StopAsync().GetAwaiter().GetResult();
            _app.DisposeAsync().AsTask().GetAwaiter().GetResult();
        }
    }
}
