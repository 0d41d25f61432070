/*
 * Maps rows of settings.tbl_levels to Level objects and back. Each read method opens a new
 * MySqlConnection into the inherited Connection member and runs a query through RawQueryCommand.
 * It then turns each row it reads into a Level with GetLevelFromResult. Write methods build a
 * ContentValues with GetContentValuesFromLevel and pass it to the base InsertAsync, UpdateAsync or
 * DeleteAsync. The Users array is stored in one text column, joined and later split on
 * Constants.DatabaseListSeparator. Every write method returns 0 when an exception is thrown, the
 * same value as zero affected rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IxnoNo;
using MySql.Data.MySqlClient;

namespace LorsaLio.Data.DbAdapter
{
    public class LevelDbAdapter : BaseDbAdapter
    {
        /// <summary>
        /// Passed to the base constructor and used as the target of every write; the read queries
        /// spell the table name out literally, so a rename has to change both places.
        /// </summary>
        private const string DbTableName = "settings.tbl_levels";

        public LevelDbAdapter(string connectionString) : base(connectionString, DbTableName)
        {
        }

        public async Task<Level> GetLevelById(int levelId)
        {
            // Connection is a shared inherited member that is replaced on each call; the using
            // block disposes it on every exit path, including the early null return.
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }

                using (var command =
                    RawQueryCommand("SELECT * FROM settings.tbl_levels where ID=?", levelId.ToString()))
                {
                    var reader = await command.ExecuteReaderAsync();
                    // Only the first matching row is read, and any further rows with the same ID
                    // are ignored; when there is no row the method returns null.
                    if (reader == null || !(await reader.ReadAsync()))
                    {
                        return null;
                    }

                    return GetLevelFromResult(reader);
                }
            }
        }

        public async Task<Level> GetLevelByName(string levelName)
        {
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }

                using (var command =
                    RawQueryCommand("SELECT * FROM settings.tbl_levels where LevelName=?", levelName ?? ""))
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null || !(await reader.ReadAsync()))
                    {
                        return null;
                    }

                    return GetLevelFromResult(reader);
                }
            }
        }

        public async Task<List<Level>> GetAllLevels()
        {
            var levelList = new List<Level>();
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }

                // The list comes back in ascending SortID order, with no argument bound to the
                // query.
                using (var command = RawQueryCommand("SELECT * FROM settings.tbl_levels order by SortID asc", null))
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null)
                    {
                        return levelList;
                    }

                    while (await reader.ReadAsync())
                    {
                        var toAdd = GetLevelFromResult(reader);
                        if (toAdd != null)
                        {
                            levelList.Add(toAdd);
                        }
                    }

                    return levelList;
                }
            }
        }

        /// <summary>
        /// GetContentValuesFromLevel does not write the ID column, so the stored row's ID is left
        /// to the table; the result is whatever InsertAsync returns, or 0 if anything throws.
        /// </summary>
        public async Task<long> InsertLevel(Level level)
        {
            var insertedRow = 0L;
            try
            {
                var cv = GetContentValuesFromLevel(level);
                insertedRow = await InsertAsync(DbTableName, cv);
            }
            catch (Exception)
            {
            }

            return insertedRow;
        }

        public async Task<long> DeleteLevel(Level level)
        {
            var deletedRow = 0L;
            try
            {
                // Removes the rows whose ID equals level.Id; a null level throws inside the try,
                // and the method then returns 0.
                var rowsdeleted = await DeleteAsync(DbTableName, "ID=?", level.Id.ToString());
                deletedRow = rowsdeleted;
            }
            catch (Exception)
            {
            }

            return deletedRow;
        }

        public async Task<long> DeleteAllLevels()
        {
            var deletedRow = 0L;
            try
            {
                // Passes no filter and no arguments to DeleteAsync, so which rows go depends
                // wholly on how the base class treats a null condition.
                var rowsdeleted = await DeleteAsync(DbTableName, null, null);
                deletedRow = rowsdeleted;
            }
            catch (Exception)
            {
            }

            return deletedRow;
        }

        public async Task<long> UpdateLevel(Level level)
        {
            var updatedRow = 0L;
            try
            {
                var cv = GetContentValuesFromLevel(level);
                // Writes every mapped column, including the joined LevelPersonal list, to the rows
                // whose ID equals level.Id.
                var rowsUpdated = await UpdateAsync(DbTableName, cv, "ID=?", level.Id.ToString());
                updatedRow = rowsUpdated;
            }
            catch (Exception)
            {
            }

            return updatedRow;
        }

        /// <summary>
        /// Reads columns by name, so column order in the table does not matter; DbDataReader's
        /// typed getters throw on a NULL value, so a NULL in any of these columns aborts the whole
        /// read.
        /// </summary>
        private static Level GetLevelFromResult(System.Data.Common.DbDataReader reader)
        {
            var toAdd = new Level
            {
                Id = reader.GetInt32(reader.GetOrdinal("ID")),
                Name = reader.GetString(reader.GetOrdinal("LevelName")),
                Color = reader.GetString(reader.GetOrdinal("LevelColor")),
                SortId = reader.GetInt32(reader.GetOrdinal("SortID")),
                ModeId = reader.GetInt32(reader.GetOrdinal("LevelMode")),
                TaxMode = reader.GetInt32(reader.GetOrdinal("LevelTaxMode")),
                Description = reader.GetString(reader.GetOrdinal("LevelText"))
            };

            var personalsString = reader.GetString(reader.GetOrdinal("LevelPersonal"));
            if (!string.IsNullOrWhiteSpace(personalsString))
            {
                // For example, if the separator were a comma, " 3,7,12 " trims to "3,7,12" and
                // yields [3, 7, 12]; an empty or non-numeric piece makes int.Parse throw, and that
                // exception is not caught here.
                var personals = personalsString.Trim().Split(Constants.DatabaseListSeparator.ToCharArray())
                    .Select(int.Parse).ToArray();
                toAdd.Users = personals;
            }
            else
            {
                // A blank or whitespace-only column gives an empty array rather than null, so
                // callers can iterate Users without a null check.
                toAdd.Users = new int[] { };
            }

            toAdd.ImageName = reader.GetString(reader.GetOrdinal("LevelImage"));
            toAdd.ImageMode = reader.GetInt32(reader.GetOrdinal("LevelImageMode"));
            toAdd.PriceDeviation = reader.GetInt32(reader.GetOrdinal("LevelPriceDeviation"));
            // The flags are stored as integers; any non-zero value reads as true, which matches
            // the 1 or 0 that GetContentValuesFromLevel writes.
            toAdd.TakeoutOrder = reader.GetInt32(reader.GetOrdinal("SetOutOfHouseAsDefault")) != 0;
            toAdd.RunCustomerSelect = reader.GetInt32(reader.GetOrdinal("ShowCustomerDialogByNewTable")) != 0;

            // Fixing potential imageMode issue
            if (toAdd.ImageMode != 1 || string.IsNullOrEmpty(toAdd.ImageName))
            {
                // ImageName survives only when ImageMode is exactly 1 and the name is non-empty;
                // for example, mode 0 with "logo.png" comes back as an empty name, while ImageMode
                // itself is left unchanged.
                toAdd.ImageName = string.Empty;
            }

            return toAdd;
        }

        /// <summary>
        /// Writes every mapped field except ID. If level is null, the first Put throws, and the
        /// exception is swallowed, so an empty ContentValues is returned.
        /// </summary>
        private static ContentValues GetContentValuesFromLevel(Level level)
        {
            var cv = new ContentValues();
            try
            {
                cv.Put("LevelName", level.Name);
                cv.Put("LevelColor", level.Color);
                cv.Put("SortID", level.SortId);
                cv.Put("LevelMode", level.ModeId);
                cv.Put("LevelTaxMode", level.TaxMode);
                cv.Put("LevelText", level.Description);

                // Joins Users with the separator between items and none at the end; for example,
                // [3, 7, 12] becomes "3", separator, "7", separator, "12". A null or empty array
                // gives "", which GetLevelFromResult reads back as an empty array.
                var levelUsersListString = "";
                if (level.Users != null)
                {
                    for (var i = 0; i < level.Users.Length; i++)
                    {
                        levelUsersListString += level.Users[i].ToString();
                        if (i < level.Users.Length - 1)
                        {
                            levelUsersListString += Constants.DatabaseListSeparator;
                        }
                    }
                }

                cv.Put("LevelPersonal", levelUsersListString);
                cv.Put("LevelImage", level.ImageName);
                cv.Put("LevelImageMode", level.ImageMode);

                cv.Put("LevelPriceDeviation", level.PriceDeviation);
                cv.Put("SetOutOfHouseAsDefault", level.TakeoutOrder ? 1 : 0);
                cv.Put("ShowCustomerDialogByNewTable", level.RunCustomerSelect ? 1 : 0);
            }
            catch (Exception)
            {
            }

            return cv;
        }

        /// <summary>
        /// Selects the listed columns, including DeviceID, which the mapper never reads. Any
        /// exception, whether from a missing column or a failed connection, is reported as false.
        /// </summary>
        public async Task<bool> CheckTableStructurFromLevels()
        {
            try
            {
                var sql =
                    " SELECT LevelName, LevelColor, SortID, LevelMode, LevelTaxMode , LevelText, LevelPersonal, LevelImage, LevelImageMode, DeviceID " +
                    " FROM settings.tbl_levels order by ID asc";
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
