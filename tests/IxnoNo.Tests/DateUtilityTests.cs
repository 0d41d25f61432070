using System;
using IxnoNo.Utility;
using Xunit;

namespace IxnoNo.Tests
{
    public class DateUtilityTests
    {
        [Fact]
        public void MillisecondEpochCountsFrom1970UtcAndReadsBackToLocalTime()
        {
            Assert.Equal(0L, new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).ToMillisecondEpoch());
            Assert.Equal(1500L, DateUtility.ToMillisecondEpoch(new DateTime(1970, 1, 1, 0, 0, 1, 500, DateTimeKind.Utc)));

            var now = new DateTime(2024, 2, 29, 13, 45, 30, 250, DateTimeKind.Local);
            var back = DateUtility.FromMillisecondEpoch(default(DateTime), now.ToMillisecondEpoch());
            Assert.Equal(now, back);
            Assert.Equal(DateTimeKind.Local, back.Kind);
        }

        [Fact]
        public void PeriodBoundsCoverTheWholeDayMonthAndYear()
        {
            var date = new DateTime(2024, 2, 15, 10, 30, 0);

            Assert.Equal(new DateTime(2024, 2, 15), date.StartOfDay());
            Assert.Equal(new DateTime(2024, 2, 16).AddTicks(-1), date.EndOfDay());
            Assert.Equal(new DateTime(2024, 2, 1), date.StartOfMonth());
            Assert.Equal(new DateTime(2024, 3, 1).AddTicks(-1), date.EndOfMonth());
            Assert.Equal(new DateTime(2024, 1, 1), date.StartDayOfYear());
            Assert.Equal(new DateTime(2025, 1, 1).AddTicks(-1), date.EndOfYear());
            Assert.Equal(new DateTime(2025, 1, 1).AddTicks(-1), new DateTime(2024, 12, 31, 8, 0, 0).EndOfMonth());
        }
    }
}
