/*
 * Moves this object to a target's position and rotation, either tweened over one second with
 * iTween or at once, then runs an optional one-time callback. Start copies the starting pose into
 * a sibling object, and the parameterless Follow returns there. A new Follow stops any running
 * tween named "follow" and replaces the pending callback.
 */
using UnityEngine;

public class PlayerMotor : MonoBehaviour {

    private Transform _home = null;
    /// <summary>
    /// True from Follow until OnFollowComplete; a Follow made while it is true stops the running
    /// tween.
    /// </summary>
    private bool _isFollowing;

    private System.Action _onComplete = null;

	// Use this for initialization
	void Start () {
        _isFollowing = false;
		_home = new GameObject("player-home").transform;
		_home.parent = transform.parent;
        _home.position = transform.position;
		_home.rotation = transform.rotation;
	}

    /// <summary>
    /// If an earlier move is cut short, its callback is overwritten without being called.
    /// </summary>
    public void Follow(Transform target, System.Action onComplete, bool immediately = false){
        if (_isFollowing)
        {
            iTween.StopByName("follow");
        }

        _isFollowing = true;

        _onComplete = onComplete;
        if (!immediately)
        {
            // Both tweens share the name "follow", so StopByName halts both. Only the move reports
            // completion, at one second, when the rotation ends too.
            iTween.MoveTo(gameObject,
                          iTween.Hash(
                          "name", "follow",
                          "position", target,
                          "time", 1f,
                          "easeType", iTween.EaseType.easeOutSine,
                          "oncomplete", "OnFollowComplete",
                          "oncompletetarget", gameObject
                          )
                         );

            iTween.RotateTo(gameObject,
                            iTween.Hash(
                            "name", "follow",
                            "rotation", target,
                            "time", 1f,
                            "easeType", iTween.EaseType.easeOutSine
                            )
                           );
        }
        else
        {
            // The immediate path completes before Follow returns, so the callback runs right away.
            transform.rotation = target.rotation;
            transform.position = target.position;

            OnFollowComplete();
        }
    }

	public void Follow(Transform target, bool immediately = false) {
		Follow(target, null, immediately);
	}

    /// <summary>
    /// _home is set in Start; before Start this passes a null target.
    /// </summary>
    public void Follow(bool immediately = false){
        Follow(_home, immediately);
    }

    /// <summary>
    /// Called by iTween through the "oncomplete" message and called directly by the immediate path.
    /// </summary>
    void OnFollowComplete()
    {
		_isFollowing = false;

        if (_onComplete != null)
        {
            System.Action callback = _onComplete;
            // Cleared before the call; a callback that starts a new Follow keeps its own callback
            // intact.
            _onComplete = null;
            callback();
        }
    }
}
