/*
 * Downloads a URL through BestHTTP in one of two modes. A plain GET stores the body bytes as
 * Response. A streaming GET appends fragments to the cache path plus ".part", resumes with a Range
 * header from that file's size, and renames it to the cache path once the stream finishes. Execute
 * or ExecuteCoroutine starts a run only from Idle; BestHTTP then calls OnRequestCompleted or
 * OnRequestPartCompleted, which set State, Error and Response and hand off to OnPostExecute, which
 * raises the success or failure event. The fields _isReloading, _downloadOffset and ETag carry
 * resume state from one run to the next.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using BestHTTP;
using Dramevio.Common.Requests.Core;
using UnityEngine;

namespace Dramevio.Common.Requests.Resources
{
	public class ResourceRequest : IAppDataRequest, IDisposable
	{
		/// <summary>
		/// BestHTTP hands over streamed data in fragments of this size, and one callback may
		/// deliver several of them.
		/// </summary>
		const int _PARTIAL_CHUNK_SIZE = 1048576; //1mb
		const string _PARTIAL_SUFFIX = ".part";

		/// <summary>
		/// HTTP 416, Range Not Satisfiable: the partial file is discarded and the download restarts
		/// from zero.
		/// </summary>
		const int _BAD_RANGE_HEADER = 416;

		public string ETag { get; private set; }

		public event OnResponseHandler OnResponseSuccess;
		public event OnResponseHandler OnResponseFailure;

		protected HTTPRequest RequestImpl { get; set; }
		public bool IsStreaming { get; protected set; }
		public DataError Error { get; private set; }
		public RequestState State { get; private set; }
		/// <summary>
		/// In streaming mode Response is the boolean true rather than bytes, so Data is null there.
		/// </summary>
		public byte[] Data { get { return Response as byte[]; } }
		public object Response { get; private set; }
		public HTTPResponse HttpResponse { get; private set; }

		protected string RequestUrl { get; set; }
		
		/// <summary>
		/// When true, the next run asks for the bytes after _downloadOffset instead of the whole
		/// resource.
		/// </summary>
		protected bool _isReloading;
		/// <summary>
		/// Counts the bytes already written to the .part file; it grows with each fragment
		/// appended.
		/// </summary>
		protected int _downloadOffset;
		protected int _downloadLength;
		protected readonly string _streamingCachePath;

		protected float _progress;
		/// <summary>
		/// In streaming mode the request's own counters are preferred when nonzero, so the ratio
		/// spans the whole file across resumed runs; for example, 3145728 of 10485760 bytes gives
		/// 0.3. In plain mode a running request reports BestHTTP's ratio, Idle reports 0, and any
		/// other state reports 1.
		/// </summary>
		public float Progress
		{
			get
			{
				if(IsStreaming)
				{
					if((State == RequestState.Idle) && (!_isReloading))
					{
						return 0;
					}
					if(RequestImpl == null)
					{
						return 0;
					}
					var dl = _downloadLength != 0 ? _downloadLength : RequestImpl.DownloadLength;
					if(dl < 1)
					{
						return 0;
					}
					var df = _downloadOffset != 0 ? _downloadOffset : RequestImpl.Downloaded;
					return (float)df/(float)dl;
				}
				else
				{
					if((State == RequestState.Running) && (RequestImpl != null))
					{
						if(RequestImpl.DownloadLength < 1)
						{
							return 0F;
						}
						return (float)RequestImpl.Downloaded / (float)RequestImpl.DownloadLength;
					}
					else
					{
						return State == RequestState.Idle ? 0F : 1.0F;
					}
				}
			}
		}
		
		private int _prevDownloadedSize;
		/// <summary>
		/// Returns only the bytes received since the previous read, not a total: readings of 500
		/// and then 800 return 500 and then 300. Reading it therefore changes state.
		/// </summary>
		public int Downloaded
		{
			get
			{
				if((RequestImpl == null) || (State != RequestState.Running))
				{
					return 0;
				}
				if(RequestImpl.DownloadLength < 1)
				{
					return 0;
				}
				var dld = RequestImpl.Downloaded;
				var ret = dld - _prevDownloadedSize;
				_prevDownloadedSize = dld;
				return ret;
			}
		}

		/// <summary>
		/// Streaming constructor. A non-null eTag is compared with the server's ETag, and a
		/// mismatch throws away the partial download.
		/// </summary>
		public ResourceRequest(string requestUrl, string streamingCachePath, string eTag = null)
		{
			ETag = eTag;
			_isReloading = false;
			_downloadOffset = 0;
			_streamingCachePath = streamingCachePath;
			IsStreaming = true;
			RequestUrl = requestUrl;
		}
		
		/// <summary>
		/// Plain constructor: the body is kept in memory and nothing is written to disk.
		/// </summary>
		public ResourceRequest(string requestUrl)
		{
			IsStreaming = false;
			RequestUrl = requestUrl;
		}

        /// <summary>
        /// Does nothing unless Idle, so a call while running, or after a successful run left the
        /// state Processed, is ignored.
        /// </summary>
        public void Execute()
		{
			if(State != RequestState.Idle)
			{
				return;
			}
            
			CoroutinesManager.Async(ExecuteCoroutine());
		}

		/// <summary>
		/// Waits frame by frame until the current run leaves Running.
		/// </summary>
		public IEnumerator Join()
		{
			while (State == RequestState.Running) 
			{
				yield return new WaitForEndOfFrame();
			}
		}

		/// <summary>
		/// If a run is already in progress, this waits for it instead of starting a second one.
		/// </summary>
		public virtual IEnumerator ExecuteCoroutine()
		{
			if(State != RequestState.Idle)
			{
				yield return CoroutinesManager.Async(Join());
				yield break;
			}
			Error = null;
			if(!_isReloading)
			{
				_progress = 0F;
			}

			//Download with incomplete partial, but etag not cleared
			var incompletePath = _streamingCachePath + _PARTIAL_SUFFIX;
			// A .part file left by an earlier run, with no resume pending, becomes the resume
			// point. A 4 MB file gives an offset of 4194304 and the header "bytes=4194304-"; the
			// int cast limits this to files under 2 GB.
			if(File.Exists(incompletePath) && (!_isReloading))
			{
				_isReloading = true;
				using(var r = File.OpenRead(incompletePath))
				{
					_downloadOffset = (int)r.Length;
				}
			}
			State = RequestState.Running;
			InitializeRequestImpl();

			// On Android the JVM's http.proxyHost and http.proxyPort properties are read, and when
			// both are set the request goes through that proxy; a port that is not numeric makes
			// int.Parse throw.
			if (Application.platform == RuntimePlatform.Android)
			{
				var javaSystem = new AndroidJavaClass("java.lang.System");
				var proxyHost = javaSystem.CallStatic<string>("getProperty", "http.proxyHost");
				var proxyPort = javaSystem.CallStatic<string>("getProperty", "http.proxyPort");

				if (!string.IsNullOrEmpty(proxyHost) && !string.IsNullOrEmpty(proxyPort))
				{
					var systemWebProxy = new WebProxy(proxyHost, int.Parse(proxyPort));
					RequestImpl.Proxy = new HTTPProxy(systemWebProxy.Address);
				}
			}

            yield return CoroutinesManager.Async(RequestImpl.Send());
		}

		/// <summary>
		/// Each mode gets its own completion callback; only streaming mode sets the fragment size
		/// and the open-ended Range header.
		/// </summary>
		private void InitializeRequestImpl()
		{
			//Execute default request if not IsStreaming
			if (!IsStreaming)
			{
				RequestImpl = new HTTPRequest(new Uri(RequestUrl), HTTPMethods.Get, OnRequestCompleted);
			}
			//Use streaming
			else
			{
				RequestImpl = new HTTPRequest(new Uri(RequestUrl), HTTPMethods.Get, OnRequestPartCompleted);
				RequestImpl.UseStreaming = true;
				RequestImpl.StreamFragmentSize = _PARTIAL_CHUNK_SIZE;
				if (_isReloading)
				{
					RequestImpl.SetHeader("Range", string.Format("bytes={0}-", _downloadOffset));
				}
			}
			// Resets the baseline that Downloaded subtracts from, so the first reading of a new
			// run counts from zero.
			_prevDownloadedSize = 0;
		}

		/// <summary>
		/// Calls BestHTTP's abort only while running and ignores NotImplementedException from it.
		/// The state becomes Idle in every case, so late callbacks hit the Running guard and are
		/// dropped, and the request can be executed again.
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

        /// <summary>
        /// Deletes only the .part file; a completed file at the cache path is left in place.
        /// </summary>
        public void Dispose()
		{
			ClearTempCache();
		}

		public void ClearTempCache()
		{
			var path = _streamingCachePath + _PARTIAL_SUFFIX;
			if (File.Exists(path))
			{
				File.Delete(path);
			}
		}

		/// <summary>
		/// Streaming callback, which may run several times per request as fragments arrive. Every
		/// error path sets Idle and keeps _isReloading true when bytes are already on disk, so the
		/// next Execute resumes.
		/// </summary>
		private void OnRequestPartCompleted(HTTPRequest originalRequest, HTTPResponse response)
		{
			if (State != RequestState.Running)
			{
				Debug.Log("Received response but already processed or aborted!\n" + RequestUrl);
				return;
			}

			if (originalRequest.Exception != null)
			{
				Error = new DataError(DataErrorType.ServerError, originalRequest.Exception.Message);
                
				Debug.LogError(Error);

				if(_downloadOffset > 0)
				{
					_isReloading = true;
				}
				State = RequestState.Idle;
				OnPostExecute(null);
				return;
			}

			if (response == null)
			{
				Error = new DataError();
				State = RequestState.Idle;
				if(_downloadOffset > 0)
				{
					_isReloading = true;
				}
			    
				OnPostExecute(null);
				return;
			}

			if (!response.IsSuccess)
			{
				Error = new DataError(DataErrorType.ServerError,
				                               string.Format("Server error: - {0}! Url - {1}",
				                                               response.StatusCode, RequestUrl));

				State = RequestState.Idle;
				// After a 416 the offset is reset to 0, so _isReloading ends false and the next
				// run downloads everything; other errors keep resuming from the current offset.
				if (response.StatusCode == _BAD_RANGE_HEADER)
				{
					ClearTempCache();
					_downloadOffset = 0;
				}
				_isReloading = _downloadOffset > 0;

				OnPostExecute(null);
				return;
			}

			var newEtag = string.Empty;
			if (response.HasHeader("ETag"))
			{
				newEtag = response.GetFirstHeaderValue("ETag");
				// A known ETag that differs from the server's means the resource changed. The
				// partial bytes are discarded, the new ETag is adopted and a fresh download is
				// left for the next run. When no ETag is known, any value is accepted.
				if(!string.IsNullOrEmpty(ETag) && (ETag != newEtag))
				{
					Error = new DataError(DataErrorType.ServerResponseError, "Resource consistency broken! Reloading!\n" + RequestUrl);
					Debug.Log(Error);
					RequestImpl.Abort();
					State = RequestState.Idle;
					ETag = newEtag;
					ClearTempCache();
					_downloadOffset = 0;
					_isReloading = false;

					OnPostExecute(null);
					return;
				}
				ETag = newEtag;
			}

			var range = response.GetRange();

			if (_isReloading)
			{
				//No partial support. Start from the beginning
				if (range == null)
				{
					Debug.Log("No partial support! Reloading full");
					ClearTempCache();
					_downloadOffset = 0;
					_isReloading = false;
				}
			}

			if (range == null)
			{
				_downloadLength = RequestImpl.DownloadLength;
			}
			else
			{
				_downloadLength = range.ContentLength;
			}

			try
			{
				var cacheDir = Path.GetDirectoryName(_streamingCachePath + _PARTIAL_SUFFIX);
				if (!Directory.Exists(cacheDir))
					Directory.CreateDirectory(cacheDir);

				// With no new fragments yet, the method returns with State still Running and waits
				// for a later callback.
				var fragments = response.GetStreamedFragments();
				if(fragments == null)
				{
					return;
				}
				// Append mode creates the file when it is missing and otherwise adds after the
				// bytes already there.
				using (var fs = new FileStream(_streamingCachePath + _PARTIAL_SUFFIX, FileMode.Append))
				{
					foreach (var streamedFragment in fragments)
					{
						fs.Write(streamedFragment, 0, streamedFragment.Length);
						_downloadOffset += streamedFragment.Length;
						_downloadLength = range == null ? RequestImpl.DownloadLength : range.ContentLength;
					}
				}

				if (response.IsStreamingFinished)
				{
					Debug.Log("Download finished!");
					// The finished file is renamed into place; File.Move fails if a file already
					// sits at the cache path, and that lands in the catch below.
					File.Move(_streamingCachePath + _PARTIAL_SUFFIX, _streamingCachePath);
					HttpResponse = response;
					State = RequestState.Processed;
					
					// A non-null marker, so OnPostExecute takes the success path even though there
					// is no byte payload.
					Response = true;
					OnPostExecute(Response);
				}
			}
			catch (Exception exception)
			{
				Error = new DataError(DataErrorType.InternalHandlerError, "Partial download caching failed!\n" + RequestUrl + "\n" + exception.Message);
				Debug.LogError(Error.error);
				State = RequestState.Idle;
				if(_downloadOffset > 0)
				{
					_isReloading = true;
				}
				OnPostExecute(null);
			}
		}

	    /// <summary>
	    /// Plain-mode callback. The state is set to Idle first and becomes Processed only on
	    /// success; on failure Response stays null, so OnPostExecute routes to OnFail.
	    /// </summary>
	    private void OnRequestCompleted(HTTPRequest originalRequest, HTTPResponse response)
		{
			if (State != RequestState.Running)
			{
				Debug.Log("Received response but already processed or aborted!\n" + RequestUrl);
                return;
			}
		    State = RequestState.Idle;

            // The branches are checked in order: success, transport exception, a non-success
            // status, and finally no response without an exception, which is reported with
            // BestHTTP's request state.
            if (originalRequest.Exception == null && response != null && response.IsSuccess)
            {
                Debug.Log("<color=blue>" + RequestUrl + " successfully executed</color>");
                HttpResponse = response;

                Response = response.Data;
                State = RequestState.Processed;
            }
            else if (originalRequest.Exception != null)
            {
                Debug.Log("<color=red>Cant get " + RequestUrl + "</color>");
                Error = new DataError(DataErrorType.ServerError, originalRequest.Exception.Message);

                Debug.LogError(Error);
            }
            else if (response != null && !response.IsSuccess)
            {
                Error = new DataError(DataErrorType.ServerError,
                                               string.Format("Server error: - {0}! Url - {1}",
                                                             response.StatusCode, RequestUrl));
            }
            else
            {
                Error = new DataError(DataErrorType.ConnectionError,
                                               string.Format("Server connection error - {0}! Url - {1}",
                                                              originalRequest.State, RequestUrl));
            }

            OnPostExecute(Response);
		}

		/// <summary>
		/// A non-null response goes to OnResponseSuccess, and if no handler is attached nothing is
		/// raised. An exception thrown by the success handler is turned into an internal error,
		/// sets Idle and is reported through OnFail. A null response goes straight to OnFail.
		/// </summary>
		protected virtual void OnPostExecute(object response)
		{
			if (response != null)
			{
			    if (OnResponseSuccess != null)
			    {
			        try
			        {
			            OnResponseSuccess(this, response);
			        }
			        catch (Exception exception)
			        {
			            Error = new DataError(DataErrorType.InternalHandlerError, "Internal handler exception!\n"+exception.Message+"\n"+exception.StackTrace);
			            Debug.LogWarning(Error);
			            State = RequestState.Idle;
			            OnFail();
			        }
			    }
			}
			else
			{
				OnFail();
			}
		}

		/// <summary>
		/// Raises OnResponseFailure with the current Error, or logs it when no handler is attached;
		/// if the handler throws, Error is replaced by an internal error and logged.
		/// </summary>
		private void OnFail()
		{
			if (OnResponseFailure != null)
			{
				try
				{
					OnResponseFailure(this, Error);
				}
				catch(Exception exception)
				{
                    Error = new DataError(DataErrorType.InternalFailError, "Internal handler exception!\n"+exception.Message);
					Debug.LogError(Error);
				}
			}
			else
			{
				Debug.LogError(Error);
			}
		}
	}
}
