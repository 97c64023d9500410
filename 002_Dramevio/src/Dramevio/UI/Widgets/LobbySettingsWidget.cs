using System;
using Dramevio.UI.View;
using UnityEngine;

namespace Dramevio.UI.Widgets
{
    /// <summary>
    /// The lobby settings page: sound and music rows, the video choices, the language buttons and
    /// the about texts, in Audio, Video and About tabs. Setup shows a view without reporting it; each
    /// change the user makes is reported once as an updated copy of the view.
    /// </summary>
    public class LobbySettingsWidget : Widget
    {
        public delegate void ClickEvent();
        public delegate void SliderChangeEvent(float value);
        public delegate void SettingsViewChange(SettingsWidgetView view);

        public event SettingsViewChange OnSettingsViewChange;

        [SerializeField] private AudioSettingsView _sfxView;
        [SerializeField] private AudioSettingsView _musicView;
        [SerializeField] private VideoSettingsView _videoView;
        [SerializeField] private LanguageWidget _languageWidget;
        [SerializeField] private AboutSettingsView _aboutView;

        [SerializeField] private SettingsTabButton[] _tabButtons;
        [SerializeField] private GameObject _audioTab;
        [SerializeField] private GameObject _videoTab;
        [SerializeField] private GameObject _aboutTab;

        private SettingsWidgetView _view;
        private SettingTabsType _currentTab = SettingTabsType.Audio;

        /// <summary>
        /// True while Setup writes the controls, whose change callbacks then report nothing.
        /// </summary>
        private bool _isSettingUp;

        private void Awake()
        {
            _sfxView.OnControlBtnClick += () => Change(v => v.sfxEnabled = !v.sfxEnabled);
            _sfxView.OnSliderValueChange += value => Change(v => v.sfxVolume = value);
            _musicView.OnControlBtnClick += () => Change(v => v.musicEnabled = !v.musicEnabled);
            _musicView.OnSliderValueChange += value => Change(v => v.musicVolume = value);
            _videoView.OnVideoSettingsChange += settings => Change(v =>
            {
                v.preLoadVideo = settings.preload;
                v.videoQuality = settings.quality;
            });
            _languageWidget.OnLanguageChange += language => Change(v => v.language = language);

            foreach (var tab in _tabButtons)
            {
                tab.OnSettingsTabButtonClick += tabButton => SelectTab(tabButton.tabType);
            }
        }

        public void Setup(SettingsWidgetView view)
        {
            _view = Copy(view);
            _isSettingUp = true;

            _sfxView.SetActive(view.sfxEnabled);
            _sfxView.SliderValue = view.sfxVolume;
            _musicView.SetActive(view.musicEnabled);
            _musicView.SliderValue = view.musicVolume;
            _videoView.Setup(view.preLoadVideo, view.videoQuality);
            _languageWidget.CurrentLanguageCode = view.language;
            _aboutView.Spid = view.spid;
            _aboutView.Version = view.appVersion;

            _isSettingUp = false;
        }

        public override void Show()
        {
            base.Show();
            _languageWidget.Show();
            SelectTab(_currentTab);
        }

        /// <summary>
        /// Shows the panel of the tab and highlights its button.
        /// </summary>
        private void SelectTab(SettingTabsType tabType)
        {
            _currentTab = tabType;
            NGUITools.SetActive(_audioTab, tabType == SettingTabsType.Audio);
            NGUITools.SetActive(_videoTab, tabType == SettingTabsType.Video);
            NGUITools.SetActive(_aboutTab, tabType == SettingTabsType.About);

            foreach (var tab in _tabButtons)
            {
                tab.SetActive(tab.tabType == tabType);
            }
        }

        /// <summary>
        /// Applies the edit to a copy of the shown view. A copy that differs is shown and reported;
        /// an edit that changes nothing, or one made by Setup itself, is not.
        /// </summary>
        private void Change(Action<SettingsWidgetView> edit)
        {
            if (_isSettingUp || _view == null)
            {
                return;
            }

            var view = Copy(_view);
            edit(view);
            if (IsSame(view, _view))
            {
                return;
            }

            Setup(view);
            if (OnSettingsViewChange != null)
            {
                OnSettingsViewChange(Copy(view));
            }
        }

        private static SettingsWidgetView Copy(SettingsWidgetView v)
        {
            return new SettingsWidgetView(v.sfxEnabled, v.sfxVolume, v.musicEnabled, v.musicVolume, v.preLoadVideo,
                v.videoQuality, v.language, v.spid, v.appVersion);
        }

        private static bool IsSame(SettingsWidgetView a, SettingsWidgetView b)
        {
            return a.sfxEnabled == b.sfxEnabled && a.sfxVolume == b.sfxVolume
                && a.musicEnabled == b.musicEnabled && a.musicVolume == b.musicVolume
                && a.preLoadVideo == b.preLoadVideo && a.videoQuality == b.videoQuality
                && a.language == b.language;
        }
    }
}
