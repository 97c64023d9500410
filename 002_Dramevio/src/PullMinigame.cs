/*
 * Runs a drag minigame in which each configured object is pulled along its spline, and its
 * position along the spline drives the object's substates and the overall progress bar.
 * OnMinigameStart enables each object's properties, subscribes its drag events, gives it an equal
 * share of maxScore and places a direction widget that points at the spline's last point. A drag
 * start removes that widget, and each drag step converts the position into a 0..1 progress value.
 * A drag end either finishes the object, once its substates average 1, or restores the widget.
 * When every object has finished, the complete button appears, and clicking it adds up the
 * per-object scores and stops the game. EasyTouch's stationary tolerance is zero from start to
 * stop.
 */
using System.Collections.Generic;
using Dramevio.Common.Tasks;
using UnityEngine;
using Dramevio.GameEntity.Properties;
using Dramevio.Common.Utils;
using System.Linq;
using Newtonsoft.Json;
using Dramevio.GameEntity.Variables;

[Name("Pull"), Category("Minigames/Basic")]
public class PullMinigame : Dramevio.Hospitality.Lessons.Minigame
{
    [System.Serializable]
    public class PullData
    {
        int _score;

        [JsonIgnore]
        public int Score
        {
            get { return _score; }
            // The clamp only rejects negative values, so per-object scores stay at zero or above.
            set { _score = Mathf.Clamp(value, 0, int.MaxValue); }
        }

        public ObjectPropertyVar _draggable = new ObjectPropertyVar() { PropertyType = typeof(DragProperty) };

        [JsonIgnore]
        public DragProperty DragProperty { get { return _draggable.Property as DragProperty; } }

        [System.Serializable]
        public class SubstateData
        {
            public ObjectPropertyVar _substate = new ObjectPropertyVar() { PropertyType = typeof(SubstateProperty) };

            [JsonIgnore]
            public SubstateProperty SubstateProperty { get { return _substate.Property as SubstateProperty; } }
            /// <summary>
            /// minValue takes the C# default of 0, so a new substate maps over the range 0..1.
            /// </summary>
            public float minValue, maxValue = 1;

            [JsonIgnore]
            public float Value
            {
                // The getter turns the substate's RelativeValue into a fraction of
                // minValue..maxValue through GetPercentage, and the setter writes a fraction back
                // through GetAbsoluteValue with the same bounds, so one drag progress value drives
                // each substate within its own range.
                get { return Math3d.GetPercentage(SubstateProperty.RelativeValue, minValue, maxValue); }
                set { SubstateProperty.RelativeValue = Math3d.GetAbsoluteValue(value, minValue, maxValue); }
            }
        }

        public ObjectPropertyVar _spline = new ObjectPropertyVar() { PropertyType = typeof(SplineSurfaceProperty) };
        [JsonIgnore]
        public SplineSurfaceProperty SplineSurfaceProperty { get { return _spline.Property as SplineSurfaceProperty; } }

        public List<SubstateData> _substates = new List<SubstateData>();
        [JsonIgnore]
        public List<SubstateData> Substates { get { return _substates; } }
    }
    public List<PullData> pullObjects;

    /// <summary>
    /// Holds an entry for an object only while a direction hint is visible: it is added at start,
    /// removed on drag start and re-added when a drag ends unfinished.
    /// </summary>
    Dictionary<DragProperty, DragDirectionWidget> _dragDirectionWidgetsWidgets;
    int _finishedCount;

    GameUIScene _gameUIScene;
    List<GameObject> _indicators;
    float _stationnaryTolerance;

    CheckCrossWidgetController _chekWidgetFactory;

    int FinishedCount
    {
        get { return _finishedCount; }
        set
        {
            _finishedCount = value;
            // Equality is enough here because a finished object unsubscribes its handlers, so each
            // object adds one to the count at most once.
            if (_finishedCount == pullObjects.Count)
            {
                _gameUIScene.completeButtonWidget.Show(OnFinishButtonClick);
            }
        }
    }

    protected override void OnMinigameStart()
    {
        _gameUIScene = UnitySingleton<AppNavigationService.NavigationService>.Instance.GetLoadedScene<GameUIScene>();
        _gameUIScene.progressWidget.Show(0);

        _indicators = new List<GameObject>();

        _dragDirectionWidgetsWidgets = new Dictionary<DragProperty, DragDirectionWidget>();
        var dragWidgetFactory = FindObjectOfType<DragDirectionWidgetController>();

        foreach (PullData pullObject in pullObjects)
        {
            pullObject.DragProperty.enabled = true;
            pullObject.SplineSurfaceProperty.enabled = true;
            pullObject.Substates.ForEach(s => s.SubstateProperty.enabled = true);

            pullObject.DragProperty.SetDragMode(DragProperty.DragModes.SplineMovement, pullObject.SplineSurfaceProperty);
            pullObject.DragProperty.OnDrag += Draggable_OnDrag;
            pullObject.DragProperty.OnDragEnd += Draggable_OnDragEnd;
            pullObject.DragProperty.OnDragStart += Draggable_OnDragStart;

            // Integer division loses the remainder, so with maxScore 100 and 3 objects each gets
            // 33 and the total is 99.
            pullObject.Score = maxScore / pullObjects.Count;

            // Dictionary.Add throws if two entries share the same DragProperty.
            _dragDirectionWidgetsWidgets.Add(
                pullObject.DragProperty,
                dragWidgetFactory.CreateWidget(pullObject.DragProperty.transform, pullObject.SplineSurfaceProperty.points.Last()));
        }

        OnMinigameProgressChange += OnMinigameProgressChangeHandler;

        // The previous tolerance is kept so that OnMinigameStop can restore it.
        _stationnaryTolerance = EasyTouch.GetStationaryTolerance();
        EasyTouch.SetStationaryTolerance(0.0f);
    }

