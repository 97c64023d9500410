/*
 * Requests server settings from a fixed sync endpoint and describes the reply. The reply holds the
 * API, media, video and speech-scoring hosts, the offered languages and the word audio and
 * sound-effect folder maps. Every nested field starts initialised, so a reply that leaves a key
 * out keeps empty strings and collections rather than null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using Dramevio.Common.Requests.Core;
using Dramevio.Common.Utils;

namespace Dramevio.Common.Requests.Auth
{
    public class ServerInfoRequest : AppDataRequest<ServerInfoResponse>
    {
        private const string _REQUEST_URL_FORMAT = "http://appdev.api-server.example/service/sync.jsp?SPID={0}&&serverInfoTimestamp={1}&av=4&v=4";

        public enum Region { Chinese, Singapore }

        public Region ServerRegion { get; private set; }

        /// <summary>
        /// The region is only recorded in ServerRegion: the URL is the same for both regions, and
        /// serverInfoTimestamp is always 0.
        /// </summary>
        public ServerInfoRequest(string spid, Region region = Region.Chinese) : base(string.Empty)
        {
            ServerRegion = region;
            RequestUrl = string.Format(_REQUEST_URL_FORMAT, spid, 0);
        }
    }

    [Serializable]
    public class ServerInfoResponseData
    {
        public class LanguageData
        {
            public string name = string.Empty;
            public string locale = string.Empty;
        }

        public class AudioFoldersData
        {
            public Dictionary<string, string> wordAudio = new Dictionary<string, string>();
            public Dictionary<string, string> wordSFX = new Dictionary<string, string>();
        }

        public string Id = string.Empty;
        public string Name = string.Empty;
        public string Partner = string.Empty;
        public string apiHost = string.Empty;
        public string defaultUserLanguage = string.Empty;
        public string isDefault = string.Empty;
        public string mediaHost = string.Empty;
        public string qasarHost = string.Empty;
        public string qasarURL = string.Empty;
        public string videoHost = string.Empty;
        public List<LanguageData> languages = new List<LanguageData>();
        public AudioFoldersData audioFolders = new AudioFoldersData();
    }

    public class ServerInfoResponse : DataResponse
    {

        /// <summary>
        /// Starts with an empty ServerInfoResponseData, so a reply without a serverInfo key still
        /// leaves an object to read from.
        /// </summary>
        public ServerInfoResponse() : base()
        {
            serverInfo = new ServerInfoResponseData();
        }

        public ServerInfoResponseData serverInfo;

        /// <summary>
        /// Serializes the whole response through the project's Json helper.
        /// </summary>
        public override string ToString()
        {
            return Json.SerializeToString(this, true);
        }
    }
}
