// Part of the Unity stand-in for scenes: builds a registered scene as Unity's serializer would leave it
// with nothing set in the editor. Each null serialized reference of a component type gets a placeholder
// carrying that component, named after the field and its own for each field, except that a type being
// filled further up reuses that object (so cycles end); of an asset type a blank asset; of GameObject an
// empty GameObject (a prefab or a panel). A placeholder sits inside two objects of its own, as a label
// sits in a button's background in the button, so code that looks up from a reference finds objects of
// that reference and not its owner. Placeholder objects are blank: they carry whatever component the code
// asks them for (GameObject.Blank). Lists and arrays are empty, never null, and each null element of a
// component array the code sizes itself (new X[4]) gets its own placeholder, named after the field and its
// index; strings are empty. Objects the game's code finds by type (FindObjectOfType<T>) without a field
// pointing at them, and does not create itself, are in the scene too (see LookedUp for which scene).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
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
        /// The component types the scene holds without a field pointing at them, read from the compiled code
        /// of the scene class's assembly: those its class finds by type (FindObjectOfType&lt;T&gt;) in its
        /// OnStart; those that a class it holds in a field (not a scene class) finds (the game controller's
        /// player); and of the kind it finds in OnStart (their topmost base class in the game, the widget
        /// factories) those that only code held by no scene finds (the minigames, made from a lesson's
        /// data). Scene classes and singletons (a type the code creates itself when it finds none) are left
        /// out.
        /// </summary>
        private static IEnumerable<Type> LookedUp(Type sceneClass)
        {
            var onStart = sceneClass.GetMethod("OnStart", BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            var started = onStart == null ? new List<Type>() : Found(onStart).Where(Placeable).ToList();
            var scenes = SceneManager.SceneClasses();
            var held = new HashSet<Type>(scenes.SelectMany(s => s.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)).Select(f => f.FieldType).Concat(scenes));
            var fields = new HashSet<Type>(sceneClass.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Select(f => f.FieldType));
            var kinds = new HashSet<Type>(started.Select(Kind));
            var finds = Finds(sceneClass.Assembly);
            var byFields = finds.Where(f => fields.Contains(f.Key) && !scenes.Contains(f.Key)).Select(f => f.Value);
            var byKind = finds.GroupBy(f => f.Value).Where(g => kinds.Contains(Kind(g.Key)) && g.All(f => !held.Contains(f.Key))).Select(g => g.Key);
            return started.Concat(byFields).Concat(byKind).Where(t => Placeable(t) && !scenes.Contains(t)).Distinct();
        }

        private static readonly Dictionary<Assembly, List<KeyValuePair<Type, Type>>> FindsOf = new Dictionary<Assembly, List<KeyValuePair<Type, Type>>>();

        /// <summary>Each class of the assembly (nested and compiler-made classes count as their outer one) with each type it finds by type.</summary>
        private static List<KeyValuePair<Type, Type>> Finds(Assembly assembly)
        {
            List<KeyValuePair<Type, Type>> finds;
            if (FindsOf.TryGetValue(assembly, out finds)) return finds;
            finds = new List<KeyValuePair<Type, Type>>();
            foreach (var type in assembly.GetTypes())
            {
                var outer = type;
                while (outer.DeclaringType != null) outer = outer.DeclaringType;
                foreach (var method in type.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    foreach (var found in Found(method))
                        finds.Add(new KeyValuePair<Type, Type>(outer, found));
            }
            return FindsOf[assembly] = finds.Distinct().ToList();
        }

        /// <summary>The types a method finds with a FindObjectOfType&lt;T&gt; (Unity's or a class's own); an iterator's body is its state machine's.</summary>
        private static IEnumerable<Type> Found(MethodInfo method)
        {
            var machine = method.GetCustomAttribute<StateMachineAttribute>();
            var body = machine == null ? method : machine.StateMachineType.GetMethod("MoveNext", BindingFlags.Instance | BindingFlags.NonPublic);
            var il = body == null || body.GetMethodBody() == null ? null : body.GetMethodBody().GetILAsByteArray();
            for (int i = 0; il != null && i + 4 < il.Length; i++)
            {
                if (il[i] != 0x28) continue; // call <method token>
                MethodBase called;
                try { called = body.Module.ResolveMethod(BitConverter.ToInt32(il, i + 1)); }
                catch (Exception) { continue; }
                if (called.Name == "FindObjectOfType" && called.IsGenericMethod && !called.GetGenericArguments()[0].IsGenericParameter)
                    yield return called.GetGenericArguments()[0];
            }
        }

        /// <summary>A component the scene can hold: not abstract, and not a singleton (a UnitySingleton&lt;T&gt;-like base of its own type).</summary>
        private static bool Placeable(Type type)
        {
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract) return false;
            for (var t = type.BaseType; t != null; t = t.BaseType)
                if (t.IsGenericType && t.GetGenericArguments().Contains(type)) return false;
            return true;
        }

        /// <summary>The topmost base class of the type in its own assembly.</summary>
        private static Type Kind(Type type)
        {
            while (type.BaseType != null && type.BaseType.Assembly == type.Assembly) type = type.BaseType;
            return type;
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
            if (value != null && !(value is Object && !(Object)value)) return FillNested(type, value, owner, placeholders, depth, name);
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

        private static object FillNested(Type type, object value, Component owner, Dictionary<Type, Component> placeholders, int depth, string name)
        {
            var array = value as Array;
            if (array != null && typeof(Component).IsAssignableFrom(type.GetElementType()) && !type.GetElementType().IsAbstract)
            {
                for (int i = 0; i < array.Length; i++)
                    if (!(Object)array.GetValue(i)) array.SetValue(Placeholder(type.GetElementType(), name + i, owner, placeholders, depth), i);
            }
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
