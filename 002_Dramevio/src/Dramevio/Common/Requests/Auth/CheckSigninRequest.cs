/*
 * Builds the sign-in check URL and describes its reply. In that reply, status stays 3 unless the
 * server supplies one.
 */
using UnityEngine;
using Newtonsoft.Json;
using Dramevio.Common.Requests.Core;
using Dramevio.Common.Utils;

namespace Dramevio.Common.Requests.Auth
{
    public class CheckSigninRequest : AppDataRequest<CheckSigninResponse>
    {
        private const string _URL_FORMAT = "{0}/service/checkSignin.jsp?spid={1}&userId={2}&signinId={3}";

        public CheckSigninRequest(string apiHost, string spid, string userId, string signinId)
            : base(_URL_FORMAT)
        {
            // The base constructor receives the unfilled format; this line replaces it with the
            // filled-in URL. Values are inserted as given, without URL encoding.
            RequestUrl = string.Format(_URL_FORMAT, apiHost, spid, userId, signinId);
        }
    }

    public class CheckSigninResponse : DataResponse
    {
        public class SigninIdInfo
        {
            public int status = 3;
        }

        public SigninIdInfo signinIdInfo;
        public string signinId;
    }
}
