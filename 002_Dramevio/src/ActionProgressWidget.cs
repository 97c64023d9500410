/*
 * Shows a fill-sprite progress bar; Progress reads and writes the sprite's fill amount directly.
 */
using UnityEngine;

public class ActionProgressWidget : Widget
{
    [SerializeField]
    private UISprite _progressSprite;

    public float Progress
    {
        get { return _progressSprite.fillAmount; }
        set { _progressSprite.fillAmount = value; }
    }

    public override void Show()
    {
        NGUITools.SetActive(gameObject, true);
    }

    public override void Hide()
    {
        NGUITools.SetActive(gameObject, false);
    }

    /// <summary>
    /// Activates the object before setting the value.
    /// </summary>
    public void Show(float value)
    {
        Show();
        Progress = value;
    }
}
