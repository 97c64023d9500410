// Stand-in for Unity's GameObject: a named holder of components in a Transform hierarchy, with active
// state and the lifecycle messages (Awake, OnEnable, OnDisable, OnDestroy) that Unity sends its components.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed partial class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        internal bool DontDestroy;
        private bool _activeSelf = true;
        private readonly Transform _transform;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, new Type[0])
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            tag = "Untagged";
            _transform = (Transform)AddComponentInternal(typeof(Transform), true);
            foreach (var type in components) AddComponent(type);
        }

        internal GameObject(string name, bool withTransform)
        {
            this.name = name;
            tag = "Untagged";
            _transform = (Transform)AddComponentInternal(typeof(Transform), false);
        }

        public Transform transform { get { return _transform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is kept here; Unity throws when a tag that is not defined in its tag list is
        /// set.
        /// </summary>
        public string tag { get; set; }
        /// <summary>
        /// Any value is kept here; Unity accepts only layers 0 to 31.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf { get { return _activeSelf; } }
        public bool isStatic { get; set; }

        public bool activeInHierarchy
        {
            get
            {
                if (Destroyed || !_activeSelf || Asset) return false;
                var parent = _transform == null ? null : _transform.parent;
                return parent == null || parent.gameObject.activeInHierarchy;
            }
        }

        public bool CompareTag(string value)
        {
            return tag == value;
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            bool was = activeInHierarchy;
            _activeSelf = value;
            if (was != activeInHierarchy) EngineLoop.ActivationChanged(this, !was);
        }

        internal void SetActiveSilently(bool value)
        {
            _activeSelf = value;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return AddComponentInternal(componentType, true);
        }

        internal Component AddComponentInternal(Type componentType, bool runLifecycle)
        {
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (t != null && GetComponent(t) == null) AddComponentInternal(t, runLifecycle);
            }
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.Attach(this);
            Components.Add(c);
            if (runLifecycle && activeInHierarchy) EngineLoop.Awaken(c);
            return c;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            return Existing(type) ?? Grow(type);
        }

        public Component GetComponent(string type)
        {
            return Components.FirstOrDefault(c => !c.Destroyed && c.GetType().Name == type);
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>()
        {
            return Components.Where(c => !c.Destroyed && c is T).Cast<T>().ToArray();
        }

        public Component[] GetComponents(Type type)
        {
            return Components.Where(c => !c.Destroyed && type.IsInstanceOfType(c)).ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            return GetComponentsInChildren(type, includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var result = new List<Component>();
            CollectInChildren(this, type, includeInactive, result);
            return result.ToArray();
        }

        private static void CollectInChildren(GameObject go, Type type, bool includeInactive, List<Component> result)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            result.AddRange(go.GetComponents(type));
            foreach (var child in go.transform.Children.ToArray())
                if (child) CollectInChildren(child.gameObject, type, includeInactive, result);
        }

        public T GetComponentInParent<T>()
        {
            return (T)(object)GetComponentInParent(typeof(T));
        }

        /// <summary>
        /// Inactive objects along the way are searched here too; Unity's overload without
        /// includeInactive finds components on active objects only.
        /// </summary>
        public Component GetComponentInParent(Type type)
        {
            for (var t = _transform; t != null; t = t.parent)
            {
                var c = t.gameObject.Existing(type);
                if (c != null) return c;
            }
            return Grow(type);
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            for (var t = _transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) result.AddRange(t.gameObject.GetComponents<T>());
            return result.ToArray();
        }

        /// <summary>
        /// Inactive objects receive the call here; Unity sends no messages to an inactive object.
        /// </summary>
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool found = false;
            foreach (var c in Components.ToArray())
            {
                if (c is MonoBehaviour && !c.Destroyed)
                    found |= EngineLoop.SendMessage((MonoBehaviour)c, methodName, value);
            }
            if (!found && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        /// <summary>
        /// The options argument is ignored, so a message with no receiver anywhere is never logged
        /// here, unlike Unity with RequireReceiver.
        /// </summary>
        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
            foreach (var child in _transform.Children.ToArray())
                if (child && child.gameObject.activeInHierarchy) child.gameObject.BroadcastMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                var parts = name.Trim('/').Split('/');
                foreach (var root in Live.OfType<GameObject>().Where(g => g.activeInHierarchy && g.transform.parent == null && g.name == parts[0]).ToArray())
                {
                    var t = root.transform.Find(string.Join("/", parts.Skip(1).ToArray()));
                    if (parts.Length == 1) return root;
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return Live.OfType<GameObject>().FirstOrDefault(g => !g.Destroyed && g.activeInHierarchy && g.name == name);
        }

        public static GameObject FindWithTag(string tag)
        {
            return FindGameObjectsWithTag(tag).FirstOrDefault();
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return FindWithTag(tag);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Live.OfType<GameObject>().Where(g => !g.Destroyed && g.activeInHierarchy && g.tag == tag).ToArray();
        }

        internal override void DestroyNow()
        {
            if (Destroyed) return;
            foreach (var child in _transform.Children.ToArray()) child.gameObject.DestroyNow();
            bool wasActive = activeInHierarchy;
            foreach (var c in Components.ToArray()) EngineLoop.DestroyComponent(c, wasActive);
            if (_transform.parent != null) _transform.parent.Children.Remove(_transform);
            base.DestroyNow();
        }
    }

    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }
}
