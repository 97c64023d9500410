/*
 * A floating NGUI gauge placed over a world target. It shows a liquid name, scale labels at the
 * maximum and at half the maximum, and a progress bar. UIFollow lazily finds or adds a
 * UIFollowTarget, whose cameras are filled by OnEnable or the camera properties. Show sets the
 * position and labels once; SetFill and PlayBlinkAnimation then update the bar.
 */
using UnityEngine;
using Dramevio.UI;

public class FillWidget : Widget 
{
    [SerializeField] private UILabel _middleLabel;
    [SerializeField] private UILabel _topLabel;

    [SerializeField] UILabel _liquidNameLabel;

	[SerializeField] private UIProgressBar _progress;

    [SerializeField] UIFollowTarget _uiFollow;

    [SerializeField] private Animator _anim;

    UIFollowTarget UIFollow
    {
        get
        {
            if (!_uiFollow)
            {
                _uiFollow = GetComponent<UIFollowTarget>();
            }

            if (!_uiFollow)
            {
                _uiFollow = gameObject.AddComponent<UIFollowTarget>();
            }

            return _uiFollow;
        }
    }

    public Camera UICamera
    {
        get
        {
            if (!UIFollow.uiCamera)
            {
                UIFollow.uiCamera = UnitySingleton<HKGameUIManager>.Instance.UICamera.GetComponent<Camera>();
            }

            return UIFollow.uiCamera;
        }
        set
        {
            UIFollow.uiCamera = value;
        }
    }

    public Camera GameCamera
    {
        get
        {
            if (!UIFollow.gameCamera)
            {
                UIFollow.gameCamera = Camera.main;
            }

            return UIFollow.gameCamera;
        }

        set
        {
            UIFollow.gameCamera = value;
        }
    }

    void OnEnable() 
	{
        UIFollow.uiCamera = UnitySingleton<HKGameUIManager>.Instance.UICamera.GetComponent<Camera>();
        UIFollow.gameCamera = Camera.main;
    }

	public void Show(Transform target, int maxValue, string liquidName)
	{
		UIFollow.target = target;

        // The target is projected through the game viewport into UI-camera world space, so the
        // gauge sits over it on screen.
        Vector3 viewportPosition = GameCamera.WorldToViewportPoint(target.position);

        transform.position = UICamera.ViewportToWorldPoint(viewportPosition);

        // Local x and y are floored to whole units, and z is set to 0.
        transform.localPosition = new Vector3(Mathf.FloorToInt(transform.localPosition.x), Mathf.FloorToInt(transform.localPosition.y), 0);

        // Integer division, so a maxValue of 7 gives a middle label of "3 -" and a top label of "7
        // -".
        _middleLabel.text = ((int)maxValue / 2) + " -";
        _topLabel.text = maxValue + " -";

        _liquidNameLabel.text = liquidName;
    }

    public void SetFill(float value)
    {
		// The value goes straight to the bar; it is not scaled by the maxValue passed to Show.
		_progress.value = value;
    }

    public void PlayBlinkAnimation(Color color)
    {
        // The foreground is tinted before the "blink" Animator state starts.
        _progress.foregroundWidget.color = color;
        _anim.Play("blink");
    }

}
