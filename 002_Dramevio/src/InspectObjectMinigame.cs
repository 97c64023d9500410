/*
 * Runs an inspection minigame on copies of database objects. Each item's object is cloned at
 * _startPosition, the clones and their keys go to an InspectItemsWidget, and the player's pick is
 * scored against the first listed item. After a pick the widget shows right or wrong for half a
 * second, then the minigame stops. OnMinigameStop destroys the clones and tears the widget down.
 */
using Dramevio.Common.Tasks;
using Dramevio.GameEntity.Variables;
using Dramevio.Hospitality.Lessons;
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

[Name("Inspect")]
[Category("Minigames/Basic")]
public class InspectObjectMinigame : Minigame
{
    [SerializeField]
    private InspectObjectBehavior _inspectObj;

    public System.Collections.Generic.List<GameObjectDatabaseVar> items = new System.Collections.Generic.List<GameObjectDatabaseVar>();

    public LocalizedStringVar titleBodyVar;

    public LocalizedStringVar titleVar;

    private InspectItemsWidget _inspectWidget;

    private System.Collections.Generic.List<GameObject> _targets;

    private string _correctKey;

    private Vector3 _startPosition = new Vector3(0, -10, 0);

    protected override void OnMinigameStart()
    {
        InspectItemsWidgetController controller = UnityEngine.Object.FindObjectOfType<InspectItemsWidgetController>();
        _inspectWidget = controller.ShowInstance() as InspectItemsWidget;

        _inspectWidget.Title = titleVar.Value;
        _inspectWidget.Body = titleBodyVar.Value;
        // Read before the shuffle, so the first item as configured is the correct answer.
        _correctKey = items.First().resourceKey;

        _targets = new System.Collections.Generic.List<GameObject>();
        var keys = new System.Collections.Generic.List<string>();
        var infos = new System.Collections.Generic.List<string>();

        items.Shuffle();
        for (int i = 0; i < items.Count; i++)
        {
            var item = items[i].GOBehaviour;
            var original = item.gameObject;
            // Clones sit where the widget camera is moved, leaving the originals untouched.
            var target = UnityEngine.Object.Instantiate(original, _startPosition, original.transform.rotation);

            // crutch for decals
            var decal = target.GetComponentInChildren<Decal>();
            // Rebuilds the first decal found in the clone.
            if (decal != null)
                DecalUtility.BuildDecal(decal);

            _targets.Add(target);
            keys.Add(item.objectKey);
            // No info texts; null keeps this list the same length as keys and targets.
            infos.Add(null);
        }

        _inspectWidget.SetCameraPosition(_startPosition);
        _inspectWidget.Initialize(keys, _targets, infos);
        _inspectWidget.Show();
        _inspectWidget.OnSelectBtnClick += SelectBtn_OnClick;
    }

    protected override void OnMinigameStop()
    {
        foreach (var target in _targets)
        {
            // Destroys clones immediately rather than at the end of the frame.
            UnityEngine.Object.DestroyImmediate(target);
        }

        _inspectWidget.Clear();
        _inspectWidget.Hide();
    }

    private void SelectBtn_OnClick(string key)
    {
        bool isCorrect = _correctKey == key;
        Score = (isCorrect ? maxScore : 0);
        CoroutinesManager.Async(IndicateAnswer(isCorrect));
    }

    private IEnumerator IndicateAnswer(bool isCorrect)
    {
        // Once the coroutine runs, further clicks no longer reach SelectBtn_OnClick to rescore
        // during the wait.
        _inspectWidget.OnSelectBtnClick -= SelectBtn_OnClick;
        _inspectWidget.IndicateAnswerCorrect(isCorrect);
        yield return new WaitForSeconds(0.5f);
        Stop();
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

    protected override System.Collections.Generic.List<string> OnSetSerialized(System.Collections.Generic.Dictionary<string, string> prms)
    {
        base.OnSetSerialized(prms);
        // Returns the items' resource keys in their current, possibly shuffled, order.
        return items.Select(item => item.resourceKey).ToList();
    }
}
