/*
 * Reads and writes miscellaneous product rows in settings.tbl_misc_products. The two read methods
 * open their own MySqlConnection from Constants.MySqlConnection and map rows with
 * GetMiscProductFormResult. Update, delete and insert build values with
 * GetContentValuesFromMiscProduct and pass them to the base class's UpdateAsync, DeleteAsync and
 * InsertAsync, returning 0 when anything throws.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Data.Common;
using IxnoNo;

namespace GarnoFen.Data.DbAdapter
{
    public class MiscProductDbAdapter : BaseDbAdapter
    {

        /// <summary>
        /// Public and static so the same name feeds the base constructor and the SQL built in this
        /// class.
        /// </summary>
        public static readonly string DbTableName = "settings.tbl_misc_products";
        public MiscProductDbAdapter(string connectionString) : base(connectionString, DbTableName) { }



        /// <summary>
        /// Returns all rows ordered by Id ascending; an empty table gives an empty list.
        /// </summary>
        public async Task<List<MiscProduct>> GetAllMiscProducts()
        {
            var sqlite = "SELECT * FROM " + DbTableName + " ORDER BY Id Asc";
            var products = new List<MiscProduct>();
            using (Connection = new MySql.Data.MySqlClient.MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                    Connection.Open();
                using (var command = RawQueryCommand(sqlite, null))
                using (var reader = await command.ExecuteReaderAsync())
                    if (reader != null)
                        while (await reader.ReadAsync())
                            if (GetMiscProductFormResult(reader) is MiscProduct result)
                                products.Add(result);
            }
            return products;
        }

        /// <summary>
        /// areaId is matched against the ID column; returns the first matching row, or null when
        /// none matches.
        /// </summary>
        public async Task<MiscProduct?> GetMiscProductById(int areaId)
        {
            var sqlite = "SELECT * FROM " + DbTableName + " where ID=?";
            using (Connection = new MySql.Data.MySqlClient.MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                   Connection.Open();
                using (var command = RawQueryCommand(sqlite, new[] { $"{areaId}" }))
                using (var reader = await command.ExecuteReaderAsync())
                    if (reader == null || !(await reader.ReadAsync()))
                        return null;
                    else
                        return GetMiscProductFormResult(reader);
            }
        }


        /// <summary>
        /// Price and ProdTax are read with GetFloat, so they arrive as single-precision values; a
        /// column that cannot be read as the requested type makes its getter throw, which the read
        /// methods do not catch.
        /// </summary>
        private static MiscProduct GetMiscProductFormResult(DbDataReader reader)
        {
            return new MiscProduct
            {
                Id = reader.GetInt32(reader.GetOrdinal("Id")),
                Name = reader.GetString(reader.GetOrdinal("ProdName")),
                Plu = reader.GetString(reader.GetOrdinal("Plu")),
                Price = reader.GetFloat(reader.GetOrdinal("Price")),
                TaxId = reader.GetInt32(reader.GetOrdinal("ProdTaxID")),
                Tax = reader.GetFloat(reader.GetOrdinal("ProdTax")),
                Color = reader.GetString(reader.GetOrdinal("ProdColor")),
                SortId = reader.GetInt32(reader.GetOrdinal("SortID")),
                KitchenName = reader.GetString(reader.GetOrdinal("ProductKitchenName")),
            };
        }

        /// <summary>
        /// Unlike the level-detail mapping, Id is included, so an insert sends the caller's Id and
        /// an update writes back the same Id it filters on.
        /// </summary>
        private static ContentValues GetContentValuesFromMiscProduct(MiscProduct misc)
        {
            var values = new ContentValues();

            values.Put("Id", misc.Id);
            values.Put("ProdName", misc.Name);
            values.Put("Plu", misc.Plu);
            values.Put("Price", misc.Price);
            values.Put("ProdTaxID", misc.TaxId);
            values.Put("ProdTax", misc.Tax);
            values.Put("ProdColor", misc.Color);
            values.Put("SortID", misc.SortId);
            values.Put("ProductKitchenName", misc.KitchenName);
            return values;
        }

        public async Task<long> UpdateMiscProduct(MiscProduct misc)
        {
            try
            {
                var newValues = GetContentValuesFromMiscProduct(misc);
                // The Id is both the condition argument and one of the written values; the result
                // is UpdateAsync's count, or 0 on any exception.
                return await UpdateAsync(DbTableName, newValues, "Id=?", new[] { misc.Id.ToString()});
            }
            catch (Exception)
            {
                return 0;
            }
        }


        public async Task<long> DeleteMiscProduct(MiscProduct misc)
        {
            try
            {
                // Removes the row matching misc.Id; no other property of the object is read.
                return await DeleteAsync(DbTableName, "Id=?", new[] { misc.Id.ToString() });
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Returns InsertAsync's result, or 0 when mapping or inserting throws.
        /// </summary>
        public async Task<long> InsertMiscProduct(MiscProduct misc)
        {
            try
            {
                var newValues = GetContentValuesFromMiscProduct(misc);
                return await InsertAsync(DbTableName, newValues);
            }
            catch (Exception)
            {
                return 0;
            }
        }
    }
}
