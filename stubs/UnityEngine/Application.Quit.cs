// Part of the Unity stand-in for Application: quitting and opening a URL. There is no player to close and
// no browser here, so Quit tells the scripts and whoever listens to `quitting` (the host), and OpenURL is
// written to the log.
using System.Linq;

namespace UnityEngine
{
    public static partial class Application
    {
        public static event System.Action quitting;

        public static void Quit()
        {
            foreach (var behaviour in Object.FindObjectsOfType<MonoBehaviour>().ToArray())
                EngineLoop.Send(behaviour, "OnApplicationQuit");
            if (quitting != null) quitting();
        }

        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL " + url);
        }
    }
}
