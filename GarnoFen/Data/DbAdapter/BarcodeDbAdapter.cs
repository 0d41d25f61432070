/*
 * Stores and looks up pairs of barcode and product id in settings.tbl_barcode_to_product. Writes
 * go through the base insert and delete helpers and return 0 on any exception. The lookup opens
 * its own MySqlConnection from Constants.MySqlConnection, stored in the base Connection member,
 * and reads only the first matching row.
 */
using System.Data;
using System.Data.Common;
using System.Threading.Tasks;
using IxnoNo;
using MySql.Data.MySqlClient;

namespace GarnoFen.Data.DbAdapter
{
    public class BarcodeDbAdapter : BaseDbAdapter
    {
        public BarcodeDbAdapter(string connectionString) : base(connectionString, "settings.tbl_barcode_to_product")
        {
        }

        /// <summary>
        /// Returns the id from InsertAsync, or 0 on failure. Nothing here checks whether the
        /// barcode is already stored.
        /// </summary>
        public async Task<long> InsertBarcode(int productId, string barcode)
        {
            try
            {
                var values = new ContentValues();
                values.Put("Barcode", barcode);
                values.Put("ProductId", productId);
                var id = await InsertAsync("settings.tbl_barcode_to_product", values);
                return id;
            }
            catch (System.Exception e)
            {
                return 0;
            }
        }

        /// <summary>
        /// Removes every barcode row of the product, so a product with several barcodes loses all
        /// of them.
        /// </summary>
        public async Task<long> DeleteBarcodeByProductId(int productId)
        {
            try
            {
                var id = await DeleteAsync("settings.tbl_barcode_to_product", "ProductId=?", new[] {productId + ""});
                return id;
            }
            catch (System.Exception e)
            {
                return 0;
            }
        }

        /// <summary>
        /// Deletes by exact barcode text and returns 0 if the delete throws.
        /// </summary>
        public async Task<long> DeleteBarcodeByCoded(string barcode)
        {
            try
            {
                var id = await DeleteAsync("settings.tbl_barcode_to_product", "Barcode=?", new[] {barcode});
                return id;
            }
            catch (System.Exception e)
            {
                return 0;
            }
        }

        /// <summary>
        /// Returns the Barcode of the first matching row, or string.Empty when the product has
        /// none. A NULL Barcode value makes GetString throw to the caller.
        /// </summary>
        public async Task<string> GetBarcodeByProductId(int productId)
        {
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == ConnectionState.Closed)
                    Connection.Open();
                using (var command = RawQueryCommand("SELECT * FROM settings.tbl_barcode_to_product WHERE ProductId=?",
                    new[] {productId + ""}))
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null || !reader.Read())
                        return string.Empty;
                    var result = reader.GetString(reader.GetOrdinal("Barcode"));
                    return result;
                }
            }
        }
    }
}
