/*
 * Pops up a score label at a world position and slides it toward a point at the parent's x and
 * half the screen height, then hides it once the tween's duration has passed.
 */
using System.Collections;
using UnityEngine;

public class GamePointsWidget : Widget
{
    [SerializeField]
    private GameObject _points;

    public void Show(Transform trans, Vector3 offset, string score)
    {
        Show();

        if (trans == null)
        {
            _points.transform.position = transform.parent.position;
        }
        else
        {
            _points.transform.position = trans.position + offset;
        }

        _points.GetComponent<UILabel>().text = score;
        // A new TweenPosition is added on each call, and Animate destroys it after its duration.
        TweenPosition tPos = _points.AddComponent<TweenPosition>();
        tPos.from = _points.transform.localPosition;
        // Screen.height / 2 is integer division; for example, 1080 gives 540.
        tPos.to = new Vector3(transform.parent.localPosition.x, Screen.height / 2);
        StartCoroutine(Animate(tPos));
    }

    private IEnumerator Animate(TweenPosition tp)
    {
        NGUITools.SetActive(_points, true);
        yield return new WaitForSeconds(tp.duration);
        NGUITools.DestroyImmediate(tp);
        NGUITools.SetActive(_points, false);
    }
}
