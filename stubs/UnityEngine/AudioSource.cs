// Stand-in for Unity's AudioSource: plays its clip without sound. The play position (time) advances with the
// frames, and playback ends at the clip's length unless the source loops; one-shot clips play alongside.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class AudioSource : Behaviour
    {
        private readonly List<float> _oneShotsLeft = new List<float>();
        private float _volume = 1f;
        private bool _playing;

        public AudioClip clip { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public float time { get; set; }

        public float volume
        {
            get { return _volume; }
            set { _volume = Mathf.Clamp01(value); }
        }

        public bool isPlaying
        {
            get { return _playing || _oneShotsLeft.Count > 0; }
        }

        /// <summary>Starts the clip from the beginning; without a clip nothing plays.</summary>
        public void Play()
        {
            time = 0f;
            _playing = clip != null;
        }

        public void PlayOneShot(AudioClip clip)
        {
            PlayOneShot(clip, 1f);
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null)
            {
                Debug.LogError("PlayOneShot was called with a null AudioClip.");
                return;
            }
            _oneShotsLeft.Add(clip.length);
        }

        /// <summary>Stops the clip and every one-shot.</summary>
        public void Stop()
        {
            _playing = false;
            time = 0f;
            _oneShotsLeft.Clear();
        }

        private void OnEnable()
        {
            if (playOnAwake && clip != null) Play();
        }

        private void OnDisable()
        {
            Stop();
        }

        private void Update()
        {
            float dt = Time.unscaledDeltaTime;
            for (int i = _oneShotsLeft.Count - 1; i >= 0; i--)
            {
                _oneShotsLeft[i] -= dt;
                if (_oneShotsLeft[i] <= 0f) _oneShotsLeft.RemoveAt(i);
            }
            if (!_playing) return;
            if (clip == null)
            {
                Stop();
                return;
            }
            time += dt;
            if (time < clip.length) return;
            if (loop && clip.length > 0f) time %= clip.length;
            else
            {
                _playing = false;
                time = 0f;
            }
        }
    }
}
