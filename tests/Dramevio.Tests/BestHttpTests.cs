using System;
using System.IO;
using System.Linq;
using System.Threading;
using BestHTTP;
using UnityEngine;
using Xunit;

namespace Dramevio.Tests
{
    /// <summary>The HTTP replacement reading file:// addresses, the way the game reads its cached resources.</summary>
    public class BestHttpTests : World
    {
        private static readonly byte[] Big = Enumerable.Range(0, 10000).Select(i => (byte)(i % 251)).ToArray();

        // Sends as the game's requests do: a coroutine yields on the request, and frames run until it ends.
        private static void Run(HTTPRequest request)
        {
            // Polls at most 500 frames with a 5 ms sleep each, so the request gets roughly 2.5 s
            // of wall time; the assert fails the test if the coroutine never completes.
            bool finished = false;
            CoroutinesManager.Async(request.Send(), () => finished = true);
            for (int i = 0; i < 500 && !finished; i++)
            {
                Thread.Sleep(5);
                EngineLoop.Step(0.02f);
            }
            Assert.True(finished);
        }

        [Fact]
        public void FileAddressIsReadByTheGamesFileConnection()
        {
            var path = Path.Combine(DataPath, "cached.bin");
            File.WriteAllBytes(path, Big);
            HTTPResponse response = null;
            var request = new HTTPRequest(new Uri("file://" + path), HTTPMethods.Get, (req, res) => response = res);
            Run(request);

            Assert.Equal(Big, response.Data);
            Assert.Equal("application/octet-stream", response.GetFirstHeaderValue("content-type"));

            var missing = new HTTPRequest(new Uri("file://" + path + ".none"), HTTPMethods.Get, (req, res) => response = res);
            Run(missing);

            // response still holds the first result unless the callback runs again, so null here
            // means the callback ran with no response.
            Assert.Null(response);
            Assert.Equal(HTTPRequestStates.Error, missing.State);
            Assert.IsType<FileNotFoundException>(missing.Exception);
        }
    }
}
