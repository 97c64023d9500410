namespace VideoPlayer
{
    /// <summary>
    /// The states a player reports. The Android player sends them as int codes in this order; the
    /// Java side is not part of this tree.
    /// </summary>
    public enum PlaybackState
    {
        PLAYING,
        COMPLETE,
        ERROR
    }
}
