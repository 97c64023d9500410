/*
 * Records the start z angle when the action starts, along with the signed shortest difference to
 * the target. Each Update sets z to the start plus that difference times the progress Step passes
 * in, leaving x and y as they are. Subclasses can change where the angles are read and written.
 */
using UnityEngine;

namespace Dramevio.Core {
    /// <summary>
    /// Turns the z euler angle to a given angle, the short way round.
    /// </summary>
    public class RotateTo : ActionInterval {
        protected float _dstAngle;
        protected float _startAngle;
        protected float _diffAngle;

        public RotateTo () {
        }
        protected virtual Vector3 GetEulerAngles () {
            return _target.transform.eulerAngles;
        }
        protected virtual void SetEulerAngles (Vector3 eulerAngles) {
            _target.transform.eulerAngles = eulerAngles;
        }
        public bool InitWithDuration (float duration , float angle) {
            // The base init always returns true, so the target angle is always stored.
            if (InitWithDuration (duration)) {
                _dstAngle = angle;
                return true;
            }
            return false;
        }
        public override void StartWithTarget (GameObject aTarget) {
            base.StartWithTarget (aTarget);
            _startAngle = GetEulerAngles ().z;
            // From 350 to 10 turns 20 degrees forward, not 340 back.
            _diffAngle = Mathf.DeltaAngle (_startAngle , _dstAngle);
        }
        public override void Update (float time) {
            if (_target) {
                Vector3 v = GetEulerAngles ();
                // Start 350, target 10: the difference is 20, so at progress 0.5 z is set to 360,
                // the same heading as 0.
                SetEulerAngles (new Vector3 (v.x , v.y , _startAngle + _diffAngle * time));
            }
        }
        public static RotateTo Create (float duration , float angle) {
            RotateTo ret = new RotateTo ();
            ret.InitWithDuration (duration , angle);
            return ret;
        }
        protected new void Copy (RotateTo action) {
            base.Copy (action);
            action.InitWithDuration (this.Duration , this._dstAngle);
        }
    }//RotateTo
}
