/*
 * Builds a symbol string from taps on configured surfaces and compares it with targetSequence.
 * Start clamps the attempt count, clears the sequence and hooks every target surface; each tap
 * looks up the surface's entry, may set an object state, appends its symbol and prints the string
 * without hidden symbols. Once the string is as long as the target, a match or the last attempt
 * stops the game; otherwise one attempt is used and the string is cleared. On stop the score is
 * the share of attempts left, or 0 on a mismatch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppNavigationService;
using Game.Scenario.Tasks;
using Newtonsoft.Json;
using Dramevio.Common.Tasks;
using static Dramevio.GameEntity.Properties.DragProperty;
using Dramevio.GameEntity.Variables;
using Dramevio.Hospitality.Lessons;
using UnityEngine;

[Name("Tap Sequence")]
[Category("Minigames/Basic")]
public class TapSequenceMinigame : Minigame
{
    public string targetSequence;

    public string wrongSequenceMentorFeedbackKey;

    public int attempts = 3;

    public List<string> hiddenSymbols;
    private string _currentSequense = "";
    public TextVar textProperty = new TextVar();

    public List<TapSurfaceData> targets;

    private int _attemptsleft;

    protected override void OnMinigameStart()
    {
        // Clamping keeps the score ratio's denominator at 1 or more.
        attempts = Mathf.Clamp(attempts, 1, 100);
        _attemptsleft = attempts;
        _currentSequense = "";

        if (textProperty != null)
            textProperty.Property.enabled = true;

        foreach (var t in targets)
        {
            t.tapSurface.SurfaceProperty.enabled = true;
            t.tapSurface.SurfaceProperty.OnSimpleTap += Surface_OnSimpleTap;
        }
    }

    protected override void OnMinigameStop()
    {
        if (targetSequence != _currentSequense)
            Score = 0;
        else
        {
            // Example: maxScore 100, attempts 3, matched on the second try leaves 2, giving 67.
            Score = Mathf.RoundToInt(maxScore * ((float)_attemptsleft / (float)attempts));
        }

        if (textProperty != null)
        {
            textProperty.TextProperty.Text = "";
            textProperty.TextProperty.enabled = false;
        }

        foreach (var t in targets)
        {
            t.tapSurface.SurfaceProperty.enabled = false;
            t.tapSurface.SurfaceProperty.OnSimpleTap -= Surface_OnSimpleTap;
        }
    }

    private void Surface_OnSimpleTap(object sender, DraggableEventArgs draggableEventArgs)
    {
        // Matches by game object; taps on surfaces not in targets are ignored.
        var data = targets.FirstOrDefault(t => t.GoBehaviour == draggableEventArgs.property.goBehaviour);
        if (data != null)
        {
            if (!string.IsNullOrEmpty(data.stateToSet))
            {
                data.GoBehaviour.SetState(data.stateToSet);
            }

            AddToSequence(data.symbol);
        }
    }

    private void AddToSequence(string symbol)
    {
        _currentSequense = _currentSequense + symbol;
        PrintSequence();

        // Checked once the length reaches the target's: for target "ABC" the check runs on the
        // third symbol.
        if (_currentSequense.Length >= targetSequence.Length)
        {
            // On the last attempt a wrong sequence still stops the game, and OnMinigameStop then
            // scores 0.
            if (targetSequence == _currentSequense || _attemptsleft <= 1)
                Stop();
            else
                FailSequence();
        }
    }

    private void FailSequence()
    {
        if (!string.IsNullOrEmpty(wrongSequenceMentorFeedbackKey))
        {
            // PrintSequence runs before the reset below, so the failed string stays on display
            // until the next tap.
            ShowMentorFeedback(wrongSequenceMentorFeedbackKey, PrintSequence);
        }

        _currentSequense = "";

        _attemptsleft--;
    }

    private void PrintSequence()
    {
        if (textProperty != null)
        {
            string text = _currentSequense;
            // Hidden symbols are removed from the display only; the comparison uses the full
            // string.
            foreach (string s in hiddenSymbols)
            {
                text = text.Replace(s, "");
            }

            textProperty.TextProperty.Text = text;
        }
        Debug.Log("TapSequenceMinigame: " + _currentSequense);
    }

    private void ShowMentorFeedback(string key, Action callback = null)
    {
        SGtMentorShowTask mentorTask = new SGtMentorShowTask();
        mentorTask.locStringVar.resourceKey = key;

        mentorTask.Execute();

        if (callback != null) callback();
    }

    [Serializable]
    public class TapSurfaceData
    {
        public SurfaceVar tapSurface;
        public string symbol;
        public string stateToSet;

        [JsonIgnore]
        public Dramevio.GameEntity.GameObjectBehaviour GoBehaviour
        {
            get { return tapSurface.Property.goBehaviour; }
        }
    }
}
