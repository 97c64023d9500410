/*
 * Closes an order by sending orderId and sandbox in the URL and the receipt data as a POST field.
 * The form is built in OnPreExecute, so each run attaches it to Context, and AppDataRequest then
 * sends the request as POST.
 */
using Dramevio.Common.Requests.Core;

using UnityEngine;

namespace Dramevio.Common.Requests.Purchase
{
	/// <summary>
	/// Close order request.
	/// Url: /service/closeOrder.jsp?orderId=ed00f1d9-8a97-467a-bd0f-2f0761edc70c&sandbox=true
	/// 
	/// Required POST fields: receiptData json value from os response
	/// </summary>
	public class CloseOrderRequest : AppDataRequest<CloseOrderResponse>
	{
		private const string _CLOSE_ORDER_URL_FORMAT = @"/service/closeOrder.jsp?orderId={0}&sandbox={1}";
		private const string _POST_ID = "receiptData";
		private string _closeOrderPostData;

		public CloseOrderRequest(string apiHost, string orderId, bool sandbox, string receiptData): 
			base(string.Empty)
		{
			// The sandbox flag is formatted by bool's ToString, so it reads True or False.
			RequestUrl = string.Format(apiHost + _CLOSE_ORDER_URL_FORMAT, orderId, sandbox);
			_closeOrderPostData = receiptData;
		}

		protected override DataRequestContext OnPreExecute(DataRequestContext context)
		{
			var form = new WWWForm();
			form.AddField(_POST_ID, _closeOrderPostData);
			Context.wwwForm = form;

			return base.OnPreExecute(context);
		}
	}
}
