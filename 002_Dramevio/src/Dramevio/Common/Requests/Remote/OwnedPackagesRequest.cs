/*
 * Sync request asking for owned packages newer than a timestamp. The timestamp is sent as the
 * ownedPackagesTimestamp GET argument, and the reply is read through OwnedPackagesResponse.
 */
using System.Collections.Generic;
using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Remote
{
    public class OwnedPackagesRequest : SyncRequest<OwnedPackagesResponse>
    {
        public override Dictionary<string, string> CollectGetArgs()
        {
            return new Dictionary<string, string>
            {
                {"ownedPackagesTimestamp", _timestamp.ToString()},
            };
        }

        /// <summary>
        /// Set once by the constructor.
        /// </summary>
        private long _timestamp;

        public OwnedPackagesRequest(long timestamp){
            _timestamp = timestamp;
        }
    }
}
