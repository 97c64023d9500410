using System;
using Dramevio.GameEntity.Core;
using Dramevio.Hospitality.Lessons;
using UnityEngine;

namespace Dramevio.Common.Tasks
{
    /// <summary>
    /// A task's output: Set writes a value into the current lesson's variable named by variable. A
    /// value that is not of the constraint type is refused; an output with no variable is not used.
    /// </summary>
    [Serializable]
    public class VariableOutput
    {
        public string variable;
        public Type constraint;

        public void Set(DataVar value)
        {
            if (string.IsNullOrEmpty(variable))
            {
                return;
            }

            if (constraint != null && value != null && !constraint.IsInstanceOfType(value))
            {
                Debug.LogError(string.Format("Variable {0} takes {1}, not {2}", variable, constraint.Name, value.GetType().Name));
                return;
            }

            LessonBehaviour.Current.variables[variable] = value;
        }
    }
}
