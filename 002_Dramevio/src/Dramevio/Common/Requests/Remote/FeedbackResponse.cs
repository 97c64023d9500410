using System;
using System.Collections.Generic;

namespace Dramevio.Common.Requests.Remote {
    /// <summary>
    /// One ResponseState per submitted feedback item, read by field name from the server reply.
    /// </summary>
    public class FeedbackResponse {
        // ReSharper disable once InconsistentNaming
        // ReSharper disable once MemberCanBePrivate.Global
        public List<ResponseState> userFeedbacks;

        /// <summary>
        /// Field names match the JSON keys, so renaming them breaks deserialization.
        /// </summary>
        [Serializable]
        public class ResponseState {
            // ReSharper disable once InconsistentNaming
            // ReSharper disable once MemberCanBePrivate.Global
            public int errorCode;
            // ReSharper disable once InconsistentNaming
            // ReSharper disable once MemberCanBePrivate.Global
            public string errorDescr;
        }
    }
}
