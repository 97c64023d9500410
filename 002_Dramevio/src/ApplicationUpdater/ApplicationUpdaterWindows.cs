namespace ApplicationUpdater
{
  /// <summary>
  /// Implementation of ApplicationUpdaterNative class for Microsoft Windows
  /// </summary>
  public sealed class ApplicationUpdaterWindows : ApplicationUpdaterNative
  {
    /// <summary>
    /// constructor
    /// </summary>
    public ApplicationUpdaterWindows()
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
