/*
 * Reads and writes level rows of settings.tbl_levels. Each read method stores a new MySQL
 * connection from Constants.MySqlConnection in the shared Connection property, opens it, queries
 * through RawQueryCommand and disposes it when the using block ends. GetLevelFromResult maps each
 * row. Write methods build a ContentValues map with GetContentValuesFromLevel, swallow every
 * exception and return 0 in that case. A level's user list is kept in LevelPersonal as integers
 * joined by Constants.DatabaseListSeparator: GetContentValuesFromLevel writes it and
 * GetLevelFromResult parses it back. CheckTableStructurFromLevels probes the table's columns
 * without returning any rows to the caller.
 */
using GarnoFen;
using IxnoNo;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;

namespace GarnoFen.Data.DbAdapter
{
    public class LevelDbAdapter : BaseDbAdapter
    {
        private const string DbTableName = "settings.tbl_levels";

        public LevelDbAdapter(string connectionString) : base(connectionString, DbTableName)
        {
        }

        public async Task<Level> GetLevelById(int levelId)
        {
            using (this.Connection = new MySql.Data.MySqlClient.MySqlConnection(Constants.MySqlConnection))
            {
                if (this.Connection.State == System.Data.ConnectionState.Closed)
                {
                    this.Connection.Open();
                }
                //Filter
                using (var cmd = this.RawQueryCommand($"SELECT * FROM settings.tbl_levels where ID=?", new[] { "" + levelId }))
                {
                    // The ID is passed as a string argument for the ? placeholder; an unknown ID
                    // gives null.
                    var dbm = await cmd.ExecuteReaderAsync();


                    if (dbm == null || !await dbm.ReadAsync())
                    {
                        return null;
                    }

                    return GetLevelFromResult(dbm);
                }
            }
        }

        public async Task<Level> GetLevelByName(string levelName)
        {
            using (this.Connection = new MySql.Data.MySqlClient.MySqlConnection(Constants.MySqlConnection))
            {
                if (this.Connection.State == System.Data.ConnectionState.Closed)
                {
                    this.Connection.Open();
                }
                //Filter
                using (var cmd = this.RawQueryCommand($"SELECT * FROM settings.tbl_levels where LevelName=?", new[] { "" + levelName }))
                {
                    // "" + levelName turns a null name into an empty string, so a null name
                    // searches for a LevelName of "". If several rows share the name, only the
                    // first one returned is mapped.
                    var dbm = await cmd.ExecuteReaderAsync();


                    if (dbm == null || !await dbm.ReadAsync())
                    {
                        return null;
                    }

                    return GetLevelFromResult(dbm);
                }
            }
        }

        public async Task<List<Level>> GetAllLevels()
        {
            var levelList = new List<Level>();
            using (this.Connection = new MySql.Data.MySqlClient.MySqlConnection(Constants.MySqlConnection))
            {
                if (this.Connection.State == System.Data.ConnectionState.Closed)
                {
                    this.Connection.Open();
                }
                // Levels are listed by SortID in ascending order; rows with equal SortID come back
                // in no defined order.
                using (var cmd = this.RawQueryCommand($"SELECT * FROM settings.tbl_levels order by SortID asc"))
                {
                    var dbm = await cmd.ExecuteReaderAsync();
                    while (dbm != null && await dbm.ReadAsync())
                    {
                        var level = GetLevelFromResult(dbm);
                        if (level != null)
                            levelList.Add(level);
                    }
                    return levelList;
                }
            }
        }

        public async Task<long> InsertLevel(Level level)
        {
            // Starts at 0 and is overwritten only when InsertAsync returns, so any exception
            // leaves 0 as the result.
            long insertedRow = 0;
            try
            {
                var cv = GetContentValuesFromLevel(level);
                var i = await InsertAsync(DbTableName, cv);
                insertedRow = i;
            }
            catch (Exception)
            {
                // ignored
            }
            return insertedRow;
        }

        public async Task<long> DeleteLevel(Level level)
        {
            long deletedRow = 0;
            try
            {
                // Matches on level.Id alone; the other fields of level are ignored.
                var i = await DeleteAsync(DbTableName, "ID=?", new[] { "" + level.Id });
                deletedRow = i;
            }
            catch (Exception)
            {
                // ignored
            }
            return deletedRow;
        }

        public async Task<long> DeleteAllLevels()
        {
            long deletedRow = 0;
            try
            {
                // With no condition, the delete is not limited to any row.
                var i = await DeleteAsync(DbTableName, null, null);
                deletedRow = i;
            }
            catch (Exception)
            {
                // ignored
            }
            return deletedRow;
        }

        public async Task<long> UpdateLevel(Level level)
        {
            long updatedRow = 0;
            try
            {
                var cv = GetContentValuesFromLevel(level);
                // Writes every mapped column of the row with level.Id. The ID itself is not in the
                // map, so it stays unchanged.
                var i = await UpdateAsync(DbTableName, cv, "ID=?", new[] { "" + level.Id });
                updatedRow = i;
            }
            catch (Exception)
            {
                // ignored
            }
            return updatedRow;
        }

