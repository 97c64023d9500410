// Stand-in for Unity's Canvas: the root of a Unity UI; it keeps the camera it is drawn for. Nothing is drawn.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
    }
}
