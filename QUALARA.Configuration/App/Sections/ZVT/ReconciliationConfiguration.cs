/*
 * Holds the automatic reconciliation setup: a schedule type, whether to run without transactions,
 * a retry count and a start hour and minute. The defaults are SwitchedOff, 4 retries and 06:00.
 * Type is a public field rather than a property, but SetDefault and Set treat it like the others.
 * Hour and Minute are plain bytes that nothing here range-checks.
 */
using System;

namespace QUALARA.Configuration.App.Sections.ZVT
{
    public class AutoReconciliationConfiguration : IConfigurationSection
    {
        public enum AutoReconciliationType
        {
            SwitchedOff = 0x00,
            MondayFriday = 0x01,
            MondaySaturday = 0x02,
            MondaySunday = 0x03
        }

        public AutoReconciliationType Type;
        public bool IfNoTransactions { get; set; }
        public byte RetryTimes { get; set; }
        public byte Hour { get; set; }
        public byte Minute { get; set; }


        public AutoReconciliationConfiguration()
        {
            SetDefault();
        }

        public void SetDefault()
        {
            Type = AutoReconciliationType.SwitchedOff;
            IfNoTransactions = false;
            RetryTimes = 4;
            Hour = 6;
            Minute = 0;
        }

        public void Set(AutoReconciliationConfiguration copy)
        {
            Type = copy.Type;
            IfNoTransactions = copy.IfNoTransactions;
            RetryTimes = copy.RetryTimes;
            Hour = copy.Hour;
            Minute = copy.Minute;
        }
    }
}
