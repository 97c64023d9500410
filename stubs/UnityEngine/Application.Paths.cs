// Part of the Application stand-in: the player's data folder (here the folder the program runs from) and the
// StreamingAssets folder inside it, as a Unity player lays them out.
using System;
using System.IO;

namespace UnityEngine
{
    public static partial class Application
    {
        public static string dataPath
        {
            get { return AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar); }
        }

        public static string streamingAssetsPath
        {
            get { return dataPath + "/StreamingAssets"; }
        }
    }
}
