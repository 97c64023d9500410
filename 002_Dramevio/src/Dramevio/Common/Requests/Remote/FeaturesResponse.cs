/*
 * Describes a required two-level map of features keyed by string, each with a type, a name and
 * string cutoffs that default to an empty map. The timestamp is read as a number.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Remote
{
	public class FeaturesResponse : DataResponse
	{
		[JsonProperty(Required = Required.Always)]
		public Dictionary<string, Dictionary<string, Feature>> features;

		public long featuresTimestamp;

		public class Feature
		{
			public string type;
			public string name;
			public Dictionary<string, string> cutoffs = new Dictionary<string, string>();
		}
	}
}
