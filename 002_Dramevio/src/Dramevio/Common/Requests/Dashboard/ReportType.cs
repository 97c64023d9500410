namespace Dramevio.Common.Requests.Dashboard
{
    /// <summary>
    /// The period a dashboard report covers.
    /// </summary>
    public enum ReportType
    {
        Daily,
        Weekly,
        Monthly
    }
}
