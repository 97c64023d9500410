using System;

namespace Dramevio.Common.Tasks
{
    /// <summary>
    /// The menu path a task type is listed under in the scenario editor, e.g. "Minigames/Basic".
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class CategoryAttribute : Attribute
    {
        public readonly string category;

        public CategoryAttribute(string category)
        {
            this.category = category;
        }
    }
}
