using System.Collections;
using UnityEngine;

/// <summary>
/// A text bubble shown at a world position for a while. A new Show replaces the one on screen.
/// </summary>
public class HKTooltip : MonoBehaviour
{
    [SerializeField] private GameObject _root;
    [SerializeField] private UILabel _textLabel;

    private Coroutine _hiding;

    public void Show(Vector3 worldPos, string text, float seconds)
    {
        StopHiding();
        _root.transform.position = worldPos;
        _textLabel.text = text;
        NGUITools.SetActive(_root, true);
        _hiding = StartCoroutine(HideAfter(seconds));
    }

    public void Hide()
    {
        StopHiding();
        NGUITools.SetActive(_root, false);
    }

    private void StopHiding()
    {
        if (_hiding != null)
        {
            StopCoroutine(_hiding);
            _hiding = null;
        }
    }

    private IEnumerator HideAfter(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        _hiding = null;
        NGUITools.SetActive(_root, false);
    }
}
