/*
 * Loads and stores discount definitions in settings.tbl_discount. Each read opens a fresh
 * MySqlConnection from Constants.MySqlConnection into the inherited Connection property, runs the
 * SQL through RawQueryCommand and maps rows with GetDiscountFromResult. Single-row reads return
 * null when nothing matches. Insert, update and delete convert a Discount with
 * GetContentValuesFromDiscount or use its DiscountId, call the inherited write helpers and return
 * 0 whenever anything throws.
 */
using IxnoNo;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading.Tasks;

namespace LorsaLio.Data.DbAdapter
{
    public class DiscountDbAdapter : BaseDbAdapter
    {
        private const string DbTableName = "settings.tbl_discount";

        public DiscountDbAdapter(string connectionString) : base(connectionString, DbTableName)
        {
            
        }

        /// <summary>
        /// Returns the discount with the highest Id, or null on an empty table.
        /// </summary>
        public async Task<Discount> GetLastCreated()
        {
            var query = "SELECT * FROM settings.tbl_discount ORDER BY Id DESC LIMIT 0, 1";


            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                    Connection.Open();

                using (var command = RawQueryCommand(query, null))
                {
                    var reader = await command.ExecuteReaderAsync();

                    // A missing reader or no first row both mean no match.
                    if (reader == null || !await reader.ReadAsync())
                        return null;

                    return GetDiscountFromResult(reader);
                }
            }
        }

        /// <summary>
        /// The long id is sent as text for the Id =? placeholder, e.g. 7 becomes "7".
        /// </summary>
        public async Task<Discount> GetDiscountById(long id)
        {
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                    Connection.Open();

                var query = "SELECT * FROM settings.tbl_discount WHERE Id =?";

                using (var command = RawQueryCommand(query, new[] { id.ToString() }))
                {
                    var reader = await command.ExecuteReaderAsync();

                    if (reader == null || !await reader.ReadAsync())
                        return null;

                    return GetDiscountFromResult(reader);
                }
            }
        }

        /// <summary>
        /// No ORDER BY and no LIMIT, so every row comes back in whatever order the database returns
        /// them.
        /// </summary>
        public async Task<List<Discount>> GetAllDiscounts()
        {
            var discounts = new List<Discount>();

            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                    Connection.Open();

                var query = "SELECT * FROM settings.tbl_discount";

                using (var command = RawQueryCommand(query, null))
                {
                    var reader = await command.ExecuteReaderAsync();

                    // An empty list, not null, when no reader is produced.
                    if (reader == null)
                        return discounts;

                    while (await reader.ReadAsync())
                    {
                        var discountFromResult = GetDiscountFromResult(reader);
                        if (discountFromResult != null)
                            discounts.Add(discountFromResult);
                    }
                }
            }

            return discounts;
        }

        /// <summary>
        /// Returns the InsertAsync result, or 0 if building the values or the insert throws.
        /// </summary>
        public async Task<long> InsertDiscount(Discount toInsert)
        {
            try
            {
                var values = GetContentValuesFromDiscount(toInsert);
                return await InsertAsync(DbTableName, values);
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        /// <summary>
        /// Deletes by DiscountId only; the rest of the object is ignored.
        /// </summary>
        public async Task<long> DeleteDiscount(Discount toDelete)
        {
            try
            {
                return await DeleteAsync(DbTableName, "Id=?", new[] { toDelete.DiscountId.ToString() ?? "" });
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        /// <summary>
        /// Rewrites all five data columns of the row whose Id equals DiscountId; Id itself is not
        /// among the values and stays unchanged.
        /// </summary>
        public async Task<long> UpdateDiscount(Discount toUpdate)
        {
            try
            {
                var newValues = GetContentValuesFromDiscount(toUpdate);
                return await UpdateAsync(DbTableName, newValues, "Id=?", new[] { toUpdate.DiscountId.ToString() ?? "" });
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        /// <summary>
        /// Strict typed getters, so a NULL in any of these columns throws. The column
        /// IsDiscountPercentual feeds IsPercentualDiscount, and DiscountValue is read as a float.
        /// </summary>
        private static Discount GetDiscountFromResult(DbDataReader reader)
        {
            var resultDiscount = new Discount
            {
                DiscountId = reader.GetInt32(reader.GetOrdinal("Id")),
                DiscountCode = reader.GetString(reader.GetOrdinal("DiscountCode")),
                DiscountName = reader.GetString(reader.GetOrdinal("DiscountName")),
                IsPercentualDiscount = reader.GetBoolean(reader.GetOrdinal("IsDiscountPercentual")),
                DiscountValue = reader.GetFloat(reader.GetOrdinal("DiscountValue")),
                OverrideMinimalPrice = reader.GetBoolean(reader.GetOrdinal("OverrideMinimalPrice"))
            };

            return resultDiscount;
        }

        /// <summary>
        /// Puts the five columns GetDiscountFromResult reads apart from Id, so the same values
        /// serve both insert and update.
        /// </summary>
        private static ContentValues GetContentValuesFromDiscount(Discount toValues)
        {
            var values = new ContentValues();

            values.Put("DiscountCode", toValues.DiscountCode);
            values.Put("DiscountName", toValues.DiscountName);
            values.Put("IsDiscountPercentual", toValues.IsPercentualDiscount);
            values.Put("DiscountValue", toValues.DiscountValue);
            values.Put("OverrideMinimalPrice", toValues.OverrideMinimalPrice);

            return values;
        }
    }
}
