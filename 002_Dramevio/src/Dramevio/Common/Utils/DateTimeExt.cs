using System;

namespace Dramevio.Common.Utils
{
    public static class DateTimeExt
    {
        private static readonly DateTime _epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Seconds since 1970-01-01 UTC; a local time is converted to UTC first.
        /// </summary>
        public static double ToUnixTimestamp(DateTime dateTime)
        {
            return (dateTime.ToUniversalTime() - _epoch).TotalSeconds;
        }
    }
}
