using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using AppNavigationService;
using Dramevio.Common.Caching;
using Dramevio.Common.Localization;
using Dramevio.Core;
using Dramevio.Hospitality.Lessons;
using Dramevio.UI;
using Dramevio.UI.Widgets;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Dramevio.Tests
{
    /// <summary>
    /// The program from its first scene as the host runs it: the host's scene registration, the
    /// game-server stand-in on a free port reached through the proxy, "App-Start" loaded, and the
    /// host's own input lines (Program.Do) for what the user does.
    /// </summary>
    public class AppTests : World
    {
        /// <summary>
        /// Kept so Dispose can restore the process-wide default; without that, later tests in the
        /// same process would keep sending requests to a server that has already been stopped.
        /// </summary>
        private readonly IWebProxy _proxy = HttpClient.DefaultProxy;
        /// <summary>
        /// A field initializer runs before the constructor body, so the server is already listening
        /// when its Port is read there.
        /// </summary>
        private readonly GameServer.ServerHandle _server = GameServer.Server.Start(0, 0);

        public AppTests()
        {
            HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + _server.Port);
            // Scenes have to be registered before Start calls LoadScene.
            Program.RegisterScenes();
        }

        /// <summary>
        /// Undoes the constructor's global changes before the server goes away; base.Dispose runs
        /// last.
        /// </summary>
        public override void Dispose()
        {
            HttpClient.DefaultProxy = _proxy;
            // Both are static, so they are cleared here and no later test inherits a device or an
            // input file set by an input line.
            Microphone.Device = Microphone.InputFile = null;
            _server.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// A start of the player, with the data folder as the last run left it: a new process, so no
        /// objects and none of the program's static caches (the reports of the last user, the data
        /// provider, a sync request not yet answered, the scene layout the host was given).
        /// </summary>
        private static void Start()
        {
            Clear();
            // These are private statics reached by reflection; if one is renamed, GetField returns
            // null and SetValue throws, so every test fails inside Start.
            const BindingFlags statics = BindingFlags.Static | BindingFlags.NonPublic;
            typeof(LessonManager).GetField("_reports", statics).SetValue(null, null);
            typeof(HKAppScene).GetField("_dataProvider", statics).SetValue(null, null);
            typeof(Dramevio.Common.Requests.Remote.SyncRequestHost).GetField("_current", statics).SetValue(null, null);
            ((System.Collections.IList)typeof(Program).GetField("Authored", statics).GetValue(null)).Clear();
            // The scene loads only after the caches are reset, so its start code sees the state of
            // a fresh process.
            SceneManager.LoadScene("App-Start");
        }

        private static void Do(params string[] lines)
        {
            // Lines run in order and no frame passes between them, so anything they show at once,
            // such as a validation box, can be checked right after Do.
            foreach (var line in lines) Program.Do(line);
        }

        /// <summary>Runs frames until the condition holds, at most 2000 of them.</summary>
        private static void Until(Func<bool> done)
        {
            // At most 2000 frames of 1/30 s each, about 66.7 s of game time; the 2 ms sleep gives
            // other threads a moment between frames.
            for (int i = 0; i < 2000 && !done(); i++)
            {
                Thread.Sleep(2);
                EngineLoop.Step(1f / 30f);
            }
            // The condition is checked once more after the loop, so a timeout fails here and not
            // at a later, less clear assert.
            Assert.True(done());
        }

        private static bool At<T>() where T : ApplicationScene
        {
            var scene = NavigationService.Instance.CurrentScene as T;
            // Settled means the scene is current, no navigation is in progress and its data has
            // loaded; the cast throws if the current scene is not an HKAppScene.
            return scene != null && !NavigationService.Instance.IsNavigating && !((HKAppScene)(ApplicationScene)scene).IsDataLoading;
        }

        private static void UntilLogin()
        {
            // The scene alone is not enough: the check also waits until a LoginWidget exists
            // before any line addresses it.
            Until(() => At<AppStartScene>() && UnityEngine.Object.FindObjectOfType<LoginWidget>() != null);
        }

        /// <summary>The text of the open message box, or null.</summary>
        private static string Box
        {
            // Null while the box is hidden, which lets Until(() => Box != null) wait for the next
            // box to open.
            get { return SystemUIScene.AppMessageBox.Active ? SystemUIScene.AppMessageBox.TtlText : null; }
        }

        [Fact]
        public void StartLoadsTheServerInfoVersionManifestAndStringsThenShowsTheLoginWelcome()
        {
            Start();
            UntilLogin();

            Assert.Equal("http://127.0.0.1:" + _server.Port, App.Instance.ServerInfo.apiHost);
            Assert.NotNull(AppSettings.Instance.UserSettings.ContentVersionResponse);
            Assert.NotNull(AppResourcesManager.GetResourceDescriptor("ls-1"));
            Assert.Equal("OK", CommonLocalization.Ok);
            Assert.Equal(LoginWidgetStates.Enter, UnityEngine.Object.FindObjectOfType<LoginWidget>().State);
            Assert.False(SystemUIScene.DownloadBar.gameObject.activeInHierarchy);
        }

        [Fact]
        public void PlayNowOnANewDeviceRegistersTheDeviceAsAGuestAndOpensTheLobby()
        {
            Start();
            UntilLogin();
            Do("call LoginWidget.PlayNowBtnClick");
            Until(At<AppLobbyScene>);

            var auth = AppSettings.Instance.AuthSettings;
            Assert.Equal(auth.DeviceID, auth.Username);
            Assert.True(auth.IsAnonUser);
            Assert.Equal("1002", auth.UserID);
            Assert.Equal("", auth.Password);
        }

        [Fact]
        public void NamedSignInChecksTheFieldsAndThePasswordAndARememberedUserStartsInTheLobby()
        {
            Start();
            UntilLogin();
            Do("call LoginWidget.LoginBtnClick", "call LoginWidget.SubmitBtnClick");
            // Field validation runs without the server, so the box is already open when Do returns
            // and no Until is needed.
            Assert.Equal(LocalizationManager.GetString("lgn-entr-dbl"), Box);
            Do("call AppMessageBoxWidget.OkBtnClick", "type LoginWidget._loginInput anna", "call LoginWidget.SubmitBtnClick");
            Assert.Equal(CommonLocalization.PassEmpty, Box);
            Do("call AppMessageBoxWidget.OkBtnClick", "type LoginWidget._passwordInput wrong", "call LoginWidget.SubmitBtnClick");
            // A wrong password only shows up after a server round trip, so this check waits.
            Until(() => Box != null);
            Assert.Equal(CommonLocalization.WrongPass, Box);
            Do("call AppMessageBoxWidget.OkBtnClick", "type LoginWidget._passwordInput secret", "call LoginWidget._rememberToggle.Set true",
                "call LoginWidget.SubmitBtnClick");
            Until(At<AppLobbyScene>);
            // The saved settings string must not contain the password, even with remember turned
            // on.
            Assert.DoesNotContain("secret", PlayerPrefs.GetString(AppSettings.APP_SETTINGS_KEY));

            // Second start on the same data folder: the remembered user goes to the lobby without
            // the login scene being loaded.
            Start();
            Until(At<AppLobbyScene>);
            Assert.Null(SceneManager.GetSceneByName("UI-Login").name);
            Assert.Equal("anna", AppSettings.Instance.AuthSettings.Username);
        }

        [Fact]
        public void PasswordResetRefusesAMalformedAddressAndShowsTheServersAnswerToAWellFormedOne()
        {
            Start();
            UntilLogin();
            Do("call LoginWidget.LoginBtnClick", "call LoginWidget.ForgotPasswordBtnClick", "type LoginWidget._mailInput anna@example",
                "call LoginWidget.ResetPasswordBtnClick");
            Assert.Equal(CommonLocalization.InvaliEmail, Box);
            Do("call AppMessageBoxWidget.OkBtnClick", "type LoginWidget._mailInput nobody@example.org", "call LoginWidget.ResetPasswordBtnClick");
            Until(() => Box != null);
            Assert.Equal(CommonLocalization.ResetPassFail, Box);
            Do("call AppMessageBoxWidget.OkBtnClick", "call LoginWidget.ForgotPasswordBtnClick", "type LoginWidget._mailInput anna@example.org",
                "call LoginWidget.ResetPasswordBtnClick");
            Until(() => Box != null);
            Assert.Equal(CommonLocalization.ResetPassSuccess, Box);
            Do("call AppMessageBoxWidget.OkBtnClick");

            Assert.Equal(LoginWidgetStates.Login, UnityEngine.Object.FindObjectOfType<LoginWidget>().State);
        }

        [Fact]
        public void LanguageChangedOnTheLoginScreenAndInTheLobbySettingsReloadsTheStringsAndTheLabelsFollow()
        {
            Start();
            UntilLogin();
            Do("call LanguageWidget.LanguageBtn_OnClick th_TH");
            Until(() => CommonLocalization.Ok == "[th_TH] OK");
            Do("call LoginWidget.PlayNowBtnClick");
            Until(At<AppLobbyScene>);
            Assert.Equal("[th_TH] Front Office", Category("Front Office").Title);

            Do("call LobbyHUDWidget.SettingsBtnClick", "call LanguageWidget.LanguageBtn_OnClick zh_CN");
            Until(() => CommonLocalization.Ok == "[zh_CN] OK");

            // Load reads the settings back from storage, so this checks that the choice was saved
            // and not just applied.
            Assert.Equal(LanguageCode.zh_CN, AppSettings.Load().UserSettings.Language);
            Assert.Equal("[zh_CN] Front Office", Category("Front Office").Title);
        }

        [Fact]
        public void LobbyListsTheServersLessonTreeAFreeLessonOpensTheGameAndALessonNotOwnedIsOrderedButTheStoreLeavesItUnpaid()
        {
            PlayNow();
            var package = App.Instance.Lessons.Single(c => c.Id == "1").Packages.Single(p => p.Id == "101");
            Assert.Equal(new[] { "1", "2" }, App.Instance.Lessons.Select(c => c.Id));
            // An empty reason marks the first lesson as open; the second one is locked as not
            // owned.
            Assert.Equal(new[] { "", CommonLocalization.LessonNotOwned }, package.Lessons.Select(l => l.LessonLockReason));
            OpenPackage();
            Do("call MenuLessonViewController[Registration].LessonBtnClick");
            Assert.Equal(CommonLocalization.LessonNotOwned, Box);
            Do("call AppMessageBoxWidget.OkBtnClick");
            Until(() => SystemUIScene.IapWidget.IsActive);
            Assert.True(Shows("2.99"));
            Do("call PurchaseSelectionButton.OnSelectionValueChange true", "call IAPWidget.PurchaseBtnClick");
            Until(() => Box != null);
            Assert.Equal(CommonLocalization.PurchaseFail, Box);
            // The failed purchase still leaves an order id behind; the restore below still leaves
            // the package unowned.
            Assert.NotNull(SystemUIScene.IapManager.CurrentOrderID);
            Do("call AppMessageBoxWidget.OkBtnClick", "call LobbyUIScene.RestorePurchaseBtn_OnClick");
            Until(At<AppLobbyScene>);
            Assert.False(App.Instance.Lessons.Single(c => c.Id == "1").Packages.Single(p => p.Id == "101").Owned);

            Do("call MenuLessonViewController[Welcoming].LessonBtnClick");
            Until(At<AppGameRootScene>);
            Assert.Equal("1", ((AppGameRootScene)NavigationService.Instance.CurrentScene).LessonData.Id);
        }

        [Fact]
        public void ALessonsQuizAndSpokenLineAreScoredTheResultPanelShowsTheTotalItsReportIsKeptAndTheNextSyncUploadsIt()
        {
            Start();
            UntilLogin();
            Do("call LoginWidget.LoginBtnClick", "type LoginWidget._loginInput anna", "type LoginWidget._passwordInput secret",
                "call LoginWidget.SubmitBtnClick", "microphone " + SpeechTests.Tone(DataPath, 16384));
            Until(At<AppLobbyScene>);
            OpenPackage();
            Do("call MenuLessonViewController[Welcoming].LessonBtnClick");
            Until(() => UnityEngine.Object.FindObjectOfType<QuizWidgetAnswer>() != null);
            // The two questions come shuffled: the first one's right answer and the second one's wrong one,
            // each when its question shows.
            foreach (var answer in new[] { "Every time", "Clean the room quickly" }.OrderBy(a => Shows(a) ? 0 : 1))
            {
                Do("call QuizWidgetAnswer[" + answer + "].OnPress false", "call QuizWidget.ConfirmButtonClick");
                // Frames pass between answers so that the next question is on screen before its
                // answer is picked.
                Frames(15);
            }
            // Then the guest's line, spoken loud: each word comes back scored excellent.
            Until(() => Shows("[48ad23]Good[-] [48ad23]morning,[-]"));
            Do("call DialogueWidget.SubmitClick");
            Until(() => At<AppGameRootScene>() && UnityEngine.Object.FindObjectOfType<GameResultWidget>() != null);
            Assert.True(Shows("75%"));
            Assert.Equal(15, LessonManager.Reports.Single().points);

            Do("call GameResultWidget.OKBtnClick");
            Until(At<AppLobbyScene>);

            // The report kept after the lesson is gone once the lobby is back, and the cached
            // progress records the quiz as one pass and no fail.
            Assert.Empty(LessonManager.Reports);
            var progress = ResponseCaching.LoadLearningProgressFromCache("1001").learningProgress["101"].LessonsNormProgresses["1"];
            Assert.Equal(new[] { 1, 0 }, new[] { progress.numPassed, progress.numFailed });
        }

        [Fact]
        public void LobbySettingsFeedbackDashboardGalleryPackageDownloadClearCacheAndLogoutEachReachTheirResult()
        {
            PlayNow();
            Do("call LobbyHUDWidget.SettingsBtnClick", "call AudioSettingsView[_music].ControlBtnClick", "call AudioSettingsView[_sfx].SliderValueChange 0.25",
                "call VideoSettingsView.PreloadValueChanged true", "call LobbySettingsWidget.SelectTab About");
            var saved = AppSettings.Load().UserSettings;
            // Values of different types are compared as one object array, so a single assert
            // covers the toggle, the volume and the preload flag.
            Assert.Equal(new object[] { false, 0.25f, true }, new object[] { saved.MusicEnabled, saved.SfxVolume, saved.PreLoadVideo });
            Assert.Equal("SPID 9999", Prefab.Get<UILabel>(UnityEngine.Object.FindObjectOfType<AboutSettingsView>(), "_spidLabel").text);

            Do("call LobbyHUDWidget.FeedbackBtnClick", "type LobbyFeedbackWidget._submitContent Fine", "call LobbyUIScene.FeedbackBtn_OnClick");
            Until(() => Box != null);
            Assert.Equal(CommonLocalization.FeedbackReceived, Box);
            Do("call AppMessageBoxWidget.OkBtnClick", "call LobbyHUDWidget.ProfileBtnClick", "call LobbyUIScene.DashboardBtn_Click");
            Until(() => UnityEngine.Object.FindObjectOfType<Dramevio.UI.Dashboard.DashboardRankingRow>() != null);

            Do("call MenuCategoryViewController[Housekeeping].CategoryBtnClick", "call LobbyHUDWidget.GalleryBtnClick", "call VideoButtonView.VideoBtnClick");
            // Waits until the video file shows up anywhere under the data folder.
            Until(() => System.IO.Directory.GetFiles(DataPath, "video-1.mp4", System.IO.SearchOption.AllDirectories).Any());
            Do("key Escape", "key Escape", "call MenuCategoryViewController[Front Office].CategoryBtnClick");
            Frames(10);
            Do("call MenuPackageViewController[Check-in].DownloadButtonClick", "call AppMessageBoxWidget.OkBtnClick");
            Until(() => Downloaded("ls-2.json"));

            Do("call LobbyUIScene.ClearCache_OnClick");
            // Clearing the cache removes the downloaded file before any frame runs.
            Assert.False(Downloaded("ls-2.json"));
            Until(At<AppLobbyScene>);
            Do("call LobbyUIScene.LogoutBtn_OnClick");
            Until(() => At<AppStartScene>() && UnityEngine.Object.FindObjectOfType<LoginWidget>() != null);
        }

        [Fact]
        public void BackKeyAsksToExitAtTheWelcomeStepsBackInTheLobbyAndOffersToLeaveTheGame()
        {
            Start();
            UntilLogin();
            Do("key Escape");
            Assert.Equal(CommonLocalization.ExitFromApp, Box);
            Do("call AppMessageBoxWidget.CancelBtnClick", "call LoginWidget.PlayNowBtnClick");
            Until(At<AppLobbyScene>);
            OpenPackage();
            Do("key Escape");
            Frames(10);
            // Escape in the lobby leaves the open package, which clears the current package name
            // to an empty string.
            Assert.Equal("", UnityEngine.Object.FindObjectOfType<LobbyNavigationWidget>().currentPackage);

            Do("call MenuPackageViewController[Check-in].PackageBtnClick");
            Frames(10);
            Do("call MenuLessonViewController[Welcoming].LessonBtnClick");
            Until(() => At<AppGameRootScene>() && UnityEngine.Object.FindObjectOfType<QuizWidget>() != null);
            Do("key Escape");
            Assert.Equal(CommonLocalization.ExitToMenu, Box);
            // A second Escape closes the exit box instead of confirming it.
            Do("key Escape");
            Assert.Null(Box);
        }

        [Fact]
        public void AnOptionalUpdateCanBeSkippedAndAForcedOneOnlyOpensTheStore()
        {
            // The second argument selects a forced update; here it is false, so the box must offer
            // a cancel button.
            _server.PublishAppVersion(1000, false);
            Start();
            Until(() => Box != null);
            Assert.Equal(CommonLocalization.UpdateDescription, Box);
            // The visible cancel label is what tells the optional box apart from the forced one
            // checked below.
            Assert.True(Prefab.Get<UILabel>(SystemUIScene.AppMessageBox, "_cnlTextLabel").gameObject.activeInHierarchy);
            Do("call AppMessageBoxWidget.CancelBtnClick");
            UntilLogin();

            _server.PublishAppVersion(1000, true);
            Start();
            Until(() => Box != null);
            Assert.Equal(CommonLocalization.ForceUpdateDescription, Box);
            Assert.False(Prefab.Get<UILabel>(SystemUIScene.AppMessageBox, "_cnlTextLabel").gameObject.activeInHierarchy);
            Do("call AppMessageBoxWidget.OkBtnClick");
            Frames(30);
            // After a forced update's OK, no login widget appears, even after 30 frames.
            Assert.Null(UnityEngine.Object.FindObjectOfType<LoginWidget>());
        }

        private void PlayNow()
        {
            Start();
            UntilLogin();
            Do("call LoginWidget.PlayNowBtnClick");
            Until(At<AppLobbyScene>);
        }

        /// <summary>
        /// Opens the first package, with the layout the scenes would give: the lobby's lesson page size, the
        /// button the in-game HUD finds in its right grid, and the result panel's stars.
        /// </summary>
        private static void OpenPackage()
        {
            // Each click is followed by ten frames, so the next menu exists before a line names
            // one of its buttons.
            Do("set LobbyNavigationWidget.settings.LessonsMaxCount 3", "set GameHUDWidget._mentorButton.transform.parent GameHUDWidget._gridRight.transform",
                "set GameResultWidgetController._widgetPref.GameResultWidget._stars 4",
                "call MenuCategoryViewController[Front Office].CategoryBtnClick");
            Frames(10);
            Do("call MenuPackageViewController[Check-in].PackageBtnClick");
            Frames(10);
        }

        private bool Downloaded(string file)
        {
            // The search covers every subfolder, so it does not depend on where under the data
            // folder the file is stored.
            return System.IO.Directory.GetFiles(DataPath, file, System.IO.SearchOption.AllDirectories).Any();
        }

        /// <summary>Whether an active label shows the text.</summary>
        private static bool Shows(string text)
        {
            // Contains matches text inside a longer label, for example colour markup around a
            // word.
            return UnityEngine.Object.FindObjectsOfType<UILabel>().Any(l => l.text.Contains(text));
        }

        private static MenuCategoryViewController Category(string title)
        {
            // EndsWith still matches once a language prefix such as "[th_TH] " is added; First
            // throws if no category matches.
            return UnityEngine.Object.FindObjectsOfType<MenuCategoryViewController>().First(c => c.Title.EndsWith(title));
        }
    }
}
