/*
 * Builds three audio channels as children of this object. Sound and music take their volume and
 * enabled state from the user settings, and music fades in and out over 2 seconds. Voice uses full
 * volume and stays unmuted. Init must run before any channel property is read.
 */
namespace Dramevio.Core.Audio
{
  using Dramevio.Core.Saving;

  public class AudioManager : UnityEngine.MonoBehaviour
  {
    public AudioChannel SoundChannel { get; private set; }
    public MusicChannel MusicChannel { get; private set; }
    public AudioChannel VoiceChannel { get; private set; }
    public System.Collections.Generic.Dictionary<string, AudioChannel> Channels { get; private set; }

    public void Init(AppSettings.UserLocalSettings settings)
    {
      Channels = new System.Collections.Generic.Dictionary<string, AudioChannel>();

      SoundChannel = AudioChannel.Create("sound_channel", gameObject, settings.SfxVolume, settings.SfxEnabled);
      MusicChannel = Dramevio.Core.Audio.MusicChannel.Create("music_channel", gameObject, settings.MusicVolume, settings.MusicEnabled, 2f, 2f);
      VoiceChannel = Dramevio.Core.Audio.AudioChannel.Create("voice_channel", gameObject);
    }
  }
}
