using UnityEngine;

namespace VideoPlayer
{
    /// <summary>
    /// A full-screen video player of the platform. Instance is the Android player on Android and the
    /// desktop player elsewhere. Play starts a video with its subtitles; the player reports each state
    /// change through OnPlaybackStateChanged, the last one being COMPLETE or ERROR.
    /// </summary>
    public abstract class VideoPlayerNative
    {
        public delegate void PlaybackStateChange(PlaybackState state);

        public event PlaybackStateChange OnPlaybackStateChanged;

        private static VideoPlayerNative _instance;

        protected SubtitlesModel _subtitles;
        protected SubtitleModel _currentSub;

        public static VideoPlayerNative Instance
        {
            get
            {
                if (_instance == null)
                {
                    if (Application.platform == RuntimePlatform.Android)
                    {
                        _instance = new VideoPlayerAndroid();
                    }
                    else
                    {
                        _instance = new VideoPlayerDesktop();
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// Seconds played of the current video.
        /// </summary>
        public float Progress { get; protected set; }

        /// <summary>
        /// Keeps the subtitles of the new video; the subclass starts the playback.
        /// </summary>
        public virtual void Play(string urlOrPath, SubtitlesModel subtitles)
        {
            _subtitles = subtitles;
            _currentSub = null;
            Progress = 0;
        }

        public abstract void Stop();

        public abstract void Pause();

        public abstract void SetMenuEnabled(bool isEnabled);

        public abstract void SetSubtitle(string text);

        public abstract void ClearSubtitle();

        protected void OnStateChanged(PlaybackState state)
        {
            if (OnPlaybackStateChanged != null)
            {
                OnPlaybackStateChanged(state);
            }
        }
    }
}
