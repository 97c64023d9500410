/*
 * Creates a purchase order on the server for a package, payment option and vendor, using the
 * current user and SPID, and exposes the response as Result. Receive starts the request, and
 * BaseReceiver events report the outcome.
 */
using Dramevio.Common.Requests.Purchase;
using Dramevio.Common.Requests.Core;
using Dramevio.Core;

namespace Dramevio.Common.DataManagment.Receivers
{
    public class OrderReceiver : BaseReceiver
    {
        private readonly OrderRequest _orderRequest;

        public OrderResponse Result { get; private set; }

        public OrderReceiver(string packageId, string paymentOptionId, string vendorId) : base(true)
        {
            _orderRequest = new OrderRequest(
                App.Instance.ServerInfo.apiHost,
                AppSettings.Instance.AuthSettings.UserID,
                packageId,
                paymentOptionId,
                vendorId,
                AppSettings.Instance.SPID,
                0);
            // Reads the request's Result, not the event argument.
            _orderRequest.OnResponseSuccess += (o, e) => OnOrderRecieved(_orderRequest.Result);
            _orderRequest.OnResponseFailure += OnOrderFailed;
        }

        protected override void ReceiveInternal()
        {
            _orderRequest.Execute();
        }

        private void OnOrderFailed(IAppDataRequest sender, object response)
        {
            FireOnReceive(false, sender.Error);
        }

        private void OnOrderRecieved(OrderResponse result)
        {
            // A null response is a failure reported as SuccessFail, and Result keeps its previous
            // value.
            if (result == null)
            {
                FireOnReceive(false, "Unable to receive order id!");
            }
            else
            {
                Result = result;
                FireOnReceive(true, string.Empty);
            }
        }

        public override void Dispose()
        {
            base.Dispose();

            if (_orderRequest != null)
            {
                // Only a running request is aborted, so a controller interrupt stops it while it
                // is in flight.
                if (_orderRequest.State == RequestState.Running)
                {
                    _orderRequest.Abort();
                }
            }
        }
    }
}
