/*
 * Moves the target by linear interpolation. Start captures the current position and the offset to
 * the goal, and each Update writes start plus offset times normalized time. GetPosition and
 * SetPosition are the hooks subclasses swap: LocalMoveTo works through localPosition. MoveBy
 * inherits that local path but keeps a fixed offset instead of deriving one from a goal.
 */
using UnityEngine;

namespace Dramevio.Core {
    /// <summary>
    /// Move to position
    /// </summary>
    public class MoveTo : ActionInterval {
        /// <summary>
        /// The target position
        /// </summary>
        protected Vector3 _endPosition;

        /// <summary>
        /// The start position
        /// </summary>
        protected Vector3 _startPosition;

        /// <summary>
        /// End minus start for MoveTo; for MoveBy it holds the given offset, which survives
        /// restarts.
        /// </summary>
        protected Vector3 _delta;

        public MoveTo () {

        }
        /// <summary>
        /// World position here; LocalMoveTo overrides both hooks for the parent's space.
        /// </summary>
        protected virtual Vector3 GetPosition () {
            return _target.transform.position;
        }
        protected virtual void SetPosition (Vector3 position) {
            _target.transform.position = position;
        }
        public bool InitWithDuration (float duration , Vector3 position) {
            if (InitWithDuration (duration)) {
                _endPosition = position;
                return true;
            }
            return false;
        }

        public override void StartWithTarget (GameObject aTarget) {
            base.StartWithTarget (aTarget);
            // Capture is skipped when no target is set, and Update repeats the same check.
            if (_target != null) {
                _startPosition = this.GetPosition ();
                // Start (1,0,0) and goal (4,0,0) give delta (3,0,0); at time 0.5 the object sits
                // at (2.5,0,0).
                _delta = _endPosition - _startPosition;
            }
        }
        public override void Update (float time) {
            if (_target != null) {
                this.SetPosition (_startPosition + _delta * time);
            }
        }
        protected new void Copy (MoveTo action) {
            base.Copy (action);
            // The clone gets the goal, not the captured start, so it measures from its own target
            // when started.
            action.InitWithDuration (this.Duration , this._endPosition);
        }
        public static MoveTo Create (float duration , Vector3 position) {
            MoveTo ret = new MoveTo ();
            ret.InitWithDuration (duration , position);
            return ret;
        }
    }

    public class LocalMoveTo : MoveTo {
        public LocalMoveTo () {

        }
        protected override Vector3 GetPosition () {
            return _target.transform.localPosition;
        }
        protected override void SetPosition (Vector3 position) {
            _target.transform.localPosition = position;
        }
        /// <summary>
        /// Hides the MoveTo factory so callers get the local-space type.
        /// </summary>
        public static new LocalMoveTo Create (float duration , Vector3 position) {
            LocalMoveTo ret = new LocalMoveTo ();
            ret.InitWithDuration (duration , position);
            return ret;
        }
    }//LocalMoveTo

    /// <summary>
    /// Moves a GameObject x,y,z pixels (positive or negative).
    /// </summary>
    public class MoveBy : LocalMoveTo {
        public MoveBy () {

        }
        /// <summary>
        /// Hides the base overload: the vector is stored as an offset in _delta, and _endPosition
        /// is left untouched.
        /// </summary>
        public new bool InitWithDuration (float duration , Vector3 position) {
            if (InitWithDuration (duration)) {
                _delta = position;
                return true;
            }
            return false;
        }
        public override void StartWithTarget (GameObject aTarget) {
            // The base start recomputes _delta from _endPosition. Saving and restoring it keeps
            // the given offset, while _startPosition still picks up the current local position.
            Vector3 oldDelta = _delta;
            base.StartWithTarget (aTarget);
            _delta = oldDelta;
           
        }
        public override SingleAction Reverse () {
            // Negated offset over the same duration: (0,2,0) reverses to (0,-2,0).
            return MoveBy.Create (this.Duration , -this._delta);
        }
        public static new MoveBy Create (float duration , Vector3 position) {
            MoveBy ret = new MoveBy ();
            ret.InitWithDuration (duration , position);
            return ret;
        }
        protected new void Copy (MoveBy action) {
            base.Copy (action);
            // base.Copy also sets the clone's _endPosition. Because action is typed MoveBy here,
            // this call goes to MoveBy's own overload and sets the offset.
            action.InitWithDuration (this.Duration , this._delta);
        }
    }
}
