/*
 * Fetches user dashboard data for one feature and exposes it as Result once the request succeeds.
 * Either constructor builds one request, from a report type or from a start and end date. The
 * request always uses US English and sends the feature id as text, and package and category
 * default to "all". ReceiveInternal executes it, and the success or failure handler reports back
 * through FireOnReceive with the request's Error text on failure.
 */
using System;
using Dramevio.Common.Requests.Core;
using Dramevio.Common.Requests.Dashboard;
using Dramevio.Common.Requests.States;
using Dramevio.Core;

namespace Dramevio.Common.DataManagment.Receivers
{
    public class UserDashboardDataReceiver : BaseReceiver
    {
        readonly UserDashboardDataRequest _request;

        public UserDashboardDataReceiver(ReportType reportType, int featureId, string packageId = "all", string categoryId = "all")
            : base(true)
        {
            _request = new UserDashboardDataRequest(UnitySingleton<App>.Instance.ServerInfo.apiHost, LanguageCode.en_US, featureId.ToString(), AppSettings.Instance.SPID, reportType, AppSettings.Instance.AuthSettings.UserID, packageId, categoryId);
            _request.OnResponseSuccess += OnRecieved;
            _request.OnResponseFailure += OnFailed;
        }

        public UserDashboardDataReceiver(DateTime startDate, DateTime endDate, int featureId, string packageId = "all", string categoryId = "all")
            : base(true)
        {
            _request = new UserDashboardDataRequest(UnitySingleton<App>.Instance.ServerInfo.apiHost, LanguageCode.en_US, featureId.ToString(), AppSettings.Instance.SPID, startDate, endDate, AppSettings.Instance.AuthSettings.UserID, packageId, categoryId);
            _request.OnResponseSuccess += OnRecieved;
            _request.OnResponseFailure += OnFailed;
        }

        /// <summary>
        /// Set in the success handler before FireOnReceive, so listeners notified of success can
        /// read it.
        /// </summary>
        public UserDashboardDataResponse Result { get; set; }

        protected override void ReceiveInternal()
        {
            _request.Execute();
        }

        void OnFailed(IAppDataRequest sender, object response)
        {
            FireOnReceive(false, sender.Error);
        }

        void OnRecieved(IAppDataRequest sender, object response)
        {
            Result = _request.Result;
            FireOnReceive(true, string.Empty);
        }

        public override void Dispose()
        {
            base.Dispose();
            // Only a request still running is aborted; finished or failed requests are left alone.
            if (_request != null && _request.State == RequestState.Running)
            {
                _request.Abort();
            }
        }
    }
}
