// Stand-in for Unity's SceneManager. There are no scene files: the host registers each scene name with
// the component class that is its root, and loading a scene makes one root GameObject carrying that
// component, as Unity's serializer would leave it (see SceneBuilder).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        internal readonly int Handle;

        internal Scene(int handle)
        {
            Handle = handle;
        }

        public string name { get { return SceneManager.NameOf(Handle); } }
        public bool isLoaded { get { return SceneManager.IsLoaded(Handle); } }
        public int buildIndex { get { return SceneManager.BuildIndexOf(Handle); } }

        public bool IsValid()
        {
            return Handle != 0;
        }

        public GameObject[] GetRootGameObjects()
        {
            var handle = Handle;
            return Object.FindObjectsOfType<GameObject>().Where(g => g.transform.parent == null && g.SceneHandle == handle).ToArray();
        }

        public static bool operator ==(Scene a, Scene b) { return a.Handle == b.Handle; }
        public static bool operator !=(Scene a, Scene b) { return a.Handle != b.Handle; }
        public override bool Equals(object other) { return other is Scene && ((Scene)other).Handle == Handle; }
        public override int GetHashCode() { return Handle; }
    }

    public static class SceneManager
    {
        private static readonly List<KeyValuePair<string, Type>> Registered = new List<KeyValuePair<string, Type>>();
        private static readonly Dictionary<int, string> Loaded = new Dictionary<int, string>();
        private static int _nextHandle = 2;
        internal const int DontDestroyHandle = -1;
        internal static int ActiveHandle = 1;

        static SceneManager()
        {
            Loaded[1] = "Untitled";
        }

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>Tells the stand-in which component class is the root of a scene (the host does it once).</summary>
        public static void RegisterScene(string sceneName, Type rootComponent)
        {
            Registered.RemoveAll(p => p.Key == sceneName);
            Registered.Add(new KeyValuePair<string, Type>(sceneName, rootComponent));
        }

        internal static HashSet<Type> SceneClasses()
        {
            return new HashSet<Type>(Registered.Select(p => p.Value));
        }

        public static int sceneCount { get { return Loaded.Count; } }

        public static Scene GetActiveScene()
        {
            return new Scene(ActiveHandle);
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (!Loaded.ContainsKey(scene.Handle)) return false;
            ActiveHandle = scene.Handle;
            return true;
        }

        public static Scene GetSceneAt(int index)
        {
            return new Scene(Loaded.Keys.ElementAt(index));
        }

        public static Scene GetSceneByName(string name)
        {
            return new Scene(Loaded.Where(p => p.Value == name).Select(p => p.Key).FirstOrDefault());
        }

        internal static string NameOf(int handle)
        {
            if (handle == DontDestroyHandle) return "DontDestroyOnLoad";
            string name;
            return Loaded.TryGetValue(handle, out name) ? name : null;
        }

        internal static bool IsLoaded(int handle)
        {
            return Loaded.ContainsKey(handle);
        }

        /// <summary>
        /// Registration order stands in for the build settings order, so a name that was never
        /// registered gives -1.
        /// </summary>
        internal static int BuildIndexOf(int handle)
        {
            var name = NameOf(handle);
            return Registered.FindIndex(p => p.Key == name);
        }

        /// <summary>
        /// This builds the scene and raises sceneLoaded before returning, whereas Unity's LoadScene
        /// finishes loading on the next frame.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var type = Registered.Where(p => p.Key == sceneName).Select(p => p.Value).FirstOrDefault();
            if (type == null)
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been registered.");
                return;
            }
            if (mode == LoadSceneMode.Single)
            {
                foreach (var go in Roots().ToArray())
                    if (!go.DontDestroy) Object.DestroyImmediate(go);
                Loaded.Clear();
            }
            int handle = _nextHandle++;
            Loaded[handle] = sceneName;
            if (mode == LoadSceneMode.Single) ActiveHandle = handle;
            SceneBuilder.Build(sceneName, type, handle);
            if (sceneLoaded != null) sceneLoaded(new Scene(handle), mode);
        }

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            LoadScene(Registered[sceneBuildIndex].Key, mode);
        }

        /// <summary>The scene is made on the next frame, and the operation is done then.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var op = new AsyncOperation();
            EngineLoop.Delay(0f, () =>
            {
                LoadScene(sceneName, mode);
                op.isDone = true;
            });
            return op;
        }

        /// <summary>
        /// This unloads at once and returns an operation that is already done, unlike Unity, which
        /// unloads over later frames. This stub also has no sceneUnloaded event.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            var scene = GetSceneByName(sceneName);
            foreach (var go in scene.GetRootGameObjects()) Object.Destroy(go);
            Loaded.Remove(scene.Handle);
            return new AsyncOperation { isDone = true };
        }

        private static IEnumerable<GameObject> Roots()
        {
            return Object.Live.OfType<GameObject>().Where(g => !g.Destroyed && g.transform.parent == null);
        }
    }
}
