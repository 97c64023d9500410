/*
 * Coordinates the login screens. Awake fetches the welcome, enter, register and reset-password
 * widget singletons. The manager then swaps screens by hiding one and showing the next, copying
 * each screen's description into one shared label. Each Show method subscribes that screen's
 * handlers and the matching Hide removes them, so each Show must be paired with its Hide. Submit
 * clicks are forwarded outward as OnLoginClick and OnResetPasswordClick, and play-now is forwarded
 * as OnPlayNowClick.
 */
using System;
using UnityEngine;
using Dramevio.Common;

namespace Dramevio.UI
{
    using Dramevio.Common.Localization;
    using Dramevio.LoaderControl;
    using Dramevio.UI.View;
    using Dramevio.UI.Widgets;

    public class LoginManager : UnitySingleton<LoginManager>
    {
        public event EventHandler OnPlayNowClick;
        public event EventHandler<LoginEventArgs> OnLoginClick;
        public event EventHandler<ResetPassEventArgs> OnResetPasswordClick;

        #region SERIALIZATION

        public EnterWidget enterScr;
        public LanguageWidget langScr;

        /// <summary>
        /// This backs Language. Setting the property also pushes the code to the language widget so
        /// its selection matches.
        /// </summary>
        private LanguageCode _language;

        [SerializeField] private GameObject _backBtn;
        [SerializeField] private UILabel _description;

        #endregion

        #region Properties

        public LanguageCode Language
        {
            get { return _language; }
            set
            {
                _language = value;
                langScr.CurrentLanguageCode = Language;
            }
        }

        #endregion  

        #region Components 
        private WelcomeWidget _welcomeScr;
        private RegisterWidget _registerScr;
        private ResetPasswordWidget _resetScr;
        #endregion

        /// <summary>
        /// Widget instances are looked up here, before any screen switch reads them. The manager
        /// starts on the welcome screen with the back button hidden.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            _welcomeScr = WelcomeWidget.Instance;
            enterScr = EnterWidget.Instance;
            // This forwarder is attached once and never removed, unlike the handlers added in
            // ShowEnterScreen. Logins are therefore forwarded whichever screen is showing.
            enterScr.OnSubmitClick += enterScr_OnSubmitClick;
            _registerScr = RegisterWidget.Instance;
            _resetScr = ResetPasswordWidget.Instance;
            _resetScr.OnResetPassClick += resetScr_OnSubmitClick;

            HideBackBtn();

            ShowWelcomeScreen();
        }

        // From ResetPasswordWidget
        private void resetScr_OnSubmitClick(object sender, ResetPassEventArgs e)
        {
            if (OnResetPasswordClick != null)
            {
                // The event is raised again with a fresh ResetPassEventArgs built from just the
                // mail field.
                OnResetPasswordClick(sender, new ResetPassEventArgs(e.mail));
            }
        }

        private void enterScr_OnSubmitClick(object sender, LoginEventArgs e)
        {
            if (OnLoginClick != null)
            {
                OnLoginClick(sender, e);
            }
        }

        #region Screens
        /// <summary>
        /// Every call adds another subscription to the welcome and language events. Calling it
        /// twice without HideWelcomeScreen in between would make each click run its handler twice.
        /// </summary>
        public void ShowWelcomeScreen()
        {
            _description.text = _welcomeScr.Description;
            _welcomeScr.Show();
            langScr.Show();
            
            _welcomeScr.OnLoginClick += WelcomeScr_OnLoginClick;
            _welcomeScr.OnPlayNowClick += WelcomeScr_OnPlayNowClick;
            langScr.OnLanguageChange += LangScr_OnLanguageChange;

            langScr.CurrentLanguageCode = Language;
        }
        public void HideWelcomeScreen()
        {
            // The shared label is cleared, so the next Show must set its own description.
            _description.text = string.Empty;

            _welcomeScr.OnLoginClick -= WelcomeScr_OnLoginClick;
            _welcomeScr.OnPlayNowClick -= WelcomeScr_OnPlayNowClick;
            langScr.OnLanguageChange -= LangScr_OnLanguageChange;

            langScr.Hide();
            _welcomeScr.Hide();
        }

        //===================================
        public void ShowEnterScreen()
        {
            _description.text = enterScr.Description;
            enterScr.Show();

            enterScr.OnSubmitClick += EnterScr_OnSubmitClick;
            enterScr.OnResetPassClick += EnterScr_OnResetPassClick;
        }
        public void HideEnterScreen()
        {
            _description.text = string.Empty;

            enterScr.OnSubmitClick -= EnterScr_OnSubmitClick;
            enterScr.OnResetPassClick -= EnterScr_OnResetPassClick;

            enterScr.Hide();
        }

        //===================================
        public void ShowRegisterScreen()
        {
            // The register screen has no handlers to attach, so showing it only updates the label
            // and the root.
            _description.text = _registerScr.Description;
            _registerScr.Show();
        }
        public void HideRegisterScreen()
        {
            _description.text = string.Empty;
            _registerScr.Hide();
        }

        //===================================
        public void ShowResetPassScreen()
        {
            _description.text = _resetScr.Description;
            
            _resetScr.Show();

            _resetScr.OnResetPassClick += resetScr_OnResetPassClick;
        }
        public void HideResetPassScreen()
        {
            _description.text = string.Empty;

            _resetScr.OnResetPassClick -= resetScr_OnResetPassClick;
            _resetScr.Hide();
        }

        //===================================
        public void HideAll()
        {
            HideWelcomeScreen();
            HideEnterScreen();
            _registerScr.Hide();
            HideResetPassScreen();
        }
        #endregion

        #region IU controlls
        public void ShowBackBtn()
        {
            _backBtn.SetActive(true);
        }
        public void HideBackBtn()
        {
            _backBtn.SetActive(false);
        }

        #endregion

        #region Event handlers
        /// <summary>
        /// This hides both screens that can sit behind the back button before it returns to the
        /// welcome screen. It works the same whether the user came from the enter screen or the
        /// reset screen.
        /// </summary>
        public void OnBackClick()
        {
            HideResetPassScreen();
            HideEnterScreen();
            ShowWelcomeScreen();

            NGUITools.SetActive(_backBtn, false);
        }

        private void WelcomeScr_OnLoginClick(object sender, EventArgs e)
        {
            HideWelcomeScreen();
            ShowBackBtn();
            ShowEnterScreen();
        }

        private void WelcomeScr_OnPlayNowClick(object sender, EventArgs e)
        {
            if (OnPlayNowClick != null)
            {
                // The event is raised with a null sender and null args, so subscribers must not
                // read either.
                OnPlayNowClick(null, null);
            }
        }
        private void LangScr_OnLanguageChange(LanguageCode newLanguage)
        {
            Language = newLanguage;
        }

        /// <summary>
        /// This runs in addition to the forwarder attached in Awake, and only while the enter
        /// screen is shown. It only logs.
        /// </summary>
        private void EnterScr_OnSubmitClick(object sender, LoginEventArgs e)
        {
            Debug.Log(e.Login + " " + e.IsRemember);
        }
        
        private void EnterScr_OnResetPassClick(object sender, EventArgs e)
        {
            HideEnterScreen();
            ShowResetPassScreen();
        }

        /// <summary>
        /// This only logs the address. Forwarding is done by the handler attached in Awake.
        /// </summary>
        private void resetScr_OnResetPassClick(object sender, ResetPassEventArgs e)
        {
            Debug.Log(e.mail);
        }
        #endregion
    }
}
