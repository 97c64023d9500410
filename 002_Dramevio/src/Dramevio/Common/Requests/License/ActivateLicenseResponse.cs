/*
 * Describes the activation reply: license type, result text, description, error code and counts,
 * all as strings. It also holds lists of granted packages and features, each with a name, duration
 * and hour limit, plus a role that carries a congratulation message.
 */
using System.Collections.Generic;

using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.License
{
	public class ActivateLicenseResponse : DataResponse
	{
		public string LicenseType;
		public string Result;
		public string Description;
		public string ErrorCode;
		public string ValidNum;
		public string ValidFeatureNum;
		public List<LicensePackage> Packages;
		public List<LicenseFeature> Features;
		public LicenseRole Role;

		public class LicensePackage
		{
			public string Name;
			public string Duration;
			public string LimitHour;
			public string PackageId;
		}

		public class LicenseFeature
		{
			public string Name;
			public string Duration;
			public string LimitHour;
			public string FeatureId;
		}
		
		public class LicenseRole
		{
			public string role;
			public string congratulationMessage;
		}
	}
}
