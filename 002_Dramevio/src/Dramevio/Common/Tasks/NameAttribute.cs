using System;

namespace Dramevio.Common.Tasks
{
    /// <summary>
    /// The name a task type is shown under in the scenario editor.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class NameAttribute : Attribute
    {
        public readonly string name;

        public NameAttribute(string name)
        {
            this.name = name;
        }
    }
}
