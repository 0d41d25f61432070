/*
 * Saves log entries to the database through LogDbAdapter and reads them back, either all of them
 * or only those with the comment "TSE_INIT". It can also export every entry as a
 * semicolon-separated CSV file.
 */
using LorsaLio.Data.DbAdapter;
using LorsaLio.Utility;
using IxnoNo;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;

namespace LorsaLio.Module
{
    public static class LogModule
    {
        /// <summary>
        /// Blocks on the adapter's task with Result and throws a plain Exception when the save
        /// reports false, so a normal return is always true.
        /// </summary>
        public static bool SaveLog(LogEntry toSave)
        {
            bool success = true;

            // save the entry
            using (LogDbAdapter adapter = new LogDbAdapter(Constants.MySqlConnection))
            {
                success = adapter.SaveLog(toSave).Result;
            }

            // process result and handle errors
            if (!success)
            {
                throw new Exception();
            }

            // return
            return success;
        }

        public static async Task<ICollection<LogEntry>> GetAllEntries()
        {
            return await new LogDbAdapter(Constants.MySqlConnection).GetAll().ConfigureAwait(true);
        }

        public static async Task<ICollection<LogEntry>> GetTseInitAttempts()
        {
            return await new LogDbAdapter(Constants.MySqlConnection).GetByComment("TSE_INIT").ConfigureAwait(true);
        }

        public static async Task<string> CsvExportAll()
        {
            ICollection<LogEntry> data = await GetAllEntries().ConfigureAwait(true);

            DateTime now = DateTime.Now;
            // Date parts are not zero-padded, so hour 9, minute 5 and second 4 give "x954"; two
            // exports in the same second get the same name.
            string fname = $"LogExport{now.Year}-{now.Month}-{now.Day}x{now.Hour}{now.Minute}{now.Second}.csv";

            // The file goes to a fixed subfolder of the user's Documents folder, which must
            // already exist because StreamWriter does not create directories; only the bare file
            // name is returned.
            using (StreamWriter sw = new StreamWriter($"{Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)}{Path.DirectorySeparatorChar}BlitzKasseDownloads{Path.DirectorySeparatorChar}{fname}"))
            {
                sw.WriteLine("Id;EventType;Date;Comment;UserId;UserName;OriginalValue;ChangedValue");

                foreach (LogEntry item in data)
                {
                    // Text fields are quoted with CsvUtility.QuoteValue using the ';' separator,
                    // null text becomes an empty field, and the Unix timestamp is written as an
                    // invariant-culture date.
                    sw.WriteLine($"{item.Id};{item.EntryType};{DateUtility.ConvertFromUnixTimestamp(item.TimeStamp).ToString(CultureInfo.InvariantCulture)};{CsvUtility.QuoteValue(item.Comment ?? "", ';')};{item.UserId};{CsvUtility.QuoteValue(item.UserName ?? "", ';')};{CsvUtility.QuoteValue(item.OriginalValue ?? "", ';')};{CsvUtility.QuoteValue(item.ChangedValue ?? "", ';')}");
                }
            }

            return fname;
        }
    }
}
