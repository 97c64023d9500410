using System;
using UnityEngine;

/// <summary>
/// A row of picture buttons of which the learner picks one. Show puts one sprite of Atlas on each
/// button in order and hides the buttons left over. While the halo is on, a click raises
/// OnRadioSelectionButtonClick with the button's number; IndicateButtonCorrect then marks that
/// button right or wrong until HideIndicators.
/// </summary>
public class RadioSelectionWidget : Widget
{
    public delegate void RadioSelectionHandler(int number);

    public event RadioSelectionHandler OnRadioSelectionButtonClick;

    /// <summary>
    /// Each button's object also carries the UIButton whose onClick calls ButtonClick.
    /// </summary>
    [SerializeField] private UISprite[] _buttons;
    [SerializeField] private UISprite[] _indicators;
    [SerializeField] private GameObject _halo;
    [SerializeField] private string _rightSpriteName;
    [SerializeField] private string _wrongSpriteName;

    public UIAtlas Atlas
    {
        set
        {
            foreach (var button in _buttons)
            {
                button.atlas = value;
            }
        }
    }

    public void Show(string[] spriteNames)
    {
        for (int i = 0; i < _buttons.Length; i++)
        {
            NGUITools.SetActive(_buttons[i].gameObject, i < spriteNames.Length);
            if (i < spriteNames.Length)
            {
                _buttons[i].spriteName = spriteNames[i];
            }
        }

        Show();
    }

    public void HideIndicators()
    {
        foreach (var indicator in _indicators)
        {
            NGUITools.SetActive(indicator.gameObject, false);
        }
    }

    public void SetHaloEnable(bool isEnabled)
    {
        NGUITools.SetActive(_halo, isEnabled);
    }

    public void IndicateButtonCorrect(int number, bool isCorrect)
    {
        _indicators[number].spriteName = isCorrect ? _rightSpriteName : _wrongSpriteName;
        NGUITools.SetActive(_indicators[number].gameObject, true);
    }

    public void ButtonClick()
    {
        int number = Array.FindIndex(_buttons, b => b.gameObject == UIButton.current.gameObject);
        if (_halo.activeSelf && number >= 0 && OnRadioSelectionButtonClick != null)
        {
            OnRadioSelectionButtonClick(number);
        }
    }
}
