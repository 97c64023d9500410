/*
 * Builds the activation URL and appends the package ids comma-joined after PackageIds=. For
 * example, ids 3 and 7 give PackageIds=3,7, and an empty list leaves the parameter empty.
 */
using System.Collections.Generic;

using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.License
{
	public class ActivateLicense2Request : AppDataRequest<ActivateLicense2Response>
	{
		private const string _ACTIVATE_LICENSE_URL_FORMAT = @"/service/activateLicense2.jsp?SPID={0}&UserId={1}&LicenseKey={2}&PackageIds=";

		public ActivateLicense2Request(string apiHost, string spid, string userId, string licenseKey, List<string> packageIds) : base(string.Empty)
		{
			RequestUrl = string.Format(apiHost + _ACTIVATE_LICENSE_URL_FORMAT, spid, userId, licenseKey);
			RequestUrl += string.Join(",", packageIds.ToArray());
		}
	}
}
