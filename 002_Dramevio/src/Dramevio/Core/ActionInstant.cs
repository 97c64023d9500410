/*
 * Base for actions that finish in one step: IsDone is always true and Step applies the end state
 * by calling Update with 1, so the manager drops them after a single frame.
 */
using UnityEngine;

namespace Dramevio.Core {
    /// <summary>
    /// 现实Action
    /// </summary>
    public class ActionInstant:SingleAction{
        public ActionInstant () {
            
        }
        public override bool IsDone {
            get {
                return true;
            }
        }
        public override void Step (float dt) {
            Update (1);
        }
        public override void Update (float time) {
        }
        public override SingleAction Reverse () {
            // An instant action reverses to a clone of itself.
            return this.Clone () as SingleAction;
        }
    }//ActionInstant
}
