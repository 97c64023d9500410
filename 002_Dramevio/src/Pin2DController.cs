/*
 * Pin view that holds a text label and one click callback, which view_OnClick calls when it is
 * set.
 */
using System;
using UnityEngine;


public class Pin2DController : MonoBehaviour
{
    public Action OnClick;

    [SerializeField]
    private UILabel _textLable;

    public string Text
    {
        get { return _textLable.text; }
        set { _textLable.text = value; }
    }

    public void view_OnClick()
    {
        if (OnClick != null)
            OnClick();
    }
}
