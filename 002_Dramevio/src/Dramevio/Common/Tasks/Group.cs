/*
 * Runs its children from a coroutine that Execute starts through CoroutinesManager.Async, and
 * records each child it starts so Stop can reach them. A child counts as finished at once unless
 * it is an IContinuousTask that reports IsRunning, so the group waits only on continuous children.
 * The _running flag is the shared signal: Execute refuses to restart while it is set, Sequence
 * checks it between children, Await polls it and Run clears it at the end.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Dramevio.GameEntity.Core;
using Dramevio.Hospitality.Lessons;
using Newtonsoft.Json;

namespace Dramevio.Common.Tasks
{
    /// <summary>
    /// A scenario node holding other tasks. Sequence runs them one after another, Parallel all at
    /// once, Random one of them picked at random, and Branch the one whose entry in cases equals the
    /// value of the lesson variable named by variable (none if no case matches). The group runs until
    /// the tasks it started have finished; stopping it stops them.
    /// </summary>
    public class Group : IContinuousTask
    {
        public enum Type
        {
            Sequence,
            Parallel,
            Random,
            Branch
        }

        public Type type;
        /// <summary>
        /// For Branch, cases[i] selects tasks[i]; the two lists are matched by index.
        /// </summary>
        public List<ITask> tasks = new List<ITask>();
        public string variable;
        public List<string> cases = new List<string>();

        private bool _running;
        /// <summary>
        /// Children started in the current run, in start order. Execute clears it, and Stop and the
        /// Parallel wait read it.
        /// </summary>
        private readonly List<ITask> _started = new List<ITask>();

        [JsonIgnore]
        public IEnumerable<ITask> Children
        {
            get { return tasks; }
        }

        [JsonIgnore]
        public bool IsRunning
        {
            get { return _running; }
        }

        public void Init(ITask parent)
        {
            _running = false;
            foreach (var task in tasks)
            {
                task.Init(this);
            }
        }

        public void Execute()
        {
            // A second Execute while running is ignored rather than starting a second pass over
            // the children.
            if (_running)
            {
                return;
            }

            _running = true;
            _started.Clear();
            CoroutinesManager.Async(Run());
        }

        public void Stop(bool immediate)
        {
            // Clearing the flag first ends Await at its next check and keeps a Sequence from
            // starting another child. Only children still reporting IsRunning are stopped.
            _running = false;
            foreach (var task in _started.OfType<IContinuousTask>().Where(task => task.IsRunning))
            {
                task.Stop(immediate);
            }
        }

        public IEnumerator Await()
        {
            while (_running)
            {
                yield return null;
            }
        }

        private IEnumerator Run()
        {
            switch (type)
            {
                case Type.Sequence:
                    foreach (var task in tasks)
                    {
                        if (!_running)
                        {
                            yield break;
                        }

                        yield return RunTask(task);
                    }
                    break;
                case Type.Parallel:
                    foreach (var task in tasks)
                    {
                        // Every child is started in the same frame before any wait, and a plain
                        // ITask finishes inside its Execute.
                        Start(task);
                    }

                    while (_started.Any(IsBusy))
                    {
                        yield return null;
                    }
                    break;
                case Type.Random:
                    if (tasks.Count > 0)
                    {
                        // The int form of Random.Range excludes the upper bound, so three tasks
                        // give index 0, 1 or 2.
                        yield return RunTask(tasks[UnityEngine.Random.Range(0, tasks.Count)]);
                    }
                    break;
                case Type.Branch:
                    // With cases ["yes","no"] and a variable serializing to "no", tasks[1] runs. A
                    // missing variable gives null, which matches only a null case entry.
                    int index = cases.IndexOf(VariableValue());
                    // A case with no task at its index runs nothing.
                    if (index >= 0 && index < tasks.Count)
                    {
                        yield return RunTask(tasks[index]);
                    }
                    break;
            }

            // Reached in every mode once the chosen children are done, which ends Await.
            _running = false;
        }

        private IEnumerator RunTask(ITask task)
        {
            Start(task);
            while (IsBusy(task))
            {
                yield return null;
            }
        }

        private void Start(ITask task)
        {
            // Added before Execute, so Stop can reach a child that is still running.
            _started.Add(task);
            task.Execute();
        }

        private static bool IsBusy(ITask task)
        {
            // A plain ITask is never busy: it is treated as done once its Execute returns.
            var continuous = task as IContinuousTask;
            return continuous != null && continuous.IsRunning;
        }

        private string VariableValue()
        {
            var lesson = LessonBehaviour.Current;
            DataVar value;
            // Any missing link (no lesson, no variables, no name, no entry or a null value) gives
            // null instead of throwing.
            if (lesson == null || lesson.variables == null || variable == null || !lesson.variables.TryGetValue(variable, out value) || value == null)
            {
                return null;
            }

            return value.GetSerialized();
        }
    }
}
