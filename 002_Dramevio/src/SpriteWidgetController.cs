/*
 * Creates sprite widgets through the inherited factory, places them over a target transform, and
 * destroys them when they are hidden. A UI target's world position is used as it is. A scene
 * target is projected through the main camera into viewport space, then back out through the
 * camera that renders the widget's layer, and snapped to whole local units.
 */
using UnityEngine;

public class SpriteWidgetController : WidgetFactoryComp
{
    public SpriteWidget ShowSprite(Transform trans, float angle, Vector3 offset, bool uiTarget)
    {
        SpriteWidget widget = CreateWidget() as SpriteWidget;
        SetWidgetPosition(widget, trans, angle, offset, uiTarget);
        widget.Show();

        return widget;
    }

    public void SetWidgetPosition(SpriteWidget widget, Transform trans, float angle, Vector3 offset, bool uiTarget)
    {
        Transform widgetTrans = widget.transform;
        Vector3 widgetViewportPoint = Camera.main.WorldToViewportPoint(trans.position);
        Vector3 widgetNewWorldPosition = uiTarget ?
                                         trans.position :
                                         NGUITools.FindCameraForLayer(widget.gameObject.layer).ViewportToWorldPoint(widgetViewportPoint);
                                         
        widget.transform.rotation = Quaternion.Euler (0, 0, angle);
        widget.transform.localScale = _widgetPref.transform.localScale;

        if (uiTarget)
        {
            widget.transform.position = widgetNewWorldPosition;
        }
        else
        {
            widget.transform.position = widgetNewWorldPosition;

            // Reuses the viewport variable to hold the local position. Flooring x and y keeps the
            // sprite on whole units, so (12.7, −3.2, 5) becomes (12, −4, 0).
            widgetViewportPoint = widgetTrans.localPosition;
            widgetViewportPoint.x = Mathf.FloorToInt(widgetViewportPoint.x);
            widgetViewportPoint.y = Mathf.FloorToInt(widgetViewportPoint.y);
            widgetViewportPoint.z = 0;
            widgetTrans.localPosition = widgetViewportPoint;
        }

        // The offset is added in local space after any snapping, so it is not floored.
        widgetTrans.localPosition += offset;
    }

    public void HideSprite(SpriteWidget sprite)
    {
        DestroyWidget(sprite);
    }
}
