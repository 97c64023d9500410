/*
 * Builds Unity components the way an editor-made prefab would have them, for tests that need
 * widgets with their references set. Make creates the component on an inactive GameObject, fills
 * its empty serialized fields, runs the caller's wiring and only then activates it. Fill walks the
 * MonoBehaviour type chain and gives each empty serialized field a value: an empty string, array
 * or list, or a child object that is filled in turn. Get and Set find a field by name across base
 * classes through reflection.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Dramevio.Tests
{
    /// <summary>
    /// Builds objects as a scene or prefab made in the editor would hold them: every serialized
    /// reference that the editor would have set gets its own child, and the component wakes once it
    /// and the extra wiring given are done. Get and Set reach the serialized fields the inspector
    /// would show.
    /// </summary>
    internal static class Prefab
    {
        /// <summary>
        /// DeclaredOnly restricts each lookup to one class, so Find and Fill walk base types
        /// themselves; this is how private fields of base classes are reached at all.
        /// </summary>
        private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static T Make<T>(Action<T> wire = null) where T : Component
        {
            var go = new GameObject(typeof(T).Name);
            // Unity defers Awake and OnEnable of a component added to an inactive GameObject until
            // activation, so the component first starts with its fields filled and wired.
            go.SetActive(false);
            var component = go.AddComponent<T>();
            Fill(component, 0);
            if (wire != null) wire(component);
            go.SetActive(true);
            return component;
        }

        public static T Get<T>(object target, string name)
        {
            // The explicit cast throws if the field holds a value of another type.
            return (T)Find(target.GetType(), name).GetValue(target);
        }

        public static void Set(object target, string name, object value)
        {
            Find(target.GetType(), name).SetValue(target, value);
        }

        private static FieldInfo Find(Type type, string name)
        {
            // Base classes are searched after the concrete type, so a field redeclared in a
            // subclass wins.
            for (var t = type; t != null; t = t.BaseType)
            {
                var field = t.GetField(name, Fields);
                if (field != null) return field;
            }
            // The exception message is the field name that was not found.
            throw new ArgumentException(name);
        }

        private static void Fill(Component component, int depth)
        {
            // Only MonoBehaviour subclasses are filled, up to but excluding MonoBehaviour itself;
            // for a Transform or any other built-in component the loop never runs.
            for (var t = component.GetType(); t != typeof(MonoBehaviour) && typeof(MonoBehaviour).IsAssignableFrom(t); t = t.BaseType)
            {
                foreach (var field in t.GetFields(Fields))
                {
                    // Only fields the inspector would serialize are filled: public ones or those
                    // marked SerializeField.
                    if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), true)) continue;
                    var type = field.FieldType;
                    var value = field.GetValue(component);
                    // A Unity object counts as set only if it is alive under Unity's null check;
                    // any other value counts as set when it is not null. Set fields are left as
                    // they are.
                    if (value is UnityEngine.Object ? (UnityEngine.Object)value : value != null) continue;
                    // Strings, arrays and List<> fields get empty values, so code that reads or
                    // enumerates them does not hit null.
                    if (type == typeof(string)) field.SetValue(component, "");
                    else if (type.IsArray) field.SetValue(component, Array.CreateInstance(type.GetElementType(), 0));
                    else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) field.SetValue(component, Activator.CreateInstance(type));
                    else if (depth < 4 && (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) && !type.IsAbstract))
                    {
                        // Each child is named after its field and parented under the owner, so the
                        // hierarchy mirrors the fields.
                        var child = new GameObject(field.Name);
                        child.transform.parent = component.transform;
                        if (type == typeof(GameObject))
                        {
                            field.SetValue(component, child);
                            continue;
                        }
                        // A Transform field takes the child's own transform, because a GameObject
                        // already has one and a second cannot be added.
                        var part = type == typeof(Transform) ? child.transform : child.AddComponent(type);
                        Fill(part, depth + 1);
                        field.SetValue(component, part);
                    }
                }
            }
        }
    }
}
