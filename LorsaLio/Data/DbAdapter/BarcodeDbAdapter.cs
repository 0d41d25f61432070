/*
 * Reads and writes settings.tbl_barcode_to_product, which links a barcode string to a product ID.
 * Writes go through InsertAsync and DeleteAsync and report any exception as 0. Reads open their
 * own connection through the inherited Connection field and read the reader synchronously with
 * Read. Products with no row yield an empty string from GetBarcodeByProductId.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading.Tasks;
using IxnoNo;
using MySql.Data.MySqlClient;

namespace LorsaLio.Data.DbAdapter
{
    public class BarcodeDbAdapter :BaseDbAdapter
    {
        private const string DbTableName = "settings.tbl_barcode_to_product";

        public BarcodeDbAdapter(string connectionString) : base(connectionString, DbTableName)
        {

        }

        /// <summary>
        /// Both columns come from one ContentValues; a null barcode is stored as the empty string
        /// by Put(string).
        /// </summary>
        public async Task<long> InsertBarcode(int productId, string barcode)
        {
            try
            {
                var contentValues = new ContentValues();
                contentValues.Put("Barcode", barcode);
                contentValues.Put("ProductId", productId);
                return await InsertAsync(DbTableName, contentValues);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Removes every barcode row of the product and returns the count from DeleteAsync, or 0 on
        /// any exception.
        /// </summary>
        public async Task<long> DeleteBarcodeByProductId(int productId)
        {
            try
            {
                return await DeleteAsync(DbTableName,
                    "ProductId=?", new[] { productId.ToString() });
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Matches the exact barcode text; a null barcode goes into the argument array unchanged.
        /// </summary>
        public async Task<long> DeleteBarcodeByCoded(string barcode)
        {
            try
            {
                return await DeleteAsync(DbTableName,
                    "Barcode=?", new[] { barcode });
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Only the first matching row is read, so if a product has several barcodes, one of them
        /// is returned; no match gives String.Empty.
        /// </summary>
        public async Task<string> GetBarcodeByProductId(int productId)
        {
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == 0)
                {
                    Connection.Open();
                }
                using (
                    var command = RawQueryCommand(
                        "SELECT * FROM settings.tbl_barcode_to_product WHERE " +
                        "ProductId=?", new[] {productId.ToString()}))
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null || !reader.Read())
                    {
                        return String.Empty;
                    }
                    return reader.GetString(reader.GetOrdinal("Barcode"));
                }
            }
        }

        public async Task<Dictionary<int, string>> GetAllBarCodes()
        {
            Dictionary<int, string> fromDb = new Dictionary<int, string>();

            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == 0)
                {
                    Connection.Open();
                }

                using (MySqlCommand command = RawQueryCommand(
                    "SELECT * FROM settings.tbl_barcode_to_product", null))
                {
                   DbDataReader reader = await command.ExecuteReaderAsync();
                    while (reader.Read())
                    {
                        // Dictionary.Add throws when two rows share a ProductId, and since nothing
                        // here catches it, the exception leaves GetAllBarCodes.
                        fromDb.Add(reader.GetInt32(reader.GetOrdinal("ProductId")), reader.GetString(reader.GetOrdinal("Barcode")));
                    }

                    return fromDb;
                }
            }
        }
    }
}
