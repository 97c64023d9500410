/*
 * Builds the registration URL from the escaped username, password and optional email, plus a
 * random rand value.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;
using Dramevio.Common.Requests.Core;
using Dramevio.Common.Utils;

namespace Dramevio.Common.Requests.Auth
{
    public class RegisterRequest : AppDataRequest<RegisterResponse>
    {
        private const string _REGISTER_URL_FORMAT = "/service/register.jsp?Username={0}&Password={1}&SPID={2}&rand={3}";

        public RegisterRequest(string apiHost, string spid, string username, string password, string email)
            : base(string.Empty)
        {
            string encodedEmail = string.Empty;
            // The Email parameter is added only for a non-empty address.
            if(!string.IsNullOrEmpty(email))
            {
                encodedEmail = "&Email=" + Uri.EscapeDataString(email);
            }

            // rand is drawn from 0 up to int.MaxValue - 1, so repeated registrations get different
            // URLs.
            RequestUrl = string.Format(apiHost + _REGISTER_URL_FORMAT + encodedEmail, Uri.EscapeDataString(username), Uri.EscapeDataString(password), spid, UnityEngine.Random.Range(0, int.MaxValue));
        }
    }
}
