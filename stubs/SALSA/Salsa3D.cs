// Stand-in for the SALSA lip-sync asset's Salsa3D component. It moves a face's mouth along with an audio
// clip; here there is no face to move, so it only keeps the clip it is given.
using UnityEngine;

namespace CrazyMinnow.SALSA
{
    public class Salsa3D : MonoBehaviour
    {
        public AudioClip audioClip;

        public void SetAudioClip(AudioClip clip)
        {
            audioClip = clip;
        }

        public void Play()
        {
        }

        public void Stop()
        {
        }
    }
}
