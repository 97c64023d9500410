/*
 * Closes a purchase order on the server, sending the order ID, sandbox flag and receipt data, and
 * exposes the response as Result. Receive starts the request, and its outcome is reported through
 * BaseReceiver events.
 */
using Dramevio.Common.Requests.Purchase;
using Dramevio.Common.Requests.Core;
using Dramevio.Core;

namespace Dramevio.Common.DataManagment.Receivers
{
    public class CloseOrderReceiver : BaseReceiver
    {
        private readonly CloseOrderRequest _closeOrderRequest;

        public CloseOrderResponse Result { get; private set; }

        public CloseOrderReceiver(string orderId, bool isSandbox, string receiptData)
            : base(true)
        {
            _closeOrderRequest = new CloseOrderRequest(
                App.Instance.ServerInfo.apiHost,
                orderId,
                isSandbox,
                receiptData);
            // The handler reads the request's Result rather than the event argument.
            _closeOrderRequest.OnResponseSuccess += (o, e) => OnOrderRecieved(_closeOrderRequest.Result);
            _closeOrderRequest.OnResponseFailure += OnOrderFailed;
        }

        protected override void ReceiveInternal()
        {
            _closeOrderRequest.Execute();
        }

        private void OnOrderFailed(IAppDataRequest sender, object response)
        {
            FireOnReceive(false, sender.Error);
        }

        private void OnOrderRecieved(CloseOrderResponse result)
        {
            // Result is stored even when null, so a failed close leaves Result null.
            Result = result;

            if (result == null)
            {
                FireOnReceive(false, "Close order failed");
            }
            else
            {
                FireOnReceive(true, string.Empty);
            }
        }

        public override void Dispose()
        {
            base.Dispose();

            if (_closeOrderRequest != null)
            {
                if (_closeOrderRequest.State == RequestState.Running)
                {
                    // Disposing while the request runs aborts it; otherwise the request is left as
                    // is.
                    _closeOrderRequest.Abort();
                }
            }
        }
    }
}
