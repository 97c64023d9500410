/*
 * A mentor message like the text-only variant, plus an optional row of explanation images built
 * from a sprite atlas into a grid over a background. All Show paths end in the parameterless Show,
 * which disables EasyTouch input, activates the widget and sets the scene's IsMentorWidgetShowed
 * flag. Hide runs the stored callback once, clears the flag, hides the background, grid and
 * widget, and re-enables input after the frame ends. Only the sprite-name overload turns the
 * background and grid on, so the other overloads show text alone after any Hide.
 */
using System;
using System.Collections;
using AppNavigationService;
using UnityEngine;

public class MentorWidget : Widget
{

    #region fields

    [SerializeField]
    private UISprite _backgroundSprite;

    [SerializeField]
    private UIGrid _explanationsGrid;

    [SerializeField]
    private UILabel _textLabel;

    public UIAtlas atlasPref;
    public UIAtlas explanationsAtlas;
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

    /// <summary>
    /// CurrentAtlas reads and writes the public explanationsAtlas field.
    /// </summary>
    public UIAtlas CurrentAtlas
    {
        get { return explanationsAtlas; }
        set { explanationsAtlas = value; }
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
        // Stopping any pending timer means a repeated call restarts the countdown rather than
        // running two.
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
        // With the timer stopped and cleared, the message stays until MentorWidgetClick or another
        // Hide.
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

    public void Show(string text, Action callBack, string[] spriteNames)
    {
        if (_coroutine != null)
        {
            StopCoroutine(_coroutine);
            _coroutine = null;
        }

        // Destroy takes effect at the end of the frame, so childCount does not shrink during this
        // loop and every old image is removed.
        for (int i = 0; i < _explanationsGrid.transform.childCount; i++)
        {
            Destroy(_explanationsGrid.transform.GetChild(i).gameObject);
        }

        Text = text;
        _widgetCallback = callBack;
        NGUITools.SetActive(_backgroundSprite.gameObject, true);
        // With no atlas, no images are built, but the grid is still shown.
        if (CurrentAtlas != null)
        {
            for (int i = 0; i < spriteNames.Length; i++)
            {
                GameObject go = new GameObject(spriteNames[i]);
                UISprite sprite = go.AddComponent<UISprite>();
                sprite.atlas = CurrentAtlas;
                sprite.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
                // The aspect ratio comes from the atlas sprite's pixel size and the height from
                // the grid cell, so the width follows: a 200 by 100 sprite in an 80-high cell is
                // drawn 160 wide.
                float ratio = (float) CurrentAtlas.GetSprite(spriteNames[i]).width/
                              CurrentAtlas.GetSprite(spriteNames[i]).height;
                sprite.aspectRatio = ratio;
                sprite.height = (int) _explanationsGrid.cellHeight;
                sprite.depth = 3;
                sprite.spriteName = spriteNames[i];
                _explanationsGrid.AddChild(go.transform);
                // Scale is reset to one after parenting under the grid.
                go.transform.localScale = Vector3.one;
            }
        }
        NGUITools.SetActive(_explanationsGrid.gameObject, true);
        // repositionNow asks the grid to lay out the new children.
        _explanationsGrid.repositionNow = true;
        Show();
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
            // The callback runs before anything is hidden and is cleared, so it fires at most once
            // per assignment.
            _widgetCallback();
            _widgetCallback = null;
        }
        UnitySingleton<NavigationService>.Instance.GetLoadedScene<GameUIScene>().IsMentorWidgetShowed = false;
        NGUITools.SetActive(_backgroundSprite.gameObject, false);
        NGUITools.SetActive(_explanationsGrid.gameObject, false);
        NGUITools.SetActive(gameObject, false);
        CoroutinesManager.Await(new WaitForEndOfFrame(), () => EasyTouch.SetEnabled(true));
    }

    public void MentorWidgetClick()
    {
        Hide();
    }

    #endregion
}
