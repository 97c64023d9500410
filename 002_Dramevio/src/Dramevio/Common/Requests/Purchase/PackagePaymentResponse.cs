/*
 * Describes the nested payment catalogue for a package: payment types hold validity periods, and
 * each period holds vendors with price and item details. String fields default to empty, so absent
 * keys read as empty rather than null, while absent lists stay null.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

namespace Dramevio.Common.Requests.Purchase
{
	public class PackagePaymentResponse
	{
		[JsonProperty("PaymentTypes")]
		public List<PaymentType> paymentTypes;

		[JsonProperty("packageName ")]                                        
		public string packageName = string.Empty;

		public string packagePhoto = string.Empty;
	}

	public class PaymentType
	{
		[JsonProperty("ValidityPeriods")]
		public List<ValidityPeriod> validityPeriods;

		public string Name = string.Empty;
		public string Description = string.Empty;
	}

	public class ValidityPeriod
	{
		[JsonProperty("Vendors")]
		public List<Vendor> vendors;

		/// <summary>
		/// Every period value, including price and days, arrives as text.
		/// </summary>
		public string optionId = string.Empty;
		public string validDays = string.Empty;
		public string price = string.Empty;
		public string durationHours = string.Empty;
	}

	public class Vendor
	{
		public string paymentURL = string.Empty;
		public string displayAmount = string.Empty;
		public string itemGroupId = string.Empty;
		public string venderId = string.Empty;
		public string itemId = string.Empty;
		public string currency = string.Empty;
		public string venderName = string.Empty;
	}
}
