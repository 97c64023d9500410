/*
 * Describes the shape a topics reply is read into. It holds a map of topics keyed by string, and
 * each topic carries its own maps of lessons and asset sets. Newtonsoft fills the public fields by
 * name, and LessonData maps several JSON keys onto members with other names. Because topics has
 * Required.Always, a reply that lacks that key or holds null there fails to deserialize.
 */
using System.Collections.Generic;
using Dramevio.Common.Requests.Core;
using Newtonsoft.Json;

namespace Dramevio.Common.Requests.Remote
{
    public class TopicsResponse : DataResponse
    {
        [JsonProperty(Required = Required.Always)] public Dictionary<string, TopicData> topics;

        public class TopicData
        {
            public long timestamp;
            public string name;

            public bool isFree;
            public Dictionary<string, LessonData> lessons;
            public Dictionary<string, AssetSet> assetSets;
        }

        [System.Serializable]
        public class LessonData
        {
            /// <summary>
            /// The JSON keys "name" and "icon" land in these fields, so renaming the C# members
            /// leaves the wire format unchanged.
            /// </summary>
            [JsonProperty("name")]
            public string lessonName;
            [JsonProperty("icon")]
            public string lessonIcon;

            [JsonProperty("minApp")]
            public int MinAppVersion { get; set; }
            [JsonProperty("minContentVer")]
            public string MinContentVer { get; set; }
            [JsonProperty("minContentSubver")]
            public string MinContentSubver { get; set; }

            public string LessonId { get; set; }
            public string PackageId { get; set; }
            public string CategoryId { get; set; }

            public int maxPoints;
            public bool enabled;
            public string cutoffScores;
            public string scriptKey;
            public string intMode;
        }

        [System.Serializable]
        public class AssetSet
        {
            public List<string> wordIds;
        }
    }
}
