/*
 * Maps rows of settings.tbl_areas to Area objects and back, on top of BaseDbAdapter. Each read
 * method creates its own MySqlConnection from Constants.MySqlConnection, assigns it to the
 * inherited Connection field, opens it, and then builds a parameterised command with
 * RawQueryCommand, so the connection is opened before the command is built and is disposed when
 * the method returns. Writes hand a ContentValues set built by GetContentValuesFromArea to
 * InsertAsync or UpdateAsync, or pass a WHERE clause to DeleteAsync. Insert, delete and update
 * methods catch every exception and report it as 0, so 0 means either failure or no row affected.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading.Tasks;
using IxnoNo;
using MySql.Data.MySqlClient;

namespace LorsaLio.Data.DbAdapter
{
    public class AreaDbAdapter : BaseDbAdapter
    {
        private const string DbTableName = "settings.tbl_areas";

        public AreaDbAdapter(string connectionString) : base(connectionString, DbTableName)
        {
        }

        /// <summary>
        /// Fetches one area by primary key; the key goes into the argument array as its decimal
        /// string, filling the single ? placeholder, and null comes back when no row matches.
        /// </summary>
        public async Task<Area> GetAreaById(int areaId)
        {
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                // State 0 is ConnectionState.Closed, so the freshly created connection is always
                // opened here before any command runs.
                if (Connection.State == 0)
                {
                    Connection.Open();
                }
                using (var command = RawQueryCommand(
                    "SELECT * FROM settings.tbl_areas where ID=?",
                    new[] {areaId.ToString()}))
                {
                    var reader = await command.ExecuteReaderAsync();
                    // Both a null reader and an empty result give null instead of an exception;
                    // only the first row is read.
                    if (reader == null || !await reader.ReadAsync())
                    {
                        return null;
                    }
                    return GetAreaFromResult(reader);
                }
            }
        }

        public async Task<Area> GetAreaByName(string areaName)
        {
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == 0)
                {
                    Connection.Open();
                }
                using (var command = RawQueryCommand(
                    "SELECT * FROM settings.tbl_areas where AreaName=?",
                    new[] { areaName ?? "" }))
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null || !await reader.ReadAsync())
                    {
                        return null;
                    }
                    return GetAreaFromResult(reader);
                }
            }
        }

        /// <summary>
        /// If several rows share the mode, only the first row the server returns is mapped; the
        /// query has no ORDER BY, so this code does not fix which one that is.
        /// </summary>
        public async Task<Area> GetAreaByMode(int areaMode)
        {
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == 0)
                {
                    Connection.Open();
                }
                using (var command = RawQueryCommand(
                    "SELECT * FROM settings.tbl_areas where AreaMode=?",
                    new[] { areaMode.ToString() }))
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null || !await reader.ReadAsync())
                    {
                        return null;
                    }
                    return GetAreaFromResult(reader);
                }
            }
        }

        /// <summary>
        /// Returns every area in ascending ID order; a null reader or an empty table yields an
        /// empty list, never null.
        /// </summary>
        public async Task<List<Area>> GetAllAreas()
        {
            var areaList = new List<Area>();

            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == 0)
                {
                    Connection.Open();
                }
                using (var command = RawQueryCommand(
                   "SELECT * FROM settings.tbl_areas order by ID asc", null))
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null)
                        return areaList;
                    while (await reader.ReadAsync())
                    {
                        var toAdd = GetAreaFromResult(reader);
                        if(toAdd != null)
                            areaList.Add(toAdd);
                    }
                }
            }

            return areaList;
        }

        /// <summary>
        /// Returns whatever InsertAsync returns; any exception, including a null area reaching the
        /// ID-less value set, turns into 0.
        /// </summary>
        public async Task<long> InsertArea(Area area)
        {
            try
            {
                var contentValues = GetContentValuesFromArea(area);
                return await InsertAsync(DbTableName, contentValues);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public async Task<long> DeleteArea(Area area)
        {
            long deletedRow = 0;
            try
            {
                // The row is chosen only by area.AreaId; a null area throws inside the try and the
                // method returns 0.
                int status = await DeleteAsync(DbTableName, "ID=?", new[] { area.AreaId.ToString() });
                deletedRow = status;
            }
            catch (Exception)
            {
            }
            return deletedRow;
        }

        public async Task<long> DeleteAllAreas()
        {
            long deletedRow = 0;
            try
            {
                // Deletes every area except those whose mode equals Category.CategoryFoodsMode or
                // Category.CategoryDrinksMode; for rows with the foods mode, the drinks mode and
                // any third mode, only the third-mode rows are removed.
                int status = await DeleteAsync(DbTableName,
                    " AreaMode != ? and AreaMode != ?",
                    new[] {Category.CategoryFoodsMode.ToString(), Category.CategoryDrinksMode.ToString()});
                deletedRow = status;
            }
            catch (Exception)
            {
            }
            return deletedRow;
        }

        public async Task<long> UpdateArea(Area area)
        {
            long updatedRow = 0;
            try
            {
                var contentValues = GetContentValuesFromArea(area);
                // ID is not part of the value set, so the key column itself is never changed; all
                // four mapped columns are rewritten for the row whose ID matches.
                int status = await UpdateAsync(DbTableName, contentValues, "ID=?", new[] { area.AreaId.ToString() });
                updatedRow = status;
            }
            catch (Exception)
            {
            }
            return updatedRow;
        }

        /// <summary>
        /// Columns are looked up by name, so the column order of SELECT * does not matter; the
        /// method never returns null.
        /// </summary>
        private static Area GetAreaFromResult(DbDataReader reader)
        {
            return new Area
            {
                AreaId = reader.GetInt32(reader.GetOrdinal("ID")),
                AreaName = reader.GetString(reader.GetOrdinal("AreaName")),
                AreaMode = reader.GetInt32(reader.GetOrdinal("AreaMode")),
                DeviceId = reader.GetString(reader.GetOrdinal("DeviceID"))
            };
        }

        private static ContentValues GetContentValuesFromArea(Area area)
        {
            var values = new ContentValues();
            // If area is null, the first Put throws, the exception is swallowed, and an empty
            // ContentValues is returned to the caller.
            try
            {
                values.Put("AreaName", area.AreaName);
                values.Put("AreaMode", area.AreaMode);
                values.Put("DeviceID", area.DeviceId);
                // Every insert and update writes the fixed literal "useless" into Kod_Sinchro.
                values.Put("Kod_Sinchro", "useless");
            }
            catch (Exception)
            {
            }
            return values;
        }

        /// <summary>
        /// Success only means the SELECT naming AreaName, AreaMode and DeviceID ran; the rows are
        /// discarded, and any exception, such as a missing column or table, yields false.
        /// </summary>
        public async Task<bool> CheckTableStructurFromAreas()
        {
            try
            {

                await ExecuteRawAsync(" SELECT "
                                + "AreaName, "
                                + "AreaMode, "
                                + "DeviceID "
                                + " FROM settings.tbl_areas order by ID asc", null);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
    }
}
