/*
 * Sync request that posts a string map as getTopics and reads the reply as TopicsResponse.
 */
using System;
using System.Collections.Generic;
using Dramevio.Common.Requests.Core;
using Dramevio.Common.Utils;

namespace Dramevio.Common.Requests.Remote
{
    public class TopicsRequest : SyncRequest<TopicsResponse>
    {
        public TopicsRequest(Dictionary<string, string> topicsTimestamps)
        {
            _postData = new TopicsPostData {getTopics = topicsTimestamps};
        }

        public override Dictionary<string, string> CollectPostArgs()
        {
            // Serialized when SyncRequestHost collects arguments. The field name getTopics makes
            // the JSON {"getTopics":{...}}, which the host folds into its report.
            return new Dictionary<string, string>() {
                { "getTopics", Json.SerializeToString(_postData, true) }
            };
        }

        [Serializable]
        private class TopicsPostData
        {
            public Dictionary<string, string> getTopics = new Dictionary<string, string>();
        }

        private readonly TopicsPostData _postData;
    }
}
