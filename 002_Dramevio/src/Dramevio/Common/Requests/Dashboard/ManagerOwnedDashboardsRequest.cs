/*
 * Asks for the manager-owned dashboard list, sending the caller's last known timestamp as the
 * single argument managerOwnedDashboardsTimestamp, written as a decimal string.
 */
using System.Collections.Generic;

using Dramevio.Common.Requests.Remote;

namespace Dramevio.Common.Requests.Dashboard
{
	public class ManagerOwnedDashboardsRequest : SyncRequest<ManagerOwnedDashboardsResponse>
	{
		private long _timeStamp;

		public ManagerOwnedDashboardsRequest(long managerOwnedDashboardsTimestamp)
		{
			_timeStamp = managerOwnedDashboardsTimestamp;
		}

		public override Dictionary<string, string> CollectGetArgs()
		{
			return new Dictionary<string, string>() { {"managerOwnedDashboardsTimestamp", _timeStamp.ToString()} };
		}
	}
}
