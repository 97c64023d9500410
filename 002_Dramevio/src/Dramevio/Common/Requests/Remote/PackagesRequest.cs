/*
 * Sync request for packages grouped by feature. It sends a timestamp, a fixed useDeepNesting flag
 * and the feature ids as GET arguments, and the reply is read through PackagesResponse.
 */
using System.Collections.Generic;
using System.Linq;
using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Remote
{
    public class PackagesRequest : SyncRequest<PackagesResponse>
    {
        public PackagesRequest(long timestamp, params int[] featureIds)
        {
            _timestamp = timestamp;
            // Ids are turned into strings once, here, so CollectGetArgs only has to join them.
            _featureIds = featureIds.Select(id => id.ToString()).ToArray();
        }

        public override Dictionary<string, string> CollectGetArgs()
        {
            // Builds "1,2," and then trims the trailing comma; with no ids the value is empty.
            var ids = _featureIds.Aggregate(string.Empty, (acc, id) => acc + id + ',');
            // useDeepNesting is always "true", and callers cannot change it.
            return new Dictionary<string, string>
            {
                {"packagesByFeaturesTimestamp", _timestamp.ToString()},
                {"useDeepNesting", "true"},
                {"featureIds", ids.TrimEnd(',')}
            };
        }

        private readonly string[] _featureIds;
        private readonly long _timestamp;
    }
}
