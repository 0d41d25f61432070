/*
 * Stores and reads audit entries in log.events. SaveLog turns a LogEntry into column values
 * through GetContentValuesFromArea and inserts them with the base InsertAsync, while GetAll opens
 * its own connection and maps each row back with GetLogEntryFromResult.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Data.Common;
using IxnoNo;

namespace GarnoFen.Data.DbAdapter
{
    public class LogDbAdapter : BaseDbAdapter
    {

        private const string DbTableName = "log.events";
        public LogDbAdapter(string connectionString) : base(connectionString, "log.events")
        {

        }

        /// <summary>
        /// Returns true when InsertAsync reports a nonzero result; a zero result or any exception
        /// gives false.
        /// </summary>
        public async Task<bool> SaveLog(LogEntry toSave)
        {
            try
            {
                var newValues = GetContentValuesFromArea(toSave);
                return await InsertAsync(DbTableName, newValues) != 0;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns every row with no ORDER BY, so the order is whatever the server yields; an empty
        /// table gives an empty list.
        /// </summary>
        public async Task<ICollection<LogEntry>> GetAll()
        {
            var dbCollection = new List<LogEntry>();
            using (Connection = new MySql.Data.MySqlClient.MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                    Connection.Open();
                using (var command = RawQueryCommand("SELECT * FROM log.events", null))
                using (var reader = await command.ExecuteReaderAsync())
                    if (reader != null)
                        while (await reader.ReadAsync())
                            if (GetLogEntryFromResult(reader) is LogEntry result)
                                dbCollection.Add(result);
            }
            return dbCollection;
        }

        private static ContentValues GetContentValuesFromArea(LogEntry logEntry)
        {
            var values = new ContentValues();
            // If a Put throws, the catch returns values holding only the columns added before it.
            // Id is not written.
            try
            {
                values.Put("EventType", logEntry.EntryType);
                values.Put("Comment", logEntry.Comment);
                values.Put("TimeStamp", logEntry.TimeStamp);
                values.Put("UserId", logEntry.UserId);
                values.Put("UserName", logEntry.UserName);

                values.Put("OriginalValue", logEntry.OriginalValue);
                values.Put("ChangedValue", logEntry.ChangedValue);
            }
            catch (Exception) { }

            return values;
        }

        /// <summary>
        /// TimeStamp is read as a 64-bit integer; a column that cannot be read as the requested
        /// type makes its getter throw, which GetAll does not catch.
        /// </summary>
        private static LogEntry GetLogEntryFromResult(DbDataReader reader)
        {
            return new LogEntry
            {
                Id = reader.GetInt32(reader.GetOrdinal("Id")),
                EntryType = reader.GetString(reader.GetOrdinal("EventType")),
                Comment = reader.GetString(reader.GetOrdinal("Comment")),
                TimeStamp = reader.GetInt64(reader.GetOrdinal("TimeStamp")),
                UserId = reader.GetInt32(reader.GetOrdinal("UserId")),
                UserName = reader.GetString(reader.GetOrdinal("UserName")),
                OriginalValue = reader.GetString(reader.GetOrdinal("OriginalValue")),
                ChangedValue = reader.GetString(reader.GetOrdinal("ChangedValue"))
            };
        }
    }
}
