namespace ApplicationUpdater
{
  /// <summary>
  /// Implementation of ApplicationUpdaterNative class for Android
  /// </summary>
  public sealed class ApplicationUpdaterAndroid : ApplicationUpdaterNative
  {
    /// <summary>
    /// constructor
    /// </summary>
    public ApplicationUpdaterAndroid()
      : base()
    {
    }

    /// <summary>
    /// download and install new update
    /// </summary>
    /// <param name="urlOrPath">url or absolute file path</param>
    public override void InstallUpdate(string urlOrPath)
    {
      // Passes urlOrPath unchanged to the static Java method installApplicationUpdate.
      // AndroidJavaClass needs the Android player and that Java class in the build.
      new UnityEngine.AndroidJavaClass("com.dramevio.appupdater.ApplicationUpdater").CallStatic("installApplicationUpdate", urlOrPath);
    }
  }
}
