namespace Dramevio.Common.Requests.Core
{
    /// <summary>
    /// One asynchronous request to the server. Execute starts it; it ends with OnResponseSuccess (the parsed
    /// response) or OnResponseFailure (the DataError), and Abort puts it back to Idle.
    /// </summary>
    public interface IAppDataRequest
    {
        event OnResponseHandler OnResponseSuccess;
        event OnResponseHandler OnResponseFailure;

        DataError Error { get; }
        RequestState State { get; }
        object Response { get; }

        void Execute();
        void Abort();
    }
}
