/*
 * Maps rows of temp.tbl_temp to CompositeOrderItem objects and back, using the query, insert,
 * update and delete helpers inherited from BaseDbAdapter. Each reading method puts a new
 * MySqlConnection into the inherited Connection member, runs a parameterized query built by
 * RawQueryCommand, and turns each row into an object with GetCompositeOrderItemsFromResult.
 * Writing methods build a ContentValues column map with GetContentValuesFromCompositeOrderItems
 * and pass it to the base helpers. Updates and single deletes find rows by tpOrderItemIdName, and
 * tpStatus separates normal rows from rows marked for deletion. The writers catch every exception
 * and return 0, while the readers let exceptions reach the caller.
 */
using LorsaLio.Converter;
using IxnoNo;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using LorsaLio.Utility;
using MySql.Data.MySqlClient;

namespace LorsaLio.Data.DbAdapter
{
    public class CompositeOrderItemsDbAdapter : BaseDbAdapter
    {
        /// <summary>
        /// The base constructor and the insert, update and delete helpers get the table name from
        /// this constant, but every SELECT in this class spells it out as literal text, so a rename
        /// has to change both.
        /// </summary>
        private const string DbTableName = "temp.tbl_temp";

        public CompositeOrderItemsDbAdapter(string connectionString) : base(connectionString, DbTableName)
        {
        }

        /// <summary>
        /// Returns the row with the given tpOrderItemIdName and the lowest ID, or null if there is
        /// none. A null name is replaced by an empty string, so the query still runs with a string
        /// parameter.
        /// </summary>
        public async Task<CompositeOrderItem> GetCompositeOrderItemsByOrderItemIdName(string orderItemIdName)
        {
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                // A connection created on the line above starts out closed, so it is opened here
                // before the command runs on it.
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }
                
