/*
 * Reads and writes level-detail rows in settings.tbl_level_details and converts them to and from
 * LevelDetail objects. Each read method opens its own MySqlConnection from
 * Constants.MySqlConnection into the inherited Connection, runs a statement through
 * RawQueryCommand and maps each row with GetLevelDetailFromResult. The insert, update and delete
 * methods instead build column values with GetContentValuesFromLevelDetail and hand them to the
 * base class's InsertAsync, UpdateAsync and DeleteAsync. The user list is stored as one
 * separator-joined string and split back into ints on read. The write methods and DetailHasOrders
 * swallow exceptions and report 0 or false instead.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using IxnoNo;
using MySql.Data.MySqlClient;

namespace GarnoFen.Data.DbAdapter
{
    public class LevelDetailDbAdapter : BaseDbAdapter
    {
        /// <summary>
        /// Table name passed to InsertAsync, UpdateAsync and DeleteAsync; the read queries spell
        /// the same name inline.
        /// </summary>
        private const string DbTableName = "settings.tbl_level_details";
        public LevelDetailDbAdapter(string connectionString) : base(connectionString, "settings.tbl_level_details") { }
        /// <summary>
        /// Returns the row with the highest LevelDetailID, or null when the table is empty.
        /// </summary>
        public async Task<LevelDetail?> GetLastCreated()
        {
            // Descending order with LIMIT 0, 1 keeps only the first row, e.g. ids 3, 8 and 5 yield
            // the row with id 8.
            const string sql = "SELECT * FROM settings.tbl_level_details ORDER BY LevelDetailID DESC LIMIT 0, 1";
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                // The connection is new here, so it is opened before the command runs; the using
                // block disposes it when the method returns.
                if (Connection.State == System.Data.ConnectionState.Closed)
                    Connection.Open();
                using (var command = RawQueryCommand(sql, null))
                using (var reader = await command.ExecuteReaderAsync())
                    if (reader == null || !(await reader.ReadAsync()))
                        return null;
                    else
                        return GetLevelDetailFromResult(reader);
            }
        }

        /// <summary>
        /// Reports whether temp.tbl_temp holds any row whose tpTableId equals detailId; any
        /// exception, including a failed connection, yields false.
        /// </summary>
        public async Task<bool> DetailHasOrders(int detailId)
        {
            try
            {
                // COUNT(*) > 0 collapses the count to 1 or 0 in the column named exists, e.g.
                // three matching rows give 1, which GetBooleanValueByName then reads.
                var sql =
                    "SELECT CASE WHEN COUNT(*) > 0 THEN 1 ELSE 0 END AS `exists` " +
                    $"FROM temp.tbl_temp WHERE `tpTableId` = {detailId}";
                using (Connection = new MySqlConnection(Constants.MySqlConnection))
                {
                    if (Connection.State == System.Data.ConnectionState.Closed)
                        Connection.Open();
                    using (var command = RawQueryCommand(sql, null))
                    using (var reader = await command.ExecuteReaderAsync())
                        if (reader == null || !(await reader.ReadAsync()))
                            return false;
                        else
                            return GetBooleanValueByName(reader, "exists");
                }
            }
            catch (Exception) { }
            return false;
        }

        /// <summary>
        /// Returns every detail of one level, ordered by LevelDetailID ascending; with no match the
        /// list is empty.
        /// </summary>
        public async Task<List<LevelDetail>> GetLevelDetailsByLevelId(int levelId)
        {
            var levelDetailsList = new List<LevelDetail>();

            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                    Connection.Open();

                // The level id is passed as a string argument for the ? placeholder.
                using (var command = RawQueryCommand("SELECT * FROM settings.tbl_level_details  where LevelID = ? order by LevelDetailID asc", new[] { levelId.ToString() }))
                using (var reader = await command.ExecuteReaderAsync())
                {
                    if (reader != null)
                        while (await reader.ReadAsync())
                            if (GetLevelDetailFromResult(reader) is LevelDetail result)
                                levelDetailsList.Add(result);
                }
            }
            return levelDetailsList;
        }

        /// <summary>
        /// Same row mapping as GetLevelDetailsByLevelId, but over the whole table.
        /// </summary>
        public async Task<List<LevelDetail>> GetAllLevelDetails()
        {
            var sql = "SELECT * FROM settings.tbl_level_details  order by LevelDetailID asc";
            var levelDetailsList = new List<LevelDetail>();

            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                    Connection.Open();

                using (var command = RawQueryCommand(sql, null))
                using (var reader = await command.ExecuteReaderAsync())
                {
                    if (reader != null)
                        while (await reader.ReadAsync())
                            if (GetLevelDetailFromResult(reader) is LevelDetail result)
                                levelDetailsList.Add(result);
                }
            }

            return levelDetailsList;
        }

        /// <summary>
        /// Returns the first row with the given LevelDetailID, or null when none matches.
        /// </summary>
        public async Task<LevelDetail?> GetLevelDetailById(int levelDetailId)
        {
            var sql = "SELECT * FROM settings.tbl_level_details  where LevelDetailID=?";
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                    Connection.Open();

                using (var command = RawQueryCommand(sql, new[] { $"{levelDetailId}" }))
                using (var reader = await command.ExecuteReaderAsync())
                    if (reader == null || !(await reader.ReadAsync()))
                        return null;
                    else
                        return GetLevelDetailFromResult(reader);
            }
        }

        /// <summary>
        /// Looks up a detail by exact name; a null name is sent as an empty string, so the argument
        /// array holds no null.
        /// </summary>
        public async Task<LevelDetail?> GetLevelDetailByName(string levelDetailName)
        {
            var sql = "SELECT * FROM settings.tbl_level_details  where LevelDetailName=?";
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                    Connection.Open();

                using (var command = RawQueryCommand(sql, new[] { levelDetailName ?? "" }))
                using (var reader = await command.ExecuteReaderAsync())
                    if (reader == null || !(await reader.ReadAsync()))
                        return null;
                    else
                        return GetLevelDetailFromResult(reader);
            }
        }

        /// <summary>
        /// Inserts the mapped values; the returned long is whatever InsertAsync reports, and 0 when
        /// anything throws.
        /// </summary>
        public async Task<long> InsertLevelDetail(LevelDetail levelDetail)
        {
            long insertedRow = 0;
            try
            {
                var newValues = GetContentValuesFromLevelDetail(levelDetail);
                insertedRow = await InsertAsync(DbTableName, newValues);
            }
            catch (Exception) { }

            return insertedRow;
        }

        public async Task<long> UpdateLevelDetail(LevelDetail levelDetail)
        {
            long updatedRow = 0;
            try
            {
                var newValues = GetContentValuesFromLevelDetail(levelDetail);
                // The key goes only into the condition; GetContentValuesFromLevelDetail leaves
                // LevelDetailID out, so every other column is overwritten from the object.
                var updatedRows = await UpdateAsync(DbTableName, newValues, "LevelDetailID=?", new[] { $"{levelDetail.Id}" });
                updatedRow = updatedRows;
            }
            catch (Exception) { }
            return updatedRow;
        }

        /// <summary>
        /// Deletes by the detail's Id and returns DeleteAsync's result, or 0 on any exception.
        /// </summary>
        public async Task<long> DeleteLevelDetail(LevelDetail levelDetail)
        {
            long deletedRow = 0;
            try
            {
                var deletedRows = await DeleteAsync(DbTableName, "LevelDetailID=?", new[] { $"{levelDetail.Id}" });
                deletedRow = deletedRows;
            }
            catch (Exception) { }

            return deletedRow;
        }

        public async Task<long> DeleteAllLevelDetails()
        {
            long deletedRow = 0;
            try
            {
                // Null condition and null arguments: which rows are removed depends on how
                // DeleteAsync treats a missing condition.
                var deletedRows = await DeleteAsync(DbTableName, null, null);
                deletedRow = deletedRows;
            }
            catch (Exception) { }

            return deletedRow;
        }

        /// <summary>
        /// Maps the current reader row; the six scalar columns and the user text are read outside
        /// the try, so a failure there reaches the caller, while only parsing the user list is
        /// guarded.
        /// </summary>
        private static LevelDetail GetLevelDetailFromResult(DbDataReader reader)
        {
            var detail = new LevelDetail()
            {
                Id = reader.GetInt32(reader.GetOrdinal("LevelDetailID")),
                LevelId = reader.GetInt32(reader.GetOrdinal("LevelID")),
                Name = reader.GetString(reader.GetOrdinal("LevelDetailName")),
                Description = reader.GetString(reader.GetOrdinal("LevelDetailText")),
                ColorString = reader.GetString(reader.GetOrdinal("LevelDetailColor")),
                SortId = reader.GetInt32(reader.GetOrdinal("SortId"))
            };

            var usersTmp = reader.GetString(reader.GetOrdinal("LevelDetailPersonal"));


            try
            {
                // A one-character value is parsed as a single id, e.g. "5" gives [5]. Longer text
                // is trimmed, has dots turned into commas and is split on the characters of
                // Constants.DatabaseListSeparator; "12" holds no separator and gives [12]. An
                // empty string or any non-numeric part makes int.Parse throw, leaving Users empty.
                if (usersTmp.Length > 1)
                {
                    var userIntsArr = usersTmp.Trim().Replace(".", ",").Split(Constants.DatabaseListSeparator.ToCharArray()).Select(int.Parse).ToArray();
                    detail.Users = userIntsArr;
                }
                else
                {
                    var user = int.Parse(usersTmp);
                    detail.Users = new[] { user };
                }
            }
            catch (Exception)
            {
                detail.Users = new int[] { };
            }

            return detail;
        }

        /// <summary>
        /// Builds the column values for insert and update; LevelDetailID is not included, so
        /// updates select the row only through their condition.
        /// </summary>
        private static ContentValues GetContentValuesFromLevelDetail(LevelDetail levelDetail)
        {
            var values = new ContentValues();
            values.Put("LevelID", levelDetail.LevelId);
            var levelDetailNameTmp = levelDetail.Name;
            values.Put("LevelDetailName", levelDetailNameTmp);
            var levelDetailTextTmp = levelDetail.Description;
            values.Put("LevelDetailText", levelDetailTextTmp);
            values.Put("LevelDetailColor", levelDetail.ColorString);
            values.Put("SortId", levelDetail.SortId);

            // Joins the ids with Constants.DatabaseListSeparator and no trailing separator, e.g.
            // [3, 4] becomes "3", the separator, then "4"; a null or empty array stores "".
            // GetLevelDetailFromResult splits this text back into ints.
            var users = "";
            if (levelDetail.Users != null)
            {
                for (var user = 0; user < levelDetail.Users.Length; user++)
                {
                    users += levelDetail.Users[user];
                    if (user < levelDetail.Users.Length - 1)
                    {
                        users += Constants.DatabaseListSeparator;
                    }
                }
            }

            values.Put("LevelDetailPersonal", users);
            return values;
        }

        /// <summary>
        /// Probes the table layout by selecting the expected columns; a missing table or column
        /// makes ExecuteRawAsync throw and the method returns false, while the selected rows are
        /// discarded.
        /// </summary>
        public async Task<bool> CheckTableStructurFromLevelDetails()
        {
            var sql = " SELECT LevelID, LevelDetailText, LevelDetailName, LevelDetailColor, LevelDetailPersonal, SortID, DeviceID " +
                " FROM settings.tbl_level_details order by LevelDetailID asc";
            try
            {
                await ExecuteRawAsync(sql, null);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
    }
}
