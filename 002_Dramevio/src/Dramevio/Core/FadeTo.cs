/*
 * Interval action that interpolates the target's ITransparent Opacity from the value found at
 * start to a fixed goal. It writes the Opacity property directly instead of calling SetOpacity.
 */
using UnityEngine;

namespace Dramevio.Core
{
    public class FadeTo : ActionInterval
    {
        protected float _toOpacity;
        protected float _fromOpacity;
        protected ITransparent _renderTarget;

        public FadeTo()
        {
        }
        /// <summary>
        /// The goal is stored only after the base init succeeds.
        /// </summary>
        public bool InitWithDuration(float aDuration, float opacity)
        {
            if (InitWithDuration(aDuration))
            {
                _toOpacity = opacity;
                return true;
            }
            return false;
        }
        public override void StartWithTarget(GameObject aTarget)
        {
            base.StartWithTarget(aTarget);
            _renderTarget = (ITransparent)aTarget.GetComponent(typeof(ITransparent));
            if (_renderTarget != null)
            {
                // The start opacity is captured on each run, so a reused or cloned FadeTo fades
                // from whatever the target shows when it starts.
                _fromOpacity = _renderTarget.Opacity;
            }
            else
            {
                throw new System.Exception("\"" + aTarget.name + "\"doest not support ITransparent interface.");
            }
        }
        public override void Update(float time)
        {
            // From 0.2 to 1 at time 0.5: 0.2 + 0.8 * 0.5 = 0.6.
            _renderTarget.Opacity = _fromOpacity + (_toOpacity - _fromOpacity) * time;
        }
        protected new void Copy(FadeTo action)
        {
            base.Copy(action);
            // The clone gets the duration and goal; its start opacity is read when it starts.
            action.InitWithDuration(this.Duration, this._toOpacity);
        }
        public static FadeTo Create(float aDuration, float opacity)
        {
            FadeTo ret = new FadeTo();
            ret.InitWithDuration(aDuration, opacity);
            return ret;
        }
    }
}
