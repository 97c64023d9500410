/*
 * Covers the local cache, localization and the resource manifest. Rows written through
 * LocalizationCaching and LocalDbManager are read back from cache.db under DataPath. A directory
 * in place of that file turns each read into its fallback. LocalizationManager picks strings by
 * language and current sets, and AppResourcesManager turns a manifest into descriptors and
 * compares its version with the content version response.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dramevio.Common.AppResourcesEditor.Model;
using Dramevio.Common.Caching;
using Dramevio.Common.Localization;
using Dramevio.Common.Resources;
using Dramevio.Common.Requests.Remote;
using Dramevio.Common.Utils;
using Dramevio.Core;
using UnityEngine;
using Xunit;

namespace Dramevio.Tests
{
    public class DataTests : World
    {
        [Fact]
        public void DictionaryResponseAndResourceRowsAreKeptInTheSqliteFile()
        {
            // Json here reads single quotes and unquoted keys. The response stores the common
            // dictionary for en_US with timestamp 5.
            LocalizationCaching.SaveToCache(Json.DeserializeFromString<LocalizedStringsResponse>(
                "{localizationStrings:{en_US:{common:{strings:{ok:'OK'},timestamp:5}}}}"));
            LocalDbManager.AddOrUpdateResponse<DbTableModelPackages>(new[] { new DbTableModelPackages { Key = "101", Value = "{}", Timestamp = 3 } });
            // A second row with the same Key "101" replaces the first, so one row with Timestamp 4
            // is read back.
            LocalDbManager.AddOrUpdateResponse<DbTableModelPackages>(new[] { new DbTableModelPackages { Key = "101", Value = "{}", Timestamp = 4 } });
            LocalDbManager.AddOrUpdateResource(new[] { new DbTableModelResources { Key = "ls-1", Path = "3/7/ls-1.json", Subversion = 1, ETag = "e1" } });

            Assert.True(File.Exists(Path.Combine(DataPath, "cache.db")));
            Assert.Equal("OK", LocalizationCaching.LoadFromCache(new[] { "common" }, "en_US")["common"]["ok"]);
            Assert.Equal(5, LocalDbManager.GetDictionaryTimestamp("common", "en_US"));
            Assert.Equal(4, LocalDbManager.GetResponse<DbTableModelPackages>().Single().Timestamp);
            Assert.Equal("e1", LocalDbManager.GetResource("ls-1").ETag);
        }

        [Fact]
        public void AnUnreadableDatabaseGivesTheFallbacks()
        {
            // A directory named cache.db stops the database from opening. The reads then give -1,
            // null and empty collections instead of throwing.
            Directory.CreateDirectory(Path.Combine(DataPath, "cache.db"));

            Assert.Equal(-1, LocalDbManager.GetDictionaryTimestamp("common", "en_US"));
            Assert.Null(LocalDbManager.GetResource("ls-1"));
            Assert.Empty(LocalDbManager.GetResponse<DbTableModelPackages>());
            // LoadFromCache still returns an entry for each requested set, empty here.
            Assert.Empty(LocalizationCaching.LoadFromCache(new[] { "common" }, "en_US")["common"]);
        }

        [Fact]
        public void StringsComeFromTheCurrentLanguageAndAMissingKeyComesBackAsItself()
        {
            var manager = LocalizationManager.Instance;
            manager.UpdateDictionary("en_US", "common", new Dictionary<string, string> { { "ok", "OK" } }, true);
            manager.UpdateDictionary("th_TH", "common", new Dictionary<string, string> { { "ok", "ตกลง" } }, true);

            manager.UpdateCurrentSet("en_US", new List<string>());
            Assert.Equal("OK", CommonLocalization.Ok);
            var label = new GameObject("ok").AddComponent<UILabel>();
            // Binds the label's text property to key "ok". The value lands after the next frame.
            LocalizationBinding.CreateBinding(label, "text", "ok");
            Frames(1);
            Assert.Equal("OK", label.text);

            manager.UpdateCurrentSet("th_TH", new List<string>());
            Assert.Equal("ตกลง", CommonLocalization.Ok);
            // UpdateAllBindings pushes the newly current language into the bound label.
            ResourceManager.Instance.UpdateAllBindings();
            Assert.Equal("ตกลง", label.text);
            // A key found in no current dictionary comes back unchanged.
            Assert.Equal("no-such-key", LocalizationManager.GetString("no-such-key"));

            // A lesson's dictionary may give a common key its own text.
            manager.UpdateDictionary("th_TH", "lesson", new Dictionary<string, string> { { "ok", "Okay" } });
            // Naming "lesson" in the current set makes its "ok" win over common's.
            manager.UpdateCurrentSet("th_TH", new List<string> { "lesson" });
            Assert.Equal("Okay", CommonLocalization.Ok);
        }

        [Fact]
        public void ManifestBecomesDescriptorsWithDlcPathsAndTypesFromExtensions()
        {
            // The content version under feature '10', entry '999', is 3.1. That matches the
            // manifest's version 3, subversion 1, so no manifest load is needed until it becomes
            // 4.0.
            AppSettings.Instance.UserSettings.ContentVersionResponse = Json.DeserializeFromString<AppVersionResponse>(
                "{appContentVersionsByFeatures:{'10':{'999':{version:3,subversion:1}}}}");
            var manager = AppResourcesManager.Instance;
            manager.ProcessLoadedManifest(Json.DeserializeFromString<AppResourcesManifest>(
                "{version:3,subversion:1,dictionaries:{main:{resources:{'ls-1':{version:7,value:'%OS%/lessons/ls-1.json'}," +
                "theme:{version:2,value:'Common/audio/theme.mp3'},sketch:{version:1,value:'Common/art/sketch.psd'}}}}}"));

            var lesson = AppResourcesManager.GetResourceDescriptor("ls-1");
            // The path is built as manifest version / resource version / value, with %OS% replaced
            // by LinuxPlayer: 3 + 7 + LinuxPlayer/lessons/ls-1.json. The type follows the
            // extension, so .json gives Text.
            Assert.Equal("3/7/LinuxPlayer/lessons/ls-1.json", lesson.path);
            Assert.Equal(ResourceType.Text, lesson.type);
            Assert.Equal(1, lesson.subversion);
            Assert.Equal(ResourceType.Audio, AppResourcesManager.GetResourceDescriptor("theme").type);
            // The .psd extension maps to no resource type, so that entry gets no descriptor.
            Assert.Null(AppResourcesManager.GetResourceDescriptor("sketch"));
            Assert.False(manager.IsManifestLoadNeeded());

            AppSettings.Instance.UserSettings.ContentVersionResponse = Json.DeserializeFromString<AppVersionResponse>(
                "{appContentVersionsByFeatures:{'10':{'999':{version:4,subversion:0}}}}");
            Assert.True(manager.IsManifestLoadNeeded());
        }
    }
}
