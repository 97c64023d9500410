/*
 * Reports a payment outcome by placing the order id and result text in the URL. No form is set, so
 * the request is sent as GET.
 */
using Dramevio.Common.Requests.Core;

using UnityEngine;

namespace Dramevio.Common.Requests.Purchase
{
	/// <summary>
	/// Pay result request.
	/// Url: /service/PayResult.jsp?OrderId=syso~1427186444157~RrJZJ4&Result=success
	/// Post request fields: none
	/// </summary>
	public class PayResultRequest : AppDataRequest<PayResultResponse>
	{
		private const string _PAY_RESULT_URL_FORMAT = @"/service/PayResult.jsp?OrderId={0}&Result={1}";

		public PayResultRequest(string apiHost, string orderId, string result) : base(string.Empty)
		{
			RequestUrl = string.Format(apiHost + _PAY_RESULT_URL_FORMAT, orderId, result);
		}
	}
}
