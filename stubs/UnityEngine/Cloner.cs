// Part of the Unity stand-in: Unity's serialization rules (which fields an asset or component keeps) and
// Instantiate's deep copy, which copies those fields and points references inside the copy at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Serialization
    {
        private static readonly Dictionary<Type, FieldInfo[]> Cache = new Dictionary<Type, FieldInfo[]>();

        /// <summary>Fields Unity serializes: public or [SerializeField], not static, const, readonly or [NonSerialized].</summary>
        public static FieldInfo[] Fields(Type type)
        {
            FieldInfo[] fields;
            if (Cache.TryGetValue(type, out fields)) return fields;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
                 && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    if (!IsSerializable(f.FieldType, 0)) continue;
                    list.Add(f);
                }
            }
            Cache[type] = fields = list.ToArray();
            return fields;
        }

        public static Type ElementType(Type t)
        {
            if (t.IsArray) return t.GetElementType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return t.GetGenericArguments()[0];
            return null;
        }

        public static bool IsSerializable(Type t, int depth)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsPointer || t == typeof(object)) return false;
            var element = ElementType(t);
            if (element != null) return depth == 0 && ElementType(element) == null && IsSerializable(element, 1);
            if (t.IsValueType) return t.Namespace == "UnityEngine" || t.IsDefined(typeof(SerializableAttribute), false);
            if (t.IsAbstract || t.IsInterface) return false;
            if (t.IsGenericType && t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }
    }

    internal static class Cloner
    {
        public static Object Clone(Object original)
        {
            var map = new Dictionary<Object, Object>();
            var component = original as Component;
            var go = original as GameObject ?? (component != null ? component.gameObject : null);
            if (go == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                map[original] = copy;
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                EngineLoop.Send(copy, "Awake");
                EngineLoop.Send(copy, "OnEnable");
                return copy;
            }
            var root = CreateCopies(go, map);
            foreach (var pair in map.ToArray()) CopyFields(pair.Key, pair.Value, map);
            root.name = go.name + "(Clone)";
            // The clone has no parent, so copying the local values places it elsewhere when the
            // original had one; Unity's Instantiate keeps the original's world position and
            // rotation.
            root.transform.localPosition = go.transform.localPosition;
            root.transform.localRotation = go.transform.localRotation;
            root.transform.localScale = go.transform.localScale;
            if (root.activeSelf) EngineLoop.ActivationChanged(root, true);
            return component != null ? map[component] : root;
        }

        private static GameObject CreateCopies(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, true);
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.Blank = source.Blank;
            copy.BlankOwner = source.BlankOwner;
            copy.Cloned = true;
            foreach (var c in source.Components.Where(c => !(c is Transform) && !c.Destroyed))
            {
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.Attach(copy);
                copy.Components.Add(cc);
                map[c] = cc;
                var b = c as Behaviour;
                if (b != null && !b.enabled) ((Behaviour)cc).EnabledSilently(false);
            }
            foreach (var child in source.transform.Children.ToArray())
            {
                var cc = CreateCopies(child.gameObject, map);
                cc.transform.SetParentSilently(copy.transform);
                cc.transform.localPosition = child.localPosition;
                cc.transform.localRotation = child.localRotation;
                cc.transform.localScale = child.localScale;
            }
            if (!source.activeSelf) copy.SetActiveSilently(false);
            return copy;
        }

        private static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            if (from is Transform) return;
            foreach (var f in Serialization.Fields(from.GetType()))
                f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map, 0));
        }

        private static object CopyValue(object value, Type type, Dictionary<Object, Object> map, int depth)
        {
            if (value == null) return null;
            var uo = value as Object;
            if (uo != null)
            {
                Object mapped;
                return map.TryGetValue(uo, out mapped) ? mapped : uo;
            }
            if (value is string || type.IsPrimitive || type.IsEnum || type.IsValueType) return value;
            var element = Serialization.ElementType(type);
            if (element != null)
            {
                var items = ((IEnumerable)value).Cast<object>().Select(v => CopyValue(v, element, map, depth + 1)).ToList();
                if (type.IsArray)
                {
                    var array = Array.CreateInstance(element, items.Count);
                    for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
                    return array;
                }
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in items) list.Add(item);
                return list;
            }
            if (depth > 10) return null;
            var copy = Activator.CreateInstance(value.GetType(), true);
            foreach (var f in Serialization.Fields(value.GetType()))
                f.SetValue(copy, CopyValue(f.GetValue(value), f.FieldType, map, depth + 1));
            return copy;
        }
    }
}
