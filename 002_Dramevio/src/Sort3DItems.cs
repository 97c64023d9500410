/*
 * Runs a timed sorting game. A random item from a random category slides from a spawn point to a
 * throw point, and the player taps the target surface of a category. A correct tap raises the
 * count; a wrong one adds penalty seconds to the timer. Either way the item is thrown in a
 * spinning arc to the tapped category's landing point while the next item begins sliding in.
 * _currentItem, _currentItemCategory and _itemReady are shared between the tap handler and the
 * coroutines. When the timer's elapsed time goes past secondsForGame, the count is mapped to a
 * score through the scoring ranges and the game stops.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Dramevio.Common.Tasks;
using Dramevio.GameEntity;
using Dramevio.GameEntity.Properties;
using Dramevio.GameEntity.Variables;
using Dramevio.Hospitality.Lessons;
using AppNavigationService;
using UnityEngine;
using Random = UnityEngine.Random;

[System.Serializable]
public class Sort3DCategoryData
{
    /// <summary>
    /// The point where items thrown at this category land.
    /// </summary>
    public GameObjectPointVar targetHitPos = new GameObjectPointVar();
    /// <summary>
    /// The surface the player taps to pick this category.
    /// </summary>
    public SurfaceVar targetSurface = new SurfaceVar();
    public List<GameObjectDatabaseVar> itemVars = new List<GameObjectDatabaseVar>();
}

[System.Serializable]
public class Sort3DData
{
    public List<Sort3DCategoryData> categories;
}

[Name("SortItems3D")]
[Category("Minigames/Basic")]
public class SortItems3DMinigame : Minigame
{
    /// <summary>
    /// Maps an inclusive range from..to of correct answers to a score. The default of −1..−1
    /// matches no count, since the count never goes below zero.
    /// </summary>
    [System.Serializable]
    public class ActionScoringItem
    {
        public int score;
        public int from;
        public int to;

        public ActionScoringItem()
        {
            from = -1;
            to = -1;
            score = 0;
        }
    }

    public GameObjectPointVar itemInstantiatePositin;
    public GameObjectPointVar itemThrowPositin;
    /// <summary>
    /// Degrees of spin per second while an item flies.
    /// </summary>
    public float rotationInSec = 360f;
    public float secondsForGame = 20f;
    public List<ActionScoringItem> scoring;
    public float minFreeSpaceBetweenTargets;
    public float penaltySeconds = 2f;
    /// <summary>
    /// Seconds a new item takes to slide to the throw point, because its t grows by
    /// deltaTime/nextThrowDelay.
    /// </summary>
    public float nextThrowDelay = 0.5f;
    public float throwTime = 1f;
    /// <summary>
    /// Height factor over the normalised throw time: it rises from 0 to 1 at the midpoint and falls
    /// back to 0 on landing.
    /// </summary>
    public AnimationCurve throwTrajectory = new AnimationCurve(new Keyframe(0f, 0f, 0f, 3f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f, -3f, 0f));
    public Sort3DData sort3dData;

    private int _correctAnswers;
    private GameObjectBehaviour _currentItem;
    private Sort3DCategoryData _currentItemCategory;
    private GameUIScene _gameUIScene;
    private Transform _itemsTransform;
    private Transform _itemsInitTransform;
    private Timer _timer;
    /// <summary>
    /// Becomes true only once the sliding item has arrived, and the first tap clears it. Taps
    /// during the slide are ignored, and each item is thrown at most once.
    /// </summary>
    private bool _itemReady;
    private List<Coroutine> _coroutines;
    /// <summary>
    /// Items still in flight; each one removes itself on landing, and stop destroys any that
    /// remain.
    /// </summary>
    private List<GameObjectBehaviour> _thrownItems = new List<GameObjectBehaviour>();

    protected override void OnMinigameInit()
    {
        _coroutines = new List<Coroutine>();
        _gameUIScene = NavigationService.Instance.GetLoadedScene<GameUIScene>();
    }

    protected override void OnMinigameStart()
    {
        _itemsTransform = itemThrowPositin.PointBehaviour.pointTransform;
        _itemsInitTransform = itemInstantiatePositin.PointBehaviour.pointTransform;

        foreach (var data in sort3dData.categories)
        {
            data.targetSurface.SurfaceProperty.OnSimpleTap += Draggable_OnSimpleTap;
            data.targetSurface.SurfaceProperty.enabled = true;
        }

        // The timer of an earlier run (this or TiledSelection, which shares the key) is dropped here and not
        // at stop, which comes from that timer's own tick while TimeKeeper walks its timers.
        TimeKeeper.Instance.UnRegister("tiledSelection");
        _timer = TimeKeeper.Instance.Register<Timer>("tiledSelection");
        _timer.updateRate = 0.05f;
        _timer.OnTimeChanged += Timer_OnTimeChanged;
        _timer.Start(0, secondsForGame);

        _gameUIScene.counterWidget.Show();
        _gameUIScene.counterWidget.Text = _correctAnswers.ToString();
        _gameUIScene.countdownWidget.MaxTime = secondsForGame;
        _gameUIScene.countdownWidget.Show();

        CoroutinesManager.Async(InstantiateRandomItem());
    }

    protected override void OnMinigameStop()
    {
        foreach (var data in sort3dData.categories)
        {
            data.targetSurface.SurfaceProperty.OnSimpleTap -= Draggable_OnSimpleTap;
        }

        foreach (var coroutine in _coroutines)
        {
            if (coroutine == null) continue;
            CoroutinesManager.Instance.StopCoroutine(coroutine);
        }
        _coroutines.Clear();
        foreach (var thrownItem in _thrownItems)
        {
            if (thrownItem != null) DestroyImmediate(thrownItem.gameObject);
        }
        _thrownItems.Clear();
        if (_currentItem != null) DestroyImmediate(_currentItem.gameObject);

        _timer.OnTimeChanged -= Timer_OnTimeChanged;
        _gameUIScene.countdownWidget.Hide();
        _gameUIScene.counterWidget.Hide();
    }

    private void Timer_OnTimeChanged(object sender, TimerEventArgs timerEventArgs)
    {
        // The game ends on the first tick whose elapsed time goes past the limit.
        if (timerEventArgs.elapsed > secondsForGame)
        {
            CalculateScore();
            Stop(false);
        }
        else
        {
            _gameUIScene.countdownWidget.CurrentTime = timerEventArgs.left;
        }
    }

    private void CalculateScore()
    {
        // Find returns the first range that contains the count, so when ranges overlap the earlier
        // one wins, and no match gives 0. Example: {0..3→1, 4..10→3} with 5 correct answers gives
        // 3.
        var actionScoringItem = scoring.Find(item => item.from <= _correctAnswers && item.to >= _correctAnswers);
        Score = actionScoringItem == null ? 0 : actionScoringItem.score;
    }

    private void Draggable_OnSimpleTap(object sender, DragProperty.DraggableEventArgs draggableEventArgs)
    {
        if (!_itemReady) return;
        _itemReady = false;
        // A tap is correct when the tapped surface belongs to the current item's category.
        if (_currentItemCategory.targetSurface.SurfaceProperty == draggableEventArgs.property)
        {
            _correctAnswers++;
        }
        else
        {
            _timer.time += penaltySeconds;
        }

        // The item flies to the landing point of the category that was tapped, even when the
        // answer was wrong.
        foreach (var data in sort3dData.categories)
        {
            if (data.targetSurface.SurfaceProperty == draggableEventArgs.property)
            {
                _gameUIScene.counterWidget.Text = _correctAnswers.ToString();
                _thrownItems.Add(_currentItem);
                var co1 = CoroutinesManager.Async(ThrowItem(_currentItem, data.targetHitPos.PointBehaviour.pointTransform));
                // The next item starts at once and replaces _currentItem; the throw coroutine
                // keeps its own reference to the item in flight.
                var co2 = CoroutinesManager.Async(InstantiateRandomItem());
                _coroutines.Add(co1);
                _coroutines.Add(co2);
                break;
            }
        }
    }

    private IEnumerator InstantiateRandomItem()
    {
        var categoryInd = Random.Range(0, sort3dData.categories.Count);
        var itemInd = Random.Range(0, sort3dData.categories[categoryInd].itemVars.Count);
        _currentItem = sort3dData.categories[categoryInd].itemVars[itemInd].Instantiate();
        // Unity's object check treats a destroyed object the same as null.
        if (!_currentItem)
        {
            Debug.LogError("item " + sort3dData.categories[categoryInd].itemVars[itemInd].resourceKey + " not found");
            yield break;
        }

        _currentItem.gameObject.transform.position = _itemsInitTransform.position;
        _currentItem.gameObject.transform.rotation = _itemsInitTransform.rotation;
        _currentItemCategory = sort3dData.categories[categoryInd];

        var t = 0f;
        while (t < 1f)
        {
            // Stops if the item was destroyed in the meantime, for example by stopping the game.
            if (!_currentItem) yield break;
            _currentItem.gameObject.transform.position = Vector3.Lerp(_itemsInitTransform.position, _itemsTransform.position, t);
            _currentItem.gameObject.transform.rotation = Quaternion.Lerp(_itemsInitTransform.rotation, _itemsTransform.rotation, t);
            t += Time.deltaTime / nextThrowDelay;
            yield return null;
        }

        // Snaps to the exact end pose, because the last t step can stop short of 1.
        _currentItem.gameObject.transform.position = _itemsTransform.position;
        _currentItem.gameObject.transform.rotation = _itemsTransform.rotation;
        _itemReady = true;
    }

    private IEnumerator ThrowItem(GameObjectBehaviour item, Transform target)
    {
        var startPos = item.transform.position;
        // The sign of this dot product tells which side of the throw point's forward axis the
        // target lies on, and so which way the item spins.
        var dot = Vector3.Dot(Vector3.Cross(-_itemsTransform.forward, (target.position - _itemsTransform.position).normalized), _itemsTransform.up);
        var rotationDirection = dot >= 0 ? 1 : -1;

        var t = 0f;
        while (t < 1f)
        {
            var centerPoint = Vector3.zero;

            // The visual centre is found again each frame because the item moves. With no renderer
            // on the asset itself, it is the average of the bounds centres of the child renderers.
            var rndr = item.objectAsset.GetComponent<Renderer>();
            if (rndr != null)
            {
                centerPoint = rndr.bounds.center;
            }
            else
            {
                var childrenRndrs = item.objectAsset.GetComponentsInChildren<Renderer>();

                centerPoint = childrenRndrs.Aggregate(centerPoint, (current, rend) => current + rend.bounds.center);
                centerPoint /= childrenRndrs.Length;
            }

            item.transform.RotateAround(centerPoint, item.transform.forward, Time.deltaTime * rotationInSec * rotationDirection);
            // Adding this pivot-to-centre offset to the path point below keeps the spinning item's
            // visual centre on the path.
            var offset = item.transform.position - centerPoint;

            // Straight-line travel plus a lift along the throw point's up axis of up to one unit,
            // peaking at t=0.5.
            item.transform.position = Vector3.Lerp(startPos, target.position, t) + Vector3.Lerp(Vector3.zero, _itemsTransform.up * 1f, throwTrajectory.Evaluate(t)) + offset;
            t += Time.deltaTime / throwTime;
            yield return null;
        }

        _thrownItems.Remove(item);
        Destroy(item.gameObject);
    }

    public override void OnDebugFinishRight()
    {
        Score = maxScore;
        Stop(false);
    }

    public override void OnDebugFinishWrong()
    {
        Score = 0;
        Stop(false);
    }
}
