namespace Dramevio.Common.Requests.Core
{
    /// <summary>
    /// Idle (not sent, failed or aborted: it may be sent again), Running, Processed (answered).
    /// </summary>
    public enum RequestState
    {
        Idle = 0,
        Running,
        Processed
    }
}
