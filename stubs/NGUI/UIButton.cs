// Stand-in for NGUI's buttons: UIButtonColor (the colour of a target widget follows the button's state),
// UIButton (its click list runs on the "OnClick" message; its normal sprite), and UIButtonOffset (the
// target moves by an offset while pressed).
using System.Collections.Generic;
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
    public enum State
    {
        Normal,
        Hover,
        Pressed,
        Disabled
    }

    public GameObject tweenTarget;
    public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
    public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
    public Color disabledColor = Color.grey;

    protected Color mDefaultColor = Color.white;
    protected bool mInitDone;
    protected State mState = State.Normal;

    public State state
    {
        get { return mState; }
        set { SetState(value, false); }
    }

    /// <summary>The colour of the Normal state; setting it recolours the target for the current state.</summary>
    public Color defaultColor
    {
        get
        {
            if (!mInitDone) OnInit();
            return mDefaultColor;
        }
        set
        {
            if (!mInitDone) OnInit();
            mDefaultColor = value;
            UpdateColor(true);
        }
    }

    protected virtual void Awake()
    {
        if (!mInitDone) OnInit();
    }

    /// <summary>The target defaults to this object; the normal colour is the target widget's colour.</summary>
    protected virtual void OnInit()
    {
        mInitDone = true;
        if (tweenTarget == null) tweenTarget = gameObject;
        var w = (UIWidget)tweenTarget.Existing(typeof(UIWidget));
        if (w != null) mDefaultColor = w.color;
    }

    public virtual void SetState(State state, bool instant)
    {
        if (!mInitDone) OnInit();
        if (mState == state) return;
        mState = state;
        UpdateColor(instant);
    }

    /// <summary>Gives the target widget the colour of the state (at once: the stand-in does not fade colours).</summary>
    protected void UpdateColor(bool instant)
    {
        if (tweenTarget == null) return;
        var w = (UIWidget)tweenTarget.Existing(typeof(UIWidget));
        if (w == null) return;
        switch (mState)
        {
            case State.Hover: w.color = hover; break;
            case State.Pressed: w.color = pressed; break;
            case State.Disabled: w.color = disabledColor; break;
            default: w.color = mDefaultColor; break;
        }
    }
}

public class UIButton : UIButtonColor
{
    public static UIButton current;

    public List<EventDelegate> onClick = new List<EventDelegate>();

    [SerializeField] private string mNormalSprite;
    private UISprite mSprite;

    /// <summary>The sprite shown in the Normal state.</summary>
    public string normalSprite
    {
        get
        {
            if (!mInitDone) OnInit();
            return mNormalSprite;
        }
        set
        {
            if (!mInitDone) OnInit();
            mNormalSprite = value;
            if (mState == State.Normal && mSprite != null) mSprite.spriteName = value;
        }
    }

    protected override void OnInit()
    {
        base.OnInit();
        mSprite = tweenTarget != null ? (UISprite)tweenTarget.Existing(typeof(UISprite)) : null;
        if (mSprite != null && string.IsNullOrEmpty(mNormalSprite)) mNormalSprite = mSprite.spriteName;
    }

    public override void SetState(State state, bool instant)
    {
        base.SetState(state, instant);
        if (mState == State.Normal && mSprite != null && !string.IsNullOrEmpty(mNormalSprite)) mSprite.spriteName = mNormalSprite;
    }

    /// <summary>Runs the click list with UIButton.current set to this button.</summary>
    protected virtual void OnClick()
    {
        if (current != null || !enabled) return;
        current = this;
        EventDelegate.Execute(onClick);
        current = null;
    }
}

public class UIButtonOffset : MonoBehaviour
{
    public Transform tweenTarget;
    public Vector3 pressed = new Vector3(2f, -2f, 0f);
    public float duration = 0.2f;

    private Vector3 mPos;
    private bool mStarted;

    private void Start()
    {
        if (mStarted) return;
        mStarted = true;
        if (tweenTarget == null) tweenTarget = transform;
        mPos = tweenTarget.localPosition;
    }

    /// <summary>Takes the target's current place as its rest place (after a layout has moved it).</summary>
    public void UpdateLocalPosition()
    {
        if (!mStarted) Start();
        mPos = tweenTarget.localPosition;
    }

    private void OnPress(bool isPressed)
    {
        if (!enabled) return;
        if (!mStarted) Start();
        TweenPosition.Begin(tweenTarget.gameObject, duration, isPressed ? mPos + pressed : mPos);
    }
}
