/*
 * Shapes the learningProgress part of a sync reply: a map from package key to PackageProgress,
 * each holding per-lesson LessonProgress counters and ordering flags. Clone and the copy
 * constructor give a copy whose lesson counters are separate objects from the source.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Remote
{
    public class LearningProgressResponse : DataResponse
    {
        public class PackageProgress
        {

            public Dictionary<string, LessonProgress> lessonsNorm;

            public int orderByTopic;
            public int orderByLesson;
            public int points;
            public Dictionary<string, string> lessons;

            public PackageProgress()
            {
                lessonsNorm = new Dictionary<string, LessonProgress>();
                lessons = new Dictionary<string, string>();
            }


            /// <summary>
            /// Each LessonProgress in the source is cloned, so changing the copy's counters leaves
            /// the original untouched.
            /// </summary>
            public PackageProgress(PackageProgress o)
            {
                lessonsNorm = new Dictionary<string, LessonProgress>();
                foreach (var keyAndNorm in o.LessonsNormProgresses)
                {
                    lessonsNorm.Add(keyAndNorm.Key, keyAndNorm.Value.Clone());
                }
                this.orderByLesson = o.orderByLesson;
                this.orderByTopic = o.orderByTopic;
                this.points = o.points;
            }

            /// <summary>
            /// JsonIgnore keeps these wrapper properties out of the JSON; the public fields carry
            /// the data.
            /// </summary>
            [JsonIgnore]
            public Dictionary<string, LessonProgress> LessonsNormProgresses
            {
                get { return this.lessonsNorm; }
            }

            [JsonIgnore]
            public bool OrderByLesson
            {
                // True when either flag equals 1. For example, orderByTopic 1 and orderByLesson 0
                // gives true.
                get { return orderByTopic == 1 || orderByLesson == 1; }
            }

            [JsonIgnore]
            public int Points
            {
                get { return this.points; }
            }

            public PackageProgress Clone()
            {
                return new PackageProgress(this);
            }
        }

        public class LessonProgress
        {
            public int maxScore;
            public int numFailed;
            public int numPassed;

            /// <summary>
            /// MemberwiseClone gives a full copy here because every field is an int.
            /// </summary>
            public LessonProgress Clone()
            {
                return this.MemberwiseClone() as LessonProgress;
            }
        }

        /// <summary>
        /// Required.Always makes Newtonsoft.Json fail on a reply without this key. SyncRequestHost
        /// then hands this request a null result.
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public Dictionary<string, PackageProgress> learningProgress;

        public long learningProgressTimestamp;
    }
}
