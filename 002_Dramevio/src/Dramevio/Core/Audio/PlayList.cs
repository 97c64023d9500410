/*
 * Ordered track list with a cursor. Next advances the cursor and, past the last track, wraps to
 * the first, marking the list done unless IsLoop is set.
 */
namespace Dramevio.Core.Audio
{
  public class PlayList
  {
    private System.Collections.Generic.List<TrackInfo> _tracks;
    private int _index;

    public PlayList(System.Collections.Generic.List<TrackInfo> tracks)
    {
      _tracks = tracks;
    }

    public bool IsLoop { get; set; }

    public bool IsDone { get; private set; }

    public TrackInfo CurrentTrack
    {
      get
      {
        return _tracks[_index];
      }
    }

    public void Next()
    {
      _index++;
      if (_index == _tracks.Count)
      {
        _index = 0;
        if (!IsLoop)
        {
          IsDone = true;
        }
      }
    }
  }
}
