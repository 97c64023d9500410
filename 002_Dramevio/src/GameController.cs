/*
 * Runs one lesson at a time and keeps the game HUD and result screen in step with its score.
 * Initialize must run first: it stores the UI scene, subscribes to the minigame-finished game
 * event and wires the report, exit and video buttons. StartScenario then records the lesson as
 * current, hooks its start and finish events and starts it. The HUD reads the score from
 * CurrentLesson when the lesson starts and after each scoring minigame. On finish the result
 * widget is shown, listeners are told, and CurrentLesson is cleared. Leaving and restarting go
 * through the navigation service.
 */
using Dramevio.Common.Localization;
using Dramevio.Hospitality.Lessons;
using Dramevio.LessonsStructure.Model;
using System;
using UnityEngine;

public class GameController : UnitySingleton<GameController>
{
    /// <summary>
    /// Can be left unassigned in the Inspector; CurrentPlayer then looks it up in the scene.
    /// </summary>
    [SerializeField]
    private PlayerController _currentPlayer;
    [SerializeField]
    private LessonBehaviour _currentLesson;
    
    /// <summary>
    /// Null until Initialize runs, so every HUD-touching handler below needs Initialize first.
    /// </summary>
    private GameUIScene _gameUIScene;

    #region delegation
    public delegate void ScenarioEventHandler(LessonBehaviour scenario);

    public event GameController.ScenarioEventHandler OnVideoPlayClick;
    public event GameController.ScenarioEventHandler OnScenarioFinished;
    #endregion

    #region properties
    public PlayerController CurrentPlayer
    {
        get
        {
            // FindObjectOfType scans the scene, so the result is cached; if no PlayerController
            // exists it stays null and the scan repeats on each access.
            if (_currentPlayer == null)
            {
                _currentPlayer = FindObjectOfType<PlayerController>();
            }
            return _currentPlayer;
        }
    }
    public LessonBehaviour CurrentLesson
    {
        get { return _currentLesson; }
        set { _currentLesson = value; }
    }

    public Transform SceneRoot
    {
        get { return transform; }
    }
    #endregion

    #region public methods
    /// <summary>
    /// A coroutine that yields one end-of-frame wait after wiring; calling it twice adds every UI
    /// handler twice.
    /// </summary>
    public System.Collections.IEnumerator Initialize(GameUIScene gameUIScene)
    {
        _gameUIScene = gameUIScene;
        
        GameEvent.GameEventHandler.Subscribe(this, LessonEvents.OnMinigameFinished);

        _gameUIScene.OnPlayVideoClick += GameUIScene_OnPlayVideoClick;
        _gameUIScene.OnExitGameClick += GameUIScene_OnExitGameClick;
        _gameUIScene.OnReportBtnClick += GameUIScene_OnReportBtnClick;

        yield return new WaitForEndOfFrame();
    }

    public void StartScenario(LessonBehaviour lessonBehaviour)
    {
        CurrentLesson = lessonBehaviour;
        
        // These handlers are added for each lesson passed in and are not removed here.
        lessonBehaviour.OnScenarioStarted += mainScenario_OnScenarioStarted;
        lessonBehaviour.OnScenarioFinished += mainScenario_OnScenarioFinished;
        lessonBehaviour.StartScenario();
    }
    #endregion

    #region UI handlers
    private void GameUIScene_OnReportBtnClick()
    {
        GameEvent.GameEventHandler.Dispatch(GameEvents.OnReportingSupervisor, new object());
    }
    private void GameUIScene_OnExitGameClick()
    {
        Action onYesAction = () =>
        {
            // Only aborts a lesson that is still running with a focus (a finished lesson is
            // cleared); navigation happens either way.
            if (CurrentLesson != null && CurrentLesson.Focus != null)
            {
                CurrentLesson.AbortScenario();
            }
            AppNavigationService.NavigationService.Instance.GoBack();
        };
        
        // OK runs onYesAction; Cancel passes no action, so the dialog only closes.
        SystemUIScene.AppMessageBox.Show(CommonLocalization.ExitToMenu, CommonLocalization.Ok, onYesAction, CommonLocalization.Cancel, null);
    }
    private void GameUIScene_OnPlayVideoClick()
    {
        // The lesson may be null here once a scenario has finished.
        if (OnVideoPlayClick != null)
            OnVideoPlayClick(this.CurrentLesson);
    }

    #endregion

    #region event handlers
    private void OnMinigameFinished(Minigame action)
    {
        // A zero or negative score changes nothing on screen. The bar is a fraction: 30 of 120
        // points gives 0.25; a MaxScore of zero gives infinity or NaN, not an exception.
        if (action.Score > 0)
        {
            _gameUIScene.gamePointsWidget.Show(null, Vector3.zero, "+" + action.Score);
            _gameUIScene.gameHUD.SubtaskScoreText = CurrentLesson.CurrentScore.ToString();
            _gameUIScene.gameHUD.ScoreValue = (float)CurrentLesson.CurrentScore / (float)CurrentLesson.MaxScore;
        }
    }
    private void mainScenario_OnScenarioStarted(object sender, System.EventArgs e)
    {
        // Resets the HUD to the lesson's starting score and its maximum, with an empty bar.
        _gameUIScene.gameHUD.SubtaskScoreText = CurrentLesson.CurrentScore.ToString();
        _gameUIScene.gameHUD.TotalScoreText = "/" + CurrentLesson.MaxScore;
        _gameUIScene.gameHUD.ScoreValue = 0;
    }
    private void mainScenario_OnScenarioFinished(object sender, System.EventArgs e)
    {
        // Held locally so the score below still reads from this lesson.
        var scenario = CurrentLesson;
        _gameUIScene.gameHUD.Hide();
        Action exitAction = () => AppNavigationService.NavigationService.Instance.GoBack();
        Action restartAction = () => AppNavigationService.NavigationService.Instance.ReloadCurrentScene();

        _gameUIScene.gameHUD.SetButtonEnabled(HudButton.Report, false);
        _gameUIScene.gameHUD.SetButtonEnabled(HudButton.Mentor, false);
        _gameUIScene.gameHUD.SetButtonEnabled(HudButton.Video, false);

        // Null when the current scene was opened without a Lesson parameter; a placeholder name is
        // then shown.
        Lesson lesson = AppNavigationService.NavigationService.Instance.CurrentScene.Context.GetParam<Lesson>();
        string lessonName = lesson == null ? "EditorLessonName" : lesson.Title;
        // Rounded up: 7 of 9 points is 77.8, shown as 78%.
        int score = Mathf.CeilToInt(100f * ((float)scenario.CurrentScore / (float)scenario.MaxScore));
        // With a lesson, a score above 50 gives PassedCount + 1, otherwise PassedCount. Without
        // one, the fraction is scaled to 0–4: 3 of 4 points gives 3.
        float scoreRange = lesson != null ? (score > 50f ? lesson.PassedCount + 1 : lesson.PassedCount) : (float)scenario.CurrentScore / (float)scenario.MaxScore * 4f;

        _gameUIScene.gameResultWidget.Show(
            lessonName,
            "" + score + "%",
            scenario.CurrentScore.ToString(),
            scoreRange,
            exitAction,
            restartAction);

        // Listeners still receive the finished lesson, before it is cleared below.
        if (OnScenarioFinished != null)
            OnScenarioFinished(this.CurrentLesson);

        // With this cleared, the exit dialog skips AbortScenario and only navigates back.
        CurrentLesson = null;
    }
    #endregion
}
