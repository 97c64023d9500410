/*
 * Sends one or more FeedbackData entries to the userFeedback service as a single JSON form post.
 * The constructor fixes the URL and the report. OnPreExecute serializes the report into the
 * "report" form field just before the base request runs.
 */
using System.Linq;
using Dramevio.Common.Requests.Core;
using Dramevio.Common.Utils;
using UnityEngine;

namespace Dramevio.Common.Requests.Remote {
    public class FeedbackRequest : AppDataRequest<FeedbackResponse> {
        private const string _FEEDBACK_URL_FORMAT =
            "/service/userFeedback.jsp?SPID={0}&UserId={1}&av={2}";


        public FeedbackRequest(string apiHost, string userId, string spid, int apiVersion, params FeedbackData[] feedbacks)
            : base(string.Empty)
        {
            // An empty or null user id is sent as "0".
            if (string.IsNullOrEmpty(userId))
                userId = "0";

            _report = new FeedbackReport { userFeedbacks = feedbacks.ToList() };
            RequestUrl = string.Format(apiHost + _FEEDBACK_URL_FORMAT, spid, userId, apiVersion);
        }

        protected override DataRequestContext OnPreExecute(DataRequestContext context) {
            var report = new WWWForm();
            var json = Json.SerializeToString(_report, true);
            // Only the first entry's text is logged, or "none" when the list is empty.
            var content = _report.userFeedbacks.Count > 0 ? _report.userFeedbacks[0].content : "none";
            Debug.Log($"Feedback Generated:\n{content}\n<color=green>{json}</color>");
            report.AddField("report", json);
            context.wwwForm = report;
            return base.OnPreExecute(context);
        }

        private readonly FeedbackReport _report;
    }
}
