// Stand-in for Unity's Microphone: no recording device is attached here, so the device list is empty.
namespace UnityEngine
{
    public static partial class Microphone
    {
        public static string[] devices { get { return new string[0]; } }
    }
}
