/*
 * Plays one monologue line, with optional dialogue text in a widget and optional audio lip-synced
 * on an actor, then stops itself. A per-frame state machine coroutine starts a short play-state
 * coroutine on each frame while playing. Those coroutines count the audio length down and, once it
 * runs out, switch the state to NONE and stop the minigame a second later. Every started coroutine
 * is tracked so that stopping can end them.
 */
using Dramevio.Common.Tasks;
using Dramevio.GameEntity.Variables;
using Dramevio.Hospitality.Lessons;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Name("Monologue"), Category("Minigames/Basic")]
public class MonologueMinigame : Minigame
{
    public enum ActionState
    {
        NONE,
        PLAYING,
        IDLE
    }

    public GameObjectSceneVar Actor = new GameObjectSceneVar();
    public AudioResourceVar audioVar = new AudioResourceVar();

    [SerializeField]
    private AudioClip _dialogueAudio;

    [SerializeField]
    private string _dialogueText;

    public LocalizedStringVar textVar;

    private bool _playOnResume;
    private ActionState _dialogueState;
    private DialogueWidget _dialogueWidget;
    /// <summary>
    /// Seconds of audio left; set from the clip length in Play and counted down by CPlayState.
    /// Without audio it stays 0, so the first countdown step goes negative and the minigame stops
    /// about a second later.
    /// </summary>
    private float _playTimeRemaining;

    private Coroutine _stateMachineCoroutine;
    /// <summary>
    /// Every coroutine started through CoroutinesManager, kept so that OnMinigameStop can stop
    /// them.
    /// </summary>
    private List<Coroutine> _coroutines;

    protected override void OnMinigameStart()
    {
        _coroutines = new List<Coroutine>(); 
        var widgetController = FindObjectOfType<DialogueWidgetController>();

        _dialogueAudio = audioVar.Value;
        _dialogueText = textVar.Value;


        // The widget is only shown when there is text; Play and OnMinigameStop check it for null.
        if (!string.IsNullOrEmpty(_dialogueText))
        {
            _dialogueWidget = widgetController.ShowInstance() as DialogueWidget;
            _dialogueWidget.Show();
        }

        _stateMachineCoroutine = CoroutinesManager.Async(CStateMachine());
        _coroutines.Add(_stateMachineCoroutine);

        Play();
    }

    /// <summary>
    /// Also stops the state machine, so it starts no more play-state coroutines once the minigame
    /// is stopped.
    /// </summary>
    public override void Stop(bool immediate = false)
    {
        base.Stop(immediate);

        if(_stateMachineCoroutine != null)
        {
            CoroutinesManager.Instance.StopCoroutine(_stateMachineCoroutine);
        }
    }

    protected override void OnMinigameStop()
    {
        foreach(var coroutine in _coroutines)
        {
            if (coroutine == null)
                continue;

            CoroutinesManager.Instance.StopCoroutine(coroutine);
        }

        _coroutines.Clear();

        if (null != _dialogueWidget)
        {
            _dialogueWidget.Hide();
        }
    }

    public override void OnDebugFinishRight()
    {
        Score = maxScore;
        Stop();
    }

    public override void OnDebugFinishWrong()
    {
        Score = 0;
        Stop();
    }

    /// <summary>
    /// While the state is PLAYING, starts one CPlayState per frame; IDLE and NONE do nothing. The
    /// loop runs until it is stopped from outside.
    /// </summary>
    private IEnumerator CStateMachine()
    {       
        while (true)
        {
            switch (_dialogueState)
            {

                case ActionState.PLAYING:
                    var playCoroutine = CoroutinesManager.Async(CPlayState());
                    _coroutines.Add(playCoroutine);
                    break;

                case ActionState.IDLE:
                    break;

                case ActionState.NONE:
                default:
                    break;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Each instance subtracts one frame's time. When the remainder goes negative, it sets NONE,
    /// which ends further spawning, then waits one second and stops. For example, a 3 s clip at 60
    /// fps runs about 180 frames before that happens.
    /// </summary>
    private IEnumerator CPlayState()
    {
        _playTimeRemaining -= Time.deltaTime;
        if (_playTimeRemaining < 0)
        {
            _dialogueState = ActionState.NONE;
            yield return new WaitForSeconds(1);
            Stop();
        }
    }

    private void Play()
    {
        if (null != _dialogueWidget)
        {
            _dialogueWidget.SetState(DialogueState.Idle);
            _dialogueWidget.DialogueText = _dialogueText;
        }

        // The clip length sets the countdown. Lip sync restarts with this clip on the actor's
        // Salsa3D if one is found; otherwise only a warning is logged.
        if (_dialogueAudio)
        {
            _playTimeRemaining = _dialogueAudio.length;
            if (Actor.GOBehaviour)
            {
                var actorSalsa = Actor.GOBehaviour.GetComponentInChildren<CrazyMinnow.SALSA.Salsa3D>();
                if (actorSalsa != null)
                {

                    actorSalsa.Stop();
                    actorSalsa.SetAudioClip(_dialogueAudio);
                    actorSalsa.Play();
                }
                else
                    Debug.LogWarning(Actor.GOBehaviour.name + " has no salsa for lipsync");

            }
        }
        _dialogueState = ActionState.PLAYING;
    }
}
