/*
 * Uses the same shape as CloseOrderResponse: the Result and ErrorDescription keys map onto
 * lower-case fields.
 */
using Newtonsoft.Json;

using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Purchase
{
	public class PayResultResponse : DataResponse
	{
		[JsonProperty("Result")]
		public string result;
		[JsonProperty("ErrorDescription")]
		public string errorDescription;
	}
}
