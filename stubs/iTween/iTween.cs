// Stand-in for the iTween asset: MoveTo and RotateTo move a GameObject to a target's position or rotation
// over frames with the given ease, then send "oncomplete" to "oncompletetarget"; StopByName cancels
// the tweens of that name without completing them. Each tween is an iTween component on the object.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    /// <summary>
    /// Only linear and easeOutSine exist in this stub, while iTween defines many more ease types.
    /// </summary>
    public enum EaseType
    {
        linear,
        easeOutSine
    }

    private string _name;
    private bool _rotate;
    private Vector3 _fromPosition;
    private Vector3 _toPosition;
    private Quaternion _fromRotation;
    private Quaternion _toRotation;
    private float _time;
    private float _elapsed;
    private EaseType _ease;
    private string _onComplete;
    private GameObject _onCompleteTarget;

    public static Hashtable Hash(params object[] args)
    {
        var hash = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) hash[args[i]] = args[i + 1];
        return hash;
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        var tween = Launch(target, args);
        var to = args["position"];
        tween._toPosition = to is Transform ? ((Transform)to).position : (Vector3)to;
    }

    public static void RotateTo(GameObject target, Hashtable args)
    {
        var tween = Launch(target, args);
        var to = args["rotation"];
        tween._rotate = true;
        tween._toRotation = to is Transform ? ((Transform)to).rotation : Quaternion.Euler((Vector3)to);
    }

    public static void StopByName(string name)
    {
        foreach (var tween in FindObjectsOfType<iTween>())
        {
            if (tween._name != name) continue;
            tween.enabled = false;
            Destroy(tween);
        }
    }

    private static iTween Launch(GameObject target, Hashtable args)
    {
        var tween = target.AddComponent<iTween>();
        tween._name = args["name"] as string;
        tween._time = args.ContainsKey("time") ? System.Convert.ToSingle(args["time"]) : 1f;
        // With no easeType key this stub eases linearly, unlike iTween, whose default ease is
        // easeOutExpo.
        tween._ease = args.ContainsKey("easeType") ? (EaseType)args["easeType"] : EaseType.linear;
        tween._onComplete = args["oncomplete"] as string;
        tween._onCompleteTarget = args["oncompletetarget"] as GameObject ?? target;
        tween._fromPosition = target.transform.position;
        tween._toPosition = tween._fromPosition;
        tween._fromRotation = target.transform.rotation;
        return tween;
    }

    private void Update()
    {
        _elapsed += Time.deltaTime;
        float p = _time <= 0f ? 1f : Mathf.Clamp01(_elapsed / _time);
        float eased = _ease == EaseType.easeOutSine ? Mathf.Sin(p * Mathf.PI * 0.5f) : p;
        if (_rotate) transform.rotation = Quaternion.Slerp(_fromRotation, _toRotation, eased);
        else transform.position = Vector3.Lerp(_fromPosition, _toPosition, eased);
        if (p < 1f) return;
        enabled = false;
        Destroy(this);
        if (_onComplete != null) _onCompleteTarget.SendMessage(_onComplete, SendMessageOptions.DontRequireReceiver);
    }
}
