// Stand-in for NGUI's UIToggle: an on/off value switched by the "OnClick" message. Toggles of one
// non-zero group are exclusive; at Start the toggle takes its startsActive value and reports it.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
    private static readonly List<UIToggle> list = new List<UIToggle>();

    public static UIToggle current;

    public int group;
    public bool startsActive;
    public bool optionCanBeNone;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    private bool mIsActive = true;
    private bool mStarted;

    /// <summary>Before Start this is startsActive; in a group, a toggle that is on cannot be turned off unless optionCanBeNone.</summary>
    public bool value
    {
        get { return mStarted ? mIsActive : startsActive; }
        set
        {
            if (!mStarted) startsActive = value;
            else if (group == 0 || value || optionCanBeNone) Set(value);
        }
    }

    private void OnEnable()
    {
        list.Add(this);
    }

    private void OnDisable()
    {
        list.Remove(this);
    }

    private void Start()
    {
        if (mStarted) return;
        mIsActive = !startsActive;
        mStarted = true;
        Set(startsActive);
    }

    private void OnClick()
    {
        if (enabled) value = !value;
    }

    /// <summary>Changes the state: the others of the group go off first, then onChange runs with current set.</summary>
    public void Set(bool state)
    {
        if (!mStarted)
        {
            mIsActive = state;
            startsActive = state;
            return;
        }
        if (mIsActive == state) return;
        if (group != 0 && state)
        {
            foreach (var other in list.ToArray())
                if (other != this && other.group == group) other.Set(false);
        }
        mIsActive = state;
        if (current == null)
        {
            current = this;
            EventDelegate.Execute(onChange);
            current = null;
        }
    }
}
