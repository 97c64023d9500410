// Stand-in for Unity's Input (keys only; the game reads the back key). The host delivers a key press with
// Input.Press, and GetKeyDown reports it during the next frame, as the device would.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly Dictionary<KeyCode, int> Pressed = new Dictionary<KeyCode, int>();

        /// <summary>Presses a key: it is down during the next frame.</summary>
        public static void Press(KeyCode key)
        {
            Pressed[key] = Time.frameCount + 1;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            int frame;
            return Pressed.TryGetValue(key, out frame) && frame == Time.frameCount;
        }

        public static bool GetKey(KeyCode key)
        {
            return GetKeyDown(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            int frame;
            return Pressed.TryGetValue(key, out frame) && frame == Time.frameCount - 1;
        }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Menu = 319
    }
}