    void OnMinigameProgressChangeHandler(float progress)
    {
        _gameUIScene.progressWidget.Show(progress);
    }

    protected override void OnMinigameStop()
    {
        _gameUIScene.progressWidget.Hide();

        foreach (GameObject indicator in _indicators)
            DestroyImmediate(indicator);
        _indicators.Clear();

        EasyTouch.SetStationaryTolerance(_stationnaryTolerance);
    }

    void OnFinishButtonClick()
    {
        Score = 0;
        foreach (PullData pullObject in pullObjects)
        {
            Score += pullObject.Score;
        }
        Score = Mathf.Clamp(Score, 0, maxScore);

        Stop();
    }

    DragDirectionWidgetController _dragWidgetFactory;

    void Draggable_OnDragStart(object sender, DragProperty.DraggableEventArgs draggableEventArgs)
    {
        // Find returns the first entry whose DragProperty is the sender, and the drag handlers
        // below match objects the same way.
        var pullObject = pullObjects.Find(p => p.DragProperty == (DragProperty)sender);

        // The factory is cached here, and the unfinished branch of Draggable_OnDragEnd uses it, so
        // that branch relies on a drag start having come first.
        _dragWidgetFactory = FindObjectOfType<DragDirectionWidgetController>();
        _dragWidgetFactory.DestroyWidget(_dragDirectionWidgetsWidgets[pullObject.DragProperty]);
        _dragDirectionWidgetsWidgets.Remove(pullObject.DragProperty);
    }

    void Draggable_OnDrag(object sender, DragProperty.DraggableEventArgs draggableEventArgs)
    {
        var pullObject = pullObjects.Find(p => p.DragProperty == (DragProperty)sender);

        float progress = GetProgressOnSpline(pullObject.DragProperty.transform.position, pullObject.SplineSurfaceProperty);
        // Every substate of the object receives the same progress value.
        pullObject.Substates.ForEach(s => s.Value = progress);

        CalculateProgress();
    }

    void Draggable_OnDragEnd(object sender, DragProperty.DraggableEventArgs draggableEventArgs)
    {
        _chekWidgetFactory = FindObjectOfType<CheckCrossWidgetController>();

        var pullObject = pullObjects.Find(p => p.DragProperty == (DragProperty)sender);
        // The drag counts as complete when the average substate value lies within 0.001 of 1:
        // values of 1 and 0.9995 average to 0.99975, which gives a delta of 0.00025. Average needs
        // at least one substate, because it throws on an empty list.
        var pullDelta = Mathf.Abs(pullObject.Substates.Average(s => s.Value) - 1);

        if (pullDelta < 0.001f)
        {
            var checkCrossWidget = _chekWidgetFactory.CreateWidget() as CheckCrossWidget;

            // A positive share shows as "+N" next to the check mark.
            if (pullObject.Score > 0)
                checkCrossWidget.ShowCheck(pullObject.DragProperty.transform, "+" + pullObject.Score);
            else
                checkCrossWidget.ShowCheck(pullObject.DragProperty.transform);

            _indicators.Add(checkCrossWidget.gameObject);

            // Disabling the properties and unsubscribing keeps the finished object from being
            // dragged or counted again.
            pullObject.DragProperty.enabled = false;
            pullObject.SplineSurfaceProperty.enabled = false;
            pullObject.Substates.ForEach(s => s.SubstateProperty.enabled = false);

            pullObject.DragProperty.OnDrag -= Draggable_OnDrag;
            pullObject.DragProperty.OnDragEnd -= Draggable_OnDragEnd;
            pullObject.DragProperty.OnDragStart -= Draggable_OnDragStart;

            ++FinishedCount;
        }
        else
        {
            // An unfinished drag brings back the direction hint toward the spline's end.
            _dragDirectionWidgetsWidgets.Add(
                pullObject.DragProperty,
                _dragWidgetFactory.CreateWidget(pullObject.DragProperty.transform, pullObject.SplineSurfaceProperty.points.Last()));
        }
    }

    /// <summary>
    /// Walks the spline's segments until it finds the first one whose ends equal the position or
    /// contain it. It adds the squared distance from the position to that segment's end, then the
    /// squared length of each later segment, and returns (total − dist) / total, using
    /// GetTotalLengthSqr for the total. For example, if the total is 8 with two segments of squared
    /// length 4 and the position sits on the middle point, dist is 0 + 4 and the result is 0.5. A
    /// position on no segment leaves dist at 0 and returns 1.
    /// </summary>
    float GetProgressOnSpline(Vector3 position, SplineSurfaceProperty spline)
    {
        bool flag = false;
        float dist = 0;
        for (int i = 0; i < spline.points.Count - 1; i++)
        {
            if (!flag)
            {
                if (position == spline.points[i].position ||
                    position == spline.points[i + 1].position ||
                    Math3d.IsPointBetween(position, spline.points[i].position, spline.points[i + 1].position))
                {
                    flag = true;
                    dist += (position - spline.points[i + 1].position).sqrMagnitude;
                }
            }
            else
            {
                dist += (spline.points[i].position - spline.points[i + 1].position).sqrMagnitude;
            }
        }

        float totalDist = spline.GetTotalLengthSqr();

        return (totalDist - dist) / spline.GetTotalLengthSqr();
    }

    void CalculateProgress()
    {
        // Averages each object's substate values, then takes the mean over objects: objects
        // averaging 1 and 0.5 give 0.75.
        Progress = pullObjects.Sum(pullObject => pullObject.Substates.Average(s => s.Value) / pullObjects.Count);
    }
}
