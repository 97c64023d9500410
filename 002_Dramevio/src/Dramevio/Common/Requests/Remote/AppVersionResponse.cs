/*
 * Describes a reply holding content versions keyed first by feature id and then by app version,
 * both as strings, plus an optional update notice and a timestamp. Both lookups convert their int
 * arguments to strings to match those keys, and return null when either key is missing.
 */
using System.Collections.Generic;

using Dramevio.Common.Requests.Core;

using UnityEngine;

namespace Dramevio.Common.Requests.Remote
{
	public class AppVersionResponse : DataResponse
	{
		public Dictionary<string, Dictionary<string, AppContentData>> appContentVersionsByFeatures = new Dictionary<string, Dictionary<string, AppContentData>>();
		public VersionInfo appUpdate;
		public long appContentVersionsByFeaturesTimestamp;

		/// <summary>
		/// Scans both levels linearly and returns the same result as TryGetContentVersion.
		/// </summary>
		public AppContentData GetContentVersion(int featureId, int appVersionNeeded)
		{
			foreach (var feature in appContentVersionsByFeatures)
			{
				if (feature.Key == featureId.ToString())
				{
					foreach (var versions in feature.Value)
					{
						if (versions.Key == appVersionNeeded.ToString())
						{
							return versions.Value;
						}
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Uses direct dictionary lookups: featureId 5 and appVersion 12 read key "5" and then
		/// "12", and return true only when both exist.
		/// </summary>
		public bool TryGetContentVersion(int featureId, int appVersion, out AppContentData data)
		{
			Dictionary<string, AppContentData> contentData;
			if (appContentVersionsByFeatures.TryGetValue(featureId.ToString(), out contentData) 
				&& contentData.TryGetValue(appVersion.ToString(), out data))
			{
				return true;
			}

			data = null;
			return false;
		}

		public class VersionInfo
		{
			public string description;
			public bool forceUpdate;
			public string url;
			public int version;
		}
	}

	public class AppContentData
	{
		public int version;
		public int subversion;
    }
}
