/*
 * Sync request for repetition vocabulary. It sends a timestamp and a comma-separated list of
 * feature ids as GET arguments, and the reply is read through
 * RepetitionVocabularyByFeatureResponse.
 */
using System.Collections.Generic;
using System.Linq;
using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Remote
{
    public class RepetitionVocabularyByFeatureRequest : SyncRequest<RepetitionVocabularyByFeatureResponse>
    {
        public RepetitionVocabularyByFeatureRequest(long timestamp, params int[] featureIds)
        {
            _timestamp = timestamp;
            // Ids are stored as strings so the join in CollectGetArgs needs no conversion.
            _featureIds = featureIds.Select(id => id.ToString()).ToArray();
        }

        public override Dictionary<string, string> CollectGetArgs()
        {
            // The trailing comma is trimmed; with no ids the value is left empty.
            var ids = _featureIds.Aggregate(string.Empty, (acc, id) => acc + id + ',');
            // Unlike in LocalizedStringsRequest, featureIds is always present here, and it is
            // empty when no ids were given.
            return new Dictionary<string, string>(1)
            {
                {"repetitionVocabularyTimestamp", _timestamp.ToString()},
                {"featureIds", ids.Length > 0 ? ids.Substring(0, ids.Length - 1) : ids}
            };
        }

        private readonly string[] _featureIds;
        private readonly long _timestamp;
    }
}
