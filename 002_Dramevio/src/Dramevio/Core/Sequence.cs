/*
 * Chains two actions so the second begins when the first ends; longer lists fold into nested
 * pairs. The combined duration is the sum. At start the first child's share becomes a split point
 * in normalized time, and each Update maps the outer time into the active child's own 0..1 range.
 */
using UnityEngine;
using System.Collections;

namespace Dramevio.Core
{
    /// <summary>
    /// 调用序列
    /// </summary>
    public class Sequence : ActionInterval
    {
        /// <summary>
        /// 时间分隔点 用于控制调用
        /// </summary>
        protected float _split;
        /// <summary>
        /// Index of the child updated last, or -1 until the first Update after a start.
        /// </summary>
        protected int _last;
        /// <summary>
        /// Exactly two children; longer chains nest Sequences inside the first slot.
        /// </summary>
        protected SingleAction[] _actions = new SingleAction[2];
        public Sequence()
        {
        }
        public bool InitOneTwo(SingleAction actionOne, SingleAction actionTwo)
        {
            // Children of 1 s and 3 s give a 4 s sequence.
            float d = actionOne.Duration + actionTwo.Duration;

            this.InitWithDuration(d);
            this._actions[0] = actionOne;
            this._actions[1] = actionTwo;
            return true;
        }
        public override void StartWithTarget(GameObject aTarget)
        {
            base.StartWithTarget(aTarget);

            // 1 s then 3 s gives split 1 / 4 = 0.25.
            _split = _actions[0].Duration / _duration;

            // Children are not started here; Update starts each one when its slot is first
            // reached.
            _last = -1;
        }
        public override void Stop()
        {
            _actions[0].Stop();
            _actions[1].Stop();
            base.Stop();
        }
        public override void Update(float time)
        {
            int found = 0;
            float new_t = 0.0f;
            /**
              把时间 分分成 0~1 之间的时间分        ======     1-4 是动作一        4——之后是动作二      1 = action.duratio       4 = actionTwo.duratio
             （大于）  t1
            -----------------------------
            （小于）   t2
             */
            if (time >= _split)
            {
                found = 1;
                // A zero-length second child would make the denominator zero, so it is given 1
                // directly.
                if (_split == 1)
                {
                    new_t = 1;
                }
                else
                {
                    // Split 0.25, time 0.625: (0.625 - 0.25) / 0.75 = 0.5, halfway through the
                    // second child.
                    new_t = (time - _split) / (1 - _split);
                }
            }
            else
            {
                found = 0;
                // Guards the division when the first child has zero length.
                if (_split != 0)
                {
                    // Split 0.25, time 0.1: 0.1 / 0.25 = 0.4.
                    new_t = time / _split;
                }
                else
                {
                    new_t = 1;
                }
            }
            if (_last == -1 && found == 1)
            {
                // If the first Update already lands in the second slot, because of a large step or
                // a zero-length first child, the first child is still started, finished at 1 and
                // stopped. Its effect, such as a callback, is therefore not skipped.
                _actions[0].StartWithTarget(_target);
                _actions[0].Update(1.0f);
                _actions[0].Stop();
            }
            // The previous child is finished and stopped before the next one starts, so the next
            // one reads the finished state, such as the start position in MoveTo. When moving back
            // to the first child, the second child is reset to its start instead.
            if (_last != found)
            {
                if (_last != -1)
                {
                    _actions[_last].Update(_last > found ? 0.0f : 1.0f);
                    _actions[_last].Stop();
                }
                _actions[found].StartWithTarget(_target);
            }
            _actions[found].Update(new_t);
            // Remembered so the next Update can detect a slot change.
            _last = found;
        }
        public override SingleAction Reverse()
        {
            // Order swaps: the reverse of A then B is reverse B then reverse A.
            return Sequence.Create(this._actions[1].Reverse(), this._actions[0].Reverse());
        }
        public static Sequence Create(SingleAction actionOne, SingleAction actionTwo)
        {
            Sequence ret = new Sequence();
            ret.InitOneTwo(actionOne, actionTwo);
            return ret;
        }
        public static SingleAction Create(params SingleAction[] actions)
        {
            // Folds left, so (a, b, c) becomes Sequence(Sequence(a, b), c). A single action is
            // returned unwrapped, and an empty array throws on index 0.
            SingleAction prev = actions[0];
            for (int i = 1; i < actions.Length; i++)
            {
                prev = Sequence.Create(prev, actions[i]);
            }
            return prev;
        }
        public static SingleAction Create(System.Collections.Generic.IEnumerable<SingleAction> actions)
        {
            // Same fold for any enumerable, but an empty one returns null instead of throwing.
            SingleAction prev = null;
            bool first = true;

            foreach (SingleAction action in actions)
            {
                if (first)
                {
                    prev = action;
                    first = false;
                }
                else
                {
                    prev = Sequence.Create(prev, action);
                }
            }
            return prev;
        }
        protected new void Copy(Sequence action)
        {
            base.Copy(action);
            // Both children are cloned so the copy owns independent children.
            action.InitOneTwo(this._actions[0].Clone() as SingleAction, this._actions[1].Clone() as SingleAction);
        }
    }//Sequence Class
}
