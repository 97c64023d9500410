/*
 * An interval action that only lets its duration pass. Spawn uses it to pad the shorter branch,
 * and it reverses to another wait of the same length.
 */
using UnityEngine;

namespace Dramevio.Core {
    /// <summary>
    /// 啥也不做的Action
    /// </summary>
    public class Nop:ActionInterval{
        public Nop () {
            
        }
        public override SingleAction Reverse () {
            return Nop.Create (this.Duration);
        }
        public static Nop Create (float wait) {
            Nop ret = new Nop ();
            ret.InitWithDuration (wait);
            return ret;
        }
    }//Nop Class
}
