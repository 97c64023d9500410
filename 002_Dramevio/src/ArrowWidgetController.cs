using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Получить стрелку с помощью WidgetFactory
/// </summary>
public class ArrowWidgetController : WidgetFactoryComp {

    /// <summary>
    /// Показать анимированную стрелку
    /// </summary>
    /// <param name="трансформ на который стрелка будет указывать"></param>
    /// <param name="угол поворота стрелки"></param>
    /// <param name="смещение относительно трансформа"></param>
    /// <param name="является ли этот трансформ UI элементом (иначе считать что это в мировых координатах)"></param>
    public ArrowWidget ShowAnimatedArrow (Transform trans, float angle, Vector3 offset, bool uiTarget) {
        // Result is null if the factory makes something other than ArrowWidget; SetWidgetPosition
        // then does nothing, but Show would throw.
        var arrow = CreateWidget () as ArrowWidget;
        SetWidgetPosition (arrow, trans, angle, offset, uiTarget);
        arrow.Show ();
        return arrow;
    }

    /// <summary>
    /// For world targets the position is projected through the main camera into the UI camera; UI
    /// targets are used as they are.
    /// </summary>
    public void SetWidgetPosition (ArrowWidget widget, Transform trans, float angle, Vector3 offset, bool uiTarget) {
        if (null == widget) {
            return;
        }
        var t = widget.transform;
        //стандартные координаты
        var screenPoint = Camera.main.WorldToViewportPoint (trans.position);
        //переводим в координаты камеры на ui
        Vector3 target = !uiTarget ? NGUITools.FindCameraForLayer (widget.gameObject.layer).ViewportToWorldPoint (screenPoint) : trans.position;

        widget.transform.rotation = Quaternion.Euler (0, 0, angle);
        widget.transform.localScale = _widgetPref.transform.localScale;
        if (uiTarget) {
            widget.transform.position = target;
        } else {
            widget.transform.position = target;

            // Rounds the local position down to whole pixels and sets z to 0 so the arrow sits on
            // the UI plane.
            screenPoint = t.localPosition;
            screenPoint.x = Mathf.FloorToInt (screenPoint.x);
            screenPoint.y = Mathf.FloorToInt (screenPoint.y);
            screenPoint.z = 0;
            t.localPosition = screenPoint;
        }
        // a small offset and in local coordinates
        t.localPosition += offset;
    }

    /// <summary>
    /// Показать анимированную стрелку
    /// </summary>
    /// <param name="трансформ на який стрелка будет указывать"></param>
    /// <param name="угол поворота стрелки"></param>
    /// <param name="время жизни стрелки"></param>
    /// <param name="смещение относительно трансформа"></param>
    /// <param name="является ли этот трансформ UI элементом (иначе считать что это в мировых координатах)"></param>
    public void ShowAnimatedArrow (Transform trans, float angle, float time, Vector3 offset, bool uiTarget) {
        // The arrow goes away after time seconds, even if it was already hidden by
        // HideAnimatedArrows.
        StartCoroutine (CShowAnimatedArrow (trans, angle, time, offset, uiTarget));
    }

    private IEnumerator CShowAnimatedArrow (Transform trans, float angle, float time, Vector3 offset, bool uiTarget) {
        var arrow = ShowAnimatedArrow (trans, angle, offset, uiTarget);
        yield return new WaitForSeconds (time);
        HideAnimatedArrow (arrow);
    }

    /// <summary>
    /// Скрыть все анимированные UI стрелки
    /// </summary>
    public void HideAnimatedArrows () {
        // Walks backwards because DestroyWidget may remove items from _widgets.
        for (var i = (_widgets.Count - 1); i >= 0; i--) {
            DestroyWidget (_widgets[i]);
        }
    }

    /// <summary>
    /// Скрыть указанную UI стрелку
    /// </summary>
    /// <param name="arrow">UI стрелка</param>
    public void HideAnimatedArrow (ArrowWidget arrow) {
        DestroyWidget (arrow);
    }

}
