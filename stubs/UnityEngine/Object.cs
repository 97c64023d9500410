// Stand-in for Unity's UnityEngine.Object: the base of every engine object, with Unity's "fake null"
// (a destroyed object compares equal to null and tests false), deferred Destroy and Instantiate.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class Object
    {
        private static int _nextId = 1;
        internal static readonly List<Object> Live = new List<Object>();

        private readonly int _instanceId;
        private string _name;
        internal bool Destroyed;
        internal bool PendingDestroy;

        public Object()
        {
            _instanceId = _nextId++;
            Live.Add(this);
        }

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// These flags are only stored, and nothing in this stub reads them, whereas Unity uses
        /// them to hide objects or to keep them from being saved or unloaded.
        /// </summary>
        public HideFlags hideFlags { get; set; }

        public int GetInstanceID()
        {
            return _instanceId;
        }

        public override string ToString()
        {
            return (name ?? "") + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            var o = other as Object;
            if (o == null && other != null) return false;
            return this == o;
        }

        public override int GetHashCode()
        {
            return _instanceId;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.Destroyed;
            bool bNull = ReferenceEquals(b, null) || b.Destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !ReferenceEquals(o, null) && !o.Destroyed;
        }

        /// <summary>Marks the object; it goes away at the end of the current frame, as in Unity.</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (!obj) return;
            if (t > 0f)
            {
                EngineLoop.Delay(t, () => Destroy(obj));
                return;
            }
            if (obj.PendingDestroy) return;
            obj.PendingDestroy = true;
            EngineLoop.DestroyQueue.Add(obj);
        }

        /// <summary>
        /// This stub ignores allowDestroyingAssets and destroys any object, while Unity refuses to
        /// destroy an asset unless it is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false)
        {
            if (!obj) return;
            obj.DestroyNow();
        }

        internal virtual void DestroyNow()
        {
            Destroyed = true;
            Live.Remove(this);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
            // Here any object, even a child, marks its root, while Unity applies this only to a
            // root GameObject or a component on one and warns otherwise.
            if (go != null) go.transform.root.gameObject.DontDestroy = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            return FindObjectsOfType(type).FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            return Live.ToArray().Where(o => !o.Destroyed && type.IsInstanceOfType(o) && IsFindable(o)).ToArray();
        }

        private static bool IsFindable(Object o)
        {
            if (o is GameObject) return ((GameObject)o).activeInHierarchy;
            if (o is Component) return ((Component)o).gameObject.activeInHierarchy;
            return true;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Instantiate(original, parent, false);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            var copy = Instantiate(original);
            var go = copy as GameObject ?? (copy is Component ? ((Component)(Object)copy).gameObject : null);
            if (go != null) go.transform.SetParent(parent, worldPositionStays);
            return copy;
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var copy = Instantiate(original);
            var go = copy as GameObject ?? (copy is Component ? ((Component)(Object)copy).gameObject : null);
            if (go != null)
            {
                go.transform.position = position;
                go.transform.rotation = rotation;
            }
            return copy;
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            var copy = Instantiate(original, parent, false);
            var go = copy as GameObject ?? (copy is Component ? ((Component)(Object)copy).gameObject : null);
            if (go != null)
            {
                go.transform.position = position;
                go.transform.rotation = rotation;
            }
            return copy;
        }

        public static Object Instantiate(Object original)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            return Cloner.Clone(original);
        }
    }

    [Flags]
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2,
        DontSaveInEditor = 4,
        NotEditable = 8,
        DontSaveInBuild = 16,
        DontUnloadUnusedAsset = 32,
        DontSave = 52,
        HideAndDontSave = 61
    }
}
