/*
 * Maps rows of settings.tbl_barcodeformatfields, each describing one field of a barcode format by
 * type, start and stop, to BarcodeFormatField objects. Reads open their own connection via the
 * inherited Connection field and list rows by ID or by owning BarcodeFormatID. Writes go through
 * InsertAsync, UpdateAsync and DeleteAsync with values from
 * GetContentValuesFromBarcodeFormatField. One delete overload removes a single field by its ID;
 * the other removes every field of a format. Exceptions in writes are swallowed and reported as 0.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading.Tasks;
using IxnoNo;
using MySql.Data.MySqlClient;

namespace LorsaLio.Data.DbAdapter
{
    public class BarcodeFormatFieldsDbAdapter : BaseDbAdapter
    {
        private const string DbTableName = "settings.tbl_barcodeformatfields";

        public BarcodeFormatFieldsDbAdapter(string connectionString) : base(connectionString, DbTableName)
        {
        }

        /// <summary>
        /// Fetches one field by its own ID; a null reader or no row gives null.
        /// </summary>
        public async Task<BarcodeFormatField> GetBarcodeFormatFieldById(int barcodeFormatFieldId)
        {
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == 0)
                {
                    Connection.Open();
                }
                using (var command = RawQueryCommand(
                    "SELECT * FROM  " + DbTableName + "  where ID=?", new[] { barcodeFormatFieldId.ToString() }))
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null || !await reader.ReadAsync())
                    {
                        return null;
                    }
                    return GetBarcodeFormatFieldFromResult(reader);
                }
            }
        }

        /// <summary>
        /// Lists every field of every format in ascending ID order, or an empty list when there are
        /// none.
        /// </summary>
        public async Task<List<BarcodeFormatField>> GetAllBarcodeFormatFields()
        {
            var barcodeFormatFieldList = new List<BarcodeFormatField>();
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
                        return barcodeFormatFieldList;
                    while (await reader.ReadAsync())
                    {
                        var toAdd = GetBarcodeFormatFieldFromResult(reader);
                        if(toAdd != null)
                            barcodeFormatFieldList.Add(toAdd);
                    }
                }
            }
            return barcodeFormatFieldList;
        }

        /// <summary>
        /// Returns the fields of one format in ascending ID order; a format with no fields gives an
        /// empty list, not null.
        /// </summary>
        public async Task<List<BarcodeFormatField>> GetAllBarcodeFormatFieldsByBarcodeFormatId(int barcodeFormatId)
        {
            var barcodeFormatFieldList = new List<BarcodeFormatField>();
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == 0)
                {
                    Connection.Open();
                }
                using (var command = RawQueryCommand(
                    "SELECT * FROM  " + DbTableName + "  where BarcodeFormatID = ? order by ID asc", new[] {
                    barcodeFormatId.ToString(),
                }))
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null)
                        return barcodeFormatFieldList;
                    while (await reader.ReadAsync())
                    {
                        var toAdd = GetBarcodeFormatFieldFromResult(reader);
                        if(toAdd != null)
                            barcodeFormatFieldList.Add(toAdd);
                    }
                }
            }
            return barcodeFormatFieldList;
        }

        /// <summary>
        /// BarcodeFormatID must be set on toSave, because it is the only link to the owning format
        /// that gets stored.
        /// </summary>
        public async Task<long> InsertBarcodeFormatField(BarcodeFormatField toSave)
        {
            try
            {
                var contentValues = GetContentValuesFromBarcodeFormatField(toSave);
                return await InsertAsync(DbTableName, contentValues);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Deletes the single field whose ID is toDelete.Id; any exception, including a null
        /// argument, leaves the count at 0.
        /// </summary>
        public async Task<long> DeleteBarcodeFormatField(BarcodeFormatField toDelete)
        {
            long deletedRow = 0;
            try
            {
                int status = await DeleteAsync(DbTableName, "ID=?", new[] { toDelete.Id.ToString() });
                deletedRow = status;
            }
            catch (Exception)
            {
            }
            return deletedRow;
        }

        /// <summary>
        /// Deletes every field whose BarcodeFormatID equals the format's Id; for a format with
        /// three fields, the result is 3.
        /// </summary>
        public async Task<long> DeleteBarcodeFormatField(BarcodeFormat toDelete)
        {
            long deletedRow = 0;
            try
            {
                int status = await DeleteAsync(DbTableName, "BarcodeFormatID=?", new[] { toDelete.Id.ToString() });
                deletedRow = status;
            }
            catch (Exception)
            {
            }
            return deletedRow;
        }

        /// <summary>
        /// Moves or rewrites the row with the given ID; BarcodeFormatID is rewritten as well, so a
        /// field can be reassigned to another format.
        /// </summary>
        public async Task<long> UpdateBarcodeFormatField(BarcodeFormatField toUpdate)
        {
            long updatedRow = 0;
            try
            {
                var contentValues = GetContentValuesFromBarcodeFormatField(toUpdate);
                int status = await UpdateAsync(DbTableName, contentValues, "ID=?", new[] { toUpdate.Id.ToString() });
                updatedRow = status;
            }
            catch (Exception)
            {
            }
            return updatedRow;
        }

        /// <summary>
        /// Every column is read as Int32 by name; the method never returns null.
        /// </summary>
        private static BarcodeFormatField GetBarcodeFormatFieldFromResult(DbDataReader reader)
        {
            return new BarcodeFormatField
            {
                Id = reader.GetInt32(reader.GetOrdinal("ID")),
                BarcodeFormatId = reader.GetInt32(reader.GetOrdinal("BarcodeFormatID")),
                BarcodeFormatFieldTyp = reader.GetInt32(reader.GetOrdinal("BarcodeFormatFieldTyp")),
                BarcodeFormatFieldStart = reader.GetInt32(reader.GetOrdinal("BarcodeFormatFieldStart")),
                BarcodeFormatFieldStop = reader.GetInt32(reader.GetOrdinal("BarcodeFormatFieldStop"))
            };
        }

        private static ContentValues GetContentValuesFromBarcodeFormatField(BarcodeFormatField toSave)
        {
            var values = new ContentValues();
            // A null toSave throws on the first Put, and the swallowed exception leaves an empty
            // value set.
            try
            {
                values.Put("BarcodeFormatID", toSave.BarcodeFormatId);
                values.Put("BarcodeFormatFieldTyp", toSave.BarcodeFormatFieldTyp);
                values.Put("BarcodeFormatFieldStart", toSave.BarcodeFormatFieldStart);
                values.Put("BarcodeFormatFieldStop", toSave.BarcodeFormatFieldStop);
            }
            catch (Exception)
            {
            }
            return values;
        }
    }
}
