using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Класс стрелок
/// </summary>
public class ArrowWidgetManager : UnitySingleton<ArrowWidgetManager> {
    [SerializeField]
    private GameObject
        _arrow2DPref;

    [SerializeField]
    private GameObject
        _arrow3DPref;

    [SerializeField]
    private List<GameObject>
        _animArrows2D = new List<GameObject>();

    [SerializeField]
    private List<GameObject>
        _animArrows3D = new List<GameObject>();

    #region 3D

    /// <summary>
    /// Показать анимированную 3D стрелку по трансформу
    /// </summary>
    /// <param name="трансформ на который стрелка будет указывать"></param>
    /// <param name="угол поворота стрелки"></param>
    /// <param name="смещение относительно трансформа"></param>
    public GameObject ShowAnimatedArrow3D(Transform trans, float angle, Vector3 offset) {
        // The screen position is taken once, so the arrow stays put if the target moves.
        Vector3 screenPoint = Camera.main.WorldToScreenPoint(trans.position);
        // Converts to pixel coordinates relative to this object, which is why the arrow is
        // parented here before localPosition is set.
        Vector3 localPos = NGUIMath.ScreenToPixels(screenPoint, this.transform);

        // Spawned at the prefab's own position; the real place is set by localPosition below.
        var arrow = GameObject.Instantiate(_arrow3DPref, _arrow3DPref.transform.position, Quaternion.Euler(0f, 0f, angle)) as GameObject;

        // Parenting through transform.parent keeps world position, so scale is set again straight
        // after.
        arrow.transform.parent = this.transform;
        arrow.transform.localScale = _arrow3DPref.transform.localScale;
        arrow.transform.localPosition = localPos + offset;
        NGUITools.SetActive (arrow, true);
        _animArrows3D.Add(arrow);

        return arrow;
    }

    /// <summary>
    /// Показать анимированную 3D стрелку по трансформу в течении указанного времени
    /// </summary>
    /// <param name="трансформ на который стрелка будет указывать"></param>
    /// <param name="угол поворота стрелки"></param>
    /// <param name="время жизни стрелки"></param>
    /// <param name="смещение относительно трансформа"></param>
    public void ShowAnimatedArrow3D(Transform trans, float angle, float time, Vector3 offset) {
        // If this object is disabled or destroyed before time passes, the coroutine stops and the
        // arrow stays.
        StartCoroutine(CShowAnimatedArrow3D(trans, angle, time, offset));
    }

    private IEnumerator CShowAnimatedArrow3D(Transform trans, float angle, float time, Vector3 offset) {
        var arrow = ShowAnimatedArrow3D(trans, angle, offset);
        yield return new WaitForSeconds(time);
        HideAnimatedArrow3D(arrow);
    }

    /// <summary>
    /// Скрыть все анимированные 3D стрелки
    /// </summary>
    public void HideAnimatedArrows3D() {
        // Backwards because each hide removes the item from the list.
        for (var i = (_animArrows3D.Count - 1); i >= 0; i--) {
            HideAnimatedArrow3D(_animArrows3D[i]);
        }
    }

    /// <summary>
    /// Скрыть указанную 3D стрелку
    /// </summary>
    /// <param name="arrow">3D стрелка</param>
    public void HideAnimatedArrow3D(GameObject arrow) {
        // Deactivated first so it vanishes this frame; Destroy only takes effect at the end of the
        // frame.
        NGUITools.SetActive(arrow, false);
        // Removing an arrow not in the list is harmless; a timed hide after a manual one has
        // already destroyed the object.
        _animArrows3D.Remove(arrow);
        GameObject.Destroy(arrow);
    }
    #endregion

    #region 2D
    /// <summary>
    /// Показать анимированную 2D стрелку по трансформу
    /// </summary>
    /// <param name="трансформ на который стрелка будет указывать"></param>
    /// <param name="угол поворота стрелки"></param>
    /// <param name="смещение относительно трансформа"></param>
    public GameObject ShowAnimatedArrow2D(Transform trans, float angle, Vector3 offset) {
        // The target is already in UI space here, so its world position is used directly with no
        // camera projection.
        var arrow = GameObject.Instantiate(_arrow2DPref, trans.position, Quaternion.Euler(0, 0, angle)) as GameObject;
        arrow.transform.parent = this.transform;
        arrow.transform.localScale = _arrow2DPref.transform.localScale;
        // Set again after parenting so the arrow sits exactly on the target, then shifted in local
        // units.
        arrow.transform.position = trans.position;
        arrow.transform.localPosition += offset;
        NGUITools.SetActive (arrow, true);
        _animArrows2D.Add(arrow);

        return arrow;
    }

    /// <summary>
    /// Показать анимированную 2D стрелку по трансформу в течении указанного времени
    /// </summary>
    /// <param name="трансформ на який стрелка будет указывать"></param>
    /// <param name="угол поворота стрелки"></param>
    /// <param name="время жизни стрелки"></param>
    /// <param name="смещение относительно трансформа"></param>
    public void ShowAnimatedArrow2D(Transform trans, float angle, float time, Vector3 offset) {
        StartCoroutine(CShowAnimatedArrow2D(trans, angle, time, offset));
    }

    private IEnumerator CShowAnimatedArrow2D(Transform trans, float angle, float time, Vector3 offset) {
        var arrow = ShowAnimatedArrow2D(trans, angle, offset);
        yield return new WaitForSeconds(time);
        HideAnimatedArrow2D(arrow);
    }

    /// <summary>
    /// Скрыть все анимированные стрелки
    /// </summary>
    public void HideAnimatedArrows2D() {
        // Backwards because each hide removes the item from the list.
        for (var i = (_animArrows2D.Count - 1); i >= 0; i--) {
            HideAnimatedArrow2D(_animArrows2D[i]);
        }
    }

    /// <summary>
    /// Скрыть указанную стрелку
    /// </summary>
    /// <param name="arrow">стрелка</param>
    public void HideAnimatedArrow2D(GameObject arrow) {
        NGUITools.SetActive(arrow, false);
        _animArrows2D.Remove(arrow);
        GameObject.Destroy(arrow);
    }
    #endregion
}
