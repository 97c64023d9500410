/*
 * Holds a single static read-only flag named consoleEnabled.
 */
using UnityEngine;

namespace LunarConsolePlugin
{
    public static class LunarConsoleSettings
    {
        static LunarConsoleSettings()
        {
        }

        public static readonly bool consoleEnabled;
    }
}
