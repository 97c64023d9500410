/*
 * Runs a spray game. The player drags a tool over surfaces, and while dragging, roughly once a
 * second a ray along the tool's forward axis hits DirtyControllers on the WipeLayer. Controllers
 * from wipeableVars start fully dirty and lose 1/spraysCount per hit. Controllers from
 * invertWipeableVars start clean and gain the same amount per hit. Progress combines both groups
 * and drives the progress widget and the complete button, which sets the score. Five seconds after
 * a drag ends, the tool jumps back to its starting pose unless a new drag starts first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AppNavigationService;
using Dramevio.Common.Tasks;
using Dramevio.GameEntity.Properties;
using Dramevio.GameEntity.Variables;
using Dramevio.Hospitality.Lessons;
using Dramevio.LessonScenario;
using UnityEngine;

[Name("Spray")]
[Category("Minigames/Basic")]
public class SprayMinigame : Minigame
{
    private const float _DRAG_TIMEOUT = 5f;
    private const float _RAYCAST_LENGHT = 10f;
    public string idleState = "idle";
    public string sprayState = "spray";
    /// <summary>
    /// Number of hits that fully change one controller; for example, 4 gives 0.25 per hit.
    /// </summary>
    public int spraysCount = 1;
    public GameObjectSceneVar toolVar;
    public float toolDist;
    public TapMinigame.TappableObject.AffectedObject affectedObject;
    public List<SurfaceVar> surfaceVars;
    public List<WipeableVar> wipeableVars = new List<WipeableVar>();
    public List<WipeableVar> invertWipeableVars = new List<WipeableVar>();
    private GameUIScene _gameUIScene;
    private DragProperty _tool;
    private Vector3 _startToolPos;
    private Quaternion _startToolOrient;
    private Coroutine _checkTimeoutCoroutine;
    private List<DirtyController> _dirtyControllers = new List<DirtyController>();
    private List<DirtyController> _invertDirtyControllers = new List<DirtyController>();
    /// <summary>
    /// Countdown between sprays. A drag start sets it to 0, so the first drag frame sprays at once.
    /// </summary>
    private float _timer = 0.55f;

    protected override void OnMinigameStart()
    {
        base.OnMinigameProgressChange += OnMinigameProgressChange;

        _gameUIScene = NavigationService.Instance.GetLoadedScene<GameUIScene>();
        _gameUIScene.progressWidget.Show();

        _tool = toolVar.GOBehaviour.GetProperty<DragProperty>();
        _tool.OnDragStart += tool_OnDragStart;
        _tool.OnDrag += tool_OnDrag;
        _tool.OnDragEnd += tool_OnDragEnd;
        _tool.offsetFromSurface = toolDist;
        // The tool is picked up out of the listed surfaces and kept toolDist away from them.
        _tool.SetDragMode(DragProperty.DragModes.PickUpOutOfSurface, surfaceVars.Select(sVar => { return sVar.SurfaceProperty; }).ToList());
        _tool.enabled = true;
        // Starting pose used by CCheckState to put the tool back.
        _startToolPos = _tool.goBehaviour.transform.position;
        _startToolOrient = _tool.goBehaviour.transform.rotation;


        foreach (var wipeableVar in wipeableVars)
        {
            var wipble = wipeableVar.WipeProperty;
            wipble.enabled = true;

            foreach (var dirtyController in wipble.dirtyControllers)
            {
                // A DirtyLevel of 1 means fully dirty, so these begin with no progress.
                dirtyController.DirtyLevel = 1;
            }

            foreach (var dirtyController in wipble.dirtyControllers)
            {
                _dirtyControllers.Add(dirtyController);
            }
        }
        foreach (var wipeableVar in invertWipeableVars)
        {
            var wipble = wipeableVar.WipeProperty;
            wipble.enabled = true;

            foreach (var dirtyController in wipble.dirtyControllers)
            {
                dirtyController.DirtyLevel = 0;
            }

            foreach (var dirtyController in wipble.dirtyControllers)
            {
                _invertDirtyControllers.Add(dirtyController);
            }
        }

        foreach (var surface in surfaceVars)
        {
            surface.SurfaceProperty.enabled = true;
        }
    }

    protected override void OnMinigameStop()
    {
        base.OnMinigameStop();
        _gameUIScene.progressWidget.Hide();

        _tool.OnDragStart -= tool_OnDragStart;
        _tool.OnDrag -= tool_OnDrag;
        _tool.OnDragEnd -= tool_OnDragEnd;
        _tool.enabled = false;

        foreach (var surface in surfaceVars)
        {
            surface.SurfaceProperty.enabled = false;
        }
    }

    private void OnMinigameProgressChange(float progress)
    {
        _gameUIScene.progressWidget.Progress = progress;
        // In practice mode the complete button appears only once the clamped progress is within
        // 0.01 of 1. In other modes it appears on any progress change.
        if (Dramevio.Hospitality.Lessons.LessonBehaviour.Current.minigameMode == MinigameMode.Practice)
        {
            if (Math.Abs(Mathf.Clamp01(progress) - 1) < 0.01f)
            {
                _gameUIScene.completeButtonWidget.Show(CompleteBtnClick);
            }
        }
        else
        {
            _gameUIScene.completeButtonWidget.Show(CompleteBtnClick);
        }

        // The affected object's state is set again on every progress change, but only when both
        // its id and its state are set.
        if (!string.IsNullOrEmpty(affectedObject.Id.ObjectID) && !string.IsNullOrEmpty(affectedObject.State))
        {
            affectedObject.Id.GOBehaviour.SetState(affectedObject.State);
        }
    }

    private void CompleteBtnClick()
    {
        // The product is truncated; for example, maxScore 10 with progress 0.75 gives a score of
        // 7.
        Score = (int)(maxScore * Progress);
        Stop(false);
    }

    private void tool_OnDragStart(object sender, DragProperty.DraggableEventArgs e)
    {
        toolVar.GOBehaviour.SetState(sprayState);
        _timer = 0;
        if (_checkTimeoutCoroutine != null)
        {
            // Cancels a pending reset so the tool is not snapped back in the middle of a drag.
            CoroutinesManager.Instance.StopCoroutine(_checkTimeoutCoroutine);
        }
    }

    private void tool_OnDragEnd(object sender, DragProperty.DraggableEventArgs e)
    {
        toolVar.GOBehaviour.SetState(idleState);
        _checkTimeoutCoroutine = CoroutinesManager.Async(CCheckState());
    }

    private void tool_OnDrag(object sender, DragProperty.DraggableEventArgs e)
    {
        // Time counts down only while drag events arrive. After each spray the countdown restarts
        // at 1, so sprays come about a second apart.
        _timer -= Time.deltaTime;
        if (_timer > 0)
        {
            return;
        }

        _timer = 1;
        var ray = new Ray(e.property.goBehaviour.transform.position, e.property.goBehaviour.transform.forward);
        // The mask keeps only the WipeLayer bit, so hits on other layers are ignored.
        var hits = Physics.RaycastAll(ray, _RAYCAST_LENGHT, 1 << LayerMask.NameToLayer("WipeLayer"));
        if (hits.Any())
        {
            foreach (var hit in hits)
            {
                var dController = hit.collider.GetComponent<DirtyController>();
                if (dController != null)
                {
                    float sprayProcent = (1f / spraysCount);
                    // A controller found in both lists is both cleaned and dirtied by the same
                    // hit.
                    if (_dirtyControllers.Contains(dController))
                    {
                        dController.ReduceSoiling(sprayProcent);
                    }

                    if (_invertDirtyControllers.Contains(dController))
                    {
                        dController.IncreaseSoiling(sprayProcent);
                    }

                    UpdateProgress();
                }
            }
        }
    }

    private IEnumerator CCheckState()
    {
        yield return new WaitForSeconds(_DRAG_TIMEOUT);
        _tool.goBehaviour.transform.position = _startToolPos;
        _tool.goBehaviour.transform.rotation = _startToolOrient;
    }

    /// <summary>
    /// The normal group scores the mean of (1−DirtyLevel), the inverted group scores the mean
    /// DirtyLevel, and the result averages the groups that are not empty. Example: normal levels
    /// 0.5 and 0 give 0.75, inverted level 0.5 gives 0.5, and Progress becomes 0.625.
    /// </summary>
    private void UpdateProgress()
    {
        var count = 0;
        var progress = 0f;
        if (_dirtyControllers.Count > 0)
        {
            progress = _dirtyControllers.Sum(t => (1.0f - t.DirtyLevel)) / _dirtyControllers.Count;
            count += 1;
        }

        var progressInvert = 0f;
        if (_invertDirtyControllers.Count > 0)
        {
            progressInvert = (1 - _invertDirtyControllers.Sum(t => (1.0f - t.DirtyLevel)) / _invertDirtyControllers.Count);
            count += 1;
        }

        Progress = (progress + progressInvert) / count;
    }

    public override void OnDebugFinishRight()
    {
        // Sets every controller to its target level so progress reaches 1 before completing.
        foreach (var dController in _dirtyControllers)
        {
            dController.DirtyLevel = 0;
        }
        foreach (var dController in _invertDirtyControllers)
        {
            dController.DirtyLevel = 1;
        }

        UpdateProgress();
        CompleteBtnClick();
        _gameUIScene.completeButtonWidget.Hide();
    }

    public override void OnDebugFinishWrong()
    {
        // A wrong debug finish does the same as a right one.
        OnDebugFinishRight();
    }
}
