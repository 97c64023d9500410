using System.IO;
using Dramevio.Common.DataManagment.Receivers;
using Dramevio.Hospitality.Common.VideoServices;
using Dramevio.Hospitality.Lessons;
using VideoPlayer;

namespace Game.Scenario.Tasks
{
    /// <summary>
    /// Plays one video of the gallery, with its subtitles, on the platform's player: the cached file
    /// when VideoLoader downloaded it, the stream otherwise. It ends when the player completes or
    /// fails, and reports which through OnVideoPlayFinished. VideoLoader fills video and subtitles.
    /// </summary>
    public class VideoPlayMinigame : Minigame
    {
        public delegate void VideoPlayFinished(VideoPlayMinigame sender, bool isSuccess);

        public event VideoPlayFinished OnVideoPlayFinished;

        public string videoKey;
        public VideoDataResponse.VideoData video;
        public SubtitlesModel subtitles;

        protected override void OnMinigameStart()
        {
            // VideoLoader sets CacheUrl even when the file was not downloaded, so the file is checked.
            string source = !string.IsNullOrEmpty(video.CacheUrl) && File.Exists(video.CacheUrl)
                ? video.CacheUrl
                : VideoResourceReceiver.GetVideoWebUrl(video.url);

            VideoPlayerNative.Instance.OnPlaybackStateChanged += Player_OnStateChanged;
            VideoPlayerNative.Instance.Play(source, subtitles);
        }

        public override void OnDebugFinishRight()
        {
            VideoPlayerNative.Instance.Stop();
            Finish(true);
        }

        public override void OnDebugFinishWrong()
        {
            VideoPlayerNative.Instance.Stop();
            Finish(false);
        }

        private void Player_OnStateChanged(PlaybackState state)
        {
            if (state == PlaybackState.COMPLETE || state == PlaybackState.ERROR)
            {
                Finish(state == PlaybackState.COMPLETE);
            }
        }

        private void Finish(bool isSuccess)
        {
            if (!IsRunning)
            {
                return;
            }

            VideoPlayerNative.Instance.OnPlaybackStateChanged -= Player_OnStateChanged;
            Stop();
            if (OnVideoPlayFinished != null)
            {
                OnVideoPlayFinished(this, isSuccess);
            }
        }
    }
}
