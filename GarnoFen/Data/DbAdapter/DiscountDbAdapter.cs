/*
 * Reads and writes discount definitions in settings.tbl_discount. Each read opens a connection
 * from Constants.MySqlConnection and runs a fixed SELECT. It maps rows with GetDiscountFromResult
 * and returns null or an empty list when nothing is read. Insert and update build their values
 * with GetContentValuesFromDiscount, while delete and update locate the row by DiscountId. All
 * three call the base helpers with the const table name and return 0 when any exception is thrown.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading.Tasks;
using IxnoNo;
using MySql.Data.MySqlClient;

namespace GarnoFen.Data.DbAdapter
{
    public class DiscountDbAdapter : BaseDbAdapter
    {
        /// <summary>
        /// The constructor and every SELECT text repeat this name as literals, so a rename must
        /// touch all of them.
        /// </summary>
        private const string DbTableName = "settings.tbl_discount";
        public DiscountDbAdapter(string connectionString) : base(connectionString, "settings.tbl_discount")
        {
        }

        public async Task<Discount> GetLastCreated()
        {
            // Offset 0 and count 1 after sorting by Id descending give the row with the highest
            // Id; with Ids 2, 9 and 4 that is 9. An empty table gives null.
            string statement =
                "SELECT * FROM settings.tbl_discount ORDER BY Id DESC LIMIT 0, 1";
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }

                using (var command = RawQueryCommand(statement))
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null || !await reader.ReadAsync())
                    {
                        return null;
                    }

                    return GetDiscountFromResult(reader);
                }
            }
        }

        public async Task<Discount> GetDiscountById(long id)
        {
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }

                // The long id is sent as its decimal text, so 15 becomes "15". If no row matches,
                // the method returns null.
                using (var command = RawQueryCommand("SELECT * FROM settings.tbl_discount WHERE Id =?",
                    new[] { id.ToString() }))
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null || !await reader.ReadAsync())
                    {
                        return null;
                    }

                    return GetDiscountFromResult(reader);
                }
            }
        }

        public async Task<List<Discount>> GetAllDiscounts()
        {
            var discounts = new List<Discount>();
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }

                // There is no ORDER BY, so the list order is whatever the server returns. A null
                // reader gives an empty list.
                using (var command = RawQueryCommand("SELECT * FROM settings.tbl_discount"))
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null)
                    {
                        return discounts;
                    }

                    while (await reader.ReadAsync())
                    {
                        var discount = GetDiscountFromResult(reader);
                        if (discount != null)
                        {
                            discounts.Add(discount);
                        }
                    }
                }
            }

            return discounts;
        }

        public async Task<long> InsertDiscount(Discount toInsert)
        {
            try
            {
                var contentValues = GetContentValuesFromDiscount(toInsert);
                // Any exception, including a null argument reaching GetContentValuesFromDiscount,
                // makes this return 0.
                return await InsertAsync(DbTableName, contentValues);
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        public async Task<long> DeleteDiscount(Discount toDelete)
        {
            try
            {
                // Only DiscountId selects the row, and a null argument throws inside the try and
                // returns 0.
                return await DeleteAsync(DbTableName, "Id=?", new[] { toDelete.DiscountId.ToString() });
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        public async Task<long> UpdateDiscount(Discount toUpdate)
        {
            try
            {
                var contentValues = GetContentValuesFromDiscount(toUpdate);
                // All five mapped columns are overwritten from the object, and the row is matched
                // by DiscountId.
                return await UpdateAsync(DbTableName, contentValues, "Id=?",
                    new[] { toUpdate.DiscountId.ToString() });
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        /// <summary>
        /// The typed getters run without IsDBNull checks, so a NULL in any of these six columns
        /// throws out of the calling read method, which has no catch. The column
        /// IsDiscountPercentual feeds the property IsPercentualDiscount, and DiscountValue is read
        /// as a float.
        /// </summary>
        private static Discount GetDiscountFromResult(DbDataReader reader)
        {
            var toReturn = new Discount
            {
                DiscountId = reader.GetInt32(reader.GetOrdinal("Id")),
                DiscountCode = reader.GetString(reader.GetOrdinal("DiscountCode")),
                DiscountName = reader.GetString(reader.GetOrdinal("DiscountName")),
                IsPercentualDiscount = reader.GetBoolean(reader.GetOrdinal("IsDiscountPercentual")),
                DiscountValue = reader.GetFloat(reader.GetOrdinal("DiscountValue")),
                OverrideMinimalPrice = reader.GetBoolean(reader.GetOrdinal("OverrideMinimalPrice"))
            };
            return toReturn;
        }

        private static ContentValues GetContentValuesFromDiscount(Discount toValues)
        {
            // Id is omitted, so inserts do not write it and updates use it only in the condition.
            // The column names must stay identical to those read in GetDiscountFromResult.
            var cv = new ContentValues();
            cv.Put("DiscountCode", toValues.DiscountCode);
            cv.Put("DiscountName", toValues.DiscountName);
            cv.Put("IsDiscountPercentual", toValues.IsPercentualDiscount);
            cv.Put("DiscountValue", toValues.DiscountValue);
            cv.Put("OverrideMinimalPrice", toValues.OverrideMinimalPrice);
            return cv;
        }
    }
}
