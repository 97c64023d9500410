/*
 * Runs two actions in parallel over the longer of their durations. The shorter one is padded into
 * a Sequence with a Nop so both children span the same length. After that, each Update passes the
 * same normalized time to both. Longer lists fold into nested pairs.
 */
using UnityEngine;
using System.Collections;

namespace Dramevio.Core {
    /// <summary>
    /// 插入器====Spawn the actions you want and they will run together.
    /// </summary>
    public class Spawn : ActionInterval {
        protected SingleAction _one;
        protected SingleAction _two;

        public Spawn () {

        }
        public bool InitOneTwo (SingleAction action1 , SingleAction action2) {
            float d1 = action1.Duration;
            float d2 = action2.Duration;

            // The duration is the maximum: 2 s and 5 s give 5 s.
            if (InitWithDuration (Mathf.Max (d1 , d2))) {
                this._one = action1;
                this._two = action2;

                if (d1 > d2) {
                    // With 5 s and 2 s, the second child becomes Sequence(action2, Nop 3 s), so it
                    // finishes at 2/5 of the run and then idles. Equal durations need no padding.
                    this._two = Sequence.Create (action2 , Nop.Create (d1 - d2));
                } else if (d1 < d2) {
                    this._one = Sequence.Create (action1 , Nop.Create (d2 - d1));
                }
                return true;
            }
            return false;
        }
        public override void StartWithTarget (GameObject aTarget) {
            base.StartWithTarget (aTarget);
            // Both children get the same target. A padded child is a Sequence, which starts its
            // own inner actions only on its first Update.
            this._one.StartWithTarget (aTarget);
            this._two.StartWithTarget (aTarget);
        }
        public override void Stop () {
            this._one.Stop ();
            this._two.Stop ();
            base.Stop ();
        }
        public override void Update (float time) {
            if (this._one != null) {
                this._one.Update (time);
            }
            if (this._two != null) {
                this._two.Update (time);
            }
        }
        public override SingleAction Reverse () {
            // Reverses the possibly padded children, so a padded branch becomes a Nop followed by
            // the reversed action. In reverse, the shorter action therefore runs at the end.
            return Spawn.Create (this._one.Reverse () , this._two.Reverse ());
        }
        protected new void Copy (Spawn action) {
            base.Copy (action);
            // Clones the stored, already padded children; their lengths match, so no new padding
            // is added.
            action.InitOneTwo (_one.Clone () as SingleAction , _two.Clone () as SingleAction);
        }
        public static Spawn Create (SingleAction action1 , SingleAction action2) {
            Spawn ret = new Spawn ();
            ret.InitOneTwo (action1 , action2);
            return ret;
        }
        public static SingleAction Create (params SingleAction[] actions) {
            // Folds left like Sequence.Create: (a, b, c) becomes Spawn(Spawn(a, b), c). One action
            // is returned as is, and an empty array throws.
            SingleAction prev = actions [0];
            for (int i = 1 ; i < actions.Length ; i ++) {
                prev = Spawn.Create (prev , actions [i]);
            }
            return prev;
        }
        public static SingleAction Create (System.Collections.Generic.IEnumerable<SingleAction> actions) {
            // An empty enumerable returns null.
            SingleAction prev = null;
            bool first = true;
            foreach (SingleAction action in actions) {
                if (first) {
                    prev = action;
                    first = false;
                } else {
                    prev = Spawn.Create (prev , action);
                }
            }
            return prev;
        }
    }
}
