/*
 * Holds the base fields shared by server replies: the server's result status and timings, plus
 * receiveTime, which is stamped in UTC when the object is constructed.
 */
using System;

namespace Dramevio.Common.Requests.Core
{
	public class DataResponse
	{
		public enum ResponseResults
		{
			none,
			success,
			fail,
			failed
		}

		// server side execution info
		public int serverProcessingTime;
		public long serverTime;
		public ResponseResults result;

		// client side info
		public DateTime receiveTime;

		public DataResponse()
		{
			this.receiveTime = DateTime.UtcNow;
		}
	}
}
