/*
 * Builds the password-reset URL for an escaped email address and maps its reply. The JSON info
 * field is read as errorDescription, and ErrorCode as errorCode, which stays 3 when missing.
 */
using UnityEngine;
using Newtonsoft.Json;
using Dramevio.Common.Requests.Core;
using Dramevio.Common.Utils;

namespace Dramevio.Common.Requests.Auth
{
    public class RetrievePasswordRequest : AppDataRequest<DramevioResetPassResponse>
    {
        private const string _RESET_URL_FORMAT = "/service/retrievePassword.jsp?email={0}&platform=boost";

        public RetrievePasswordRequest(string apiHost, string mail)
            : base(string.Empty)
        {
            RequestUrl = string.Format(apiHost + _RESET_URL_FORMAT, System.Uri.EscapeDataString(mail));
        }
    }

    public class DramevioResetPassResponse : DataResponse
    {
        [JsonProperty("info")]
        public string errorDescription;
        [JsonProperty("ErrorCode")]
        public int errorCode = 3;
    }
}
