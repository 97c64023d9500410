/*
 * Runs an inner interval action endlessly. IsDone is always false, so the manager keeps stepping
 * it until it is removed. Each Step forwards time to the inner action and restarts it once it
 * finishes. The time value given to the fresh run is derived from how far the inner action ran
 * past its end.
 */
using UnityEngine;

namespace Dramevio.Core {
    /// <summary>
    /// 循环的Action
    /// Repeats an action for ever.
    /// To repeat an action a limited number of times use the Repeat action.
    /// </summary>
    public class Cyclic:ActionInterval{

        protected ActionInterval _innerAction;

        public Cyclic () {

        }

        public override bool IsDone {
            get {
                return false;
            }
        }
        /// <summary>
        /// No duration is set on the wrapper; the cycle is driven only by Step.
        /// </summary>
        public bool InitWithAction (ActionInterval action) {
            this._innerAction = action;
            return true;
        }
        public override void StartWithTarget (GameObject aTarget) {
            base.StartWithTarget (aTarget);
            this._innerAction.StartWithTarget (aTarget);
        }
        public override void Step (float dt) {
            this._innerAction.Step (dt);
            if (this._innerAction.IsDone) {
                // This equals dt minus the amount Elapsed ran past Duration: with Duration 1,
                // Elapsed 1.1 and dt 0.3, diff = 0.3 + 1 - 1.1 = 0.2.
                float diff = dt + this._innerAction.Duration - this._innerAction.Elapsed;
                // Restarting re-reads the target's current state, so a relative inner action such
                // as MoveBy continues from where the last run ended.
                this._innerAction.StartWithTarget (this._target);
                this._innerAction.Step (diff);
            }
        }
        public override SingleAction Reverse () {
            return Cyclic.Create (this._innerAction.Reverse () as ActionInterval);
        }
        public static Cyclic Create (ActionInterval action) {
            Cyclic ret = new Cyclic ();
            if (ret.InitWithAction (action)) {
                return ret;
            }
            return null;
        }
        protected new void Copy (Cyclic action) {
            base.Copy (action);
            // The inner action is cloned so the copy cycles its own instance.
            action.InitWithAction (this._innerAction.Clone () as ActionInterval);
        }
    }//Cyclic Class
}
