using System.Collections.Generic;
using Dramevio.GameEntity.Core;

namespace Dramevio.Common.Tasks
{
    /// <summary>
    /// The named variables of a lesson scenario, written by the tasks' outputs and read by the
    /// branches.
    /// </summary>
    public class Variables : Dictionary<string, DataVar>
    {
    }
}
