/*
 * Plays a two-track playlist on AudioManager's music channel and samples the source volume as it
 * rises to 0.5 and fades again. OnTrackFinishPlaying records each clip name as the channel moves
 * to the second track and then stops after the last.
 */
using System.Collections.Generic;
using Dramevio.Core;
using Dramevio.Core.Audio;
using UnityEngine;
using Xunit;

namespace Dramevio.Tests
{
    public class AudioTests : World
    {
        [Fact]
        public void MusicFadesInAndOutAndThePlaylistMovesOnToItsEnd()
        {
            var audio = new GameObject("audio").AddComponent<AudioManager>();
            audio.Init(new AppSettings.UserLocalSettings());
            var music = audio.MusicChannel;
            var finished = new List<string>();
            music.OnTrackFinishPlaying = track => finished.Add(track.clip.name);
            // 44100 * 5 samples at 44100 Hz mono make each clip five seconds long.
            var first = AudioClip.Create("first", 44100 * 5, 1, 44100, false);
            var second = AudioClip.Create("second", 44100 * 5, 1, 44100, false);

            music.Play(new PlayList(new List<TrackInfo> { new TrackInfo { clip = first }, new TrackInfo { clip = second } }));
            Frames(10);
            Assert.True(music.Source.isPlaying);
            Assert.InRange(music.Source.volume, 0.2f, 0.3f);
            Frames(15);
            Assert.Equal(0.5f, music.Source.volume);
            Frames(20);
            Assert.InRange(music.Source.volume, 0.01f, 0.49f);

            Frames(15);
            Assert.Equal(new[] { "first" }, finished);
            Assert.Same(second, music.Source.clip);
            Assert.True(music.Source.isPlaying);

            Frames(60);
            Assert.Equal(new[] { "first", "second" }, finished);
            Assert.False(music.Source.isPlaying);
        }
    }
}
