/*
 * Sends a payment result for one order to the API host and reports the outcome through the
 * receiver callback. The constructor builds the request and wires its events, ReceiveInternal
 * executes it, and the success handler stores the response in Result before signalling success. A
 * null response is reported as a failure. Dispose aborts the request only while it is still
 * running.
 */
using System;
using Dramevio.Common.Requests.Core;
using Dramevio.Common.Requests.Purchase;

namespace Dramevio.Common.DataManagment.Receivers
{
    public class PayResultReceiver : BaseReceiver
    {
        private readonly PayResultRequest _payResultRequest;

        public PayResultReceiver(string orderId, string result) : base(true)
        {
            _payResultRequest = new PayResultRequest(UnitySingleton<App>.Instance.ServerInfo.apiHost, orderId, result);
            // The lambda reads the request's own Result when the event fires, so the response is
            // taken from the request object rather than from the event arguments.
            _payResultRequest.OnResponseSuccess += (o, e) => OnPayResultRecieved(_payResultRequest.Result);
            _payResultRequest.OnResponseFailure += OnPayResultFailed;
        }

        public PayResultResponse Result { get; private set; }

        protected override void ReceiveInternal()
        {
            _payResultRequest.Execute();
        }

        private void OnPayResultFailed(IAppDataRequest sender, object response)
        {
            FireOnReceive(false, sender.Error);
        }

        private void OnPayResultRecieved(PayResultResponse result)
        {
            if (result == null)
            {
                FireOnReceive(false, "Unable to receive package payments");
                return;
            }
            Result = result;
            FireOnReceive(true, String.Empty);
        }

        public override void Dispose()
        {
            base.Dispose();
            if (_payResultRequest != null && _payResultRequest.State == RequestState.Running)
            {
                _payResultRequest.Abort();
            }
        }
    }
}
