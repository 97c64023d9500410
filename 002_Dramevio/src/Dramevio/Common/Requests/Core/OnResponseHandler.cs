namespace Dramevio.Common.Requests.Core
{
    /// <summary>
    /// The end of a request: the parsed response on success, the request's DataError on failure.
    /// </summary>
    public delegate void OnResponseHandler(IAppDataRequest sender, object response);
}
