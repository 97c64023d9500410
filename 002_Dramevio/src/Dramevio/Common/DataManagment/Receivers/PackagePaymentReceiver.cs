/*
 * Sends a package payment request for one package ID, with the SPID and the user's language as
 * text, and exposes the response as Result. Receive starts the request, and BaseReceiver events
 * report success or failure.
 */
using Dramevio.Common.Requests.Purchase;
using Dramevio.Common.Requests.Core;
using Dramevio.Core;

namespace Dramevio.Common.DataManagment.Receivers
{
    public class PackagePaymentReceiver : BaseReceiver
    {
        private readonly PackagePaymentRequest _packagePaymentRequest;

        public PackagePaymentResponse Result { get; private set; }

        public PackagePaymentReceiver(string packageId)
            : base(true)
        {
            _packagePaymentRequest = new PackagePaymentRequest(
                App.Instance.ServerInfo.apiHost,
                packageId,
                AppSettings.Instance.SPID,
                AppSettings.Instance.UserSettings.Language.ToString());
            // The success handler reads the request's own Result; the event argument is ignored.
            _packagePaymentRequest.OnResponseSuccess += (o, e) => OnOrderRecieved(_packagePaymentRequest.Result);
            _packagePaymentRequest.OnResponseFailure += OnOrderFailed;
        }

        protected override void ReceiveInternal()
        {
            _packagePaymentRequest.Execute();
        }

        private void OnOrderFailed(IAppDataRequest sender, object response)
        {
            FireOnReceive(false, sender.Error);
        }

        private void OnOrderRecieved(PackagePaymentResponse result)
        {
            // A null result fails with a fixed message and leaves Result unchanged; only a
            // non-null response is stored.
            if (result == null)
            {
                FireOnReceive(false, "Unable to receive package payments");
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

            if (_packagePaymentRequest != null)
            {
                // Dispose aborts the request only while it is running.
                if (_packagePaymentRequest.State == RequestState.Running)
                {
                    _packagePaymentRequest.Abort();
                }
            }
        }
    }
}
