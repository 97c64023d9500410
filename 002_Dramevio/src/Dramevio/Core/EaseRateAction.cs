/*
 * Adds a rate exponent to the easing wrapper and carries it through init, reverse and clone;
 * subclasses read rate in Update to bend time.
 */
using UnityEngine;

namespace Dramevio.Core {
    /// <summary>
    /// Base class for Easing actions with rate parameters
    /// </summary>
    public class EaseRateAction:ActionEase{
        /// <summary>
        /// 速率
        /// </summary>
        public float rate { get; set; }//rate = 2.0f -> x^2 缓动的次数

        public bool InitWithAction (ActionInterval action, float aRate) {
            // Rate is stored only if the base init, which takes the inner duration, succeeds.
            if (base.InitWithAction (action)) {
                this.rate = aRate;
                return true;
            }
            return false;
        }
        public override SingleAction Reverse () {
            // Builds the runtime subclass so reversing an EaseIn yields an EaseIn, and the
            // reversed copy gets 1/rate: rate 2 becomes 0.5.
            EaseRateAction ret = (EaseRateAction)System.Activator.CreateInstance (this.GetType ());
            ret.InitWithAction (_other.Reverse () as ActionInterval, 1 / this.rate);
            return ret;
        }
        public static EaseRateAction Create (ActionInterval action, float aRate) {
            // This base type has no curve of its own; its Update forwards time as ActionEase does.
            EaseRateAction ret = new EaseRateAction ();
            ret.InitWithAction (action, aRate);
            return ret;
        }
        protected new void Copy (EaseRateAction action) {
            base.Copy (action);
            // The inner action is cloned and the rate is kept.
            action.InitWithAction (this._other.Clone () as ActionInterval, this.rate);
        }
    }//EaseRateAction
}
