/*
 * Maps rows of settings.tbl_level_details to LevelDetail objects, where each detail refers to its
 * Level through the LevelID column. The read methods follow the same pattern: they open a new
 * connection into the inherited Connection member and run a RawQueryCommand, then map each row
 * with GetLevelDetailFromResult. Insert, update and delete build values with
 * GetContentValuesFromLevelDetail and call the base async helpers, returning 0 when an exception
 * is thrown. DetailHasOrders looks outside this table, in temp.tbl_temp, to report whether any row
 * there refers to a given detail. The user list is stored as separator-joined text and parsed
 * leniently on read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IxnoNo;
using MySql.Data.MySqlClient;

namespace LorsaLio.Data.DbAdapter
{
    public class LevelDetailDbAdapter : BaseDbAdapter
    {
        private const string DbTableName = "settings.tbl_level_details";

        public LevelDetailDbAdapter(string connectionString) : base(connectionString, DbTableName)
        {
        }

        public async Task<LevelDetail> GetLastCreated()
        {
            // Picks the row with the highest LevelDetailID; LIMIT 0, 1 skips nothing and takes one
            // row. An empty table gives null.
            var query = "SELECT * FROM settings.tbl_level_details ORDER BY LevelDetailID DESC LIMIT 0, 1";

            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }

                using (var command = RawQueryCommand(query, null))
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null || !(await reader.ReadAsync()))
                    {
                        return null;
                    }

                    return GetLevelDetailFromResult(reader);
                }
            }
        }

        public async Task<bool> DetailHasOrders(int detailId)
        {
            try
            {
                // The detail's ID is compared with the tpTableId column of temp.tbl_temp, and
                // COUNT(*) is folded into 1 or 0 under the alias `exists`; the backticks are
                // needed because EXISTS is a reserved word in MySQL.
                var checkQuery = "SELECT CASE WHEN COUNT(*) > 0 THEN 1 ELSE 0 END AS `exists` FROM temp.tbl_temp WHERE `tpTableId` = " + detailId;
                using (Connection = new MySqlConnection(Constants.MySqlConnection))
                {
                    if (Connection.State == System.Data.ConnectionState.Closed)
                    {
                        Connection.Open();
                    }

                    using (var command = RawQueryCommand(checkQuery, null))
                    {
                        var reader = await command.ExecuteReaderAsync();
                        if (reader == null || !(await reader.ReadAsync()))
                        {
                            return false;
                        }

                        // There is exactly one row here, because an aggregate without GROUP BY
                        // yields one row even when nothing matches; GetBooleanValueByName
                        // interprets its 0 or 1 value.
                        return GetBooleanValueByName(reader, "exists");
                    }
                }
            }
            catch (Exception)
            {
            }
            // Reached only after an exception, so a failed connection or query reads the same as
            // "no orders".
            return false;
        }

        public async Task<List<LevelDetail>> GetLevelDetailsByLevelId(int levelId)
        {
            var levelDetailsList = new List<LevelDetail>();
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }

                // Returns the details of one level ordered by LevelDetailID, not by the SortId
                // column.
                using (var command = RawQueryCommand(
                    "SELECT * FROM settings.tbl_level_details  where LevelID = ? order by LevelDetailID asc",
                    levelId.ToString()))
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null)
                    {
                        return levelDetailsList;
                    }

                    while (await reader.ReadAsync())
                    {
                        var toAdd = GetLevelDetailFromResult(reader);
                        if (toAdd != null)
                        {
                            levelDetailsList.Add(toAdd);
                        }
                    }

                    return levelDetailsList;
                }
            }
        }

        public async Task<List<LevelDetail>> GetAllLevelDetails()
        {
            var query = "SELECT * FROM settings.tbl_level_details  order by LevelDetailID asc";
            var levelDetailsList = new List<LevelDetail>();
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
                        return levelDetailsList;
                    }

                    while (await reader.ReadAsync())
                    {
                        var toAdd = GetLevelDetailFromResult(reader);
                        if (toAdd != null)
                        {
                            levelDetailsList.Add(toAdd);
                        }
                    }

                    return levelDetailsList;
                }
            }
        }

        public async Task<LevelDetail> GetLevelDetailById(int levelDetailId)
        {
            var query = "SELECT * FROM settings.tbl_level_details  where LevelDetailID=?";

            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }

                using (var command = RawQueryCommand(query,
                    levelDetailId.ToString()))
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null || !(await reader.ReadAsync()))
                    {
                        return null;
                    }

                    return GetLevelDetailFromResult(reader);
                }
            }
        }

        public async Task<LevelDetail> GetLevelDetailByName(string levelDetailName)
        {
            // A null name is bound as the empty string, so it finds only a detail with an empty
            // LevelDetailName.
            var query = "SELECT * FROM settings.tbl_level_details  where LevelDetailName=?";

            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }

                using (var command = RawQueryCommand(query,
                    levelDetailName ?? ""))
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null || !(await reader.ReadAsync()))
                    {
                        return null;
                    }

                    return GetLevelDetailFromResult(reader);
                }
            }
        }

        public async Task<long> InsertLevelDetail(LevelDetail levelDetail)
        {
            var insertedRow = 0L;
            try
            {
                // LevelDetailID is not among the written values, so the stored row's ID is left to
                // the table. GetContentValuesFromLevelDetail has no try of its own, so a null
                // argument is caught here and yields 0.
                var cv = GetContentValuesFromLevelDetail(levelDetail);
                insertedRow = await InsertAsync(DbTableName, cv);
            }
            catch (Exception)
            {
            }

            return insertedRow;
        }

        public async Task<long> UpdateLevelDetail(LevelDetail levelDetail)
        {
            var updatedRow = 0L;
            try
            {
                var cv = GetContentValuesFromLevelDetail(levelDetail);
                // LevelID is written along with the other columns, so an update can move a detail
                // to a different level; the row is chosen by LevelDetailID alone.
                var rowsUpdated = await UpdateAsync(DbTableName, cv, "LevelDetailID=?",
                    levelDetail.Id.ToString());
                updatedRow = rowsUpdated;
            }
            catch (Exception)
            {
            }

            return updatedRow;
        }

        public async Task<long> DeleteLevelDetail(LevelDetail levelDetail)
        {
            var deletedRow = 0L;
            try
            {
                // Deletes by LevelDetailID only; a null levelDetail throws inside the try, and the
                // method then returns 0.
                var rowsdeleted = await DeleteAsync(DbTableName, "LevelDetailID=?", levelDetail.Id.ToString());
                deletedRow = rowsdeleted;
            }
            catch (Exception)
            {
            }

            return deletedRow;
        }

        public async Task<long> DeleteAllLevelDetails()
        {
            var deletedRow = 0L;
            try
            {
                // No condition and no arguments are passed; the effect is whatever DeleteAsync
                // does with a null filter.
                var rowsdeleted = await DeleteAsync(DbTableName, null, null);
                deletedRow = rowsdeleted;
            }
            catch (Exception)
            {
            }

            return deletedRow;
        }

        /// <summary>
        /// Columns are read by name with typed getters, so a NULL in any of them throws before the
        /// user list is parsed.
        /// </summary>
        private static LevelDetail GetLevelDetailFromResult(System.Data.Common.DbDataReader reader)
        {
            var toAdd = new LevelDetail
            {
                Id = reader.GetInt32(reader.GetOrdinal("LevelDetailID")),
                LevelId = reader.GetInt32(reader.GetOrdinal("LevelID")),
                Name = reader.GetString(reader.GetOrdinal("LevelDetailName")),
                Description = reader.GetString(reader.GetOrdinal("LevelDetailText")),
                ColorString = reader.GetString(reader.GetOrdinal("LevelDetailColor")),
                SortId = reader.GetInt32(reader.GetOrdinal("SortId"))
            };
            var personalsString = reader.GetString(reader.GetOrdinal("LevelDetailPersonal"));
            try
            {
                // Length is tested before trimming. For example, "12" takes this branch and splits
                // to [12]. A single space " " takes the else branch, where int.Parse fails and the
                // catch gives an empty array.
                if (personalsString.Length > 1)
                {
                    // Periods are turned into commas before splitting, so a period acts as a
                    // divider only when the separator includes a comma; otherwise a piece such as
                    // "3.7" fails to parse.
                    var personals = personalsString.Trim().Replace(".", ",")
                        .Split(Constants.DatabaseListSeparator.ToCharArray())
                        .Select(int.Parse).ToArray();
                    toAdd.Users = personals;
                }
                else
                {
                    // Handles a one-character value such as "5", which becomes [5]; an empty
                    // string makes int.Parse throw here.
                    toAdd.Users = new[] { int.Parse(personalsString) };
                }
            }
            catch (Exception)
            {
                // Any unparsable piece discards the whole list rather than keeping the good
                // numbers, so Users is never null after this method.
                toAdd.Users = new int[] { };
            }

            return toAdd;
        }

        /// <summary>
        /// Writes every field except the ID, joining Users the same way as the level adapter.
        /// Unlike that adapter, nothing is caught here, so a null argument throws to the caller.
        /// </summary>
        private static ContentValues GetContentValuesFromLevelDetail(LevelDetail levelDetail)
        {
            var cv = new ContentValues();
            cv.Put("LevelID", levelDetail.LevelId);
            cv.Put("LevelDetailName", levelDetail.Name);
            cv.Put("LevelDetailText", levelDetail.Description);
            cv.Put("LevelDetailColor", levelDetail.ColorString);
            cv.Put("SortId", levelDetail.SortId);

            var levelUsersListString = "";
            if (levelDetail.Users != null)
            {
                for (var i = 0; i < levelDetail.Users.Length; i++)
                {
                    levelUsersListString += levelDetail.Users[i].ToString();
                    if (i < levelDetail.Users.Length - 1)
                    {
                        levelUsersListString += Constants.DatabaseListSeparator;
                    }
                }
            }

            cv.Put("LevelDetailPersonal", levelUsersListString);
            return cv;
        }

        /// <summary>
        /// Probes the listed columns, including DeviceID, which is never read or written here. Any
        /// exception is returned as false; MySQL column names are case-insensitive, so SortID
        /// matches the SortId column read elsewhere.
        /// </summary>
        public async Task<bool> CheckTableStructurFromLevelDetails()
        {
            var sql =
                " SELECT LevelID, LevelDetailText, LevelDetailName, LevelDetailColor, LevelDetailPersonal, SortID, DeviceID " +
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
