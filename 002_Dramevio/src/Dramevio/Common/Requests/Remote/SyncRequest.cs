/*
 * Base for requests that ride inside a SyncRequestHost. It exposes the response type used for
 * deserialization and stores the result the host passes back. The default argument collectors
 * return null, which the host skips.
 */
using System;
using System.Collections.Generic;
using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Remote
{
    public abstract class SyncRequest<TResponseType> : ISyncRequest
        where TResponseType : DataResponse
    {
        protected SyncRequest() { }

        public Type ResponseType
        {
            get { return typeof(TResponseType); }
        }

        public TResponseType Result { get; private set; }

        public virtual Dictionary<string, string> CollectGetArgs() {
            return null;
        }

        public virtual Dictionary<string, string> CollectPostArgs() {
            return null;
        }

        public void ProcessResponse(object response)
        {
            // The as cast leaves Result null when the response is null or of another type.
            Result = response as TResponseType;
        }
    }
}
