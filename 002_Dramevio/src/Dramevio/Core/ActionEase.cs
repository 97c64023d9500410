/*
 * Wraps another interval action and forwards its lifecycle to it. Starting, stopping and each
 * Update go to the inner action, which shares the wrapper's duration. Subclasses reshape the time
 * value before passing it on.
 */
using UnityEngine;

namespace Dramevio.Core {
    /// <summary>
    /// Base class for Easing actions 
    /// 可以对其他动作使用缓动效果
    /// </summary>
    public class ActionEase:ActionInterval{
        protected ActionInterval _other;

        public ActionEase () {

        }
        public bool InitWithAction (ActionInterval action) {
            // The wrapper takes the inner action's duration, and the inner action is stored only
            // when the base init reports success.
            if (InitWithDuration (action.Duration)) {
                _other = action;
                return true;
            }
            return false;
        }
        public override void StartWithTarget (GameObject aTarget) {
            base.StartWithTarget (aTarget);
            // Started after the base call so the inner action receives the target the base has
            // just stored.
            _other.StartWithTarget (_target);
        }
        public override void Stop () {
            _other.Stop ();
            base.Stop ();
        }
        public override void Update (float time) {
            // Time is passed on unchanged here; easing subclasses override Update to remap it.
            _other.Update (time);
        }
        public override SingleAction Reverse () {
            return ActionEase.Create (_other.Reverse () as ActionInterval);
        }
        public static ActionEase Create (ActionInterval action) {
            ActionEase ret = new ActionEase ();
            ret.InitWithAction (action);
            return ret;
        }
        protected new void Copy (ActionEase action) {
            base.Copy (action);
            // The inner action is cloned so the copy does not share per-run state, such as a start
            // position, with this one.
            action.InitWithAction (this._other.Clone () as ActionInterval);
        }
    }
}
