// Part of the Unity stand-in for scenes: builds a registered scene as Unity's serializer would leave it
// with nothing set in the editor. Null serialized references of a component type get a blank placeholder
// child carrying that component (one per type within one load, so cycles end); of an asset type a blank
// asset; of GameObject an empty GameObject. Lists and arrays are empty, never null; strings are empty.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    internal static class SceneBuilder
    {
        public static GameObject Build(string sceneName, Type rootComponent, int handle)
        {
            var root = new GameObject(sceneName, true);
            root.SceneHandle = handle;
            var placeholders = new Dictionary<Type, Component>();
            var component = root.AddComponentInternal(rootComponent, false);
            placeholders[rootComponent] = component;
            Fill(component, root, placeholders, 0);
            EngineLoop.ActivationChanged(root, true);
            return root;
        }

        private static void Fill(object target, GameObject owner, Dictionary<Type, Component> placeholders, int depth)
        {
            foreach (var field in Serialization.Fields(target.GetType()))
                field.SetValue(target, Value(field.FieldType, field.GetValue(target), owner, placeholders, depth));
        }

        private static object Value(Type type, object value, GameObject owner, Dictionary<Type, Component> placeholders, int depth)
        {
            if (type == typeof(string)) return value ?? "";
            if (value != null && !(value is Object && !(Object)value)) return FillNested(type, value, owner, placeholders, depth);
            if (type == typeof(GameObject))
            {
                var go = new GameObject("GameObject", true);
                go.transform.SetParentSilently(owner.transform);
                return go;
            }
            if (typeof(Component).IsAssignableFrom(type)) return type.IsAbstract ? null : Placeholder(type, owner, placeholders, depth);
            if (typeof(Object).IsAssignableFrom(type)) return BlankAsset(type);
            var element = Serialization.ElementType(type);
            if (element != null) return type.IsArray ? (object)Array.CreateInstance(element, 0) : Activator.CreateInstance(type);
            if (!type.IsValueType && depth < 10)
            {
                var instance = Activator.CreateInstance(type, true);
                Fill(instance, owner, placeholders, depth + 1);
                return instance;
            }
            return value;
        }

        private static object FillNested(Type type, object value, GameObject owner, Dictionary<Type, Component> placeholders, int depth)
        {
            if (!type.IsValueType && !(value is Object) && !(value is IEnumerable) && depth < 10) Fill(value, owner, placeholders, depth + 1);
            return value;
        }

        private static Component Placeholder(Type type, GameObject owner, Dictionary<Type, Component> placeholders, int depth)
        {
            Component existing;
            if (placeholders.TryGetValue(type, out existing)) return existing;
            var go = new GameObject(type.Name, true);
            go.transform.SetParentSilently(owner.transform);
            var component = type == typeof(Transform) ? go.transform : go.AddComponentInternal(type, false);
            placeholders[type] = component;
            Fill(component, go, placeholders, depth + 1);
            return component;
        }

        /// <summary>A blank asset of the given type (art is never a file here), or null if it cannot be made.</summary>
        internal static Object BlankAsset(Type type)
        {
            if (type.IsAbstract) return null;
            if (typeof(ScriptableObject).IsAssignableFrom(type)) return ScriptableObject.CreateInstance(type);
            if (type == typeof(Texture2D)) return new Texture2D(2, 2) { name = "blank" };
            if (type == typeof(AudioClip)) return AudioClip.Create("blank", 0, 1, 44100, false);
            if (type.GetConstructor(Type.EmptyTypes) == null && type.GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
            var asset = (Object)Activator.CreateInstance(type, true);
            asset.name = "blank";
            return asset;
        }
    }
}
