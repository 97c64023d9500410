/*
 * Activates a single license key through a server request built in the constructor from the API
 * host, SPID, user ID and the user's language setting. Receive executes the request, and the
 * response is translated into BaseReceiver events. The caller's callback gets the typed response
 * before the success event, so it runs before the loading controller counts this receiver as done.
 */
using System;
using Dramevio.Common.Requests.License;
using Dramevio.Common.Requests.Core;
using Dramevio.Core;

namespace Dramevio.Common.DataManagment.Receivers
{
    public class ActivateLicenseReceiver : BaseReceiver
    {
        private ActivateLicenseRequest _request;
        private readonly Action<ActivateLicenseResponse> _onResponse;

        public ActivateLicenseReceiver(string licenseKey, Action<ActivateLicenseResponse> onFinish)
            : base(true)
        {
            _onResponse = onFinish;

            _request = new ActivateLicenseRequest(
                App.Instance.ServerInfo.apiHost,
                AppSettings.Instance.SPID,
                AppSettings.Instance.AuthSettings.UserID,
                licenseKey,
                AppSettings.Instance.UserSettings.Language
                );
            _request.OnResponseSuccess += CheckLicense_OnResponseSuccess;
            _request.OnResponseFailure += CheckLicense_OnResponseFailure;
        }

        protected override void ReceiveInternal()
        {
            _request.Execute();
        }

        private void CheckLicense_OnResponseSuccess(IAppDataRequest sender, object e)
        {
            // Null or a response of another type counts as a failure without an error object,
            // reported as SuccessFail.
            var result = e as ActivateLicenseResponse;

            if (result != null)
            {
                if (_onResponse != null)
                {
                    _onResponse(result);
                }

                FireOnReceive(true, String.Empty);
            }
            else
            {
                FireOnReceive(false, (DataError)null);
            }
        }

        private void CheckLicense_OnResponseFailure(IAppDataRequest sender, object e)
        {
            // The failed request's own Error supplies both the message and the error type.
            FireOnReceive(false, sender.Error);
        }

        public override void Dispose()
        {
            base.Dispose();

            if (_request != null)
            {
                if (_request.State == RequestState.Running)
                {
                    _request.Abort();
                }
            }
        }
    }
}
