/*
 * Reply shape for packages: a map from feature key to a map of PackageData. Each PackageData has
 * named topics keyed by id and a topicIds array, and the reply also carries the data's timestamp.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Remote
{
    public class PackagesResponse : DataResponse
    {
        public class PackageData
        {
            public class Topic
            {
                public string name;
                public string image;
                public string icon;
                public bool isFree;
                public List<string> lessons;
            }

            public string name;
            public string icon;

            public string[] topicIds;
            public Dictionary<string, Topic> topics;

            public bool Owned { get; set; }

            public int DaysLeft { get; set; }

            public DateTime ExpirationDate { get; set; }

            /// <summary>
            /// A package that is Owned with a non-zero DaysLeft counts as available. A negative
            /// DaysLeft such as -1 also gives true, while 0 gives false.
            /// </summary>
            public bool Available
            {
                get { return Owned && DaysLeft != 0; }
            }
        }

        [JsonProperty(Required = Required.Always)]
        public Dictionary<string, Dictionary<string, PackageData>> packagesByFeatures;
        public long packagesByFeaturesTimestamp;
    }
}
