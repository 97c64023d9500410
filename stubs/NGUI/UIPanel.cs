// Stand-in for NGUI's UIPanel: the container whose widgets are drawn. It keeps the scroll offset of its
// clipped area; with no clipping its view is the screen.
using UnityEngine;

public class UIPanel : UIRect
{
    [SerializeField] private Vector2 mClipOffset;

    public Vector2 clipOffset
    {
        get { return mClipOffset; }
        set { mClipOffset = value; }
    }

    public Vector2 GetViewSize()
    {
        return new Vector2(Screen.width, Screen.height);
    }

    /// <summary>True when the widget would be drawn: enabled, active and not fully transparent.</summary>
    public bool IsVisible(UIWidget w)
    {
        return w != null && w.enabled && w.gameObject.activeInHierarchy && w.alpha > 0.001f;
    }
}
