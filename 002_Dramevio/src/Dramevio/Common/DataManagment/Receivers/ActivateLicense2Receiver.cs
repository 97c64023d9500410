/*
 * Activates a license key for a list of packages through a server request built in the constructor
 * from the API host, SPID and user ID. Receive starts the request, and its outcome becomes a
 * BaseReceiver success or failure event. A typed response is handed to the caller's callback
 * before success is reported.
 */
using System;
using System.Collections.Generic;
using Dramevio.Common.Requests.License;
using Dramevio.Common.Requests.Core;
using Dramevio.Core;

namespace Dramevio.Common.DataManagment.Receivers
{
    public class ActivateLicense2Receiver : BaseReceiver
    {
        private ActivateLicense2Request _request;
        private readonly Action<ActivateLicense2Response> _onResponse;

        public ActivateLicense2Receiver(string licenseKey, List<string> packages, Action<ActivateLicense2Response> onFinish)
            : base(true)
        {
            _onResponse = onFinish;

            _request = new ActivateLicense2Request(
                App.Instance.ServerInfo.apiHost,
                AppSettings.Instance.SPID,
                AppSettings.Instance.AuthSettings.UserID,
                licenseKey,
                packages);
            _request.OnResponseSuccess += OnSuccess;
            _request.OnResponseFailure += OnFailure;
        }

        protected override void ReceiveInternal()
        {
            _request.Execute();
        }

        private void OnSuccess(IAppDataRequest sender, object e)
        {
            // A response of any other type is reported as a failure with no DataError, which the
            // base class maps to SuccessFail.
            var result = e as ActivateLicense2Response;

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

        private void OnFailure(IAppDataRequest sender, object e)
        {
            FireOnReceive(false, sender.Error);
        }

        public override void Dispose()
        {
            base.Dispose();

            if (_request != null)
            {
                if (_request.State == RequestState.Running)
                {
                    // The request is aborted only while running, so disposing it after completion
                    // or before Receive leaves it untouched.
                    _request.Abort();
                }
            }
        }
    }
}
