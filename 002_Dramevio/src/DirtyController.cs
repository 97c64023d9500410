/*
 * Tracks how dirty an object is as a level from 0 to 1 and shows it by fading a decal material,
 * shrinking a transform, or both, as cleaningProgression selects. OnEnable copies the decal
 * material and records the starting alpha and scale, and each later level change multiplies those
 * values, so OnEnable must run before the level changes. ReduceSoiling lowers the level and raises
 * OnDirtyReduce while dirt remains. Once the level reaches 0, it raises OnDirtyCleared and
 * destroys the game object.
 */
using UnityEngine;
using System;

public class DirtyController : MonoBehaviour
{
    #region Events
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private EventHandler mOnDirtyCleared;
    public event EventHandler OnDirtyCleared
    {
        add
        {
            EventHandler oldHandler;
            EventHandler currentHandler = mOnDirtyCleared;
            // Lock-free subscribe: CompareExchange writes the combined delegate only if the field
            // still holds the snapshot, and it returns what the field held, so the loop repeats
            // with the newer value whenever another thread changed it meanwhile.
            do
            {
                oldHandler = currentHandler;
                EventHandler newHandler = (EventHandler)Delegate.Combine(oldHandler, value);
                currentHandler = System.Threading.Interlocked.CompareExchange(ref mOnDirtyCleared,
newHandler, oldHandler);
            } while ((object)currentHandler != (object)oldHandler);
        }
        remove
        {
            EventHandler oldHandler;
            EventHandler currentHandler = mOnDirtyCleared;
            do
            {
                oldHandler = currentHandler;
                EventHandler newHandler = (EventHandler)Delegate.Remove(oldHandler, value);
                currentHandler = System.Threading.Interlocked.CompareExchange(ref mOnDirtyCleared,
newHandler, oldHandler);
            } while ((object)currentHandler != (object)oldHandler);
        }
    }
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private DirtyReduceHandler mOnDirtyReduce;
    public event DirtyReduceHandler OnDirtyReduce
    {
        add
        {
            DirtyReduceHandler oldHandler;
            DirtyReduceHandler currentHandler = mOnDirtyReduce;
            // Same retry loop as OnDirtyCleared, here for the reduce handlers.
            do
            {
                oldHandler = currentHandler;
                DirtyReduceHandler newHandler = (DirtyReduceHandler)Delegate.Combine(oldHandler, value);
                currentHandler = System.Threading.Interlocked.
CompareExchange(ref mOnDirtyReduce, newHandler, oldHandler);
            } while ((object)currentHandler != (object)oldHandler);
        }
        remove
        {
            DirtyReduceHandler oldHandler;
            DirtyReduceHandler currentHandler = mOnDirtyReduce;
            do
            {
                oldHandler = currentHandler;
                DirtyReduceHandler newHandler = (DirtyReduceHandler)Delegate.Remove(oldHandler, value);
                currentHandler = System.Threading.Interlocked.CompareExchange(ref mOnDirtyReduce,
newHandler, oldHandler);
            } while ((object)currentHandler != (object)oldHandler);
        }
    }
    #endregion

    /// <summary>
    /// Receives the remaining dirt level, which is above 0 and at most 1.
    /// </summary>
    public delegate void DirtyReduceHandler(float alpha);
    public Transform scaleTarget;
    public Collider dirtyCollider;

    public enum CleaningProgression
    {
        Transparency,
        ScalingXY,
        ScalingXZ,
        ScalingTransparencyXY,
        ScalingTransparencyXZ
    };

    public CleaningProgression cleaningProgression;
    public int i, j;
    /// <summary>
    /// Starts fully dirty, but the visuals only change once DirtyLevel is assigned.
    /// </summary>
    private float _soiling = 1;
    private float _initialAlpha;
    private Vector3 _initialScale;
    private Color _color;
    private Decal _decal;
    private Material _material;

    public float DirtyLevel { 
        get { return _soiling; }
        // Values are clamped before they are stored, so 1.7 becomes 1 and -0.2 becomes 0, and the
        // visuals are reapplied on every assignment.
        set { _soiling = Mathf.Clamp(value, 0, 1); SetSoilingLevel(_soiling); }
    }

    void OnEnable()
    {
        if (scaleTarget == null)
            scaleTarget = transform;

        _decal = GetComponent<Decal>();
        if(_decal)
        {
            // A copy for this instance, set on both the decal and its renderer, lets this object
            // fade without changing others that share the original material.
            _material = new Material(_decal.material);
            _decal.material = _material;
            _decal.GetComponent<Renderer>().material = _material;
            _color = _material.color;
            _initialAlpha = _color.a;
            _decal.enabled = true;
        }
        _initialScale = scaleTarget.localScale;
        if (!dirtyCollider)
            Debug.LogError("!dirtyCollider", this);
        dirtyCollider.enabled = true;
    }

    void OnDisable()
    {
        dirtyCollider.enabled = false;
    }

    public void ReduceSoiling(float amount)
    {
        // Clamping makes an oversized amount land on exactly 0: 0.3 minus 0.5 gives 0 and takes
        // the cleared branch.
        DirtyLevel -= amount;
        if (DirtyLevel > 0f)
        {
            // Raised through the backing field, which is null when nothing has subscribed.
            if (mOnDirtyReduce != null)
                mOnDirtyReduce(DirtyLevel);
        }
        else
        {
            if (mOnDirtyCleared != null)
                mOnDirtyCleared(this, null);
            Destroy(gameObject);
        }
    }

    public void IncreaseSoiling(float amount)
    {
        // Stops at 1 and raises no event.
        DirtyLevel += amount;
    }

    void SetSoilingLevel(float percent)
    {
        // Alpha is set for every mode except the two pure scaling ones; for example, an initial
        // alpha of 0.8 at level 0.5 gives 0.4.
        switch (cleaningProgression)
        {
            case CleaningProgression.ScalingXY:
            case CleaningProgression.ScalingXZ:
                break;
            default:
                _color.a = _initialAlpha * percent;
                if (_material)
                    _material.color = _color;
                break;
        }
        switch (cleaningProgression)
        {
            case CleaningProgression.Transparency:
                break;
            case CleaningProgression.ScalingXY:
            case CleaningProgression.ScalingXZ:
            case CleaningProgression.ScalingTransparencyXY:
            case CleaningProgression.ScalingTransparencyXZ:
                // XY modes scale x and y and keep z, while XZ modes scale x and z and keep y. For
                // example, an initial scale of (2,2,2) at level 0.5 gives (1,1,2) for XY and
                // (1,2,1) for XZ.
                bool flag = (cleaningProgression == CleaningProgression.ScalingXY || cleaningProgression
== CleaningProgression.ScalingTransparencyXY);
                scaleTarget.localScale = new Vector3(_initialScale.x * percent,
_initialScale.y * (flag ? percent : 1f), _initialScale.z * (flag ? 1f :
percent));
                break;
        }
    }
}
