using System;
using System.Collections.Generic;

namespace Dramevio.Common.Requests.Remote
{
    /// <summary>
    /// A part of one sync call: its GET arguments, its POST part (a JSON object each) and the handling of the
    /// whole reply, parsed into ResponseType (null when that failed).
    /// </summary>
    public interface ISyncRequest
    {
        Type ResponseType { get; }

        Dictionary<string, string> CollectGetArgs();
        Dictionary<string, string> CollectPostArgs();
        void ProcessResponse(object response);
    }
}
