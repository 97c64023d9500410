/*
 * Places a check, cross or custom sprite indicator over a world-space object by mapping its
 * position through the game camera's viewport into UI space. Setting Target hands the object to a
 * UIFollowTarget, picks both cameras by layer and snaps the widget to whole local coordinates.
 * ShowCheck and ShowCross set a fixed sprite and call the inherited Show. Show with an atlas sets
 * the sprite and repeats the positioning without calling it.
 */
using UnityEngine;

public class CheckCrossWidget : Widget {
	[SerializeField]
	private UIFollowTarget _uiFollow;
	[SerializeField]
	private UISprite _indicatorSprite;
	[SerializeField]
	private UILabel _label;

	public string checkSpriteName;
	public string crossSpriteName;

    private Transform _mTrans;

	/// <summary>
	/// Uses the serialized component, else one already on the object, else adds a new one.
	/// </summary>
	private UIFollowTarget UIFollow {
		get {
			if (_uiFollow == null) {
				_uiFollow = GetComponent<UIFollowTarget>();
			}
			if (_uiFollow == null) {
				_uiFollow = gameObject.AddComponent<UIFollowTarget>();
			}
			return _uiFollow;
		}
	}

	public string LabelText {
		get { return _label.text; }
		set { _label.text = value; }
	}

	public Transform Target {
		get { return UIFollow.target; }
		set {
			UIFollow.target = value;
			// The game camera comes from the target's layer and the UI camera from this widget's
			// layer.
			GameCamera = NGUITools.FindCameraForLayer(value.gameObject.layer);
			UICamera = NGUITools.FindCameraForLayer(UIFollow.gameObject.layer);
			Vector3 viewPortPos = GameCamera.WorldToViewportPoint(value.position);
			transform.position = UICamera.ViewportToWorldPoint(viewPortPos);
			// Rounds local x and y down and zeroes z; e.g. (12.7, -3.2, 5) becomes (12, -4, 0).
			viewPortPos = _mTrans.localPosition;
			viewPortPos.x = Mathf.FloorToInt(viewPortPos.x);
			viewPortPos.y = Mathf.FloorToInt(viewPortPos.y);
			viewPortPos.z = 0f;
			_mTrans.localPosition = viewPortPos;
		}
	}

	public Camera UICamera {
		get { return UIFollow.uiCamera; }
		set { UIFollow.uiCamera = value; }
	}

	public Camera GameCamera {
		get { return UIFollow.gameCamera; }
		set { UIFollow.gameCamera = value; }
	}

    /// <summary>
    /// Target's setter writes through this cached transform, so Target must not be set before Awake
    /// runs.
    /// </summary>
    private void Awake() {
        _mTrans = transform;
    }

	public void ShowCheck(Transform target, string text = null) {
		Target = target;
		_indicatorSprite.spriteName = checkSpriteName;
		Show();
		// A null or empty text leaves the label's previous text in place.
		if (!string.IsNullOrEmpty(text)) {
			LabelText = text;
		}
	}

    /// <summary>
    /// Sprite and atlas are set before Target, then the projection and flooring are repeated using
    /// transform.
    /// </summary>
    public void Show(Transform target, UIAtlas atlas, string spriteName) {
        _indicatorSprite.spriteName = spriteName;
        _indicatorSprite.atlas = atlas;
        Target = target;
        Vector3 viewPortPos = GameCamera.WorldToViewportPoint(target.position);
        transform.position = UICamera.ViewportToWorldPoint(viewPortPos);
        viewPortPos = transform.localPosition;
        viewPortPos.x = Mathf.FloorToInt(viewPortPos.x);
        viewPortPos.y = Mathf.FloorToInt(viewPortPos.y);
        viewPortPos.z = 0f;
        transform.localPosition = viewPortPos;
    }

	public void ShowCross(Transform target) {
		Target = target;
		_indicatorSprite.spriteName = crossSpriteName;
		Show();
	}
}
