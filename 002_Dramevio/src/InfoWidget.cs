/*
 * Popup label that positions itself over a world-space target and follows it through a
 * UIFollowTarget. It uses the main camera for the world and the UI manager's camera for the UI.
 */
using UnityEngine;

public class InfoWidget : Widget {

	[SerializeField]
	UILabel _textLabel;
	[SerializeField]
	UIFollowTarget _uiFollow;

	public Camera GameCamera { 
		get { 
			if (!UIFollow.gameCamera) {
				UIFollow.gameCamera = Camera.main;
			}
			return UIFollow.gameCamera;
		}
		set { UIFollow.gameCamera = value; }
	}

	public Camera UICamera { 
		get { 
			if (!UIFollow.uiCamera) {
				UIFollow.uiCamera = Dramevio.UI.HKGameUIManager.Instance.UICamera.GetComponent<Camera>();
			}
			return UIFollow.uiCamera;
		}
		set { UIFollow.uiCamera = value; }
	}

	/// <summary>
	/// Looks up the component, and adds one if none exists, so callers never get null.
	/// </summary>
	UIFollowTarget UIFollow {
		get { 
			if (!_uiFollow) {
				_uiFollow = GetComponent<UIFollowTarget>();
			}
			if (!_uiFollow) {
				_uiFollow = gameObject.AddComponent<UIFollowTarget>();
			}
			return _uiFollow; 
		}
	}

	void OnEnable()
	{
		UIFollow.uiCamera = Dramevio.UI.HKGameUIManager.Instance.UICamera.GetComponent<Camera>();
		UIFollow.gameCamera = Camera.main;
	}

	public void Show(Transform target, string text)
	{
		UIFollow.target = target;
		// Maps the target from world space to viewport space, then into the UI camera's world
		// space.
		Vector3 fixedPos = GameCamera.WorldToViewportPoint (target.position);
		transform.position = UICamera.ViewportToWorldPoint (fixedPos);

		fixedPos = transform.localPosition;
		// FloorToInt snaps to whole units downward, so 12.7 becomes 12 and -3.2 becomes -4.
		fixedPos.x = Mathf.FloorToInt (fixedPos.x);
		fixedPos.y = Mathf.FloorToInt (fixedPos.y);
		fixedPos.z = 0;
		transform.localPosition = fixedPos;

		_textLabel.text = text;
	}
}
