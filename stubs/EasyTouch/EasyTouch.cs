// Stand-in for the EasyTouch asset (HedgehogTeam): it turns one finger's input into gestures and raises its
// static events. The device's part is FingerDown/FingerMove/FingerUp, which the host or a test calls with
// screen positions as a finger touches, moves and lifts. A touch that starts on a collider and moves more
// than the stationary tolerance is a drag of that object (On_DragStart, On_Drag..., On_DragEnd); a touch
// that lifts without moving that far is a simple tap.
using UnityEngine;

public class EasyTouch
{
    public delegate void DragStartHandler(Gesture gesture);
    public delegate void DragHandler(Gesture gesture);
    public delegate void DragEndHandler(Gesture gesture);
    public delegate void SimpleTapHandler(Gesture gesture);

    public static event DragStartHandler On_DragStart;
    public static event DragHandler On_Drag;
    public static event DragEndHandler On_DragEnd;
    public static event SimpleTapHandler On_SimpleTap;

    private static bool _enabled = true;
    private static float _stationaryTolerance = 15f;
    private static Gesture _finger;
    private static bool _dragging;

    public static void SetEnabled(bool enable)
    {
        _enabled = enable;
        if (!enable) _finger = null;
    }

    public static float GetStationaryTolerance()
    {
        return _stationaryTolerance;
    }

    public static void SetStationaryTolerance(float tolerance)
    {
        _stationaryTolerance = tolerance;
    }

    public static void FingerDown(Vector2 position)
    {
        if (!_enabled) return;
        _finger = new Gesture { position = position, startPosition = position };
        _finger.pickedObject = _finger.GetCurrentPickedObject();
        _dragging = false;
    }

    public static void FingerMove(Vector2 position)
    {
        if (!_enabled || _finger == null) return;
        _finger.deltaPosition = position - _finger.position;
        _finger.position = position;
        if (_dragging)
        {
            if (On_Drag != null) On_Drag(_finger);
        }
        else if (_finger.pickedObject != null && (position - _finger.startPosition).magnitude > _stationaryTolerance)
        {
            _dragging = true;
            if (On_DragStart != null) On_DragStart(_finger);
        }
    }

    public static void FingerUp(Vector2 position)
    {
        if (!_enabled || _finger == null) return;
        if (position != _finger.position) FingerMove(position);
        var gesture = _finger;
        _finger = null;
        if (_dragging)
        {
            if (On_DragEnd != null) On_DragEnd(gesture);
        }
        else if ((position - gesture.startPosition).magnitude <= _stationaryTolerance)
        {
            if (On_SimpleTap != null) On_SimpleTap(gesture);
        }
    }
}

public class Gesture
{
    public Vector2 position;
    public Vector2 deltaPosition;
    internal Vector2 startPosition;
    internal GameObject pickedObject;

    /// <summary>The object whose collider is under the finger now, seen from the main camera.</summary>
    public GameObject GetCurrentPickedObject()
    {
        var camera = Camera.main;
        RaycastHit hit;
        if (camera == null || !Physics.Raycast(camera.ScreenPointToRay(position), out hit)) return null;
        return hit.collider.gameObject;
    }
}
