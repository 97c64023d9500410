/*
 * Exercises Dramevio.Core against the World frame loop. The ActionManager tests cover sequences,
 * rotation, repeats, cyclic actions, callbacks and fades, and further tests cover the TimeKeeper
 * timer, CoroutinesManager and UnitySingleton. Each test builds fresh objects, steps frames with
 * Frames (some with a fixed 0.5 s frame time), and then checks transforms, action counts or
 * recorded steps.
 */
using System.Collections;
using System.Collections.Generic;
using Dramevio.Core;
using UnityEngine;
using Xunit;

namespace Dramevio.Tests
{
    public class CoreTests : World
    {
        /// <summary>
        /// A private singleton type, so the singleton test controls every instance that exists.
        /// </summary>
        private class Probe : UnitySingleton<Probe>
        {
        }

        /// <summary>
        /// Returns a fresh ActionManager on its own object, with a separate target object handed
        /// back through the out parameter.
        /// </summary>
        private static ActionManager Manager(out GameObject target)
        {
            target = new GameObject("target");
            return new GameObject("actions").AddComponent<ActionManager>();
        }

        [Fact]
        public void SequenceOfMoveAndScaleRunsOverFramesAndEnds()
        {
            GameObject target;
            var manager = Manager(out target);
            manager.AddAction(Sequence.Create(MoveTo.Create(1f, new Vector3(4, 2, 0)), ScaleTo.Create(1f, 3f)), target);

            // The asserts show the sequence advancing from the second frame on. Frames 2 and 3
            // carry the 1 s move, reaching (2, 1, 0) halfway. Frames 4 and 5 carry the scale from
            // 1 to 3, reaching 2 after frame 4.
            Frames(2, 0.5f);
            Assert.Equal(new Vector3(2, 1, 0), target.transform.position);
            Assert.Equal(Vector3.one, target.transform.localScale);

            Frames(2, 0.5f);
            Assert.Equal(new Vector3(4, 2, 0), target.transform.position);
            Assert.Equal(new Vector3(2, 2, 2), target.transform.localScale);

            Frames(1, 0.5f);
            Assert.Equal(new Vector3(3, 3, 3), target.transform.localScale);
            // A finished sequence is dropped from the manager, so its count falls to 0.
            Assert.Equal(0, manager._ActionCount);
        }

        [Fact]
        public void RotateToTurnsTheShortWayToItsAngle()
        {
            GameObject target;
            var manager = Manager(out target);
            // From 350 to 10 degrees the short way passes through 0 and covers 20 degrees, so the
            // halfway angle is 0, not 180. DeltaAngle accepts either 0 or 360 as that value.
            target.transform.eulerAngles = new Vector3(0, 0, 350);
            manager.AddAction(RotateTo.Create(1f, 10f), target);

            Frames(2, 0.5f);
            Assert.Equal(0f, Mathf.DeltaAngle(0f, target.transform.eulerAngles.z), 3);
            Frames(2, 0.5f);
            Assert.Equal(10f, target.transform.eulerAngles.z, 3);
            Assert.Equal(0, manager._ActionCount);
        }

        [Fact]
        public void RepeatRunsItsCountAndCyclicNeverEnds()
        {
            GameObject target;
            var manager = Manager(out target);
            // Each repeat moves x by 1 over 0.5 s, so three repeats end at x = 3 and then leave
            // the manager.
            manager.AddAction(Repeat.Create(MoveBy.Create(0.5f, new Vector3(1, 0, 0)), 3), target);
            Frames(20);
            Assert.Equal(3f, target.transform.localPosition.x, 3);
            Assert.Equal(0, manager._ActionCount);

            var spinner = new GameObject("spinner");
            // A cyclic MoveBy never finishes. After 21 frames y has passed 3 and the action is
            // still counted.
            manager.AddAction(Cyclic.Create(MoveBy.Create(0.5f, new Vector3(0, 1, 0))), spinner);
            Frames(21);
            Assert.True(spinner.transform.localPosition.y > 3f);
            Assert.Equal(1, manager._ActionCount);
        }

        [Fact]
        public void ACallbackThatRemovesAllActionsAlsoDropsTheOneItJustAdded()
        {
            GameObject target;
            var manager = Manager(out target);
            // The callback runs on another object once the 0.1 s MoveBy ends. It adds a move on
            // target and immediately removes all actions, so the new move never shifts target.
            manager.AddAction(Sequence.Create(MoveBy.Create(0.1f, Vector3.zero), CallFunc.Create(() =>
            {
                manager.AddAction(MoveBy.Create(1f, new Vector3(1, 0, 0)), target);
                manager.RemoveAllActions();
            })), new GameObject("other"));

            Frames(12);
            Assert.Equal(0f, target.transform.localPosition.x);
            Assert.Equal(0, manager._ActionCount);
        }

        [Fact]
        public void FadeNeedsATransparentTarget()
        {
            var plain = new GameObject("plain");
            // StartWithTarget on an object with no ITransparent component throws, and the message
            // names the missing interface.
            var error = Assert.Throws<System.Exception>(() => FadeIn.Create(1f).StartWithTarget(plain));
            Assert.Contains("ITransparent", error.Message);
        }

        [Fact]
        public void TimerFollowsFrameTimeAndRaisesChange()
        {
            var changes = new List<TimerEventArgs>();
            var timer = TimeKeeper.Instance.Register<Timer>("round", 0f, 10f);
            timer.OnTimeChanged += (s, e) => changes.Add(e);

            // Five 0.5 s frames give 2.5 s elapsed and 7.5 s left of 10. OnTimeChanged fires only
            // once in that span, carrying elapsed 1.5.
            Frames(5, 0.5f);

            Assert.Equal(2.5f, timer.elapsed, 3);
            Assert.Equal(7.5f, timer.left, 3);
            Assert.Single(changes);
            Assert.Equal(1.5f, changes[0].elapsed, 3);
            TimeKeeper.Instance.UnRegister("round");
        }

        [Fact]
        public void CoroutineRunsToItsEndThenCallsFinish()
        {
            var steps = new List<string>();
            // Async runs the coroutine up to its first yield at once, so "started" is recorded
            // before any frame.
            CoroutinesManager.Async(Wait(steps), () => steps.Add("finished"));
            Assert.Equal(new[] { "started" }, steps);

            // The one-second wait is still pending after 5 frames. After 11 frames the body has
            // ended and the finish callback has run, in that order.
            Frames(5);
            Assert.Equal(new[] { "started" }, steps);
            Frames(6);
            Assert.Equal(new[] { "started", "done", "finished" }, steps);
        }

        private static IEnumerator Wait(List<string> steps)
        {
            steps.Add("started");
            yield return new WaitForSeconds(1f);
            steps.Add("done");
        }

        [Fact]
        public void SingletonUsesTheComponentAlreadyInTheScene()
        {
            var first = new GameObject("first").AddComponent<Probe>();
            var second = new GameObject("second").AddComponent<Probe>();
            // Instance returns the component already in the scene rather than making one.
            Assert.Same(first, Probe.Instance);

            // Destroy takes effect only at the frame's end. The component stays truthy until a
            // frame passes, then compares equal to null through Unity's == operator.
            UnityEngine.Object.Destroy(first);
            Assert.True(first);
            Frames(1);
            Assert.False(first);
            Assert.True(first == null);

            // With the first gone, Instance finds the second, and no "(singleton) Probe" object
            // has been created.
            Assert.Same(second, Probe.Instance);
            Assert.Null(GameObject.Find("(singleton) Probe"));
        }
    }
}
