/*
 * Places a capture camera behind a world point and anchors the texture it renders into to one
 * corner of the texture's parent. Offset and size are fractions of the parent, measured from the
 * chosen corner.
 */
using System;
using UnityEngine;

public class CameraViewWidget : Widget
{
    public enum Pivot
    {
        BottomRight,
        BottomLeft,
        TopRight,
        TopLeft
    }

    public Camera renderCapture;
    public UITexture renderTarget;

    public void Setup(Transform worldPoint, float distance, Pivot pivot, Vector2 size, Vector2 offset)
    {
        if (renderCapture == null)
        {
            Debug.LogError("Invalid camera setup!");
            return;
        }
        
        if (renderTarget == null)
        {
            Debug.LogError("Invalid render target setup!");
            return;
        }

        // The camera sits distance units back along the point's forward axis and faces the same
        // way, so the point lies straight ahead of it.
        renderCapture.transform.position = worldPoint.position - (worldPoint.forward*distance);
        renderCapture.transform.rotation = worldPoint.rotation;

        renderTarget.width = renderTarget.mainTexture.width;
        renderTarget.height = renderTarget.mainTexture.height;

        // Anchors attach to the parent. Each Set below uses only the relative part, where 0 is the
        // parent's left or bottom edge and 1 is its right or top edge.
        renderTarget.SetAnchor(renderTarget.parent.gameObject);

        switch (pivot)
        {
            case Pivot.BottomLeft:
                renderTarget.leftAnchor.Set(offset.x, 0);
                renderTarget.rightAnchor.Set(offset.x + size.x, 0);
                renderTarget.bottomAnchor.Set(offset.y, 0);
                renderTarget.topAnchor.Set(offset.y + size.y, 0);
                break;
            case Pivot.BottomRight:
                // Right-side pivots mirror x: offset (0.05, 0.05) and size (0.3, 0.2) give left
                // 0.65, right 0.95, bottom 0.05 and top 0.25.
                renderTarget.leftAnchor.Set(1 - offset.x - size.x, 0);
                renderTarget.rightAnchor.Set(1 - offset.x, 0);
                renderTarget.bottomAnchor.Set(offset.y, 0);
                renderTarget.topAnchor.Set(offset.y + size.y, 0);
                break;
            case Pivot.TopRight:
                renderTarget.leftAnchor.Set(1 - offset.x - size.x, 0);
                renderTarget.rightAnchor.Set(1 - offset.x, 0);
                renderTarget.bottomAnchor.Set(1 - offset.y - size.y, 0);
                renderTarget.topAnchor.Set(1 - offset.y, 0);
                break;
            case Pivot.TopLeft:
                renderTarget.leftAnchor.Set(offset.x, 0);
                renderTarget.rightAnchor.Set(offset.x + size.x, 0);
                renderTarget.bottomAnchor.Set(1 - offset.y - size.y, 0);
                renderTarget.topAnchor.Set(1 - offset.y, 0);
                break;
            default:
                throw new ArgumentOutOfRangeException("pivot", pivot, null);
        }

        renderTarget.ResetAnchors();
        renderTarget.UpdateAnchors();
    }
}
