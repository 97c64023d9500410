/*
 * Mirror of FadeIn: it sets the target's ITransparent opacity to 1 minus normalized time, reaching
 * 0 at the end, and it reverses to a FadeIn of the same duration.
 */
using UnityEngine;

namespace Dramevio.Core
{
    /// <summary>
    /// Parameters in seconds
    /// Fades out an object that implements the ITransparent interface.
    /// </summary>
    public class FadeOut : ActionInterval
    {
        /// <summary>
        /// Assigned on each start and used by every Update.
        /// </summary>
        protected ITransparent _renderTarget;
        public FadeOut()
        {
        }
        public override void StartWithTarget(GameObject aTarget)
        {
            base.StartWithTarget(aTarget);
            // Resolved at start, and a missing component throws, so Update uses it without checks.
            _renderTarget = (ITransparent)aTarget.GetComponent(typeof(ITransparent));
            if (this._renderTarget == null)
            {
                throw new System.Exception("\"" + aTarget.name + "\"doest not support ITransparent interface.");
            }
        }
        public override void Update(float time)
        {
            // Time 0.25 gives opacity 0.75.
            _renderTarget.SetOpacity(1.0f - time);
        }
        public override SingleAction Reverse()
        {
            return FadeIn.Create(this.Duration);
        }
        public static FadeOut Create(float aDuration)
        {
            FadeOut ret = new FadeOut();
            ret.InitWithDuration(aDuration);
            return ret;
        }
    }
}
