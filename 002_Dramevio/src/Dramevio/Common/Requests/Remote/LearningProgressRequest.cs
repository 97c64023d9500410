/*
 * Sync request that asks for learning progress newer than a timestamp, sent as the
 * learningProgressTimestamp GET argument. SyncRequestHost merges it with other sync requests.
 */
using System.Collections.Generic;
using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Remote {
    public class LearningProgressRequest : SyncRequest<LearningProgressResponse>
    {
        public override Dictionary<string, string> CollectGetArgs()
        {
            return new Dictionary<string, string> {
                {"learningProgressTimestamp", _timestamp.ToString()}
            };
        }

        private readonly long _timestamp;

        public LearningProgressRequest(long timestamp){
            _timestamp = timestamp;
        }
    }
}
