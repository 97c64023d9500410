/*
 * Fetches the settings for one spid from a China or a Singapore endpoint. It describes the reply:
 * demo user, languages, server hosts and timeouts. Every nested object and list starts non-null,
 * so a reply missing a section leaves empty values instead of null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using Dramevio.Common.Requests.Core;
using Dramevio.Common.Utils;

namespace Dramevio.Common.Requests.Auth
{
    public class SpidInfoRequest : AppDataRequest<SpidInfoResponse>
    {
        private const string _QASAR_URL_FORMAT_CN = "http://cn.api-server.example/service/getSpidInfo.jsp?spid={0}";
        private const string _QASAR_URL_FORMAT_SG = "http://sg.api-server.example/service/getSpidInfo.jsp?spid={0}";

        public enum Region { Chinese, Singapore }

        public Region ServerRegion { get; private set; }

        /// <summary>
        /// The default is Singapore; only Region.Chinese selects the cn endpoint. The spid is
        /// inserted as given, without escaping.
        /// </summary>
        public SpidInfoRequest(string spid, Region region = Region.Singapore) : base(string.Empty)
        {
            ServerRegion = region;
            RequestUrl = string.Format((region == Region.Chinese) ? _QASAR_URL_FORMAT_CN : _QASAR_URL_FORMAT_SG, spid);
        }
    }

    [Serializable]
    public class ServerInfoData
    {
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
    }

    public class SpidInfoResponse : DataResponse
    {

        public SpidInfoResponse() : base()
        {
        }

        /// <summary>
        /// The two timeout values are kept as the raw text of the reply.
        /// </summary>
        public class TimeoutData
        {
            public string TIMEOUT_MULTIWORD = string.Empty;
            public string TIMEOUT_SINGLEWORD = string.Empty;
        }
        public class UserData
        {
            public string userId = string.Empty;
            public string userName = string.Empty;
        }
        public class LanguageData
        {
            public string locale = string.Empty;
            public string name = string.Empty;
        }

        public UserData demoUser = new UserData();
        /// <summary>
        /// Reads the capitalised Languages key of the reply.
        /// </summary>
        [JsonProperty("Languages")]
        public List<LanguageData> languages = new List<LanguageData>();
        public ServerInfoData serverInfo = new ServerInfoData();
        public TimeoutData timeout = new TimeoutData();

        public override string ToString()
        {
            return Json.SerializeToString(this, true);
        }
    }


}
