/*
 * Runs the lobby scene: it loads the lobby UI scene additively, fills its navigation, video
 * gallery, profile and settings widgets from the App singleton, and handles what the user does
 * there. Lesson clicks either navigate to AppGameRootScene or explain why the lesson is locked.
 * Locked packages lead into a purchase flow: payment info, then a licence selector, then a server
 * order, then the store purchase, then a server confirmation. Dashboard data is fetched per
 * feature and per package, and weekly results are cached in two dictionaries that are reset each
 * time the dashboard opens. Package downloads load lesson data, localization and resources in
 * batches while a cancelable progress splash is shown. OnStart must finish before the navigation
 * callbacks run, because they all use _lobbyUI.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AppNavigationService;
using Dramevio.Common;
using Dramevio.Common.DataManagment;
using Dramevio.Common.DataManagment.Receivers;
using Dramevio.Common.Localization;
using Dramevio.Common.Requests.Core;
using Dramevio.Common.Requests.Dashboard;
using Dramevio.Common.Requests.Purchase;
using Dramevio.Common.Requests.Remote;
using Dramevio.Common.Resources;
using Dramevio.Core;
using Dramevio.Core.Audio;
using static Dramevio.Hospitality.Common.VideoServices.VideoDataResponse;
using Dramevio.Hospitality.DataManagment;
using Dramevio.Hospitality.DataManagment.Receivers;
using Dramevio.Hospitality.Lessons;
using Dramevio.Hospitality.Lessons.Model;
using Dramevio.LessonsStructure.Model;
using Dramevio.UI;
using Dramevio.UI.Dashboard;
using Dramevio.UI.Widgets;
using TrolleyInventoryService;
using UnityEngine;
using BestHTTP.Extensions;
using Game.Scenario.Tasks;

public class AppLobbyScene : HKAppScene
{
	public const int MAX_STARS_COUNT = 4;

	private const string _SCENE_NAME = "App-Lobby";

	private const string _ANONYMOUS_USERNAME = "Guest user";

	private const string _ATLAS_NAME = "Dynamic Lobby Atlas";

	/// <summary>
	/// Batch size for the resource receivers in DownloadPackage, so each DataProvider.Load call
	/// carries at most this many.
	/// </summary>
	private const int _PACKAGE_LOADING_RESOURCES_COUNT = 15;

	private VideoLoader _videoLoader;

	/// <summary>
	/// Set while a gallery video is loading or playing and cleared when it fails or finishes, so
	/// Video_OnClick ignores clicks while it is set.
	/// </summary>
	private VideoData _currentVideo;

	private LobbyUIScene _lobbyUI;

	private List<LessonContainer> _loadedPackageLessons = new List<LessonContainer>();

	/// <summary>
	/// Weekly dashboard results keyed by feature id; results for custom date ranges are never
	/// stored.
	/// </summary>
	private Dictionary<int, UserDashboardDataResponse> _dashboardsData = new Dictionary<int, UserDashboardDataResponse>();

	/// <summary>
	/// Weekly per-package dashboard results keyed as featureId + "_" + packageId, for example
	/// "3_42".
	/// </summary>
	private Dictionary<string, UserDashboardDataResponse> _packagesDashboardsData = new Dictionary<string, UserDashboardDataResponse>();

	/// <summary>
	/// Always false; it is passed as the sandbox flag when an order is closed after an iPhone
	/// purchase.
	/// </summary>
	private bool _isSandbox => false;

	public static string UnitySceneName => _SCENE_NAME;

	public List<LessonContainer> LoadedPackageLessons
	{
		get
		{
			return _loadedPackageLessons;
		}
		set
		{
			_loadedPackageLessons = value;
		}
	}

	public override IEnumerator OnStart()
	{
		// The order matters: the scene data is loaded before the UI scene, and _lobbyUI can only
		// be fetched after the additive load has completed.
		yield return StartCoroutine(base.OnStart());
		yield return StartCoroutine(DataProvider.LoadScene(this));
		yield return StartCoroutine(UnitySingleton<NavigationService>.Instance.LoadSceneAdditiveAsync<LobbyUIScene>());
		_lobbyUI = UnitySingleton<NavigationService>.Instance.GetLoadedScene<LobbyUIScene>();
		// OnLessonBtnClick and OnPackageBuyClick each get two subscribers, the real handler first
		// and then the HUD refresh below, so both run on every click in that order.
		_lobbyUI.NavigationWidget.OnLessonBtnClick += NavigationWidget_OnLessonBtnClick;
		_lobbyUI.NavigationWidget.OnPackageBuyClick += NavigationWidget_OnPackageBuyClick;
		_lobbyUI.NavigationWidget.OnPackageDownloadClick += NavigationWidget_OnPackageDownloadClick;
		_lobbyUI.OnVideoGalleryClick += Lobby_OnVideoGalleryClick;
		_lobbyUI.OnClearCacheClick += Lobby_OnClearCacheClick;
		_lobbyUI.OnLogoutClick += Lobby_OnLogoutClick;
		_lobbyUI.OnSyncBtnClick += Lobby_OnSyncBtnClick;
		_lobbyUI.OnSubmitFeedbackClick += Lobby_OnFeedbackBtnClick;
		_lobbyUI.OnDashboardClick += Lobby_OnDashboardBtnClick;
		_lobbyUI.OnDashboardFeaturesChange += Lobby_OnDashboardFeaturesChange;
		_lobbyUI.OnDashboardPackageChange += Lobby_OnDashboardPackageChange;
		_lobbyUI.OnDashboardDateRangeChange += Lobby_OnDashboardDateRangeChange;
		_lobbyUI.NavigationWidget.OnCategoryBtnClick += delegate
		{
			OnLobbyNavigation();
		};
		_lobbyUI.NavigationWidget.OnLessonBtnClick += delegate
		{
			OnLobbyNavigation();
		};
		_lobbyUI.NavigationWidget.OnPackageBuyClick += delegate
		{
			OnLobbyNavigation();
		};
		_lobbyUI.HudWidget.Refresh(isFull: true);
		UnitySingleton<ResourceManager>.Instance.UpdateAllBindings();
		// Closes the loading progress that DataProvider.LoadScene showed, once the UI is wired and
		// the bindings are refreshed.
		DataProvider.EndLoadingProgress();
	}

	private void OnLobbyNavigation()
	{
		// The gallery button is shown only when the current category id equals this exact literal;
		// in every other category it is hidden.
		_lobbyUI.HudWidget.IsGalleryAvailable = ((_lobbyUI.NavigationWidget.currentCategory == "1167") ? true : false);
		_lobbyUI.HudWidget.Refresh(isFull: false);
	}

	public override IEnumerator OnNavigatedTo(NavigationContext context)
	{
		yield return StartCoroutine(base.OnNavigatedTo(context));
		// The widgets are rebuilt on every navigation to this scene, before any saved navigation
		// state is applied on top of them.
		SetupLobbyNavigationWidget();
		SetupVideoGalleryWidgetStructure();
		SetupProfileWidget();
		SetupSettingsWidget();
		// A non-empty State means OnNavigatedFrom saved lobby state earlier. The three keys read
		// here match the ones it stores, and the scroll value is unboxed directly as a float.
		if (!string.IsNullOrEmpty(context.State))
		{
			context.States.TryGetValue("lobby", out var value);
			(value as Dictionary<string, object>).TryGetValue("category", out var value2);
			(value as Dictionary<string, object>).TryGetValue("package", out var value3);
			(value as Dictionary<string, object>).TryGetValue("scroll", out var value4);
			string currentCategory = value2.ToString();
			string currentPackage = value3.ToString();
			float initialScrollValue = (float)value4;
			_lobbyUI.NavigationWidget.currentCategory = currentCategory;
			_lobbyUI.NavigationWidget.currentPackage = currentPackage;
			_lobbyUI.NavigationWidget.InitialScrollValue = initialScrollValue;
		}
		_lobbyUI.State = LobbyUIScene.LobbyStates.Navigation;
		OnLobbyNavigation();
	}

	public override IEnumerator OnNavigatedFrom(NavigationContext context)
	{
		if (context != null && null != _lobbyUI)
		{
			// Saves category, package and scroll position under "lobby" so OnNavigatedTo can
			// restore the menu when the user comes back.
			context.States["lobby"] = new Dictionary<string, object>
			{
				{
					"category",
					_lobbyUI.NavigationWidget.currentCategory
				},
				{
					"package",
					_lobbyUI.NavigationWidget.currentPackage
				},
				{
					"scroll",
					_lobbyUI.NavigationWidget.CurrentScrollValue
				}
			};
			context.State = "lobby";
		}
		yield return StartCoroutine(base.OnNavigatedFrom(context));
	}

	public override List<string> GetResourceDependencies()
	{
		List<string> list = new List<string>();
		// The same atlas key that SetupLobbyNavigationWidget fetches from the ResourceManager, so
		// it must be listed here to be loaded with the scene.
		list.Add("lobby-icons-atlas");
		return list;
	}

	public override void OnBackKeyPress()
	{
		// Back is ignored while navigation is in progress. Otherwise it closes the topmost thing
		// in priority order: message box, purchase widget, running data load, and only then the
		// lobby's own previous state.
		if (null != _lobbyUI && !UnitySingleton<NavigationService>.Instance.IsNavigating)
		{
			if (SystemUIScene.AppMessageBox.Active)
			{
				SystemUIScene.AppMessageBox.CancelBtnClick();
			}
			else if (SystemUIScene.IapWidget.IsActive)
			{
				SystemUIScene.IapWidget.CancelBtnClick();
			}
			else if (base.IsDataLoading)
			{
				SystemUIScene.Instance.CancelButtonClick();
			}
			else
			{
				_lobbyUI.SetPreviousState();
			}
		}
	}

	private void NavigationWidget_OnLessonBtnClick(MenuLessonViewController lesson)
	{
		if (lesson.IsEnabled)
		{
			// Copies the controller's title, which is bound to localization, onto the lesson model
			// before it is passed to the game scene under its Lesson type key.
			lesson.LessonData.Title = lesson.Title;
			UnitySingleton<NavigationService>.Instance.Navigate<AppGameRootScene>(goBackAvailable: false, new Dictionary<Type, object>
			{
				{
					typeof(Dramevio.LessonsStructure.Model.Lesson),
					lesson.LessonData
				}
			});
			return;
		}
		string lessonLockReason = lesson.LessonData.LessonLockReason;
		// Only the not-owned reason gets an OK action that opens the subscription selector for the
		// lesson's parent package. Any other lock reason is shown as a plain message.
		if (lessonLockReason == CommonLocalization.LessonNotOwned)
		{
			Action selectLicenseAction = delegate
			{
				UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(CreateSubscriptionSelector(lesson.LessonData.ParentPackage.Id));
			};
			SystemUIScene.AppMessageBox.Show(lessonLockReason, CommonLocalization.Ok, selectLicenseAction, CommonLocalization.Cancel);
		}
		else
		{
			SystemUIScene.AppMessageBox.Show(lessonLockReason, CommonLocalization.Ok);
		}
	}

	private void NavigationWidget_OnPackageBuyClick(MenuPackageViewController packageController)
	{
		UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(CreateSubscriptionSelector(packageController.packageId));
	}

	private void NavigationWidget_OnPackageDownloadClick(MenuPackageViewController packageController)
	{
		// The download starts only after the user confirms in the message box.
		SystemUIScene.AppMessageBox.Show(CommonLocalization.DownloadPackage, CommonLocalization.Ok, delegate
		{
			UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(DownloadPackage(packageController));
		}, CommonLocalization.Cancel);
	}

	private void Lobby_OnVideoGalleryClick()
	{
		UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(LoadVideoGallery());
	}

	private void SettingsWidget_OnChange(SettingsWidgetView settings)
	{
		_lobbyUI.SettingsWidget.Setup(settings);
		AudioChannel soundChannel = UnitySingleton<App>.Instance.AudioManager.SoundChannel;
		// Applies each value to the live audio source and also writes it to UserSettings. A
		// disabled channel is muted but keeps its volume value.
		soundChannel.Source.volume = settings.sfxVolume;
		soundChannel.Source.mute = !settings.sfxEnabled;
		AppSettings.Instance.UserSettings.SfxVolume = settings.sfxVolume;
		AppSettings.Instance.UserSettings.SfxEnabled = settings.sfxEnabled;
		// NGUI sound volume becomes 0 when effects are off, for example sfxEnabled false with
		// volume 0.8 gives 0, and the chosen volume when they are on.
		NGUITools.soundVolume = ((!settings.sfxEnabled) ? 0f : settings.sfxVolume);
		MusicChannel musicChannel = UnitySingleton<App>.Instance.AudioManager.MusicChannel;
		musicChannel.Source.volume = settings.musicVolume;
		musicChannel.Source.mute = !settings.musicEnabled;
		AppSettings.Instance.UserSettings.MusicVolume = settings.musicVolume;
		AppSettings.Instance.UserSettings.MusicEnabled = settings.musicEnabled;
		AppSettings.Instance.UserSettings.PreLoadVideo = settings.preLoadVideo;
		AppSettings.Instance.UserSettings.VideoQuality = settings.videoQuality;
		// ChangeLanguage returns at once if the language did not change, so other settings changes
		// do not reload localization.
		StartCoroutine(ChangeLanguage(settings.language));
	}

	private void Lobby_OnDashboardBtnClick()
	{
		UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(CShowDashboard());
	}

	private IEnumerator CShowDashboard()
	{
		// Resets both caches each time the dashboard opens, so cached weekly data lives only for
		// one dashboard session. The capacity is the number of configured features.
		_dashboardsData = new Dictionary<int, UserDashboardDataResponse>(AppSettings.Instance.Features.Count);
		_packagesDashboardsData = new Dictionary<string, UserDashboardDataResponse>();
		_lobbyUI.Dashboard.FeaturesPopup.Setup();
		// Opens on the first configured feature, so AppSettings.Features must hold at least one
		// entry.
		yield return UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(UpdateDashboardByFeatures(AppSettings.Instance.Features[0].FeatureId.ToString()));
	}

	private void UpdatePackageSelector(string featureId)
	{
		// Maps localized package name to package id for every package listed under the feature.
		// When two packages share a localized name, the first one found keeps the entry.
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		foreach (string item in UnitySingleton<App>.Instance.PackagesByFeatures[featureId])
		{
			foreach (Category lesson in UnitySingleton<App>.Instance.Lessons)
			{
				if (!lesson.Packages.Any())
				{
					continue;
				}
				foreach (Package package in lesson.Packages)
				{
					string text = LocalizationManager.GetString(package.Name);
					if (package.Id == item && !dictionary.ContainsKey(text))
					{
						dictionary.Add(text, item);
					}
				}
			}
		}
		// Adds the all-courses entry with id "0". Lobby_OnDashboardPackageChange treats "0" as
		// clearing package info instead of fetching it.
		dictionary.Add(UnitySingleton<LocalizationManager>.Instance.GetLocalizedString("allCourses"), "0");
		_lobbyUI.Dashboard.PackageSelector.Setup(dictionary);
	}

	private IEnumerator UpdateDashboardByFeatures(string featureId)
	{
		SystemUIScene.LoadingSpinner.Show();
		bool isSuccess = true;
		// This week uses a weekly report request; any other filter sends the dashboard's explicit
		// start and end dates. Both request every package ("all").
		UserDashboardDataReceiver userDashboardReceiver = ((_lobbyUI.Dashboard.DatesFilter == DatesFilterState.ThisWeek) ? new UserDashboardDataReceiver(ReportType.Weekly, featureId.ToInt32(0), "all", "all") : new UserDashboardDataReceiver(_lobbyUI.Dashboard.StartDate, _lobbyUI.Dashboard.EndDate, featureId.ToInt32(0), "all", "all"));
		yield return UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(DataProvider.Load(new List<IReceiver> { userDashboardReceiver }, 1f, DataLoadingType.RetryCancel, delegate(bool success)
		{
			// Only weekly results are cached. Callers check ContainsKey first, because Add throws
			// if the key is already there.
			if (success && _lobbyUI.Dashboard.DatesFilter == DatesFilterState.ThisWeek)
			{
				_dashboardsData.Add(featureId.ToInt32(0), userDashboardReceiver.Result);
			}
			isSuccess = success;
		}, showErrors: false));
		// isSuccess is set by the load callback. The dashboard state and package selector change
		// only on success, but the spinner is hidden either way.
		if (isSuccess)
		{
			Debug.Log("UDB for " + featureId + " feature successfully updated");
			_lobbyUI.State = LobbyUIScene.LobbyStates.Dashboard;
			_lobbyUI.Dashboard.Setup(AppSettings.Instance.AuthSettings.UserID, featureId, userDashboardReceiver.Result);
			UpdatePackageSelector(featureId);
		}
		SystemUIScene.LoadingSpinner.Hide();
	}

	private IEnumerator UpdateDashboardByPackage(string featureId, string packageId)
	{
		SystemUIScene.LoadingSpinner.Show();
		bool isSuccess = true;
		// Same request as UpdateDashboardByFeatures but narrowed to one package id, and the result
		// only refreshes the package info panel.
		UserDashboardDataReceiver userDashboardReceiver = ((_lobbyUI.Dashboard.DatesFilter == DatesFilterState.ThisWeek) ? new UserDashboardDataReceiver(ReportType.Weekly, featureId.ToInt32(0), packageId, "all") : new UserDashboardDataReceiver(_lobbyUI.Dashboard.StartDate, _lobbyUI.Dashboard.EndDate, featureId.ToInt32(0), packageId, "all"));
		yield return UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(DataProvider.Load(new List<IReceiver> { userDashboardReceiver }, 1f, DataLoadingType.RetryCancel, delegate(bool success)
		{
			if (success && _lobbyUI.Dashboard.DatesFilter == DatesFilterState.ThisWeek)
			{
				_packagesDashboardsData.Add(featureId + "_" + packageId, userDashboardReceiver.Result);
			}
			isSuccess = success;
		}, showErrors: false));
		if (isSuccess)
		{
			Debug.Log("Data for " + packageId + " package successfully updated");
			_lobbyUI.Dashboard.UpdatePackageInfo(userDashboardReceiver.Result);
		}
		SystemUIScene.LoadingSpinner.Hide();
	}

	private void Lobby_OnDashboardFeaturesChange(string newValue)
	{
		// newValue must be a numeric feature id, since int.Parse throws on any other text.
		int num = int.Parse(newValue);
		if (_lobbyUI.Dashboard.DatesFilter == DatesFilterState.ThisWeek)
		{
			// In weekly mode a cached feature is shown without a request. Any other date filter
			// always refetches, because those results are never cached.
			if (!_dashboardsData.ContainsKey(num))
			{
				UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(UpdateDashboardByFeatures(num.ToString()));
				return;
			}
			_lobbyUI.Dashboard.Setup(AppSettings.Instance.AuthSettings.UserID, num.ToString(), _dashboardsData[num]);
			UpdatePackageSelector(num.ToString());
		}
		else
		{
			UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(UpdateDashboardByFeatures(num.ToString()));
		}
	}

	private void Lobby_OnDashboardPackageChange(string newPackage)
	{
		string currentFeatureId = _lobbyUI.Dashboard.CurrentFeatureId;
		string currentPackegeId = _lobbyUI.Dashboard.CurrentPackegeId;
		if (_lobbyUI.Dashboard.DatesFilter == DatesFilterState.ThisWeek)
		{
			// Weekly mode: fetch when the package is not cached, use the cache when it is, and
			// pass null for "0" (all courses). Other filters always refetch, using the dashboard's
			// current package id rather than newPackage.
			if (!_packagesDashboardsData.ContainsKey(currentFeatureId + "_" + newPackage) && newPackage != "0")
			{
				UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(UpdateDashboardByPackage(currentFeatureId, newPackage));
			}
			else if (newPackage != "0")
			{
				_lobbyUI.Dashboard.UpdatePackageInfo(_packagesDashboardsData[currentFeatureId + "_" + newPackage]);
			}
			else
			{
				_lobbyUI.Dashboard.UpdatePackageInfo(null);
			}
		}
		else
		{
			UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(UpdateDashboardByPackage(currentFeatureId, currentPackegeId));
		}
	}

	private void Lobby_OnDashboardDateRangeChange(DatesFilterState state, DateTime startDate, DateTime endDate)
	{
		// The passed state and dates are only logged. The refetch reads the range back from the
		// Dashboard's DatesFilter, StartDate and EndDate.
		Debug.Log("Trying to update dashboard for next date range : " + startDate + " -> " + endDate);
		Lobby_OnDashboardPackageChange(_lobbyUI.Dashboard.CurrentPackegeId);
	}

	private int GetFeatureByName(string featuresName)
	{
		// Returns the id of the first feature whose prefix matches exactly, or 0 when none does.
		foreach (AppSettings.FeatureSettings feature in AppSettings.Instance.Features)
		{
			if (feature.FeaturePrefix == featuresName)
			{
				return feature.FeatureId;
			}
		}
		return 0;
	}

	private void Lobby_OnSyncBtnClick()
	{
		SystemUIScene.IapManager.RestorePurchases();
	}

	private void Lobby_OnFeedbackBtnClick()
	{
		string ok = CommonLocalization.Ok;
		string received = CommonLocalization.FeedbackReceived;
		string error = CommonLocalization.FieldIsEmptyError;
		// A null Content is treated as empty. Spaces, tabs and line breaks are trimmed before the
		// empty check, so whitespace-only feedback is rejected with the empty-field message.
		string text = _lobbyUI.FeedbackWidget.Content ?? string.Empty;
		text = text.Trim(' ', '\t', '\n', '\r');
		if (string.IsNullOrEmpty(text))
		{
			CoroutinesManager.Async(SystemUIScene.AppMessageBox.CShow(error, ok, delegate
			{
				_lobbyUI.FeedbackWidget.Enabled = true;
			}));
			return;
		}
		// The widget stays disabled until a response arrives, which blocks a second submission.
		// Every outcome shows a message box whose OK enables it again.
		_lobbyUI.FeedbackWidget.Enabled = false;
		// The failure handler captures this variable, so reassigning it here makes a request
		// failure show the network error instead of the empty-field error.
		error = CommonLocalization.NetworkError;
		FeedbackData feedbackData = new FeedbackData(_lobbyUI.FeedbackWidget.Content, AppSettings.Instance.APP_VERSION.ToString(), new ContextInfo(Application.productName));
		FeedbackRequest obj = new FeedbackRequest(UnitySingleton<App>.Instance.ServerInfo.apiHost, AppSettings.Instance.AuthSettings.UserID, AppSettings.Instance.SPID, AppSettings.Instance.API_VERSION, new FeedbackData[1] { feedbackData });
		obj.OnResponseFailure += delegate(IAppDataRequest sender, object response)
		{
			CoroutinesManager.Async(SystemUIScene.AppMessageBox.CShow(error, ok, delegate
			{
				_lobbyUI.FeedbackWidget.Enabled = true;
			}));
		};
		obj.OnResponseSuccess += delegate(IAppDataRequest sender, object response)
		{
			// Feedback text is cleared only on success, so after a failure the user can retry
			// without typing it again.
			_lobbyUI.FeedbackWidget.Content = string.Empty;
			CoroutinesManager.Async(SystemUIScene.AppMessageBox.CShow(received, ok, delegate
			{
				_lobbyUI.FeedbackWidget.Enabled = true;
			}));
		};
		obj.Execute();
	}

	private void Lobby_OnClearCacheClick()
	{
		App.ClearCache(false, true);
	}

	private void Lobby_OnLogoutClick()
	{
		// Only the password is cleared before leaving the scene; the stored username stays.
		AppSettings.Instance.AuthSettings.Password = string.Empty;
		UnitySingleton<NavigationService>.Instance.GoBack(goBackAvailable: false);
	}

	private void SetupLobbyNavigationWidget()
	{
		UnityEngine.Object resourceValue = UnitySingleton<ResourceManager>.Instance.GetResourceValue("lobby-icons-atlas") as UnityEngine.Object;
		// Works on an instantiated copy of the atlas prefab under its own name, and every
		// category, package and lesson button is built from that copy.
		GameObject gameObject = UnityEngine.Object.Instantiate(resourceValue as GameObject);
		UIAtlas component = gameObject.GetComponent<UIAtlas>();
		component.name = "Dynamic Lobby Atlas";
		foreach (Category lesson in UnitySingleton<App>.Instance.Lessons)
		{
			MenuCategoryViewController menuCategoryViewController = _lobbyUI.NavigationWidget.AddCategory(lesson, component);
			LocalizationBinding.CreateBinding(menuCategoryViewController, "Title", lesson.Name);
			// Builds a three-level tree of category, package and lesson, adding a localization
			// binding on each Title and applying the enabled flags from the model.
			_lobbyUI.NavigationWidget.SetCategoryEnable(lesson.Id, lesson.Enabled);
			if (!lesson.Packages.Any())
			{
				continue;
			}
			foreach (Package package in lesson.Packages)
			{
				MenuPackageViewController menuPackageViewController = menuCategoryViewController.AddPackage(package, component);
				menuPackageViewController.Owned = package.Owned;
				LocalizationBinding.CreateBinding(menuPackageViewController, "Title", package.Name);
				foreach (Dramevio.LessonsStructure.Model.Lesson lesson2 in package.Lessons)
				{
					MenuLessonViewController menuLessonViewController = menuPackageViewController.AddLesson(lesson2, component);
					LocalizationBinding.CreateBinding(menuLessonViewController, "Title", lesson2.Name);
					menuPackageViewController.SetLessonEnable(lesson2.Id, lesson2.Enabled);
				}
				// Runs once the package's lessons are added, marking the package as downloaded or
				// not from the local database.
				CheckPackageDownloaded(menuPackageViewController);
			}
		}
	}

	private void CheckPackageDownloaded(MenuPackageViewController packageController)
	{
		// Starts as downloaded and becomes false at the first lesson with no "ls-" + id resource
		// row or no file at that path. For example, lesson id 12 is looked up as "ls-12". A
		// package with no lessons stays marked as downloaded.
		packageController.Downloaded = true;
		foreach (Dramevio.LessonsStructure.Model.Lesson lesson in packageController.PackageData.Lessons)
		{
			DbTableModelResources resource = LocalDbManager.GetResource("ls-" + lesson.Id);
			if (resource == null || !File.Exists(resource.Path))
			{
				packageController.Downloaded = false;
				break;
			}
		}
	}

	private void SetupVideoGalleryWidgetStructure()
	{
		// Without video data the gallery is left empty, and LoadVideoGallery can still show it.
		if (UnitySingleton<App>.Instance.VideoData == null)
		{
			Debug.LogError("Video gallery data wasn't loaded");
			return;
		}
		Debug.Log("<color=purple> Current amount of videos is " + UnitySingleton<App>.Instance.VideoData.videos.Count + "</color>");
		foreach (KeyValuePair<string, VideoData> video in UnitySingleton<App>.Instance.VideoData.videos)
		{
			// Collects the names of every gallery section whose video list contains this video's
			// key, so one video can appear under several sections.
			List<string> list = new List<string>();
			VideoGalleryData[] videoGallery = UnitySingleton<App>.Instance.VideoData.videoGallery;
			foreach (VideoGalleryData videoGalleryData in videoGallery)
			{
				if (Array.Find(videoGalleryData.videos, (string v) => v == video.Key) != null)
				{
					list.Add(videoGalleryData.name);
				}
			}
			_lobbyUI.VideoGallery.AddVideo(video.Key, video.Value.name, list.ToArray(), video.Value.image, Video_OnClick);
		}
		// Initialize runs once, after all videos are added.
		_lobbyUI.VideoGallery.Initialize();
	}

	private void SetupVideoGalleryIcons()
	{
		_lobbyUI.VideoGallery.Show();
	}

	private void SetupProfileWidget()
	{
		// Days and hours always show "0" here, since the span is fixed at zero.
		TimeSpan timeSpan = TimeSpan.Zero;
		LobbyProfileWidget profileWidget = _lobbyUI.ProfileWidget;
		profileWidget.Days = timeSpan.Days.ToString();
		profileWidget.Hours = timeSpan.Hours.ToString();
		int num = 0;
		int num2 = 0;
		// Stars and points are totals summed over all categories.
		foreach (Category lesson in UnitySingleton<App>.Instance.Lessons)
		{
			num += lesson.StarsCount;
			num2 += lesson.Points;
		}
		profileWidget.Stars = num.ToString();
		profileWidget.Points = num2.ToString();
		profileWidget.Username = (AppSettings.Instance.AuthSettings.IsAnonUser ? "Guest user" : AppSettings.Instance.AuthSettings.Username);
		profileWidget.Profile = (AppSettings.Instance.AuthSettings.IsAnonUser ? "Guest user" : AppSettings.Instance.AuthSettings.Username);
	}

	private void SetupSettingsWidget()
	{
		_lobbyUI.SettingsWidget.Setup(new SettingsWidgetView(AppSettings.Instance.UserSettings.SfxEnabled, AppSettings.Instance.UserSettings.SfxVolume, AppSettings.Instance.UserSettings.MusicEnabled, AppSettings.Instance.UserSettings.MusicVolume, AppSettings.Instance.UserSettings.PreLoadVideo, AppSettings.Instance.UserSettings.VideoQuality, AppSettings.Instance.UserSettings.Language, "SPID " + AppSettings.Instance.SPID, "App Version " + AppSettings.Instance.APP_VERSION));
		// The change handler is attached after Setup, and it calls Setup again with the values the
		// user chose.
		_lobbyUI.SettingsWidget.OnSettingsViewChange += SettingsWidget_OnChange;
	}

	private IEnumerator LoadVideoGallery()
	{
		// The loader is created lazily here, before the gallery becomes visible, and Video_OnClick
		// uses it to load the chosen video.
		if (_videoLoader == null)
		{
			_videoLoader = new VideoLoader();
		}
		SetupVideoGalleryIcons();
		_lobbyUI.State = LobbyUIScene.LobbyStates.Gallery;
		yield return null;
	}

	private void Video_OnClick(string key)
	{
		// Ignores clicks while another video is loading or playing.
		if (_currentVideo != null)
		{
			return;
		}
		// First throws if no video has this key, so the key must come from the gallery built in
		// SetupVideoGalleryWidgetStructure.
		_currentVideo = UnitySingleton<App>.Instance.VideoData.videos.First((KeyValuePair<string, VideoData> video) => video.Key == key).Value;
		VideoPlayMinigame playVideoTask = new VideoPlayMinigame
		{
			videoKey = key
		};
		playVideoTask.OnVideoPlayFinished += videoPlayer_OnStateChanged;
		// IsDataLoading lets the back key cancel the load through SystemUIScene. Preview loading
		// is frozen so it does not run during the video load, and both are released in the
		// callback.
		base.IsDataLoading = true;
		PreviewsLoadingController.IsFreezed = true;
		StartCoroutine(_videoLoader.LoadVideo(DataProvider, playVideoTask, delegate(bool isLoaded)
		{
			PreviewsLoadingController.IsFreezed = false;
			base.IsDataLoading = false;
			if (isLoaded)
			{
				// On success the background music is stopped before playback starts. On failure
				// only the busy flag is cleared, so another video can be picked.
				UnitySingleton<App>.Instance.AudioManager.MusicChannel.Stop(false, false);
				playVideoTask.Execute();
			}
			else
			{
				_currentVideo = null;
			}
		}));
	}

	private void videoPlayer_OnStateChanged(VideoPlayMinigame sender, bool isSuccess)
	{
		// Unsubscribes first, so a reused minigame cannot call this handler twice.
		sender.OnVideoPlayFinished -= videoPlayer_OnStateChanged;
		StartCoroutine(CPlayFinished(isSuccess));
	}

	private IEnumerator CPlayFinished(bool isSuccess)
	{
		// Waits two end-of-frame points before restarting the background music and clearing the
		// busy flag.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		UnitySingleton<App>.Instance.AudioManager.MusicChannel.Play(BackgroundMusic, true, null);
		_currentVideo = null;
	}

	private IEnumerator ChangeLanguage(LanguageCode lanCode)
	{
		if (AppSettings.Instance.UserSettings.Language == lanCode)
		{
			yield break;
		}
		AppSettings.Instance.UserSettings.Language = lanCode;
		SystemUIScene.LoadingSpinner.Show();
		bool isSuccess = true;
		// A non-additive load replaces the current localization set with this scene's string
		// dependencies in the new language.
		yield return UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(DataProvider.Load(new List<IReceiver>
		{
			new LocalizationReceiver(AppSettings.Instance.UserSettings.Language.ToString(), isAdditive: false, base.GetStringsDependencies.ToArray())
		}, 1f, DataLoadingType.Retry, delegate(bool success)
		{
			isSuccess = success;
		}, showErrors: false));
		if (isSuccess)
		{
			// Bindings are refreshed only when the strings loaded, so visible text switches
			// language only on success.
			UnitySingleton<ResourceManager>.Instance.UpdateAllBindings();
		}
		SystemUIScene.LoadingSpinner.Hide();
	}

	private IEnumerator CreateSubscriptionSelector(string packageId)
	{
		Debug.Log("GetPaymentInfo");
		bool isSuccess = false;
		PackagePaymentReceiver paymentReceiver = new PackagePaymentReceiver(packageId);
		SystemUIScene.LoadingSpinner.Show();
		yield return UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(DataProvider.Load(new List<IReceiver> { paymentReceiver }, 1f, DataLoadingType.Retry, delegate(bool success)
		{
			isSuccess = success;
		}, showErrors: false));
		SystemUIScene.LoadingSpinner.Hide();
		Debug.Log("Create Licence Selector");
		// The selector opens only when the payment info loaded, has at least one payment type, and
		// the IAP manager is initialized. Any other case shows purchase-not-available.
		if (isSuccess && paymentReceiver.Result.paymentTypes.Count > 0 && SystemUIScene.IapManager.IsInitialized)
		{
			List<LicenceInfo> list = new List<LicenceInfo>();
			// Uses only the first payment type, and the first vendor of each validity period, for
			// availability, vendor and product id.
			foreach (ValidityPeriod validityPeriod in paymentReceiver.Result.paymentTypes[0].validityPeriods)
			{
				list.Add(new LicenceInfo
				{
					isAvailable = SystemUIScene.IapManager.CheckIsAvailable(validityPeriod.vendors[0].itemId),
					optionId = validityPeriod.optionId,
					duration = validityPeriod.validDays,
					price = GetPrice(validityPeriod),
					venderId = validityPeriod.vendors[0].venderId,
					productId = validityPeriod.vendors[0].itemId
				});
			}
			SystemUIScene.IapWidget.Setup(list);
			Action buyAction = delegate
			{
				UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(CreateOrder(packageId));
			};
			// The package controller is looked up under the current category, so the package must
			// belong to the category the user has open.
			MenuPackageViewController packageController = _lobbyUI.NavigationWidget.GetCategory(_lobbyUI.NavigationWidget.currentCategory).GetPackageViewController(packageId);
			Debug.Log("IAPWidget.Show");
			SystemUIScene.IapWidget.Show(packageController.Title, buyAction, null);
		}
		else
		{
			string error = CommonLocalization.PurchaseNotAvailable;
			string ok = CommonLocalization.Ok;
			SystemUIScene.AppMessageBox.Show(error, ok);
		}
	}

	private IEnumerator CreateOrder(string packageId)
	{
		IAPManager iapManager = SystemUIScene.IapManager;
		// The licence chosen in the widget is copied to the IAP manager before the order request,
		// because the store purchase below and the result handlers read it from there.
		iapManager.CurrentLicence = SystemUIScene.IapWidget.CurrentLicence;
		bool isSuccess = false;
		OrderReceiver orderReceiver = new OrderReceiver(packageId, SystemUIScene.IapWidget.CurrentLicence.optionId, SystemUIScene.IapWidget.CurrentLicence.venderId);
		SystemUIScene.LoadingSpinner.Show();
		yield return UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(DataProvider.Load(new List<IReceiver> { orderReceiver }, 1f, DataLoadingType.Retry, delegate(bool success)
		{
			isSuccess = success;
		}, showErrors: false));
		SystemUIScene.LoadingSpinner.Hide();
		if (isSuccess)
		{
			// The server order id is stored on the IAP manager, where PayResultCoroutine and
			// CloseOrderCoroutine read it. The state handler is attached just before the store
			// purchase starts.
			iapManager.CurrentOrderID = orderReceiver.Result.orderId;
			iapManager.OnIAPStateChanged += IAPManager_OnStateChanged;
			iapManager.BuyProduct(iapManager.CurrentLicence.productId);
		}
		else
		{
			Debug.Log("Order request failed\nPurchase canceled");
		}
	}

	private void IAPManager_OnStateChanged(PurchaseResult result, string receipt)
	{
		Debug.Log("IAPManager_OnStateChanged " + result);
		// A successful iPhone purchase closes the order with the store receipt. Successes on other
		// platforms report a pay result, and a failure only shows a message.
		if (result == PurchaseResult.Success && Application.platform == RuntimePlatform.IPhonePlayer)
		{
			UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(CloseOrderCoroutine(receipt));
		}
		else if (result == PurchaseResult.Success && Application.platform == RuntimePlatform.Android)
		{
			UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(PayResultCoroutine(result));
		}
		else if (result == PurchaseResult.Success)
		{
			UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(PayResultCoroutine(result));
		}
		else if (result == PurchaseResult.Failed)
		{
			string ok = CommonLocalization.Ok;
			string purchaseFail = CommonLocalization.PurchaseFail;
			SystemUIScene.AppMessageBox.Show(purchaseFail, ok);
		}
		// Always unsubscribes, so each CreateOrder subscription handles exactly one purchase
		// result.
		SystemUIScene.IapManager.OnIAPStateChanged -= IAPManager_OnStateChanged;
		Debug.Log("-= IAPManager_OnStateChanged");
	}

	private IEnumerator PayResultCoroutine(PurchaseResult result)
	{
		// Encodes success as "1" and anything else as "0"; both callers pass only
		// PurchaseResult.Success.
		string num = ((result != PurchaseResult.Success) ? "0" : "1");
		PayResultReceiver payResultReceiver = new PayResultReceiver(SystemUIScene.IapManager.CurrentOrderID, num);
		SystemUIScene.LoadingSpinner.Show();
		yield return UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(DataProvider.Load(new List<IReceiver> { payResultReceiver }, 1f, DataLoadingType.Retry, null, showErrors: false));
		SystemUIScene.LoadingSpinner.Hide();
		ShowPurchaseResult(payResultReceiver.Result.result, payResultReceiver.Result.errorDescription);
	}

	private IEnumerator CloseOrderCoroutine(string receipt)
	{
		Debug.Log("CloseOrderCoroutine - Started");
		CloseOrderReceiver closeOrderReceiver = new CloseOrderReceiver(SystemUIScene.IapManager.CurrentOrderID, _isSandbox, receipt);
		SystemUIScene.LoadingSpinner.Show();
		yield return UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(DataProvider.Load(new List<IReceiver> { closeOrderReceiver }, 1f, DataLoadingType.Retry, null, showErrors: false));
		SystemUIScene.LoadingSpinner.Hide();
		// Whatever result string the server returns decides which message ShowPurchaseResult
		// shows.
		ShowPurchaseResult(closeOrderReceiver.Result.result, closeOrderReceiver.Result.errorDescription);
	}

	private void ShowPurchaseResult(string result, string reason = null)
	{
		Debug.Log("ShowResult - " + result);
		Debug.Log("Error Description - " + reason);
		string ok = CommonLocalization.Ok;
		// Only the exact string "Fail" counts as failure. Any other result, including null, shows
		// success and reloads the current scene when OK is pressed.
		if (result == "Fail")
		{
			string purchaseFail = CommonLocalization.PurchaseFail;
			SystemUIScene.AppMessageBox.Show(purchaseFail, ok);
			return;
		}
		string purchaseSuccess = CommonLocalization.PurchaseSuccess;
		Action okCallback = delegate
		{
			UnitySingleton<NavigationService>.Instance.ReloadCurrentScene();
		};
		SystemUIScene.AppMessageBox.Show(purchaseSuccess, ok, okCallback);
	}

	private IEnumerator DownloadPackage(MenuPackageViewController packageController)
	{
		// Set by the progress cancel callback and checked after each load stage. Each cancel exit
		// ends the progress, hides the splash and clears IsDataLoading.
		bool canceled = false;
		yield return StartCoroutine(SystemUIScene.Instance.ShowSplashScreen(instant: false));
		base.IsDataLoading = true;
		DataProvider.BeginLoadingProgress(cancelable: true, delegate
		{
			canceled = true;
		});
		// Stage one loads video data, inventory and one behaviour receiver per lesson. The
		// receivers are given this scene, and the next stage reads _loadedPackageLessons.
		List<IReceiver> receivers = new List<IReceiver>
		{
			new VideoDataReceiver(),
			new InventoryModelReceiver()
		};
		foreach (Dramevio.LessonsStructure.Model.Lesson lesson in packageController.PackageData.Lessons)
		{
			receivers.Add(new LessonBehaviourReceiver(this, lesson.Id));
		}
		// Progress weights: 0.1 for this stage, 0.2 shared across the lessons' localization loads,
		// and 0.7 shared across resource batches, which adds up to 1.
		yield return UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(DataProvider.Load(receivers, 0.1f, DataLoadingType.RetryCancel, null, showSpeed: true));
		if (canceled)
		{
			DataProvider.EndLoadingProgress();
			SystemUIScene.Instance.HideSplashScreen();
			base.IsDataLoading = false;
			yield break;
		}
		receivers.Clear();
		List<string> resources = new List<string>();
		// Keeps the localization set that was active before the lesson strings are loaded
		// additively, so it can be restored whether the download finishes or is canceled.
		List<string> loadedDictionaries = UnitySingleton<LocalizationManager>.Instance.CurrentSet;
		foreach (LessonContainer lesson2 in _loadedPackageLessons)
		{
			Debug.Log("Gathering Lesson" + lesson2.lessonId.ToString("000") + " resources");
			// A temporary LessonBehaviour is built from the serialized lesson only to read its
			// resource and string dependencies, then destroyed before its strings load.
			LessonBehaviour lessonBehaviour = new GameObject().AddComponent<LessonBehaviour>();
			lessonBehaviour.SetSerialized(lesson2);
			resources.AddRange(lessonBehaviour.GetResourceDependencies());
			string[] lessonDependencies = UnitySingleton<InventoryManager>.Instance.GetLessonDependencies(lessonBehaviour.lessonInventory.items);
			resources.AddRange(lessonDependencies.Select((string item) => item));
			Debug.Log("Loading Lesson" + lesson2.lessonId.ToString("000") + " localization");
			List<IReceiver> strings = new List<IReceiver>
			{
				new LocalizationReceiver(AppSettings.Instance.UserSettings.Language.ToString(), isAdditive: true, lessonBehaviour.GetStringsDependencies.ToArray())
			};
			UnityEngine.Object.Destroy(lessonBehaviour.gameObject);
			yield return UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(DataProvider.Load(strings, 0.2f / (float)_loadedPackageLessons.Count, DataLoadingType.Retry, null, showSpeed: true));
			if (canceled)
			{
				UnitySingleton<LocalizationManager>.Instance.UpdateCurrentSet(AppSettings.Instance.UserSettings.Language.ToString(), loadedDictionaries);
				DataProvider.EndLoadingProgress();
				SystemUIScene.Instance.HideSplashScreen();
				base.IsDataLoading = false;
				yield break;
			}
		}
		UnitySingleton<LocalizationManager>.Instance.UpdateCurrentSet(AppSettings.Instance.UserSettings.Language.ToString(), loadedDictionaries);
		// Duplicate resources are removed across all lessons before receivers are created, so
		// resources shared by several lessons are requested once.
		resources = AppResourcesManager.ExcludeDuplicateResources(resources);
		receivers.AddRange(ResourceReceiver.CreateResourceRecievers(resources.Select((string item) => AppResourcesManager.GetResourceDescriptor(item)).ToList()));
		// The literal 15 matches _PACKAGE_LOADING_RESOURCES_COUNT. For example, 37 receivers give
		// ceil(37/15) = 3 batches covering indexes 0–14, 15–29 and 30–36, each weighted 0.7/3.
		int packsCount = (int)Math.Ceiling((float)receivers.Count / 15f);
		for (int i = 0; i < packsCount; i++)
		{
			List<IReceiver> receiversPack = receivers.GetRange(i * _PACKAGE_LOADING_RESOURCES_COUNT, Mathf.Min(_PACKAGE_LOADING_RESOURCES_COUNT, receivers.Count - i * _PACKAGE_LOADING_RESOURCES_COUNT));
			yield return UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(DataProvider.Load(receiversPack, 0.7f / (float)packsCount, DataLoadingType.Retry, null, showSpeed: true));
			if (canceled)
			{
				UnitySingleton<ResourceManager>.Instance.UnregisterAll();
				DataProvider.EndLoadingProgress();
				SystemUIScene.Instance.HideSplashScreen();
				base.IsDataLoading = false;
				yield break;
			}
			// Resources are unregistered after every batch and on cancel, so they are not kept
			// registered in the ResourceManager after loading.
			UnitySingleton<ResourceManager>.Instance.UnregisterAll();
		}
		// Checks the local database again, so the package's downloaded flag reflects the lesson
		// files now on disk.
		CheckPackageDownloaded(packageController);
		DataProvider.EndLoadingProgress();
		SystemUIScene.Instance.HideSplashScreen();
		base.IsDataLoading = false;
	}

	private string GetPrice(ValidityPeriod period)
	{
		// Store vendors get their price from the IAP manager by item id; any other vendor uses the
		// price string from the server.
		if (period.vendors[0].venderName == "Apple Store" || period.vendors[0].venderName == "Google Play")
		{
			return SystemUIScene.IapManager.GetPurchasePrice(period.vendors[0].itemId);
		}
		return period.price;
	}

	private List<string> GetVideoResourceDependencies()
	{
		List<string> list = new List<string>();
		// Returns the image key of each video, or an empty list when the video dictionary is null.
		if (UnitySingleton<App>.Instance.VideoData.videos != null)
		{
			IEnumerable<string> collection = UnitySingleton<App>.Instance.VideoData.videos.Select((KeyValuePair<string, VideoData> video) => video.Value.image);
			list.AddRange(collection);
		}
		return list;
	}
}
