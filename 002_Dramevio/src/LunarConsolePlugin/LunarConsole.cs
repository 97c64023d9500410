/*
 * Holds console settings set in the Unity inspector: a log capacity and a trim count, each limited
 * to 128 through 65536, and the gesture that opens the console, along with static callbacks for
 * opening and closing.
 */
using System;
using UnityEngine;

namespace LunarConsolePlugin
{
    public class LunarConsole : MonoBehaviour
    {
        [Range(128, 65536), Tooltip("Logs will be trimmed to the capacity")]
        public int capacity = 4096;
        [Range(128, 65536), Tooltip("How many logs will be trimmed when console overflows")]
        public int trim = 512;
        [Tooltip("Gesture type to open the console")]
        public Gesture gesture = Gesture.SwipeDown;

        public static void Show()
        {
        }

        public static void Hide()
        {
        }

        public static void Clear()
        {
        }

        public static Action onConsoleOpened { get; set; }
        public static Action onConsoleClosed { get; set; }
    }
}
