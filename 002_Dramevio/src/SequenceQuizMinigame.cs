/*
 * Runs a sequence-ordering quiz on a shared sequence widget and scores how the player arranges the
 * task cards. OnMinigameStart lays out the widget and fills it with shuffled cards, then
 * subscribes to its two events. The state-change handler shows or hides the complete button as
 * slots fill. The completion handler turns the submitted keys into a score against data.order and
 * stops the minigame, and OnMinigameStop detaches the handlers and clears the widget.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dramevio.Common.Tasks;
using Dramevio.GameEntity.Properties;
using Dramevio.GameEntity.Variables;
using Dramevio.Hospitality.Lessons;
using UnityEngine;

[Name("SequenceQuiz"), Category("Minigames/Basic")]
public class SequenceQuizMinigame : Minigame
{

    private const string _ATLAS_NAME = "Dynamic Sequence Atlas";

    public LocalizedStringVar titleVar = new LocalizedStringVar();
    public string sequenceKey;
    public SequenceQuizData data;
    public bool isOrdered = true;
    private SequenceWidget _sequenceWidget;

    protected override void OnMinigameStart()
    {
        var widgetController = FindObjectOfType<SequenceWidgetController>();
        _sequenceWidget = widgetController.ShowInstance() as SequenceWidget;
        // An empty localized value falls back to showing the raw resource key as the title.
        if (string.IsNullOrEmpty(titleVar.Value))
        {
            _sequenceWidget.Title = titleVar.resourceKey;
        }
        else
        {
            _sequenceWidget.Title = titleVar.Value;
        }
        InitSequenceWidget();
        int tasksCount = data.order.Count;
        // Five or more tasks use two rows of (count + 1) / 2 columns, truncated: 5 or 6 tasks give
        // 2×3 and 7 gives 2×4. Fewer tasks use one row with one slot per task.
        int ySlotCount = tasksCount >= 5 ? 2 : 1;
        int xSlotCount = tasksCount >= 5 ? (int)((tasksCount + 1) / (float)ySlotCount) : tasksCount;
        _sequenceWidget.SetPlaceHolders(ySlotCount, xSlotCount);
        data.items.Shuffle();
        foreach (var item in data.items)
        {
            var label = LocalizedStringVar.GetValue(item.textKey);
            if (string.IsNullOrEmpty(label))
            {
                label = item.textKey;
            }
            _sequenceWidget.AddOrderTask(item.taskKey, item.spriteKey, label);
        }
        // Events are subscribed only after the widget is filled and shown.
        _sequenceWidget.Ordered = isOrdered;
        _sequenceWidget.Show();
        _sequenceWidget.OnSequenceStateChange += OnSequenceWidgetStateChange;
        _sequenceWidget.OnSequenceComplete += OnSequenceWidgetComplete;
    }



    private void InitSequenceWidget()
    {
        // Packs every item sprite that resolves to a texture into a runtime atlas; if none
        // resolve, the widget's atlas is left unchanged.
        var itemTextures = new List<Texture2DResourceVar>();
        var spriteTexts = new List<string>();
        data.items.ForEach(x => spriteTexts.Add(x.spriteKey));
        itemTextures.AddRange(spriteTexts.ToList().Select(item => new Texture2DResourceVar(item)));

        var texArray = itemTextures.Where(texVar => texVar.Texture).Select(texVar => texVar.Texture).ToArray();

        if (texArray.Length > 0)
        {
            UIAtlas atlas = NGUIAtlasUtils.CreateAtlas(_ATLAS_NAME);
            NGUIAtlasUtils.SetupAtlas(_ATLAS_NAME, atlas, texArray, null);
            _sequenceWidget.Atlas = atlas;
        }
    }

    private void OnSequenceWidgetComplete(string[] keys)
    {
        var taskCount = data.order.Count;
        // Each task is worth an equal share of maxScore. With maxScore 100 and 3 tasks, 2 correct
        // give 66.67, which the int cast truncates to 66.
        float maxTaskScore = maxScore / (float)taskCount;
        float score = 0;
        // Ordered mode credits a key only in its exact position and reads keys at every index of
        // data.order. Unordered mode credits any submitted key found anywhere in data.order.
        if (isOrdered)
        {
            for (int i = 0; i < data.order.Count; i++)
            {
                if (data.order[i] == keys[i])
                {
                    score += maxTaskScore;
                }
            }
        }
        else
        {
            for (int i = 0; i < keys.Length; i++)
            {
                if (data.order.Contains(keys[i]))
                {
                    score += maxTaskScore;
                }
            }

        }
        Score = (int)score;
        Stop();
    }


    private void OnSequenceWidgetStateChange(string[] keys)
    {
        bool active = true;
        int count = 0;
        foreach (var key in keys)
        {
            if (string.IsNullOrEmpty(key))
            {
                active = false;
            }
            else
            {
                count++;
            }
        }
        // Filling as many slots as there are items also enables completion, even if spare empty
        // slots remain. For example, 5 items filled into 6 slots still shows the button.
        if (count == data.items.Count)
            active = true;
        if (active)
        {
            _sequenceWidget.ShowCompleteBtn();
        }
        else
        {
            _sequenceWidget.HideCompleteBtn();
        }
    }


    protected override void OnMinigameStop()
    {
        _sequenceWidget.OnSequenceStateChange -= OnSequenceWidgetStateChange;
        _sequenceWidget.OnSequenceComplete -= OnSequenceWidgetComplete;
        _sequenceWidget.HideCompleteBtn();
        _sequenceWidget.ClearData();
        _sequenceWidget.Hide();
    }

    public override void OnDebugFinishRight()
    {
        _sequenceWidget.FinishRight(data.order);
    }

    public override void OnDebugFinishWrong()
    {
        _sequenceWidget.FinishWrong(data.order);
    }
}
