using UnityEngine;

/// <summary>
/// Helpers on components.
/// </summary>
public static class ComponentExtensions
{
    /// <summary>
    /// The T on the component's GameObject, added there first if it has none.
    /// </summary>
    public static T GetOrAddComponent<T>(this Component component) where T : Component
    {
        T existing = component.GetComponent<T>();
        return existing != null ? existing : component.gameObject.AddComponent<T>();
    }
}
