/*
 * Shows a clickable 3D pin at each target point, and the first click on one of them ends the game
 * with maxScore if that target is marked right, or 0 otherwise. Every pin is destroyed on stop,
 * and the debug overrides click the first right or the first wrong target.
 */
using Dramevio.Common.Tasks;
using Dramevio.GameEntity.Variables;
using UnityEngine;
using System.Collections.Generic;
using Dramevio.UI;
using Newtonsoft.Json;

[Name("SingleSelect"), Category("Minigames/Basic")]
public class SingleSelectMinigame : Dramevio.Hospitality.Lessons.Minigame
{
    [System.Serializable]
    public class PinParams
    {
        public GameObjectPointVar place;
        public bool IsRight;

        Pin3DWidget _currentPinWidget;

        [JsonIgnore]
        public Pin3DWidget CurrentPinWidget
        {
            get { return _currentPinWidget; }
            set { _currentPinWidget = value; }
        }
    }

    HKGameUIManager _gameUIManager;

    public List<PinParams> targets;
    /// <summary>
    /// Passed to every pin's Show call.
    /// </summary>
    public float scale = 1;

    protected override void OnMinigameStart()
    {
        _gameUIManager = UnitySingleton<HKGameUIManager>.Instance;

        foreach (var target in targets)
        {
            // Each pin is stored on its target so that a click can be matched back to it.
            target.CurrentPinWidget = _gameUIManager.GetWidget<Pin3D>().Create();
            target.CurrentPinWidget.Show(target.place.PointBehaviour.pointTransform, scale, Pin_OnClick);
        }
    }

    void Pin_OnClick(Pin3DWidget pin)
    {
        foreach (var target in targets)
        {
            // Clicked pins are matched by reference, and a click on a pin belonging to no target
            // does nothing.
            if (pin == target.CurrentPinWidget)
            {
                Score = target.IsRight ? maxScore : 0;
                Stop();

                return;
            }
        }
    }

    protected override void OnMinigameStop()
    {
        foreach (var target in targets)
        {
            Destroy(target.CurrentPinWidget.gameObject);
        }
    }

    public override void OnDebugFinishRight()
    {
        // When no target qualifies, the loop ends without finishing the game.
        foreach (var target in targets)
        {
            if (target.IsRight)
            {
                Pin_OnClick(target.CurrentPinWidget);
                return;
            }
        }
    }

    public override void OnDebugFinishWrong()
    {
        foreach (var target in targets)
        {
            if (!target.IsRight)
            {
                Pin_OnClick(target.CurrentPinWidget);
                return;
            }
        }
    }
}
