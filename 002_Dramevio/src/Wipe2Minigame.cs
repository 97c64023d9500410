/*
 * Runs a wipe minigame in which the player drags a tool. Each drag step raycasts from the main
 * camera through the tool onto the WipeLayer, cleaning normal dirt controllers and soiling
 * inverted ones. Starting the minigame hooks the tool's drag events, picks spline or surface drag
 * mode, resets dirt levels and fills the hit-tracking dictionary that the drag handler reads. Dirt
 * changes feed UpdateProgress; the base class reports that Progress back through
 * OnMinigameProgressChange to the progress widget and complete button. Ending a drag starts a
 * timer that returns the tool to its start pose unless a new drag cancels it first.
 */
using System.Collections;
using System.Linq;
using Dramevio.Common.Tasks;
using Dramevio.GameEntity.Properties;
using Dramevio.GameEntity.Variables;
using Dramevio.Hospitality.Boundaries;
using Dramevio.Hospitality.Lessons;
using Dramevio.Tutorial;
using UnityEngine;
using System.Collections.Generic;
using AppNavigationService;
using UI.Scenes;

[Name("Wipe")]
[Category("Minigames/Basic")]
public class Wipe2Minigame : Minigame
{
    /// <summary>
    /// Seconds after a drag ends before CCheckState snaps the tool back to its start pose.
    /// </summary>
    private const float _DRAG_TIMEOUT = 5;
    /// <summary>
    /// Maximum length of the wipe raycast from the camera, in world units.
    /// </summary>
    private const float _RAYCAST_LENGHT = 10;

    public string idleState = string.Empty;
    public string sprayState = string.Empty;

    public GameObjectSceneVar toolVar;
    /// <summary>
    /// When its propertyKey is set, the tool follows this spline instead of the listed surfaces.
    /// </summary>
    public ObjectPropertyVar splineSurface = new ObjectPropertyVar()
    { PropertyType = typeof(SplineSurfaceProperty) };

    public List<SurfaceVar> surfaceVars = new List<SurfaceVar>();
    public List<WipeableVar> wipeableVars = new List<WipeableVar>();
    /// <summary>
    /// Wipeables that start clean and get dirtier when wiped, so their progress counts the other
    /// way.
    /// </summary>
    public List<WipeableVar> invertWipeableVars = new List<WipeableVar>();
    private List<DirtyController> _dirtyControllers = new List<DirtyController>();
    private List<DirtyController> _invertDirtyControllers = new List<DirtyController>();

    public float toolDist;
    /// <summary>
    /// Multiplier on the per-step wipe amount computed in tool_OnDrag.
    /// </summary>
    public float wipeFactor = 2f;


    private DragProperty _tool;
    /// <summary>
    /// Per controller, whether the previous drag step already hit it; wiping is applied only from
    /// the second consecutive hit, since a distance needs a prior point.
    /// </summary>
    private Dictionary<DirtyController, bool> _isDirtHittedLast = new Dictionary<DirtyController, bool>();
    /// <summary>
    /// Latest hit point, shared by all controllers, so a hit measures its distance from whichever
    /// controller was hit just before.
    /// </summary>
    private Vector3 _lastPoint;

    private GameUIScene _gameUIScene;

    private Vector3 _startToolPos;
    private Quaternion _startToolOrient;

    private Coroutine _checkTimeoutCoroutine;

