/*
 * Stores ProcessedKdsOrder records in temp.kds_processed. Reads put a new MySQL connection from
 * Constants.MySqlConnection into the shared Connection property and map each row with
 * GetProcessedOrderFromResult. Writes pass a ContentValues map from
 * GetContentValuesFromProcessedKdsOrder to the inherited InsertAsync or UpdateAsync, or pass an Id
 * condition to DeleteAsync. The Additions array is flattened into one " ; "-separated string on
 * write and split on ';' on read. Deletes report the outcome as a bool; inserts and updates return
 * a number, which is 0 after any exception.
 */
using GarnoFen;
using IxnoNo;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;

namespace GarnoFen.Data.DbAdapter
{
    public class KdsDbAdapter : BaseDbAdapter
    {
        private const string DbTableName = "temp.kds_processed";
        public KdsDbAdapter(string connectionString)
            : base(connectionString, DbTableName)
        {
        }

        #region get-data

        public async Task<List<ProcessedKdsOrder>> GetAllProcessedOrders()
        {
            var processedOrdersFromDb = new List<ProcessedKdsOrder>();
            using (this.Connection = new MySql.Data.MySqlClient.MySqlConnection(Constants.MySqlConnection))
            {
                if (this.Connection.State == System.Data.ConnectionState.Closed)
                {
                    this.Connection.Open();
                }

                // With no ORDER BY, the list follows whatever order the server returns the rows
                // in.
                using (var cmd = this.RawQueryCommand("SELECT * FROM temp.kds_processed"))
                {
                    var dbm = await cmd.ExecuteReaderAsync();

                    while (dbm != null && await dbm.ReadAsync())
                    {
                        var o = GetProcessedOrderFromResult(dbm);
                        if (o != null)
                            processedOrdersFromDb.Add(o);
                    }
                    return processedOrdersFromDb;
                }
            }
        }

        #endregion

        #region write-data

        public async Task<bool> DeleteProcessedKdsOrder(ProcessedKdsOrder toDelete)
        {
            try
            {
                // The result of DeleteAsync is discarded. True means only that the call finished
                // without throwing, even when no row had this Id.
                await DeleteAsync(DbTableName, "Id=?", new string[] { toDelete.Id.ToString() });
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        public async Task<bool> DeleteAllProcessedKdsOrders()
        {
            try
            {
                // A null condition and null arguments leave the delete unfiltered. Again, only an
                // exception gives false.
                await DeleteAsync(DbTableName, null, null);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        public async Task<ProcessedKdsOrder> GetProcessedKdsOrderById(int id)
        {
            using (this.Connection = new MySql.Data.MySqlClient.MySqlConnection(Constants.MySqlConnection))
            {
                if (this.Connection.State == System.Data.ConnectionState.Closed)
                {
                    this.Connection.Open();
                }

                using (var cmd = this.RawQueryCommand("SELECT * FROM temp.kds_processed WHERE Id = ?", new string[]
                {
                    id.ToString() ?? ""
                }
                ))
                {
                    var dbm = await cmd.ExecuteReaderAsync();
                    // Only the first matching row is mapped; if no row matches, the method returns
                    // null.
                    if (dbm == null || !await dbm.ReadAsync())
                    {
                        return null;
                    }

                    return GetProcessedOrderFromResult(dbm);
                }
            }

        }

        public async Task<long> InsertProcessedKdsOrder(ProcessedKdsOrder toInsert)
        {
            try
            {
                // Id is not part of the map, so the table assigns it on insert and it stays
                // unchanged on update. A null Additions array throws while the map is built, and
                // the method returns 0.
                var cv = GetContentValuesFromProcessedKdsOrder(toInsert);
                return await InsertAsync(DbTableName, cv);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public async Task<long> UpdateProcessedKdsOrder(ProcessedKdsOrder toUpdate)
        {
            try
            {
                var cv = GetContentValuesFromProcessedKdsOrder(toUpdate);
                // Rows are matched by Id alone.
                return await UpdateAsync(DbTableName, cv, "Id = ?", new[] { toUpdate.Id.ToString() });
            }
            catch (Exception)
            {
                return 0;
            }
        }
        #endregion

        #region convert

        private static ContentValues GetContentValuesFromProcessedKdsOrder(ProcessedKdsOrder order)
        {
            var cv = new ContentValues();
            cv.Put("OrderId", order.OrderId);
            cv.Put("ProductId", order.ProductId);
            cv.Put("ProductName", order.ProductName);
            cv.Put("UserId", order.UserId);
            cv.Put("UserName", order.UserName);
            cv.Put("ProductCount", order.ProductCount);
            cv.Put("LevelDetailId", order.LevelDetailId);
            cv.Put("LevelDetailName", order.LevelDetailName);
            cv.Put("TimeAdded", order.TimeAdded);
            cv.Put("TimeProcessed", order.TimeProcessed);
            cv.Put("ProductPrice", order.ProductPrice);
            cv.Put("Supplement", order.Supplement);
            // Appends " ; " after every addition, then strips the last three characters. For
            // example, {"salt", "ice"} becomes "salt ; ice ; " and then "salt ; ice". An empty
            // array stays "" because its length is under 3.
            var additions = order.Additions.Aggregate(string.Empty, (current, orderAddition) => current + (orderAddition + " ; "));
            if (additions.Length >= 3)
                additions = additions.Substring(0, additions.Length - 3);
            cv.Put("Additions", additions);
            return cv;
        }

        private static ProcessedKdsOrder GetProcessedOrderFromResult(DbDataReader reader)
        {
            var order = new ProcessedKdsOrder();

            // A NULL in any of these columns makes the typed getter throw out of the calling read
            // method.
            order.Id = reader.GetInt32(reader.GetOrdinal("Id"));
            order.OrderId = reader.GetInt32(reader.GetOrdinal("OrderId"));
            order.ProductId = reader.GetInt32(reader.GetOrdinal("ProductId"));
            order.ProductName = reader.GetString(reader.GetOrdinal("ProductName"));
            order.UserId = reader.GetInt32(reader.GetOrdinal("UserId"));
            order.UserName = reader.GetString(reader.GetOrdinal("UserName"));
            order.ProductCount = reader.GetInt32(reader.GetOrdinal("ProductCount"));
            order.LevelDetailId = reader.GetInt32(reader.GetOrdinal("LevelDetailId"));
            order.LevelDetailName = reader.GetString(reader.GetOrdinal("LevelDetailName"));
            order.TimeAdded = reader.GetInt64(reader.GetOrdinal("TimeAdded"));
            order.TimeProcessed = reader.GetInt64(reader.GetOrdinal("TimeProcessed"));
            order.ProductPrice = reader.GetFloat(reader.GetOrdinal("ProductPrice"));
            order.Supplement = reader.GetString(reader.GetOrdinal("Supplement"));

            // Splits on ';' only and drops blank pieces without trimming the others, so "salt ;
            // ice" reads back as "salt " and " ice". An empty column gives an empty array.
            order.Additions = reader.GetString(reader.GetOrdinal("Additions")).Split(';').ToList().Where(s => !string.IsNullOrWhiteSpace(s)).ToArray();

            return order;
        }

        #endregion

    }
}
