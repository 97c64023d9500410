/*
 * Holds a reply of locale-independent words: a required map from string key to word records
 * carrying ids, a timestamp, type, audio and grammar fields, and Chinese and English text. A reply
 * lacking the map fails to deserialize.
 */
using System.Collections.Generic;
using Dramevio.Common.Requests.Core;
using Newtonsoft.Json;

namespace Dramevio.Common.Requests.Remote
{
    public class WordsIndependentResponse : DataResponse 
	{
		[JsonProperty(Required = Required.Always)]
		public Dictionary<string, Word> localeIndependentWords;
        
		public class Word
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
            public string Chinese;
            public string English;
        }
    }
}
