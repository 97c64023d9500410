/*
 * Adds a single Result string to the base status fields of a reply.
 */
using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.License
{
	public class ActivateLicense2Response : DataResponse
	{
		public string Result;
	}
}
