// Part of the Unity stand-in for scenes: builds a registered scene as Unity's serializer would leave it
// with nothing set in the editor. Each null serialized reference of a component type gets a placeholder
// carrying that component, named after the field and its own for each field, except that a type being
// filled further up reuses that object (so cycles end); of an asset type a blank asset; of GameObject an
// empty GameObject (a prefab or a panel). A placeholder sits inside two objects of its own, as a label
// sits in a button's background in the button, so code that looks up from a reference finds objects of
// that reference and not its owner. Placeholder objects are blank: they carry whatever component the code
// asks them for (GameObject.Blank). Lists and arrays are empty, never null; strings are empty. Objects
// the scene class finds by type when it starts (FindObjectOfType<T> in OnStart) are in the scene too.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine.SceneManagement
{
    internal static class SceneBuilder
    {
        public static GameObject Build(string sceneName, Type rootComponent, int handle)
        {
            var root = new GameObject(sceneName, true);
            root.SceneHandle = handle;
            var component = root.AddComponentInternal(rootComponent, false);
            Fill(component);
            foreach (var type in LookedUp(rootComponent))
            {
                var go = new GameObject(type.Name, true) { SceneHandle = handle };
                Fill(go.AddComponentInternal(type, false));
                EngineLoop.ActivationChanged(go, true);
            }
            EngineLoop.ActivationChanged(root, true);
            return root;
        }

        /// <summary>
        /// The component types the scene class looks up with FindObjectOfType&lt;T&gt; in its OnStart
        /// (read from the compiled code): objects the scene holds without a field pointing at them.
        /// </summary>
        private static IEnumerable<Type> LookedUp(Type sceneClass)
        {
            var onStart = sceneClass.GetMethod("OnStart", BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            var machine = onStart == null ? null : onStart.GetCustomAttribute<StateMachineAttribute>();
            var body = machine == null ? onStart : machine.StateMachineType.GetMethod("MoveNext", BindingFlags.Instance | BindingFlags.NonPublic);
            var il = body == null ? null : body.GetMethodBody().GetILAsByteArray();
            for (int i = 0; il != null && i + 4 < il.Length; i++)
            {
                if (il[i] != 0x28) continue; // call <method token>
                MethodBase method;
                try { method = body.Module.ResolveMethod(BitConverter.ToInt32(il, i + 1)); }
                catch (Exception) { continue; }
                if (method.Name == "FindObjectOfType" && method.IsGenericMethod && method.DeclaringType == typeof(Object))
                    yield return method.GetGenericArguments()[0];
            }
        }

        /// <summary>Fills the serialized fields of a component just added, without waking anything.</summary>
        internal static void Fill(Component component)
        {
            Fill(component, component, new Dictionary<Type, Component> { { component.GetType(), component } }, 0);
        }

        private static void Fill(object target, Component owner, Dictionary<Type, Component> placeholders, int depth)
        {
            foreach (var field in Serialization.Fields(target.GetType()))
                field.SetValue(target, Value(field.FieldType, field.Name, field.GetValue(target), owner, placeholders, depth));
        }

        private static object Value(Type type, string name, object value, Component owner, Dictionary<Type, Component> placeholders, int depth)
        {
            if (type == typeof(string)) return value ?? "";
            if (value != null && !(value is Object && !(Object)value)) return FillNested(type, value, owner, placeholders, depth);
            if (type == typeof(GameObject))
            {
                var go = Child(owner.gameObject, name);
                go.BlankOwner = owner.GetType();
                return go;
            }
            if (typeof(Component).IsAssignableFrom(type)) return type.IsAbstract ? null : Placeholder(type, name, owner, placeholders, depth);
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

        private static object FillNested(Type type, object value, Component owner, Dictionary<Type, Component> placeholders, int depth)
        {
            if (!type.IsValueType && !(value is Object) && !(value is IEnumerable) && depth < 10) Fill(value, owner, placeholders, depth + 1);
            return value;
        }

        private static Component Placeholder(Type type, string name, Component owner, Dictionary<Type, Component> placeholders, int depth)
        {
            Component existing;
            if (placeholders.TryGetValue(type, out existing)) return existing;
            var go = Child(Child(Child(owner.gameObject, name), name), name);
            var component = type == typeof(Transform) ? go.transform : go.AddComponentInternal(type, false);
            placeholders[type] = component;
            Fill(component, component, placeholders, depth + 1);
            placeholders.Remove(type);
            return component;
        }

        private static GameObject Child(GameObject owner, string name)
        {
            var go = new GameObject(name, true) { Blank = true };
            go.transform.SetParentSilently(owner.transform);
            return go;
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
