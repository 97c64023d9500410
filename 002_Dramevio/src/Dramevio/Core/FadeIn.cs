/*
 * Interval action that drives the target's ITransparent component from opacity 0 to 1. Normalized
 * time goes straight into SetOpacity, and the reverse is a FadeOut of the same duration.
 */
using UnityEngine;

namespace Dramevio.Core
{
    /// <summary>
    /// Parameters in seconds
    /// Fades in an object that implements the ITransparent interface.
    /// </summary>
    public class FadeIn : ActionInterval
    {
        protected ITransparent _renderTarget;

        public FadeIn()
        {
        }
        public override void StartWithTarget(GameObject aTarget)
        {
            base.StartWithTarget(aTarget);
            // The component is looked up once per start; a target without it throws here instead
            // of failing later in Update.
            _renderTarget = (ITransparent)aTarget.GetComponent(typeof(ITransparent));
            if (this._renderTarget == null)
            {
                throw new System.Exception("\"" + aTarget.name + "\"doest not support ITransparent interface.");
            }
        }
        public override void Update(float time)
        {
            // Time 0.3 sets opacity 0.3, so the fade always begins at 0 whatever the current value
            // is.
            _renderTarget.SetOpacity(time);
        }
        public override SingleAction Reverse()
        {
            return FadeOut.Create(this.Duration);
        }
        protected new void Copy(FadeIn action)
        {
            // Only base state is copied; the clone fetches the component again when it starts.
            base.Copy(action);
        }
        public static FadeIn Create(float aDuration)
        {
            FadeIn ret = new FadeIn();
            ret.InitWithDuration(aDuration);
            return ret;
        }
    }
}
