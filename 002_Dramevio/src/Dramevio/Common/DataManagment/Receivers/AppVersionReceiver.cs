/*
 * Checks whether the app and content version need refreshing and reports the outcome through
 * FireOnReceive. The constructor decides up front. If a cached version response is younger than
 * one day, no request is built and ReceiveInternal reports success at once. Otherwise it builds a
 * version request for the first feature, merges it into a sync request host and subscribes to its
 * outcome. On success the response must yield a content version. When it also carries an app
 * update, completion waits on the update check coroutine.
 */
using System;
using Dramevio.Common.AppResourcesEditor.Model;
using Dramevio.Common.Requests.Core;
using Dramevio.Common.Requests.Remote;
using Dramevio.Core;
using Dramevio.Hospitality;
using Dramevio.PlatformUtils;
using Dramevio.StringExtentions;
using UnityEngine;

namespace Dramevio.Common.DataManagment.Receivers
{
	public class AppVersionReceiver : BaseReceiver
	{
		/// <summary>
		/// 24 * 60 = 1440 minutes, one day. A response received 10 hours ago skips the request; one
		/// received 30 hours ago triggers it.
		/// </summary>
		const float _UPDATE_INTERVAL_MINUTES = 24 * 60;

		readonly AppVersionRequest _versionInfoRequest;
		readonly SyncRequestHost _syncVersionRequest;

		/// <summary>
		/// Zero when the constructor returned early and no sync request exists.
		/// </summary>
		public override int DownloadedBytes
		{
			get
			{
				if (_syncVersionRequest == null)
					return 0;
				return _syncVersionRequest.Downloaded;
			}
		}

		public AppVersionReceiver()
			: base(true)
		{
			new ApplicationUpdateService().CheckDeleteTempUpdateFile();
			// Returning here leaves both request fields null, which ReceiveInternal and Dispose
			// check for.
			if (AppSettings.Instance.UserSettings.ContentVersionResponse != null &&
			    AppSettings.Instance.UserSettings.ContentVersionResponse.receiveTime > DateTime.UtcNow - TimeSpan.FromMinutes(_UPDATE_INTERVAL_MINUTES))
			{
				Debug.Log("<color=blue>app version update not needed</color>");
				return;
			}

			_versionInfoRequest = new AppVersionRequest(AppSettings.Instance.APP_VERSION, AppSettings.Instance.Features[0].FeatureId);

			_syncVersionRequest = SyncRequestHost.MergeOrCreate(
								  UnitySingleton<App>.Instance.ServerInfo.apiHost,
								  AppSettings.Instance.AuthSettings.UserID,
								  AppSettings.Instance.SPID,
								  AppSettings.Instance.API_VERSION,
								  AppSettings.Instance.CLOUDAPP_VERSION, _versionInfoRequest);
			
			_syncVersionRequest.OnResponseSuccess += (o, e) => OnVersionInfoReceived();
			_syncVersionRequest.OnResponseFailure += OnVersionInfoFailed;
		}

		protected override void ReceiveInternal()
		{			
			if (_versionInfoRequest == null)
				FireOnReceive(true, string.Empty);
			else
				_syncVersionRequest.Execute();
		}

		void OnVersionInfoReceived()
		{
			AppVersionResponse appVersionResponse = _versionInfoRequest.Result;
			AppContentData contentData;
			
			if (appVersionResponse == null || !appVersionResponse.TryGetContentVersion(AppSettings.Instance.Features[0].FeatureId, AppSettings.Instance.APP_VERSION, out contentData))
			{
				FireOnReceive(false, "Unable to receive content version!");
				return;
			}

			// Only a response with a found content version becomes the cached one whose
			// receiveTime the constructor's one-day check reads.
			if (contentData != null)
			{
				AppSettings.Instance.UserSettings.ContentVersionResponse = appVersionResponse;
			}

			if (appVersionResponse.appUpdate != null)
			{
				// With an update present, success is reported only through the first callback
				// passed to CheckNewAppVersion. The second callback clears the cache when an
				// update is launched.
				CoroutinesManager.Async(new ApplicationUpdateService().CheckNewAppVersion(appVersionResponse.appUpdate, () => FireOnReceive(true,string.Empty), ()=>{
					Debug.Log("Application update launched. Clearing all previous cache.");
					App.ClearCache();
				}));
			}
			else
			{
				FireOnReceive(true, string.Empty);
			}
		}

		void OnVersionInfoFailed(IAppDataRequest sender, object response)
		{
			FireOnReceive(false, sender.Error);
		}

		public override void Dispose()
		{
			base.Dispose();
			if (_syncVersionRequest != null)
			{
				if (_syncVersionRequest.State == RequestState.Running)
				{
					_syncVersionRequest.Abort();
				}
			}
		}
	}
}
