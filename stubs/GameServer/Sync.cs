// Stands in for the game's HTTP server: sync.jsp, which answers only the sections the merged
// request asks for (by its GET arguments and the members of the posted "report"), and the fold of
// the stored lesson reports into learning progress.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Http;

namespace GameServer
{
    internal partial class Routes
    {
        private class LessonTally
        {
            public int Passed;
            public int Failed;
            public int MaxScore;
        }

        private class PackageTally
        {
            public int Points;
            public Dictionary<string, LessonTally> Lessons = new Dictionary<string, LessonTally>();
        }

        // An unreadable report fails the request (500).
        private JsonObject Sync(IQueryCollection q, string report)
        {
            var post = string.IsNullOrEmpty(report) ? new JsonObject() : JsonNode.Parse(report).AsObject();
            var user = State.FindUser(q["UserId"]);
            var features = ((string)q["featureIds"] ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries);
            var reply = new JsonObject { ["result"] = "success", ["serverTime"] = Now };

            var results = post["LessonResults"] as JsonArray;
            if (results != null && user != null)
                State.AddResults(user, results.Select(r => (string)r), Now);

            if (q.ContainsKey("appVersion"))
            {
                // The content version of a feature is the one in server.json, whatever the app version.
                var content = Load("server.json")["contentVersions"][(string)q["appFeatureId"] ?? string.Empty];
                var versions = new JsonObject();
                if (content != null)
                    versions[q["appFeatureId"]] = new JsonObject { [q["appVersion"]] = content.DeepClone() };
                reply["appContentVersionsByFeatures"] = versions;
                reply["appUpdate"] = AppUpdate(q["appVersion"]);
                reply["appContentVersionsByFeaturesTimestamp"] = Timestamp("server.json");
            }

            var stringsAsked = post["getLocalizationStrings"] as JsonObject;
            if (stringsAsked != null)
                reply["localizationStrings"] = LocalizationStrings(stringsAsked);

            if (q.ContainsKey("categoriesByFeaturesTimestamp"))
            {
                reply["categoriesByFeatures"] = Categories(features);
                reply["categoriesByFeaturesTimestamp"] = Timestamp("categories.json");
            }

            if (q.ContainsKey("packagesByFeaturesTimestamp"))
            {
                var packages = Load("packages.json");
                reply["packagesByFeatures"] = new JsonObject(features.Where(f => packages[f] != null)
                    .Select(f => KeyValuePair.Create(f, packages[f].DeepClone())));
                reply["packagesByFeaturesTimestamp"] = Timestamp("packages.json");
            }

            if (q.ContainsKey("ownedPackagesTimestamp"))
            {
                var owned = user == null ? new Dictionary<string, GameState.Ownership>() : user.Owned;
                reply["ownedPackages"] = new JsonObject(owned.Select(p => KeyValuePair.Create(p.Key, (JsonNode)new JsonObject
                {
                    ["expires"] = p.Value.Expires, ["activationDate"] = p.Value.ActivationDate,
                    ["orderByLesson"] = 0, ["orderByTopic"] = 0, ["topicLimit"] = -1
                })));
                reply["ownedPackagesTimestamp"] = user == null ? 0 : user.OwnedTimestamp;
            }

            if (q.ContainsKey("learningProgressTimestamp"))
            {
                var progress = user == null ? new Dictionary<string, PackageTally>() : Fold(user.Results.Select(r => r.Decode()));
                reply["learningProgress"] = new JsonObject(progress.Select(p => KeyValuePair.Create(p.Key, (JsonNode)new JsonObject
                {
                    ["orderByTopic"] = 0, ["orderByLesson"] = 0, ["points"] = p.Value.Points,
                    ["lessons"] = new JsonObject(p.Value.Lessons.Select(l => KeyValuePair.Create(l.Key,
                        (JsonNode)(l.Value.Passed + "," + l.Value.Failed + "," + l.Value.MaxScore))))
                })));
                reply["learningProgressTimestamp"] = user == null ? 0 : user.ResultsTimestamp;
            }
            return reply;
        }

        // An app older than the newest published version is offered it; one older than the oldest
        // version still allowed must update.
        private JsonObject AppUpdate(string appVersion)
        {
            long version = Number(appVersion);
            if (version >= State.LatestAppVersion)
                return null;
            return new JsonObject
            {
                ["version"] = State.LatestAppVersion, ["forceUpdate"] = version < State.MinAppVersion,
                ["url"] = (string)Load("server.json")["appUrl"], ["description"] = ""
            };
        }

        // For each locale asked, the dictionaries of strings/<locale>.json newer than the
        // client's timestamp.
        private JsonObject LocalizationStrings(JsonObject asked)
        {
            var byLocale = new JsonObject();
            foreach (var locale in asked)
            {
                var file = "strings/" + locale.Key + ".json";
                var strings = Load(file) ?? new JsonObject();
                var timestamp = Timestamp(file);
                byLocale[locale.Key] = new JsonObject(locale.Value.AsObject()
                    .Where(d => strings[d.Key] != null && Number(d.Value) < timestamp)
                    .Select(d => KeyValuePair.Create(d.Key,
                        (JsonNode)new JsonObject { ["strings"] = strings[d.Key].DeepClone(), ["timestamp"] = timestamp })));
            }
            return byLocale;
        }

        // Per locale, all categories and the category ids of the features asked.
        private JsonObject Categories(string[] features)
        {
            var byLocale = new JsonObject();
            foreach (var locale in Load("categories.json"))
            {
                var ids = locale.Value["categoryIds"];
                byLocale[locale.Key] = new JsonObject
                {
                    ["categories"] = locale.Value["categories"].DeepClone(),
                    ["categoryIds"] = new JsonObject(features.Where(f => ids[f] != null).Select(f => KeyValuePair.Create(f, ids[f].DeepClone())))
                };
            }
            return byLocale;
        }

        // Lesson reports (those with dblessonid) by package: points summed, and per lesson the
        // passed (status 1) and failed counts and the best score. Vocabulary reports are skipped.
        private static Dictionary<string, PackageTally> Fold(IEnumerable<JsonObject> reports)
        {
            var packages = new Dictionary<string, PackageTally>();
            foreach (var report in reports.Where(r => r["packageid"] != null && r["dblessonid"] != null))
            {
                var packageId = report["packageid"].ToString();
                var lessonId = report["dblessonid"].ToString();
                packages.TryAdd(packageId, new PackageTally());
                var package = packages[packageId];
                package.Lessons.TryAdd(lessonId, new LessonTally());
                var lesson = package.Lessons[lessonId];
                package.Points += (int)Number(report["points"]);
                if (Number(report["status"]) == 1)
                    lesson.Passed++;
                else
                    lesson.Failed++;
                lesson.MaxScore = Math.Max(lesson.MaxScore, (int)Number(report["score"]));
            }
            return packages;
        }
    }
}
