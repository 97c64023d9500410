/*
 * Asks for the categories of one or more features. The ids are stored as strings and comma-joined
 * into featureIds, so ids 2 and 9 give "2,9". Deep nesting is always requested.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dramevio.Common.Requests.Remote
{
	public class CategoriesRequest : SyncRequest<CategoriesResponse>
	{
		private readonly string[] _featureIds;
		private readonly long _timestamp;

		public CategoriesRequest(long timestamp, params int [] featureIds)
		{
			_timestamp = timestamp;
			_featureIds = featureIds.Select(id => id.ToString()).ToArray();
		}

		public override Dictionary<string, string> CollectGetArgs()
		{
			// Builds the list with a trailing comma and then trims it, so an empty id list yields
			// an empty string.
			var ids = _featureIds.Aggregate(string.Empty, (current, id) => current + id + ',');

			var getParameters = new Dictionary<string, string>(1)
			                    	{
										{"categoriesByFeaturesTimestamp", _timestamp.ToString()},
			                    		{"useDeepNesting", "true"},
				                        {"featureIds", ids.TrimEnd(',')}
			                    	};

			return getParameters;
		}
	}
}
