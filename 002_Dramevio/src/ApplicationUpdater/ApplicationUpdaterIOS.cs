namespace ApplicationUpdater
{
  /// <summary>
  /// Implementation of ApplicationUpdaterNative class for Apple iOS 
  /// </summary>
  public sealed class ApplicationUpdaterIOS : ApplicationUpdaterNative
  {
    /// <summary>
    /// constructor
    /// </summary>
    public ApplicationUpdaterIOS()
      : base()
    {
    }

    /// <summary>
    /// download and install new update
    /// </summary>
    /// <param name="urlOrPath">url or absolute file path</param>
    public override void InstallUpdate(string urlOrPath)
    {
    }
  }
}
