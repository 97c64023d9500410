/*
 * A clip paired with the flag MusicChannel checks to replay it.
 */
namespace Dramevio.Core.Audio
{
  [System.Serializable]
  public class TrackInfo
  {
    public UnityEngine.AudioClip clip;
    public bool isLoop;
  }
}
