/*
 * Batches several sync requests into one call to the sync service. Each request's GET and POST
 * arguments are merged into two dictionaries when it joins. OnPreExecute turns them into the query
 * string and a single JSON "report" form field. On success, the same raw reply is deserialized
 * once per request into that request's own response type and handed back through ProcessResponse.
 * A static current host lets MergeOrCreate add requests to it while it is still idle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dramevio.Common.Requests.Core;
using Dramevio.Common.Utils;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Dramevio.Common.Requests.Remote
{
    public sealed class SyncRequestHost : AppDataRequest<DataResponse>
    {
        private const string _SYNC_URL_FORMAT =
            "/service/sync.jsp?SPID={0}&UserId={1}&av={2}&v={3}";

        private const string _REPORT_ID = "report";

        public SyncRequestHost(string apiHost, string userId, string spid, int apiVersion, int cloudAppVersion,
            params ISyncRequest[] requests)
            : base(string.Empty)
        {
            if (string.IsNullOrEmpty(userId))
                userId = "0";

            _urlBase =string.Format(apiHost + _SYNC_URL_FORMAT, spid, userId, apiVersion, cloudAppVersion);

            _requests = requests.ToList();

            _args = new Dictionary<string, string>();
            foreach (var request in requests)
                MergeGetArgs(request);

            _post = new Dictionary<string, string>();
            foreach (var request in requests)
                MergePostArgs(request);

            // Registered in the constructor, ahead of the handler that MergeOrCreate adds.
            OnResponseSuccess += ProcessSuccess;
        }

        public static SyncRequestHost MergeOrCreate(string apiHost, string userId, string spid, int apiVersion, int cloudAppVersion, 
            params ISyncRequest[] requests)
        {
            if (_current == null)
            {
                Debug.Log(string.Format("Create new sync request. Size = {0}", requests.Length));
                _current = new SyncRequestHost(apiHost, userId, spid, apiVersion, cloudAppVersion, requests);
                // The shared host is cleared only on success, after which the next call starts a
                // fresh one.
                _current.OnResponseSuccess += (sender, args) => _current = null;
                return _current;
            }
            
            // A host that has left Idle cannot take new arguments, so the requests go into a
            // separate host that is not stored as current.
            if(_current.State != RequestState.Idle)
            {
                Debug.LogWarning("Invalid sync request setup! Unable to merge sync requests!");
                return new SyncRequestHost(apiHost, userId, spid, apiVersion, cloudAppVersion, requests);
            }

            foreach (var request in requests)
                _current.Merge(request);

            Debug.Log(string.Format("Merge with existing sync request total size - {0}", _current._requests.Count));
            return _current;
        }

        private void Merge(ISyncRequest request)
        {
            _requests.Add(request);
            MergeGetArgs(request);
            MergePostArgs(request);
        }

        private void MergePostArgs(ISyncRequest request)
        {
            var args = request.CollectPostArgs();
            if (args == null)
                return;

            foreach (var pair in args)
            {
                // The POST key only detects clashes. Any repeated key is logged and its later
                // value dropped, whatever that value holds.
                if (_post.ContainsKey(pair.Key))
                {
                    Debug.LogError(string.Format("Failed to merge POST param {0}!", pair.Key));
                    continue;
                }

                _post.Add(pair.Key, pair.Value);
            }
        }

        private void MergeGetArgs(ISyncRequest request)
        {
            var args = request.CollectGetArgs();
            if (args == null)
                return;

            foreach (var pair in args)
            {
                if (_args.ContainsKey(pair.Key))
                {
                    // A repeated GET key with an equal value is merged silently. A different value
                    // is logged and the first value is kept, so featureIds "1" followed by "2"
                    // keeps "1".
                    if (_args[pair.Key] != pair.Value) {
                        Debug.LogError("Failed to merge GET sync request params!");
                    }
                    continue;
                }

                _args.Add(pair.Key, pair.Value);
            }
        }

        protected override DataRequestContext OnPreExecute(DataRequestContext context)
        {
            // Rebuilt from _urlBase on each call so the arguments are not appended twice.
            RequestUrl = _urlBase + AddCustomGetArguments();
            SetPostArguments();
            return base.OnPreExecute(context);
        }

        private string AddCustomGetArguments()
        {
            if (_args == null)
                return string.Empty;

            var sb = new StringBuilder();
            // Each pair is appended as &key=value after the base query, so {featureIds: "1,2"}
            // adds "&featureIds=1,2".
            foreach (var arg in _args)
            {
                sb.Append('&').Append(arg.Key);
                sb.Append('=').Append(arg.Value);
            }
            return sb.ToString();
        }
        
        private void SetPostArguments()
        {
            if (_post == null || _post.Count == 0)
                return;

            var form = new WWWForm();
            var sb = new StringBuilder("{");
            var count = 0;

            // Each value is taken to be a JSON object: its outer braces are cut and the bodies are
            // joined. For example, {"a":1} and {"b":2} become {"a":1,"b":2}. The keys of _post are
            // not written.
            foreach (var item in _post.Values) {
                if (item != null && item.Length >= 2) {
                    sb.Append(item.Substring(1, item.Length - 2));
                } else {
                    Debug.LogWarning("Inapropriate post data!");
                }
                if (++count < _post.Count)
                    sb.Append(',');
            }
            sb.Append('}');
            form.AddField(_REPORT_ID, sb.ToString());

            Context.wwwForm = form;
        }

        private void ProcessSuccess(IAppDataRequest sender, object response)
        {
            // Every request parses the whole raw reply with its own type, picking up only the
            // fields that type declares.
            _requests.ForEach(req => req.ProcessResponse(DeserializeResponse(RawResponse, req)));
        }

        /// <summary>
        /// An empty reply or any parse failure yields null, which ProcessResponse stores as the
        /// request's Result.
        /// </summary>
        private object DeserializeResponse(string rawResponse, ISyncRequest request)
        {
            if (string.IsNullOrEmpty(rawResponse))
                return null;

            try {
                return Json.DeserializeFromString(rawResponse, request.ResponseType);
            } catch(Exception ex) {
                Debug.Log("No updates - " + ex);
                return null;
            }
        }

        /// <summary>
        /// Shared by all MergeOrCreate calls; it holds the host that later calls merge into.
        /// </summary>
        private static SyncRequestHost _current;

        private readonly List<ISyncRequest> _requests;

        private readonly string _urlBase;

        private readonly Dictionary<string, string> _args;
        private readonly Dictionary<string, string> _post;
    }
}
