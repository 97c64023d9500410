// Stand-in for NGUI's UIInput and UIPopupList: a text field (typed value, default text, change and submit
// lists, the one field that has the keyboard focus) and a choice among string items.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
    public static UIInput current;
    public static UIInput selection;

    public List<EventDelegate> onSubmit = new List<EventDelegate>();
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] protected string mValue = "";
    [SerializeField] protected string mDefaultText = "";

    /// <summary>The text shown while the field is empty.</summary>
    public string defaultText
    {
        get { return mDefaultText; }
        set { mDefaultText = value; }
    }

    /// <summary>The typed text; a change runs onChange with current set.</summary>
    public string value
    {
        get { return mValue; }
        set
        {
            if (value == null) value = "";
            if (mValue == value) return;
            mValue = value;
            current = this;
            EventDelegate.Execute(onChange);
            current = null;
        }
    }

    /// <summary>Whether this field has the keyboard focus; one field at most has it.</summary>
    public bool isSelected
    {
        get { return selection == this; }
        set
        {
            if (value) selection = this;
            else if (selection == this) selection = null;
        }
    }

    /// <summary>What the Enter key does: runs onSubmit with current set.</summary>
    public void Submit()
    {
        if (!NGUITools.GetActive(this)) return;
        current = this;
        EventDelegate.Execute(onSubmit);
        current = null;
    }
}

public class UIPopupList : MonoBehaviour
{
    public static UIPopupList current;

    public List<string> items = new List<string>();
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] private string mSelectedItem;

    /// <summary>The chosen item; a change runs onChange with current set. At Start the first item is chosen if none is.</summary>
    public string value
    {
        get { return mSelectedItem; }
        set
        {
            if (mSelectedItem == value) return;
            mSelectedItem = value;
            if (mSelectedItem != null && current != this)
            {
                var old = current;
                current = this;
                EventDelegate.Execute(onChange);
                current = old;
            }
        }
    }

    private void Start()
    {
        if (string.IsNullOrEmpty(mSelectedItem))
        {
            if (items.Count > 0) value = items[0];
        }
        else
        {
            var s = mSelectedItem;
            mSelectedItem = null;
            value = s;
        }
    }
}
