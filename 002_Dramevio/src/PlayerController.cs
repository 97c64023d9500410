/*
 * Gives access to the camera transform and the motor set in the Inspector, and passes MoveTo
 * requests on to the motor's Follow. At Start it copies the camera's pose into a new object under
 * the camera's parent.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour {

    [SerializeField]
	Transform _cameraTransform = null;
	[SerializeField]
	PlayerMotor _playerMotor = null;

	public PlayerMotor PlayerMotor {
		get { return _playerMotor; }
	}

	public Transform CameraTransform {
		get { return _cameraTransform; }
	}

	// Use this for initialization
	void Start () {
		Transform teleportHome = new GameObject("player-camera-home").transform;
		teleportHome.SetParent(_cameraTransform.parent);
		teleportHome.position = _cameraTransform.position;
		teleportHome.rotation = _cameraTransform.rotation;
	}

	public void MoveTo(Transform target, bool immediately = false) {
		this.PlayerMotor.Follow(target, immediately);
	}

	/// <summary>
	/// This overload always tweens; there is no immediate variant with a callback.
	/// </summary>
	public void MoveTo(Transform target, System.Action onComplete) {
		this.PlayerMotor.Follow(target, onComplete);
	}
}
