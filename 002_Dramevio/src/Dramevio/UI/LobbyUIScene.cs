/*
 * Runs the lobby screen. It holds the lobby's widgets, shows or hides them according to a
 * LobbyStates value, and passes user actions outward as events. OnStart connects the HUD,
 * navigation and dashboard widget events to private handlers and creates the description label's
 * localization binding, so it must run before any state change that sets the label resource. The
 * profile, feedback and settings buttons set State directly, and back goes through
 * SetPreviousState. Gallery, logout, cache, sync, feedback-submit and dashboard actions, and
 * dashboard filter changes, are only re-raised as events for outside subscribers.
 */
using System.Collections;

using UnityEngine;

using Dramevio.Common.IOC;
using Dramevio.Common.Media;

using Dramevio.Configs;
using Dramevio.Configs.Global;

using Dramevio.Content.Core;
using Dramevio.Content.Video;
using Dramevio.Common.Resources;

using Dramevio.UI.Widgets;
using Dramevio.UI.Popups;
using Dramevio.UI.Screens;
using Dramevio.UI.SceneController;

using Dramevio.ViewControllers.ListViewController.Controllers;
using Dramevio.ViewControllers.ListViewController.ViewModels;

using Dramevio.UI.Dashboard;

using System;
using Dramevio.UI.Popups.ShareAppWithFriend;

namespace Dramevio.UI
{
    public class LobbyUIScene : HKAppScene
    {
        private const string _SCENE_NAME = "UI-Lobby";
        /// <summary>
        /// The name is static, so it can be read without an instance of the scene.
        /// </summary>
        public static string UnitySceneName { get { return _SCENE_NAME; } }

        #region Events

        /// <summary>
        /// Each event below is raised only when it has at least one subscriber. With none, the
        /// click or change is dropped silently.
        /// </summary>
        public event SystemUIScene.ClickEvent OnVideoGalleryClick;
        public event SystemUIScene.ClickEvent OnLogoutClick;
        public event SystemUIScene.ClickEvent OnClearCacheClick;
        public event SystemUIScene.ClickEvent OnSyncBtnClick;
        public event SystemUIScene.ClickEvent OnSubmitFeedbackClick;
        public event SystemUIScene.ClickEvent OnDashboardClick;
        public event DashboardWidget.StringValueChange OnDashboardFeaturesChange;
        public event DashboardWidget.StringValueChange OnDashboardPackageChange;
        public event DashboardWidget.DateRangeChange OnDashboardDateRangeChange;


        #endregion

        #region Fields

        [SerializeField]
        private LobbyHUDWidget _hudWidget;

        [SerializeField]
        private VideoGalleryWidget _galleryWidget;

        [SerializeField]
        private LobbyProfileWidget _profileWidget;

        [SerializeField]
        private LobbySettingsWidget _settingsWidget;

        [SerializeField]
        private LobbyNavigationWidget _navigationWidget;

        [SerializeField]
        private LobbyFeedbackWidget _feedbackWidget;

        [SerializeField]
        private DashboardWidget _dashboardWidget;

        [SerializeField]
        private UILabel descriptionLabel;

        /// <summary>
        /// Binds descriptionLabel's text to a localization resource. It stays null until OnStart
        /// creates it.
        /// </summary>
        private LocalizationBinding _rb;

        /// <summary>
        /// Starts as None, the enum's first value, until State is first assigned.
        /// </summary>
        private LobbyStates _state;

        #endregion

        #region Properties

        public LobbyStates State
        {
            get { return _state; }
            // Assigning the current value does nothing. For a new value, SetState runs before
            // _state is updated, so _state still holds the old state while the widgets switch.
            set
            {
                if (_state != value)
                {
                    SetState(value);
                    _state = value;
                }
            }
        }

        public LobbyHUDWidget HudWidget { get { return _hudWidget; } }

        public LobbyProfileWidget ProfileWidget { get { return _profileWidget; } }

        public LobbyFeedbackWidget FeedbackWidget { get { return _feedbackWidget; } }

        public LobbySettingsWidget SettingsWidget { get { return _settingsWidget; } }

        public LobbyNavigationWidget NavigationWidget { get { return _navigationWidget; } }

        public VideoGalleryWidget VideoGallery { get { return _galleryWidget; } }

        public DashboardWidget Dashboard { get { return _dashboardWidget; } }

        #endregion

        #region Callbacks

