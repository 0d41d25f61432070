/*
 * Reads and writes rows of the settings.tbl_areas MySQL table as Area objects. Each query method
 * creates a new MySqlConnection from Constants.MySqlConnection, stores it in the base-class
 * Connection member and opens it. It then builds a parameterised SELECT through RawQueryCommand
 * and maps each row with GetAreaFromResult. Insert, update and delete pass a column map from
 * GetContentValuesFromArea to the base helpers and return 0 instead of throwing when anything
 * fails. The query methods have no catch, so database errors reach the caller.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Threading.Tasks;
using IxnoNo;
using MySql.Data.MySqlClient;

namespace GarnoFen.Data.DbAdapter
{
    public class AreaDbAdapter : BaseDbAdapter
    {
        /// <summary>
        /// Schema-qualified table name, passed to the base constructor and to every insert, update
        /// and delete helper call.
        /// </summary>
        private const string DbTableName = "settings.tbl_areas";

        public AreaDbAdapter(string connectionString) : base(connectionString, DbTableName)
        {
        }

        /// <summary>
        /// Returns the row whose ID matches, or null when none does. The int is sent as its decimal
        /// string, so 7 becomes "7".
        /// </summary>
        public async Task<Area> GetAreaById(int areaId)
        {
            // The using block disposes the connection when the method leaves, including on the
            // early null return.
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                // A newly constructed connection starts Closed, so this branch opens it
                // synchronously before the asynchronous read.
                if (Connection.State == ConnectionState.Closed)
                    Connection.Open();
                using (var command = RawQueryCommand("SELECT * FROM settings.tbl_areas where ID=?",
                    new[] {areaId + ""}))
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null || !await reader.ReadAsync())
                        return null;
                    return GetAreaFromResult(reader);
                }
            }
        }

        /// <summary>
        /// A null name is replaced by an empty string before the lookup. Only the first matching
        /// row is mapped.
        /// </summary>
        public async Task<Area> GetAreaByName(string areaName)
        {
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == ConnectionState.Closed)
                    Connection.Open();
                using (var command =
                    RawQueryCommand("SELECT * FROM settings.tbl_areas where AreaName=?", new[] {areaName ?? ""}))
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null || !await reader.ReadAsync())
                        return null;
                    return GetAreaFromResult(reader);
                }
            }
        }

        /// <summary>
        /// Only the first row returned for this mode is mapped. The query has no ORDER BY, so when
        /// several areas share a mode, which one comes back is not fixed.
        /// </summary>
        public async Task<Area> GetAreaByMode(int areaMode)
        {
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == ConnectionState.Closed)
                    Connection.Open();
                using (var command = RawQueryCommand("SELECT * FROM settings.tbl_areas where AreaMode=?",
                    new[] {areaMode + ""}))
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null || !await reader.ReadAsync())
                        return null;
                    return GetAreaFromResult(reader);
                }
            }
        }

        /// <summary>
        /// Returns areas in ascending ID order. An empty table yields an empty list, not null.
        /// </summary>
        public async Task<List<Area>> GetAllAreas()
        {
            var areaList = new List<Area>();
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == ConnectionState.Closed)
                    Connection.Open();
                using (var command = RawQueryCommand("SELECT * FROM settings.tbl_areas order by ID asc", null))
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null)
                        return areaList;
                    while (await reader.ReadAsync())
                    {
                        var area = GetAreaFromResult(reader);
                        if (area != null)
                            areaList.Add(area);
                    }
                }
            }

            return areaList;
        }

        /// <summary>
        /// Returns the id reported by InsertAsync, or 0 if building the values or the insert
        /// throws. ID is not among the columns written.
        /// </summary>
        public async Task<long> InsertArea(Area area)
        {
            try
            {
                var values = GetContentValuesFromArea(area);
                var id = await InsertAsync(DbTableName, values);
                return id;
            }
            catch (System.Exception e)
            {
                return 0;
            }
        }

        /// <summary>
        /// Deletes by AreaId only. A null area throws inside the try, the exception is logged, and
        /// the method returns 0.
        /// </summary>
        public async Task<long> DeleteArea(Area area)
        {
            long deletedRow = 0;
            try
            {
                var delete = await DeleteAsync(DbTableName, "ID=?", new[] {area.AreaId + ""});
                deletedRow = delete;
            }
            catch (System.Exception e)
            {
                System.Diagnostics.Debug.WriteLine(e);
            }

            return deletedRow;
        }

        /// <summary>
        /// Keeps rows whose AreaMode equals Category.CategoryFoodsMode or
        /// Category.CategoryDrinksMode and deletes every other row. For example, if those two were
        /// 1 and 2, rows with modes 0, 3 and 4 go, while rows with 1 or 2 stay.
        /// </summary>
        public async Task<long> DeleteAllAreas()
        {
            long deletedRow = 0;
            try
            {
                var delete = await DeleteAsync(DbTableName, " AreaMode != ? and AreaMode != ?",
                    new[] {Category.CategoryFoodsMode + "", Category.CategoryDrinksMode + ""});
                deletedRow = delete;
            }
            catch (System.Exception e)
            {
                System.Diagnostics.Debug.WriteLine(e);
            }

            return deletedRow;
        }

        /// <summary>
        /// Rewrites AreaName, AreaMode and DeviceID of the row with the same AreaId, and the ID
        /// itself is never changed. Errors are written to debug output and give 0.
        /// </summary>
        public async Task<long> UpdateArea(Area area)
        {
            long updatedRow = 0;
            try
            {
                var values = GetContentValuesFromArea(area);
                var update = await UpdateAsync(DbTableName, values, "ID=?", new[] {area.AreaId + ""});
                updatedRow = update;
            }
            catch (System.Exception e)
            {
                System.Diagnostics.Debug.WriteLine(e);
            }

            return updatedRow;
        }

        /// <summary>
        /// Reads the current row by column name. A NULL AreaName or DeviceID makes GetString throw,
        /// and that exception leaves the calling query method.
        /// </summary>
        private static Area GetAreaFromResult(DbDataReader reader)
        {
            return new Area()
            {
                AreaId = reader.GetInt32(reader.GetOrdinal("ID")),
                AreaName = reader.GetString(reader.GetOrdinal("AreaName")),
                AreaMode = reader.GetInt32(reader.GetOrdinal("AreaMode")),
                DeviceId = reader.GetString(reader.GetOrdinal("DeviceID"))
            };
        }

        /// <summary>
        /// Builds the column map for insert and update. If area is null, the exception is logged
        /// and an empty map is returned.
        /// </summary>
        private static ContentValues GetContentValuesFromArea(Area area)
        {
            var values = new ContentValues();
            try
            {
                var areaName = area.AreaName;
                values.Put("AreaName", areaName);
                values.Put("AreaMode", area.AreaMode);
                values.Put("DeviceID", area.DeviceId);
            }
            catch (System.Exception e)
            {
                System.Diagnostics.Debug.WriteLine(e);
            }

            return values;
        }

        /// <summary>
        /// Returns false for any failure of the probe query, so a connection error is reported the
        /// same way as a missing column.
        /// </summary>
        public async Task<bool> CheckTableStructurFromAreas()
        {
            try
            {
                //throws a exception if column is missing
                await ExecuteRawAsync(" SELECT AreaName, AreaMode, DeviceID  FROM settings.tbl_areas order by ID asc",
                    null);
            }
            catch (System.Exception)
            {
                return false;
            }

            return true;
        }
    }
}
