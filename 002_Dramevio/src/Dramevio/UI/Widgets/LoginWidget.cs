using System;
using UnityEngine;

namespace Dramevio.UI.Widgets
{
    /// <summary>
    /// The login screen's widget, one panel per state. Its button handlers, wired in the scene,
    /// raise the choice or the typed values; switching panels is up to the owner through State.
    /// </summary>
    public class LoginWidget : Widget
    {
        public event Action OnLoginClick;
        public event Action OnPlayNowClick;
        public event Action OnLoginResetClick;
        public event EventHandler<LoginEventArgs> OnSubmitClick;
        public event EventHandler<ResetPassEventArgs> OnResetPasswordClick;

        [SerializeField] private GameObject _enterPanel;
        [SerializeField] private GameObject _loginPanel;
        [SerializeField] private GameObject _resetPanel;

        [SerializeField] private UIInput _loginInput;
        [SerializeField] private UIInput _passwordInput;
        [SerializeField] private UIToggle _rememberToggle;
        [SerializeField] private UIInput _mailInput;

        private LoginWidgetStates _state;

        /// <summary>
        /// Shows the widget with only the panel of the state.
        /// </summary>
        public LoginWidgetStates State
        {
            get { return _state; }
            set
            {
                _state = value;
                Show();
                NGUITools.SetActive(_enterPanel, value == LoginWidgetStates.Enter);
                NGUITools.SetActive(_loginPanel, value == LoginWidgetStates.Login);
                NGUITools.SetActive(_resetPanel, value == LoginWidgetStates.Reset);
            }
        }

        public bool isInputInFocus
        {
            get { return _loginInput.isSelected || _passwordInput.isSelected || _mailInput.isSelected; }
        }

        public void UnfocusAllInputs()
        {
            _loginInput.isSelected = false;
            _passwordInput.isSelected = false;
            _mailInput.isSelected = false;
        }

        public void LoginBtnClick()
        {
            if (OnLoginClick != null)
            {
                OnLoginClick();
            }
        }

        public void PlayNowBtnClick()
        {
            if (OnPlayNowClick != null)
            {
                OnPlayNowClick();
            }
        }

        public void ForgotPasswordBtnClick()
        {
            if (OnLoginResetClick != null)
            {
                OnLoginResetClick();
            }
        }

        /// <summary>
        /// Sends the login form's values as they are at the click.
        /// </summary>
        public void SubmitBtnClick()
        {
            if (OnSubmitClick != null)
            {
                OnSubmitClick(this, new LoginEventArgs(_loginInput.value, _passwordInput.value, _rememberToggle.value));
            }
        }

        public void ResetPasswordBtnClick()
        {
            if (OnResetPasswordClick != null)
            {
                OnResetPasswordClick(this, new ResetPassEventArgs(_mailInput.value));
            }
        }
    }
}
