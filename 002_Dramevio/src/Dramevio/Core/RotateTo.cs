/*
 * Rotation actions that add an angle to one Euler component over time. RotateBy works on world z;
 * RotateByX and RotateByY reuse it for x and y by overriding start and Update. Each captures its
 * start angle when started and writes start plus angle times normalized time, keeping the other
 * two components. LocalRotateTo derives from RotateTo and replaces its Euler-angle accessors with
 * local ones.
 */
using UnityEngine;

namespace Dramevio.Core {
    /// <summary>
    /// 转向之 local
    /// </summary>
    public class LocalRotateTo : RotateTo {
        public LocalRotateTo ()
        {
        }
        /// <summary>
        /// Reads and writes local angles, relative to the parent.
        /// </summary>
        protected override UnityEngine.Vector3 GetEulerAngles () {
            return _target.transform.localEulerAngles;
        }
        protected override void SetEulerAngles (UnityEngine.Vector3 eulerAngles) {
            _target.transform.localEulerAngles = eulerAngles;
        }
        public static new LocalRotateTo Create (float duration , float deltaAngle) {
            LocalRotateTo ret = new LocalRotateTo ();
            ret.InitWithDuration (duration , deltaAngle);
            return ret;
        }
    }//LocalRotateTo

    /// <summary>
    /// 转向之
    /// </summary>
    public class RotateBy : ActionInterval {
        /// <summary>
        /// Degrees added over the whole run; a negative value turns the other way.
        /// </summary>
        protected float _angle;
        /// <summary>
        /// Captured from the target at each start.
        /// </summary>
        protected float _startAngle;

        public RotateBy () {
        }
        /// <summary>
        /// Sets the duration through the inherited initializer, then stores the angle only if that
        /// succeeds.
        /// </summary>
        public bool initWithDuration (float duration , float deltaAngle) {
            if (InitWithDuration (duration)) {
                _angle = deltaAngle;
                return true;
            }
            return false;
        }
        public override void StartWithTarget (GameObject aTarget) {
            base.StartWithTarget (aTarget);
            // Unity reports eulerAngles in the 0..360 range, so the rotation continues from that
            // reported value.
            _startAngle = _target.transform.eulerAngles.z;
        }
        public override void Update (float time) {
            if (_target) {
                // The other components are read again every frame, so x and y changes made
                // elsewhere are kept.
                Vector3? v = new Vector3? (_target.transform.eulerAngles);
                // Start 350, angle 30, time 0.5: z is set to 365, which Unity treats as the same
                // rotation as 5.
                _target.transform.eulerAngles = new Vector3 (v.Value.x , v.Value.y , _startAngle + _angle * time);
            }
        }
        public override SingleAction Reverse () {
            // Same duration, opposite angle.
            return RotateBy.Create (this._duration , -this._angle);
        }
        public static RotateBy Create (float duration , float deltaAngle) {
            RotateBy ret = new RotateBy ();
            ret.initWithDuration (duration , deltaAngle);
            return ret;
        }
    }//RotateBy

    /// <summary>
    /// 绕X轴旋转
    /// </summary>
    public class RotateByX : RotateBy {
        public RotateByX () {

        }
        public override void StartWithTarget (GameObject aTarget) {
            base.StartWithTarget (aTarget);
            // The base start has already read z; this replaces the start angle with the x reading.
            _startAngle = _target.transform.eulerAngles.x;
        }
        public override void Update (float time) {
            if (_target) {
                Vector3? v = new Vector3? (_target.transform.eulerAngles);
                // Only x changes; y and z are written back as read.
                _target.transform.eulerAngles = new Vector3 (_startAngle + _angle * time , v.Value.y , v.Value.z);
            }
        }
    }//RotateByX

    /// <summary>
    /// 绕Y轴
    /// </summary>
    public class RotateByY : RotateBy{
        public RotateByY () {

        }
        public override void StartWithTarget (GameObject aTarget) {
            base.StartWithTarget (aTarget);
            // Replaces the base's z reading with y.
            _startAngle = _target.transform.eulerAngles.y;
        }
        public override void Update (float time) {
            if (_target) {
                Vector3? v = new Vector3? (_target.transform.eulerAngles);
                // Only y changes; x and z are written back as read.
                _target.transform.eulerAngles = new Vector3 (v.Value.x , _startAngle + _angle * time , v.Value.z);
            }
        }
    }//RotateByY
}
