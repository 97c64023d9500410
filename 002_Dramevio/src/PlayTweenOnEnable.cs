/*
 * Plays the position tween forward each time the object is enabled and rewinds it on disable, so
 * every show starts from the beginning.
 */
using UnityEngine;

[RequireComponent(typeof(TweenPosition))]
public class PlayTweenOnEnable : MonoBehaviour
{
    private TweenPosition _tweenPos;

    private void Awake()
    {
        _tweenPos = GetComponent<TweenPosition>();
    }

    private void OnEnable()
    {
        _tweenPos.PlayForward();
    }

    private void OnDisable()
    {
        _tweenPos.ResetToBeginning();
    }
}
