/*
 * Packs a batch of lesson reports into one POST argument for the sync service. The constructor
 * copies the reports into a LessonResultPost. When SyncRequestHost collects POST arguments,
 * GetEncoded turns each report into base64 of its UTF-8 JSON and wraps the list in a JSON object
 * with a LessonResults array. The report classes share the BaseLessonReportData fields and add
 * lesson or vocabulary-repetition details.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dramevio.Common.Requests.Core;
using Dramevio.Common.Utils;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Dramevio.Common.Requests.Remote
{
    public class LessonResultRequest : SyncRequest<LessonResultResponse> {

        /// <summary>
        /// The sequence is enumerated once here, so later changes to it are not sent.
        /// </summary>
        public LessonResultRequest(IEnumerable<BaseLessonReportData> lessonResults) {
            _postData = new LessonResultPost(lessonResults);
        }

        /// <summary>
        /// The key only detects POST clashes in SyncRequestHost. The value's own top-level name,
        /// LessonResults, is what ends up in the combined report.
        /// </summary>
        public override Dictionary<string, string> CollectPostArgs() {
            return new Dictionary<string, string> {
                {"LessonResults", _postData.GetEncoded()}
            };
        }

        [Serializable]
        public class LessonResultPost {
            public BaseLessonReportData[] LessonResults;

            public LessonResultPost() {
            }

            public LessonResultPost(IEnumerable<BaseLessonReportData> lessonResults) {
                LessonResults = lessonResults.ToArray();
            }

            public class LessonResultsData {
                [Newtonsoft.Json.JsonProperty("LessonResults")]
                public List<string> lessonResults;

                public LessonResultsData() {
                    lessonResults = new List<string>();
                }
            }

            /// <summary>
            /// Two reports give {"LessonResults":["&lt;base64 of report 1 JSON&gt;","&lt;base64 of
            /// report 2 JSON&gt;"]}, and an empty batch gives an empty array.
            /// </summary>
            public string GetEncoded() {
                var lrs = new LessonResultsData();
                foreach(var res in LessonResults) {
                    var str = Json.SerializeToString(res, true);
                    var bytes = Encoding.UTF8.GetBytes(str);
                    var encoded = Convert.ToBase64String(bytes);
                    lrs.lessonResults.Add(encoded);
                }
                return Json.SerializeToString(lrs, true);
            }
        }

        [Serializable]
        public class BaseLessonReportData
        {
            public string guid;
            public string userid;
            public string packageid;
            public string timespent_starttime;
            public string timespent_endtime;
            public long lessontime;
            public int points;
            public string reportType;
            public string asrDiff;
        }

        /// <summary>
        /// Adds per-lesson scores and details, and lessonid is written under the name dblessonid.
        /// </summary>
        [Serializable]
        public class LessonReportData : BaseLessonReportData {
            /* Database id of the lesson */
            [Newtonsoft.Json.JsonProperty("dblessonid")]
            public string lessonid;
            /// <summary>
            /// categoryid is kept in memory only and is not written to the JSON.
            /// </summary>
            [Newtonsoft.Json.JsonIgnore]
            public string categoryid;
            public int correct;
            public int incorrect;
            public int score;
            public int status;
            public int maxpoints;
            public string modename;
            public int stars;
            public int starsEarned;
            public string detaildbid;
            public string vmdetailtype;
            public string detailscore;
            public List<int> tryscores;
            public string detailspeechtime;
            public int outroscore;
        }

        /// <summary>
        /// Report for a vocabulary repetition session, listing each word with its score, success
        /// value and speech time.
        /// </summary>
        [Serializable]
        public class VocabularyRepetitionReportData : BaseLessonReportData {
            public string featureid;
            public string flashcardWordType;
            public string requestSource;
            public List<Word> words;

            public class Word {
                public string id;
                public int speechTime;
                public int success;
                public string word;
                public int score;
            }
        }

        /// <summary>
        /// Built once in the constructor and read by CollectPostArgs.
        /// </summary>
        private LessonResultPost _postData;
    }
}
