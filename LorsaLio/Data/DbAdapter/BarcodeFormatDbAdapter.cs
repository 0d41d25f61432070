/*
 * Maps rows of settings.tbl_barcodeformat to BarcodeFormat objects and back, using the same
 * pattern as the other adapters. Reads create and open a connection stored in the inherited
 * Connection field, run a ? -parameterised SELECT built around the DbTableName constant, and map
 * each row with GetBarcodeFormatFromResult. Writes build a ContentValues set with
 * GetContentValuesFromBarcodeFormat and return the affected-row count or insert result, with any
 * exception reported as 0. The format's field layout lives in a separate table handled by
 * BarcodeFormatFieldsDbAdapter.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading.Tasks;
using IxnoNo;
using MySql.Data.MySqlClient;

namespace LorsaLio.Data.DbAdapter
{
    public class BarcodeFormatDbAdapter : BaseDbAdapter
    {
        private const string DbTableName = "settings.tbl_barcodeformat";

        public BarcodeFormatDbAdapter(string connectionString) : base(connectionString, DbTableName)
        {
        }

        /// <summary>
        /// Fetches one format by ID, or null when the reader is null or has no row.
        /// </summary>
        public async Task<BarcodeFormat> GetBarcodeFormatById(int barcodeFormatId)
        {
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == 0)
                {
                    Connection.Open();
                }
                // Only the constant table name is formatted into the SQL text; the ID travels in
                // the argument array.
                using (var command = RawQueryCommand(string.Format(
                    "SELECT * FROM  {0}  where ID=?", DbTableName), new[] {
                    barcodeFormatId.ToString()
                }))
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null || !await reader.ReadAsync())
                    {
                        return null;
                    }
                    return GetBarcodeFormatFromResult(reader);
                }
            }
        }

        /// <summary>
        /// Returns all formats in ascending ID order; an empty table gives an empty list.
        /// </summary>
        public async Task<List<BarcodeFormat>> GetAllBarcodeFormats()
        {
            var barcodeFormatList = new List<BarcodeFormat>();
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == 0)
                {
                    Connection.Open();
                }
                using (var command = RawQueryCommand(
                    "SELECT * FROM  " + DbTableName + "  order by ID asc", null))
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null)
                        return barcodeFormatList;
                    while (await reader.ReadAsync())
                    {
                        var toAdd = GetBarcodeFormatFromResult(reader);
                        if(toAdd != null)
                            barcodeFormatList.Add(toAdd);
                    }
                }
            }
            return barcodeFormatList;
        }

        /// <summary>
        /// Filters on BarcodeFormatLength, passing the length as its string form; for a length of
        /// 13, only formats stored with 13 are returned, ordered by ID.
        /// </summary>
        public async Task<List<BarcodeFormat>> GetAllBarcodeFormatsByLength(int barcodeFormatLength)
        {
            var barcodeFormatList = new List<BarcodeFormat>();
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == 0)
                {
                    Connection.Open();
                }
                using (var command = RawQueryCommand(
                    string.Format("SELECT * FROM  {0}  where BarcodeFormatLength = ? order by ID asc",
                    DbTableName), new[] 
                {
                    barcodeFormatLength.ToString(),
                }))
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null)
                        return barcodeFormatList;
                    while (await reader.ReadAsync())
                    {
                        var toAdd = GetBarcodeFormatFromResult(reader);
                        if(toAdd != null)
                            barcodeFormatList.Add(toAdd);
                    }
                }
            }
            return barcodeFormatList;
        }

        /// <summary>
        /// The ID is not in the value set, so the database assigns it; any exception gives 0.
        /// </summary>
        public async Task<long> InsertBarcodeFormat(BarcodeFormat toSave)
        {
            try
            {
                var contentValues = GetContentValuesFromBarcodeFormat(toSave);
                return await InsertAsync(DbTableName, contentValues);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Deletes only the row in this table; rows in settings.tbl_barcodeformatfields are removed
        /// through the BarcodeFormat overload of DeleteBarcodeFormatField.
        /// </summary>
        public async Task<long> DeleteBarcodeFormat(BarcodeFormat toDelete)
        {
            try
            {
                return await DeleteAsync(DbTableName, "ID=?", new[] { toDelete.Id.ToString() });
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Rewrites all five mapped columns of the row whose ID equals toUpdate.Id; the ID itself
        /// is not changed.
        /// </summary>
        public async Task<long> UpdateBarcodeFormat(BarcodeFormat toUpdate)
        {
            try
            {
                var contentValues = GetContentValuesFromBarcodeFormat(toUpdate);
                return await UpdateAsync(DbTableName, contentValues, "ID=?", new[] { toUpdate.Id.ToString() });
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// The tax column is read with GetFloat and the tax ID with GetInt32; the method always
        /// returns a new object.
        /// </summary>
        private static BarcodeFormat GetBarcodeFormatFromResult(DbDataReader reader)
        {
            return new BarcodeFormat
            {
                Id = reader.GetInt32(reader.GetOrdinal("ID")),
                BarcodeFormatName = reader.GetString(reader.GetOrdinal("BarcodeFormatName")),
                BarcodeFormatPrefix = reader.GetString(reader.GetOrdinal("BarcodeFormatPrefix")),
                BarcodeFormatLength = reader.GetInt32(reader.GetOrdinal("BarcodeFormatLength")),
                BarcodeFormatTaxId = reader.GetInt32(reader.GetOrdinal("BarcodeFormatTaxID")),
                BarcodeFormatTax = reader.GetFloat(reader.GetOrdinal("BarcodeFormatTax")),
            };
        }

        private static ContentValues GetContentValuesFromBarcodeFormat(BarcodeFormat toSave)
        {
            var values = new ContentValues();
            // A null toSave throws on the first Put and leaves an empty set, which the caller then
            // passes on.
            try
            {
                values.Put("BarcodeFormatName", toSave.BarcodeFormatName);
                values.Put("BarcodeFormatPrefix", toSave.BarcodeFormatPrefix);
                values.Put("BarcodeFormatLength", toSave.BarcodeFormatLength);
                values.Put("BarcodeFormatTaxID", toSave.BarcodeFormatTaxId);
                // The float tax passes through Put(float), which applies RoundFloat(2) before
                // storing it; a null name or prefix is stored as the empty string by Put(string).
                values.Put("BarcodeFormatTax", toSave.BarcodeFormatTax);
            }
            catch (Exception)
            {
            }
            return values;
        }
    }
}
