/*
 * An NGUI marker placed over one world transform and turned on screen to point toward another.
 * UIFollow lazily finds or adds a UIFollowTarget; OnEnable and the camera properties fill in its
 * UI and game cameras. Show(target, direction) places the widget once and starts a coroutine that
 * re-aims it every 0.2 s. Hide stops following, deactivates the widget and stops the coroutines.
 */
using UnityEngine;
using System.Collections;
using Dramevio.UI;

public class DragDirectionWidget : Widget
{
	[SerializeField] UIFollowTarget _uiFollow;

	Transform _directionTarget;

	/// <summary>
	/// Uses the serialized reference first, then an existing component, and otherwise adds a new
	/// one. After the first access it is therefore never null.
	/// </summary>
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


    public Transform Target
	{
		get
		{
			return UIFollow.target;
		}

		set
		{
			UIFollow.target = value;
		}
	}

	void OnEnable() 
	{
        UIFollow.uiCamera = UnitySingleton<HKGameUIManager>.Instance.UICamera.GetComponent<Camera>();
        UIFollow.gameCamera = Camera.main;
    }

    public void Show()
    {
        UIFollow.enabled = true;
        // When the object is already active, the activate call is deferred to the end of the
        // frame. Otherwise it is activated immediately.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(Activate());
        }
        else
        {
            NGUITools.SetActive(gameObject, true);
        }
    }

    IEnumerator Activate()
    {
        yield return new WaitForEndOfFrame();
        NGUITools.SetActive(gameObject, true);
    }

    public void Show(Transform target, Transform direction)
	{
		Target = target;

        // The target is projected into game-camera viewport coordinates from 0 to 1, then mapped
        // into UI-camera world space. This puts the widget over the target on screen.
        Vector3 viewportPosition = GameCamera.WorldToViewportPoint(target.position);

        transform.position = UICamera.ViewportToWorldPoint(viewportPosition);

        // The variable is reused to hold the local position. It is floored to whole units and z is
        // zeroed, so (12.7, −3.2, 5) becomes (12, −4, 0).
        viewportPosition = transform.localPosition;
        viewportPosition.x = Mathf.FloorToInt(viewportPosition.x);
        viewportPosition.y = Mathf.FloorToInt(viewportPosition.y);
        viewportPosition.z = 0f;
        transform.localPosition = viewportPosition;

        _directionTarget = direction;

		// The rotation coroutine keeps running until Hide calls StopAllCoroutines.
		StartCoroutine(UpdateRotation());
    }

	private IEnumerator UpdateRotation()
	{
		while (true)
		{
			Vector3 dirPoint = GameCamera.WorldToScreenPoint(_directionTarget.position);
			Vector3 centerPoint = GameCamera.WorldToScreenPoint(Target.position);

			// The direction between the two screen points is normalised, and the widget's up axis
			// is rotated onto it. With the target at (100,100) and the direction point at
			// (100,200), the result is the identity rotation.
			Vector3 direction = (dirPoint - centerPoint).normalized;
			transform.rotation = Quaternion.FromToRotation(Vector3.up, direction);

			yield return new WaitForSeconds(0.2f);
		}
	}

	public void Hide()
	{
		// Following is switched off before deactivation, and the re-aim loop is stopped last.
		UIFollow.enabled = false;
		NGUITools.SetActive(gameObject, false);
		Debug.Log("DragDirectionWidget Hidden"); 
		StopAllCoroutines();
	}

}
