// Stand-in for the UIFollowTarget of NGUI's HUD Text add-on: each LateUpdate it places this UI object
// over a 3D target, projecting the target through the game camera into the UI camera, on whole pixels.
using UnityEngine;

public class UIFollowTarget : MonoBehaviour
{
    public Transform target;
    public Camera gameCamera;
    public Camera uiCamera;

    private void LateUpdate()
    {
        if (target == null || gameCamera == null || uiCamera == null) return;
        var pos = gameCamera.WorldToViewportPoint(target.position);
        transform.position = uiCamera.ViewportToWorldPoint(pos);
        pos = transform.localPosition;
        pos.x = Mathf.FloorToInt(pos.x);
        pos.y = Mathf.FloorToInt(pos.y);
        pos.z = 0f;
        transform.localPosition = pos;
    }
}
