using System;
using System.IO;
using Dramevio.GameEntity;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Dramevio.Tests
{
    /// <summary>
    /// Gives each test an empty world (no objects, active or not, and no assets) and its own data
    /// folder, as a fresh start of the player would.
    /// </summary>
    public abstract class World : IDisposable
    {
        protected readonly string DataPath;

        protected World()
        {
            Clear();
            DataPath = Path.Combine(Path.GetTempPath(), "dramevio-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataPath);
            Application.persistentDataPath = DataPath;
        }

        public virtual void Dispose()
        {
            Clear();
        }

        protected static void Clear()
        {
            foreach (var o in Resources.FindObjectsOfTypeAll<UnityEngine.Object>())
                if (!(o is Component)) UnityEngine.Object.DestroyImmediate(o, true);
            EngineLoop.Step(0f);
        }

        protected static void Frames(int count, float deltaTime = 0.1f)
        {
            for (int i = 0; i < count; i++) EngineLoop.Step(deltaTime);
        }

        /// <summary>The lesson scene's main camera, looking straight down on the floor from the height given.</summary>
        protected static Camera MainCamera(float height)
        {
            var go = new GameObject("camera") { tag = "MainCamera" };
            go.transform.position = new Vector3(0, height, 0);
            go.transform.rotation = Quaternion.Euler(90, 0, 0);
            return go.AddComponent<Camera>();
        }

        /// <summary>
        /// A scene object of a lesson as its prefab leaves it, not yet awake: a behaviour with no states, and a
        /// box collider of the size given unless it is zero.
        /// </summary>
        protected static GameObjectBehaviour SceneObject(string name, Vector3 position, Vector3 size, out BoxCollider box)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            go.transform.position = position;
            var behaviour = go.AddComponent<GameObjectBehaviour>();
            behaviour.objectStates = new string[0];
            behaviour.StateControllers = new GameObjectStateController[0];
            box = size == Vector3.zero ? null : go.AddComponent<BoxCollider>();
            if (box != null) box.size = size;
            return behaviour;
        }
    }
}
