/*
 * A minigame level display: Progress reads and writes the progress sprite's fill amount, which
 * NGUI treats as a 0 to 1 fraction, and Text reads and writes the label.
 */
using System;
using UnityEngine;

public class MiniGameLevelWidget : Widget
{
    #region fields

    [SerializeField]
    private UISprite _progressSprite;

    [SerializeField]
    private UILabel _textLabel;

    #endregion

    #region properties

    public float Progress
    {
        get
        {
            return _progressSprite.fillAmount;
        }
        set
        {
            _progressSprite.fillAmount = value;
        }
    }

    public string Text
    {
        get
        {
            return _textLabel.text;
        }
        set
        {
            _textLabel.text = value;
        }
    }

    #endregion
}
