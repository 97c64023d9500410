// Part of the AudioSource stand-in: the effect bypass flags, kept as set (there are no effects to bypass).
namespace UnityEngine
{
    public partial class AudioSource
    {
        public bool bypassEffects { get; set; }
        public bool bypassListenerEffects { get; set; }
        public bool bypassReverbZones { get; set; }
    }
}
