/*
 * Writes log entries to the database, reads them all back and exports them as a
 * semicolon-separated file. SaveLog is synchronous: it blocks on the adapter task via Result
 * inside a using block, so the adapter is disposed only after the save finishes. CsvExportAll
 * reuses GetAllEntries and writes a header followed by one line per entry.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using GarnoFen.Data.DbAdapter;
using GarnoFen.Utility;
using IxnoNo;

namespace GarnoFen.Module
{
    public static class LogModule
    {
        public static bool SaveLog(LogEntry toSave)
        {
            bool success;

            using (var logAdapter = new LogDbAdapter(Constants.MySqlConnection))
            {
                success = logAdapter.SaveLog(toSave).Result;
            }

            return success;
        }

        public static async Task<ICollection<LogEntry>> GetAllEntries()
        {
            var adapter = new LogDbAdapter(Constants.MySqlConnection);
            var all = await adapter.GetAll();

            return all;
        }

        public static async Task<string> CsvExportAll()
        {
            var entries = await GetAllEntries().ConfigureAwait(false);

            var now = DateTime.Now;
            // Time parts are not zero-padded, so names can differ in length; only the bare name is
            // returned, not the folder.
            var fileName = $"LogExport{now.Year}-{now.Month}-{now.Day}x{now.Hour}{now.Minute}{now.Second}.csv";

            // StreamWriter does not create directories, so the download folder under My Documents
            // must already exist; a file with the same name is overwritten.
            using (var fileW = new StreamWriter(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + Path.DirectorySeparatorChar + "BlitzKasseDownloads" + Path.DirectorySeparatorChar + fileName))
            {
                fileW.WriteLine("Id;EventType;Date;Comment;UserId;UserName;OriginalValue;ChangedValue");

                foreach (var entry in entries)
                {
                    // Timestamps are converted from Unix time and formatted with the invariant
                    // culture, so the output does not vary with the machine's locale.
                    fileW.WriteLine($"{entry.Id};{entry.EntryType};{DateUtility.ConvertFromUnixTimestamp(entry.TimeStamp).ToString(CultureInfo.InvariantCulture)};{entry.Comment};{entry.UserId};{entry.UserName};{entry.OriginalValue};{entry.ChangedValue}");
                }
            }
            return fileName;
        }
    }
}
