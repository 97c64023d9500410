// Part of the Unity stand-in: which scene a GameObject belongs to.
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed partial class GameObject
    {
        internal int SceneHandle = SceneManager.ActiveHandle;

        public Scene scene
        {
            get
            {
                var root = transform.root.gameObject;
                return new Scene(root.DontDestroy ? SceneManager.DontDestroyHandle : root.SceneHandle);
            }
        }
    }
}
