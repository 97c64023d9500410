/*
 * Keeps a list of lesson reports as JSON in PlayerPrefs, under the key of the current user id, and
 * builds or merges learning progress. Reports loads the list on first access and caches it in a
 * static field. RegisterReport appends to it and rewrites the whole list, and ClearReports drops
 * both the cache and the stored key. UpdateProgress merges a newer progress object into a saved
 * one in place, while GenerateTemporaryProgress builds progress from the cached reports alone.
 */
using System.Collections.Generic;
using Dramevio.Common.Requests.Remote;
using Dramevio.Common.Utils;
using Dramevio.Core;
using UnityEngine;

namespace Dramevio.Hospitality.Lessons
{
    public static class LessonManager
    {
        /// <summary>
        /// Loaded for the user id that is current at first access, and kept until ClearReports sets
        /// it back to null.
        /// </summary>
        private static List<LessonResultRequest.LessonReportData> _reports;

        public static List<LessonResultRequest.LessonReportData> Reports
        {
            get
            {
                if (_reports == null)
                {
                    // A missing or empty entry gives an empty list rather than null.
                    string reportsData = PlayerPrefs.GetString(AppSettings.Instance.AuthSettings.UserID, string.Empty);
                    
                    if (!string.IsNullOrEmpty(reportsData))
                    {
                        _reports = Json.DeserializeFromString<List<LessonResultRequest.LessonReportData>>(reportsData);
                    }
                    else
                    {
                        _reports = new List<LessonResultRequest.LessonReportData>();
                    }
                }

                return _reports;
            }
        }

        public static void RegisterReport(LessonResultRequest.LessonReportData report)
        {
            Reports.Add(report);
            // The full list is serialized on each call, so the cost grows with the number of
            // stored reports.
            PlayerPrefs.SetString(AppSettings.Instance.AuthSettings.UserID, Json.SerializeToString(Reports, true));
        }

        public static void ClearReports(string userId)
        {
            // Only the given key is deleted, but the cache is dropped whichever user it was loaded
            // for. The next Reports access then reloads under the current user id.
            _reports = null;
            PlayerPrefs.DeleteKey(userId);
        }

        public static void UpdateProgress(LearningProgressResponse savedProgress, LearningProgressResponse newProgress)
        {
            // Null dictionaries on either side are replaced by empty ones, so both arguments may
            // be changed by this call.
            if (savedProgress.learningProgress == null)
            {
                savedProgress.learningProgress = new Dictionary<string, LearningProgressResponse.PackageProgress>();
            }

            if (newProgress.learningProgress == null)
            {
                newProgress.learningProgress = new Dictionary<string, LearningProgressResponse.PackageProgress>();
            }

            foreach (var packageProgress in newProgress.learningProgress)
            {
                LearningProgressResponse.PackageProgress current = null;
                savedProgress.learningProgress.TryGetValue(packageProgress.Key, out current);

                if (current == null)
                {
                    current = new LearningProgressResponse.PackageProgress();
                    savedProgress.learningProgress.Add(packageProgress.Key, current);
                }

                // For each package in newProgress, the order fields and points are overwritten and
                // lesson entries are inserted or replaced. Packages found only in savedProgress
                // stay as they are.
                current.orderByLesson = packageProgress.Value.orderByLesson;
                current.orderByTopic = packageProgress.Value.orderByTopic;
                current.points = packageProgress.Value.Points;

                foreach (var lessonNormLearningProgress in packageProgress.Value.LessonsNormProgresses)
                {
                    // Lessons missing from newProgress are kept. Example: saved lessons {a:1, b:2}
                    // merged with new {b:5, c:3} give {a:1, b:5, c:3}.
                    if (current.LessonsNormProgresses.ContainsKey(lessonNormLearningProgress.Key))
                    {
						current.LessonsNormProgresses[lessonNormLearningProgress.Key] = lessonNormLearningProgress.Value;
                    }
                    else
                    {
                        current.LessonsNormProgresses.Add(lessonNormLearningProgress.Key, lessonNormLearningProgress.Value);
                    }
                }
            }

            // The timestamp is taken from newProgress even when it has no packages.
            savedProgress.learningProgressTimestamp = newProgress.learningProgressTimestamp;
        }

        public static LearningProgressResponse GenerateTemporaryProgress()
        {
            LearningProgressResponse progress = new LearningProgressResponse
            {
                learningProgress = new Dictionary<string, LearningProgressResponse.PackageProgress>()
            };
            
            foreach (var report in Reports)
            {
                // A report's score is used as its lesson's maxScore.
                LearningProgressResponse.PackageProgress packageProgress;
                if (!progress.learningProgress.TryGetValue(report.packageid, out packageProgress))
                {
                    packageProgress = new LearningProgressResponse.PackageProgress();
                    progress.learningProgress.Add(report.packageid, packageProgress);
                }

                // Reports of one package add up their points and keep each lesson's best score.
                LearningProgressResponse.LessonProgress lessonProgress;
                // Example: two reports for the same lesson, scoring 60 and then 80 with 5 points
                // each, leave maxScore at 80 and add 10 points to the package.
                packageProgress.lessonsNorm.TryGetValue(report.lessonid, out lessonProgress);
                // A new LessonProgress replaces any earlier entry, so maxScore is the only field
                // it keeps.
                packageProgress.lessonsNorm[report.lessonid] = new LearningProgressResponse.LessonProgress
                {
                    maxScore = lessonProgress == null ? report.score : Mathf.Max(lessonProgress.maxScore, report.score)
                };
                packageProgress.points += report.points;
            }
            
            return progress;
        }
    }
}
