/*
 * Tests that app settings survive a reload, take their default language from the system language,
 * reset cached folders when the stored app version differs, and forget the user on Clear. Each
 * test gets its settings from AppSettings.Load, changes fields on that instance, and then checks
 * either a later Load or the same object.
 */
using System.IO;
using Dramevio.Core;
using UnityEngine;
using Xunit;

namespace Dramevio.Tests
{
    public class SettingsTests : World
    {
        [Fact]
        public void ChangedSettingsComeBackInANewInstanceFromThePlayerPrefsFile()
        {
            var settings = AppSettings.Load();
            Assert.Equal(10, settings.Features[0].FeatureId);
            settings.UserSettings.Language = LanguageCode.th_TH;
            settings.UserSettings.MusicVolume = 0.2f;
            settings.UserSettings.SfxEnabled = false;
            settings.AuthSettings.Username = "ann";

            // The second Load reads from the test's data folder. No save call is made, so the test
            // passes only if the changes above were already written there.
            Application.persistentDataPath = DataPath;
            var again = AppSettings.Load();

            // NotSame shows that Load builds a new object, so the matching values below must have
            // come from storage rather than from the first instance.
            Assert.NotSame(settings, again);
            Assert.Equal(LanguageCode.th_TH, again.UserSettings.Language);
            Assert.Equal(0.2f, again.UserSettings.MusicVolume);
            Assert.False(again.UserSettings.SfxEnabled);
            Assert.Equal("ann", again.AuthSettings.Username);
        }

        [Fact]
        public void UnsetLanguageFollowsTheSystemLanguageElseEnglish()
        {
            // Each UserLocalSettings built below takes its Language from
            // Application.systemLanguage when it is constructed. Changing the system language
            // between constructions therefore changes the result.
            Assert.NotNull(AppSettings.Instance);
            Application.systemLanguage = SystemLanguage.ChineseSimplified;
            Assert.Equal(LanguageCode.zh_CN, new AppSettings.UserLocalSettings().Language);
            Application.systemLanguage = SystemLanguage.Arabic;
            Assert.Equal(LanguageCode.ar_SA, new AppSettings.UserLocalSettings().Language);
            Application.systemLanguage = SystemLanguage.French;
            // French has no code of its own among the checked cases, so it falls back to en_US.
            Assert.Equal(LanguageCode.en_US, new AppSettings.UserLocalSettings().Language);
        }

        [Fact]
        public void SettingsOfAnotherAppVersionClearTheCacheFoldersButKeepTheUser()
        {
            var old = AppSettings.Load();
            // Storing version 998 makes the next Load find settings from another app version. The
            // expected outcome is version 999 afterwards, the folder below deleted, and the user
            // still ready.
            old.APP_VERSION = 998;
            old.AuthSettings.Password = "secret";
            // The next Load is expected to remove this folder under the data path because the
            // version differs.
            var cached = Directory.CreateDirectory(Path.Combine(DataPath, "9999")).FullName;

            var settings = AppSettings.Load();

            Assert.False(Directory.Exists(cached));
            Assert.Equal(999, settings.APP_VERSION);
            // IsUserReady still holds after the version change, so the password set on the old
            // instance is kept.
            Assert.True(settings.AuthSettings.IsUserReady);
        }

        [Fact]
        public void ClearForgetsTheUserAndTheLastOpenedPlaces()
        {
            var settings = AppSettings.Load();
            settings.UserSettings.LastOpenedCategory = "c2";
            settings.UserSettings.LastOpenedPackage = "102";
            settings.AuthSettings.Password = "secret";

            // Clear sets LastOpenedCategory back to "toggle1" and LastOpenedPackage to null. The
            // fresh Load afterwards shows that the stored credentials are gone as well.
            settings.Clear();

            Assert.Equal("toggle1", settings.UserSettings.LastOpenedCategory);
            Assert.Null(settings.UserSettings.LastOpenedPackage);
            Assert.False(AppSettings.Load().AuthSettings.IsUserReady);
        }
    }
}
