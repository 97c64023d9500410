/*
 * Music channel that plays one clip at a time, fading in at the start and fading out before the
 * clip ends, and can step through a PlayList. Play chains two per-frame predicates on a single
 * _fader. FadeInPredicate raises Source.volume from 0 to _targetVolume, then FadeOutByEndPredicate
 * waits for the clip's last fade-out interval and lowers the volume to 0. After that, the finish
 * handler replays a looping track or moves on to the playlist's next track. Every new Play or Stop
 * halts the current _fader first, so only one fade runs at a time.
 */
namespace Dramevio.Core.Audio
{
  public class MusicChannel : AudioChannel
  {
    private float _fadeOutInt;
    private float _fadeInInt;
    private Dramevio.Core.AsyncCondition _fader;
    private PlayList _playList;
    private bool _isFadeOutStarted;

    public static new MusicChannel Create(string name, UnityEngine.GameObject parent, float volume = 1.0f, bool enabled = true, float fadeInInterval = 0.0f, float fadeOutInterval = 0.0f)
    {
      var go = new UnityEngine.GameObject(name);
      var channel = go.AddComponent<MusicChannel>();
      channel.Source = go.AddComponent<UnityEngine.AudioSource>();
      channel.Source.playOnAwake = false;
      channel.Source.loop = false;
      channel.Source.mute = !enabled;
      channel._fadeInInt = fadeInInterval;
      channel._fadeOutInt = fadeOutInterval;
      channel._targetVolume = volume;
      // Unlike the base Create, a null parent is allowed and leaves the object at the scene root;
      // Source.volume is not set here because Play starts each track from 0.
      if (parent)
      {
        go.transform.parent = parent.transform;
      }

      return channel;
    }

    public override void Play(TrackInfo track, System.Action callback = null)
    {
      if (track.clip != null)
      {
        Source.clip = track.clip;
        Source.Play();
      }
      else
      {
        UnityEngine.Debug.LogWarning("AudioClip was not found! Track name is 'Null or Empty' or audio clip is null");
      }

      HaltIfExists(_fader);
      _isFadeOutStarted = false;
      Source.volume = 0f;

      _fader = Dramevio.Core.AsyncCondition.Create(FadeInPredicate, null, 0f);
      _fader.After(FadeOutByEndPredicate, () =>
      {
        OnTrackFinishPlayingHandler(track, callback);
      }, 0f);
    }

    public void Play(PlayList playList)
    {
      _playList = playList;
      Play(_playList.CurrentTrack);
    }

    public override void Stop(bool triggerFinishCallback = true, bool useFadeOut = false)
    {
      if (useFadeOut)
      {
        HaltIfExists(_fader);

        // Fades to silence first, then calls Stop again without a fade to halt the fader and stop
        // the source.
        _fader = Dramevio.Core.AsyncCondition.Create(FadeOutPredicate, () =>
        {
          Stop(triggerFinishCallback, false);
        }, 0f);
      }
      else
      {
        HaltIfExists(_fader);
        base.Stop(triggerFinishCallback, false);
      }
    }

    private void HaltIfExists(Dramevio.Core.AsyncCondition condition)
    {
      if (condition != null)
      {
        condition.Halt();
      }
    }

    private bool FadeOutPredicate()
    {
      // Volume drops by _targetVolume every _fadeOutInt seconds: with a target of 1 and an
      // interval of 2 it falls 0.5 per second, about 0.008 per frame at 60 frames per second.
      Source.volume -= (_targetVolume / _fadeOutInt) * UnityEngine.Time.deltaTime;
      if (Source.volume <= 0f)
      {
        Source.volume = 0f;
        return true;
      }
      else
      {
        return false;
      }
    }

    private bool FadeOutByEndPredicate()
    {
      // With a 120-second clip and a 2-second interval, fading starts once playback passes 118
      // seconds, and the flag keeps it going from then on.
      if (Source.time > Source.clip.length - _fadeOutInt)
      {
        _isFadeOutStarted = true;
      }

      if (_isFadeOutStarted)
      {
        Source.volume -= (_targetVolume / _fadeOutInt) * UnityEngine.Time.deltaTime;

        if (Source.volume <= 0f)
        {
          Source.volume = 0f;
          _isFadeOutStarted = false;
          return true;
        }
      }

      return false;
    }

    private bool FadeInPredicate()
    {
      Source.volume += (_targetVolume / _fadeInInt) * UnityEngine.Time.deltaTime;
      if (Source.volume >= _targetVolume)
      {
        Source.volume = _targetVolume;
        return true;
      }
      else
      {
        return false;
      }
    }

    protected override void OnTrackFinishPlayingHandler(TrackInfo track, System.Action listener)
    {
      base.OnTrackFinishPlayingHandler(track, listener);

      // A looping track replays through Play, which starts a fresh fade-in.
      if (track.isLoop)
      {
        Play(track);
      }
      else
      {
        if (_playList != null && !_playList.IsDone)
        {
          // Next may mark the list done, so IsDone is checked again before playing.
          _playList.Next();
          if (!_playList.IsDone)
          {
            Play(_playList);
          }
        }
      }
    }
  }
}
