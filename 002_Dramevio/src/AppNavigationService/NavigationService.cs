/*
 * Keeps one Entry (scene name, context, back flag) for the current scene and a stack of entries
 * for the scenes left behind. Navigate, GoBack and ReloadCurrentScene each build or pick an entry
 * and hand a Go coroutine to Run. Go lets the leaving scene save its state, pushes the current
 * entry only on a forward move, loads the target in Single mode and then calls Enter. Enter binds
 * the context and runs the scene's OnStart and OnNavigatedTo. StartWith takes in a scene that is
 * already open, with no load and no history.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace AppNavigationService
{
    /// <summary>
    /// Moves between the app's scenes. Each scene class names its Unity scene in a static
    /// UnitySceneName. Navigate replaces the open scenes and remembers the one left, GoBack returns
    /// to it with its saved context, and scenes loaded additively belong to the current one. A new
    /// navigation stops one that is still running. The back key reaches the current scene.
    /// </summary>
    public class NavigationService : UnitySingleton<NavigationService>
    {
        /// <summary>
        /// One history record. Its Context object travels with it, so the state a scene saved there
        /// is back when GoBack or ReloadCurrentScene reuses the entry.
        /// </summary>
        private class Entry
        {
            public string SceneName;
            public NavigationContext Context;
            public bool GoBackAvailable;
        }

        /// <summary>
        /// Entries of scenes left by forward navigations, most recent on top.
        /// </summary>
        private readonly Stack<Entry> _history = new Stack<Entry>();
        /// <summary>
        /// Additive scenes of the current scene. Go clears this list because the Single-mode load
        /// unloads them.
        /// </summary>
        private readonly List<ApplicationScene> _loadedScenes = new List<ApplicationScene>();
        private Entry _current;
        /// <summary>
        /// The navigation coroutine started last, kept so that Run can stop it.
        /// </summary>
        private Coroutine _navigation;

        public ApplicationScene CurrentScene { get; private set; }

        public bool IsNavigating { get; private set; }

        public bool CanGoBack
        {
            // Going back needs a remembered entry and a current entry that allows it; for example,
            // after Navigate<T>(false), this is false even with history.
            get { return _history.Count > 0 && _current != null && _current.GoBackAvailable; }
        }

        protected override void OnAwake()
        {
            DontDestroyOnLoad(gameObject);
        }

        private void Update()
        {
            // CurrentScene is null while Go loads, so the key does nothing between leaving one
            // scene and entering the next.
            if (Input.GetKeyDown(KeyCode.Escape) && CurrentScene)
            {
                CurrentScene.OnBackKeyPress();
            }
        }

        public void Navigate<T>(bool goBackAvailable = true, Dictionary<Type, object> parameters = null) where T : ApplicationScene
        {
            // Each Navigate gets a fresh context from the parameters, so nothing saved on an
            // earlier visit to the same scene carries over.
            var entry = new Entry { SceneName = SceneNameOf(typeof(T)), Context = new NavigationContext(parameters), GoBackAvailable = goBackAvailable };
            Run(Go(entry, true));
        }

        public void GoBack(bool goBackAvailable = true)
        {
            if (_history.Count == 0)
            {
                return;
            }
            // The popped entry keeps the context it was left with, including State and States;
            // only its back flag is overwritten.
            var entry = _history.Pop();
            entry.GoBackAvailable = goBackAvailable;
            // remember is false, so the scene being left is not pushed and back steps down the
            // stack.
            Run(Go(entry, false));
        }

        /// <summary>
        /// Loads the current scene again with the same context, so its parameters and saved state
        /// survive.
        /// </summary>
        public void ReloadCurrentScene()
        {
            if (_current != null)
            {
                // Go assigns this same entry back to _current and pushes nothing.
                Run(Go(_current, false));
            }
        }

        public IEnumerator LoadSceneAdditiveAsync<T>(bool flag = false) where T : ApplicationScene
        {
            var sceneName = SceneNameOf(typeof(T));
            // Runs as the caller's coroutine, not through Run, so a later navigation does not stop
            // it. The scene shares the current entry's context, or gets an empty one before any
            // navigation.
            yield return SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
            var scene = FindScene(sceneName) as T;
            scene.Context = _current != null ? _current.Context : new NavigationContext(null);
            _loadedScenes.Add(scene);
            yield return scene.StartCoroutine(scene.OnStart());
            yield return scene.StartCoroutine(scene.OnNavigatedTo(scene.Context));
        }

        public T GetLoadedScene<T>() where T : ApplicationScene
        {
            // The predicate uses Unity's object truth, so an entry whose object was destroyed is
            // skipped.
            return _loadedScenes.OfType<T>().FirstOrDefault(scene => scene);
        }

        internal bool Handles(ApplicationScene scene)
        {
            // Lets ApplicationScene.Start tell a scene the service entered or loaded from one
            // Unity opened on its own.
            return scene == CurrentScene || _loadedScenes.Contains(scene);
        }

        /// <summary>
        /// Takes the scene Unity opened first as the current one.
        /// </summary>
        internal void StartWith(ApplicationScene scene)
        {
            // Nothing is pushed, so CanGoBack stays false until a Navigate.
            _current = new Entry { SceneName = scene.gameObject.scene.name, Context = new NavigationContext(null), GoBackAvailable = true };
            Run(Enter(scene, _current));
        }

        private void Run(IEnumerator navigation)
        {
            if (_navigation != null)
            {
                // Only one navigation runs at a time: starting another stops the previous
                // coroutine at its current yield.
                StopCoroutine(_navigation);
            }
            _navigation = StartCoroutine(navigation);
        }

        private IEnumerator Go(Entry target, bool remember)
        {
            IsNavigating = true;
            var leaving = CurrentScene;
            if (leaving)
            {
                // The leaving scene saves into the context of its own entry before that entry is
                // pushed, so GoBack finds the state there.
                yield return leaving.StartCoroutine(leaving.OnNavigatedFrom(_current.Context));
            }
            if (remember && _current != null)
            {
                _history.Push(_current);
            }
            _current = target;
            // Cleared before the load destroys the objects they point to.
            CurrentScene = null;
            _loadedScenes.Clear();
            yield return SceneManager.LoadSceneAsync(target.SceneName, LoadSceneMode.Single);
            yield return StartCoroutine(Enter(FindScene(target.SceneName), target));
        }

        private IEnumerator Enter(ApplicationScene scene, Entry entry)
        {
            IsNavigating = true;
            // Set before OnStart so the scene can read its parameters and saved state from the
            // start.
            scene.Context = entry.Context;
            CurrentScene = scene;
            // The system overlay is loaded once and kept across scenes.
            if (SystemUIScene.Instance == null)
            {
                yield return StartCoroutine(SystemUIScene.CreateInstance());
            }
            yield return scene.StartCoroutine(scene.OnStart());
            yield return scene.StartCoroutine(scene.OnNavigatedTo(entry.Context));
            IsNavigating = false;
        }

        private static ApplicationScene FindScene(string sceneName)
        {
            // First throws when no root object of the scene carries an ApplicationScene.
            return SceneManager.GetSceneByName(sceneName).GetRootGameObjects()
                .Select(root => root.GetComponent<ApplicationScene>())
                .First(scene => scene != null);
        }

        private static string SceneNameOf(Type sceneType)
        {
            // Each scene type must declare a public static UnitySceneName property; it is read by
            // reflection.
            return (string)sceneType.GetProperty("UnitySceneName", BindingFlags.Public | BindingFlags.Static).GetValue(null, null);
        }
    }
}
