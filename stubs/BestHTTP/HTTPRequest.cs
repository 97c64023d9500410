// Stand-in for BestHTTP's HTTPRequest. Send starts the transfer on a connection's thread; the request is a
// coroutine to yield on, and its MoveNext (run once a frame by the coroutine that waits on it) delivers the
// callback on the main thread: on each frame with new streamed fragments, and once at the end (response null
// when the request failed, timed out or was aborted). Callbacks never come in the frame of Send.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BestHTTP
{
    public sealed class HTTPRequest : IEnumerator
    {
        private readonly OnRequestFinishedDelegate _callback;
        private ConnectionBase _connection;
        private volatile HTTPRequestStates _state;
        private volatile HTTPResponse _response;
        private volatile int _downloaded;
        private volatile int _downloadLength;
        private volatile bool _aborted;
        private bool _delivered;
        private int _sentFrame;

        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
        {
            CurrentUri = uri;
            MethodType = methodType;
            _callback = callback;
            Timeout = TimeSpan.FromSeconds(60);
            StreamFragmentSize = 4 * 1024;
            Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        }

        public Uri CurrentUri { get; private set; }

        /// <summary>The whole request's time limit; not applied to streamed requests.</summary>
        public TimeSpan Timeout { get; set; }

        /// <summary>When null, the process proxy (HttpClient.DefaultProxy) is used.</summary>
        public HTTPProxy Proxy { get; set; }

        /// <summary>The body arrives in fragments of StreamFragmentSize bytes (GetStreamedFragments), not in Data.</summary>
        public bool UseStreaming { get; set; }

        public int StreamFragmentSize { get; set; }

        public HTTPRequestStates State
        {
            get { return _state; }
            set { _state = value; }
        }

        /// <summary>The network or file error; null for error statuses, timeouts and aborts.</summary>
        public Exception Exception { get; set; }

        public HTTPResponse Response
        {
            get { return _response; }
            set { _response = value; }
        }

        /// <summary>Body bytes received so far.</summary>
        public int Downloaded
        {
            get { return _downloaded; }
            internal set { _downloaded = value; }
        }

        /// <summary>The response's Content-Length; 0 while unknown.</summary>
        public int DownloadLength
        {
            get { return _downloadLength; }
            internal set { _downloadLength = value; }
        }

        internal HTTPMethods MethodType { get; private set; }
        internal WWWForm Form { get; private set; }
        internal Dictionary<string, string> Headers { get; private set; }

        /// <summary>The form's fields become the body, application/x-www-form-urlencoded.</summary>
        public void SetFields(WWWForm wwwForm)
        {
            Form = wwwForm;
        }

        public void SetHeader(string name, string value)
        {
            Headers[name] = value;
        }

        public HTTPRequest Send()
        {
            _sentFrame = Time.frameCount;
            State = HTTPRequestStates.Processing;
            try
            {
                _connection = HTTPManager.Connect(CurrentUri);
            }
            catch (Exception e)
            {
                Exception = e;
                State = HTTPRequestStates.Error;
                return this;
            }
            _connection.Process(this);
            return this;
        }

        /// <summary>Stops the transfer; the callback then comes once, with a null response.</summary>
        public void Abort()
        {
            if (_delivered || State >= HTTPRequestStates.Finished)
                return;
            _aborted = true;
            State = HTTPRequestStates.Aborted;
            if (_connection != null)
                _connection.Abort(HTTPConnectionStates.AbortRequested);
        }

        public object Current { get { return null; } }

        public bool MoveNext()
        {
            if (_delivered)
                return false;
            if (Time.frameCount <= _sentFrame)
                return true;
            var response = Response;
            if (!_aborted && _connection != null && !_connection.IsDone)
            {
                if (response != null && response.HasFragments)
                    Deliver(response);
                return true;
            }
            _delivered = true;
            if (_aborted)
                State = HTTPRequestStates.Aborted;
            if (_aborted || State != HTTPRequestStates.Finished)
                response = null;
            if (response != null && response.IsStreamed)
                response.IsStreamingFinished = true;
            Deliver(response);
            return false;
        }

        public void Reset()
        {
        }

        private void Deliver(HTTPResponse response)
        {
            if (_callback == null)
                return;
            try
            {
                _callback(this, response);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
