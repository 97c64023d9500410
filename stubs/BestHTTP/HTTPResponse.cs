// Stand-in for BestHTTP's HTTPResponse: status, headers and body of one answer. Receive parses a raw HTTP/1.1
// answer from a stream (FileConnection builds one); HttpConnection fills it from System.Net.Http. A streamed
// body is kept as fragments for GetStreamedFragments instead of in Data.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace BestHTTP
{
    public sealed class HTTPResponse
    {
        private readonly HTTPRequest _request;
        private readonly Stream _stream;
        private readonly Dictionary<string, List<string>> _headers = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
        private readonly object _fragmentsLock = new object();
        private List<byte[]> _fragments = new List<byte[]>();

        public HTTPResponse(HTTPRequest request, Stream stream, bool isStreamed, bool isFromCache)
        {
            _request = request;
            _stream = stream;
            IsStreamed = isStreamed;
        }

        public int StatusCode { get; internal set; }

        /// <summary>2xx or 304.</summary>
        public bool IsSuccess { get { return IsSuccessStatus(StatusCode); } }

        /// <summary>The whole body; null when it was streamed.</summary>
        public byte[] Data { get; private set; }

        public string DataAsText { get { return Data == null ? null : Encoding.UTF8.GetString(Data); } }

        public Texture2D DataAsTexture2D
        {
            get
            {
                if (Data == null)
                    return null;
                var texture = new Texture2D(0, 0);
                texture.LoadImage(Data);
                return texture;
            }
        }

        /// <summary>Set for the last callback of a streamed request.</summary>
        public bool IsStreamingFinished { get; internal set; }

        internal bool IsStreamed { get; private set; }

        internal bool HasFragments
        {
            get
            {
                lock (_fragmentsLock)
                    return _fragments.Count > 0;
            }
        }

        internal static bool IsSuccessStatus(int status)
        {
            return (status >= 200 && status < 300) || status == 304;
        }

        public bool HasHeader(string name)
        {
            return _headers.ContainsKey(name);
        }

        public string GetFirstHeaderValue(string name)
        {
            List<string> values;
            return _headers.TryGetValue(name, out values) ? values[0] : null;
        }

        /// <summary>The Content-Range header ("bytes a-b/total"); null when there is none.</summary>
        public HTTPRange GetRange()
        {
            var value = GetFirstHeaderValue("Content-Range");
            if (value == null)
                return null;
            var total = value.Substring(value.IndexOf('/') + 1).Trim();
            int length;
            return new HTTPRange(int.TryParse(total, out length) ? length : -1);
        }

        /// <summary>
        /// Takes the fragments received since the last call. Null when there are none, except after the
        /// stream has ended: then the list is never null (it may be empty).
        /// </summary>
        public List<byte[]> GetStreamedFragments()
        {
            lock (_fragmentsLock)
            {
                if (_fragments.Count == 0)
                    return IsStreamingFinished ? new List<byte[]>() : null;
                var taken = _fragments;
                _fragments = new List<byte[]>();
                return taken;
            }
        }

        /// <summary>Reads the status line, the headers and (readPayloadData) the body from the stream.</summary>
        public bool Receive(int forceReadRawContentLength = -1, bool readPayloadData = true)
        {
            var status = ReadLine();
            var parts = status == null ? new string[0] : status.Split(' ');
            int code;
            if (parts.Length < 2 || !parts[0].StartsWith("HTTP/") || !int.TryParse(parts[1], out code))
                return false;
            StatusCode = code;
            string line;
            while (!string.IsNullOrEmpty(line = ReadLine()))
            {
                int colon = line.IndexOf(':');
                if (colon > 0)
                    AddHeader(line.Substring(0, colon).Trim(), line.Substring(colon + 1).Trim());
            }
            if (!readPayloadData)
                return true;
            long length;
            if (forceReadRawContentLength >= 0)
                length = forceReadRawContentLength;
            else if (!long.TryParse(GetFirstHeaderValue("Content-Length"), out length))
                length = -1;
            ReadPayload(_stream, length);
            return true;
        }

        internal void AddHeader(string name, string value)
        {
            List<string> values;
            if (!_headers.TryGetValue(name, out values))
                _headers[name] = values = new List<string>();
            values.Add(value);
        }

        /// <summary>Reads length bytes (to the end when -1) into Data, or into fragments when streamed.</summary>
        internal void ReadPayload(Stream body, long length)
        {
            _request.DownloadLength = length > 0 ? (int)length : 0;
            var chunk = new byte[IsStreamed ? Math.Max(1, _request.StreamFragmentSize) : 64 * 1024];
            var whole = new MemoryStream();
            long total = 0;
            int filled = 0;
            while (true)
            {
                int wanted = length < 0 ? chunk.Length - filled : (int)Math.Min(chunk.Length - filled, length - total);
                int read = wanted > 0 ? body.Read(chunk, filled, wanted) : 0;
                filled += read;
                total += read;
                _request.Downloaded = (int)total;
                if (read > 0 && filled < chunk.Length)
                    continue;
                if (filled > 0 && IsStreamed)
                {
                    var fragment = new byte[filled];
                    Array.Copy(chunk, fragment, filled);
                    lock (_fragmentsLock)
                        _fragments.Add(fragment);
                }
                else if (filled > 0)
                    whole.Write(chunk, 0, filled);
                filled = 0;
                if (read == 0)
                    break;
            }
            if (length >= 0 && total < length)
                throw new EndOfStreamException("The body ended after " + total + " of " + length + " bytes");
            if (!IsStreamed)
                Data = whole.ToArray();
        }

        private string ReadLine()
        {
            var line = new StringBuilder();
            int b;
            while ((b = _stream.ReadByte()) >= 0 && b != '\n')
                if (b != '\r')
                    line.Append((char)b);
            return b < 0 && line.Length == 0 ? null : line.ToString();
        }
    }

    public sealed class HTTPRange
    {
        internal HTTPRange(int contentLength)
        {
            ContentLength = contentLength;
        }

        /// <summary>The whole resource's length, -1 when the server does not know it.</summary>
        public int ContentLength { get; private set; }
    }
}
