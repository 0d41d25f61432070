/*
 * Reads and writes name/value rows of settings.tbl_config, mapping each row to a SettingsParameter
 * through its Setting, Value and DeviceID columns. The read methods open their own connection on
 * the inherited Connection member and build commands with RawQueryCommand. Insert and update go
 * through the base class's InsertAsync and UpdateAsync, using a ContentValues built from the same
 * three fields. Lookups and updates match rows on the Setting column.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using IxnoNo;
using MySql.Data.MySqlClient;

namespace LorsaLio.Data.DbAdapter
{
    public class SettingsParameterDbAdapter : BaseDbAdapter
    {
        #region CONTANT STRINGS
        private const string DbTableName = "settings.tbl_config";
        #endregion

        #region CONSTRUCTORS
        /// <summary>
        /// Kept so each read method can create a fresh connection; the same string is also passed
        /// to the base constructor.
        /// </summary>
        private readonly string _connectionString;

        public SettingsParameterDbAdapter(string connectionString) : base(connectionString, DbTableName)
        {
            _connectionString = connectionString;
        }
        #endregion

        #region PUBLIC METHODS
        /// <summary>
        /// A null name is sent as an empty string. When no row matches, this returns a new, empty
        /// SettingsParameter rather than null. When several rows share the name, only the first row
        /// read is mapped. Database errors are not caught here and reach the caller.
        /// </summary>
        public async Task<SettingsParameter> GetSettingsParameterByName(string settingName)
        {
            // Replaces the inherited Connection on every call, and the using block disposes it
            // when this method ends.
            using (Connection = new MySqlConnection(_connectionString))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }
                using (var command = RawQueryCommand("SELECT * FROM settings.tbl_config where Setting=?", new[] { settingName ?? "" }))
                {
                    var reader = await command.ExecuteReaderAsync();

                    if (reader == null || await reader.ReadAsync() == false)
                    {
                        return new SettingsParameter();
                    }

                    return GetSettingsParameterFromResult(reader);
                }
                
            }
            
        }

        /// <summary>
        /// Returns every row, mapped in read order. An empty table gives an empty list, never null,
        /// and database errors propagate to the caller.
        /// </summary>
        public async Task<List<SettingsParameter>> GetAllSettingsParameters()
        {
            var result = new List<SettingsParameter>();
            using (Connection = new MySqlConnection(_connectionString))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }
                using (var command = RawQueryCommand("SELECT * FROM settings.tbl_config", null))
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null)
                    {
                        return result;
                    }
                    while (await reader.ReadAsync())
                    {
                        SettingsParameter settingsParameter = GetSettingsParameterFromResult(reader);
                        if (settingsParameter != null)
                        {
                            result.Add(settingsParameter);
                        }
                    }
                }
                
            }
            return result;
        }

        /// <summary>
        /// Any exception, including one raised while building the values, becomes 0.
        /// </summary>
        public async Task<long> InsertSettingsParameter(SettingsParameter settingsParameter)
        {
            try
            {
                ContentValues contentValues = GetContentValuesFromSettingsParameter(settingsParameter);
                return await InsertAsync(DbTableName, contentValues);
            }
            catch (System.Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Targets rows whose Setting equals the parameter's Name and rewrites their Setting, Value
        /// and DeviceID. As in InsertSettingsParameter, any exception becomes 0.
        /// </summary>
        public async Task<long> UpdateSettingsParameter(SettingsParameter settingsParameter)
        {
            try
            {
                ContentValues contentValues = GetContentValuesFromSettingsParameter(settingsParameter);
                return await UpdateAsync(DbTableName, contentValues, "Setting=?", new[] { settingsParameter.Name });
            }
            catch (System.Exception)
            {
                return 0;
            }
        }
        #endregion

        #region PRIVATE METHODS
        private static ContentValues GetContentValuesFromSettingsParameter(SettingsParameter settingsParameter)
        {
            var contentValues = new ContentValues();
            contentValues.Put("Setting", settingsParameter.Name);
            contentValues.Put("Value", settingsParameter.Value);
            contentValues.Put("DeviceID", settingsParameter.DeviceId);

            return contentValues;
        }

        /// <summary>
        /// GetString throws on a NULL column value, so a row with NULL in Setting, Value or
        /// DeviceID makes the calling read method fail.
        /// </summary>
        private static SettingsParameter GetSettingsParameterFromResult(System.Data.Common.DbDataReader reader)
        {
            SettingsParameter settingsParameter = new SettingsParameter
            {
                Name = reader.GetString(reader.GetOrdinal("Setting")),
                Value = reader.GetString(reader.GetOrdinal("Value")),
                DeviceId = reader.GetString(reader.GetOrdinal("DeviceID")),
            };
            return settingsParameter;
        }
        #endregion
    }
}
