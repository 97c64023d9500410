/*
 * Runs the game's requests and data receivers against a local game server started on a free port
 * for each test, with the process-wide HTTP proxy aimed at it so the game's own host names reach
 * it. Loads go through DataLoadingController as coroutines stepped by the engine loop. Helpers
 * chain the lobby's first loads and user registration, and tests check what lands in App,
 * AppSettings, the SQLite cache and files on disk. Some tests aim the proxy at a bare TcpListener
 * with canned HTTP replies instead. Dispose restores the proxy and the user id and stops the
 * server.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Dramevio.Common.Caching;
using Dramevio.Common.DataManagment;
using Dramevio.Common.DataManagment.Receivers;
using Dramevio.Common.Localization;
using Dramevio.Common.Requests.Auth;
using Dramevio.Common.Requests.Core;
using Dramevio.Common.Requests.Remote;
using Dramevio.Common.Requests.Resources;
using Dramevio.Core;
using Dramevio.Hospitality.DataManagment.Receivers;
using Dramevio.Hospitality.Lessons;
using Dramevio.LessonsStructure;
using UnityEngine;
using Xunit;

namespace Dramevio.Tests
{
    /// <summary>
    /// The game's requests and receivers against the game-server stand-in, started on a free port for each test;
    /// the game reaches it with its own host names through the process proxy.
    /// </summary>
    public class ServerTests : World
    {
        /// <summary>
        /// DefaultProxy is static and shared by the whole process, so the original is saved here
        /// and put back in Dispose.
        /// </summary>
        private readonly IWebProxy _proxy = HttpClient.DefaultProxy;
        /// <summary>
        /// Field initializers run before the constructor, so the server already has its port when
        /// the proxy is built from Host.
        /// </summary>
        private GameServer.ServerHandle _server = GameServer.Server.Start(0, 0);

        public ServerTests()
        {
            HttpClient.DefaultProxy = new WebProxy(Host);
            // The user id is reset both here and in Dispose, so a user registered by one test
            // never carries into the next.
            AppSettings.Instance.AuthSettings.UserID = "";
        }

        private string Host
        {
            get { return "http://127.0.0.1:" + _server.Port; }
        }

        public override void Dispose()
        {
            HttpClient.DefaultProxy = _proxy;
            AppSettings.Instance.AuthSettings.UserID = "";
            // StopServer allows for a server the test has already stopped.
            StopServer();
            base.Dispose();
        }

        private void StopServer()
        {
            if (_server != null) _server.Dispose();
            _server = null;
        }

        /// <summary>Loads as the game does, through a DataLoadingController, and gives onFinish's flag.</summary>
        private static bool Load(DataLoadingType type, DataLoadingController.IErrorBehaviourHandler handler, params IReceiver[] receivers)
        {
            bool? finished = null;
            // finished stays null until onFinish runs, then holds its ok flag.
            CoroutinesManager.Async(DataLoadingController.Load(receivers.ToList(), handler, null, ok => finished = ok, type));
            // At most 1000 steps with a 2 ms sleep, about 2 s in all, for the replies to arrive.
            for (int i = 0; i < 1000 && finished == null; i++)
            {
                Thread.Sleep(2);
                EngineLoop.Step(0.02f);
            }
            Assert.NotNull(finished);
            return finished.Value;
        }

        private static void Load(params IReceiver[] receivers)
        {
            // CancelOnError with no error handler, and the load must succeed.
            Assert.True(Load(DataLoadingType.CancelOnError, null, receivers));
        }

        /// <summary>The first steps of the lobby's loading: SPID info, content version, manifest, lesson settings.</summary>
        private static void LoadLobbyBase()
        {
            Load(new SpidInfoReceiver());
            // The version request is kept outside its receiver so its Result can be copied into
            // the user settings after the load.
            var version = new AppVersionRequest(AppSettings.Instance.APP_VERSION, AppSettings.Instance.Features[0].FeatureId);
            Load(new SyncRequestHost(App.Instance.ServerInfo.apiHost, "", AppSettings.Instance.SPID, AppSettings.Instance.API_VERSION,
                AppSettings.Instance.CLOUDAPP_VERSION, version).WrapInReceiver());
            AppSettings.Instance.UserSettings.ContentVersionResponse = version.Result;
            Load(new ResourceManifestReceiver());
            Load(new LessonsSettingsReceiver());
        }

        private static void Register(string name)
        {
            var request = new RegisterRequest(App.Instance.ServerInfo.apiHost, AppSettings.Instance.SPID, name, "pw", null);
            Load(request.WrapInReceiver());
            // Stores the new user's id in AuthSettings, where the constructor and Dispose reset
            // it.
            AppSettings.Instance.AuthSettings.UserID = request.Result.UserId;
        }

        private static int ClosedPort()
        {
            // Binds a free loopback port and releases it at once, leaving a port that nothing
            // listens on.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// A plain HTTP server on a free port, made the process proxy, that answers each request from its request line.
        /// </summary>
        private static TcpListener Serve(Func<string, byte[]> reply)
        {
            var server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        // Clients are served one at a time; each gets one reply and then its
                        // connection closes.
                        using (var client = server.AcceptTcpClient())
                        {
                            var reader = new StreamReader(client.GetStream());
                            // Only the request line is passed on; through a proxy it carries the
                            // absolute URL, which the region test inspects.
                            var answer = reply(reader.ReadLine());
                            // Reads the headers up to the blank line; any request body is ignored.
                            while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                            client.GetStream().Write(answer, 0, answer.Length);
                        }
                    }
                }
                catch (SocketException)
                {
                }
            }) { IsBackground = true }.Start();
            HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)server.LocalEndpoint).Port);
            return server;
        }

        private static byte[] Reply(string status, byte[] body)
        {
            // Connection: close and an exact Content-Length mark where the body ends; for example,
            // Reply("200 OK", 5 bytes) sends the status line, the two headers and a blank line,
            // then the 5 bytes.
            var head = "HTTP/1.1 " + status + "\r\nConnection: close\r\nContent-Length: " + body.Length + "\r\n\r\n";
            return Encoding.ASCII.GetBytes(head).Concat(body).ToArray();
        }

        /// <summary>The error dialog: shows each error, then retries (after what the user does) or cancels.</summary>
        private class Dialog : DataLoadingController.IErrorBehaviourHandler
        {
            public readonly List<DataErrorType> Shown = new List<DataErrorType>();
            /// <summary>
            /// Decides for each error which action runs; by default, the main one.
            /// </summary>
            public Func<bool> Retry = () => true;

            public IEnumerator HandleError(DataLoadingType loadingType, DataErrorType errorType, System.Action onMainActionSelected)
            {
                // This overload has no secondary action, so a false Retry runs nothing.
                return HandleError(errorType, null, onMainActionSelected);
            }

            public IEnumerator HandleError(DataErrorType errorType, System.Action onMainActionSelected, System.Action onSecondaryActionSelected)
            {
                Shown.Add(errorType);
                // The choice is made one frame after the error is recorded.
                yield return null;
                var action = Retry() ? onMainActionSelected : onSecondaryActionSelected;
                if (action != null) action();
            }
        }

        [Fact]
        public void SpidInfoPointsTheAppAtTheServer()
        {
            Load(new SpidInfoReceiver());

            Assert.Equal(Host, App.Instance.ServerInfo.apiHost);
            Assert.Equal(Host, App.Instance.ServerInfo.mediaHost);
            Assert.Equal("127.0.0.1:" + _server.SpeechPort, App.Instance.ServerInfo.qasarHost);
        }

        [Fact]
        public void SyncBuildsTheLessonTreeAndStringsWhichStayInTheSqliteCacheWhenTheServerIsDown()
        {
            LoadLobbyBase();
            Load(new AppStructureReceiver(), new LocalizationReceiver("en_US", false, "common", "packages"));

            Assert.Equal(new[] { "1", "2" }, App.Instance.Lessons.Select(c => c.Id));
            Assert.Equal(new[] { "101", "102" }, App.Instance.Lessons[0].Packages.Select(p => p.Id));
            Assert.Equal("OK", CommonLocalization.Ok);

            // With the server stopped, the tree and the strings must come from the cache alone.
            StopServer();
            var tree = new LessonsStructureService().LoadLessonsStructure(ResponseCaching.LoadCategoriesFromCache(),
                ResponseCaching.LoadPackagesFromCache(), ResponseCaching.LoadOwnedPackagesFromCache("").ownedPackages,
                ResponseCaching.LoadLearningProgressFromCache("").learningProgress);
            // The tree flattens all categories' packages, so the second category's 201 follows the
            // first category's 101 and 102.
            Assert.Equal(new[] { "101", "102", "201" }, tree.SelectMany(c => c.Packages).Select(p => p.Id));
            Assert.Equal("OK", LocalizationCaching.LoadFromCache(new[] { "common" }, "en_US")["common"]["ok"]);
        }

        [Fact]
        public void ALessonResultIsUploadedWithTheSyncAndComesBackAsProgress()
        {
            LoadLobbyBase();
            Register("ann");
            // The report is queued locally; the structure sync below uploads it, empties the
            // queue, and brings the lesson back with one pass and a score of 80.
            LessonManager.RegisterReport(new LessonResultRequest.LessonReportData
            {
                guid = Guid.NewGuid().ToString(), packageid = "101", lessonid = "1", status = 1, score = 80, points = 10
            });

            Load(new AppStructureReceiver());

            var lesson = App.Instance.Lessons[0].Packages[0].Lessons[0];
            Assert.Equal(1, lesson.PassedCount);
            Assert.Equal(80, lesson.Score);
            Assert.Empty(LessonManager.Reports);
        }

        [Fact]
        public void AVideoIsStreamedToItsFileResumedFromItsPartAndFetchedAgainWhenItChangedOnTheServer()
        {
            Load(new SpidInfoReceiver());
            var video = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "data/Housekeeping/high/video-1.mp4"));
            var first = new VideoResourceReceiver("video-1.mp4");
            Load(first);
            // The later receivers for the same video write to this same path.
            var path = first.FileCachePath;
            Assert.Equal(video, File.ReadAllBytes(path));

            // An earlier download broke off after 8 bytes (zeros, to tell them from the server's).
            File.Delete(path);
            File.WriteAllBytes(path + ".part", new byte[8]);
            Load(new VideoResourceReceiver("video-1.mp4"));
            // The 8 zero bytes remain and the rest is the server's file from byte 8 onwards, so
            // the download resumed at that offset.
            Assert.Equal(new byte[8].Concat(video.Skip(8)), File.ReadAllBytes(path));

            // The part came from another version of the file: the ETag differs, so the download starts again.
            var row = LocalDbManager.GetResource("video-1" + AppSettings.Instance.UserSettings.VideoQuality);
            File.Delete(path);
            File.WriteAllBytes(path + ".part", new byte[8]);
            // Subversion -1 and a different ETag make the stored row disagree with the server's
            // copy of the file.
            LocalDbManager.AddOrUpdateResource(new[] { new DbTableModelResources { Key = row.Key, Path = row.Path, Subversion = -1, ETag = "\"old\"" } });
            var dialog = new Dialog();
            Assert.True(Load(DataLoadingType.Retry, dialog, new VideoResourceReceiver("video-1.mp4")));
            // One ServerResponseError is shown and retried, and the retry fetches the whole file
            // again.
            Assert.Equal(new[] { DataErrorType.ServerResponseError }, dialog.Shown);
            Assert.Equal(video, File.ReadAllBytes(path));
        }

        [Fact]
        public void AFailedLoadShowsTheErrorDialogWhoseRetryLoadsAgainAndWhoseCancelStops()
        {
            // With the proxy on a closed port, every request fails to connect.
            HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + ClosedPort());
            var cancelled = new Dialog { Retry = () => false };
            Assert.False(Load(DataLoadingType.RetryCancel, cancelled, new SpidInfoReceiver()));
            Assert.Equal(new[] { DataErrorType.ServerError }, cancelled.Shown);
            Assert.Null(App.Instance.SpidInfo);

            // The assignment's value is the new proxy, never null, so the retry handler always
            // says yes after pointing the proxy back at the server.
            var retried = new Dialog { Retry = () => (HttpClient.DefaultProxy = new WebProxy(Host)) != null };
            Assert.True(Load(DataLoadingType.RetryCancel, retried, new SpidInfoReceiver()));
            Assert.Equal(new[] { DataErrorType.ServerError }, retried.Shown);
            Assert.Equal(Host, App.Instance.ServerInfo.apiHost);
        }

        [Fact]
        public void FeedbackIsPostedAndAccepted()
        {
            Load(new SpidInfoReceiver());
            var request = new FeedbackRequest(App.Instance.ServerInfo.apiHost, "", AppSettings.Instance.SPID, AppSettings.Instance.API_VERSION,
                new FeedbackData("The towels are lovely", "999"));

            Load(request.WrapInReceiver());

            // Exactly one feedback entry comes back, with error code 0.
            Assert.Equal(0, request.Result.userFeedbacks.Single().errorCode);
        }

        [Fact]
        public void SpidInfoThatIsNotJsonFailsTheLoad()
        {
            // A 200 reply whose body is HTML, not JSON.
            var portal = Serve(requestLine => Reply("200 OK", Encoding.ASCII.GetBytes("<html>Sign in to the hotel network</html>")));

            Assert.False(Load(DataLoadingType.CancelOnError, new Dialog(), new SpidInfoReceiver()));
            Assert.Null(App.Instance.SpidInfo);
            portal.Stop();
        }

        [Fact]
        public void SpidInfoComesFromTheChineseRegionWhenTheSingaporeOneCannotServeIt()
        {
            // The real SPID info is fetched from the local server first, then replayed by the
            // listener only for cn. hosts; every other host gets a 503.
            var spidInfo = new HttpClient().GetByteArrayAsync("http://sg.api-server.example/service/getSpidInfo.jsp?spid=" + AppSettings.Instance.SPID).Result;
            var regions = Serve(requestLine => requestLine.Contains("//cn.") ? Reply("200 OK", spidInfo) : Reply("503 Service Unavailable", new byte[0]));

            Load(new SpidInfoReceiver());
            // The replayed SPID info still names the local server, so apiHost matches Host.
            Assert.Equal(Host, App.Instance.ServerInfo.apiHost);
            regions.Stop();
        }

        [Fact]
        public void AServerThatIgnoresTheRangeSendsTheWholeFileInPlaceOfThePart()
        {
            var body = Encoding.ASCII.GetBytes("the whole file, from its first byte");
            var media = Serve(requestLine => Reply("200 OK", body));
            var path = Path.Combine(Application.persistentDataPath, "whole.bin");
            // An 8-byte part is already on disk, but the listener answers 200 with the whole body
            // whatever the request asks for.
            File.WriteAllBytes(path + ".part", new byte[8]);
            var request = new ResourceRequest("http://media.example/whole.bin", path);

            Load(request.WrapInReceiver());
            // The file is exactly the body, not the part followed by the body, and progress
            // reaches 1.
            Assert.Equal(body, File.ReadAllBytes(path));
            Assert.Equal(1f, request.Progress);
            media.Stop();
        }

        [Fact]
        public void AnOrderIsNotPaidOnTheClientsWord()
        {
            Load(new SpidInfoReceiver());
            Register("bob");
            var order = new OrderReceiver("101", "101-30", "1");
            Load(order);
            // Reports success for the new order's id; the server rejects it, the load fails, and
            // OnReceive reports one ServerResponseError.
            var payment = new PayResultReceiver(order.Result.orderId, "success");
            var errors = new List<DataErrorType>();
            payment.OnReceive += (ok, error, type) => errors.Add(type);

            Assert.False(Load(DataLoadingType.CancelOnError, new Dialog(), payment));
            Assert.Equal(new[] { DataErrorType.ServerResponseError }, errors);
        }
    }
}
