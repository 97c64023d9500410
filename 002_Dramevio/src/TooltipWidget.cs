/*
 * Shows a text tooltip with a rotatable background over either a world Transform or a fixed world
 * point. It uses the same viewport conversion as the other follow widgets. The camera getters and
 * UIFollow lazily supply defaults, and OnEnable resets both cameras. For a fixed point the widget
 * creates its own helper GameObject and destroys it when the widget is destroyed.
 */
using UnityEngine;

public class TooltipWidget : Widget
{
    [SerializeField]
    private UILabel _textLabel;

    [SerializeField]
    private Transform _back;

    [SerializeField]
    private UIFollowTarget _uiFollow;

    private Transform _positionTarget;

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

    /// <summary>
    /// The helper is created at the scene root, not as a child, so it would outlive the widget
    /// unless destroyed here.
    /// </summary>
    private void OnDestroy()
    {
        if (_positionTarget)
        {
            Destroy(_positionTarget.gameObject);
        }
    }

    private void OnEnable()
    {
        UIFollow.uiCamera = UnitySingleton<Dramevio.UI.HKGameUIManager>.Instance.UICamera.GetComponent<Camera>();
        UIFollow.gameCamera = Camera.main;
    }

    public void Show(Transform target, float rotation, string text)
    {
        // This sets an absolute world Z rotation in degrees on the background only.
        _back.eulerAngles = new Vector3(0, 0, rotation);
        UIFollow.target = target;

        Vector3 viewportPoint = GameCamera.WorldToViewportPoint(target.position);
        transform.position = UICamera.ViewportToWorldPoint(viewportPoint);

        // Position x and y are floored to whole units and z is zeroed. For example, (8.9, 4.1, 2)
        // becomes (8, 4, 0).
        Vector3 scale = transform.localPosition;
        scale.x = Mathf.FloorToInt(scale.x);
        scale.y = Mathf.FloorToInt(scale.y);
        scale.z = 0;

        transform.localPosition = scale;

        _textLabel.text = text;
    }

    public void Show(Vector3 position, float rotation, string text)
    {
        // A fixed world point still needs a Transform to follow, so a GameObject is created on the
        // first call and reused afterwards.
        if (!_positionTarget)
        {
            _positionTarget = new GameObject().transform;
        }

        Transform target = _positionTarget;
        // Repeated calls move the same helper object, so earlier points are not kept.
        target.position = position;
        Show(target, rotation, text);
    }
}
