/*
 * Same shape as LocalizedStringsResponse, read from the localizationStrings2 key of the reply.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Remote
{
    public class LocalizedStringsResponse2 : DataResponse
    {
        public class StringsData
        {
            public Dictionary<string, string> strings;
            public long timestamp;
        }
        
        /// <summary>
        /// Without this key Newtonsoft.Json fails, and the request receives a null result.
        /// </summary>
        [JsonProperty("localizationStrings2", Required = Required.Always)]
        public Dictionary<string, Dictionary<string, StringsData>> localeDictionaryStringsData;
    }
}
