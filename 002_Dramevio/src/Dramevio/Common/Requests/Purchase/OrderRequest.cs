/*
 * Builds the order GET URL. Seven values fill the seven placeholders: userId is supplied for both
 * userId and Auth, and the timestamp is written as a decimal number.
 */
using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Purchase
{
	public class OrderRequest : AppDataRequest<OrderResponse>
	{
		private const string _ORDER_URL_FORMAT = @"/service/order.jsp?userId={0}&packageId={1}&paymentOptionId={2}&venderId={3}&SPID={4}&Auth={5}&Timestamp={6}";

		public OrderRequest(string apiHost, string userId, string packageId, string paymentOptionId, string vendorId, string spid, long timestamp) : base(string.Empty)
		{
			RequestUrl = string.Format(apiHost + _ORDER_URL_FORMAT, userId, packageId, paymentOptionId, vendorId, spid, userId, timestamp);
		}
	}
}
