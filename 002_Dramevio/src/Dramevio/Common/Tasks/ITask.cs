using System.Collections.Generic;

namespace Dramevio.Common.Tasks
{
    /// <summary>
    /// A node of a lesson scenario. Init prepares it (and its children) before a run; Execute starts
    /// it. Children is null for a task that has none.
    /// </summary>
    public interface ITask
    {
        void Init(ITask parent);
        void Execute();
        IEnumerable<ITask> Children { get; }
    }
}
