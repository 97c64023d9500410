// Stands in for the game's HTTP server: getFeaturedUserDashboardData2.jsp, the learner's dashboard
// and the ranking of all users, computed from the stored lesson reports.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Http;

namespace GameServer
{
    internal partial class Routes
    {
        private class UserStats
        {
            public GameState.User User;
            public int Points;
            public int Stars;
            public long StudyMilliseconds;
            public HashSet<DateTime> Days = new HashSet<DateTime>();
            public Dictionary<string, int> ProgressByPackage = new Dictionary<string, int>();
        }

        private JsonObject Dashboard(IQueryCollection q)
        {
            var feature = (string)q["featureIds"] ?? string.Empty;
            var packages = Load("packages.json")[feature] as JsonObject;
            DateTime start, end;
            if (packages == null ||
                !DateTime.TryParseExact(q["dateStart"], "yyyy-M-d", CultureInfo.InvariantCulture, DateTimeStyles.None, out start) ||
                !DateTime.TryParseExact(q["dateEnd"], "yyyy-M-d", CultureInfo.InvariantCulture, DateTimeStyles.None, out end))
            {
                return Failure("Unknown feature or bad dates");
            }

            // "all", or "0" from the package selector, means every package of the feature.
            var packageId = (string)q["packageId"];
            var lessonsByPackage = packages
                .Where(p => packageId == "all" || packageId == "0" || p.Key == packageId)
                .ToDictionary(p => p.Key, p => p.Value["topics"].AsObject()
                    .SelectMany(t => t.Value["lessons"].AsArray().Select(l => (string)l)).ToList());

            // "GMT+03:00": the '+' arrives unencoded and so reads as a space.
            var timezone = (string)q["timezone"] ?? string.Empty;
            TimeSpan offset;
            if (timezone.Length < 5 || !TimeSpan.TryParse(timezone.Substring(4), CultureInfo.InvariantCulture, out offset))
                offset = TimeSpan.Zero;
            if (timezone.StartsWith("GMT-", StringComparison.Ordinal))
                offset = -offset;

            var stats = State.Users.Values.Select(u => Stats(u, lessonsByPackage, start, end, offset)).ToList();
            var me = stats.FirstOrDefault(s => s.User.Id == (string)q["userId"]);
            if (me == null)
                return Failure("Unknown user");

            var today = DateTimeOffset.UtcNow.ToOffset(offset).Date;
            var duration = (end - start).Days + 1;
            var period = Math.Clamp(((today < end ? today : end) - start).Days + 1, 0, duration);
            var data = new JsonObject
            {
                ["summary"] = new JsonObject
                {
                    ["result"] = new JsonObject { ["points"] = me.Points.ToString(), ["stars"] = me.Stars.ToString() },
                    ["attendance"] = new JsonObject
                    {
                        ["periodOfLearning"] = period, ["durationOfLearning"] = duration, ["totalAttendance"] = me.Days.Count,
                        ["frequency"] = (period == 0 ? 0 : 100 * me.Days.Count / period) + "%"
                    },
                    ["progressByPackage"] = new JsonObject
                    {
                        ["values"] = new JsonObject(me.ProgressByPackage.Select(p => KeyValuePair.Create(p.Key, (JsonNode)p.Value.ToString())))
                    }
                },
                // The lesson reports carry no graded speech to count.
                ["asrLevelAnalysis"] = new JsonObject
                {
                    ["lowDifficulty"] = new JsonObject { ["totalTimes"] = "0", ["good"] = "0", ["moderate"] = "0", ["fair"] = "0", ["poor"] = "0" }
                },
                ["ranking"] = new JsonObject
                {
                    ["byDuration"] = Rank(stats, s => s.StudyMilliseconds),
                    ["byTotalPoints"] = Rank(stats, s => s.Points),
                    ["byProgress"] = Rank(stats, s => s.ProgressByPackage.Count == 0 ? 0 : (long)s.ProgressByPackage.Values.Average()),
                    ["byStars"] = Rank(stats, s => s.Stars)
                }
            };

            return new JsonObject
            {
                ["result"] = "success",
                ["users"] = new JsonObject(stats.Select(s => KeyValuePair.Create(s.User.Id,
                    (JsonNode)new JsonObject { ["name"] = s.User.Name, ["username"] = s.User.Name, ["icon"] = "" }))),
                ["featureDashboardData"] = new JsonObject { [feature] = data }
            };
        }

        // Points, stars, study time and days from the reports started within the period (dates in
        // the request's time zone); progress from all of them: lessons passed of the package's.
        private static UserStats Stats(GameState.User user, Dictionary<string, List<string>> lessonsByPackage,
            DateTime start, DateTime end, TimeSpan offset)
        {
            var stats = new UserStats { User = user };
            var reports = new List<JsonObject>();
            foreach (var stored in user.Results)
            {
                var report = stored.Decode();
                if (report["packageid"] == null || !lessonsByPackage.ContainsKey(report["packageid"].ToString()))
                    continue;
                reports.Add(report);

                // timespent_starttime and lessontime are in seconds.
                var started = Number(report["timespent_starttime"]);
                var when = started > 0 ? DateTimeOffset.FromUnixTimeSeconds(started) : DateTimeOffset.FromUnixTimeMilliseconds(stored.Received);
                var day = when.ToOffset(offset).Date;
                if (day < start || day > end)
                    continue;
                stats.Points += (int)Number(report["points"]);
                stats.Stars += (int)Number(report["starsEarned"]);
                stats.StudyMilliseconds += Number(report["lessontime"]) * 1000;
                stats.Days.Add(day);
            }

            var folded = Fold(reports);
            foreach (var package in lessonsByPackage)
            {
                PackageTally tally;
                folded.TryGetValue(package.Key, out tally);
                var passed = package.Value.Count(l => tally != null && tally.Lessons.ContainsKey(l) && tally.Lessons[l].Passed > 0);
                stats.ProgressByPackage[package.Key] = package.Value.Count == 0 ? 0 : 100 * passed / package.Value.Count;
            }
            return stats;
        }

        // {"1": {userId, value}, "2": …}, best first.
        private static JsonObject Rank(List<UserStats> stats, Func<UserStats, long> value)
        {
            var ranked = stats.OrderByDescending(value).ThenBy(s => s.User.Id, StringComparer.Ordinal).ToList();
            return new JsonObject
            {
                ["values"] = new JsonObject(ranked.Select((s, i) => KeyValuePair.Create((i + 1).ToString(),
                    (JsonNode)new JsonObject { ["userId"] = s.User.Id, ["value"] = value(s).ToString() })))
            };
        }
    }
}
