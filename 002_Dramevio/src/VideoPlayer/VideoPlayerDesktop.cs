using UnityEngine;

namespace VideoPlayer
{
    /// <summary>
    /// The player where there is no native one (every platform but Android): it shows nothing and
    /// reports at once that the video started and completed.
    /// </summary>
    public sealed class VideoPlayerDesktop : VideoPlayerNative
    {
        public override void Play(string urlOrPath, SubtitlesModel subtitles)
        {
            base.Play(urlOrPath, subtitles);
            Debug.Log("No video player on this platform; skipping " + urlOrPath);
            OnStateChanged(PlaybackState.PLAYING);
            OnStateChanged(PlaybackState.COMPLETE);
        }

        public override void Stop()
        {
        }

        public override void Pause()
        {
        }

        public override void SetMenuEnabled(bool isEnabled)
        {
        }

        public override void SetSubtitle(string text)
        {
        }

        public override void ClearSubtitle()
        {
        }
    }
}
