// Part of the AudioClip stand-in: unloading the sample data, as a clip whose audio is no longer needed does.
namespace UnityEngine
{
    public partial class AudioClip
    {
        public bool UnloadAudioData()
        {
            Data = new float[0];
            return true;
        }
    }
}
