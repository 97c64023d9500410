/*
 * Builds the in-game UI layer by finding one controller per widget type, having each show an
 * instance, keeping those instances and then hiding them all, so gameplay code can reveal each
 * widget later through the read-only properties. Clicks on HUD buttons come in through private
 * handlers that raise this scene's own events for exit, report and video, while the mentor button
 * shows or hides the mentor widget directly. OnStart must run before the properties or the HUD
 * wiring are used; until then every widget property returns null.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using HKData;


public class GameUIScene : HKAppScene
{
    /// <summary>
    /// Parameterless callback used by every event here, so subscribers learn only which event
    /// fired.
    /// </summary>
    public delegate void ClickEvent();


    /// <summary>
    /// Exposed through UnitySceneName as the name of the Unity scene holding this UI.
    /// </summary>
    private const string _SCENE_NAME = "UI-Game";


    /// <summary>
    /// Raised by the HUD report button handler, and also first whenever
    /// ReportWidget_OnReportBtnClick runs.
    /// </summary>
    public event ClickEvent OnReportWidgetBtnClick;
    /// <summary>
    /// Raised only by ReportWidget_OnReportBtnClick, after OnReportWidgetBtnClick has fired.
    /// </summary>
    public event ClickEvent OnReportBtnClick;
    public event ClickEvent OnPlayVideoClick;
    public event ClickEvent OnExitGameClick;


    /// <summary>
    /// Each widget field is set once in OnStart from its controller's ShowInstance, cast with as,
    /// so a result of another type leaves the field null rather than throwing.
    /// </summary>
    private CompleteButtonWidget _completeButtonWidget;
    private CountdownWidget _countdownWidget;
    private CounterWidget _counterWidget;
    private GameMessageWidget _gameMessageWidget;
    private GamePointsWidget _gamePointsWidget;
    private GameResultWidget _gameResultWidget;
    private HintWidget _hintWidget;
    private MentorWidget _mentorWidget;
    private MentorFBWidget _mentorFBWidget;
    private MinigameTaskWidget _minigameTaskWidget;
    private MiniGameLevelWidget _miniGameLevelWidget;
    private ActionProgressWidget _progressWidget;
    private VideoHintWidget _videoHintWidget;

    /// <summary>
    /// Public field that this class never assigns; OnStart subscribes to its events and sets its
    /// buttons, so it must be set before OnStart.
    /// </summary>
    public GameHUDWidget gameHUD;
    
    /// <summary>
    /// Searched in order by GetWidget; this class never fills it.
    /// </summary>
    public List<Widget> widgets;  



    public static string UnitySceneName
    {
        get{ return _SCENE_NAME; }
    }
    

    public HintWidget hintWidget
    {
        get{ return _hintWidget; }
    } 
    public MentorWidget mentorWidget
    {
        get{ return _mentorWidget; }
    }    
    public MentorFBWidget mentorFBWidget
    {
        get{ return _mentorFBWidget; }
    }   
    public MinigameTaskWidget minigameTaskWidget
    {
        get{ return _minigameTaskWidget; }
    }

    public CounterWidget counterWidget
    {
        get{ return _counterWidget; }
    }
    public VideoHintWidget videoHintWidget
    {
        get{ return _videoHintWidget; }
    }
    public CountdownWidget countdownWidget
    {
        get{ return _countdownWidget; }
    }
    public GamePointsWidget gamePointsWidget
    {
        get{ return _gamePointsWidget; }
    }   
    public ActionProgressWidget progressWidget
    {
        get{ return _progressWidget; }
    }   
    public GameResultWidget gameResultWidget
    {
        get{ return _gameResultWidget; }
    }   
    public GameMessageWidget gameMessageWidget
    {
        get{ return _gameMessageWidget; }
    }   
    public MiniGameLevelWidget miniGameLevelWidget
    {
        get{ return _miniGameLevelWidget; }
    }  
    public CompleteButtonWidget completeButtonWidget
    {
        get{ return _completeButtonWidget; }
    }  
    
    /// <summary>
    /// Read by the mentor toggle to choose Show or Hide; OnStart resets it to false.
    /// </summary>
    public bool IsMentorWidgetShowed { get; set; }



    /// <summary>
    /// Returns the first entry that is T or derives from it, so GetWidget&lt;Widget&gt;() returns
    /// the first entry whatever its type; returns null when nothing matches.
    /// </summary>
    public T GetWidget<T>() where T : Widget
    {
        foreach(Widget widget in widgets)
        {
            if(widget is T)
            {
                return widget as T;
            }
        }

        return null;
    }


    /// <summary>
    /// Has no yield before the final yield break, so the whole setup finishes in a single step of
    /// the coroutine.
    /// </summary>
    public override IEnumerator OnStart()
    {
        // FindObjectOfType gives null when no active object of the type exists, and the matching
        // ShowInstance call below would then throw.
        HintWidgetController        hintWidgetController        = FindObjectOfType<HintWidgetController>();
        MentorWidgetController      mentorWidgetController      = FindObjectOfType<MentorWidgetController>();
        MentorFBWidgetController    mentorFBWidgetController    = FindObjectOfType<MentorFBWidgetController>();
        MinigameTaskWidgetController minigameTaskWidgetController = FindObjectOfType<MinigameTaskWidgetController>();
        CounterWidgetController     counterWidgetController     = FindObjectOfType<CounterWidgetController>();
        VideoHintWidgetController   videoHintWidgetController   = FindObjectOfType<VideoHintWidgetController>();
        CountdownWidgetController   countdownWidgetController   = FindObjectOfType<CountdownWidgetController>();
        GamePointsWidgetController   gamePointWidgetController   = FindObjectOfType<GamePointsWidgetController>();
        GameResultWidgetController  gameResultWidgetController  = FindObjectOfType<GameResultWidgetController>();
        GameMessageWidgetController gameMessageWidgetController = FindObjectOfType<GameMessageWidgetController>();
        ActionProgressWidgetController progressWidgetController = FindObjectOfType<ActionProgressWidgetController>();
        MiniGameLevelWidgetController miniGameLevelWidgetController = FindObjectOfType<MiniGameLevelWidgetController>();
        CompleteButtonWidgetController completeButtonWidgetController = FindObjectOfType<CompleteButtonWidgetController>();


        _hintWidget          = hintWidgetController.ShowInstance() as HintWidget;	
        _mentorWidget        = mentorWidgetController.ShowInstance() as MentorWidget;	
        _mentorFBWidget      = mentorFBWidgetController.ShowInstance() as MentorFBWidget;	
        _minigameTaskWidget  = minigameTaskWidgetController.ShowInstance() as MinigameTaskWidget;	
        _counterWidget       = counterWidgetController.ShowInstance() as CounterWidget;	
        _videoHintWidget     = videoHintWidgetController.ShowInstance() as VideoHintWidget;	
        _countdownWidget     = countdownWidgetController.ShowInstance() as CountdownWidget;	
        _gamePointsWidget    = gamePointWidgetController.ShowInstance() as GamePointsWidget;	
        _gameResultWidget    = gameResultWidgetController.ShowInstance() as GameResultWidget;	
        _gameMessageWidget   = gameMessageWidgetController.ShowInstance() as GameMessageWidget;
        _progressWidget      = progressWidgetController.ShowInstance() as ActionProgressWidget;
        _miniGameLevelWidget = miniGameLevelWidgetController.ShowInstance() as MiniGameLevelWidget;
        _completeButtonWidget = completeButtonWidgetController.ShowInstance() as CompleteButtonWidget;

        // Subscribing here means a second run of OnStart would attach each handler again, so every
        // event would fire twice.
        gameHUD.OnReportBtnClick    += GameHUD_OnReportBtnClick;
        gameHUD.OnMentorBtnClick    += GameHUD_OnMentorBtnClick;
        // Routed straight to the handler that raises OnPlayVideoClick.
        gameHUD.OnVideoHintBtnClick += VideoHintWidget_OnPlayBtnClick;
        _videoHintWidget.Hide();
        gameHUD.OnExitBtnClick += GameHUD_OnExitBtnClick;

        // Every widget is created by ShowInstance above and hidden at once, so the game starts
        // with all of them built but invisible.
        _hintWidget.Hide();
        _counterWidget.Hide();
        _progressWidget.Hide();
        _countdownWidget.Hide();
        _gamePointsWidget.Hide();
        _gameResultWidget.Hide();
        _gameMessageWidget.Hide();
        _miniGameLevelWidget.Hide();
        _completeButtonWidget.Hide();
        _mentorWidget.Hide();
        _mentorFBWidget.Hide();
        _minigameTaskWidget.Hide();

        IsMentorWidgetShowed = false;

        
        // The Report, Gloves and FaceMask HUD buttons start disabled.
        gameHUD.SetButtonActive(HudButton.Report, false);
        gameHUD.SetButtonActive(HudButton.Gloves, false);
        gameHUD.SetButtonActive(HudButton.FaceMask, false);


        yield break;
    }


    private void GameHUD_OnExitBtnClick()
    {
        // Skips the call when no one has subscribed, since raising a null event would throw.
        if(OnExitGameClick != null)
        {
            OnExitGameClick();
        }
    }
    private void GameHUD_OnReportBtnClick()
    {
        if(OnReportWidgetBtnClick != null)
        {
            OnReportWidgetBtnClick();
        }
    }

    /// <summary>
    /// Reuses the HUD report handler, so a background click raises OnReportWidgetBtnClick like the
    /// HUD button does.
    /// </summary>
    private void ReportWidget_OnBackgroundClick()
    {
        GameHUD_OnReportBtnClick();
    }

    


    /// <summary>
    /// Raises OnReportWidgetBtnClick first, then OnReportBtnClick.
    /// </summary>
    private void ReportWidget_OnReportBtnClick()
    {
        GameHUD_OnReportBtnClick();

        if(OnReportBtnClick != null)
        {
            OnReportBtnClick();
        }
    }

    private void GameHUD_OnMentorBtnClick()
    {
        // Only chooses between Show and Hide from the flag; this method never changes
        // IsMentorWidgetShowed, so a second click behaves like the first unless other code updates
        // the flag.
        if(IsMentorWidgetShowed == false)
        {
            mentorWidget.Show();
        }
        else
        {
            mentorWidget.Hide();
        }
    }

    private void VideoHintWidget_OnPlayBtnClick()
    {
        // Forwards the HUD video hint click as OnPlayVideoClick when there is a subscriber.
        if(OnPlayVideoClick != null)
        {
            OnPlayVideoClick();
        }
    }
}