        private static Level GetLevelFromResult(DbDataReader reader)
        {
            var level = new Level
            {
                Id = reader.GetInt32(reader.GetOrdinal("ID")),
                Name = reader.GetString(reader.GetOrdinal("LevelName")),
                Color = reader.GetString(reader.GetOrdinal("LevelColor")),
                SortId = reader.GetInt32(reader.GetOrdinal("SortID")),
                ModeId = reader.GetInt32(reader.GetOrdinal("LevelMode")),
                TaxMode = reader.GetInt32(reader.GetOrdinal("LevelTaxMode")),
                Description = reader.GetString(reader.GetOrdinal("LevelText")),
            };
            // LevelPersonal holds user IDs joined by the separator. Each character of
            // Constants.DatabaseListSeparator splits the string, so "3", separator, "5" gives {3,
            // 5}. Every piece must parse as an integer, or int.Parse throws out of the read
            // method. A blank value gives an empty array rather than null.
            var levelPersonalString = reader.GetString(reader.GetOrdinal("LevelPersonal"));
            if (!string.IsNullOrWhiteSpace(levelPersonalString))
            {
                var userIds = levelPersonalString.Trim().Split(Constants.DatabaseListSeparator.ToCharArray()).Select(int.Parse).ToArray();
                level.Users = userIds;
            }
            else
            {
                level.Users = new int[0];
            }
            level.ImageName = reader.GetString(reader.GetOrdinal("LevelImage"));
            level.ImageMode = reader.GetInt32(reader.GetOrdinal("LevelImageMode"));
            level.PriceDeviation = reader.GetInt32(reader.GetOrdinal("LevelPriceDeviation"));
            // Integer flags become bools: any non-zero value counts as true.
            level.TakeoutOrder = reader.GetInt32(reader.GetOrdinal("SetOutOfHouseAsDefault")) != 0;
            var showCustomerSelectionDlg = reader.GetInt32(reader.GetOrdinal("ShowCustomerDialogByNewTable"));
            level.RunCustomerSelect = showCustomerSelectionDlg != 0;
            // An image name is kept only when ImageMode is exactly 1 and the name is non-empty.
            // Mode 0 with "bar.png" ends with an empty name, and so does mode 1 with an empty
            // name.
            if (level.ImageMode != 1 || string.IsNullOrEmpty(level.ImageName))
            {
                level.ImageName = string.Empty;
            }
            return level;
        }

        private static ContentValues GetContentValuesFromLevel(Level level)
        {
            var cv = new ContentValues();
            // The try covers every Put. If a step throws, the partly filled map is still returned.
            try
            {
                var name = level.Name;
                cv.Put("LevelName", name);
                cv.Put("LevelColor", level.Color);
                cv.Put("SortID", level.SortId);
                cv.Put("LevelMode", level.ModeId);
                cv.Put("LevelTaxMode", level.TaxMode);
                var description = level.Description;
                cv.Put("LevelText", description);
                // Joins the IDs with the separator between them but not after the last one, so {3,
                // 5} becomes "3", the separator, then "5". A null array gives an empty string,
                // which the reader turns back into an empty array.
                var userIdsString = "";
                var userIds = level.Users;
                if (userIds != null)
                    for (var i = 0; i < userIds.Length; i++)
                    {
                        userIdsString += "" + userIds[i];
                        if (i < userIds.Length - 1)
                        {
                            userIdsString += Constants.DatabaseListSeparator;
                        }
                    }
                cv.Put("LevelPersonal", userIdsString);
                cv.Put("LevelImage", level.ImageName);
                cv.Put("LevelImageMode", level.ImageMode);
                cv.Put("LevelPriceDeviation", level.PriceDeviation);
                // Bools are stored as 1 or 0, which matches the non-zero test in
                // GetLevelFromResult.
                cv.Put("SetOutOfHouseAsDefault", level.TakeoutOrder ? 1 : 0);
                cv.Put("ShowCustomerDialogByNewTable", level.RunCustomerSelect ? 1 : 0);
            }
            catch (Exception)
            {
                // ignored
            }
            return cv;
        }

        /// <summary>
        /// Is needed for compatibility. Checks if the given table is complete.
        /// Incomplete tables won't be loaded if you switch date/database.
        /// </summary>
        public async Task<bool> CheckTableStructurFromLevels()
        {
            // Names the columns the table must have, including DeviceID, which neither converter
            // uses. A missing column makes the statement fail.
            const string testRawStatement = " SELECT LevelName, LevelColor, SortID, LevelMode, LevelTaxMode , LevelText, LevelPersonal, LevelImage, LevelImageMode, DeviceID  FROM settings.tbl_levels order by ID asc";
            try
            {
                // Only success matters here: any exception, whether from a missing column or a
                // connection failure, yields false.
                await this.ExecuteRawAsync(testRawStatement);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
    }
}
