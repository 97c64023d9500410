/*
 * Reply shape for owned packages: a map from package key to ownership data, plus the timestamp of
 * that data.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Remote
{
    public class OwnedPackagesResponse : DataResponse
    {
        public class PackageOwnershipData
        {
            /// <summary>
            /// Fields missing from the reply keep these defaults, -1 or 0.
            /// </summary>
            public long expires = -1;
            public long activationDate = -1;

            public int orderByLesson = 0;
            public int orderByTopic = 0;
            public int topicLimit = -1;

            /// <summary>
            /// The copy carries only expires; the other fields take their declared defaults.
            /// </summary>
            public PackageOwnershipData Clone() {
                return new PackageOwnershipData {
                    expires = expires,
                };
            }
        }

        [JsonProperty(Required = Required.Always)]
        public Dictionary<string, PackageOwnershipData> ownedPackages = new Dictionary<string, PackageOwnershipData>();
        public long ownedPackagesTimestamp;
    }
}
