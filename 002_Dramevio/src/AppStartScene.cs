/*
 * Runs the startup scene: it sets up HTTP and shared strings, then either sends a ready user
 * straight to the lobby or loads the login UI and hooks its four events here. Login, anonymous
 * play and registration each show the spinner and run a request through DataLoadingController with
 * RetryCancel. Their callbacks all end in LoginSuccess, which stores the session and navigates, or
 * reports an error. A failed anonymous login falls back to registering the device. Password reset
 * checks the address with a regex before sending, and its result box closes through
 * OnBackKeyPress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using BestHTTP;
using AppNavigationService;
using Dramevio.Common.Localization;
using Dramevio.Common.Requests.Auth;
using Dramevio.Common.Requests.Core;
using Dramevio.Common.Resources;
using Dramevio.Core;
using Dramevio.Hospitality.DataManagment.Receivers;
using Dramevio.UI.Widgets;
using Dramevio.Common.DataManagment;
using Dramevio.Common.DataManagment.Receivers;
using Dramevio.Hospitality.DataManagment;

public class AppStartScene : HKAppScene
{
	private const string _SCENE_NAME = "App-Start";

	/// <summary>
	/// Used case-insensitively through the Regex below. The address may not start with a dot, and
	/// the local part is either quoted or unquoted with no doubled dot and no dot right before the
	/// @. The domain must start and end with a letter or digit and end in a dot and letters.
	/// </summary>
	private const string _VALID_EMAIL_PATTERN = @"^(?!\.)(""([^""\r\\]|\\[""\r\\])*""|([-a-z0-9!#$%&'*+/=?^_`{|}~]|(?<!\.)\.)*)(?<!\.)@[a-z0-9][\w\.-]*[a-z0-9]\.[a-z][a-z\.]*[a-z]$";
	
	private LoginUIScene _loginUIScene;


	private readonly Regex _validEmailRegex = new Regex(
		_VALID_EMAIL_PATTERN, RegexOptions.IgnoreCase);


	public static string UnitySceneName {
		get {
			return _SCENE_NAME;
		}
	}

	public override IEnumerator OnStart ()
	{				
		HTTPManager.Setup();
		
		App.LoadCommonLocalization();
		
		yield return StartCoroutine (base.OnStart());
		Debug.Log("--->>> DLC = " + AppSettings.Instance.USE_DLC + "---<<<");
		
		
		// A ready user leaves here, and yield break ends the coroutine. No scene data, login scene
		// or event handlers are loaded on that path.
		if (AppSettings.Instance.AuthSettings.IsUserReady) {
			NavigationService.Instance.Navigate<AppLobbyScene>();	
			yield break;
		}	
		
		yield return StartCoroutine (DataProvider.LoadScene (this));
		// The login UI is loaded additively beside this scene, then looked up by type to get its
		// instance.
		yield return StartCoroutine(NavigationService.Instance.LoadSceneAdditiveAsync<LoginUIScene>(false));
		
		_loginUIScene = NavigationService.Instance.GetLoadedScene<LoginUIScene>();
		
		// Initialize finishes before Language is set and the handlers are attached.
		yield return StartCoroutine(_loginUIScene.Initialize());
		
		_loginUIScene.Language = AppSettings.Instance.UserSettings.Language;
		_loginUIScene.OnLoginClick += loginUIScene_OnLoginClick;
		_loginUIScene.OnPlayNowClick += loginUIScene_OnPlayNowClick;
		_loginUIScene.OnLanguageChange += loginUIScene_OnLanguageChange;
		_loginUIScene.OnResetPasswordClick += loginUIScene_OnResetPasswordClick;

		ResourceManager.Instance.UpdateAllBindings();

		DataProvider.EndLoadingProgress();
	}
	
	/// <summary>
	/// The new language is stored first, so the LocalizationReceiver is built with its code.
	/// isSuccess starts true and changes only through the load callback, and bindings are refreshed
	/// only on success. The spinner is hidden either way.
	/// </summary>
	IEnumerator ChangeLanguage(LanguageCode lanCode){
		AppSettings.Instance.UserSettings.Language = lanCode;
		SystemUIScene.LoadingSpinner.Show();
		bool isSuccess = true;
				
		List<IReceiver> strings = new List<IReceiver> ();
		strings.Add(new LocalizationReceiver(AppSettings.Instance.UserSettings.Language.ToString(), false, GetStringsDependencies.ToArray()));

		yield return StartCoroutine (DataProvider.Load(strings, 1f, DataLoadingType.Retry, (success)=>{
			isSuccess = success;
		}));
		
		if (isSuccess) {
			ResourceManager.Instance.UpdateAllBindings();
		}
		SystemUIScene.LoadingSpinner.Hide();
	}

	void loginUIScene_OnLanguageChange(LanguageCode language)
	{
		Debug.Log("loginUIScene_OnLanguageChange to " + language);//here change language
		StartCoroutine(ChangeLanguage(language));

	}
	
	
	/// <summary>
	/// Anonymous play uses the device ID as both login and password, with remember off so nothing
	/// is saved. Passing true to LoginSuccess means a non-success result registers the device
	/// instead of showing an error.
	/// </summary>
	void loginUIScene_OnPlayNowClick(object sender, EventArgs e)
	{
		Debug.Log("Trying login as Anonim");
		LoginEventArgs ev = new LoginEventArgs(AppSettings.Instance.AuthSettings.DeviceID, AppSettings.Instance.AuthSettings.DeviceID, false); 		
		
		LoginRequest loginRequest = new LoginRequest(App.Instance.ServerInfo.apiHost, ev.Login, ev.Password, AppSettings.Instance.SPID);
		
		SystemUIScene.LoadingSpinner.Show();
		
		StartCoroutine(
			DataLoadingController.Load(loginRequest.WrapInReceiverCollection(), ErrorHandlerAdapter.Instance, null, (result)=>{
				LoginSuccess(loginRequest, ev, true);
			}, DataLoadingType.RetryCancel));		
	}
	
	
	void loginUIScene_OnLoginClick(object sender, LoginEventArgs e)
	{				
		Debug.Log("Trying login as " + e.Login);
		
		if (VerifyLoginData(e)) {
			LoginRequest loginRequest = new LoginRequest(App.Instance.ServerInfo.apiHost, e.Login, e.Password, AppSettings.Instance.SPID);
		
			SystemUIScene.LoadingSpinner.Show();
		
			StartCoroutine(
				DataLoadingController.Load(loginRequest.WrapInReceiverCollection(), ErrorHandlerAdapter.Instance, null, (result)=>{
					LoginSuccess(loginRequest, e, false);
				} ,DataLoadingType.RetryCancel));		
		}
	}
	
	/// <summary>
	/// LoginSuccess gets anonim false, so a failed registration shows an error box instead of
	/// registering again. IsAnonUser is set true after it returns, which replaces the false that
	/// LoginSuccess stored.
	/// </summary>
	void RegisterNewUser(LoginEventArgs e){
		RegisterRequest registerRequest = new RegisterRequest (App.Instance.ServerInfo.apiHost, AppSettings.Instance.SPID, e.Login, e.Password, string.Empty);
		
		SystemUIScene.LoadingSpinner.Show();
		
		StartCoroutine(
			DataLoadingController.Load(registerRequest.WrapInReceiverCollection(), ErrorHandlerAdapter.Instance, null, (result)=>{
				LoginSuccess(registerRequest, e, false);
				AppSettings.Instance.AuthSettings.IsAnonUser = true;
			}, DataLoadingType.RetryCancel));
	}
	
	/// <summary>
	/// A RegisterResponse is copied field by field into a LoginResponse, so both paths share one
	/// check. On "Success" it stores the username, IDs and anonim flag, and the password only when
	/// IsRemember is set, then navigates to the lobby.
	/// </summary>
	void LoginSuccess(IAppDataRequest request, LoginEventArgs e, bool anonim){
		SystemUIScene.LoadingSpinner.Hide();
		
		
		
		LoginResponse loginResponse = request.Response as LoginResponse;
		
		if(loginResponse == null){//may be register
			RegisterResponse registerePlas = request.Response as RegisterResponse;
			if(registerePlas != null){
				LoginResponse response = new LoginResponse();
				response.Result = registerePlas.Result;
				response.UserId = registerePlas.UserId;
				response.SessionId = registerePlas.SessionId;
				response.ErrorCode = registerePlas.ErrorCode;
				loginResponse = response;
			}
		}
		
		
		if (loginResponse != null) {
			if (loginResponse.Result == "Success") {				
				AppSettings.Instance.AuthSettings.Username = e.Login;
				
				if (e.IsRemember) 
					AppSettings.Instance.AuthSettings.Password = e.Password;
				
				AppSettings.Instance.AuthSettings.IsAnonUser = anonim;				
				AppSettings.Instance.AuthSettings.UserID = loginResponse.UserId;
				AppSettings.Instance.AuthSettings.SessionID = loginResponse.SessionId;
			
				NavigationService.Instance.Navigate<AppLobbyScene>();			
			} else {
				if (!anonim) {
					string message = null;
					
					// Error code 1 means an unknown user and 2 a wrong password; any other code,
					// such as 0 or 3, gives the generic server error.
					if (loginResponse.ErrorCode == 1) {
						message = CommonLocalization.UserNotExist;
					} else if (loginResponse.ErrorCode == 2) {
						message = CommonLocalization.WrongPass;
					}else{
						message = CommonLocalization.ServerError;
					}
			
				SystemUIScene.AppMessageBox.Show(message, CommonLocalization.Ok, null);
			} else {
					//Not valid login
					RegisterNewUser(e);
				}
			}
		} else {			
			// Neither response type could be read, so only the generic server error is shown.
			string message = CommonLocalization.ServerError;
				
			SystemUIScene.AppMessageBox.Show(message, CommonLocalization.Ok, null);
		}
	}
	
	
	
	bool VerifyLoginData(LoginEventArgs e) {
		
		// Both-empty is checked first, so the user gets one combined message instead of the
		// username one. Each failing check shows a box and returns false.
		if (string.IsNullOrEmpty (e.Login) && string.IsNullOrEmpty (e.Password)) {
			string message = LocalizationManager.GetString ("lgn-entr-dbl");
			string button = CommonLocalization.Ok;
			
			SystemUIScene.AppMessageBox.Show (message, button, null);
			
			return false;
		}
		
		if (string.IsNullOrEmpty (e.Login)) {
			string message = LocalizationManager.GetString ("lgn-entr-usrn");
			string button = CommonLocalization.Ok;
			
			SystemUIScene.AppMessageBox.Show (message, button, null);
			
			return false;
		}
		
		if (string.IsNullOrEmpty (e.Password)) {
			string message = CommonLocalization.PassEmpty;
			string button = CommonLocalization.Ok;
			
			SystemUIScene.AppMessageBox.Show (message, button, null);
			
			return false;
		}
		return true;		
	}
	
	void loginUIScene_OnResetPasswordClick (object sender, ResetPassEventArgs e)
	{
		// Addresses that fail the regex never reach the server; the spinner and request start only
		// on a match.
		if (_validEmailRegex.IsMatch (e.mail)) {
			SystemUIScene.LoadingSpinner.Show ();
			
			RetrievePasswordRequest resetPassRequest = new RetrievePasswordRequest(App.Instance.ServerInfo.apiHost, e.mail);
			
			StartCoroutine(
						DataLoadingController.Load (resetPassRequest.WrapInReceiverCollection (), ErrorHandlerAdapter.Instance, null, (result) => {
				loader_ResetPassRequestFinished (resetPassRequest, result);
			}, DataLoadingType.RetryCancel));			
		} else {
			SystemUIScene.AppMessageBox.Show (CommonLocalization.InvaliEmail, CommonLocalization.Ok, null);
		}
	}
	
	void loader_ResetPassRequestFinished (IAppDataRequest request, bool result)
	{
		
		SystemUIScene.LoadingSpinner.Hide ();
		
		
		DramevioResetPassResponse response = request.Response as DramevioResetPassResponse;

		// The message starts as failure and changes only when a DramevioResetPassResponse reports
		// success, so null or another response type shows the failure text.
		string message = CommonLocalization.ResetPassFail;

		if (response != null) {
			if (response.result == DataResponse.ResponseResults.success) {
				message = CommonLocalization.ResetPassSuccess;
			} 
		}

		SystemUIScene.AppMessageBox.Show (message, CommonLocalization.Ok, OnBackKeyPress);
	}

	public override void OnBackKeyPress ()
	{
		// _loginUIScene stays null until OnStart loads it, and stays null for a ready user sent to
		// the lobby.
		if(_loginUIScene != null)
		{
			_loginUIScene.OnBackClick();
		}
	}
}
