/*
 * Shows or hides the arrow by switching its game object on or off through NGUITools.
 */
using UnityEngine;

/// <summary>
/// Виджет стрелки
/// </summary>
public class ArrowWidget : Widget
{
    public override void Show()
    {
        NGUITools.SetActive(gameObject, true);
    }

    public override void Hide()
    {
        NGUITools.SetActive(gameObject, false);
    }
}
