/*
 * Reads and writes drawer-pull records in storage.tbl_zpayment. The four read methods differ only
 * in their SELECT: all rows by ID descending, all rows unsorted, rows for one ReportNumber, and
 * rows with Date after a given value. Each opens its own connection from Constants.MySqlConnection
 * and passes an argument array, which is empty where the text has no placeholder. It maps every
 * row with GetZPartPaymentFromResult into a list that is empty rather than null when nothing is
 * read. Inserts build their values with GetContentValuesFromZPartPayment, and the insert and
 * delete-all methods return 0 when an exception is thrown.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading.Tasks;
using IxnoNo;
using MySql.Data.MySqlClient;

namespace GarnoFen.Data.DbAdapter
{
    public class DrawerPullDbAdapter : BaseDbAdapter
    {
        /// <summary>
        /// The constructor and every SELECT text repeat this name as literals, so a rename has to
        /// change each of them.
        /// </summary>
        private const string DbTableName = "storage.tbl_zpayment";

        public DrawerPullDbAdapter(string connectionString) : base(connectionString, "storage.tbl_zpayment")
        {
        }

        public async Task<List<DrawerPull>> GetAllZPartPayments()
        {
            var zReportsList = new List<DrawerPull>();

            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }

                // Rows are sorted by ID descending, so the highest ID comes first. An empty string
                // array is passed because the text has no placeholder.
                using (var command = RawQueryCommand("SELECT * FROM storage.tbl_zpayment order by ID desc",
                    new string[] { }))
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null)
                    {
                        return zReportsList;
                    }

                    while (await reader.ReadAsync())
                    {
                        var tse = GetZPartPaymentFromResult(reader);
                        if (tse != null)
                        {
                            zReportsList.Add(tse);
                        }
                    }
                }

                // The list is returned inside the using block and holds no rows if the query found
                // none.
                return zReportsList;
            }
        }

        public async Task<List<DrawerPull>> GetAllZPartPaymentsNoSort()
        {
            var zReportsList = new List<DrawerPull>();

            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }

                // This is the same as GetAllZPartPayments but without ORDER BY, so row order is
                // left to the server.
                using (var command = RawQueryCommand("SELECT * FROM storage.tbl_zpayment",
                    new string[] { }))
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null)
                    {
                        return zReportsList;
                    }

                    while (await reader.ReadAsync())
                    {
                        var tse = GetZPartPaymentFromResult(reader);
                        if (tse != null)
                        {
                            zReportsList.Add(tse);
                        }
                    }
                }

                return zReportsList;
            }
        }

        public async Task<List<DrawerPull>> GetZPartPaymentsByReportNumber(int reportNumber)
        {
            var zReportsList = new List<DrawerPull>();

            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }

                // Every record with that report number is returned, not only the first; 12 is sent
                // as "12".
                using (var command = RawQueryCommand("SELECT * FROM storage.tbl_zpayment where ReportNumber=? ",
                    new[] { $"{reportNumber}" }))
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null)
                    {
                        return zReportsList;
                    }

                    while (await reader.ReadAsync())
                    {
                        var tse = GetZPartPaymentFromResult(reader);
                        if (tse != null)
                        {
                            zReportsList.Add(tse);
                        }
                    }
                }

                return zReportsList;
            }
        }

        public async Task<List<DrawerPull>> GetAllZPartPaymentsFromDate(long startDate)
        {
            var zReportsList = new List<DrawerPull>();

            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }

                // The comparison is strictly greater-than, so with startDate 1000 a row whose Date
                // is 1000 is left out and one at 1001 is included. Results are ordered by ID
                // descending.
                using (var command = RawQueryCommand("SELECT * FROM storage.tbl_zpayment where Date > ? order by ID desc",
                    new[] { $"{startDate}" }))
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null)
                    {
                        return zReportsList;
                    }

                    while (await reader.ReadAsync())
                    {
                        var tse = GetZPartPaymentFromResult(reader);
                        if (tse != null)
                        {
                            zReportsList.Add(tse);
                        }
                    }
                }

                return zReportsList;
            }
        }

        public async Task<long> InsertZPartPayment(DrawerPull zReport)
        {
            long insertedRow = 0;
            try
            {
                ContentValues cv = GetContentValuesFromZPartPayment(zReport);

                // Any exception, including a null argument, leaves insertedRow at 0; otherwise the
                // InsertAsync result is returned unchanged.
                insertedRow = await InsertAsync(DbTableName, cv);
            }
            catch (Exception e)
            {
            }

            return insertedRow;
        }

        public async Task<long> DeleteAllZPartPayments()
        {
            long deletedRow = 0;
            try
            {
                // The call passes null as the condition and no arguments, unlike the other deletes
                // in this folder. Any exception makes it return 0.
                var rows = await DeleteAsync(DbTableName, null);
                deletedRow = rows;
            }
            catch (Exception e)
            {
            }

            return deletedRow;
        }

        DrawerPull GetZPartPaymentFromResult(DbDataReader reader)
        {
            // Id is read from the column key_ident, and userid and username are lowercase unlike
            // the other columns. The other seven column names match those written in
            // GetContentValuesFromZPartPayment, which does not write key_ident.
            var zReport = new DrawerPull
            {
                Id = GetIntValueByName(reader, "key_ident"),
                ReportNumber = GetIntValueByName(reader, "ReportNumber"),
                StartDate = GetLongValueByName(reader, "StartDate"),
                EndDate = GetLongValueByName(reader, "EndDate"),
                UserId = GetIntValueByName(reader, "userid"),
                UserName = GetStringValueByName(reader, "username"),
                StartBonNumber = GetIntValueByName(reader, "StartBonNumber"),
                EndBonNumber = GetIntValueByName(reader, "EndBonNumber")
            };

            return zReport;
        }

        static ContentValues GetContentValuesFromZPartPayment(DrawerPull zReport)
        {
            // Seven columns are put and key_ident is left out. The locals only copy each property
            // before its Put.
            var cv = new ContentValues();
            cv.Put("ReportNumber", zReport.ReportNumber);

            var long1 = zReport.StartDate;
            cv.Put("StartDate", long1);

            var long2 = zReport.EndDate;

            cv.Put("EndDate", long2);
            int int1 = zReport.UserId;

            cv.Put("userid", int1);
            string st1 = zReport.UserName;

            cv.Put("username", st1);
            cv.Put("StartBonNumber", zReport.StartBonNumber);
            cv.Put("EndBonNumber", zReport.EndBonNumber);

            return cv;
        }
    }
}
