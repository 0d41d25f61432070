using System;

namespace IxnoNo.Utility
{
    /// <summary>
    /// Conversions between DateTime and the millisecond stamps the database keeps,
    /// and the bounds of days, months and years for the reports
    /// </summary>
    public static class DateUtility
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Milliseconds since 1970-01-01 UTC of a date (local dates are converted to UTC first)
        /// </summary>
        public static long ToMillisecondEpoch(this DateTime date)
        {
            return (long) (date.ToUniversalTime() - Epoch).TotalMilliseconds;
        }

        /// <summary>
        /// The local date of a millisecond stamp; the first argument is not used
        /// </summary>
        public static DateTime FromMillisecondEpoch(DateTime date, long milliseconds)
        {
            return Epoch.AddMilliseconds(milliseconds).ToLocalTime();
        }

        public static DateTime StartOfDay(this DateTime date)
        {
            return date.Date;
        }

        public static DateTime EndOfDay(this DateTime date)
        {
            return date.Date.AddDays(1).AddTicks(-1);
        }

        public static DateTime StartOfMonth(this DateTime date)
        {
            return new DateTime(date.Year, date.Month, 1, 0, 0, 0, date.Kind);
        }

        public static DateTime EndOfMonth(this DateTime date)
        {
            return date.StartOfMonth().AddMonths(1).AddTicks(-1);
        }

        public static DateTime StartDayOfYear(this DateTime date)
        {
            return new DateTime(date.Year, 1, 1, 0, 0, 0, date.Kind);
        }

        public static DateTime EndOfYear(this DateTime date)
        {
            return date.StartDayOfYear().AddYears(1).AddTicks(-1);
        }
    }
}