    protected override void OnMinigameStart()
    {
        base.OnMinigameProgressChange += OnMinigameProgressChange;
        _gameUIScene = UnitySingleton<NavigationService>.Instance.GetLoadedScene<GameUIScene>();
        _gameUIScene.progressWidget.Show(0);

        _tool = toolVar.GOBehaviour.GetProperty<DragProperty>();
        _tool.OnDragStart += tool_OnDragStart;
        _tool.OnDrag += tool_OnDrag;
        _tool.OnDragEnd += tool_OnDragEnd;

        _tool.offsetFromSurface = toolDist;
        // A non-empty propertyKey selects spline movement; otherwise the tool is picked up and
        // moved over every listed surface.
        if (!string.IsNullOrEmpty(splineSurface.propertyKey))
            _tool.SetDragMode(DragProperty.DragModes.SplineMovement, (SplineSurfaceProperty)splineSurface.Property);
        else
            _tool.SetDragMode(
                DragProperty.DragModes.PickUpOutOfSurface, 
                surfaceVars.Select(sVar => sVar.SurfaceProperty).ToList()
                );

        _tool.enabled = true;

        // Saved so CCheckState can restore this pose after the idle timeout.
        _startToolPos = _tool.goBehaviour.transform.position;
        _startToolOrient = _tool.goBehaviour.transform.rotation;
        foreach (WipeableVar wVar in wipeableVars)
        {
            WipeProperty wProperty = wVar.WipeProperty;
            wProperty.enabled = true;
            foreach (DirtyController dc in wProperty.dirtyControllers)
            {
                // Normal wipeables start fully dirty at 1 and are tracked for cleaning.
                dc.DirtyLevel = 1;
                _dirtyControllers.Add(dc);
                // Dictionary.Add throws if a controller is listed twice, including once in each
                // list, because both lists share this dictionary.
                _isDirtHittedLast.Add(dc, false);
            }
        }

        foreach (WipeableVar wVar in invertWipeableVars)
        {
            WipeProperty property = wVar.WipeProperty;
            property.enabled = true;
            foreach (DirtyController dc in property.dirtyControllers)
            {
                // Inverted wipeables start clean at 0.
                dc.DirtyLevel = 0;

            }
            foreach (DirtyController dc in property.dirtyControllers)
            {
                _invertDirtyControllers.Add(dc);
                _isDirtHittedLast.Add(dc, false);
            }
        }

        foreach (SurfaceVar sVar in surfaceVars)
        {
            sVar.SurfaceProperty.enabled = true;
        }
    }

    protected override void OnMinigameStop()
    {
        base.OnMinigameStop();
        _gameUIScene.progressWidget.Hide();
        // Unhooks the handlers added in OnMinigameStart, so drags made after the stop change
        // nothing.
        _tool.OnDragStart -= tool_OnDragStart;
        _tool.OnDrag -= tool_OnDrag;
        _tool.OnDragEnd -= tool_OnDragEnd;
        _tool.enabled = false;

        foreach (SurfaceVar sVar in surfaceVars)
        {
            SurfaceProperty property = sVar.SurfaceProperty;
            property.enabled = false;
        }
    }

    private void OnMinigameProgressChange(float progress)
    {
        _gameUIScene.progressWidget.Progress = progress;
        // In practice mode the complete button appears only within 0.01 of full progress, so 0.995
        // shows it and 0.98 does not; in other modes any progress change shows it.
        if (LessonBehaviour.Current.minigameMode == MinigameMode.Practice)
        {
            if (Mathf.Abs(Mathf.Clamp01(progress) - 1) < 0.01f )
            {
                _gameUIScene.completeButtonWidget.Show(CompleteBtnClick);
            }
        }
        else
        {
            _gameUIScene.completeButtonWidget.Show(CompleteBtnClick);
        }
    }

    private void CompleteBtnClick()
    {
        // Score scales linearly with Progress: maxScore 100 and Progress 0.75 give 75, with any
        // fraction truncated toward zero.
        Score = (int) (maxScore * Progress);
        Stop(false);
    }

    private void tool_OnDragStart(object sender, DragProperty.DraggableEventArgs e)
    {
        toolVar.GOBehaviour.SetState(sprayState, false);
        // A new drag cancels a pending reset, so the tool is not moved while it is held.
        if (_checkTimeoutCoroutine != null)
        {
            UnitySingleton<CoroutinesManager>.Instance.StopCoroutine(_checkTimeoutCoroutine);
        }
    }

