/*
 * Asks through a shared yes/no message box whether to play a video, and raises OnPlayBtnClick on
 * confirmation. PlayClick raises the same event directly. BackgroundClick hides the widget before
 * raising OnBackgroundClick. Show does nothing, so ShowPopUp is the path that surfaces anything.
 */
using UnityEngine;
using System.Collections;
using SystemShared;
using Dramevio.Common.Localization;

public class VideoHintWidget : Widget {

    public delegate void ClickEvent();

    public event ClickEvent OnPlayBtnClick;
    public event ClickEvent OnBackgroundClick;

    [SerializeField]
    private UILabel _textLabel;

    private IEnumerator _coroutine;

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

    public override void Show()
    {
    }

    public void ShowPopUp()
    {
        // The null check runs when the OK button is pressed, so handlers subscribed after
        // ShowPopUp are still called.
        System.Action onOk = ()=> {
            if (OnPlayBtnClick != null)
            {
                OnPlayBtnClick();
            }
        };

        // The "No" button gets a null callback, so declining raises no event.
        SystemUIScene.AppMessageBox.Show(CommonLocalization.VideoConfirm, CommonLocalization.Yes, onOk, CommonLocalization.No, null);

    }


    public override void Hide()
    {
        NGUITools.SetActive(gameObject, false);
    }

    public void PlayClick() {

        if (OnPlayBtnClick != null) {
            OnPlayBtnClick();
        }
    }

    public void BackgroundClick() {

        Hide();

        if (OnBackgroundClick != null) {

            OnBackgroundClick();
        }

    }
}
