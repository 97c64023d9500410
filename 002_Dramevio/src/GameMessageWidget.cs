/*
 * Shows a message with one button and runs a caller-supplied action when that button is pressed.
 * Show(text, btnText, callback) sets both labels and stores the action, and OKBtnClick hides the
 * widget before calling it.
 */
using System;
using UnityEngine;

public class GameMessageWidget : Widget
{
    [SerializeField]
    private UILabel _btnLabel;
    [SerializeField]
    private UILabel _textLabel;
    private Action _callback;

    public string Text
    {
        set
        {
            _textLabel.text = value;
        }
    }

    public string BtnText
    {
        set
        {
            _btnLabel.text = value;
        }
    }

    public override void Show()
    {
        base.Show();
    }

    public override void Hide()
    {
        base.Hide();
    }

    public void Show(string text, string btnText, Action callback)
    {
        Text = text;
        BtnText = btnText;
        _callback = callback;
        Show();
    }

    /// <summary>
    /// Hiding first lets the callback open this widget again with a new message and callback
    /// without it being closed afterwards.
    /// </summary>
    public void OKBtnClick()
    {
        Hide();
        if(_callback != null)
        {
            Action callback = _callback;
            // Cleared before running so a second OK click cannot repeat the action.
            _callback = null;
            callback();
        }
    }
}
