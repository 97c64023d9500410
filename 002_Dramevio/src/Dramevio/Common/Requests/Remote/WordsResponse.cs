/*
 * Holds a words reply: a required map of word records keyed by string, with the same fields as the
 * locale-independent words but without Chinese. The initializer gives an empty map, yet
 * Required.Always still fails a reply that lacks the key.
 */
using System.Collections.Generic;
using Dramevio.Common.Requests.Core;
using Newtonsoft.Json;

namespace Dramevio.Common.Requests.Remote
{
    public class WordsResponse : DataResponse 
	{
		[JsonProperty(Required = Required.Always)]
		public Dictionary<string, WordData> words = new Dictionary<string, WordData>();
        
		public class WordData
        {
            public string WordId;
            public string id;
            public long timestamp;
            public string dbId;
            public string WordType;
            public string NativeTranslation;
            public string ASRGrammar;
            public string SFXAudio;
            public string Audio;
            public string English;
        }
    }
}
