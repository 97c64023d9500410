/*
 * Places a fill bar with a label over a world Transform through a UIFollowTarget. It converts the
 * target's game-camera viewport point into a UI-camera world position. The UIFollow getter finds
 * or adds the follow component, and the camera getters fill in defaults when unset. OnEnable
 * reassigns both cameras on every enable. Show(target) positions the widget at once. Show() and
 * Hide() toggle both following and activation.
 */
using UnityEngine;

public class TensionWidget : Widget
{
    [SerializeField]
    private UIFollowTarget _uiFollow;

    [SerializeField]
    private UILabel _label;

    [SerializeField]
    private UISprite _sprite;

    /// <summary>
    /// This falls back to a component on this object, adding one if none exists, so callers never
    /// get null.
    /// </summary>
    private UIFollowTarget UIFollow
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
                UIFollow.uiCamera = UnitySingleton<Dramevio.UI.HKGameUIManager>.Instance.UICamera.GetComponent<Camera>();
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

    public float Tension
    {
        get
        {
            return _sprite.fillAmount;
        }
        // The value is clamped to the sprite's fill range, so for example 1.4 fills completely and
        // -0.2 empties the bar.
        set
        {
            _sprite.fillAmount = Mathf.Clamp(value, 0, 1);
        }
    }

    public string LabelText
    {
        get
        {
            return _label.text;
        }
        set
        {
            _label.text = value;
        }
    }

    /// <summary>
    /// This overrides any cameras assigned through the setters each time the object is enabled.
    /// </summary>
    private void OnEnable()
    {
        UIFollow.uiCamera = UnitySingleton<Dramevio.UI.HKGameUIManager>.Instance.UICamera.GetComponent<Camera>();
        UIFollow.gameCamera = Camera.main;
    }

    public void Show()
    {
        UIFollow.enabled = true;
        // An inactive object cannot run coroutines, so it is activated at once; otherwise activation
        // is deferred to the end of the current frame.
        if (!gameObject.activeInHierarchy)
        {
            NGUITools.SetActive(gameObject, true);
        }
        else
        {
            StartCoroutine(Activate());
        }
    }

    private System.Collections.IEnumerator Activate()
    {
        yield return new WaitForEndOfFrame();
        NGUITools.SetActive(gameObject, true);
    }

    /// <summary>
    /// This snaps the widget to the target immediately rather than waiting for the follow
    /// component, but it neither activates the object nor enables following; Show() does that.
    /// </summary>
    public void Show(Transform target)
    {
        Target = target;
        Vector3 viewportPoint = GameCamera.WorldToViewportPoint(target.position);
        transform.position = UICamera.ViewportToWorldPoint(viewportPoint);

        // Despite its name, this holds the local position. For example, (12.7, -3.2, 5) becomes
        // (12, -4, 0), because flooring rounds negatives downward.
        Vector3 scale = transform.localPosition;
        scale.x = Mathf.FloorToInt(scale.x);
        scale.y = Mathf.FloorToInt(scale.y);
        scale.z = 0;

        transform.localPosition = scale;
    }

    public void Hide()
    {
        // Following is switched off before deactivation, so a hidden widget no longer tracks its
        // target.
        UIFollow.enabled = false;
        NGUITools.SetActive(gameObject, false);
    }
}
