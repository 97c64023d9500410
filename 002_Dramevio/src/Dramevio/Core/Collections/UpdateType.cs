namespace Dramevio.Core.Collections
{
    /// <summary>
    /// When a data binding refreshes itself: never on its own, or once when it starts.
    /// </summary>
    public enum UpdateType
    {
        None,
        OnStart
    }
}
