using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.DataManagment
{
    /// <summary>
    /// The end of one receiver's attempt.
    /// </summary>
    public delegate void OnRecieveArgs(bool isLoaded, string error, DataErrorType errorType);
}
