namespace ApplicationUpdater
{
  /// <summary>
  /// ApplicationUpdaterNative class as a singleton instance
  /// </summary>
  public abstract class ApplicationUpdaterNative
  {
    private static ApplicationUpdaterNative _instance;

    protected ApplicationUpdaterNative() { }

    /// <summary>
    /// instance of child class ApplicationUpdaterNative
    /// </summary>
    public static ApplicationUpdaterNative Instance
    {
      get
      {
        // Creation is lazy and not locked. The Android implementation is created whatever the
        // platform, so the iOS and Windows classes are not used here.
        if (_instance == null)
        {
          _instance = new ApplicationUpdaterAndroid();
        }

        return _instance;
      }
    }

    /// <summary>
    /// download and install new update
    /// </summary>
    /// <param name="urlOrPath">url or absolute file path</param>
    public virtual void InstallUpdate(string urlOrPath)
    {
    }
  }
}
