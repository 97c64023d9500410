/*
 * A look-around panel whose previous and next buttons forward clicks to OnPrevButtonClick and
 * OnNextButtonClick when those have subscribers.
 */
using Dramevio.Core;
using Dramevio.DataProviders;
using Dramevio.Quests;
using UI;
using UnityEngine;

public class LookAroundWidget : Widget
{
    #region delegates

    public delegate void ButtonClickHandler();

    #endregion

    #region events

    public event ButtonClickHandler OnNextButtonClick;
    public event ButtonClickHandler OnPrevButtonClick;

    #endregion

    #region fields

    [SerializeField]
    private UIButton _nextButton;

    [SerializeField]
    private UIButton _prevButton;

    #endregion
        
    #region public methods

    public override void Show()
    {
        base.Show();
        // Each time it is shown, the widget is anchored to its parent transform.
        GetComponent<UIWidget>().SetAnchor(transform.parent);
        if (AppSettings.Instance.ScreenAspect == AppSettings.ScreenAspects.ExtraWide)
        {
            // On extra-wide screens the prev button sprite's left and right absolute anchor
            // offsets are set to 99 and 149, 50 units apart.
            UISprite spr = _prevButton.GetComponent<UISprite>();
            spr.leftAnchor.absolute = 99;
            spr.rightAnchor.absolute = 149;
        }
    }
    #endregion

    #region event handlers

    public void PrevButtonClick()
    {
        if (OnPrevButtonClick != null)
        {
            OnPrevButtonClick();
        }
    }

    public void NextButtonClick()
    {
        if (OnNextButtonClick != null)
        {
            OnNextButtonClick();
        }
    }

    #endregion
}
