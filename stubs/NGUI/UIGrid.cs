// Stand-in for NGUI's UIGrid and UITable: layouts that place their (active) children in order, the grid
// in fixed cells, the table in rows and columns sized by each child's widgets.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public enum Arrangement
    {
        Horizontal,
        Vertical
    }

    public Arrangement arrangement = Arrangement.Horizontal;
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    /// <summary>Kept for the callers; the stand-in places children at once.</summary>
    public bool animateSmoothly;
    public bool hideInactive = true;

    private bool mReposition;

    /// <summary>Asks for a layout in the next Update.</summary>
    public bool repositionNow
    {
        set
        {
            if (value)
            {
                mReposition = true;
                enabled = true;
            }
        }
    }

    protected virtual void Start()
    {
        Reposition();
        enabled = false;
    }

    protected virtual void Update()
    {
        if (mReposition) Reposition();
        enabled = false;
    }

    /// <summary>The children to lay out, in sibling order (inactive ones left out when hideInactive).</summary>
    public List<Transform> GetChildList()
    {
        var result = new List<Transform>();
        for (int i = 0; i < transform.childCount; i++)
        {
            var t = transform.GetChild(i);
            if (!hideInactive || t.gameObject.activeSelf) result.Add(t);
        }
        return result;
    }

    public void AddChild(Transform trans)
    {
        if (trans == null) return;
        trans.parent = transform;
        ResetPosition(GetChildList());
    }

    public void Reposition()
    {
        mReposition = false;
        ResetPosition(GetChildList());
    }

    /// <summary>Puts child i in cell (x, y) from the top left, starting a new line after maxPerLine.</summary>
    protected void ResetPosition(List<Transform> list)
    {
        int x = 0;
        int y = 0;
        foreach (var t in list)
        {
            float depth = t.localPosition.z;
            t.localPosition = arrangement == Arrangement.Horizontal
                ? new Vector3(cellWidth * x, -cellHeight * y, depth)
                : new Vector3(cellWidth * y, -cellHeight * x, depth);
            if (++x >= maxPerLine && maxPerLine > 0)
            {
                x = 0;
                ++y;
            }
        }
    }
}

public class UITable : MonoBehaviour
{
    public int columns;
    public Vector2 padding = Vector2.zero;
    public bool hideInactive = true;

    private readonly List<Transform> mChildren = new List<Transform>();
    private bool mReposition;

    /// <summary>The children to lay out, gathered from the hierarchy when the list is empty.</summary>
    public List<Transform> children
    {
        get
        {
            if (mChildren.Count == 0)
            {
                for (int i = 0; i < transform.childCount; i++)
                {
                    var child = transform.GetChild(i);
                    if (!hideInactive || child.gameObject.activeSelf) mChildren.Add(child);
                }
            }
            return mChildren;
        }
    }

    public bool repositionNow
    {
        set
        {
            if (value)
            {
                mReposition = true;
                enabled = true;
            }
        }
    }

    private void Start()
    {
        Reposition();
        enabled = false;
    }

    private void Update()
    {
        if (mReposition) Reposition();
        enabled = false;
    }

    /// <summary>Lays the children out downwards, columns children to a row (all in one column when 0),
    /// each column as wide and each row as tall as its largest child, with padding on every side.</summary>
    public void Reposition()
    {
        mReposition = false;
        mChildren.Clear();
        var list = children;
        int cols = columns > 0 ? columns : 1;
        int rows = (list.Count + cols - 1) / cols;
        var bounds = new Rect[list.Count];
        var colWidth = new float[cols];
        var rowHeight = new float[rows];
        for (int i = 0; i < list.Count; i++)
        {
            bounds[i] = WidgetBounds(list[i]);
            colWidth[i % cols] = Mathf.Max(colWidth[i % cols], bounds[i].width);
            rowHeight[i / cols] = Mathf.Max(rowHeight[i / cols], bounds[i].height);
        }
        for (int i = 0; i < list.Count; i++)
        {
            float x = padding.x;
            for (int c = 0; c < i % cols; c++) x += colWidth[c] + padding.x * 2f;
            float y = -padding.y;
            for (int r = 0; r < i / cols; r++) y -= rowHeight[r] + padding.y * 2f;
            var pos = list[i].localPosition;
            list[i].localPosition = new Vector3(x - bounds[i].xMin, y - bounds[i].yMax, pos.z);
        }
    }

    /// <summary>The rectangle covered by the widgets of a child, in the child's space.</summary>
    private static Rect WidgetBounds(Transform child)
    {
        var widgets = child.GetComponentsInChildren<UIWidget>();
        if (widgets.Length == 0) return new Rect(0f, 0f, 0f, 0f);
        var min = new Vector2(float.MaxValue, float.MaxValue);
        var max = new Vector2(float.MinValue, float.MinValue);
        foreach (var w in widgets)
        {
            var a = child.InverseTransformPoint(w.transform.TransformPoint(-w.width * 0.5f, -w.height * 0.5f, 0f));
            var b = child.InverseTransformPoint(w.transform.TransformPoint(w.width * 0.5f, w.height * 0.5f, 0f));
            min = Vector2.Min(min, Vector2.Min(a, b));
            max = Vector2.Max(max, Vector2.Max(a, b));
        }
        return new Rect(min.x, min.y, max.x - min.x, max.y - min.y);
    }
}