                using (MySqlCommand cmd = RawQueryCommand("SELECT * FROM temp.tbl_temp where tpOrderItemIdName=? order by ID asc", new[] {orderItemIdName ?? ""}))
                {
                    DbDataReader dataReader = await cmd.ExecuteReaderAsync();
                    // Only the first row is read; because of the ORDER BY, the smallest ID wins
                    // when several rows share the name.
                    if (dataReader == null || !await dataReader.ReadAsync())
                    {
                        return null;
                    }

                    return GetCompositeOrderItemsFromResult(dataReader);
                }
            }
        }

        /// <summary>
        /// The id goes into the query as text, because the argument array holds strings; for
        /// example, 42 becomes "42".
        /// </summary>
        public async Task<CompositeOrderItem> GetCompositeOrderItemsById(long id)
        {
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }
                
                using (MySqlCommand cmd = RawQueryCommand("SELECT * FROM temp.tbl_temp where ID=? order by ID asc", new[] {id + ""}))
                {
                    DbDataReader dataReader = await cmd.ExecuteReaderAsync();
                    if (dataReader == null || !await dataReader.ReadAsync())
                    {
                        return null;
                    }

                    return GetCompositeOrderItemsFromResult(dataReader);
                }
            }
        }

        /// <summary>
        /// Returns every row whatever its tpStatus, ordered by ID, and an empty list when the table
        /// has no rows.
        /// </summary>
        public async Task<List<CompositeOrderItem>> GetAllCompositeOrderItems()
        {
            List<CompositeOrderItem> compositeOrderItemList = new List<CompositeOrderItem>();
            
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }
                
                using (MySqlCommand cmd = RawQueryCommand("SELECT * FROM temp.tbl_temp order by ID asc", null))
                {
                    DbDataReader dataReader = await cmd.ExecuteReaderAsync();
                    if (dataReader == null)
                    {
                        return compositeOrderItemList;
                    }

                    // If mapping any row throws, the whole call fails and the exception reaches
                    // the caller; no partial list is returned.
                    while (await dataReader.ReadAsync())
                    {
                        CompositeOrderItem compositeOrderItem = GetCompositeOrderItemsFromResult(dataReader);
                        if (compositeOrderItem != null)
                        {
                            compositeOrderItemList.Add(compositeOrderItem);
                        }
                    }
                }
            }
            return compositeOrderItemList;
        }

        /// <summary>
        /// Selects rows with tpSaldo = 1 that still have tpServerReadSuccesfull = 0. Both values
        /// are passed as the strings "1" and "0".
        /// </summary>
        public async Task<List<CompositeOrderItem>> GetAllNotReceivedCompositeOrderItems()
        {
            List<CompositeOrderItem> compositeOrderItemList = new List<CompositeOrderItem>();
            
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }
                
                using (MySqlCommand cmd = RawQueryCommand("SELECT * FROM temp.tbl_temp where tpSaldo=? and tpServerReadSuccesfull=? order by ID asc",
                    new[] {"1","0"}))
                {
                    DbDataReader dataReader = await cmd.ExecuteReaderAsync();
                    if (dataReader == null)
                    {
                        return compositeOrderItemList;
                    }

                    while (await dataReader.ReadAsync())
                    {
                        CompositeOrderItem compositeOrderItem = GetCompositeOrderItemsFromResult(dataReader);
                        if (compositeOrderItem != null)
                        {
                            compositeOrderItemList.Add(compositeOrderItem);
                        }
                    }
                }
            }
            return compositeOrderItemList;
        }

        /// <summary>
        /// Returns what InsertAsync reports. Any exception, including the NullReferenceException
        /// from mapping a null item, becomes 0, so the caller cannot tell a failure apart from a
        /// result of 0.
        /// </summary>
        public async Task<long> InsertCompositeOrderItem(CompositeOrderItem compositeOrderItem)
        {
            try
            {
                var contentValues = GetContentValuesFromCompositeOrderItems(compositeOrderItem);
                return await InsertAsync(DbTableName, contentValues);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Builds one ContentValues per item, in list order, and sends all of them in a single
        /// InsertManyAsync call. An empty list passes an empty batch on; a null list throws inside
        /// the foreach and the method returns 0.
        /// </summary>
        public async Task<long> InsertCompositeOrderItems(List<CompositeOrderItem> toInsert)
        {
            try
            {
                var cv = new List<ContentValues>();
                foreach (CompositeOrderItem coi in toInsert)
                    cv.Add(GetContentValuesFromCompositeOrderItems(coi));
                return await InsertManyAsync(DbTableName, cv);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Passes neither a condition nor arguments to DeleteAsync. Any exception is turned into 0.
        /// </summary>
        public async Task<long> DeleteAllCompositeOrderItems()
        {
            try
            {
                return await DeleteAsync(DbTableName, null, null);
            }
            catch(Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Filters only on tpTableID, so rows of every status are returned, unlike the lookup by
        /// table name below.
        /// </summary>
        public async Task<List<CompositeOrderItem>> GetAllCompositeOrderItemsByTableId(int tableId)
        {
            List<CompositeOrderItem> compositeOrderItemList = new List<CompositeOrderItem>();
            
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }
                
                using (MySqlCommand cmd = RawQueryCommand("SELECT * FROM temp.tbl_temp  where tpTableID=? order by ID asc", new[] {tableId + ""}))
                {
                    DbDataReader dataReader = await cmd.ExecuteReaderAsync();
                    if (dataReader == null)
                    {
                        return compositeOrderItemList;
                    }

                    while (await dataReader.ReadAsync())
                    {
                        CompositeOrderItem compositeOrderItem = GetCompositeOrderItemsFromResult(dataReader);
                        if (compositeOrderItem != null)
                        {
                            compositeOrderItemList.Add(compositeOrderItem);
                        }
                    }
                }
            }
            return compositeOrderItemList;
        }

        /// <summary>
        /// Returns only rows whose tpStatus equals StatusNormal. The status is passed as its
        /// ToString text next to the table name.
        /// </summary>
        public async Task<List<CompositeOrderItem>> GetAllCompositeOrderItemsByTableName(string name)
        {
            List<CompositeOrderItem> compositeOrderItemList = new List<CompositeOrderItem>();
            
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }
                
                using (MySqlCommand cmd = RawQueryCommand("SELECT * FROM temp.tbl_temp  where tpTableName=? and tpStatus=? order by ID asc", new[] {name,CompositeOrderItem.StatusNormal.ToString()}))
                {
                    DbDataReader dataReader = await cmd.ExecuteReaderAsync();
                    if (dataReader == null)
                    {
                        return compositeOrderItemList;
                    }

                    while (await dataReader.ReadAsync())
                    {
                        CompositeOrderItem compositeOrderItem = GetCompositeOrderItemsFromResult(dataReader);
                        if (compositeOrderItem != null)
                        {
                            compositeOrderItemList.Add(compositeOrderItem);
                        }
                    }
                }
            }
            return compositeOrderItemList;
        }

        /// <summary>
        /// Same query as GetAllCompositeOrderItems, but restricted to rows whose tpStatus equals
        /// StatusNormal.
        /// </summary>
        public async Task<List<CompositeOrderItem>> GetAllCompositorderItems()
        {
            List<CompositeOrderItem> compositeOrderItemList = new List<CompositeOrderItem>();
            
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }
                
                using (MySqlCommand cmd = RawQueryCommand("SELECT * FROM temp.tbl_temp  where tpStatus=? order by ID asc", new[] {CompositeOrderItem.StatusNormal.ToString()}))
                {
                    DbDataReader dataReader = await cmd.ExecuteReaderAsync();
                    if (dataReader == null)
                    {
                        return compositeOrderItemList;
                    }

                    while (await dataReader.ReadAsync())
                    {
                        CompositeOrderItem compositeOrderItem = GetCompositeOrderItemsFromResult(dataReader);
                        if (compositeOrderItem != null)
                        {
                            compositeOrderItemList.Add(compositeOrderItem);
                        }
                    }
                }
            }
            return compositeOrderItemList;
        }

        /// <summary>
        /// Deletes every row whose tpOrderItemIdName equals the item's OrderIdName. A null item
        /// throws here, and the method returns 0.
        /// </summary>
        public async Task<long> DeleteCompositeOrderItem(CompositeOrderItem compositeOrderItem)
        {
            try
            {
                return await DeleteAsync(DbTableName, "tpOrderItemIdName=?", new[] {compositeOrderItem.OrderIdName});
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public async Task<long> DeleteCompositeOrderItemsByTableId(int tableId)
        {
            try
            {
                // The table id is sent as text; for example, 7 becomes "7".
                return await DeleteAsync(DbTableName, "tpTableID=?", new[] {tableId+""});
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Removes every row whose tpStatus equals StatusDelete and leaves rows of other statuses
        /// in place.
        /// </summary>
        public async Task<long> DeleteAllMarkedCompositeOrderItems()
        {
            try
            {
                return await DeleteAsync(DbTableName, "tpStatus=?", new[] {CompositeOrderItem.StatusDelete+""});
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Overwrites all mapped columns on the rows matching OrderIdName. ID is not part of the
        /// map, so it stays unchanged, and tpLastUpdate is set again to the current time.
        /// </summary>
        public async Task<long> UpdateCompositeOrderItem(CompositeOrderItem compositeOrderItem)
        {
            try
            {
                var contentValues = GetContentValuesFromCompositeOrderItems(compositeOrderItem);
                return await UpdateAsync(DbTableName, contentValues, "tpOrderItemIdName=?",
                    new[] {compositeOrderItem.OrderIdName});
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Reads each column by name inside the object initializer, so a missing column or a type
        /// mismatch throws out of this method and then out of the reader method that called it.
        /// </summary>
        private CompositeOrderItem GetCompositeOrderItemsFromResult(DbDataReader dataReader)
        {
            CompositeOrderItem compositeOrderItem = new CompositeOrderItem
            {
                Id = dataReader.GetInt32(dataReader.GetOrdinal("ID")),
                OrderIdName = dataReader.GetString(dataReader.GetOrdinal("tpOrderItemIdName")),
                ItemIdName = dataReader.GetString(dataReader.GetOrdinal("tpOrderItemIdName")),
                TableId = dataReader.GetInt32(dataReader.GetOrdinal("tpTableID")),
                TableName = dataReader.GetString(dataReader.GetOrdinal("tpTableName")),
                ProductId = dataReader.GetInt32(dataReader.GetOrdinal("tpProdID")),
                Plu = dataReader.GetString(dataReader.GetOrdinal("tpPLU")),
                UserId = dataReader.GetInt32(dataReader.GetOrdinal("tpKellnerID")),
                UserName = dataReader.GetString(dataReader.GetOrdinal("tpKellnerName")),
                ProductName = dataReader.GetString(dataReader.GetOrdinal("tpProdName")),
                ProductCount = dataReader.GetInt32(dataReader.GetOrdinal("tpProdVol")),
                ProductPrice = dataReader.GetFloat(dataReader.GetOrdinal("tpProdPrice")),
                ProductDiscount = dataReader.GetFloat(dataReader.GetOrdinal("tpProdDiscount")),
                ProductTax = dataReader.GetFloat(dataReader.GetOrdinal("tpProdTax")),
                Date = dataReader.GetInt64(dataReader.GetOrdinal("tpDate")),
                CategoryId = dataReader.GetInt32(dataReader.GetOrdinal("tpCatID")),
                IsDiscounted = dataReader.GetBoolean(dataReader.GetOrdinal("tpRabatt")),
                IsHappyHour = dataReader.GetBoolean(dataReader.GetOrdinal("tpHappyHour")),
                CategoryMode = dataReader.GetInt32(dataReader.GetOrdinal("tpMode")),
                IsReturned = dataReader.GetBoolean(dataReader.GetOrdinal("tpStorno")),
                IsSaldo = dataReader.GetBoolean(dataReader.GetOrdinal("tpSaldo")),
                OrderPrint = dataReader.GetInt32(dataReader.GetOrdinal("tpBestellPrint")),
                CustomerNumber = dataReader.GetString(dataReader.GetOrdinal("tpKundenNr")),
                OrderTalonPrint = dataReader.GetInt32(dataReader.GetOrdinal("tpBestellTalonPrint")),
                CustomerDiscount = dataReader.GetFloat(dataReader.GetOrdinal("tpKundenRabatt")),
                ProductAdditionsString = dataReader.GetString(dataReader.GetOrdinal("tpZutaten")),
                ProductSupplementName = dataReader.GetString(dataReader.GetOrdinal("tpBeilage")),
                Comment = dataReader.GetString(dataReader.GetOrdinal("tpComment")),
                PlaceNumber = dataReader.GetInt32(dataReader.GetOrdinal("tpSitzplatz")),
                CourseNumber = dataReader.GetInt32(dataReader.GetOrdinal("tpGang")),
                Status = dataReader.GetInt32(dataReader.GetOrdinal("tpStatus")),
                ServerReadSuccessful = dataReader.GetBoolean(dataReader.GetOrdinal("tpServerReadSuccesfull")),
                IsProcessed = dataReader.GetInt32(dataReader.GetOrdinal("IsProcessed")),
                StaticTax = dataReader.GetBoolean(dataReader.GetOrdinal("StaticTax"))
            };

            try
            {
                // The tpZutaten text is read a second time, through the base helper, to build the
                // additions list. The asynchronous conversion is waited on synchronously with
                // .Result.
                string additions = GetStringValueByName(dataReader, "tpZutaten");
                if (!string.IsNullOrWhiteSpace(additions))
                    compositeOrderItem.ProductAdditionsList = ProductOrderItemConverter
                        .ConvertCsvToProductAdditionsVector(additions).Result;
            }
            catch (Exception)
            {
                // A parse failure leaves an empty collection instead of failing the whole row.
                // Blank text skips the assignment completely.
                compositeOrderItem.ProductAdditionsList = new ObservableCollection<ProductAddition>();
            }
            return compositeOrderItem;
        }

        /// <summary>
        /// Builds the column-to-value map that both insert and update use. ID is left out, and so a
        /// call never changes it.
        /// </summary>
        private static ContentValues GetContentValuesFromCompositeOrderItems(CompositeOrderItem compositeOrderItem)
        {
            ContentValues cv = new ContentValues();
            cv.Put("tpOrderItemIdName", compositeOrderItem.OrderIdName);

            cv.Put("tpTableID", compositeOrderItem.TableId);
            cv.Put("tpTableName", compositeOrderItem.TableName);
            cv.Put("tpProdID", compositeOrderItem.ProductId);
            cv.Put("tpPLU", compositeOrderItem.Plu);
            cv.Put("tpKellnerID", compositeOrderItem.UserId);
            cv.Put("tpKellnerName", compositeOrderItem.UserName);
            cv.Put("tpProdName", compositeOrderItem.ProductName);
            cv.Put("tpProdVol", compositeOrderItem.ProductCount);
            cv.Put("tpProdDiscount", compositeOrderItem.ProductDiscount);
            cv.Put("tpProdPrice", compositeOrderItem.ProductPrice);
            cv.Put("tpProdTax", compositeOrderItem.ProductTax);
            cv.Put("tpDate", compositeOrderItem.Date);
            cv.Put("tpCatID", compositeOrderItem.CategoryId);
            cv.Put("tpRabatt", compositeOrderItem.IsDiscounted);
            cv.Put("tpHappyHour", compositeOrderItem.IsHappyHour);
            cv.Put("tpMode", compositeOrderItem.CategoryMode);
            cv.Put("tpStorno", compositeOrderItem.IsReturned);
            cv.Put("tpSaldo", compositeOrderItem.IsSaldo);
            cv.Put("tpBestellPrint", compositeOrderItem.OrderPrint);
            cv.Put("tpKundenNr", compositeOrderItem.CustomerNumber);
            cv.Put("tpBestellTalonPrint", compositeOrderItem.OrderTalonPrint);
            cv.Put("tpKundenRabatt", compositeOrderItem.CustomerDiscount);
            // The additions list is stored as CSV text. A null list reaches the converter as null,
            // because of the ?. operator.
            cv.Put("tpZutaten", ProductOrderItemConverter.ConvertProductAdditionsVectorToCsv(compositeOrderItem.ProductAdditionsList?.ToList()));
            cv.Put("tpBeilage", compositeOrderItem.ProductSupplementName);
            cv.Put("tpComment", compositeOrderItem.Comment);
            cv.Put("tpSitzplatz", compositeOrderItem.PlaceNumber);
            cv.Put("tpGang", compositeOrderItem.CourseNumber);
            cv.Put("tpStatus", compositeOrderItem.Status);
            // Set from the current local clock on every insert and update, not from the item. The
            // mapper never reads this column back.
            cv.Put("tpLastUpdate", DateUtility.ConvertToUnixTimestamp(DateTime.Now));
            cv.Put("tpServerReadSuccesfull", compositeOrderItem.ServerReadSuccessful);
            cv.Put("isProcessed", compositeOrderItem.IsProcessed);
            cv.Put("StaticTax", compositeOrderItem.StaticTax);
            return cv;
        }

        /// <summary>
        /// Tests the table layout by selecting every expected column and discarding the result. Any
        /// exception, such as an unknown column, makes it return false. The list includes tpBonID,
        /// tpKeyID and tpBestellMode, which the mapper does not use, so the check asks for more
        /// columns than the mapping reads.
        /// </summary>
        public async Task<bool> CheckTableStructureFromCompositeOrderItems()
        {
            try
            {
                await ExecuteRawAsync(
                    "" +
                    " SELECT " +
                    "tpOrderItemIdName, " +
                    "tpTableID, " +
                    "tpTableName, " +
                    "tpProdID, " +
                    "tpPLU, " +
                    "tpKellnerID , " +
                    "tpKellnerName, " +
                    "tpProdName, " +
                    "tpProdVol, " +
                    "tpProdDiscount, " +
                    "tpProdPrice, " +
                    "tpProdTax , " +
                    "tpDate, " +
                    "tpBonID, " +
                    "tpCatID, " +
                    "tpRabatt, " +
                    "tpHappyHour, " +
                    "tpMode, " +
                    "tpKeyID, " +
                    "tpStorno , " +
                    "tpSaldo, " +
                    "tpBestellMode, " +
                    "tpBestellPrint, " +
                    "tpKundenNr, " +
                    "tpBestellTalonPrint, " +
                    "tpKundenRabatt, " +
                    "tpZutaten , " +
                    "tpBeilage, " +
                    "tpComment, " +
                    "tpSitzplatz, " +
                    "tpGang, " +
                    "tpStatus, " +
                    "tpLastUpdate, " +
                    "tpServerReadSuccesfull, " +
                    "IsProcessed, " +
                    "StaticTax " +
                    " FROM temp.tbl_temp order by ID asc", null);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }
    }
}
