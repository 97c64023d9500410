// Stand-in for Unity's SystemInfo: facts about this machine, with the graphics facts Unity reports when it
// runs without a graphics device.
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static partial class SystemInfo
    {
        private static string _deviceUniqueIdentifier;

        /// <summary>A hash of the machine id (or the machine name), the same on every run on this machine.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (_deviceUniqueIdentifier == null)
                {
                    var source = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
                    _deviceUniqueIdentifier = string.Concat(SHA1.HashData(Encoding.UTF8.GetBytes(source)).Select(b => b.ToString("x2")));
                }
                return _deviceUniqueIdentifier;
            }
        }

        public static string deviceModel { get { return Environment.MachineName; } }
        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
        public static string processorType { get { return RuntimeInformation.ProcessArchitecture.ToString(); } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
        public static string graphicsDeviceName { get { return "Null Device"; } }
        public static string graphicsDeviceVersion { get { return "NULL 1.0 [1.0]"; } }
        public static int graphicsMemorySize { get { return 0; } }
        public static bool graphicsMultiThreaded { get { return false; } }
        public static int maxTextureSize { get { return 16384; } }
        public static bool supports3DTextures { get { return false; } }
        public static int supportedRenderTargetCount { get { return 1; } }
    }
}
