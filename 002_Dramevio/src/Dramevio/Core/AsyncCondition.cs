/*
 * Waits, frame by frame on the CoroutinesManager host, for an optional delay and then an optional
 * predicate, and raises OnComplete when both are met. Conditions chained with After start only
 * when their parent completes, so a chain runs one step after another. Skip forces completion at
 * once. Halt stops a condition and its pending followers without raising OnComplete.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
 
namespace Dramevio.Core
{
    /// <summary>
    /// Async logic external class version: provides abstract way to apply
    /// coroutines, support awaiting, chaining (After).
    /// </summary>
    public sealed class AsyncCondition
    {
        public enum CompletionState
        {
            Initialized,
            Completed,
            Halted
        }
 
        private readonly System.Func<bool> _predicate;
        private      readonly float       _delay;
        private      float                _initial = 0f;
 
        private readonly List<AsyncCondition> _afterConditions;
 
        public event System.Action OnComplete;
 
        public CompletionState State { get; private set; }
 
        private AsyncCondition(Func<bool> predicate, System.Action onComplete, float delay)
        {
            _delay          = delay;
            _predicate      = predicate;
            _afterConditions = new List<AsyncCondition>();
 
            OnComplete += onComplete;
            State       = CompletionState.Initialized;
        }

        public static AsyncCondition Create(Func<bool> predicate, System.Action onComplete, float delay = 0f)
        {
            var condition = new AsyncCondition(predicate, onComplete, delay);
            // StartCoroutine runs the iterator up to its first yield at once, so with no delay and
            // a predicate that is absent or already true, OnComplete fires before Create returns.
            CoroutinesManager.Async(condition.Await());
            return condition;
        }

        public static AsyncCondition Await(float amount, System.Action onComplete)
        {
            return Create(null, onComplete, amount);
        }
 
        public AsyncCondition After(Func<bool> predicate, System.Action onComplete, float delay = 0f)
        {
            var future = new AsyncCondition(predicate, onComplete, delay);
 
            if (State == CompletionState.Completed)
            {
                CoroutinesManager.Async(future.Await());
            }
            else
            {
                // Subscribing to OnComplete starts the follower when the parent completes, whether
                // through the frame loop or through Skip. The list is kept only so Halt and Skip
                // can reach pending followers.
                OnComplete += () => CoroutinesManager.Async(future.Await());
                _afterConditions.Add(future);
            }
 
            return future;
        }
 
        public void Halt()
        {
            if (State == CompletionState.Halted)
                return;
 
            State = CompletionState.Halted;
 
            _afterConditions.ForEach(cond => cond.Halt());
        }
 
        public void Skip()
        {
            // A condition that has already finished passes Skip down to its followers instead.
            if (State == CompletionState.Completed || State == CompletionState.Halted)
            {
                _afterConditions.ForEach(cond => cond.Skip());
                return;
            }
 
            State = CompletionState.Completed;
            OnComplete?.Invoke();
        }
 
        private IEnumerator Await()
        {
            if (State != CompletionState.Initialized)
                yield break;
 
            // Frame time is added before each yield. For example, a delay of 1 with 0.5 s frames
            // accumulates 0.5, 1.0 and 1.5, ending after three frames, because 1.0 still counts as
            // within the delay.
            if (_delay > 0f)
                while (_initial <= _delay)
                {
                    _initial += Time.deltaTime;
 
                    yield return null;
 
                    // A Skip or Halt during the wait ends this coroutine without raising
                    // OnComplete a second time.
                    if (State == CompletionState.Completed || State == CompletionState.Halted)
                        yield break;
                }
 
            if (_predicate != null)
                while (!_predicate())
                {
                    yield return null;
 
                    if (State == CompletionState.Completed || State == CompletionState.Halted)
                        yield break;
                }
 
            // Handlers run before State becomes Completed, so they still see Initialized.
            OnComplete?.Invoke();
            State = CompletionState.Completed;
        }
    }
}
