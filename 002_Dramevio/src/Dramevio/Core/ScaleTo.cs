/*
 * Interpolates the target's localScale. ScaleTo captures the current scale at start and moves
 * linearly to a fixed end scale. ScaleBy reuses that path but treats the end value as per-axis
 * factors on the captured scale. A single float becomes a uniform vector on all three axes.
 */
using UnityEngine;

namespace Dramevio.Core
{
   /// <summary>
   /// Scales a GameObject to a zoom factor by modifying it's Transform.localScale property.
   /// </summary>
    public class ScaleTo : ActionInterval
    {
        protected Vector3 _scale = Vector3.one;
        protected Vector3 _startScale = Vector3.one;
        protected Vector3 _endScale = Vector3.one;
        /// <summary>
        /// Change applied across the run; recomputed at every start.
        /// </summary>
        protected Vector3 _deltaScale = Vector3.one;

        public ScaleTo()
        {

        }
        public bool InitWithDuration(float d, float s)
        {
            if (InitWithDuration(d))
            {
                // Uniform: 2 becomes (2,2,2).
                _endScale = new Vector3(s, s, s);
                return true;
            }
            return false;
        }
        public bool InitWithDuration(float d, Vector3 s)
        {
            if (InitWithDuration(d))
            {
                _endScale = s;
                return true;
            }
            return false;
        }
        public override void StartWithTarget(GameObject aTarget)
        {
            base.StartWithTarget(aTarget);
            // The start scale is read from the target at each start, so clones and reruns scale
            // from the current size.
            _startScale = aTarget.transform.localScale;
            this._deltaScale = this._endScale - this._startScale;
        }
        public override void Update(float time)
        {
            // From (1,1,1) to (3,3,3) at time 0.5 gives (2,2,2).
            _target.transform.localScale = this._startScale + this._deltaScale * time;
        }
        protected new void Copy(ScaleTo action)
        {
            base.Copy(action);
            // The end scale is always stored as a vector, so the vector overload rebuilds it for
            // the clone whichever factory made the source.
            action.InitWithDuration(this.Duration, this._endScale);
        }
        public static ScaleTo Create(float d, float s)
        {
            ScaleTo ret = new ScaleTo();
            ret.InitWithDuration(d, s);
            return ret;
        }
        public static ScaleTo Create(float d, Vector3 s)
        {
            ScaleTo ret = new ScaleTo();
            ret.InitWithDuration(d, s);
            return ret;
        }
    }//ScaleTo

    /// <summary>
    /// Scales a GameObject by a zoom factor by modifying it's Transform.localScale property
    /// </summary>
    public class ScaleBy : ScaleTo
    {
        public ScaleBy()
        {

        }
        public override void StartWithTarget(GameObject aTarget)
        {
            base.StartWithTarget(aTarget);
            // Replaces the goal-based delta the base has just computed. Start (2,2,2) with factors
            // (3,3,3) gives end (6,6,6) and delta (4,4,4).
            this._deltaScale = Vector3.Scale(this._startScale, this._endScale) - this._startScale;
        }
        public override SingleAction Reverse()
        {
            // Reciprocal factors undo the scaling: 2 becomes 0.5. A zero factor turns into
            // infinity on that axis.
            return ScaleBy.Create(this.Duration, new Vector3(1 / this._endScale.x, 1 / this._endScale.y, 1 / this._endScale.z));
        }
        protected new void Copy(ScaleBy action)
        {
            base.Copy(action);
            // The clone receives the same factors through the vector initializer.
            action.InitWithDuration(this.Duration, this._endScale);
        }
        public static new ScaleBy Create(float d, float s)
        {
            ScaleBy ret = new ScaleBy();
            ret.InitWithDuration(d, s);
            return ret;
        }
        public static new ScaleBy Create(float d, Vector3 s)
        {
            ScaleBy ret = new ScaleBy();
            ret.InitWithDuration(d, s);
            return ret;
        }
    }//ScaleBy
}
