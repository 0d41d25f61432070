/*
 * Maps rows of settings.tbl_barcodeformatfields to BarcodeFormatField objects; each row holds a
 * format id, a type, a start and a stop value. Query methods create and open a new MySqlConnection
 * from Constants.MySqlConnection in the base Connection member. They run a parameterised SELECT
 * through RawQueryCommand and convert rows with GetBarcodeFormatFieldFromResult, without catching
 * errors. Insert, update and both delete overloads use the base helpers and return 0 after an
 * exception. One delete overload removes a single field, and the other removes all fields of a
 * BarcodeFormat.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Threading.Tasks;
using IxnoNo;
using MySql.Data.MySqlClient;

namespace GarnoFen.Data.DbAdapter
{
    public class BarcodeFormatFieldsDbAdapter : BaseDbAdapter
    {
        private const string DbTableName = "settings.tbl_barcodeformatfields";

        public BarcodeFormatFieldsDbAdapter(string connectionString) : base(connectionString, DbTableName)
        {
        }

        /// <summary>
        /// Returns the field with this ID, or null when none matches.
        /// </summary>
        public async Task<BarcodeFormatField> GetBarcodeFormatFieldById(int barcodeFormatFieldId)
        {
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == ConnectionState.Closed)
                    Connection.Open();
                using (var command = RawQueryCommand(
                    "SELECT * FROM  settings.tbl_barcodeformatfields  where ID=?", new[] {barcodeFormatFieldId + ""}))
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null || !await reader.ReadAsync())
                        return null;
                    return GetBarcodeFormatFieldFromResult(reader);
                }
            }
        }

        /// <summary>
        /// Lists the fields of all formats together in one list, sorted by ID, with no grouping by
        /// format.
        /// </summary>
        public async Task<List<BarcodeFormatField>> GetAllBarcodeFormatFields()
        {
            var barcodeFormatFieldList = new List<BarcodeFormatField>();
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == ConnectionState.Closed)
                    Connection.Open();
                using (var command =
                    RawQueryCommand("SELECT * FROM  settings.tbl_barcodeformatfields  order by ID asc", null))
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null)
                        return barcodeFormatFieldList;
                    while (await reader.ReadAsync())
                    {
                        var barcodeFormatField = GetBarcodeFormatFieldFromResult(reader);
                        if (barcodeFormatField != null)
                            barcodeFormatFieldList.Add(barcodeFormatField);
                    }
                }
            }

            return barcodeFormatFieldList;
        }

        /// <summary>
        /// Returns the fields of one format in ascending ID order. Format id 3 gives every row
        /// whose BarcodeFormatID is 3, and an unknown id gives an empty list.
        /// </summary>
        public async Task<List<BarcodeFormatField>> GetAllBarcodeFormatFieldsByBarcodeFormatId(int barcodeFormatId)
        {
            var barcodeFormatFieldList = new List<BarcodeFormatField>();
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == ConnectionState.Closed)
                    Connection.Open();
                using (var command = RawQueryCommand(
                    "SELECT * FROM  settings.tbl_barcodeformatfields  where BarcodeFormatID = ? order by ID asc",
                    new[] {barcodeFormatId + ""}))
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null)
                        return barcodeFormatFieldList;
                    while (await reader.ReadAsync())
                    {
                        var barcodeFormatField = GetBarcodeFormatFieldFromResult(reader);
                        if (barcodeFormatField != null)
                            barcodeFormatFieldList.Add(barcodeFormatField);
                    }
                }
            }

            return barcodeFormatFieldList;
        }

        /// <summary>
        /// Returns the id from InsertAsync, or 0 on failure. The field is found later by format
        /// only through the BarcodeFormatID written here.
        /// </summary>
        public async Task<long> InsertBarcodeFormatField(BarcodeFormatField toSave)
        {
            try
            {
                var values = GetContentValuesFromBarcodeFormatField(toSave);
                var id = await InsertAsync(DbTableName, values);
                return id;
            }
            catch (System.Exception e)
            {
                return 0;
            }
        }

        /// <summary>
        /// Removes one field by its own Id. Which overload runs depends on the compile-time type of
        /// the argument.
        /// </summary>
        public async Task<long> DeleteBarcodeFormatField(BarcodeFormatField toDelete)
        {
            long deletedRow = 0;
            try
            {
                var delete = await DeleteAsync(DbTableName, "ID=?", new[] {toDelete.Id + ""});
                deletedRow = delete;
            }
            catch (System.Exception e)
            {
                System.Diagnostics.Debug.WriteLine(e);
            }

            return deletedRow;
        }

        /// <summary>
        /// Removes every field whose BarcodeFormatID equals the format's Id. The format row itself
        /// is not deleted here.
        /// </summary>
        public async Task<long> DeleteBarcodeFormatField(BarcodeFormat toDelete)
        {
            long deletedRow = 0;
            try
            {
                var delete = await DeleteAsync(DbTableName, "BarcodeFormatID=?", new[] {toDelete.Id + ""});
                deletedRow = delete;
            }
            catch (System.Exception e)
            {
                System.Diagnostics.Debug.WriteLine(e);
            }

            return deletedRow;
        }

        /// <summary>
        /// Rewrites BarcodeFormatID, type, start and stop of the row with the same Id, so an update
        /// can also move a field to another format. Failures are logged and give 0.
        /// </summary>
        public async Task<long> UpdateBarcodeFormatField(BarcodeFormatField toUpdate)
        {
            long updatedRow = 0;
            try
            {
                var values = GetContentValuesFromBarcodeFormatField(toUpdate);
                var update = await UpdateAsync(DbTableName, values, "ID=?", new[] {toUpdate.Id + ""});
                updatedRow = update;
            }
            catch (System.Exception e)
            {
                System.Diagnostics.Debug.WriteLine(e);
            }

            return updatedRow;
        }

        /// <summary>
        /// Every column is read with GetInt32, so a NULL in any of them throws out of the calling
        /// query method.
        /// </summary>
        private static BarcodeFormatField GetBarcodeFormatFieldFromResult(DbDataReader reader)
        {
            return new BarcodeFormatField()
            {
                Id = reader.GetInt32(reader.GetOrdinal("ID")),
                BarcodeFormatId = reader.GetInt32(reader.GetOrdinal("BarcodeFormatID")),
                BarcodeFormatFieldTyp = reader.GetInt32(reader.GetOrdinal("BarcodeFormatFieldTyp")),
                BarcodeFormatFieldStart = reader.GetInt32(reader.GetOrdinal("BarcodeFormatFieldStart")),
                BarcodeFormatFieldStop = reader.GetInt32(reader.GetOrdinal("BarcodeFormatFieldStop")),
            };
        }

        /// <summary>
        /// ID is left out of the map, so an update never changes it. A null argument is logged and
        /// gives an empty map.
        /// </summary>
        private static ContentValues GetContentValuesFromBarcodeFormatField(BarcodeFormatField toSave)
        {
            var values = new ContentValues();
            try
            {
                values.Put("BarcodeFormatID", toSave.BarcodeFormatId);
                values.Put("BarcodeFormatFieldTyp", toSave.BarcodeFormatFieldTyp);
                values.Put("BarcodeFormatFieldStart", toSave.BarcodeFormatFieldStart);
                values.Put("BarcodeFormatFieldStop", toSave.BarcodeFormatFieldStop);
            }
            catch (System.Exception e)
            {
                System.Diagnostics.Debug.WriteLine(e);
            }

            return values;
        }
    }
}
