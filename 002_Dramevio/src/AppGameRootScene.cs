/*
 * Runs a lesson minigame: OnStart loads the scene data and initializes the lesson behaviour, and
 * then InitGameServices loads the HUD scene additively, loads the trolley widget scene when
 * needed, and initializes the game controller before the scenario starts. The scene subscribes to
 * the controller's video-click and scenario-finished events. When the scenario finishes, it builds
 * a lesson report from the score and the cached lesson data, then unsubscribes both handlers.
 * Video playback sets IsDataLoading while the clip loads, which changes what the back key does,
 * and background music is stopped for the clip and restarted afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TrolleyInventoryService;
using TrolleyWidgetSpace;
using UnityEngine;

/// <summary>
/// Root scene of the minigame process
/// </summary>
public class AppGameRootScene : HKAppScene
{
    private const string _SCENE_NAME = "App-Game";
    private Dramevio.Hospitality.Lessons.LessonBehaviour _lessonBehaviour;
    private Dramevio.LessonsStructure.Model.Lesson _lessonData;
    /// <summary>
    /// Unity scene name
    /// </summary>
    public static string UnitySceneName { get { return _SCENE_NAME; } }

    private GameController _gameController;
    
    private VideoLoader _videoLoader;

    private GameUIScene _gameUiScene;

    /// <summary>
    /// Extends the base string list with the lesson's own strings only when a lesson behaviour
    /// exists; Unity's object truth test also treats a destroyed behaviour as absent.
    /// </summary>
    public override List<string> GetStringsDependencies
    {
        get
        {
            var list = base.GetStringsDependencies;
            if (_lessonBehaviour)
            {
                var dependencies = _lessonBehaviour.GetStringsDependencies;
                list.AddRange(dependencies);
            }
            return list;
        }
    }

    /// <summary>
    /// Current lesson behaviour
    /// </summary>
    public Dramevio.Hospitality.Lessons.LessonBehaviour CurrentLessonBehaviour
    {
        // On first access this creates a new "Lesson" GameObject carrying the behaviour, so later
        // reads return that same component.
        get
        {
            if (_lessonBehaviour == null)
                _lessonBehaviour = new GameObject("Lesson")
                    .AddComponent<Dramevio.Hospitality.Lessons.LessonBehaviour>();

            return _lessonBehaviour;
        }
    }

    /// <summary>
    /// Current lesson data
    /// </summary>
    public Dramevio.LessonsStructure.Model.Lesson LessonData
    {
        // Read from the navigation context parameters once and cached; the scenario-finished
        // handler checks this cached field and skips the report while it is still null.
        get
        {
            if (_lessonData == null)
                _lessonData = Context.GetParam<Dramevio.LessonsStructure.Model.Lesson>();
            return _lessonData;
        }
    }

    public override IEnumerator OnStart()
    {
        // Order matters: the base start, then the scene data, then the lesson behaviour's
        // Initialize must finish before InitGameServices, because the HUD setup reads its videoId
        // and inventory and StartScenario receives it.
        yield return StartCoroutine(base.OnStart());

        yield return StartCoroutine(DataProvider.LoadScene(this, true));

        if (_videoLoader == null)
            _videoLoader = new VideoLoader();

        yield return StartCoroutine(_lessonBehaviour.Initialize());

        yield return StartCoroutine(InitGameServices());

        // _gameController is assigned inside InitGameServices, so this call relies on that
        // coroutine having completed.
        _gameController.StartScenario(_lessonBehaviour);

        // Bindings are refreshed once everything is loaded, just before the loading progress is
        // ended.
        Dramevio.Common.Resources.ResourceManager.Instance.UpdateAllBindings();

        DataProvider.EndLoadingProgress();
    }

    public override IEnumerator OnNavigatedFrom(AppNavigationService.NavigationContext context)
    {
        yield return StartCoroutine(base.OnNavigatedFrom(context));
    }

    private IEnumerator InitGameServices()
    {
        yield return StartCoroutine(
            AppNavigationService.NavigationService.Instance.LoadSceneAdditiveAsync<GameUIScene>(false));
        _gameUiScene = AppNavigationService.NavigationService.Instance.GetLoadedScene<GameUIScene>();

        //Setting Video available
        _gameUiScene.gameHUD.isVideoAvailable = !string.IsNullOrEmpty(_lessonBehaviour.videoId);
        // Both the Video and Mentor buttons are shown only when the lesson has a non-empty
        // videoId.
        _gameUiScene.gameHUD.SetButtonActive(HudButton.Video, !string.IsNullOrEmpty(_lessonBehaviour.videoId));
        _gameUiScene.gameHUD.SetButtonActive(HudButton.Mentor, !string.IsNullOrEmpty(_lessonBehaviour.videoId));
		
        // The trolley widget scene is loaded only for lessons with inventory items; if no
        // TrolleyWidgetController is found afterwards, InventoryManager.Init is not called here.
        if (_lessonBehaviour.lessonInventory.items.Count > 0)
        {
            yield return StartCoroutine(
                AppNavigationService.NavigationService.Instance.LoadSceneAdditiveAsync<TrolleyWidgetScene>(false));
        }

        var trolleyWidgetFactory = FindObjectOfType<TrolleyWidgetController>();

        if (trolleyWidgetFactory)
        {
            var widget = trolleyWidgetFactory.WidgetGo;
            InventoryManager.Instance.Init(_lessonBehaviour.lessonInventory, widget);
        }

        _gameController = GameController.Instance;
        yield return StartCoroutine(_gameController.Initialize(_gameUiScene));

        // Handlers attach only after Initialize; GameController_OnScenarioFinished removes both
        // again, so a finished scenario detaches this scene from the controller.
        _gameController.OnVideoPlayClick += GameController_OnVideoPlayClick;
        _gameController.OnScenarioFinished += GameController_OnScenarioFinished;

        yield return new WaitForEndOfFrame();
    }

    private void GameController_OnScenarioFinished(Dramevio.Hospitality.Lessons.LessonBehaviour scenario)
    {
        // When the lesson data was never cached, no report is built and only the unsubscription
        // below runs.
        if (_lessonData != null)
        {
            // Send report to db
            var completePercent = 100f * ((float) scenario.CurrentScore / scenario.MaxScore);
            // Example: 7 of 10 points gives completePercent 70, so with StarsCount 2 and
            // MaxStarsCount 3, userStars is min(3, 3) = 3; 4 of 10 gives 40 and adds no star. The
            // int cast truncates, so 2 of 3 points (66.67) reports score 66.
            var userStars = Mathf.Min(_lessonData.StarsCount +
                                      (completePercent >= 50f ? 1 : 0), _lessonData.MaxStarsCount);

            // starsEarned is 1 only when a star was added, so a lesson already at the cap
            // reports 0.
            var report = new Dramevio.Common.Requests.Remote.LessonResultRequest.LessonReportData
            {
                userid = Dramevio.Core.AppSettings.Instance.AuthSettings.UserID,
                lessonid = _lessonData.Id,
                packageid = _lessonData.ParentPackage.Id,
                categoryid = _lessonData.ParentPackage.ParentCategory.Id,
                guid = System.Guid.NewGuid().ToString("N"),
                timespent_starttime = scenario.StartTime.ToString(),
                timespent_endtime = scenario.EndTime.ToString(),
                correct = scenario.Correct,
                incorrect = scenario.Incorrect,
                score = (int) completePercent,
                status = (completePercent >= 50f) ? 1 : 0,
                points = scenario.CurrentScore,
                maxpoints = scenario.MaxScore,
                stars = userStars,
                starsEarned = (userStars <= _lessonData.StarsCount || completePercent < 50f) ? 0 : 1,
                lessontime = scenario.EndTime - scenario.StartTime,
                outroscore = Mathf.FloorToInt(completePercent),
                asrDiff = "0",
                modename = "vocational_app",
                reportType = "HotelPro"
            };

            Dramevio.Hospitality.Lessons.LessonManager.RegisterReport(report);
        }

        // After this, later video clicks or scenario endings from the controller no longer reach
        // this scene.
        _gameController.OnVideoPlayClick -= GameController_OnVideoPlayClick;
        _gameController.OnScenarioFinished -= GameController_OnScenarioFinished;
    }

    private void GameController_OnVideoPlayClick(Dramevio.Hospitality.Lessons.LessonBehaviour scenario)
    {
        // Only the Yes button is given a callback, PlayIngameVideo; No has none here.
        SystemUIScene.AppMessageBox.Show(Dramevio.Common.Localization.CommonLocalization.VideoConfirm,
            Dramevio.Common.Localization.CommonLocalization.Yes,
            PlayIngameVideo,
            Dramevio.Common.Localization.CommonLocalization.No);
    }

    private void PlayIngameVideo()
    {
        // Step 1. Get video ID
        var videoId = CurrentLessonBehaviour.videoId;
        
        // Step 2. Perform video
        var playVideoTask = new Game.Scenario.Tasks.VideoPlayMinigame {videoKey = videoId}; 
        // Subscribed before execution so the finish handler can restart the music; that handler
        // removes itself from the sender.
        playVideoTask.OnVideoPlayFinished += OnIngameVideoFinished;
        // Stays true until the loader's callback fires, and during that time OnBackKeyPress
        // presses the system cancel button instead of the HUD exit.
        IsDataLoading = true;

        StartCoroutine(_videoLoader.LoadVideo(DataProvider, playVideoTask, isLoaded =>
        {
            IsDataLoading = false;
            if (isLoaded)
            {
                // Music is stopped only when the clip loaded; on failure the music keeps playing
                // and only a log line is written.
                App.Instance.AudioManager.MusicChannel.Stop(false, false);
                playVideoTask.Execute();
            }
            else
            {
                Debug.Log("Failed to load video!");
            }
        }));
    }

    private void OnIngameVideoFinished(Game.Scenario.Tasks.VideoPlayMinigame sender, bool isSuccess)
    {
        // Unsubscribe
        sender.OnVideoPlayFinished -= OnIngameVideoFinished;
		
        // The restart runs through CoroutinesManager rather than this scene's StartCoroutine,
        // waits two frame ends, and plays BackgroundMusic whatever isSuccess is.
        CoroutinesManager.Async(CRestoreMusic());
    }

    private IEnumerator CRestoreMusic()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        App.Instance.AudioManager.MusicChannel.Play(BackgroundMusic);
    }

    public override List<string> GetResourceDependencies()
    {
        var list = base.GetResourceDependencies();
        if (_lessonBehaviour)
        {
            var dependencies = _lessonBehaviour.GetResourceDependencies();
            list.AddRange(dependencies);
        }

        // Inventory dependencies for the lesson items are appended, and then duplicates across the
        // base, lesson and inventory entries are removed.
        var eqList = InventoryManager.Instance.GetLessonDependencies(_lessonBehaviour.lessonInventory.items);
        list.AddRange(eqList.Select(item => item));
        list = AppResourcesManager.ExcludeDuplicateResources(list);

        return list;
    }

    public override void OnBackKeyPress()
    {
        // Priority: an open message box is cancelled first. Otherwise the HUD exit runs only when
        // the HUD exists and nothing is navigating or loading. While loading or navigating, the
        // system cancel button is pressed. In any other case the key does nothing.
        if (SystemUIScene.AppMessageBox.Active)
        {
            SystemUIScene.AppMessageBox.CancelBtnClick();
            return;
        }
        
        if (_gameUiScene != null && _gameUiScene.gameHUD != null && !AppNavigationService.NavigationService.Instance.IsNavigating && IsDataLoading == false)
            _gameUiScene.gameHUD.ExitBtnClick();
        else if (IsDataLoading || AppNavigationService.NavigationService.Instance.IsNavigating)
            SystemUIScene.Instance.CancelButtonClick();
    }
}
