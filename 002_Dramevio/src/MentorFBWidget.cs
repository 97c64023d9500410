/*
 * A mentor message that is dismissed by a timer or a click. Every Show path ends in the
 * parameterless Show, which disables EasyTouch input, activates the widget and sets the scene's
 * IsMentorWidgetShowed flag. Hide reverses these, first running any stored callback once. The
 * timed overloads run CShow, which shows, waits and hides, while Show(text, callback) stops a
 * pending timer so the message stays until clicked.
 */
using System;
using System.Collections;
using AppNavigationService;
using UnityEngine;

public class MentorFBWidget : Widget
{

    #region fields

    [SerializeField]
    private UILabel _textLabel;
    private IEnumerator _coroutine;
    private Action _widgetCallback;
    
    #endregion
    
    #region properties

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

    #region public methods

    public override void Show()
    {
        EasyTouch.SetEnabled(false);
        NGUITools.SetActive(gameObject, true);
        UnitySingleton<NavigationService>.Instance.GetLoadedScene<GameUIScene>().IsMentorWidgetShowed = true;
    }

    public void Show(float time)
    {
        // Any pending timer is stopped first, so a new call restarts the countdown: Show(3)
        // followed by Show(5) one second later hides five seconds after the second call.
        if (_coroutine != null)
        {
            StopCoroutine(_coroutine);
        }

        _coroutine = CShow(time);
        // A hidden widget cannot run the coroutine, so it is activated first.
        NGUITools.SetActive(gameObject, true);
        StartCoroutine(_coroutine);
    }

    public void Show(string text, float time)
    {
        Text = text;
        Show(time);
    }

    public void Show(string text, Action callBack)
    {
        if (_coroutine != null)
        {
            StopCoroutine(_coroutine);
            _coroutine = null;
        }

        Text = text;
        _widgetCallback = callBack;
        Show();
    }


    public void Show(string text, float time, Action callBack)
    {
        Text = text;
        _widgetCallback = callBack;
        Show(time);
    }

    #endregion

    #region private methods
    
    private IEnumerator CShow(float time)
    {
        Show();
        yield return new WaitForSeconds(time);
        Hide();
    }

    #endregion

    #region event handlers

    public override void Hide()
    {
        if (_widgetCallback != null)
        {
            // The callback is cleared after it runs, so a later Hide will not call it again.
            _widgetCallback();
            _widgetCallback = null;
        }
        UnitySingleton<NavigationService>.Instance.GetLoadedScene<GameUIScene>().IsMentorWidgetShowed = false;
        NGUITools.SetActive(gameObject, false);
        // EasyTouch is re-enabled only after the current frame ends, not immediately.
        CoroutinesManager.Await(new WaitForEndOfFrame(), () => EasyTouch.SetEnabled(true));
    }

    public void MentorWidgetClick()
    {
        Hide();
    }

    #endregion
}
