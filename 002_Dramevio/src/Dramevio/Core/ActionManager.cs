/*
 * A component that runs actions every frame. AddAction registers an action and starts it on its
 * target; Update steps each active action by the frame time and then drops the finished ones.
 * Actions added while the step loop runs are parked in a second set and merged afterwards. The
 * stepped set is therefore never changed mid-loop, and a newly added action gets its first Step on
 * the next frame.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Dramevio.Core
{
    public class ActionManager : MonoBehaviour
    {
        public bool Paused { get; set; }

        //当前动作序列中动作的数量 集合里的数量
        public int _ActionCount
        {
            get
            {
                // Counts both running and pending actions.
                return _actions.Count + _lockedAction.Count;
            }
        }

        //存储当前所有的 动作
        private HashSet<Action> _actions = new HashSet<Action>();

        private HashSet<Action> _lockedAction = new HashSet<Action>();

        /// <summary>
        /// True only while Update's loop is stepping actions.
        /// </summary>
        private bool _lock = false;

        public ActionManager()
        {

        }

        public void AddAction(Action action, GameObject target)
        {
            // A HashSet ignores a second add of the same instance, but StartWithTarget still runs
            // again below.
            if (!_lock)
            {
                this._actions.Add(action);
            }
            else
            {
                this._lockedAction.Add(action);
            }
            action.StartWithTarget(target);
        }
        private void Update()
        {
            if (!Paused)
            {
                _lock = true;
                // The loop walks a snapshot. The Contains check skips any action that an earlier
                // action's step removed in the same frame, for example through RemoveAction in a
                // callback.
                foreach (Action action in new List<Action>(this._actions))
                {
                    if (_actions.Contains(action))
                        action.Step(Time.deltaTime);
                }
                _lock = false;
                // Finished actions are removed before the pending ones are merged, so a pending
                // action is never dropped before its first Step.
                _actions.RemoveWhere(a => a.IsDone);
                _actions.UnionWith(_lockedAction);
                _lockedAction.Clear();
            }
        }
        public void RemoveAction (Action action) {
            _actions.Remove (action);
            _lockedAction.Remove (action);
        }
        public void RemoveAllActions () {
            _actions.Clear ();
            _lockedAction.Clear ();
        }
        //Actions' subclasses
        public void RemoveAllActionByType<T> () where T : Action {
            // Matches the exact runtime type only; instances of subclasses of T are kept.
            _actions.RemoveWhere (a => a.GetType () == typeof (T));
            _lockedAction.RemoveWhere (a => a.GetType () == typeof (T));
        }
    }
}
