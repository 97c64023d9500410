/*
 * Reply shape for repetition vocabulary. Packages are keyed by int, and each maps word keys to ASR
 * scores, success and fail counts and a timestamp. The reply also carries an update count and the
 * last flash card timestamp.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Remote
{
    public class RepetitionVocabularyByFeatureResponse : DataResponse
    {
        public class RepetitionVocabulary
        {
            public Dictionary<int, Package> packages;
            public int updateCount;
            public long lastFlashCardTimestamp;
        }

        public class Package
        {
            public Dictionary<string, Word> words;
        }

        public class Word
        {
            public int lastASRScore;
            public int avgASRScore;
            public int successCount;
            public int failCount;
            public long timestamp;
        }

        public long repetitionVocabularyTimestamp;

        /// <summary>
        /// Starts as an empty object, so the field is not null before deserialization.
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public RepetitionVocabulary repetitionVocabulary = new RepetitionVocabulary();
    }
}
