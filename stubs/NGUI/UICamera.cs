// Stand-in for NGUI's UICamera: the event system of the UI. The stand-in has no touch screen; the host's
// input sets the pointer (lastEventPosition, currentCamera, hoveredObject) and delivers events with Notify.
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class UICamera : MonoBehaviour
{
    /// <summary>The camera of the event being processed.</summary>
    public static Camera currentCamera;

    /// <summary>The object under the pointer.</summary>
    public static GameObject hoveredObject;

    /// <summary>Screen position of the last event.</summary>
    public static Vector2 lastEventPosition { get; set; }

    /// <summary>The ray from the current camera through the last event's position.</summary>
    public static Ray currentRay
    {
        get { return currentCamera != null ? currentCamera.ScreenPointToRay(lastEventPosition) : new Ray(); }
    }

    /// <summary>Sends an event message (OnClick, OnPress, OnDrag…) to an active object's components.</summary>
    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (go && go.activeInHierarchy) go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
    }
}
