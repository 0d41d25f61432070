/*
 * Maps rows of settings.tbl_barcodeformat to BarcodeFormat objects and back. Reads create and open
 * a fresh MySqlConnection from Constants.MySqlConnection, held in the base Connection member and
 * disposed at the end of the using block. They then convert each row with
 * GetBarcodeFormatFromResult. Insert, update and delete build their column map with
 * GetContentValuesFromBarcodeFormat, call the base helpers and return 0 whenever an exception
 * occurs. Rows in settings.tbl_barcodeformatfields point back to a format through its ID in their
 * BarcodeFormatID column.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Threading.Tasks;
using IxnoNo;
using MySql.Data.MySqlClient;

namespace GarnoFen.Data.DbAdapter
{
    public class BarcodeFormatDbAdapter : BaseDbAdapter
    {
        private const string DbTableName = "settings.tbl_barcodeformat";

        public BarcodeFormatDbAdapter(string connectionString) : base(connectionString, DbTableName)
        {
        }

        /// <summary>
        /// Returns null when no row has this ID. Read errors are not caught and reach the caller.
        /// </summary>
        public async Task<BarcodeFormat> GetBarcodeFormatById(int barcodeFormatId)
        {
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == ConnectionState.Closed)
                    Connection.Open();
                // The int id is sent as its decimal string, for example 5 as "5".
                using (var command = RawQueryCommand("SELECT * FROM  settings.tbl_barcodeformat  where ID=?",
                    new[] {barcodeFormatId + ""}))
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null || !await reader.ReadAsync())
                        return null;
                    return GetBarcodeFormatFromResult(reader);
                }
            }
        }

        /// <summary>
        /// Lists all formats sorted by ID. An empty table gives an empty list.
        /// </summary>
        public async Task<List<BarcodeFormat>> GetAllBarcodeFormats()
        {
            var barcodeFormatList = new List<BarcodeFormat>();
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == ConnectionState.Closed)
                    Connection.Open();
                using (var command = RawQueryCommand("SELECT * FROM  settings.tbl_barcodeformat  order by ID asc", null))
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null)
                        return barcodeFormatList;
                    while (await reader.ReadAsync())
                    {
                        var barcodeFormat = GetBarcodeFormatFromResult(reader);
                        if (barcodeFormat != null)
                            barcodeFormatList.Add(barcodeFormat);
                    }

                    return barcodeFormatList;
                }
            }
        }

        /// <summary>
        /// Selects formats whose stored BarcodeFormatLength equals the argument, sorted by ID. A
        /// length of 13 returns only rows stored with 13 there, and an empty list if there are
        /// none.
        /// </summary>
        public async Task<List<BarcodeFormat>> GetAllBarcodeFormatsByLength(int barcodeFormatLength)
        {
            var barcodeFormatList = new List<BarcodeFormat>();
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == ConnectionState.Closed)
                    Connection.Open();
                using (var command = RawQueryCommand(
                    "SELECT * FROM  settings.tbl_barcodeformat  where BarcodeFormatLength = ? order by ID asc",
                    new[] {barcodeFormatLength + ""}))
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null)
                        return barcodeFormatList;
                    while (await reader.ReadAsync())
                    {
                        var barcodeFormat = GetBarcodeFormatFromResult(reader);
                        if (barcodeFormat != null)
                            barcodeFormatList.Add(barcodeFormat);
                    }

                    return barcodeFormatList;
                }
            }
        }

        /// <summary>
        /// Writes every column except ID and returns the id from InsertAsync, or 0 if anything
        /// throws.
        /// </summary>
        public async Task<long> InsertBarcodeFormat(BarcodeFormat toSave)
        {
            try
            {
                var values = GetContentValuesFromBarcodeFormat(toSave);
                var id = await InsertAsync(DbTableName, values);
                return id;
            }
            catch (System.Exception e)
            {
                return 0;
            }
        }

        /// <summary>
        /// Issues a delete for the format row only. No delete is sent here for its rows in
        /// settings.tbl_barcodeformatfields.
        /// </summary>
        public async Task<long> DeleteBarcodeFormat(BarcodeFormat toDelete)
        {
            try
            {
                var delete = await DeleteAsync(DbTableName, "ID=?", new[] { toDelete.Id + "" });
                return delete;
            }
            catch (System.Exception e)
            {
                return 0;
            }
        }

        /// <summary>
        /// Overwrites every non-key column of the row with the same Id. A null argument or a
        /// database error yields 0.
        /// </summary>
        public async Task<long> UpdateBarcodeFormat(BarcodeFormat toUpdate)
        {
            try
            {
                var values = GetContentValuesFromBarcodeFormat(toUpdate);
                var update = await UpdateAsync(DbTableName, values, "ID=?", new[] {toUpdate.Id + ""});
                return update;
            }
            catch (System.Exception e)
            {
                return 0;
            }
        }

        /// <summary>
        /// Column names must match the table exactly. BarcodeFormatTax is read with GetFloat, and a
        /// NULL in any string column makes GetString throw out of the calling query.
        /// </summary>
        private static BarcodeFormat GetBarcodeFormatFromResult(DbDataReader reader)
        {
            return new BarcodeFormat()
            {
                Id = reader.GetInt32(reader.GetOrdinal("ID")),
                BarcodeFormatName = reader.GetString(reader.GetOrdinal("BarcodeFormatName")),
                BarcodeFormatPrefix = reader.GetString(reader.GetOrdinal("BarcodeFormatPrefix")),
                BarcodeFormatLength = reader.GetInt32(reader.GetOrdinal("BarcodeFormatLength")),
                BarcodeFormatTaxId = reader.GetInt32(reader.GetOrdinal("BarcodeFormatTaxID")),
                BarcodeFormatTax = reader.GetFloat(reader.GetOrdinal("BarcodeFormatTax")),
            };
        }

        /// <summary>
        /// The keys here must stay in step with the names read in GetBarcodeFormatFromResult. On a
        /// null argument the exception is logged and an empty map is returned.
        /// </summary>
        private static ContentValues GetContentValuesFromBarcodeFormat(BarcodeFormat toSave)
        {
            var values = new ContentValues();
            try
            {
                values.Put("BarcodeFormatName", toSave.BarcodeFormatName);
                values.Put("BarcodeFormatPrefix", toSave.BarcodeFormatPrefix);
                values.Put("BarcodeFormatLength", toSave.BarcodeFormatLength);
                values.Put("BarcodeFormatTaxID", toSave.BarcodeFormatTaxId);
                values.Put("BarcodeFormatTax", toSave.BarcodeFormatTax);
            }
            catch (System.Exception e)
            {
                System.Diagnostics.Debug.WriteLine(e);
            }

            return values;
        }
    }
}
