// Stand-in for Unity's UnityEngine.SceneManagement.LoadSceneMode: whether a loaded scene replaces the open
// scenes or is added to them.
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }
}