        /// <summary>
        /// The handlers are added here and never removed, so running OnStart twice would subscribe
        /// each handler twice. The binding starts on resource "lgn-mnmn", the same resource the
        /// Navigation state uses.
        /// </summary>
        public override IEnumerator OnStart()
        {
            _hudWidget.OnGalleryBtnClick += HudWidget_OnOnGalleryBtnClick;
            _hudWidget.OnProfileBtnClick += HudWidget_OnProfileBtnClick;
            _hudWidget.OnFeedbackBtnClick += HudWidget_OnFeedbackBtnClick;
            _hudWidget.OnSettingsBtnClick += HudWidget_OnSettingsBtnClick;
            _hudWidget.OnBackBtnClick += HudWidget_OnBackBtnClick;
            _navigationWidget.OnCategoryBtnClick += NavigationWidget_OnCategoryBtnClick;

            _dashboardWidget.OnFeaturesChange += Dashboard_OnFeaturesChange;
            _dashboardWidget.OnPackageChange += Dashboard_OnPackageChange;
            _dashboardWidget.OnDateRangeChange += Dashboard_OnDateRangeChange;
            // SetState later swaps only the resource on this binding, so the binding must exist
            // first.
            _rb = LocalizationBinding.CreateBinding(descriptionLabel, "text", "lgn-mnmn");
            _rb.UpdateBinding();

            yield break;
        }

        private void Dashboard_OnFeaturesChange(string newValue)
        {
            if (OnDashboardFeaturesChange != null)
            {
                OnDashboardFeaturesChange(newValue);
            }
        }

        private void Dashboard_OnPackageChange(string newValue)
        {
            if (OnDashboardPackageChange != null)
            {
                OnDashboardPackageChange(newValue);
            }
        }

        /// <summary>
        /// Passes the filter state and both dates through unchanged.
        /// </summary>
        private void Dashboard_OnDateRangeChange(DatesFilterState state, DateTime startDate, DateTime endDate)
        {
            if (OnDashboardDateRangeChange != null)
            {
                OnDashboardDateRangeChange(state, startDate, endDate);
            }
        }

        #endregion

        #region Controlling widgets

        private void SetNavigationActive(bool state)
        {
            SetLobbyWidgetActive(_navigationWidget, state);
        }

        /// <summary>
        /// Calls Show when state is true and Hide when it is false, the same as
        /// SetLobbyWidgetActive but on the gallery widget.
        /// </summary>
        private void SetGalleryActive(bool state)
        {
            if (state)
                _galleryWidget.Show();
            else
                _galleryWidget.Hide();
        }

        private void SetProfileActive(bool state)
        {
            SetLobbyWidgetActive(_profileWidget, state);
        }

        private void SetSettingsActive(bool state)
        {
            SetLobbyWidgetActive(_settingsWidget, state);
        }

        private void SetLobbyWidgetActive(Widget widget, bool state)
        {
            if (state)
                widget.Show();
            else
                widget.Hide();
        }

        /// <summary>
        /// Unlike profile, feedback and settings, the gallery button does not change State here. It
        /// only notifies subscribers.
        /// </summary>
        private void HudWidget_OnOnGalleryBtnClick()
        {
            if (OnVideoGalleryClick != null)
                OnVideoGalleryClick();
        }

        private void HudWidget_OnProfileBtnClick()
        {
            State = LobbyStates.Profile;
        }

        private void HudWidget_OnFeedbackBtnClick()
        {
            State = LobbyStates.Feedback;
        }

        private void HudWidget_OnSettingsBtnClick()
        {
            State = LobbyStates.Settings;
        }

        /// <summary>
        /// Moves back by exactly one level, as SetPreviousState works out from the current state.
        /// </summary>
        private void HudWidget_OnBackBtnClick()
        {
            SetPreviousState();
        }

        /// <summary>
        /// The category argument is unused. The back button is enabled only while the navigation
        /// widget has a non-empty current category.
        /// </summary>
        private void NavigationWidget_OnCategoryBtnClick(MenuCategoryViewController category)
        {
            _hudWidget.SetBackBtnEnabled(!string.IsNullOrEmpty(_navigationWidget.currentCategory));
        }
        #endregion

