using System.Collections;
using System.Collections.Generic;
using Dramevio.Common.Tasks;
using Newtonsoft.Json;
using UnityEngine;

namespace Dramevio.Hospitality.Lessons
{
    /// <summary>
    /// A scored node of a lesson scenario. Execute runs OnMinigameInit, raises OnMinigameStarted and
    /// OnMinigameFocused, then runs OnMinigameStart; the minigame runs until it calls Stop, which runs
    /// OnMinigameStop once, releases the focus and raises OnMinigameStoped. The public fields are the
    /// parameters read from the lesson script.
    /// </summary>
    public abstract class Minigame : IContinuousTask
    {
        public int maxScore;

        private float _progress;

        public event SMinigameHandler OnMinigameStarted;
        public event SMinigameHandler OnMinigameFocused;
        public event SMinigameHandler OnMinigameReleasedFocus;
        public event SMinigameResultHandler OnMinigameStoped;
        public event SMinigameProgressHandler OnMinigameProgressChange;

        [JsonIgnore]
        public int Score { get; set; }

        /// <summary>
        /// Setting it raises OnMinigameProgressChange.
        /// </summary>
        [JsonIgnore]
        public float Progress
        {
            get { return _progress; }
            set
            {
                _progress = value;
                if (OnMinigameProgressChange != null)
                {
                    OnMinigameProgressChange(value);
                }
            }
        }

        [JsonIgnore]
        public MinigameState State { get; set; }

        [JsonIgnore]
        public bool IsRunning
        {
            get { return State != MinigameState.Deactivated; }
        }

        [JsonIgnore]
        public IEnumerable<ITask> Children
        {
            get { return null; }
        }

        public virtual void Init(ITask parent)
        {
            State = MinigameState.Deactivated;
            Score = 0;
            _progress = 0f;
        }

        /// <summary>
        /// A minigame that is already running is not started again.
        /// </summary>
        public void Execute()
        {
            if (IsRunning)
            {
                return;
            }

            State = MinigameState.Running;
            OnMinigameInit();
            if (OnMinigameStarted != null)
            {
                OnMinigameStarted(this);
            }

            if (OnMinigameFocused != null)
            {
                OnMinigameFocused(this);
            }

            OnMinigameStart();
        }

        /// <summary>
        /// Only the first call of a run has an effect.
        /// </summary>
        public virtual void Stop(bool immediate = false)
        {
            if (!IsRunning)
            {
                return;
            }

            State = MinigameState.Deactivated;
            OnMinigameStop();
            if (OnMinigameReleasedFocus != null)
            {
                OnMinigameReleasedFocus(this);
            }

            if (OnMinigameStoped != null)
            {
                OnMinigameStoped(new MinigameResultEventArgs(this));
            }
        }

        public IEnumerator Await()
        {
            while (IsRunning)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Debug console shortcuts that end the minigame with a right or a wrong answer; a minigame
        /// without them ignores the call.
        /// </summary>
        public virtual void OnDebugFinishRight()
        {
        }

        public virtual void OnDebugFinishWrong()
        {
        }

        protected virtual void OnMinigameInit()
        {
        }

        protected abstract void OnMinigameStart();

        protected virtual void OnMinigameStop()
        {
        }

        /// <summary>
        /// Reads the parameters of the older string-keyed task format and returns the keys of the
        /// resources they need; the base needs none.
        /// </summary>
        protected virtual List<string> OnSetSerialized(Dictionary<string, string> prms)
        {
            return new List<string>();
        }

        protected static T FindObjectOfType<T>() where T : Object
        {
            return Object.FindObjectOfType<T>();
        }

        protected static void Destroy(Object obj)
        {
            Object.Destroy(obj);
        }

        protected static void DestroyImmediate(Object obj)
        {
            Object.DestroyImmediate(obj);
        }

        protected static T Instantiate<T>(T original) where T : Object
        {
            return Object.Instantiate(original);
        }

        protected static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Object.Instantiate(original, position, rotation);
        }
    }
}
