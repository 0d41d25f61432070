/*
 * Stores and reads event records in log.events. SaveLog turns a LogEntry into ContentValues with
 * GetContentValuesFromArea and inserts it, reporting success as a bool. GetByComment and GetAll
 * each open a new connection into the inherited Connection member and map every row with
 * GetLogEntryFromResult. Reading is strict for all columns except ChangedValue, which falls back
 * to a marker string when it cannot be read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using IxnoNo;
using MySql.Data.MySqlClient;

namespace LorsaLio.Data.DbAdapter
{
    public class LogDbAdapter : BaseDbAdapter
    {
        private const string DbTableName = "log.events";

        public LogDbAdapter(string connectionString) : base(connectionString, DbTableName)
        {
        }

        /// <summary>
        /// Returns true only when InsertAsync returns a non-zero value; both an exception and a
        /// zero result give false.
        /// </summary>
        public async Task<bool> SaveLog(LogEntry toSave)
        {
            try
            {
                var cv = GetContentValuesFromArea(toSave);
                var result = await InsertAsync(DbTableName, cv);
                return result != 0;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public async Task<ICollection<LogEntry>> GetByComment(string comment)
        {
            // Exact match on Comment, with a null argument bound as the empty string, so null
            // finds only rows whose comment is empty.
            var query = "SELECT * FROM log.events WHERE Comment =?";
            List<LogEntry> dbCollection = new List<LogEntry>();
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }

                using (var command = RawQueryCommand(query, comment ?? ""))
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null)
                    {
                        return dbCollection;
                    }

                    while (await reader.ReadAsync())
                    {
                        var toAdd = GetLogEntryFromResult(reader);
                        if (toAdd != null)
                        {
                            dbCollection.Add(toAdd);
                        }
                    }

                    return dbCollection;
                }
            }
        }

        public async Task<ICollection<LogEntry>> GetAll()
        {
            // There is no ORDER BY, so the rows come back in whatever order the server returns
            // them.
            var query = "SELECT * FROM log.events";
            List<LogEntry> dbCollection = new List<LogEntry>();
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }

                using (var command = RawQueryCommand(query, null))
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null)
                    {
                        return dbCollection;
                    }

                    while (await reader.ReadAsync())
                    {
                        var toAdd = GetLogEntryFromResult(reader);
                        if (toAdd != null)
                        {
                            dbCollection.Add(toAdd);
                        }
                    }

                    return dbCollection;
                }
            }
        }

        /// <summary>
        /// Id is not written, so the table supplies it. If logEntry is null, the first Put throws,
        /// the exception is swallowed, and an empty ContentValues goes to InsertAsync.
        /// </summary>
        private static ContentValues GetContentValuesFromArea(LogEntry logEntry)
        {
            var cv = new ContentValues();
            try
            {
                cv.Put("EventType", logEntry.EntryType);
                cv.Put("Comment", logEntry.Comment);
                cv.Put("TimeStamp", logEntry.TimeStamp);
                cv.Put("UserId", logEntry.UserId);
                cv.Put("UserName", logEntry.UserName);
                cv.Put("OriginalValue", logEntry.OriginalValue);
                cv.Put("ChangedValue", logEntry.ChangedValue);
            }
            catch (Exception)
            {
            }

            return cv;
        }

        /// <summary>
        /// Every column except ChangedValue must be non-NULL, or the typed getters throw; TimeStamp
        /// is read as a 64-bit integer.
        /// </summary>
        private static LogEntry GetLogEntryFromResult(System.Data.Common.DbDataReader reader)
        {
            var entry = new LogEntry
            {
                Id = reader.GetInt32(reader.GetOrdinal("Id")),
                EntryType = reader.GetString(reader.GetOrdinal("EventType")),
                Comment = reader.GetString(reader.GetOrdinal("Comment")),
                TimeStamp = reader.GetInt64(reader.GetOrdinal("TimeStamp")),
                UserId = reader.GetInt32(reader.GetOrdinal("UserId")),
                UserName = reader.GetString(reader.GetOrdinal("UserName")),
                OriginalValue = reader.GetString(reader.GetOrdinal("OriginalValue"))
            };
            try
            {
                entry.ChangedValue = reader.GetString(reader.GetOrdinal("ChangedValue"));
            }
            catch (Exception)
            {
                // A NULL or missing ChangedValue becomes "VOID", so such rows cannot be told apart
                // from rows that actually store the text "VOID".
                entry.ChangedValue = "VOID";
            }

            return entry;
        }
    }
}
