/*
 * Instant actions that invoke a callback. The delegate, plus a reference-type payload in the
 * generic form, is stored at creation and called inside StartWithTarget. The call therefore
 * happens when whatever runs the action starts it, such as ActionManager.AddAction or a Sequence
 * reaching its slot, not on a later Step. Copy hands the clone the same delegate and payload, so
 * clones call the same function with the same object.
 */
using UnityEngine;

namespace Dramevio.Core {
    /// <summary>
    /// 设置回调
    /// </summary>
    public class CallFunc:ActionInstant{
        /// <summary>
        /// May be null; starting then only stores the target.
        /// </summary>
        protected System.Action _delegate;

        public CallFunc () {
        }
        public bool InitWithTarget (System.Action aDelegate) {
            this._delegate = aDelegate;
            return true;
        }
        public override void StartWithTarget (GameObject aTarget) {
            base.StartWithTarget (aTarget);
            // The callback fires on every start, so each clone or reversed copy calls it again
            // when started.
            if (this._delegate != null) {
                this._delegate (); 
            }
            
        }
        protected new void Copy (CallFunc action) {
            base.Copy (action);    
            action.InitWithTarget (this._delegate); 
        }
        public static CallFunc Create (System.Action aDelegate) {
            CallFunc ret = new CallFunc ();
            ret.InitWithTarget (aDelegate);
            return ret;
        }
    }//CallFunc

    /// <summary>
    /// T is limited to reference types so the one-argument overloads can pass null as the payload.
    /// </summary>
    public class CallFuncArg<T>:ActionInstant where T : class {
        protected System.Action<T> _delegate;
        protected T _data;

        public CallFuncArg () {
            
        }
        public bool InitWithTarget (System.Action<T> aDelegate) {
            // Stores the delegate with a null payload.
            return this.InitWithTarget (aDelegate , null);
        }
        public bool InitWithTarget (System.Action<T> aDelegate , T data) {
            this._delegate = aDelegate;
            this._data = data;
            return true;
        }
        public override void StartWithTarget (GameObject aTarget) {
            base.StartWithTarget (aTarget);
            if (this._delegate != null) {
                // The stored payload is passed as is: the same object on every start of this
                // action and of its clones.
                this._delegate (_data);
            }
        }
        protected new void Copy (CallFuncArg<T> action) {
            base.Copy (action);
            action.InitWithTarget (this._delegate , this._data);
        }
        public static CallFuncArg<T> Create (System.Action<T> aDelegate) {
            // Creates the action with a null payload.
            return CallFuncArg<T>.Create (aDelegate , null);
        }
        public static CallFuncArg<T> Create (System.Action<T> aDelegate , T data) {
            CallFuncArg<T> ret = new CallFuncArg<T> ();
            ret.InitWithTarget (aDelegate , data);
            return ret;
        }
    }
}
