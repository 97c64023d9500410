/*
 * Drives lobby and dashboard widgets through their button handlers and NGUI notifications, then
 * checks the events they raise and the panels they show. Widgets come from Prefab.Make, which
 * fills their serialized references with child objects, and private fields are reached through
 * Prefab.Get and Prefab.Set. SystemMessageBox loads the system overlay and supplies the labels the
 * box needs. NavigationWidget wires the lesson, package and category button prefabs into each
 * other, and Category builds a one-package category of free, implemented lessons.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dramevio.Hospitality.Common.VideoServices;
using Dramevio.LessonsStructure.Model;
using Dramevio.UI;
using Dramevio.UI.Dashboard;
using Dramevio.UI.Widgets;
using Game.Scenario.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using VideoPlayer;
using Xunit;

namespace Dramevio.Tests
{
    public class LobbyWidgetTests : World
    {
        [Fact]
        public void LoginWidgetShowsOnePanelPerStateAndRaisesTheChoicesWithTheTypedValues()
        {
            var widget = Prefab.Make<LoginWidget>();
            // The three panels are read in the order of the LoginWidgetStates values used below,
            // so each state has one expected flag vector: Login gives false, true, false.
            var panels = new[] { "_enterPanel", "_loginPanel", "_resetPanel" }.Select(p => Prefab.Get<GameObject>(widget, p)).ToArray();
            var events = new List<string>();
            widget.OnPlayNowClick += () => events.Add("play now");
            widget.OnLoginClick += () => events.Add("login");
            widget.OnLoginResetClick += () => events.Add("forgot");
            // Each handler writes a string into one shared list, so the final assertion checks
            // both which events fired and their order.
            widget.OnSubmitClick += (sender, e) => events.Add(e.Login + "/" + e.Password + "/" + e.IsRemember);
            widget.OnResetPasswordClick += (sender, e) => events.Add("reset " + e.mail);

            // State is set by the test itself; the button handlers only raise events and are not
            // expected to change the panel.
            widget.State = LoginWidgetStates.Enter;
            widget.PlayNowBtnClick();
            widget.LoginBtnClick();
            widget.State = LoginWidgetStates.Login;
            Assert.Equal(new[] { false, true, false }, panels.Select(p => p.activeSelf));
            Prefab.Get<UIInput>(widget, "_loginInput").value = "anna";
            Prefab.Get<UIInput>(widget, "_passwordInput").value = "secret";
            // Marking the password field selected is enough for isInputInFocus to report true, and
            // UnfocusAllInputs must clear it again.
            Prefab.Get<UIInput>(widget, "_passwordInput").isSelected = true;
            Assert.True(widget.isInputInFocus);
            widget.UnfocusAllInputs();
            Assert.False(widget.isInputInFocus);
            // A click on the remember toggle goes through UICamera.Notify, the same route a real
            // tap takes; the submit event must then carry IsRemember as True.
            UICamera.Notify(Prefab.Get<UIToggle>(widget, "_rememberToggle").gameObject, "OnClick", null);
            // The submit arguments are read from the inputs filled above, giving
            // "anna/secret/True".
            widget.SubmitBtnClick();
            widget.ForgotPasswordBtnClick();
            widget.State = LoginWidgetStates.Reset;
            Prefab.Get<UIInput>(widget, "_mailInput").value = "anna@example.org";
            widget.ResetPasswordBtnClick();
            // Returning to Enter must bring back the first panel only: true, false, false.
            widget.State = LoginWidgetStates.Enter;

            Assert.Equal(new[] { true, false, false }, panels.Select(p => p.activeSelf));
            Assert.Equal(new[] { "play now", "login", "anna/secret/True", "forgot", "reset anna@example.org" }, events);
        }

        [Fact]
        public void MessageBoxCallsTheCallbackOfTheChosenButton()
        {
            var box = SystemMessageBox();
            var calls = new List<string>();

            // Each Show call gets its own pair of callbacks; only the one for the pressed button
            // may run.
            box.Show("Exit?", "Yes", () => calls.Add("ok"), "No", () => calls.Add("cancel"));
            Assert.Equal("Exit?", box.TtlText);
            box.CancelBtnClick();
            // The box is shown a second time after the cancel closed it, so it must be reusable.
            box.Show("Exit?", "Yes", () => calls.Add("ok"), "No", () => calls.Add("cancel"));
            box.OkBtnClick();

            // One callback per Show: cancel for the first, ok for the second, in that order.
            Assert.Equal(new[] { "cancel", "ok" }, calls);
            Assert.False(box.Active);
            // After the last answer the box must report itself inactive and its GameObject must be
            // switched off.
            Assert.False(box.gameObject.activeSelf);
        }

        [Fact]
        public void OneChoiceBoxWaitsForItsAnswerAndTheBackKeyAnswersOk()
        {
            var box = SystemMessageBox();
            bool answered = false;

            // CShow is run as a coroutine, and answered is set only by its completion callback.
            CoroutinesManager.Async(box.CShow("Update now", "OK"), () => answered = true);
            Frames(2);
            // With only an OK caption, the cancel button must stay hidden; the label's grandparent
            // is the "cancel" object built by SystemMessageBox.
            Assert.False(Prefab.Get<UILabel>(box, "_cnlTextLabel").transform.parent.parent.gameObject.activeSelf);
            Assert.False(answered);
            // The cancel handler is the back-key path here, and it is expected to answer the
            // one-choice box and end the coroutine.
            box.CancelBtnClick();
            Frames(1);

            Assert.True(answered);
        }

        [Fact]
        public void NavigationListsTheLessonTreeOpensACategoryAndAPackageAndRaisesTheLessonClick()
        {
            var widget = NavigationWidget();
            // Two categories: c1 holds package 101 with lessons 1 and 2, and c2 holds package 201
            // with lesson 3.
            var tree = new[] { Category("c1", "101", "1", "2"), Category("c2", "201", "3") };
            foreach (var category in tree)
            {
                // The tree is built level by level, as the lobby builds it: each category button
                // creates its package buttons, and each package button creates its lesson buttons.
                var categoryButton = widget.AddCategory(category);
                foreach (var package in category.Packages)
                {
                    var packageButton = categoryButton.AddPackage(package);
                    foreach (var lesson in package.Lessons) packageButton.AddLesson(lesson);
                }
            }
            MenuLessonViewController clicked = null;
            widget.OnLessonBtnClick += lesson => clicked = lesson;
            widget.Show();
            Frames(2);

            var rooms = widget.GetCategory("c1");
            // Lesson buttons must exist before the category is opened, keyed by lesson id in their
            // given order.
            Assert.Equal(new[] { "1", "2" }, rooms.GetPackageViewController("101").lessonsList.Select(l => l.lKey));
            rooms.CategoryBtnClick();
            Frames(2);
            // Opening c1 makes it current, hides the other category c2 and shows c1's packages
            // panel.
            Assert.Equal("c1", widget.currentCategory);
            Assert.False(widget.GetCategory("c2").gameObject.activeSelf);
            Assert.True(rooms.PackagesPanel.activeSelf);
            var beds = rooms.GetPackageViewController("101");
            // Opening package 101 inside the open category makes it current and shows its lessons
            // panel.
            beds.PackageBtnClick();
            Frames(3);
            Assert.Equal("101", widget.currentPackage);
            Assert.True(beds.LessonsPanel.activeSelf);
            // A lesson button's click must come out of the widget's OnLessonBtnClick carrying that
            // lesson's data.
            beds.GetLesson("2").LessonBtnClick();

            Assert.Equal("2", clicked.LessonData.Id);
        }

        [Fact]
        public void DashboardReportsTheAppliedDateRangeAndTheChosenPackage()
        {
            var dashboard = Prefab.Make<DashboardWidget>();
            var tab = new GameObject("summary");
            // The tab stands in for dashboard content that must hide while the dates selector is
            // open and come back after Apply.
            Prefab.Get<List<GameObject>>(dashboard, "_tabContentObjects").Add(tab);
            var changes = new List<string>();
            dashboard.OnDateRangeChange += (state, start, end) => changes.Add(state + " " + start.ToString("yyyy-MM-dd") + " " + end.ToString("yyyy-MM-dd"));
            dashboard.OnPackageChange += packageId => changes.Add("package " + packageId);
            var popup = dashboard.PackageSelector.Popup;
            // The popup's change notification is wired here by hand to the selector's
            // PopupValueChange, as the inspector would wire it.
            popup.onChange.Add(new EventDelegate(dashboard.PackageSelector, "PopupValueChange"));
            dashboard.Show();
            Frames(1);

            // Opening the dates selector hides the tab content.
            dashboard.DatesSelectorClick();
            Assert.False(tab.activeSelf);
            // Last 7 days with Apply reports LastWeek from today minus 6 to today in UTC, both
            // ends included: for a UTC today of the 15th, that is the 9th to the 15th.
            dashboard.DatesSelector.Last7DaysBtnClick();
            dashboard.DatesSelector.ApplyBtnClick();
            // Setup is expected to preselect "All courses" without raising a package change; only
            // the later pick of "Beds" reports package 101.
            dashboard.PackageSelector.Setup(new Dictionary<string, string> { { "Beds", "101" }, { "All courses", "0" } });
            Assert.Equal("All courses", popup.value);
            popup.value = "Beds";

            var today = DateTime.UtcNow.Date;
            Assert.Equal(new[] { "LastWeek " + today.AddDays(-6).ToString("yyyy-MM-dd") + " " + today.ToString("yyyy-MM-dd"), "package 101" }, changes);
            Assert.True(tab.activeSelf);
            // The dashboard must remember the applied filter state.
            Assert.Equal(DatesFilterState.LastWeek, dashboard.DatesFilter);
        }

        [Fact]
        public void CalendarRangeKeepsItsDaysInOrderAndOneDayAloneHasNoEnd()
        {
            // 42 day buttons give the calendar a grid of six weeks of seven days.
            var days = Enumerable.Range(0, 42).Select(i => Prefab.Make<DashboardCalendarButton>()).ToList();
            foreach (var day in days)
            {
                // Clicks on a day are delivered through the rim sprite, which needs a collider and
                // a UIButton.
                day.RimSprite.gameObject.AddComponent<BoxCollider>();
                day.RimSprite.gameObject.AddComponent<UIButton>();
            }
            var selector = Prefab.Make<DashboardDatesSelector>(s => Prefab.Get<List<DashboardCalendarButton>>(s, "_days").AddRange(days));
            var ranges = new List<string>();
            // An end of DateTime.MinValue means a range with no end and is written as "-".
            selector.OnDateRangeChange += (state, start, end) => ranges.Add(state + " " + start.Day + " " + (end == DateTime.MinValue ? "-" : end.Day.ToString()));
            // The first button holding a real date with the given day of month is clicked, so days
            // that fall in the neighbouring months are skipped.
            Action<int> click = dayOfMonth => UICamera.Notify(days.First(d => d.Date != DateTime.MinValue && d.Date.Day == dayOfMonth).gameObject, "OnClick", null);

            // The range starts as a custom range of today, and the selector then moves one month
            // back.
            selector.SetInitialCustomState(DateTime.UtcNow.Date, DateTime.UtcNow.Date);
            selector.PrevMonthBtnClick();
            click(20);
            // The clicks come in reverse order, 20 then 10, and the applied range must still run
            // from 10 to 20.
            click(10);
            selector.ApplyBtnClick();
            // RangeTo followed by a single day click gives a one-day range with no end: "Custom 10
            // -".
            selector.RangeToBtnClick();
            click(10);
            selector.ApplyBtnClick();

            Assert.Equal(new[] { "Custom 10 20", "Custom 10 -" }, ranges);
        }

        [Fact]
        public void StoreListsEveryProductButRefusesAPurchaseUnlessTheTestOffersIt()
        {
            var store = new GameObject("store").AddComponent<IAPManager>();
            var results = new List<string>();
            store.OnIAPStateChanged += (result, receipt) => results.Add(result + (receipt != null ? " with receipt" : ""));

            // The manager is expected to report itself initialized and the product available
            // before the store offers it, but with no price yet.
            Assert.True(store.IsInitialized);
            Assert.True(store.CheckIsAvailable("pkg.30d"));
            Assert.Null(store.GetPurchasePrice("pkg.30d"));
            // A purchase of a product the store does not offer must fail without a receipt.
            store.BuyProduct("pkg.30d");
            Frames(1);
            // Once offered, the price must come from the offer, and a purchase must succeed with a
            // receipt.
            PlatformStore.Offer("pkg.30d", "$9.99");
            try
            {
                Assert.Equal("$9.99", store.GetPurchasePrice("pkg.30d"));
                store.BuyProduct("pkg.30d");
                Frames(1);
            }
            finally
            {
                // The offer is withdrawn in finally so that a failed assertion still leaves the
                // store without it.
                PlatformStore.Withdraw("pkg.30d");
            }

            Assert.Equal(new[] { "Failed", "Success with receipt" }, results);
        }

        [Fact]
        public void VideoTaskPlaysTheCachedVideoAndFinishesWhenThePlayerCompletes()
        {
            // A 16-byte file under DataPath stands as the cached copy of the video, and CacheUrl
            // points at it.
            var cached = Path.Combine(DataPath, "beds.mp4");
            File.WriteAllBytes(cached, new byte[16]);
            var task = new VideoPlayMinigame
            {
                videoKey = "beds",
                video = new VideoDataResponse.VideoData { url = "/beds.mp4", CacheUrl = cached },
                subtitles = new SubtitlesModel { subs = new SubtitleModel[0] }
            };
            var finished = new List<bool>();
            task.OnVideoPlayFinished += (sender, isSuccess) => finished.Add(isSuccess);

            // Execute is expected to play the cached video to its end and report success once,
            // with no frames waited.
            task.Execute();

            Assert.Equal(new[] { true }, finished);
            Assert.False(task.IsRunning);
        }

        /// <summary>
        /// The system overlay as the program loads it, with the box's labels placed as in its prefab:
        /// the cancel label two levels under the cancel button.
        /// </summary>
        internal static AppMessageBoxWidget SystemMessageBox()
        {
            // The system overlay scene is registered under its name, created as a coroutine, and
            // given two frames before AppMessageBox is read.
            SceneManager.RegisterScene("UI-System", typeof(SystemUIScene));
            CoroutinesManager.Async(SystemUIScene.CreateInstance());
            Frames(2);
            var box = SystemUIScene.AppMessageBox;
            // The hierarchy is cancel, then background, then label, so the label's parent.parent
            // is the cancel button, which is what the one-choice test checks.
            var cancelButton = new GameObject("cancel");
            cancelButton.transform.parent = box.transform;
            var background = new GameObject("background");
            background.transform.parent = cancelButton.transform;
            var cancelLabel = new GameObject("label");
            cancelLabel.transform.parent = background.transform;
            Prefab.Set(box, "_cnlTextLabel", cancelLabel.AddComponent<UILabel>());
            Prefab.Set(box, "_ttlTextLabel", new GameObject("title").AddComponent<UILabel>());
            Prefab.Set(box, "_okTextLabel", new GameObject("ok").AddComponent<UILabel>());
            return box;
        }

        private static Category Category(string id, string packageId, params string[] lessonIds)
        {
            // Every lesson is free and implemented, so no lock applies to it; ids are kept and
            // names prefixed.
            var lessons = lessonIds.Select(l => new Lesson { Id = l, Name = "lesson" + l, IsFree = true, IsImplemented = true }).ToList();
            var package = new Package { Id = packageId, Name = "package" + packageId, Lessons = lessons };
            return new Category { Id = id, Name = "category" + id, Packages = new List<Package> { package } };
        }

        /// <summary>
        /// The lobby's navigation widget with its category, package and lesson button prefabs and
        /// the layout settings the scene gives it.
        /// </summary>
        private static LobbyNavigationWidget NavigationWidget()
        {
            // The lesson prefab goes into the package prefab, and the package prefab goes into the
            // category prefab, so each level can instantiate the next.
            var lessonButton = Prefab.Make<MenuLessonViewController>();
            var packageButton = Prefab.Make<MenuPackageViewController>();
            // The package and category buttons get colliders so that clicks can reach them.
            packageButton.gameObject.AddComponent<BoxCollider>();
            Prefab.Get<GameObject>(packageButton, "_lessonGridPref").AddComponent<UIGrid>();
            Prefab.Set(packageButton, "_lessonButtonPref", lessonButton.gameObject);
            var categoryButton = Prefab.Make<MenuCategoryViewController>();
            categoryButton.gameObject.AddComponent<BoxCollider>();
            Prefab.Get<GameObject>(categoryButton, "_packagesGridPrefab").AddComponent<UIGrid>();
            Prefab.Set(categoryButton, "_packageButtonPrefab", packageButton.gameObject);

            var widget = Prefab.Make<LobbyNavigationWidget>();
            Prefab.Set(widget, "_categoryBtnPrefab", categoryButton.gameObject);
            var lessonRoot = new GameObject("lessons");
            lessonRoot.AddComponent<UIScrollView>().verticalScrollBar = new GameObject("bar").AddComponent<UIProgressBar>();
            // Both lists show at most three entries, which the two-lesson, one-package tree stays
            // within.
            widget.settings = new NavigationWidgetSettings
            {
                packageRoot = new GameObject("packages"),
                packageGridTransform = new GameObject("package grid").transform,
                PackagesMaxCount = 3,
                lessonRoot = lessonRoot,
                lessonGridTransform = new GameObject("lesson grid").transform,
                LessonsMaxCount = 3,
                lessonBGRGrid = new GameObject("pages").AddComponent<UIGrid>().gameObject,
                playTween = new GameObject("tween").AddComponent<UIPlayTween>(),
            };
            return widget;
        }
    }
}
