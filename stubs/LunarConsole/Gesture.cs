// Stand-in for the Lunar Console plug-in's Gesture: the gesture that opens the console (the plug-in's
// native part, which watches for it, is not here).
namespace LunarConsolePlugin
{
    public enum Gesture
    {
        None,
        SwipeDown
    }
}
