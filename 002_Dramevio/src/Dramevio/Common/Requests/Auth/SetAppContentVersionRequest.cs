/*
 * Builds the GET URL for the setAppContentVersion service call from a host and four version
 * numbers, then may add a platform query argument. The base request gets an empty URL, and
 * RequestUrl is replaced right after. The reply is read as SetAppContentVersionResponse.
 */
using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Auth
{
    public class SetAppContentVersionRequest : AppDataRequest<SetAppContentVersionResponse> 
    {
        private const string URL_FORMAT = "{0}/service/setAppContentVersion.jsp?featureId={1}&appVersion={2}&contentVersion={3}&contentSubversion={4}";
        
        public SetAppContentVersionRequest(string host, int featureId, int appVersion,
            int contentVersion, int contentSubversion) : base(string.Empty)
        {
            RequestUrl = string.Format(URL_FORMAT, host, featureId, appVersion, contentVersion, contentSubversion);
            var platfomStr = PlatformKeys.Resolve();
            
            // The platform is added for every key except DRAMEVIO_ANDROID; Resolve can return null,
            // which appends "&platform=" with no value.
            if( platfomStr != PlatformKeys.DRAMEVIO_ANDROID)
                RequestUrl += "&platform=" + platfomStr;
        }

        /// <summary>
        /// Uses the caller's platform string instead of PlatformKeys.Resolve. A null or empty value
        /// adds no platform argument, while "apple" appends "&amp;platform=apple".
        /// </summary>
        public SetAppContentVersionRequest(string host, int featureId, int appVersion,
        int contentVersion, int contentSubversion, string platfomStr) : base(string.Empty)
        {
            RequestUrl = string.Format(URL_FORMAT, host, featureId, appVersion, contentVersion, contentSubversion);
            if (!string.IsNullOrEmpty(platfomStr))
                RequestUrl += "&platform=" + platfomStr;
        }
        
    }
}
