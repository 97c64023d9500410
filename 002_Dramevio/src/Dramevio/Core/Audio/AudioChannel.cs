/*
 * Wraps one Unity AudioSource as a channel that plays clips and reports when each one finishes.
 * Play starts the clip as a one-shot and arms an AsyncCondition for the clip's length. When that
 * condition completes, it calls the per-call callback and then the OnTrackFinishPlaying event.
 * Stop ends the condition, with or without that finish path, before stopping the source.
 * MusicChannel overrides Play, Stop and the finish handler to add fades.
 */
namespace Dramevio.Core.Audio
{
  public class AudioChannel : UnityEngine.MonoBehaviour
  {
    /// <summary>
    /// Starts as an empty delegate, so the null check in the handler only matters if the event is
    /// later set to null.
    /// </summary>
    public System.Action<TrackInfo> OnTrackFinishPlaying = (info) => { };
    /// <summary>
    /// The level the channel aims at; MusicChannel fades move Source.volume toward or away from it
    /// while this value stays put.
    /// </summary>
    protected float _targetVolume;
    protected AsyncCondition _condition;

    public UnityEngine.AudioSource Source { get; set; }

    public float Volume
    {
      get
      {
        return _targetVolume;
      }
      set
      {
        _targetVolume = value;
        Source.volume = value;
      }
    }

    /// <summary>
    /// Muting keeps playback running when enabled is false. The volume goes to both _targetVolume
    /// and Source.volume.
    /// </summary>
    public static AudioChannel Create(string name, UnityEngine.GameObject parent, float volume = 1.0f, bool enabled = true)
    {
      var go = new UnityEngine.GameObject(name);
      var channel = go.AddComponent<AudioChannel>();
      channel.Source = go.AddComponent<UnityEngine.AudioSource>();
      channel.Source.playOnAwake = false;
      channel.Source.loop = false;
      channel.Source.mute = !enabled;
      channel._targetVolume = volume;
      channel.Source.volume = volume;
      go.transform.parent = parent.transform;

      return channel;
    }

    public virtual void Play(TrackInfo track, System.Action callback = null)
    {
      UnityEngine.Debug.Log("Play " + (track.clip != null ? track.clip.name : "null"));
      if (track.clip != null)
      {
        Source.PlayOneShot(track.clip);
      }
      else
      {
        UnityEngine.Debug.LogWarning("AudioClip was not found! Track name is 'Null or Empty' or audio clip is null");
      }

      // A missing clip arms the condition with a zero wait, so the finish path still runs and
      // callers are not left waiting.
      _condition = AsyncCondition.Await(track.clip == null ? 0 : track.clip.length,
      () =>
      {
        OnTrackFinishPlayingHandler(track, callback);
      });
    }

    public void Play(UnityEngine.AudioClip clip, bool loop = false, System.Action callback = null)
    {
      TrackInfo track = new TrackInfo()
      {
        clip = clip,
        isLoop = loop
      };
      Play(track, callback);
    }

    public virtual void Stop(bool triggerFinishCallback = true, bool useFadeOut = false)
    {
      if (Source != null)
      {
        if (_condition != null)
        {
          // Skip is chosen when the finish callback should run, Halt when it should not.
          if (triggerFinishCallback)
          {
            _condition.Skip();
          }
          else
          {
            _condition.Halt();
          }
        }
        Source.Stop();
      }
    }

    protected virtual void OnTrackFinishPlayingHandler(TrackInfo track, System.Action listener)
    {
      // The per-call callback runs before the shared event.
      if (listener != null)
      {
        listener();
      }
      if (OnTrackFinishPlaying != null)
      {
        OnTrackFinishPlaying(track);
      }
    }
  }
}
