/*
 * Reads and writes drawer-pull records in the storage.tbl_zpayment MySQL table, converting between
 * database rows and DrawerPull objects. Each read method opens its own MySqlConnection into the
 * inherited Connection member, runs a query built by RawQueryCommand, and passes every row through
 * GetZPartPaymentFromResult. The read variants differ only in their filter and ORDER BY. Inserts
 * and the bulk delete go through the base InsertAsync and DeleteAsync helpers, with
 * GetContentValuesFromZPartPayment supplying the column values, and any exception is turned into a
 * return of 0.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading.Tasks;
using IxnoNo;
using MySql.Data.MySqlClient;

namespace LorsaLio.Data.DbAdapter
{
    public class DrawerPullDbAdapter : BaseDbAdapter
    {
        /// <summary>
        /// Schema-qualified table name. It is handed to the base constructor, and every query in
        /// this class also builds its SQL text from this constant.
        /// </summary>
        private const string DbTableName = "storage.tbl_zpayment";

        public DrawerPullDbAdapter(string connectionString) : base(connectionString, DbTableName)
        {
        }

        /// <summary>
        /// Returns all drawer pulls with the highest ID first, or an empty list when the reader
        /// yields no rows.
        /// </summary>
        public async Task<List<DrawerPull>> GetAllZPartPayments()
        {
            var zReportsList = new List<DrawerPull>();
            // Each call creates its own connection from Constants.MySqlConnection rather than from
            // the constructor's string, and stores it in the inherited Connection. The using block
            // disposes it when the method leaves, including on the early return.
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                // A newly constructed connection starts Closed, so this check always opens it
                // here. Open is synchronous even though the method is async.
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }
                using (var command = RawQueryCommand("SELECT * FROM " + DbTableName + " order by ID desc"))
                {
                    var reader = await command.ExecuteReaderAsync();
                    
                    if (reader == null)
                    {
                        return zReportsList;
                    }

                    // Rows are mapped one at a time as the reader advances.
                    // GetZPartPaymentFromResult never returns null, so every row read ends up in
                    // the list.
                    while (await reader.ReadAsync())
                    {
                        var z = GetZPartPaymentFromResult(reader);
                        if (z != null)
                        {
                            zReportsList.Add(z);
                        }
                    }
                }
            }           
            return zReportsList;
        }

        /// <summary>
        /// Same as GetAllZPartPayments but without ORDER BY, so the list follows whatever row order
        /// the server returns.
        /// </summary>
        public async Task<List<DrawerPull>> GetAllZPartPaymentsNoSort()
        {
            var zReportsList = new List<DrawerPull>();
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }
                using (var command = RawQueryCommand("SELECT * FROM " + DbTableName))
                {
                    var reader = await command.ExecuteReaderAsync();

                    if (reader == null)
                    {
                        return zReportsList;
                    }
                    
                    while (await reader.ReadAsync())
                    {
                        var z = GetZPartPaymentFromResult(reader);
                        if (z != null)
                        {
                            zReportsList.Add(z);
                        }
                    }
                }
            }            
            return zReportsList;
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
                // reportNumber is sent as its decimal string for the single placeholder. Every row
                // with that report number is returned, in server order.
                using (var command =
                    RawQueryCommand("SELECT * FROM " + DbTableName + " where ReportNumber=? ",
                        reportNumber.ToString()))
                {
                    var reader = await command.ExecuteReaderAsync();

                    if (reader == null)
                    {
                        return zReportsList;
                    }

                    while (await reader.ReadAsync())
                    {
                        var z = GetZPartPaymentFromResult(reader);
                        if (z != null)
                        {
                            zReportsList.Add(z);
                        }
                    }
                }
            }
            return zReportsList;
        }
        
        /// <summary>
        /// Keeps rows whose Date column is strictly greater than startDate, newest ID first. With
        /// startDate 1000, a row dated 1000 is left out and one dated 1001 is kept. The filter uses
        /// Date, a column the mapper does not read.
        /// </summary>
        public async Task<List<DrawerPull>> GetAllZPartPaymentsFromDate(long startDate)
        {
            var zReportsList = new List<DrawerPull>();
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }
                using (var command =
                    RawQueryCommand("SELECT * FROM " + DbTableName + " where Date > ? order by ID desc",
                        startDate.ToString()))
                {
                    var reader = await command.ExecuteReaderAsync();

                    if (reader == null)
                    {
                        return zReportsList;
                    }

                    while (await reader.ReadAsync())
                    {
                        var z = GetZPartPaymentFromResult(reader);
                        if (z != null)
                        {
                            zReportsList.Add(z);
                        }
                    }
                }
            }            
            return zReportsList;
        }

        /// <summary>
        /// Returns what InsertAsync returns, or 0 if building the values or inserting throws,
        /// because the exception is caught and dropped.
        /// </summary>
        public async Task<long> InsertZPartPayment(DrawerPull zReport)
        {
            long insertedRow = 0;
            try
            {
                var cv = GetContentValuesFromZPartPayment(zReport);
                insertedRow = await InsertAsync(DbTableName, cv);
            }
            catch (Exception ex)
            {
                // ignored
            }

            return insertedRow;
        }

        /// <summary>
        /// Passes no where clause or arguments to DeleteAsync and returns its count, or 0 if it
        /// throws.
        /// </summary>
        public async Task<long> DeleteAllZPartPayments()
        {
            long deletedRow = 0;
            try
            {
                var deleteCount = await DeleteAsync(DbTableName, null, null);

                deletedRow = deleteCount;
            }
            catch (Exception ex)
            {
                // ignored
            }

            return deletedRow;
        }

        #region Private Methods

        /// <summary>
        /// Id comes from the key_ident column. The other properties come from columns of the same
        /// name, read through the base typed getters.
        /// </summary>
        private DrawerPull GetZPartPaymentFromResult(DbDataReader reader)
        {
            var presentPayment = new DrawerPull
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

            return presentPayment;
        }

        /// <summary>
        /// Writes seven columns and leaves the id out, so an insert does not take it from the
        /// DrawerPull object. The column names match those read in GetZPartPaymentFromResult.
        /// </summary>
        private static ContentValues GetContentValuesFromZPartPayment(DrawerPull zReport)
        {
            var cv = new ContentValues();
            cv.Put("ReportNumber", zReport.ReportNumber);
            cv.Put("StartDate", zReport.StartDate);
            cv.Put("EndDate", zReport.EndDate);
            cv.Put("userid", zReport.UserId);
            cv.Put("username", zReport.UserName);
            cv.Put("StartBonNumber", zReport.StartBonNumber);
            cv.Put("EndBonNumber", zReport.EndBonNumber);

            return cv;
        }

        #endregion
    }
}
