/*
 * Builds the payment-options URL for a package. Besides the caller's package id, SPID and
 * language, it appends the platform value from PlatformKeys.Resolve, read when the constructor
 * runs.
 */
using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Purchase
{
	/// <summary>
	/// Package payment request.
	/// Url: /service/getPackagePayment2.jsp?packageId=1&SPID=1&userLanguage=cn
	/// </summary>
	public class PackagePaymentRequest : AppDataRequest<PackagePaymentResponse>
	{
		private const string _PACKAGE_PAYMENT_URL_FORMAT = @"/service/getPackagePayment2.jsp?packageId={0}&SPID={1}&userLanguage={2}&platform={3}";

		public PackagePaymentRequest(string apiHost, string packageId, string spid, string language) : base(string.Empty)
		{
			RequestUrl = string.Format(apiHost + _PACKAGE_PAYMENT_URL_FORMAT, packageId, spid, language, PlatformKeys.Resolve());
		}
	}
}
