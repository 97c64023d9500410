/*
 * Variant of LocalizedStringsRequest that takes feature ids as strings and uses
 * getLocalizationStrings2 for both the POST key and the JSON property. Because the names differ,
 * both variants can sit in one SyncRequestHost without a POST clash. Its reply is read as
 * LocalizedStringsResponse2.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dramevio.Common.Requests;
using Dramevio.Common.Requests.Core;
using Dramevio.Common.Utils;

namespace Dramevio.Common.Requests.Remote
{
    public class LocalizedStringsRequest2 : SyncRequest<LocalizedStringsResponse2> {
        public LocalizedStringsRequest2(TimestepsPostData postData, params string[] featureIds) {
            _postData = postData;
            _featureIds = featureIds;
        }

        private readonly TimestepsPostData _postData;
        private readonly string[] _featureIds;

        /// <summary>
        /// Both variants send featureIds as a GET argument. If they are merged with different ids,
        /// SyncRequestHost logs an error and keeps the first value.
        /// </summary>
        public override Dictionary<string, string> CollectGetArgs() {
            var args = new Dictionary<string, string>(1);
            if (_featureIds.Length > 0) {
                // ["a", "b"] becomes ",a,b", and Substring(1) leaves "a,b". An empty array adds no
                // argument.
                var ids =
                    _featureIds.Aggregate(string.Empty, (v, id) => $"{v},{id}");
                args.Add("featureIds", ids.Substring(1));
            }
            return args;
        }

        public override Dictionary<string, string> CollectPostArgs() {
            var args = new Dictionary<string, string>(1);
            var stringsPost = _postData.GetEncoded();
            args.Add("getLocalizationStrings2", stringsPost);
            return args;
        }

        [Serializable]
        public class TimestepsPostData {
            public Dictionary<string, Dictionary<string, long>> getLocalizationStrings2;

            public TimestepsPostData() {
                getLocalizationStrings2 = new Dictionary<string, Dictionary<string, long>>();
            }

            /// <summary>
            /// Stores the caller's map itself rather than a copy.
            /// </summary>
            public TimestepsPostData(Dictionary<string, Dictionary<string, long>> localeStrings) {
                getLocalizationStrings2 = localeStrings ;
            }

            public string GetEncoded() {
                return Json.SerializeToString(this, true);
            }
        }
    }
}
