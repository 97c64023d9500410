/*
 * Obtains the resource manifest and hands it to AppResourcesManager. If the server manifest's
 * version differs from the stored content version, it restarts the app instead. ReceiveInternal
 * picks one of three paths: reuse the loaded manifest when no load is needed, read the JSON
 * directly when DLC is off, or fall back to the base receiver's download.
 */
using Dramevio.Common.AppResourcesEditor.Model;
using Dramevio.Common.DataManagment;
using Dramevio.Common.DataManagment.Receivers;
using Dramevio.Core;

namespace Dramevio.Hospitality.DataManagment.Receivers
{
	public class ResourceManifestReceiver : ResourceJsonReceiver<AppResourcesManifest>
	{
		public ResourceManifestReceiver() : base("manifest", ResolveUrl())
		{
			OnProcessed += OnManifestRecieved;
		}

		/// <summary>
		/// With DLC on, version 5, sub-version 2 and an Android platform give mediaHost +
		/// MEDIA_SUFIX + "5/2/manifest_Android.json". With DLC off the path starts with RESP +
		/// "Editor/dlc/" and gets no ".json" extension.
		/// </summary>
		static string ResolveUrl()
		{
			var t = UnityEngine.Application.platform;
			var v = AppSettings.Instance.UserSettings.ContentVersion(AppSettings.Instance.Features[0].FeatureId);
			var sv = AppSettings.Instance.UserSettings.ContentSubVersion(AppSettings.Instance.Features[0].FeatureId);
			var finalUrl = "manifest" + "_" + t;
			var baseUrl = string.Empty;
			if (AppSettings.Instance.USE_DLC)
			{
				baseUrl = UnitySingleton<App>.Instance.ServerInfo.mediaHost + AppSettings.Instance.MEDIA_SUFIX + v + "/" + sv;
				finalUrl += ".json";				
			}
			else
			{
				baseUrl = RESP + "Editor/dlc/" + v + "/" + sv;
			}
			return baseUrl + "/" + finalUrl;
		}

		protected override void ReceiveInternal()
		{
			if (!UnitySingleton<AppResourcesManager>.Instance.IsManifestLoadNeeded())
			{
				Discard(UnitySingleton<AppResourcesManager>.Instance.Manifest);
				FireOnReceive(true, string.Empty);
				return;
			}

			if (!AppSettings.Instance.USE_DLC)
			{
				var loaded = LoadResourceFromJson<AppResourcesManifest>(ResolveUrl());
				Discard(loaded, true);
				FireOnReceive(true, string.Empty);
				return;
			}

			base.ReceiveInternal();
		}

		void OnManifestRecieved(AppResourcesManifest manifest)
		{
			//Manifest changed on server, need to fully restart app and recache resources
			if (manifest.version != AppSettings.Instance.UserSettings.ContentVersion(AppSettings.Instance.Features[0].FeatureId))
			{
				// Loading is stopped before the cache is cleared and the scene reloaded, and this
				// manifest is not passed on for processing.
				DataLoadingController.StopAll();
				App.ClearCache(withReloadScene: true);
				return;
			}

			UnitySingleton<AppResourcesManager>.Instance.ProcessLoadedManifest(manifest);
		}
	}
}
