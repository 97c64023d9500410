/*
 * Builds the GET URL for a user's dashboard report over a date range; the constructors only
 * compute the URL, and sending is left to AppDataRequest. One constructor derives the range from
 * the report type, while the other takes explicit dates and always reports as history. Dates are
 * written as year-month-day without zero padding, and the timezone is the device's local offset.
 */
using System;

using UnityEngine;

using Dramevio.Common.Requests.Core;
using Dramevio.Core;

namespace Dramevio.Common.Requests.Dashboard
{
	public class UserDashboardDataRequest : AppDataRequest<UserDashboardDataResponse>
	{
		/// <summary>
		/// Placeholders are filled by position, so reordering them means changing both
		/// string.Format calls.
		/// </summary>
		private const string _USER_DASHBOARD_URL_FORMAT = @"/service/getFeaturedUserDashboardData2.jsp?dateStart={0}&dateEnd={1}&packageId={2}&categoryId={3}&targetLang={4}&timezone={5}&featureIds={6}&spid={7}&av=8&reporttype={8}&userId={9}";

		public UserDashboardDataRequest(string apiHost, LanguageCode lang, string featureId, string spid, ReportType type, string userId, string packageId, string categoryId) : base(string.Empty)
		{
			DateTime dateStartDt = DateTime.UtcNow;
			Debug.Log("DateTime dateStartDt = " + dateStartDt);
			DateTime dateEndDt = DateTime.UtcNow;
			string reportType = string.Empty;
			// Daily uses today in UTC for both ends. Weekly spans seven days from the local start
			// of the week. Monthly spans the first to the last day of the current UTC month, so a
			// 30-day month gives day 1 to day 30. Any other value leaves reportType empty.
			switch (type)
			{
				case ReportType.Daily:
					reportType = "daily";
					break;
				case ReportType.Weekly:
					reportType = "weekly";
					dateStartDt = DateTime.Now.StartOfWeek(AppSettings.Instance.UserSettings.FirstDayOfWeek);
					dateEndDt = dateStartDt.AddDays(6);
					break;
				case ReportType.Monthly:
					reportType = "history";
					dateStartDt = new DateTime(DateTime.UtcNow.Year, DateTime.UtcNow.Month, 1);
					DateTime nextMonth = dateStartDt.AddMonths(1);
					dateEndDt = nextMonth.AddDays(-1);
					break;
			}

			string dateStart = string.Format("{0}-{1}-{2}", dateStartDt.Year, dateStartDt.Month, dateStartDt.Day);
			string dateEnd = string.Format("{0}-{1}-{2}", dateEndDt.Year, dateEndDt.Month, dateEndDt.Day);
			// The zzz format gives the signed local offset, so a device at +08:00 sends GMT+08:00.
			string gmt = string.Format("GMT{0:zzz}", DateTime.Now);
			Debug.Log("dateStart " + dateStart);
			Debug.Log("dateEnd " + dateEnd);
			Debug.Log("gmt" + gmt);

			RequestUrl = string.Format(apiHost + _USER_DASHBOARD_URL_FORMAT, dateStart, dateEnd, packageId, categoryId, lang, gmt, featureId, spid, reportType, userId);
		}

		public UserDashboardDataRequest(string apiHost, LanguageCode lang, string featureId, string spid, DateTime startDate, DateTime endDate, string userId, string packageId, string categoryId): base(string.Empty)
		{
			string reportType = "history";
			string dateStart = string.Format("{0}-{1}-{2}", startDate.Year, startDate.Month, startDate.Day);
			string dateEnd = string.Format("{0}-{1}-{2}", endDate.Year, endDate.Month, endDate.Day);
			string gmt = string.Format("GMT{0:zzz}", DateTime.Now);
			RequestUrl = string.Format(apiHost + _USER_DASHBOARD_URL_FORMAT, dateStart, dateEnd, packageId, categoryId, lang, gmt, featureId, spid, reportType, userId);
		}

	}
}
