// Stand-in for Unity's WWW: a GET through the HTTP replacement (stubs/BestHTTP; file:// addresses and plain
// paths go through the game's FileConnection) that a coroutine yields on, and Unity's URL escaping.
using System;
using System.IO;
using System.Net;
using BestHTTP;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        private readonly string _url;
        private readonly HTTPRequest _request;

        public WWW(string url)
        {
            _url = url;
            try
            {
                _request = new HTTPRequest(new Uri(url), HTTPMethods.Get, OnFinished).Send();
            }
            catch (UriFormatException e)
            {
                error = e.Message;
            }
        }

        /// <summary>Null on success, otherwise what went wrong.</summary>
        public string error { get; private set; }

        public byte[] bytes { get; private set; }

        public override bool keepWaiting { get { return _request != null && _request.MoveNext(); } }

        /// <summary>A blank clip named after the file: no audio is decoded here.</summary>
        public AudioClip GetAudioClip()
        {
            return GetAudioClip(true);
        }

        public AudioClip GetAudioClip(bool threeD)
        {
            return AudioClip.Create(Path.GetFileNameWithoutExtension(_url), 0, 1, 44100, false);
        }

        /// <summary>UTF-8 percent-encoding with a space as '+'.</summary>
        public static string EscapeURL(string s)
        {
            return WebUtility.UrlEncode(s);
        }

        private void OnFinished(HTTPRequest request, HTTPResponse response)
        {
            if (response != null && response.IsSuccess)
                bytes = response.Data;
            else if (request.Exception != null)
                error = request.Exception.Message;
            else
                error = response != null ? response.StatusCode.ToString() : request.State.ToString();
        }
    }
}
