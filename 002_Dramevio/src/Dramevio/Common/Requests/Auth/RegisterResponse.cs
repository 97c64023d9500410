/*
 * Registration reply fields. ErrorCode stays 3 when absent, and the lowercase signinId key fills
 * SigninId.
 */
using UnityEngine;
using Newtonsoft.Json;
using Dramevio.Common.Requests.Core;
using Dramevio.Common.Utils;

namespace Dramevio.Common.Requests.Auth
{
    public class RegisterResponse : DataResponse
    {
        public int ErrorCode = 3;
        public string ErrorDescription;
        public string SessionId;
        public string UserId;
        public string Result;
        [JsonProperty("signinId")]
        public string SigninId;
    }
}
