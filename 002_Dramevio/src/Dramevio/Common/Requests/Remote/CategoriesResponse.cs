/*
 * Describes categories keyed by feature; each holds category data by id and id lists by key. The
 * packages and subCategories arrays default to empty, so absent keys never read as null. The
 * top-level map is required.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Remote
{
	public class CategoriesResponse : DataResponse
	{
		[JsonProperty(Required = Required.Always)]
		public Dictionary<string, Categories> categoriesByFeatures;
		public long categoriesByFeaturesTimestamp;

		public class Categories
		{
			public Dictionary<string, CategoryData> categories;
			public Dictionary<string, List<string>> categoryIds;
		}

		public class CategoryData
		{
			public string name;
			public string icon;
			public string[] packages = new string[0];
			public string[] subCategories = new string[0];
		}
	}
}
