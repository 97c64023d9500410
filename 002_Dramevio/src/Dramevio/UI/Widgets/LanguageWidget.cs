/*
 * A panel of language buttons that reports clicks through OnLanguageChange and highlights the
 * button matching CurrentLanguageCode. Button subscriptions are wired lazily, the first time
 * either Show runs or the language is set, and the _isInitialize flag stops them being added
 * twice. A click only raises the event; the highlight changes only when something assigns
 * CurrentLanguageCode.
 */
using Dramevio.Core;
using UnityEngine;
using Dramevio.Quests;
using AppNavigationService;

namespace Dramevio.UI.Widgets
{
    public class LanguageWidget : Widget
    {
        #region handlers
        public delegate void LanguageSettingsChange(LanguageCode language);
        #endregion

        #region event
        public event LanguageSettingsChange OnLanguageChange;
        #endregion

        #region fields

        private bool _isInitialize = false;
        [SerializeField]
        private LanguageButton[] _languageBtns;
        private LanguageCode _currentLanguageCode;

        #endregion

        #region properties

        public LanguageCode CurrentLanguageCode
        {
            get
            {
                return _currentLanguageCode;
            }

            set
            {
                // Assigning the value already held does nothing, so setting the enum's default
                // value before any other value will not refresh the highlights.
                if (_currentLanguageCode != value)
                {
                    SetLanguageActive(value);
                    _currentLanguageCode = value;
                }

            }
        }

        #endregion

        #region private methods
        
        private void Initialize()
        {
            foreach (var btn in _languageBtns)
            {
                btn.OnLangSwitcherClick += LanguageBtn_OnClick;
            }

            _isInitialize = true;
        }

        public override void Show()
        {
            if (!_isInitialize)
                Initialize();
            NGUITools.SetActive(gameObject, true);
        }

        public override void Hide()
        {
            NGUITools.SetActive(gameObject, false);
        }

        private void LanguageBtn_OnClick(LanguageCode language)
        {  
            if (OnLanguageChange != null)
                OnLanguageChange(language);
        }
        private void SetLanguageActive(LanguageCode lang)
        {
            if (!_isInitialize)
                Initialize();
            foreach (var btn in _languageBtns)
            {
                // Only the buttons whose lang equals the chosen code are highlighted; every other
                // button's highlight is turned off.
                btn.highLight.enabled = btn.lang == lang;
            }
        }
        #endregion
    }
}
