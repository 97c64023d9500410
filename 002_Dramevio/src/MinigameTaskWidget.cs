/*
 * A task message that blocks EasyTouch input while shown and, on Hide, runs the callback given to
 * Show(text, callback) once before deactivating.
 */
using System;
using UnityEngine;

public class MinigameTaskWidget : Widget
{

    #region fields

    [SerializeField]
    private UILabel _textLabel;
    private Action _widgetCallback;
    
    #endregion

    #region public methods

    public override void Show()
    {
        EasyTouch.SetEnabled(false);
        NGUITools.SetActive(gameObject, true);
    }

    public void Show(string text, Action callBack)
    {
        _textLabel.text = text;
        _widgetCallback = callBack;
        Show();
    }

    #endregion

    #region event handlers

    public override void Hide()
    {
        if (_widgetCallback != null)
        {
            _widgetCallback();
            _widgetCallback = null;
        }
        NGUITools.SetActive(gameObject, false);
        // Input is turned back on only after the current frame ends.
        CoroutinesManager.Await(new WaitForEndOfFrame(), () => EasyTouch.SetEnabled(true));
    }

    public void MentorWidgetClick()
    {
        // Clicking the widget dismisses it through Hide.
        Hide();
    }

    #endregion
}
