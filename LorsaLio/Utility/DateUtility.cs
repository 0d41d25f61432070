using System;
using Model = IxnoNo.Utility.DateUtility;

namespace LorsaLio.Utility
{
    /// <summary>
    /// Date conversions of the database: every stamp (dateb, tpDate, TimeStamp, StartDate/EndDate, DEMO_STAMP)
    /// is a Unix epoch in milliseconds (UTC); read back it is shown in local time.
    /// The conversions themselves stand in IxnoNo.Utility.DateUtility; LorsaLio's callers reach them under this name.
    /// </summary>
    public static class DateUtility
    {
        public static long ToMillisecondEpoch(this DateTime dateTime) => Model.ToMillisecondEpoch(dateTime);

        /// <summary>The first argument is only the extension target (callers pass new DateTime()).</summary>
        public static DateTime FromMillisecondEpoch(this DateTime dateTime, long milliseconds) => Model.FromMillisecondEpoch(dateTime, milliseconds);

        public static double ConvertToUnixTimestamp(DateTime date) => Model.ToMillisecondEpoch(date);

        public static DateTime ConvertFromUnixTimestamp(double timestamp) => Model.FromMillisecondEpoch(default, (long) timestamp);

        public static DateTime StartOfDay(this DateTime date) => Model.StartOfDay(date);

        public static DateTime EndOfDay(this DateTime date) => Model.EndOfDay(date);

        public static DateTime StartOfMonth(this DateTime date) => Model.StartOfMonth(date);

        public static DateTime EndOfMonth(this DateTime date) => Model.EndOfMonth(date);

        public static DateTime StartDayOfYear(this DateTime date) => Model.StartDayOfYear(date);

        public static DateTime EndOfYear(this DateTime date) => Model.EndOfYear(date);
    }
}
