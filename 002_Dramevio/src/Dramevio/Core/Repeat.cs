/*
 * Runs an inner action a fixed number of times within one interval lasting the inner duration
 * times the count. Update scales normalized time by the count; the integer part tracks finished
 * runs in _uTotal and the fractional part drives the inner action. At each run boundary the inner
 * action is finished, stopped and restarted. IsDone turns true once the counter reaches the count.
 */
using UnityEngine;

namespace Dramevio.Core
{
    /// <summary>
    /// Repeats an action a number of times
    /// </summary>
    public class Repeat : ActionInterval
    {
        protected int _uTimes;
        /// <summary>
        /// Runs completed so far; reset at every start.
        /// </summary>
        protected int _uTotal;
        protected SingleAction _innerAction;

        public Repeat()
        {

        }
        public bool InitWithAction(SingleAction action, int times)
        {
            // A 0.5 s action repeated 4 times gives a 2 s interval.
            float d = action.Duration * times;
            if (this.InitWithDuration(d))
            {
                this._uTimes = times;
                this._innerAction = action;
                this._uTotal = 0;
                return true;
            }
            return false;
        }
        public override void StartWithTarget(GameObject aTarget)
        {
            // Reset before starting so a restarted Repeat counts from zero.
            this._uTotal = 0;
            base.StartWithTarget(aTarget);
            this._innerAction.StartWithTarget(aTarget);
        }
        public override void Update(float time)
        {
            // With 3 times and time 0.5, t = 1.5, so the inner action is halfway through its
            // second run.
            float t = time * this._uTimes;
            // A boundary was crossed: the current run is finished at 1, counted, stopped and
            // restarted. With t = 1.2 and none counted, the new run begins at 0.2.
            if (t > this._uTotal + 1)
            {
                this._innerAction.Update(1.0f);
                this._uTotal++;
                this._innerAction.Stop();
                this._innerAction.StartWithTarget(this._target);
                if (this._uTotal == this._uTimes)
                {
                    // After the last run, the restarted inner action is set to 0 instead of
                    // receiving leftover progress.
                    this._innerAction.Update(0);
                }
                else
                {
                    this._innerAction.Update(t - this._uTotal);
                }
            }
            else
            {
                // Inside a run the fractional part is the progress. At time exactly 1 the final
                // run is counted and completed at 1.
                float r = t % 1.0f;
                if (time == 1)
                {
                    r = 1.0f;
                    this._uTotal++;
                }

                this._innerAction.Update(r > 1 ? 1 : r);
            }
        }
        public override bool IsDone
        {
            get
            {
               return this._uTotal == this._uTimes;
            }
        }
        public override SingleAction Reverse()
        {
            // Reverses the inner action and keeps the count.
            return Repeat.Create(this._innerAction.Reverse(),this._uTimes);
        }
        public static Repeat Create (SingleAction action , int times) {
            Repeat ret = new Repeat ();
            ret.InitWithAction (action , times);
            return ret;
        }
        protected new void Copy (Repeat action) {
            base.Copy (action);
            // The clone repeats its own copy of the inner action.
            action.InitWithAction (this._innerAction.Clone () as SingleAction , this._uTimes);
        }


    }//Repeat Class
}
