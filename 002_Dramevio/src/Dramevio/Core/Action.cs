/*
 * Defines the root of every action: an Action holds a target GameObject, is started with
 * StartWithTarget, is ended with Stop, and reports completion through IsDone. SingleAction adds a
 * duration and a Reverse hook. Clone builds a fresh instance of the runtime type and fills it
 * through a non-public Copy overload found by reflection. A subclass that declares Copy taking its
 * own type therefore decides which state a clone receives.
 */
using UnityEngine;

namespace Dramevio.Core
{
    public class Action
    {
        protected GameObject _target;
        public GameObject Target {
            get {
                return this._target;
            }
            set {
                this._target = value;
            }
        }

        public Action()
        {
        }
        /// <summary>
        /// Whether the action is finished or not.
        /// </summary>
        public virtual bool IsDone
        {
            get
            {
                // The base action counts as finished at once, so ActionManager removes it after
                // its first Step.
                return true;
            }
        }
        public virtual void Stop() {
            // Stopping drops the target reference, so StartWithTarget must run again before the
            // action is reused.
            this._target = null;
        }
        public virtual void StartWithTarget (GameObject target) {
            this._target = target;
        }
        public virtual void Update (float time) {
        }
        public virtual void Step (float dt) {
            
        }
        protected void Copy(Action action){
            action.Target = this.Target;
        }
        public Action Clone(){
            System.Type type = this.GetType();
            // Activator needs a public parameterless constructor on every concrete action type,
            // which is why each subclass keeps an empty one.
            object o = System.Activator.CreateInstance(type);
            // The runtime type is passed as the parameter type, so a Copy declared for that exact
            // subclass is the overload that runs.
            System.Reflection.MethodInfo methodCopy = type.GetMethod("Copy" , System.Reflection.BindingFlags.Instance|System.Reflection.BindingFlags.NonPublic , null , new System.Type[]{type} , null);
            // Copy is invoked on this with the new object as its argument, so the source pushes
            // its state into the fresh instance.
            methodCopy.Invoke(this , new object[]{o});
            return o as Action;
        }
    }//SingleAction
    public class SingleAction:Action{
        protected float _duration;
        public float Duration {
            get {
                return _duration;
            }
            set {
                _duration = value;
            }
        }
        public SingleAction () {
        }
        /// <summary>
        /// Logs an error and returns null; types that support reversal override this.
        /// </summary>
        public virtual SingleAction Reverse () {
            Debug.LogError ("implement me.");
            return null;
        }
        protected void Copy (SingleAction action) {
            base.Copy (action);
            action.Duration = this.Duration;
        }
    }
}//Dramevio.Core namespace
