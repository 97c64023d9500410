/*
 * Returns a fixed device name string whatever device runs it.
 */
using System;

namespace BePlayerUnityPlugin {
    public class DeviceInfo
    {
        public static String GetDeviceName
        {
            get
            {
                return "Not Windows Phone";
            }
        }
    }
}
