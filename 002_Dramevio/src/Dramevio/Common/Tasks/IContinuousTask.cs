using System.Collections;

namespace Dramevio.Common.Tasks
{
    /// <summary>
    /// A task that keeps running after Execute returns, until it finishes or is stopped.
    /// </summary>
    public interface IContinuousTask : ITask
    {
        bool IsRunning { get; }

        /// <summary>
        /// A coroutine that ends when the task is no longer running.
        /// </summary>
        IEnumerator Await();

        void Stop(bool immediate);
    }
}
