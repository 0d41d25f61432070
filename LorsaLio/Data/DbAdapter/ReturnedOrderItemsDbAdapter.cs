/*
 * Keeps records of reversed order items in storage.tbl_returned_order_items, one row per item,
 * looked up and matched by tpOrderItemIdName. Reads open a connection per call and map each row
 * through GetReturnedOrderItemsFromResult; writes build column values with
 * GetContentValuesFromReturnedOrderItems, which also stamps the reversal time, and pass them to
 * the inherited insert, update and delete helpers. Write methods return 0 when an exception is
 * thrown. CheckTableStructurFromStornedOrderItems tests whether the table has the columns these
 * mappings rely on.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading.Tasks;
using LorsaLio.Utility;
using IxnoNo;
using MySql.Data.MySqlClient;

namespace LorsaLio.Data.DbAdapter
{
    public class ReturnedOrderItemsDbAdapter : BaseDbAdapter
    {
        #region Constructor

        public ReturnedOrderItemsDbAdapter(string connectionString) :
            base(connectionString, DbTableName)
        {
        }

        #endregion Constructor

        #region CRUD

        private const string DbTableName = "storage.tbl_returned_order_items";


        /// <summary>
        /// Rows are ordered by ID ascending and only the first is mapped, so when several rows
        /// share the name the one with the lowest ID is returned; null comes back when none match
        /// or the reader is null, and a null name is searched as an empty string.
        /// </summary>
        public async Task<ReturnedOrderItem> GetReturnedOrderItemsByOrderItemIdName(string orderItemIdName)
        {
            // The inherited Connection member is replaced by a new connection for this call and
            // disposed when the using block ends.
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                    Connection.Open();

                using (var command = RawQueryCommand($"SELECT * FROM storage.tbl_returned_order_items WHERE tpOrderItemIdName=? order by ID asc",
                                                                            orderItemIdName??string.Empty))
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null || !await reader.ReadAsync()) return null;

                    return GetReturnedOrderItemsFromResult(reader);
                }
            }
        }


        /// <summary>
        /// Collects every row in ID order; an empty table or a null reader gives an empty list.
        /// </summary>
        public async Task<List<ReturnedOrderItem>> GetAllReturnedOrderItems()
        {
            var canceledOrderItemList = new List<ReturnedOrderItem>();

            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                    Connection.Open();

                using (var command = RawQueryCommand($"SELECT * FROM storage.tbl_returned_order_items order by ID asc", null))
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null) return canceledOrderItemList;

                    while (await reader.ReadAsync())
                    {
                        var x = GetReturnedOrderItemsFromResult(reader);
                        if (x != null)
                            canceledOrderItemList.Add(x);
                    }
                }
            }

            return canceledOrderItemList;
        }

       

        /// <summary>
        /// The inserted row gets the current time as its reversal date; any exception yields 0.
        /// </summary>
        public async Task<long> InsertReturnedOrderItem(ReturnedOrderItem returnedOrderItem)
        {
            try
            {
                var contentValue = GetContentValuesFromReturnedOrderItems(returnedOrderItem);

                return await InsertAsync(DbTableName, contentValue);
            }
            catch (Exception)
            {
                // ignored
            }

            return 0;
        }


        /// <summary>
        /// Converts every item first and then hands the whole list to InsertManyAsync in one call;
        /// a null list or a null item throws while converting, which is caught and gives 0 before
        /// anything is written.
        /// </summary>
        public async Task<long> BulkInsertReturnedOrderItems(List<ReturnedOrderItem> toWrite)
        {
            try
            {
                var contentValue = new List<ContentValues>();
                foreach (var c in toWrite)
                {
                    contentValue.Add(GetContentValuesFromReturnedOrderItems(c));
                }

                return await InsertManyAsync(DbTableName, contentValue);
            }
            catch (Exception)
            {
                // ignored
            }

            return 0;
        }

        /// <summary>
        /// Deletes by tpOrderItemIdName, so every row sharing that name is removed, not only the
        /// row with this item's Id.
        /// </summary>
        public async Task<long> DeleteReturnedOrderItem(ReturnedOrderItem returnedOrderItem)
        {
            try
            {
                var result = await DeleteAsync(DbTableName, "tpOrderItemIdName=?", returnedOrderItem.ItemIdName);

                return result;
            }
            catch (Exception)
            {
                // ignored
            }

            return 0;
        }


        public async Task<long> DeleteAllReturnedOrderItems()
        {
            try
            {
                return await DeleteAsync(DbTableName, null, null);
            }
            catch (Exception)
            {
                // ignored
            }

            return 0;
        }

        /// <summary>
        /// Every row with the same tpOrderItemIdName is overwritten with this item's values, and
        /// because those come from GetContentValuesFromReturnedOrderItems the reversal date is
        /// reset to the current time on each update.
        /// </summary>
        public async Task<long> UpdateReturnedOrderItem(ReturnedOrderItem returnedOrderItem)
        {
            try
            {
                var contentValue = GetContentValuesFromReturnedOrderItems(returnedOrderItem);

                var result = await UpdateAsync(DbTableName, contentValue, "tpOrderItemIdName=?",
                    returnedOrderItem.ItemIdName);

                return result;
            }
            catch (Exception)
            {
                // ignored
            }

            return 0;
        }

        #endregion CRUD

        #region Helper

        /// <summary>
        /// Maps the current row column by column and does not read tpDeviceId. The getters follow
        /// the column types of the table definition: float for price, discount and tax, bigint for
        /// the two dates, and the tinyint flags read with GetBoolean.
        /// </summary>
        private static ReturnedOrderItem GetReturnedOrderItemsFromResult(DbDataReader cursor)
        {
            return new ReturnedOrderItem()
            {
                Id = cursor.GetInt32(cursor.GetOrdinal("Id")),
                ItemIdName = cursor.GetString(cursor.GetOrdinal("tpOrderItemIdName")),
                LevelDetailId = cursor.GetInt32(cursor.GetOrdinal("tpLevelDetailId")),
                LevelDetailName = cursor.GetString(cursor.GetOrdinal("tpLevelDetailName")),
                ProductId = cursor.GetInt32(cursor.GetOrdinal("tpProdId")),
                ProductPlu = cursor.GetString(cursor.GetOrdinal("tpPlu")),
                UserId = cursor.GetInt32(cursor.GetOrdinal("tpUserId")),
                UserName = cursor.GetString(cursor.GetOrdinal("tpUserName")),
                ReversalUserId = cursor.GetInt32(cursor.GetOrdinal("tpReversalUserId")),
                ReversalUserName = cursor.GetString(cursor.GetOrdinal("tpReversalUserName")),
                ProductName = cursor.GetString(cursor.GetOrdinal("tpProdName")),
                ProductCount = cursor.GetInt32(cursor.GetOrdinal("tpProdCount")),
                ProductPrice = cursor.GetFloat(cursor.GetOrdinal("tpProdPrice")),
                ProductDiscount = cursor.GetFloat(cursor.GetOrdinal("tpProdDiscount")),
                ProductTax = cursor.GetFloat(cursor.GetOrdinal("tpProdTax")),
                Date = cursor.GetInt64(cursor.GetOrdinal("tpDate")),
                ReversalDate = cursor.GetInt64(cursor.GetOrdinal("tpReversalDate")),
                ProductCategorieId = cursor.GetInt32(cursor.GetOrdinal("tpCatId")),
                IsDiscounted = cursor.GetBoolean(cursor.GetOrdinal("tpIsDiscounted")),
                IsHappyHour = cursor.GetBoolean(cursor.GetOrdinal("tpIsHappyHour")),
                ProductAdditions = cursor.GetString(cursor.GetOrdinal("tpAdditions")),
                ProductSupplementName = cursor.GetString(cursor.GetOrdinal("tpSupplement")),
                Comment = cursor.GetString(cursor.GetOrdinal("tpComment")),
                ReversalComment = cursor.GetString(cursor.GetOrdinal("tpReversalComment")),
                Seat = cursor.GetInt32(cursor.GetOrdinal("tpSeating")),
                Course = cursor.GetInt32(cursor.GetOrdinal("tpCourse")),
                IsInstantReversal = cursor.GetBoolean(cursor.GetOrdinal("tpIsInstantReversal"))
            };
        }
         
        /// <summary>
        /// Values go into an UmlautsDecryptedEncryptedContentValues, and the result of its
        /// GetContentValues call is what the adapter methods receive. Id and tpDeviceId are not
        /// put, so an insert leaves them to the table's auto-increment and default, and an update
        /// leaves them unchanged.
        /// </summary>
        private static ContentValues GetContentValuesFromReturnedOrderItems(ReturnedOrderItem returnedOrderItem)
        {
            var contentValues = new UmlautsDecryptedEncryptedContentValues();

            contentValues.Put("tpOrderItemIdName", returnedOrderItem.ItemIdName);
            contentValues.Put("tpLevelDetailId", returnedOrderItem.LevelDetailId);
            contentValues.Put("tpLevelDetailName", returnedOrderItem.LevelDetailName);
            contentValues.Put("tpProdId", returnedOrderItem.ProductId);
            contentValues.Put("tpPlu", returnedOrderItem.ProductPlu);
            contentValues.Put("tpUserId", returnedOrderItem.UserId);
            contentValues.Put("tpUserName", returnedOrderItem.UserName);
            contentValues.Put("tpReversalUserId", returnedOrderItem.ReversalUserId);
            contentValues.Put("tpReversalUserName", returnedOrderItem.ReversalUserName);
            contentValues.Put("tpProdName", returnedOrderItem.ProductName);
            contentValues.Put("tpProdCount", returnedOrderItem.ProductCount);
            contentValues.Put("tpProdDiscount", returnedOrderItem.ProductDiscount);
            contentValues.Put("tpProdPrice", returnedOrderItem.ProductPrice);
            contentValues.Put("tpProdTax", returnedOrderItem.ProductTax);
            contentValues.Put("tpDate", returnedOrderItem.Date);
            // The reversal date ignores returnedOrderItem.ReversalDate and takes the current local
            // time through ToMillisecondEpoch each time values are built, while tpDate is copied
            // from the item.
            contentValues.Put("tpReversalDate", DateTime.Now.ToMillisecondEpoch());
            contentValues.Put("tpCatId", returnedOrderItem.ProductCategorieId);
            contentValues.Put("tpIsDiscounted", returnedOrderItem.IsDiscounted);
            contentValues.Put("tpIsHappyHour", returnedOrderItem.IsHappyHour);
            contentValues.Put("tpAdditions", returnedOrderItem.ProductAdditions);
            contentValues.Put("tpSupplement", returnedOrderItem.ProductSupplementName);
            contentValues.Put("tpComment", returnedOrderItem.Comment);
            contentValues.Put("tpReversalComment", returnedOrderItem.ReversalComment);
            contentValues.Put("tpSeating", returnedOrderItem.Seat);
            contentValues.Put("tpCourse", returnedOrderItem.Course);
            contentValues.Put("tpIsInstantReversal", returnedOrderItem.IsInstantReversal);


            return contentValues.GetContentValues();
        }

        #endregion Helper

        /// <summary>
        /// Selects by name every column the mapping and value helpers use and discards the rows; if
        /// ExecuteRawAsync throws, for instance because a listed column does not exist, the result
        /// is false, otherwise true.
        /// </summary>
        public async Task<bool> CheckTableStructurFromStornedOrderItems()
        {
            try
            {
                await
                    ExecuteRawAsync(
                        $" SELECT ID,tpOrderItemIdName,tpLevelDetailId,tpLevelDetailName,tpProdId,tpPlu,  tpUserId,tpUserName,tpReversalUserId,tpReversalUserName,tpProdName,tpProdCount,  tpProdPrice,tpProdDiscount,tpProdTax,tpDate,tpReversalDate,tpCatId,  tpIsDiscounted,tpIsHappyHour,tpAdditions,tpSupplement,tpComment,tpReversalComment,tpSeating,tpCourse,tpIsInstantReversal  FROM {DbTableName} order by ID asc", null);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }
    }
}
