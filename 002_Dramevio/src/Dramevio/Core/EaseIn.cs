/*
 * Three easing wrappers that bend normalized time with a power curve before forwarding it to the
 * wrapped action. EaseIn raises time to rate and EaseOut raises it to 1/rate. EaseInOut doubles
 * time, applies the curve to the first half and mirrors it for the second half, so progress is 0.5
 * at the midpoint.
 */
using UnityEngine;

namespace Dramevio.Core {
    /// <summary>
    /// 缓动进
    /// </summary>
    public class EaseIn:EaseRateAction{
        public override void Update (float time) {
            // With rate 2, time 0.5 becomes 0.25, so the inner action starts slowly.
            _other.Update (Mathf.Pow (time, this.rate));
        }
        public static EaseIn Create (ActionInterval action, float aRate) {
            EaseIn ret = new EaseIn ();
            if (!ret.InitWithAction (action, aRate)) {
                return null;
            }
            return ret;
        }
    }//EaseIn
    /// <summary>
    /// 缓动出
    /// </summary>
    public class EaseOut:EaseRateAction{
        public override void Update (float time) {
            // With rate 2, time 0.25 becomes 0.5, so progress starts fast and slows near the end.
            _other.Update (Mathf.Pow (time, 1 / this.rate));
        }
        public static EaseOut Create (ActionInterval action, float aRate) {
            EaseOut ret = new EaseOut ();
            if (!ret.InitWithAction (action, aRate)) {
                return null;
            }
            return ret;
        }
    }//end of EaseOut

    public class EaseInOut:EaseRateAction{
        
        public override void Update (float time) {
            int sign = 1;
            // Only the integer part of rate chooses the sign: an even exponent makes (time -
            // 2)^rate non-negative, so sign -1 flips it to keep the second half rising.
            int r = (int)this.rate;
            if (r % 2 == 0) {
                sign = -1;
            }
            time *= 2f;
            if (time < 1) {
                // First half: 0.5 * (2t)^rate climbs from 0 to 0.5.
                _other.Update (0.5f * Mathf.Pow (time, this.rate));
            } else {
                // Rate 2, time 0.75: doubled to 1.5, sign -1, giving -0.5 * (0.25 - 2) = 0.875.
                // Time 1 gives exactly 1.
                _other.Update (sign * 0.5f * (Mathf.Pow (time - 2, this.rate) + sign * 2));
            }
        }
        public override SingleAction Reverse () {
            // Keeps the same rate, whereas EaseRateAction.Reverse inverts it.
            return EaseInOut.Create (_other.Reverse () as ActionInterval , this.rate);
        }
        public static EaseInOut Create (ActionInterval action, float aRate) {
            EaseInOut ret = new EaseInOut ();
            if (!ret.InitWithAction (action, aRate)) {
                return null;
            }
            return ret;
        }
    }//EaseInOut
}
