using System;
using System.Collections.Generic;

namespace AppNavigationService
{
    /// <summary>
    /// What a navigation hands to its scene: the parameters given to Navigate, looked up by type,
    /// and the state the scene saves for itself when it is left, kept for the way back.
    /// </summary>
    public class NavigationContext
    {
        private readonly Dictionary<Type, object> _parameters;

        public NavigationContext(Dictionary<Type, object> parameters)
        {
            _parameters = parameters;
            States = new Dictionary<string, object>();
        }

        /// <summary>
        /// Set by a scene that saved its state into States; empty for a fresh navigation.
        /// </summary>
        public string State { get; set; }

        public Dictionary<string, object> States { get; private set; }

        /// <summary>
        /// The parameter given under typeof(T), or null when there is none.
        /// </summary>
        public T GetParam<T>() where T : class
        {
            object value;
            if (_parameters == null || !_parameters.TryGetValue(typeof(T), out value))
            {
                return null;
            }
            return value as T;
        }
    }
}
