/*
 * Controller for the login screen. Initialize subscribes to the login and language widgets and
 * enters the Welcome state. Widget clicks either move between the Welcome, Login and ResetPassword
 * states or are raised again as this scene's own events. Each change made through _State sets up
 * the widgets, back button and description text, and pushes the new state onto a history list that
 * GoBackLoginCommand pops to step back. Initialize must run before any state change because it
 * creates that list.
 */
using Dramevio.Common.Localization;
using Dramevio.Common.Resources;
using Dramevio.Common.Singleton;
using System.Collections;
using System.Collections.Generic;
using Dramevio.UI.Widgets;
using UnityEngine;


public class LoginUIScene : HKAppScene
{
    private const string _SCENE_NAME = "UI-Login";

    [SerializeField]
    private GameObject _logo;
    [SerializeField]
    private GameObject _backBtn;
    [SerializeField]
    private LocalizationBinding _descriptionLabelBinding;

    public LanguageWidget languageWidget;
    public string loginDescriptionKey;
    public LoginWidget loginWidget;
    public string resetDescriptionKey;
    public string welcomeDescriptionKey;
    private UILoginSceneStates _currentState;
    private LanguageCode _language;
    private List<UILoginSceneStates> _statesStack;

    public event System.EventHandler OnPlayNowClick;

    public event System.EventHandler<LoginEventArgs> OnLoginClick;

    public event System.EventHandler<ResetPassEventArgs> OnResetPasswordClick;

    public event LanguageWidget.LanguageSettingsChange OnLanguageChange;

    public static string UnitySceneName { get { return _SCENE_NAME; } }

    /// <summary>
    /// Setting a different state applies it and records it in the history; setting the current
    /// state again is ignored, so the same state is never pushed twice in a row.
    /// </summary>
    private UILoginSceneStates _State
    {
        get { return _currentState; }
        set
        {
            if (value != _currentState)
            {
                SetState(value);
                _statesStack.Add(value);
            }
        }
    }
    public LanguageCode Language
    {
        get { return _language; }
        set
        {
            _language = value;

            // Keeps the selection shown in the language widget in step with the stored code.
            languageWidget.CurrentLanguageCode = Language;
        }
    }

    public IEnumerator Initialize()
    {
        loginWidget.OnLoginClick += LoginWidget_OnLoginClick;
        loginWidget.OnPlayNowClick += LoginWidget_OnPlayNowClick;
        loginWidget.OnSubmitClick += LoginWidget_OnSubmitClick;
        loginWidget.OnLoginResetClick += LoginWidget_OnLoginResetClick;
        loginWidget.OnResetPasswordClick += LoginWidget_OnResetPasswordClick;
        languageWidget.OnLanguageChange += LanguageWidget_OnLanguageChange;
        _statesStack = new List<UILoginSceneStates>();

        _State = UILoginSceneStates.Welcome;
        yield return null;
    }

    /// <summary>
    /// Sets up a state's layout without touching the history, so GoBackLoginCommand can use it to
    /// restore an earlier state. Idle hides both widgets, and only Login and ResetPassword show the
    /// back button in place of the logo.
    /// </summary>
    private void SetState(UILoginSceneStates newState)
    {
        switch (newState)
        {
            case UILoginSceneStates.Idle:
                SetBackBtnActive(false);
                loginWidget.Hide();
                languageWidget.Hide();
                break;
            case UILoginSceneStates.Welcome:
                SetBackBtnActive(false);
                loginWidget.State = LoginWidgetStates.Enter;
                languageWidget.Show();
                _descriptionLabelBinding.resourceKey = welcomeDescriptionKey;
                break;
            case UILoginSceneStates.Login:
                SetBackBtnActive(true);
                loginWidget.State = LoginWidgetStates.Login;
                languageWidget.Hide();
                _descriptionLabelBinding.resourceKey = loginDescriptionKey;
                break;
            case UILoginSceneStates.ResetPassword:
                SetBackBtnActive(true);
                loginWidget.State = LoginWidgetStates.Reset;
                languageWidget.Hide();
                _descriptionLabelBinding.resourceKey = resetDescriptionKey;
                break;
            default:
                Debug.LogError("Unpredictable UILoginScene state");
                break;
        }

        // Refreshes the label after resourceKey changes; it also runs for an unknown state, where
        // the previous key is kept.
        _descriptionLabelBinding.UpdateBinding();

        _currentState = newState;
    }

    #region Login events

    private void LoginWidget_OnLoginClick()
    {
        _State = UILoginSceneStates.Login;
    }

    private void LoginWidget_OnPlayNowClick()
    {
        // Raised with a null sender and null args, so handlers must not depend on either.
        if (OnPlayNowClick != null) OnPlayNowClick(null, null);
    }

    private void LoginWidget_OnSubmitClick(object sender, LoginEventArgs e)
    {
        if (OnLoginClick != null)
            OnLoginClick(sender, e);
    }

    private void LoginWidget_OnLoginResetClick()
    {
        _State = UILoginSceneStates.ResetPassword;
    }

    private void LoginWidget_OnResetPasswordClick(object sender, ResetPassEventArgs e)
    {
        if (OnResetPasswordClick != null)
            OnResetPasswordClick(sender, new ResetPassEventArgs(e.mail));
    }

    private void LanguageWidget_OnLanguageChange(LanguageCode newLanguage)
    {
        Language = newLanguage;

        if (OnLanguageChange != null)
            OnLanguageChange(newLanguage);
    }

    #endregion Login events

    /// <summary>
    /// The back button and the logo are never shown together: turning one on turns the other off.
    /// </summary>
    public void SetBackBtnActive(bool state)
    {
        _backBtn.SetActive(state);
        _logo.SetActive(!state);
    }

    public void OnBackClick()
    {
        GoBackLoginCommand();
    }

    public void GoBackLoginCommand()
    {
        // If a text field has focus, Back only removes that focus; the next press navigates.
        if (loginWidget.isInputInFocus)
            loginWidget.UnfocusAllInputs();
        else if (_statesStack.Count > 1)
        {
            // Example: with history [Welcome, Login, ResetPassword], Login is applied and
            // ResetPassword is removed. SetState bypasses the _State setter, so nothing new is
            // pushed.
            SetState(_statesStack[_statesStack.Count - 2]);
            _statesStack.Remove(_statesStack[_statesStack.Count - 1]);
        }
        else
        {
            // With no earlier state left, a message box offers to quit the application; Cancel has
            // no callback.
            System.Action okBtn = Application.Quit;
            SystemUIScene.AppMessageBox.Show(CommonLocalization.ExitFromApp, CommonLocalization.Ok, okBtn, CommonLocalization.Cancel, null);
        }
    }
}
