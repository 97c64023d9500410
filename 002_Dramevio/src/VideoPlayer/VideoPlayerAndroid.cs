/*
 * Drives a Java video player through a bridge class. Play asks the bridge for a player object, and
 * the other commands are forwarded to that object by method name. Two AndroidJavaProxy callbacks
 * carry events back: state codes go to OnStateChanged, and positions update Progress and the
 * subtitle shown from the SubtitlesModel. The player reference is dropped when playback reports
 * COMPLETE.
 */
using System;
using Dramevio.Core.Logging;
using UnityEngine;

namespace VideoPlayer
{
    public sealed class VideoPlayerAndroid : VideoPlayerNative
    {
        private AndroidJavaObject _javaPlayer;
        private AndroidJavaClass  _bridge;

        private void OnPositionChanged(int e)
        {
            // Positions arrive in milliseconds, so 2500 becomes 2.5 seconds for the cue lookup.
            Progress = e/1000f;
            
            if (_subtitles == null) return;
            
            SubtitleModel sub = _subtitles.GetActualSub(Progress);
            // Text is sent only when the active cue changes to a new non-null cue, not on every
            // position update.
            if (sub != _currentSub)
            {
                _currentSub = sub;
                if (sub != null)
                {
                    SetSubtitle(sub.text);
                }
            }
        }

        public override void Play(string videoUrlOrPath, SubtitlesModel subtitles)
        {
            base.Play(videoUrlOrPath, subtitles);

            // A new Java player is requested only when none is held. The reference is cleared only
            // on COMPLETE, so while a player exists this call sends it stop.
            if (_javaPlayer != null)
            {
                Stop();
            }
            else
            {
                if (_bridge == null)
                    _bridge = new AndroidJavaClass("com.dramevio.videoplayer.API");

                _javaPlayer =
                    _bridge.CallStatic<AndroidJavaObject>("playVideo", videoUrlOrPath,
                        new PlaybackStateCallback(this), new PositionCallback(this));
            }
        }

        public override void Stop()
        {
            // Commands are ignored while no Java player is held.
            if (_javaPlayer != null)
            {
                _javaPlayer.Call("stop");
            }
        }

        public override void Pause()
        {
            if (_javaPlayer != null)
            {
                _javaPlayer.Call("pause");
            }
        }

        public override void SetMenuEnabled(bool isEnabled)
        {
            if (_javaPlayer != null)
            {
                _javaPlayer.Call("setMenuEnabled", isEnabled);
            }
        }

        public override void SetSubtitle(string text)
        {
            if (_javaPlayer != null)
            {
                _javaPlayer.Call("setSubtitle", text);
            } 
        }

        public override void ClearSubtitle()
        {
            if (_javaPlayer != null)
            {
                _javaPlayer.Call("clearSubtitle");
            }
        }

        private class PlaybackStateCallback : AndroidJavaProxy
        {
            private VideoPlayerAndroid _instance;
            
            public PlaybackStateCallback(VideoPlayerAndroid inst)
                : base("com.dramevio.videoplayer.API$PlaybackStateChangedListener")
            {
                _instance = inst;
            }

            /// <summary>
            /// Java calls this proxy method by name, so the name must match the listener
            /// interface's method. The int code is cast to PlaybackState.
            /// </summary>
            private void playbackStateChanged(int stateCode)
            {
                var state = (PlaybackState)stateCode;
                _instance.OnStateChanged(state);

                if (state == PlaybackState.COMPLETE)
                {
                    // Clearing the reference makes the next Play request a fresh player and turns
                    // the forwarding calls into no-ops.
                    _instance._javaPlayer = null;
                }
            }
        }

        private class PositionCallback : AndroidJavaProxy
        {
            private VideoPlayerAndroid _instance;
            
            public PositionCallback(VideoPlayerAndroid inst)
                : base("com.dramevio.videoplayer.API$PositionChangedListener")
            {
                _instance = inst;
            }

            private void positionChanged(int position)
            {
                _instance.OnPositionChanged(position);
            }
        }
    }
}
