/*
 * Asks for app update and content-version information for one feature. The GET arguments carry the
 * feature id twice, the app version, and a content timestamp fixed at 0. The POST arguments carry
 * the user's language wrapped as JSON.
 */
using System.Collections.Generic;

using Dramevio.Common.Utils;
using Dramevio.Core;

namespace Dramevio.Common.Requests.Remote
{
	public class AppVersionRequest : SyncRequest<AppVersionResponse>
	{
		private const string STORE_ANDROID_PLATFORM_KEY = "android_google";
		private const string DRAMEVIO_ANDROID_PLATFORM_KEY = "android";
		private const string STORE_APPLE_PLATFORM_KEY = "apple";
		private const string DRAMEVIO_APPLE_PLATFORM_KEY = "apple_enterprise";
		private const string WINDOWS_PLATFORM_KEY = "windows";

		private readonly int _featureId;
		private readonly int _appVersion;

		public AppVersionRequest(int appVersion, int featureId)
		{
			_appVersion = appVersion;
			_featureId = featureId;
		}
		
		public override Dictionary<string, string> CollectGetArgs()
		{
			var getParameters = new Dictionary<string, string>(1)
			                    	{
										{"featureIds", _featureId.ToString()},
										{"appFeatureId", _featureId.ToString()},
			                    		{"appVersion", _appVersion.ToString()},
			                    		{"appContentVersionsByFeaturesTimestamp", "0"}
			                    	};

			// The platform argument is added only when the resolved key is not "android", so that
			// platform sends none.
			var targetPlatform = PlatformKeys.Resolve();
			if (targetPlatform != DRAMEVIO_ANDROID_PLATFORM_KEY)
				getParameters.Add("platform", targetPlatform);

			return getParameters;
		}

		public override Dictionary<string, string> CollectPostArgs()
		{
			var data = new Dictionary<string, string>(1)
			           	{
			           		{"userLocale", AppSettings.Instance.UserSettings.Language.ToString()}
			           	};

			// The language is nested: a userLocale map is serialized to JSON and sent as the value
			// of a userLocale field.
			var args = new Dictionary<string, string>(1)
			{
				{"userLocale", Json.SerializeToString(data, true)}
			};

			return args;
		}
	}
}
