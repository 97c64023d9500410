using UnityEngine;

namespace Dramevio.Core {
    /// <summary>
    /// An action that lasts Duration seconds. Step adds up the elapsed time and calls Update with
    /// the progress from 0 to 1; the action is done once the elapsed time reaches the duration.
    /// </summary>
    public class ActionInterval : SingleAction {
        protected float _elapsed;
        protected bool _firstTick;

        public ActionInterval () {

        }
        public float Elapsed {
            get {
                return _elapsed;
            }
        }
        /// <summary>
        /// A zero duration is kept just above zero, so the progress never divides by zero.
        /// </summary>
        public bool InitWithDuration (float duration) {
            _duration = duration == 0 ? float.Epsilon : duration;
            _elapsed = 0;
            _firstTick = true;
            return true;
        }
        public override bool IsDone {
            get {
                return _elapsed >= _duration;
            }
        }
        public override void StartWithTarget (GameObject aTarget) {
            base.StartWithTarget (aTarget);
            _elapsed = 0;
            _firstTick = true;
        }
        /// <summary>
        /// The first step only shows the start state; time is counted from the next one.
        /// </summary>
        public override void Step (float dt) {
            if (_firstTick) {
                _firstTick = false;
                _elapsed = 0;
            } else {
                _elapsed += dt;
            }
            Update (Mathf.Clamp01 (_elapsed / _duration));
        }
        protected new void Copy (ActionInterval action) {
            base.Copy (action);
            action.InitWithDuration (this.Duration);
        }
    }//ActionInterval
}
