/*
 * Keeps processed kitchen display orders in temp.kds_processed, converting rows to
 * ProcessedKdsOrder objects and back. Reads open a fresh MySqlConnection into the inherited
 * Connection member, run a RawQueryCommand query, and map each row through
 * GetProcessedOrderFromResult. Writes build ContentValues with
 * GetContentValuesFromProcessedKdsOrder for the base InsertAsync and UpdateAsync. The Additions
 * array is stored as one string joined with " ; " and split on the same separator when read back.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using IxnoNo;
using MySql.Data.MySqlClient;

namespace LorsaLio.Data.DbAdapter
{
    public class KdsDbAdapter : BaseDbAdapter
    {
        /// <summary>
        /// Database table name.
        /// </summary>
        private const string DbTableName = "temp.kds_processed";

        /// <inheritdoc />
        public KdsDbAdapter(string connectionString) : base(connectionString, DbTableName)
        {
        }

        /// <summary>
        /// Loads every row with no ORDER BY, so the list follows whatever order the server returns.
        /// </summary>
        public async Task<List<ProcessedKdsOrder>> GetAllProcessedOrders()
        {
            var processedOrdersFromDb = new List<ProcessedKdsOrder>();

            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }

                using (var command = RawQueryCommand("SELECT * FROM " + DbTableName, null))
                {
                    var reader = await command.ExecuteReaderAsync();

                    if (reader == null)
                    {
                        return processedOrdersFromDb;
                    }

                    while (await reader.ReadAsync())
                    {
                        var processedOrder = GetProcessedOrderFromResult(reader);
                        if (processedOrder != null)
                        {
                            processedOrdersFromDb.Add(processedOrder);
                        }
                    }
                }
            }
            return processedOrdersFromDb;
        }

        /// <summary>
        /// Reports only whether DeleteAsync threw. It returns true even when no row had the given
        /// Id, and the deleted count is discarded.
        /// </summary>
        public async Task<bool> DeleteProcessedKdsOrder(ProcessedKdsOrder toDelete)
        {
            try
            {
                await DeleteAsync(DbTableName, "Id=?", toDelete.Id.ToString());
            }
            catch (Exception ex)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same contract as DeleteProcessedKdsOrder, but passes no where clause or arguments to
        /// DeleteAsync.
        /// </summary>
        public async Task<bool> DeleteAllProcessedKdsOrders()
        {
            try
            {
                await DeleteAsync(DbTableName, null, null);
            }
            catch (Exception ex)
            {
                return false;
            }

            return true;
        }

        public async Task<ProcessedKdsOrder> GetProcessedKdsOrderById(int id)
        {
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }

                // Returns null when no row has the given Id; otherwise it maps the first row.
                using (var command = RawQueryCommand("SELECT * FROM " + DbTableName + " WHERE Id = ?", id.ToString()))
                {
                    var reader = await command.ExecuteReaderAsync();

                    if (reader == null || !await reader.ReadAsync())
                    {
                        return null;
                    }

                    return GetProcessedOrderFromResult(reader);
                }
            }
        }

        /// <summary>
        /// Returns InsertAsync's result, or 0 on any exception. A null Additions array makes the
        /// mapper throw, so that case also ends in 0.
        /// </summary>
        public async Task<long> InsertProcessedKdsOrder(ProcessedKdsOrder toInsert)
        {
            try
            {
                var cv = GetContentValuesFromProcessedKdsOrder(toInsert);

                return await InsertAsync(DbTableName, cv);
            }
            catch (Exception ex)
            {
                return 0;
            }
        }

        /// <summary>
        /// Rewrites all mapped columns of the row matched by Id; Id itself is not among the values,
        /// so it stays unchanged.
        /// </summary>
        public async Task<long> UpdateProcessedKdsOrder(ProcessedKdsOrder toUpdate)
        {
            try
            {
                var cv = GetContentValuesFromProcessedKdsOrder(toUpdate);

                return await UpdateAsync(DbTableName, cv, "Id = ?", toUpdate.Id.ToString());
            }
            catch (Exception ex)
            {
                return 0;
            }
        }

        private static ContentValues GetContentValuesFromProcessedKdsOrder(ProcessedKdsOrder order)
        {
            var contentValues = new ContentValues();

            contentValues.Put("OrderId", order.OrderId);
            contentValues.Put("ProductId", order.ProductId);
            contentValues.Put("ProductName", order.ProductName);
            contentValues.Put("UserId", order.UserId);
            contentValues.Put("UserName", order.UserName);
            contentValues.Put("ProductCount", order.ProductCount);
            contentValues.Put("LevelDetailId", order.LevelDetailId);
            contentValues.Put("LevelDetailName", order.LevelDetailName);
            contentValues.Put("TimeAdded", order.TimeAdded);
            contentValues.Put("TimeProcessed", order.TimeProcessed);
            contentValues.Put("ProductPrice", order.ProductPrice);
            contentValues.Put("Supplement", order.Supplement);

            // Appends each addition followed by " ; ". For ["Ketchup", "Mayo"] this gives "Ketchup
            // ; Mayo ; ", and trimming the last three characters leaves "Ketchup ; Mayo". An empty
            // array gives an empty string.
            var additions = order.Additions.Aggregate(string.Empty,
                (current, orderAddition) => current + (orderAddition + " ; "));

            // Guards Substring for the empty case; any non-empty result ends in the
            // three-character separator that is cut off here.
            if (additions.Length >= 3)
            {
                additions = additions.Substring(0, additions.Length - 3);
            }
            contentValues.Put("Additions", additions);

            return contentValues;
        }

        /// <summary>
        /// Uses the reader's typed getters directly, so a NULL in any column, including the string
        /// ones, throws instead of mapping to a default, and the exception reaches the caller.
        /// </summary>
        private static ProcessedKdsOrder GetProcessedOrderFromResult(DbDataReader reader)
        {
            var processedOrder = new ProcessedKdsOrder();
            processedOrder.Id = reader.GetInt32(reader.GetOrdinal("Id"));
            processedOrder.OrderId = reader.GetInt32(reader.GetOrdinal("OrderId"));
            processedOrder.ProductId = reader.GetInt32(reader.GetOrdinal("ProductId"));
            processedOrder.ProductName = reader.GetString(reader.GetOrdinal("ProductName"));
            processedOrder.UserId = reader.GetInt32(reader.GetOrdinal("UserId"));
            processedOrder.UserName = reader.GetString(reader.GetOrdinal("UserName"));
            processedOrder.ProductCount = reader.GetInt32(reader.GetOrdinal("ProductCount"));
            processedOrder.LevelDetailId = reader.GetInt32(reader.GetOrdinal("LevelDetailId"));
            processedOrder.LevelDetailName = reader.GetString(reader.GetOrdinal("LevelDetailName"));
            processedOrder.TimeAdded = reader.GetInt64(reader.GetOrdinal("TimeAdded"));
            processedOrder.TimeProcessed = reader.GetInt64(reader.GetOrdinal("TimeProcessed"));
            processedOrder.ProductPrice = reader.GetFloat(reader.GetOrdinal("ProductPrice"));
            processedOrder.Supplement = reader.GetString(reader.GetOrdinal("Supplement"));
            // Reverses the join: "Ketchup ; Mayo" splits into ["Ketchup", "Mayo"]. An empty string
            // splits into one empty entry, which the whitespace filter drops, giving an empty
            // array. An addition that is blank or itself contains " ; " does not come back
            // unchanged.
            processedOrder.Additions = reader
                .GetString(reader.GetOrdinal("Additions"))
                .Split(new[] { " ; " }, StringSplitOptions.None)
                .ToList()
                .Where(s => !string.IsNullOrWhiteSpace(s))
                .ToArray();

            return processedOrder;
        }
    }
}
