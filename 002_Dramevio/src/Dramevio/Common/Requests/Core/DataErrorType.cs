namespace Dramevio.Common.Requests.Core
{
    /// <summary>
    /// Where a request or receiver failed.
    /// </summary>
    public enum DataErrorType
    {
        /// <summary>No error, or a reply that parsed to nothing.</summary>
        None,
        /// <summary>A receiver succeeded.</summary>
        NoError,
        /// <summary>A receiver failed with a plain message.</summary>
        SuccessFail,
        /// <summary>The server answered, but with result "fail", or the file changed during a download.</summary>
        ServerResponseError,
        /// <summary>An error status, or the transfer raised an exception.</summary>
        ServerError,
        /// <summary>No answer: timed out, aborted or offline.</summary>
        ConnectionError,
        /// <summary>The success handler threw, or a partial file could not be kept.</summary>
        InternalHandlerError,
        /// <summary>The failure handler threw.</summary>
        InternalFailError
    }
}
