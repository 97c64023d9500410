// Stand-in for Unity's coroutine objects and yield instructions. A coroutine runs to its first yield when
// started, then resumes from EngineLoop.Step when what it yielded is over.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        internal readonly IEnumerator Routine;
        internal readonly string MethodName;
        internal readonly List<Coroutine> Waiters = new List<Coroutine>();
        internal bool Done;
        internal bool Stopped;
        internal object Wait;
        internal int ResumeFrame;
        internal int EndOfFrameFrame;
        internal float ResumeTime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Owner = owner;
            Routine = routine;
            MethodName = methodName;
        }

        internal bool Ready(bool endOfFrame)
        {
            if (Wait is Coroutine) return false;
            if (endOfFrame) return Wait is WaitForEndOfFrame && Time.frameCount >= EndOfFrameFrame;
            if (Wait is WaitForEndOfFrame) return false;
            if (Wait is WaitForSeconds) return Time.time >= ResumeTime;
            if (Wait is AsyncOperation) return ((AsyncOperation)Wait).isDone;
            return Time.frameCount >= ResumeFrame;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>
    /// No fixed step runs in this stub, so yielding this resumes on the next frame, as after yield
    /// null.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current { get { return null; } }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float _until;

        public WaitForSecondsRealtime(float time)
        {
            _until = Time.realtimeSinceStartup + time;
        }

        public override bool keepWaiting { get { return Time.realtimeSinceStartup < _until; } }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly System.Func<bool> _predicate;

        public WaitUntil(System.Func<bool> predicate)
        {
            _predicate = predicate;
        }

        public override bool keepWaiting { get { return !_predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly System.Func<bool> _predicate;

        public WaitWhile(System.Func<bool> predicate)
        {
            _predicate = predicate;
        }

        public override bool keepWaiting { get { return _predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get; internal set; }
        /// <summary>
        /// Only 0 or 1 here; Unity reports values in between.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        /// <summary>
        /// Starts false and changes nothing here; in Unity it starts true, and setting it false
        /// keeps a scene load from finishing.
        /// </summary>
        public bool allowSceneActivation { get; set; }
        public int priority { get; set; }
    }
}
