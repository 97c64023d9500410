// Stand-in for NGUI's scrolling and dragging: UIScrollView (its scroll bars' values are the scroll
// position), UIDragScrollView (which scroll view a drag on this object moves) and UIDragDropItem (an item
// moved by "OnDragStart"/"OnDrag"/"OnDragEnd" messages and released on the hovered object).
using System.Collections;
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
    public UIProgressBar horizontalScrollBar;
    public UIProgressBar verticalScrollBar;

    /// <summary>Back to the start: both scroll bars at 0.</summary>
    public void ResetPosition()
    {
        if (horizontalScrollBar != null) horizontalScrollBar.value = 0f;
        if (verticalScrollBar != null) verticalScrollBar.value = 0f;
    }

    /// <summary>The scroll bars hold the position themselves; with no drawn content there is nothing to move.</summary>
    public void UpdatePosition()
    {
    }

    /// <summary>With no drawn content the bars' values stand as they are.</summary>
    public void UpdateScrollbars()
    {
    }
}

public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;
}

public class UIDragDropItem : MonoBehaviour
{
    public enum Restriction
    {
        None,
        Horizontal,
        Vertical,
        PressAndHold
    }

    /// <summary>A restricted item is dragged only when the drag starts along its axis.</summary>
    public Restriction restriction = Restriction.None;

    protected int mTouchID = int.MinValue;
    protected UIDragScrollView mDragScrollView;
    private bool mPending;

    protected virtual void Start()
    {
        mDragScrollView = (UIDragScrollView)gameObject.Existing(typeof(UIDragScrollView));
    }

    protected virtual void OnDragStart()
    {
        if (!enabled || mTouchID != int.MinValue) return;
        mPending = true;
    }

    /// <summary>The first move decides the drag (by the restriction); later moves shift the item.</summary>
    protected virtual void OnDrag(Vector2 delta)
    {
        if (!enabled) return;
        if (mPending)
        {
            mPending = false;
            if (restriction == Restriction.Horizontal && Mathf.Abs(delta.x) < Mathf.Abs(delta.y)) return;
            if (restriction == Restriction.Vertical && Mathf.Abs(delta.x) > Mathf.Abs(delta.y)) return;
            mTouchID = 0;
            if (mDragScrollView != null) mDragScrollView.enabled = false;
        }
        if (mTouchID == int.MinValue) return;
        transform.localPosition += (Vector3)delta;
    }

    protected virtual void OnDragEnd()
    {
        mPending = false;
        if (!enabled || mTouchID == int.MinValue) return;
        OnDragDropRelease(UICamera.hoveredObject);
    }

    /// <summary>Ends the drag: the scroll view works again and the layout the item is in places it anew.</summary>
    protected virtual void OnDragDropRelease(GameObject surface)
    {
        mTouchID = int.MinValue;
        if (mDragScrollView != null) mDragScrollView.enabled = true;
        var grid = NGUITools.FindInParents<UIGrid>(transform.parent == null ? null : transform.parent.gameObject);
        if (grid != null) grid.repositionNow = true;
        var table = NGUITools.FindInParents<UITable>(transform.parent == null ? null : transform.parent.gameObject);
        if (table != null) table.repositionNow = true;
    }
}
