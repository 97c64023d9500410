/*
 * Asks for the features visible to a user, sending the last known featuresTimestamp and the user
 * id as GET arguments.
 */
using System.Collections.Generic;

namespace Dramevio.Common.Requests.Remote
{
	public class FeaturesRequest : SyncRequest<FeaturesResponse>
	{
		private readonly string _userId;
		private readonly long   _timestamp;

		public FeaturesRequest(long timestamp, string userId)
		{
			_timestamp = timestamp;
			_userId = userId;
		}

		public override Dictionary<string, string> CollectGetArgs()
		{
			var getParameters = new Dictionary<string, string>(1)
			{
				{"featuresTimestamp", _timestamp.ToString()},
				{"UserId", _userId}
			};
			
			return getParameters;
		}
	}
}
