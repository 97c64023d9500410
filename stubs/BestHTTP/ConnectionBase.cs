// Stand-in for BestHTTP's connections: ConnectionBase runs one request on its own thread (the game's
// FileConnection derives from it), and HttpConnection sends http(s) requests through System.Net.Http.
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;

namespace BestHTTP
{
    public abstract class ConnectionBase
    {
        private volatile HTTPConnectionStates _state;
        private volatile bool _done;

        protected ConnectionBase(string serverAddress)
        {
            ServerAddress = serverAddress;
        }

        public string ServerAddress { get; private set; }

        public HTTPRequest CurrentRequest { get; private set; }

        public HTTPConnectionStates State
        {
            get { return _state; }
            protected set { _state = value; }
        }

        /// <summary>True once ThreadFunc has returned, with the request's State and Response final.</summary>
        internal bool IsDone { get { return _done; } }

        internal void Process(HTTPRequest request)
        {
            CurrentRequest = request;
            State = HTTPConnectionStates.Processing;
            new Thread(Run) { IsBackground = true, Name = "HTTP " + ServerAddress }.Start();
        }

        /// <summary>Asks the transfer to stop; ThreadFunc reads the reason from State.</summary>
        internal virtual void Abort(HTTPConnectionStates reason)
        {
            if (State == HTTPConnectionStates.Processing)
                State = reason;
        }

        protected virtual void ThreadFunc(object param)
        {
        }

        private void Run()
        {
            try
            {
                ThreadFunc(null);
            }
            catch (Exception e)
            {
                CurrentRequest.Response = null;
                CurrentRequest.Exception = e;
                CurrentRequest.State = HTTPRequestStates.Error;
            }
            finally
            {
                _done = true;
            }
        }
    }

    internal sealed class HttpConnection : ConnectionBase
    {
        private readonly CancellationTokenSource _cancel = new CancellationTokenSource();

        public HttpConnection(string serverAddress)
            : base(serverAddress)
        {
        }

        internal override void Abort(HTTPConnectionStates reason)
        {
            base.Abort(reason);
            if (State == reason)
                _cancel.Cancel();
        }

        protected override void ThreadFunc(object param)
        {
            var request = CurrentRequest;
            try
            {
                // The whole-request timeout does not apply to streamed downloads, as in BestHTTP.
                var limit = request.UseStreaming ? Timeout.InfiniteTimeSpan : request.Timeout;
                // The process proxy (HttpClient.DefaultProxy, from http_proxy) unless the request names one.
                var handler = new SocketsHttpHandler
                {
                    Proxy = request.Proxy != null ? new WebProxy(request.Proxy.Address) : HttpClient.DefaultProxy,
                    UseProxy = true
                };
                using (new Timer(_ => Abort(HTTPConnectionStates.TimedOut), null, limit, Timeout.InfiniteTimeSpan))
                using (var client = new HttpClient(handler) { Timeout = Timeout.InfiniteTimeSpan })
                using (var message = new HttpRequestMessage(new HttpMethod(request.MethodType.ToString().ToUpperInvariant()), request.CurrentUri))
                {
                    if (request.Form != null)
                        message.Content = new FormUrlEncodedContent(request.Form.Fields);
                    foreach (var header in request.Headers)
                        message.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    using (var answer = client.Send(message, HttpCompletionOption.ResponseHeadersRead, _cancel.Token))
                    using (var body = answer.Content.ReadAsStream(_cancel.Token))
                    using (_cancel.Token.Register(body.Dispose))
                    {
                        var status = (int)answer.StatusCode;
                        var response = new HTTPResponse(request, null, request.UseStreaming && HTTPResponse.IsSuccessStatus(status), false);
                        response.StatusCode = status;
                        foreach (var header in answer.Headers.Concat(answer.Content.Headers))
                            foreach (var value in header.Value)
                                response.AddHeader(header.Key, value);
                        request.Response = response;
                        response.ReadPayload(body, answer.Content.Headers.ContentLength ?? -1);
                    }
                }
            }
            catch (Exception e)
            {
                request.Response = null;
                if (State == HTTPConnectionStates.AbortRequested)
                    request.State = HTTPRequestStates.Aborted;
                else if (State == HTTPConnectionStates.TimedOut)
                    request.State = HTTPRequestStates.TimedOut;
                else
                {
                    request.Exception = e;
                    request.State = HTTPRequestStates.Error;
                }
            }
            finally
            {
                State = HTTPConnectionStates.Closed;
                if (request.State == HTTPRequestStates.Processing)
                    request.State = request.Response != null ? HTTPRequestStates.Finished : HTTPRequestStates.Error;
            }
        }
    }
}
