/*
 * Builds the license activation GET URL from the host, SPID, user id, key and language, with the
 * language written in its default string form.
 */
using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.License
{
	public class ActivateLicenseRequest : AppDataRequest<ActivateLicenseResponse>
	{
		private const string _ACTIVATE_LICENSE_URL_FORMAT = @"/service/activateLicense.jsp?SPID={0}&UserId={1}&LicenseKey={2}&lang={3}";

		public ActivateLicenseRequest(string apiHost, string spid, string userId, string licenseKey, LanguageCode lang) : base(string.Empty)
		{
			RequestUrl = string.Format(apiHost + _ACTIVATE_LICENSE_URL_FORMAT, spid, userId, licenseKey, lang);
		}
	}
}