    private void tool_OnDragEnd(object sender, DragProperty.DraggableEventArgs e)
    {
        toolVar.GOBehaviour.SetState(idleState, false);
        // The coroutine is kept so the next tool_OnDragStart can stop it.
        _checkTimeoutCoroutine = CoroutinesManager.Async(CCheckState());
    }

    private void tool_OnDrag(object sender, DragProperty.DraggableEventArgs e)
    {
        Vector3 rayOrigin = Camera.main.transform.position;
        // The ray runs from the camera through the tool's position, so it hits the dirt that
        // appears under the tool on screen.
        Ray ray = new Ray(rayOrigin, (e.property.goBehaviour.transform.position - Camera.main.transform.position).normalized);

        RaycastHit[] hits = Physics.RaycastAll(ray, _RAYCAST_LENGHT, ( 1 << LayerMask.NameToLayer("WipeLayer")));
        if (hits.Any())
        {
            foreach (RaycastHit hit in hits)
            {
                DirtyController dc = hit.collider.GetComponent<DirtyController>();
                if (dc != null && _isDirtHittedLast.ContainsKey(dc))
                {
                    // The first hit of a stroke only records a starting point and wipes nothing.
                    if (!_isDirtHittedLast[dc])
                    {
                        _isDirtHittedLast[dc] = true;
                    }
                    else
                    {
                        // The wipe amount is the squared distance moved, relative to the
                        // collider's squared bounds size: a 0.1 step on bounds of magnitude 1 with
                        // wipeFactor 2 gives 2 * 0.01 / 1 = 0.02.
                        float factor = wipeFactor * ((hit.point - _lastPoint).sqrMagnitude
                                                     / dc.dirtyCollider.bounds.size.sqrMagnitude);

                        if (_dirtyControllers.Contains(dc))
                        {
                            dc.ReduceSoiling(factor);
                        }

                        if (_invertDirtyControllers.Contains(dc))
                        {
                            dc.IncreaseSoiling(factor);
                        }
                        UpdateProgress();
                    }

                    _lastPoint = hit.point;
                }
            }
        }
        else
        {
            // A step with no hits resets every controller, so the next hit starts a new stroke
            // instead of measuring a jump.
            foreach (DirtyController dc in _isDirtHittedLast.Keys.ToList())
            {
                _isDirtHittedLast[dc] = false;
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
    /// Averages the cleaned fraction of normal controllers with the dirty fraction of inverted
    /// ones, each group weighted equally whatever its size. Normal levels 0.2 and 0.6 give 0.6 and
    /// an inverted level of 0.5 gives 0.5, so Progress is 0.55.
    /// </summary>
    private void UpdateProgress()
    {
        int count = 0;

        float progress = 0;
        if (_dirtyControllers.Count > 0)
        {
            progress = _dirtyControllers.Sum(t => 1f - t.DirtyLevel) / _dirtyControllers.Count;
            // count holds the number of non-empty groups and is used as the divisor.
            count++;
        }
        
        float invProgress = 0;
        if (_invertDirtyControllers.Count > 0)
        {
            invProgress = 1 - _invertDirtyControllers.Sum(t => 1f - t.DirtyLevel) / _invertDirtyControllers.Count;
            count++;
        }
        
        Progress = (progress + invProgress) / count;
    }

    /// <summary>
    /// Forces a perfect result: normal controllers are fully clean and inverted ones fully dirty,
    /// then the game scores and stops as the complete button would.
    /// </summary>
    public override void OnDebugFinishRight()
    {
        foreach (DirtyController dirtyController in _dirtyControllers)
        {
            dirtyController.DirtyLevel = 0;
        }

        foreach (DirtyController dirtyController in _invertDirtyControllers)
        {
            dirtyController.DirtyLevel = 1;
        }
        UpdateProgress();
        CompleteBtnClick();
        _gameUIScene.completeButtonWidget.Hide();
    }

    public override void OnDebugFinishWrong()
    {
        // A wrong debug finish is handled the same as a right one.
        OnDebugFinishRight();
    }
}