        /// <summary>
        /// At most one of the six panels is left visible per state, except in Dashboard. Every call
        /// first closes the dashboard features popup and shows the description label, and only
        /// Dashboard reverses both.
        /// </summary>
        private void SetState(LobbyStates state)
        {
            _dashboardWidget.FeaturesPopup.SetActive(false);
            descriptionLabel.gameObject.SetActive(true);
            switch (state)
            {
                case LobbyStates.Gallery:
                    // Each panel state sets the label resource and the HUD mode, then shows its
                    // own panel and hides the other five.
                    _rb.resource = "sltr-gllr";
                    _hudWidget.State = LobbyHUDWidget.LobbyHUDStates.Gallery;
                    _navigationWidget.Hide();
                    _galleryWidget.Show();
                    _dashboardWidget.Hide();
                    _profileWidget.Hide();
                    _settingsWidget.Hide();
                    _feedbackWidget.Hide();
                    break;
                case LobbyStates.Profile:
                    _rb.resource = "prflHdr";
                    _hudWidget.State = LobbyHUDWidget.LobbyHUDStates.Profile;
                    _navigationWidget.Hide();
                    _galleryWidget.Hide();
                    _dashboardWidget.Hide();
                    _profileWidget.Show();
                    _settingsWidget.Hide();
                    _feedbackWidget.Hide();
                    break;
                case LobbyStates.Feedback:
                    _rb.resource = "Feedback";
                    _hudWidget.State = LobbyHUDWidget.LobbyHUDStates.Feedback;
                    _navigationWidget.Hide();
                    _galleryWidget.Hide();
                    _dashboardWidget.Hide();
                    _profileWidget.Hide();
                    _settingsWidget.Hide();
                    _feedbackWidget.Show();
                    break;
                case LobbyStates.Settings:
                    _rb.resource = "lgn-sttg";
                    _hudWidget.State = LobbyHUDWidget.LobbyHUDStates.Settings;
                    _navigationWidget.Hide();
                    _galleryWidget.Hide();
                    _dashboardWidget.Hide();
                    _profileWidget.Hide();
                    _settingsWidget.Show();
                    _feedbackWidget.Hide();
                    break;
                case LobbyStates.Navigation:
                    _hudWidget.State = LobbyHUDWidget.LobbyHUDStates.None;
                    // Computed on entry, so returning to navigation restores the back button to
                    // match the category already open.
                    _hudWidget.SetBackBtnEnabled(!string.IsNullOrEmpty(_navigationWidget.currentCategory));
                    _rb.resource = "lgn-mnmn";
                    _navigationWidget.Show();
                    _galleryWidget.Hide();
                    _dashboardWidget.Hide();
                    _profileWidget.Hide();
                    _settingsWidget.Hide();
                    _feedbackWidget.Hide();
                    break;
                // Only the profile panel is hidden and the dashboard shown. Other panels keep
                // their current visibility, and _rb and the HUD mode are left unchanged.
                case LobbyStates.Dashboard:                    
                    descriptionLabel.gameObject.SetActive(false);
                    _dashboardWidget.FeaturesPopup.SetActive(true);
                    _profileWidget.Hide();
                    _dashboardWidget.Show();
                    break;
                // None and any other value reach here. Only a warning is logged and the widgets
                // stay as they were, but the setter still stores the value in _state.
                default:
                    Debug.LogWarning("Lobby can't be in " + state + " state");
                    break;
            }
        }

        /// <summary>
        /// Maps Gallery, Profile, Settings and Feedback to Navigation, and Dashboard to Profile.
        /// The checks run in sequence against _state, which may change partway, but their order
        /// means one call takes only one step. For example, Dashboard becomes Profile at the last
        /// check, and Profile becomes Navigation, which later checks do not match.
        /// </summary>
        public void SetPreviousState()
        {
            // In Navigation the lobby state stays the same and the navigation widget steps back
            // within its own categories. This check comes first, so a state just changed to
            // Navigation does not also trigger it.
            if (_state == LobbyStates.Navigation)
            {
                _navigationWidget.SetPreviosState();
            }

            if (_state == LobbyStates.Gallery)
            {
                State = LobbyStates.Navigation;
            }
            if (_state == LobbyStates.Profile)
            {
                State = LobbyStates.Navigation;
            }
            if (_state == LobbyStates.Settings)
            {
                State = LobbyStates.Navigation;
            }
            if (_state == LobbyStates.Feedback)
            {
                State = LobbyStates.Navigation;
            }
            if (_state == LobbyStates.Dashboard)
            {
                State = LobbyStates.Profile;
            }
        }

        /// <summary>
        /// This method and the next four only re-raise their events, so the actions happen in the
        /// subscribers.
        /// </summary>
        public void RestorePurchaseBtn_OnClick()
        {
            if (OnSyncBtnClick != null)
            {
                OnSyncBtnClick();
            }
        }

        public void ClearCache_OnClick()
        {
            if (OnClearCacheClick != null)
            {
                OnClearCacheClick();
            }
        }

        public void LogoutBtn_OnClick()
        {
            if (OnLogoutClick != null)
            {
                OnLogoutClick();
            }
        }

        public void FeedbackBtn_OnClick()
        {
            if (OnSubmitFeedbackClick != null)
            {
                OnSubmitFeedbackClick();
            }
        }

        /// <summary>
        /// None is the default value, and SetState has no case for it.
        /// </summary>
        public enum LobbyStates
        {
            None,
            Navigation,
            Gallery,
            Settings,
            Profile,
            Dashboard,
            Feedback
        }

        public void DashboardBtn_Click()
        {
            if (OnDashboardClick != null)
            {
                OnDashboardClick();
            }
        }


    }
}
