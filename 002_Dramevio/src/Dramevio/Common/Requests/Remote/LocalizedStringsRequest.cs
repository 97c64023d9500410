/*
 * Sync request for localization strings. The feature ids go out as one comma-separated GET
 * argument, and the given timestamps go out as a JSON POST argument. TimestepsPostData holds a
 * two-level map ending in long values and serializes itself with a single top-level
 * getLocalizationStrings property, which SyncRequestHost folds into its combined POST body.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dramevio.Common.Requests;
using Dramevio.Common.Requests.Core;
using Dramevio.Common.Utils;

namespace Dramevio.Common.Requests.Remote
{
    public class LocalizedStringsRequest : SyncRequest<LocalizedStringsResponse> {
        public LocalizedStringsRequest(TimestepsPostData postData, params int[] featureIds) {
            _postData = postData;
            _featureIds = featureIds;
        }

        private readonly TimestepsPostData _postData;
        private readonly int[] _featureIds;

        public override Dictionary<string, string> CollectGetArgs() {
            var args = new Dictionary<string, string>(1);
            if (_featureIds.Length > 0) {
                // Prefixes every id with a comma and then drops the first character: [3, 7] gives
                // ",3,7" and then "3,7". With no ids, no featureIds argument is added.
                var ids =
                    _featureIds.Aggregate(string.Empty, (v, id) => $"{v},{id}");
                args.Add("featureIds", ids.Substring(1));
            }
            return args;
        }

        public override Dictionary<string, string> CollectPostArgs() {
            var args = new Dictionary<string, string>(1);
            // Encoded when SyncRequestHost collects arguments, so later edits to the map are not
            // sent.
            var stringsPost = _postData.GetEncoded();
            args.Add("getLocalizationStrings", stringsPost);
            return args;
        }

        [Serializable]
        public class TimestepsPostData {
            public Dictionary<string, Dictionary<string, long>> getLocalizationStrings;

            public TimestepsPostData() {
                getLocalizationStrings = new Dictionary<string, Dictionary<string, long>>();
            }

            public TimestepsPostData(Dictionary<string, Dictionary<string, long>> localeStrings) {
                getLocalizationStrings = localeStrings ;
            }

            public string GetEncoded() {
                return Json.SerializeToString(this, true);
            }
        }
    }
}
