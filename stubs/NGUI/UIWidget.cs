// Stand-in for NGUI's UIRect and UIWidget: a rectangle of width x height centred on its transform, with a
// colour, a depth and anchors to another object's rectangle. Nothing is drawn.
using System;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    /// <summary>One side's anchor: a fraction of the target's side (0 = left/bottom, 1 = right/top) plus pixels.</summary>
    [Serializable]
    public class AnchorPoint
    {
        public Transform target;
        public float relative;
        public int absolute;

        public AnchorPoint()
        {
        }

        public AnchorPoint(float relative)
        {
            this.relative = relative;
        }

        public void Set(float relative, float absolute)
        {
            this.relative = relative;
            this.absolute = Mathf.FloorToInt(absolute + 0.5f);
        }
    }

    public AnchorPoint leftAnchor = new AnchorPoint();
    public AnchorPoint rightAnchor = new AnchorPoint(1f);
    public AnchorPoint bottomAnchor = new AnchorPoint();
    public AnchorPoint topAnchor = new AnchorPoint(1f);

    /// <summary>The nearest UIRect above this one.</summary>
    public UIRect parent
    {
        get { return transform.parent == null ? null : NGUITools.FindInParents<UIRect>(transform.parent.gameObject); }
    }

    public void SetAnchor(GameObject go)
    {
        SetAnchor(go == null ? null : go.transform);
    }

    public void SetAnchor(Transform t)
    {
        leftAnchor.target = t;
        rightAnchor.target = t;
        bottomAnchor.target = t;
        topAnchor.target = t;
        ResetAnchors();
        UpdateAnchors();
    }

    /// <summary>As NGUI's default, an anchored rectangle follows its anchors every frame.</summary>
    protected virtual void Update()
    {
        UpdateAnchors();
    }

    /// <summary>Anchor targets are read afresh on each update, so there is nothing cached to reset.</summary>
    public void ResetAnchors()
    {
    }

    /// <summary>Places this rectangle by its anchors, in the space of this object's parent.</summary>
    public void UpdateAnchors()
    {
        if (leftAnchor.target == null || rightAnchor.target == null || bottomAnchor.target == null || topAnchor.target == null) return;
        float l = Side(leftAnchor, true);
        float r = Side(rightAnchor, true);
        float b = Side(bottomAnchor, false);
        float t = Side(topAnchor, false);
        OnAnchor(l, b, r, t);
    }

    private float Side(AnchorPoint anchor, bool horizontal)
    {
        var target = anchor.target;
        var w = (UIWidget)target.gameObject.Existing(typeof(UIWidget));
        var size = w != null ? new Vector2(w.width, w.height) : new Vector2(Screen.width, Screen.height);
        var min = target.TransformPoint(-size.x * 0.5f, -size.y * 0.5f, 0f);
        var max = target.TransformPoint(size.x * 0.5f, size.y * 0.5f, 0f);
        if (transform.parent != null)
        {
            min = transform.parent.InverseTransformPoint(min);
            max = transform.parent.InverseTransformPoint(max);
        }
        float from = horizontal ? min.x : min.y;
        float to = horizontal ? max.x : max.y;
        return Mathf.Lerp(from, to, anchor.relative) + anchor.absolute;
    }

    protected virtual void OnAnchor(float left, float bottom, float right, float top)
    {
    }
}

public class UIWidget : UIRect
{
    public enum AspectRatioSource
    {
        Free,
        BasedOnWidth,
        BasedOnHeight
    }

    [SerializeField] protected Color mColor = Color.white;
    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;
    [SerializeField] protected int mDepth;

    public AspectRatioSource keepAspectRatio = AspectRatioSource.Free;
    public float aspectRatio = 1f;

    private UIPanel mPanel;

    public Color color
    {
        get { return mColor; }
        set { mColor = value; }
    }

    public float alpha
    {
        get { return mColor.a; }
        set { mColor.a = value; }
    }

    public int depth
    {
        get { return mDepth; }
        set { mDepth = value; }
    }

    public int width
    {
        get { return mWidth; }
        set
        {
            if (value < 2) value = 2;
            if (mWidth != value && keepAspectRatio != AspectRatioSource.BasedOnHeight) SetDimensions(value, mHeight);
        }
    }

    public int height
    {
        get { return mHeight; }
        set
        {
            if (value < 2) value = 2;
            if (mHeight != value && keepAspectRatio != AspectRatioSource.BasedOnWidth) SetDimensions(mWidth, value);
        }
    }

    /// <summary>The texture the widget shows; none for a plain widget.</summary>
    public virtual Texture mainTexture
    {
        get { return null; }
        set { throw new NotImplementedException(GetType() + " has no mainTexture setter"); }
    }

    /// <summary>The panel above the widget; as in NGUI one is created at the root when there is none.</summary>
    public UIPanel panel
    {
        get
        {
            if (mPanel == null)
            {
                mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
                if (mPanel == null) mPanel = transform.root.gameObject.AddComponent<UIPanel>();
            }
            return mPanel;
        }
    }

    /// <summary>Sets the size; a kept aspect ratio makes one side follow the other.</summary>
    public void SetDimensions(int w, int h)
    {
        mWidth = w;
        mHeight = h;
        if (keepAspectRatio == AspectRatioSource.BasedOnWidth) mHeight = Mathf.RoundToInt(mWidth / aspectRatio);
        else if (keepAspectRatio == AspectRatioSource.BasedOnHeight) mWidth = Mathf.RoundToInt(mHeight * aspectRatio);
        else aspectRatio = mWidth / (float)mHeight;
    }

    protected override void OnAnchor(float left, float bottom, float right, float top)
    {
        var pos = transform.localPosition;
        transform.localPosition = new Vector3((left + right) * 0.5f, (bottom + top) * 0.5f, pos.z);
        SetDimensions(Mathf.RoundToInt(right - left), Mathf.RoundToInt(top - bottom));
    }
}
