/*
 * Builds the login URL; username and password go through the inherited UrlEncode, and the SPID is
 * inserted as given.
 */
using UnityEngine;
using Newtonsoft.Json;
using Dramevio.Common.Requests.Core;
using Dramevio.Common.Utils;

namespace Dramevio.Common.Requests.Auth
{
    public class LoginRequest : AppDataRequest<LoginResponse>
    {
        private const string _LOGIN_URL_FORMAT = "/service/login.jsp?Username={0}&Password={1}&SPID={2}";

        public LoginRequest(string apiHost, string username, string password, string spid)
            : base(string.Empty)
        {
            // apiHost is joined to the format before formatting, so it must not contain braces.
            RequestUrl = string.Format(apiHost + _LOGIN_URL_FORMAT, UrlEncode(username), UrlEncode(password), spid);
        }
    }
}
