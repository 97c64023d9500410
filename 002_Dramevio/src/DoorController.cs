/*
 * Rotates a door about its local Z axis between two configured angles, driven by horizontal drags
 * on its collider. Drags and SetStateSoft only move _targetAngle, which maps to a 0–1 state
 * between minAngle and maxAngle. Update then turns the rotation toward that target each frame,
 * while SetState jumps there at once.
 */
using System;
using UnityEngine;

public class DoorController : MonoBehaviour
{
    [Serializable]
    public class DoorControllerParams
    {
        public float minAngle = 0;
        public float maxAngle = 100;
        public float accuracy = 0.01f;
        public float rotationSpeed = 5;

        public bool leftToRightOpen = true;
    }

    [SerializeField]
    private float _targetAngle = 0;

    public float CurrentState
    {
        get
        {
            // Euler Z comes back in 0–360, so values above 180 become negative first. With min 0
            // and max 100, Z 350 becomes -10, giving state -0.1.
            float z = transform.localRotation.eulerAngles.z;
            if (z > 180)
                z -= 360;
            return (z - preferences.minAngle) / (preferences.maxAngle - preferences.minAngle);
        }
    }

    public bool Opened
    {
        get
        {
            // With the default 0.5, any state strictly between 0.5 and 1.5 counts as opened.
            if (Math.Abs(CurrentState - 1.0) < openedAccuracy)
                return true;
            else
                return false;
        }
    }

    public float TargetState
    {
        get
        {
            return (_targetAngle - preferences.minAngle) / (preferences.maxAngle - preferences.minAngle);
        }
    }

    public float openedAccuracy = 0.5f;
    public DoorControllerParams preferences;

    public void SetStateSoft(float percent)
    {
        bool increasing = preferences.minAngle < preferences.maxAngle;
        float targetPos = percent * (preferences.maxAngle - preferences.minAngle) + preferences.minAngle;
        // Clamp takes its lower bound first, so the bounds swap when minAngle exceeds maxAngle.
        if (!increasing)
            _targetAngle = Mathf.Clamp(targetPos, preferences.maxAngle, preferences.minAngle);
        else
            _targetAngle = Mathf.Clamp(targetPos, preferences.minAngle, preferences.maxAngle);
    }

    public void SetState(float percent)
    {
        float targetPos = percent * (preferences.maxAngle - preferences.minAngle) + preferences.minAngle;
        _targetAngle = targetPos;
        // Unlike SetStateSoft, this neither clamps nor smooths.
        transform.localRotation = Quaternion.Euler(transform.localRotation.eulerAngles.x, transform.localRotation.eulerAngles.y, targetPos);
    }

    void OnEnable()
    {
        if (preferences == null)
            preferences = new DoorControllerParams();
        gameObject.GetComponent<Collider>().enabled = true;
        EasyTouch.On_Drag += ET_OnDrag;
    }

    void OnDisable()
    {
        gameObject.GetComponent<Collider>().enabled = false;
        EasyTouch.On_Drag -= ET_OnDrag;
    }

    void ET_OnDrag(Gesture gesture)
    {
        // Counts only drags picked on this object with more than 0.1 of horizontal movement. Each
        // unit of deltaPosition.x moves the target by 0.01 state, so 20 gives 0.2, reversed when
        // leftToRightOpen is false. Building on TargetState lets drags add up before the rotation
        // catches up.
        if (gesture.GetCurrentPickedObject() == gameObject && Math.Abs(gesture.deltaPosition.x) > 0.1f)
        {
            int forwardSign = preferences.leftToRightOpen ? 1 : -1;
            float percent = Mathf.Clamp(TargetState + gesture.deltaPosition.x * 0.01f * forwardSign, 0, 1);
            SetStateSoft(percent);
        }
    }

    void Update()
    {
        Quaternion x1 = transform.localRotation;
        Vector3 z1 = x1.eulerAngles;
        // RotateTowards turns at most rotationSpeed degrees per second.
        if (Math.Abs(z1.z - _targetAngle) > preferences.accuracy)
            transform.localRotation = Quaternion.RotateTowards(transform.localRotation, Quaternion.Euler(transform.localRotation.eulerAngles.x, transform.localRotation.eulerAngles.y, _targetAngle), Time.deltaTime * preferences.rotationSpeed);
    }
}
