/*
 * Reads and writes settings.tbl_misc_products, mapping each row to a MiscProduct. Both read
 * methods open a new connection into the inherited Connection member and map rows with
 * GetMiscProductFormResult. The write methods build values with GetContentValuesFromMiscProduct,
 * call the base async helpers, and return 0 on any exception. Unlike the other adapters, the Id
 * column is among the written values, and the table name is a public static field concatenated
 * into the query text.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IxnoNo;
using MySql.Data.MySqlClient;

namespace LorsaLio.Data.DbAdapter
{
    public class MiscProductDbAdapter : BaseDbAdapter
    {
        /// <summary>
        /// Public, so other code can reference the table name; as a static readonly field rather
        /// than a const, it is read at run time when the queries are built.
        /// </summary>
        public static readonly string DbTableName = "settings.tbl_misc_products";


        public MiscProductDbAdapter(string connectionString) : base(connectionString, DbTableName)
        {
        }

        public async Task<List<MiscProduct>> GetAllMiscProducts()
        {
            // Returns every product in ascending Id order, with no arguments bound.
            string query = "SELECT * FROM " + DbTableName + " ORDER BY Id Asc";
            var products = new List<MiscProduct>();
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }

                using (var command = RawQueryCommand(query, null))
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null)
                    {
                        return products;
                    }

                    while (await reader.ReadAsync())
                    {
                        var toAdd = GetMiscProductFormResult(reader);
                        if (toAdd != null)
                        {
                            products.Add(toAdd);
                        }
                    }

                    return products;
                }
            }
        }

        /// <summary>
        /// The argument is matched against the ID column; the method returns null when no row
        /// exists and only the first row otherwise.
        /// </summary>
        public async Task<MiscProduct> GetMiscProductById(int areaId)
        {
            var query = "SELECT * FROM " + DbTableName + " where ID=?";

            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }

                using (var command = RawQueryCommand(query,
                    areaId.ToString()))
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null || !(await reader.ReadAsync()))
                    {
                        return null;
                    }

                    return GetMiscProductFormResult(reader);
                }
            }
        }

        /// <summary>
        /// Price and Tax are read as single-precision floats, and a NULL in any mapped column makes
        /// its getter throw.
        /// </summary>
        private static MiscProduct GetMiscProductFormResult(System.Data.Common.DbDataReader reader)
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
                KitchenName = reader.GetString(reader.GetOrdinal("ProdKitchenName"))
            };
        }

        /// <summary>
        /// Id is included, so an insert stores the caller's Id instead of leaving it to the table,
        /// and an update writes back the same Id it filters on.
        /// </summary>
        private static ContentValues GetContentValuesFromMiscProduct(MiscProduct misc)
        {
            var cv = new ContentValues();
            cv.Put("Id", misc.Id);
            cv.Put("ProdName", misc.Name);
            cv.Put("Plu", misc.Plu);
            cv.Put("Price", misc.Price);
            cv.Put("ProdTaxID", misc.TaxId);
            cv.Put("ProdTax", misc.Tax);
            cv.Put("ProdColor", misc.Color);
            cv.Put("SortID", misc.SortId);
            cv.Put("ProdKitchenName", misc.KitchenName);
            return cv;
        }

        public async Task<long> UpdateMiscProduct(MiscProduct misc)
        {
            try
            {
                var cv = GetContentValuesFromMiscProduct(misc);
                // Returns the affected-row count from UpdateAsync; a null misc throws inside the
                // try, and the method then returns 0.
                return await UpdateAsync(DbTableName, cv,
                    "Id=?", misc.Id.ToString());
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
                // Deletes the rows whose Id equals misc.Id; any exception gives 0, the same value
                // as no row deleted.
                return await DeleteAsync(DbTableName, "Id=?", misc.Id.ToString());
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public async Task<long> InsertMiscProduct(MiscProduct misc)
        {
            try
            {
                var cv = GetContentValuesFromMiscProduct(misc);
                // Returns whatever InsertAsync reports; if a row with the same Id already exists,
                // the insert can throw, and the method then returns 0.
                return await InsertAsync(DbTableName, cv);
            }
            catch (Exception)
            {
                return 0;
            }
        }
    }
}
