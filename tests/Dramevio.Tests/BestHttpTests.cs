using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using BestHTTP;
using UnityEngine;
using Xunit;

namespace Dramevio.Tests
{
    /// <summary>The HTTP replacement under the game's requests, against a small server on 127.0.0.1.</summary>
    public class BestHttpTests : World
    {
        private static readonly byte[] Big = Enumerable.Range(0, 10000).Select(i => (byte)(i % 251)).ToArray();
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _root;
        private readonly IWebProxy _proxy = HttpClient.DefaultProxy;

        public BestHttpTests()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            _root = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            _listener.Prefixes.Add(_root);
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public override void Dispose()
        {
            HttpClient.DefaultProxy = _proxy;
            _listener.Close();
            base.Dispose();
        }

        // "/big" answers Big, from the offset of a "Range: bytes=N-" header; anything else echoes how it was asked.
        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext c;
                try
                {
                    c = _listener.GetContext();
                }
                catch (HttpListenerException)
                {
                    return;
                }
                var body = Encoding.UTF8.GetBytes(c.Request.HttpMethod + " " + c.Request.RawUrl + " " + new StreamReader(c.Request.InputStream).ReadToEnd());
                var range = c.Request.Headers["Range"];
                if (c.Request.Url.AbsolutePath == "/big")
                {
                    int from = range == null ? 0 : int.Parse(range.Substring(6).TrimEnd('-'));
                    body = Big.Skip(from).ToArray();
                    if (range != null)
                    {
                        c.Response.StatusCode = 206;
                        c.Response.AddHeader("Content-Range", "bytes " + from + "-" + (Big.Length - 1) + "/" + Big.Length);
                    }
                }
                c.Response.ContentLength64 = body.Length;
                c.Response.OutputStream.Write(body, 0, body.Length);
                c.Response.Close();
            }
        }

        // Sends as the game's requests do: a coroutine yields on the request, and frames run until it ends.
        private static void Run(HTTPRequest request)
        {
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
        public void PostedFormGoesThroughTheProcessProxyAndAnswersOnTheMainThread()
        {
            HttpClient.DefaultProxy = new WebProxy(_root);
            var calls = new List<string>();
            var form = new WWWForm();
            form.AddField("report", "{\"a\": 1}");
            var request = new HTTPRequest(new Uri(_root + "sync"), HTTPMethods.Post, (req, res) =>
                calls.Add(Thread.CurrentThread.ManagedThreadId + " " + res.StatusCode + " " + res.DataAsText));
            request.SetFields(form);

            Run(request);

            // Through a proxy the request line carries the whole address.
            Assert.Equal(new[] { Thread.CurrentThread.ManagedThreadId + " 200 POST " + _root + "sync report=%7B%22a%22%3A+1%7D" }, calls);
            Assert.Equal(HTTPRequestStates.Finished, request.State);
        }

        [Fact]
        public void StreamedDownloadResumesFromARangeInFragments()
        {
            var fragments = new List<byte[]>();
            HTTPResponse last = null;
            var request = new HTTPRequest(new Uri(_root + "big"), HTTPMethods.Get, (req, res) =>
            {
                fragments.AddRange(res.GetStreamedFragments() ?? new List<byte[]>());
                last = res;
            });
            request.UseStreaming = true;
            request.StreamFragmentSize = 4096;
            request.SetHeader("Range", "bytes=1000-");

            Run(request);

            Assert.True(last.IsStreamingFinished);
            Assert.Equal(206, last.StatusCode);
            Assert.Equal(10000, last.GetRange().ContentLength);
            Assert.Equal(new[] { 4096, 4096, 808 }, fragments.Select(f => f.Length));
            Assert.Equal(Big.Skip(1000), fragments.SelectMany(f => f));
            Assert.Equal(9000, request.DownloadLength);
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

            Assert.Null(response);
            Assert.Equal(HTTPRequestStates.Error, missing.State);
            Assert.IsType<FileNotFoundException>(missing.Exception);
        }
    }
}
