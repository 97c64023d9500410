// Stand-in for BestHTTP's manager, its enums, callback delegate and proxy: the transfers run on System.Net.Http
// (HttpConnection) or, for file:// addresses, on the game's own BestHTTP.FileConnection.
using System;

namespace BestHTTP
{
    public enum HTTPMethods
    {
        Get,
        Head,
        Post,
        Put,
        Delete,
        Patch,
        Merge,
        Options
    }

    public enum HTTPRequestStates
    {
        Initial,
        Queued,
        Processing,
        Finished,
        Error,
        Aborted,
        ConnectionTimedOut,
        TimedOut
    }

    public enum HTTPConnectionStates
    {
        Initial,
        Processing,
        AbortRequested,
        TimedOut,
        Closed
    }

    /// <summary>Called on the main thread: once per batch of streamed fragments, and once when the request ends.</summary>
    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public sealed class HTTPProxy
    {
        public HTTPProxy(Uri address)
        {
            Address = address;
        }

        public Uri Address { get; private set; }
    }

    public static class HTTPManager
    {
        private const string FileConnectionType = "BestHTTP.FileConnection, Assembly-CSharp";

        private static Type _fileConnection;

        /// <summary>Finds the file:// connection, which the game assembly carries.</summary>
        public static void Setup()
        {
            if (_fileConnection == null)
                _fileConnection = Type.GetType(FileConnectionType, false);
        }

        internal static ConnectionBase Connect(Uri uri)
        {
            var address = uri.GetLeftPart(UriPartial.Authority);
            if (!uri.IsFile)
                return new HttpConnection(address);
            Setup();
            if (_fileConnection == null)
                throw new NotSupportedException("file:// needs " + FileConnectionType);
            return (ConnectionBase)Activator.CreateInstance(_fileConnection, address);
        }
    }
}
