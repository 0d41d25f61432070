using System;
using IxnoNo.Utility;

namespace IxnoNo
{
    /// <summary>
    /// An entry of the event log (log.events)
    /// </summary>
    public class LogEntry
    {
        public int Id { get; set; }
        /// <summary>
        /// Time of creation in milliseconds since 1970 (UTC), the unit LogModule reads back
        /// </summary>
        public long TimeStamp { get; set; } = DateTime.Now.ToMillisecondEpoch();
        public string EntryType { get; set; }
        public string Comment { get; set; }
        public string OriginalValue { get; set; }
        public string ChangedValue { get; set; }
        public int UserId { get; set; }
        public string UserName { get; set; }
    }
}
