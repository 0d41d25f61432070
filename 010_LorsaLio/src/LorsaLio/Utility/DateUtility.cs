using System;

namespace LorsaLio.Utility
{
    /// <summary>
    /// Date conversions of the database: every stamp (dateb, tpDate, TimeStamp, StartDate/EndDate, DEMO_STAMP)
    /// is a Unix epoch in milliseconds (UTC); read back it is shown in local time.
    /// </summary>
    public static class DateUtility
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static long ToMillisecondEpoch(this DateTime dateTime)
        {
            return (long)(dateTime.ToUniversalTime() - Epoch).TotalMilliseconds;
        }

        /// <summary>The first argument is only the extension target (callers pass new DateTime()).</summary>
        public static DateTime FromMillisecondEpoch(this DateTime dateTime, long milliseconds)
        {
            return Epoch.AddMilliseconds(milliseconds).ToLocalTime();
        }

        public static double ConvertToUnixTimestamp(DateTime date)
        {
            return Math.Floor((date.ToUniversalTime() - Epoch).TotalMilliseconds);
        }

        public static DateTime ConvertFromUnixTimestamp(double timestamp)
        {
            return Epoch.AddMilliseconds(timestamp).ToLocalTime();
        }

        public static DateTime StartOfDay(this DateTime date)
        {
            return date.Date;
        }

        public static DateTime EndOfDay(this DateTime date)
        {
            return date.Date.AddDays(1).AddMilliseconds(-1);
        }

        public static DateTime StartOfMonth(this DateTime date)
        {
            return new DateTime(date.Year, date.Month, 1, 0, 0, 0, date.Kind);
        }

        public static DateTime EndOfMonth(this DateTime date)
        {
            return date.StartOfMonth().AddMonths(1).AddMilliseconds(-1);
        }

        public static DateTime StartDayOfYear(this DateTime date)
        {
            return new DateTime(date.Year, 1, 1, 0, 0, 0, date.Kind);
        }

        public static DateTime EndOfYear(this DateTime date)
        {
            return date.StartDayOfYear().AddYears(1).AddMilliseconds(-1);
        }
    }
}
