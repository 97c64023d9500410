/*
 * Holds only an orderId string and, unlike most replies here, does not extend DataResponse.
 */
namespace Dramevio.Common.Requests.Purchase
{
	public class OrderResponse
	{
		public string orderId;
	}
}
