// Stand-in for NGUI's UIProgressBar and UISlider: a value from 0 to 1 that reports each change.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
    public static UIProgressBar current;

    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] protected UIWidget mFG;
    [SerializeField] protected float mValue = 1f;

    public UIWidget foregroundWidget
    {
        get { return mFG; }
        set { mFG = value; }
    }

    /// <summary>Clamped to 0..1; a change runs onChange with current set.</summary>
    public float value
    {
        get { return mValue; }
        set
        {
            float val = Mathf.Clamp01(value);
            if (mValue == val) return;
            mValue = val;
            if (current == null)
            {
                current = this;
                EventDelegate.Execute(onChange);
                current = null;
            }
        }
    }
}

public class UISlider : UIProgressBar
{
}
