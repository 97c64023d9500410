/*
 * A clickable icon that sits over a world object. Show sets the sprite, projects the target's
 * position from the game camera into UI space, and hands the target to a UIFollowTarget. That
 * follower's cameras are found lazily or reset on enable. Clicks go to OnButtonClick subscribers,
 * and Hide stops the follower and deactivates the object.
 */
using Dramevio.UI;
using UnityEngine;

public class ActionButtonWidget : Widget
{
    public delegate void ButtonClickHandler();
    public event ButtonClickHandler OnButtonClick;

    [SerializeField]
    private UIFollowTarget _uiFollow;
    [SerializeField]
    private UISprite _sprite;

    /// <summary>
    /// Finds the follower in order: the serialized reference, then an existing component on this
    /// object, then a newly added one, so it is not null after the first call.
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
                UIFollow.uiCamera = HKGameUIManager.Instance.UICamera.GetComponent<Camera>();
            }
            return UIFollow.uiCamera;
        }
        set { UIFollow.uiCamera = value; }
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
        set { UIFollow.gameCamera = value; }
    }

    public Transform Target
    {
        get { return UIFollow.target; }

        set { UIFollow.target = value; }
    }
    
    private void OnEnable()
    {
        UIFollow.uiCamera = HKGameUIManager.Instance.UICamera.GetComponent<Camera>();
        UIFollow.gameCamera = Camera.main;
    }

    public void ButtonClick()
    {    
        if (OnButtonClick != null)
            OnButtonClick();
    }
    public void Show(Transform target, UIAtlas atlas, string spriteName)
    {
        _sprite.spriteName = spriteName;
        _sprite.atlas = atlas;
        Target = target;
        // The same viewport spot is reused under the UI camera, so the button lands over the
        // target on screen.
        Vector3 _pos = GameCamera.WorldToViewportPoint(target.position);
        transform.position = UICamera.ViewportToWorldPoint(_pos);

	    // Snaps local x and y down to whole units and flattens z, e.g. (12.7, -3.2, 5) becomes
	    // (12, -4, 0).
	    _pos = transform.localPosition;
		_pos.x = Mathf.FloorToInt(_pos.x);
		_pos.y = Mathf.FloorToInt(_pos.y);
		_pos.z = 0f;
		transform.localPosition = _pos;
    }

    public void Hide()
    {
        UIFollow.enabled = false;
        NGUITools.SetActive(gameObject, false);
    }
}
