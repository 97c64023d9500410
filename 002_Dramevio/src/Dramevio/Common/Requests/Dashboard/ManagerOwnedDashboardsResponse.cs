/*
 * Describes the manager-owned dashboards reply: a map keyed by string whose entries each hold an
 * expiry string, plus a timestamp string. Deserialization fails if the map is absent.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Dashboard
{
	public class ManagerOwnedDashboardsResponse : DataResponse
	{
		[JsonProperty(Required = Required.Always)]
		public Dictionary<string, ManagerOwnedDashboard> managerOwnedDashboards;

		public string managerOwnedDashboardsTimestamp;

		public class ManagerOwnedDashboard
		{
			public string expires;
		}
	}
}
