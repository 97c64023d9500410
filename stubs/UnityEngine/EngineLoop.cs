// Stand-in for Unity's player loop. Unity calls the scripts' messages itself; here the host (or a test)
// calls EngineLoop.Step(deltaTime) once a frame, the one engine call that Unity does not have.
// Order within a frame: Start, Update, Invoke, coroutines, LateUpdate, end-of-frame coroutines, Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static readonly List<Object> DestroyQueue = new List<Object>();
        private static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        private static readonly List<Timed> Timers = new List<Timed>();
        private static readonly Dictionary<string, MethodInfo> MethodCache = new Dictionary<string, MethodInfo>();
        private static bool _inEndOfFrame;

        private class Timed
        {
            public float At;
            public float Repeat;
            public MonoBehaviour Owner;
            public string Method;
            public System.Action Callback;
        }

        /// <summary>Runs one frame of deltaTime seconds.</summary>
        public static void Step(float deltaTime)
        {
            Time.Advance(deltaTime);
            // One snapshot serves the frame: what is made during it gets its Start next frame and
            // so has no Update or LateUpdate before then.
            var behaviours = Object.Live.OfType<Behaviour>().Where(b => !b.Destroyed).ToArray();
            foreach (var c in behaviours.Where(b => !b.StartCalled && b.Awoken && b.isActiveAndEnabled).ToArray())
            {
                if (c.Destroyed || c.StartCalled || !c.isActiveAndEnabled) continue;
                c.StartCalled = true;
                Send(c, "Start");
            }
            // Step never sends FixedUpdate in this stub. Unity calls it on a fixed timestep, which
            // can run several times or not at all in one frame.
            foreach (var c in behaviours)
                if (c.StartCalled && !c.Destroyed && c.isActiveAndEnabled) Send(c, "Update");
            RunTimers();
            foreach (var co in Coroutines.ToArray())
                if (!co.Done && co.Ready(false)) Advance(co);
            foreach (var c in behaviours)
                if (c.StartCalled && !c.Destroyed && c.isActiveAndEnabled) Send(c, "LateUpdate");
            _inEndOfFrame = true;
            foreach (var co in Coroutines.ToArray())
                if (!co.Done && co.Ready(true)) Advance(co);
            _inEndOfFrame = false;
            FlushDestroyed();
        }

        internal static void FlushDestroyed()
        {
            while (DestroyQueue.Count > 0)
            {
                var queue = DestroyQueue.ToArray();
                DestroyQueue.Clear();
                foreach (var o in queue) if (!o.Destroyed) o.DestroyNow();
            }
        }

        internal static void Awaken(Component c)
        {
            if (!c.Awoken)
            {
                c.Awoken = true;
                Send(c, "Awake");
            }
            var b = c as Behaviour;
            if (b != null && b.enabled && !c.Destroyed && c.gameObject.activeInHierarchy && !b.EnableSent)
            {
                b.EnableSent = true;
                Send(c, "OnEnable");
            }
        }

        internal static void ActivationChanged(GameObject go, bool nowActive)
        {
            var all = new List<GameObject>();
            Collect(go, all);
            foreach (var g in all)
            {
                foreach (var c in g.Components.ToArray())
                {
                    if (c.Destroyed) continue;
                    if (nowActive)
                    {
                        if (g.activeInHierarchy) Awaken(c);
                    }
                    else
                    {
                        var b = c as Behaviour;
                        if (b != null && b.EnableSent)
                        {
                            b.EnableSent = false;
                            Send(c, "OnDisable");
                        }
                        var mb = c as MonoBehaviour;
                        if (mb != null) StopCoroutines(mb, x => true);
                    }
                }
            }
        }

        private static void Collect(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (var child in go.transform.Children.ToArray())
                if (child.gameObject.activeSelf) Collect(child.gameObject, all);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.gameObject == null || !b.gameObject.activeInHierarchy || b.Destroyed) return;
            if (b.enabled) Awaken(b);
            else if (b.EnableSent)
            {
                b.EnableSent = false;
                Send(b, "OnDisable");
            }
        }

        internal static void DestroyComponent(Component c, bool wasActive)
        {
            if (c.Destroyed) return;
            var b = c as Behaviour;
            if (b != null && b.EnableSent)
            {
                b.EnableSent = false;
                Send(c, "OnDisable");
            }
            if (c.Awoken) Send(c, "OnDestroy");
            var mb = c as MonoBehaviour;
            if (mb != null)
            {
                StopCoroutines(mb, x => true);
                CancelInvoke(mb, null);
            }
            c.gameObject.Components.Remove(c);
            c.MarkDestroyed();
        }

        /// <summary>Sends an engine message to one component, finding the method at any access level.</summary>
        internal static void Send(Object target, string message)
        {
            var method = FindMethod(target.GetType(), message, 0);
            if (method == null) return;
            Invoke(target, method, null);
        }

        internal static bool SendMessage(MonoBehaviour target, string message, object value)
        {
            var method = FindMethod(target.GetType(), message, 1) ?? FindMethod(target.GetType(), message, 0);
            if (method == null) return false;
            Invoke(target, method, method.GetParameters().Length == 0 ? null : new[] { value });
            return true;
        }

        private static void Invoke(object target, MethodInfo method, object[] args)
        {
            try
            {
                var result = method.Invoke(target, args);
                var routine = result as IEnumerator;
                var mb = target as MonoBehaviour;
                if (routine != null && mb != null && method.Name == "Start") StartCoroutine(mb, routine, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        internal static MethodInfo FindMethod(Type type, string name, int parameters = -1)
        {
            var key = type.AssemblyQualifiedName + ":" + name + ":" + parameters;
            MethodInfo found;
            if (MethodCache.TryGetValue(key, out found)) return found;
            for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && (parameters < 0 || m.GetParameters().Length == parameters) && !m.IsGenericMethodDefinition);
                if (found != null) break;
            }
            MethodCache[key] = found;
            return found;
        }

        internal static void Delay(float seconds, System.Action callback)
        {
            Timers.Add(new Timed { At = Time.time + seconds, Repeat = -1f, Callback = callback });
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            Timers.Add(new Timed { At = Time.time + time, Repeat = repeat, Owner = owner, Method = method });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            Timers.RemoveAll(t => t.Owner == (object)owner && (method == null || t.Method == method));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return Timers.Any(t => t.Owner == (object)owner && (method == null || t.Method == method));
        }

        private static void RunTimers()
        {
            foreach (var t in Timers.ToArray())
            {
                if (t.At > Time.time + 1e-5f || !Timers.Contains(t)) continue;
                if (t.Repeat > 0f) t.At += t.Repeat;
                else Timers.Remove(t);
                if (t.Callback != null) t.Callback();
                else if (t.Owner && t.Owner.isActiveAndEnabled) Send(t.Owner, t.Method);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var co = new Coroutine(owner, routine, methodName);
            Coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (var co in Coroutines.Where(c => c.Owner == (object)owner && match(c)).ToArray())
            {
                co.Stopped = true;
                Coroutines.Remove(co);
            }
        }

        private static void Advance(Coroutine co)
        {
            while (!co.Done && !co.Stopped)
            {
                bool more;
                try
                {
                    more = co.Routine.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    more = false;
                }
                if (co.Stopped) return;
                if (!more)
                {
                    Finish(co);
                    return;
                }
                var y = co.Routine.Current;
                var nested = y as IEnumerator;
                var other = y as Coroutine;
                if (nested != null)
                {
                    other = StartCoroutine(co.Owner, nested, null);
                }
                if (other != null)
                {
                    if (other.Done) continue;
                    other.Waiters.Add(co);
                    co.Wait = other;
                    return;
                }
                co.Wait = y;
                co.ResumeFrame = Time.frameCount + 1;
                co.ResumeTime = y is WaitForSeconds ? Time.time + ((WaitForSeconds)y).Seconds - 1e-5f : 0f;
                co.EndOfFrameFrame = y is WaitForEndOfFrame && !_inEndOfFrame ? Time.frameCount : Time.frameCount + 1;
                return;
            }
        }

        private static void Finish(Coroutine co)
        {
            co.Done = true;
            Coroutines.Remove(co);
            foreach (var waiter in co.Waiters.ToArray())
            {
                waiter.Wait = null;
                Advance(waiter);
            }
        }
    }
}
