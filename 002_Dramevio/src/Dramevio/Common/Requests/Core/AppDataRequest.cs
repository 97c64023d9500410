/*
 * Runs one HTTP call through BestHTTP and turns its text reply into a typed result, reporting the
 * outcome through two events. Execute or ExecuteCoroutine clears Error, marks the request Running,
 * lets a subclass adjust the shared Context in OnPreExecute, then builds the HTTPRequest and sends
 * it, as GET when Context has no form and as POST otherwise. OnRequestCompleted classifies the
 * reply and sets Error, Response and State. OnPostExecute then raises OnResponseSuccess when State
 * is Processed, or OnResponseFailure otherwise. State guards the flow: a second ExecuteCoroutine
 * while Running only waits for the first, and a reply that arrives after Abort has set State to
 * Idle is dropped.
 */
using System;
using System.Collections;

using UnityEngine;

using BestHTTP;

using Dramevio.Common.Utils;

namespace Dramevio.Common.Requests.Core
{
	public class AppDataRequest<TResponseType> : IAppDataRequest
		where TResponseType: class
	{
		private const float _TIMEOUT = 20f;

		public event OnResponseHandler OnResponseSuccess;
		public event OnResponseHandler OnResponseFailure;

		private HTTPRequest RequestImpl { get; set; }
		protected DataRequestContext Context { get; private set; }

		public DataError Error { get; private set; }
		public RequestState State { get; private set; }

		public object Response { get; private set; }
		protected string RawResponse { get; private set; }

		/// <summary>
		/// Null until a run succeeds, and also null when Response is not a TResponseType, because
		/// the as cast never throws.
		/// </summary>
		public TResponseType Result { get { return Response as TResponseType; } }

		protected string RequestUrl
		{
			get { return Context.url; }
			set { Context.url = value; }
		}

		private int _prevDownloadedSize;
		/// <summary>
		/// While Running, each read returns only the growth since the previous read and stores the
		/// new total. For example, reads taken at 400 and then 1000 bytes return 400 and then 600.
		/// It returns 0 before the download length is known, the full total once the request has
		/// finished, and 0 when Idle.
		/// </summary>
		public int Downloaded
		{
			get
			{
				if (RequestImpl != null)
				{
					if (State == RequestState.Running)
					{
						if (RequestImpl.DownloadLength < 1)
						{
							return 0;
						}

						var downloaded = RequestImpl.Downloaded - _prevDownloadedSize;
						_prevDownloadedSize = RequestImpl.Downloaded;
						return downloaded;
					}
					else
					{
						return State != RequestState.Idle ? RequestImpl.Downloaded : 0;
					}
				}
				else
				{
					return 0;
				}
			}
		}

		/// <summary>
		/// Chains to the protected constructor first, so Context exists before the RequestUrl
		/// setter writes into it.
		/// </summary>
		public AppDataRequest(string requestUrl) : this()
		{
			RequestUrl = requestUrl;
		}

		protected AppDataRequest()
		{
			Context = new DataRequestContext();
		}

		public void Execute()
		{
			if (State == RequestState.Running) return;

			CoroutinesManager.Async(this.ExecuteCoroutine());
		}

		public IEnumerator Join()
		{
			while (State == RequestState.Running)
			{
				yield return new WaitForEndOfFrame();
			}
		}

		public virtual IEnumerator ExecuteCoroutine()
		{
			if (State == RequestState.Running)
			{
				yield return CoroutinesManager.Async(this.Join());
				yield break;
			}

			// Mark Running before sending, because OnRequestCompleted drops any reply that arrives
			// while State is not Running.
			Error = null;
			State = RequestState.Running;

			// Must run before InitializeRequestImpl, which reads Context to choose GET or POST;
			// CloseOrderRequest attaches its form here.
			Context = OnPreExecute(Context);

			InitializeRequestImpl();

			// start request
			yield return CoroutinesManager.Async(RequestImpl.Send());
		}

		/// <summary>
		/// Leaves State Idle in every case, so a reply that arrives afterwards fires neither event.
		/// </summary>
		public void Abort()
		{
			if (State == RequestState.Running)
			{
				try
				{
					RequestImpl.Abort();
				}
				catch (NotImplementedException)
				{
				}
			}

			State = RequestState.Idle;
		}

		private void InitializeRequestImpl()
		{
			var method = Context.wwwForm == null ? HTTPMethods.Get : HTTPMethods.Post;
			var request = new HTTPRequest(new Uri(RequestUrl), method, OnRequestCompleted);
			request.Timeout = TimeSpan.FromSeconds(_TIMEOUT);

			RequestImpl = request;
			
			// On Android a proxy is set only when the JVM properties http.proxyHost and
			// http.proxyPort are both non-empty.
			if (Application.platform == RuntimePlatform.Android)
			{
				var currentJavaObject = new AndroidJavaClass("java.lang.System");

				string proxyHost = currentJavaObject.CallStatic<string>("getProperty", "http.proxyHost");
				string proxyPort = currentJavaObject.CallStatic <string>("getProperty", "http.proxyPort");

				if (!string.IsNullOrEmpty (proxyHost) && !string.IsNullOrEmpty (proxyPort)) {
					var proxy = new System.Net.WebProxy(proxyHost, int.Parse (proxyPort));
					RequestImpl.Proxy = new HTTPProxy(proxy.Address);
				}
			}
			
			if (method == HTTPMethods.Post)
			{
				RequestImpl.SetFields(Context.wwwForm);
			}
		}

		private void OnRequestCompleted(HTTPRequest request, HTTPResponse response)
		{
			if (State != RequestState.Running)
			{
				Debug.Log("Received response but already processed or aborted!\n" + RequestUrl);
				return;
			}

			if (request.Exception == null && response != null && response.IsSuccess)
			{
			    RawResponse = response.DataAsText;

				DataResponse jsonCheck = null;
				try
				{
					jsonCheck = Json.DeserializeFromString<DataResponse>(RawResponse);
				}
				catch (Exception)
				{
					// we do nothing coz we still have a program specific responses
				}

				// A server-reported fail or failed becomes ServerResponseError with State Idle, so
				// the failure event fires even though HTTP succeeded. A body the probe cannot
				// parse does not count as a failure.
				if (jsonCheck != null && 
				    (jsonCheck.result == DataResponse.ResponseResults.fail
				    || jsonCheck.result == DataResponse.ResponseResults.failed))
				{
					Error = new DataError(DataErrorType.ServerResponseError, string.Format(
						"Server processing failed!\n{0}", RawResponse));
					State = RequestState.Idle;
				}
				else
				{
					Debug.Log(
						string.Format(@"<color=blue>{0} successfully executed</color>", new Uri(RequestUrl).GetLeftPart(UriPartial.Path)));

					try
					{
						// If deserializing throws, Response is null, Error is an empty DataError
						// and State is still Processed, so the success event fires with a null
						// response.
						Response = Json.DeserializeFromString(RawResponse, typeof (TResponseType));
						State = RequestState.Processed;
					}
					catch (Exception)
					{
						Response = null;
						Debug.Log(string.Format("No updates for {0}", typeof (TResponseType).Name));
						Error = new DataError();
						State = RequestState.Processed;
					}
				}
			}
			else
			{
				// Checked in this order: a transport exception, then a non-success status (both
				// give ServerError); anything left had no response and gives ConnectionError.
				if (request.Exception != null)
				{
					Error = new DataError(DataErrorType.ServerError, request.Exception.Message + " " + RequestUrl);
				}
				else if (response != null && !response.IsSuccess)
				{
					Error = new DataError(DataErrorType.ServerError, 
						string.Format("Server error: - {0}! Url - {1}", response.StatusCode, RequestUrl));
				}
				else
				{
					Error = new DataError(DataErrorType.ConnectionError, 
						string.Format("Server connection error - {0}! Url - {1}", request.State, RequestUrl));
				}

				State = RequestState.Idle;
			}
			
			OnPostExecute(Response);
		}

		protected virtual DataRequestContext OnPreExecute(DataRequestContext context)
		{
			return context;
		}

		/// <summary>
		/// If a success handler throws, its exception becomes an InternalHandlerError, State goes
		/// to Idle and the failure event fires as well.
		/// </summary>
		protected virtual void OnPostExecute(object response)
		{
			// if it's a success - handle success callback
			if (State == RequestState.Processed)
			{
				if (OnResponseSuccess == null) return;

				try
				{
					OnResponseSuccess(this, response);
				}
				catch (Exception e)
				{
					Error = new DataError(DataErrorType.InternalHandlerError,
						string.Format("Internal handler exception!\n{0}\n{1}",
						e.Message, e.StackTrace));

					Debug.LogWarning(Error);
					State = RequestState.Idle;

					OnFail();
				}
			}
			// otherwise fail callback
			else
			{
				OnFail();
			}
		}

		/// <summary>
		/// With no subscribers the error is only logged. If a failure handler throws, the exception
		/// becomes an InternalFailError and is logged, not rethrown.
		/// </summary>
		private void OnFail()
		{
			if (OnResponseFailure == null)
			{
				Debug.LogError(Error);
				return;
			}

			try
			{
				OnResponseFailure(this, Error);
			}
			catch (Exception e)
			{
				Error = new DataError(DataErrorType.InternalFailError,
					string.Format("Internal failure handler exception!\n{0}",
					e.Message));

				Debug.LogError(Error);
			}
		}

		/// <summary>
		/// Unlike OnPostExecute, this sets no State and lets handler exceptions propagate to the
		/// caller.
		/// </summary>
		protected void FireOnResponseSuccess(object response)
		{
			Response = response;

			if (OnResponseSuccess == null) return;
			
			OnResponseSuccess(this, response);
		}

		protected void FireOnResponseFailure()
		{
			Response = null;

			if (OnResponseFailure == null) return;
			
			OnResponseFailure(this, Error);
		}

		protected static string UrlEncode(string data)
		{
			return WWW.EscapeURL(data);
		}


		protected class DataRequestContext
		{
			public string url { get; set; }
			public WWWForm wwwForm { get; set; }
		}
	}
}
