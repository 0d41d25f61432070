/*
 * Reads and writes named settings in settings.tbl_config, each row holding a Setting name, a Value
 * and a DeviceID. The two read methods open their own connection and map rows through
 * GetSettingsParameterFromResult, while insert and update build column values with
 * GetContentValuesFromSettingsParameter and hand them to the inherited InsertAsync and
 * UpdateAsync, returning 0 when anything throws.
 */
using System;
using System.Collections.Generic;

using System.Data.Common;
using System.Threading.Tasks;
using IxnoNo;
using MySql.Data.MySqlClient;

namespace GarnoFen.Data.DbAdapter
{
    public class SettingsParameterDbAdapter : BaseDbAdapter
    {

        #region Constructor

        public SettingsParameterDbAdapter(string connectionString) :
            base(connectionString, DbTableName)
        {
        }

        #endregion Constructor

        #region CRUD

        private const string DbTableName = "settings.tbl_config";

        /// <summary>
        /// Returns the first row whose Setting equals settingName, or null when the reader is null
        /// or no row matches; a null name is searched as an empty string.
        /// </summary>
        public async Task<SettingsParameter> GetSettingsParameterByName(string settingName)
        {
            // The using block assigns the inherited Connection member and disposes that connection
            // when the method leaves, also on an exception. A newly created connection is closed,
            // so the check below always opens it.
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                    Connection.Open();

                using (var command = RawQueryCommand($"SELECT * FROM {DbTableName} where Setting=?",
                                            settingName ?? string.Empty))
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null || !await reader.ReadAsync()) return null;

                    return GetSettingsParameterFromResult(reader);
                }
            }
        }

        
        /// <summary>
        /// Returns every row that maps to a non-null parameter; a null reader or an empty table
        /// gives an empty list, not null.
        /// </summary>
        public async Task<List<SettingsParameter>> GetAllSettingsParameters()
        {
            var settingsParameterList = new List<SettingsParameter>();

            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                    Connection.Open();

                using (var command = RawQueryCommand($"SELECT * FROM {DbTableName}", null))
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null) return settingsParameterList;

                    while (await reader.ReadAsync())
                    {
                        var x = GetSettingsParameterFromResult(reader);

                        if (x != null)
                            settingsParameterList.Add(x);
                    }
                }
            }

            return settingsParameterList;
        }
        
       
        public async Task<long> InsertSettingsParameter(SettingsParameter settingsParameter)
        {
            try
            {
                var contentValue = GetContentValuesFromSettingsParameter(settingsParameter);

                var result = await InsertAsync(DbTableName, contentValue);

                return result;
            }
            catch (Exception)
            {
                // ignored
            }
            return 0;
        }

       
        /// <summary>
        /// Rows are matched by Setting against settingsParameter.Name and the Setting column is
        /// written back with that same name, so this cannot rename a parameter; every matching row
        /// gets the new Value and DeviceID.
        /// </summary>
        public async Task<long> UpdateSettingsParameter(SettingsParameter settingsParameter)
        {
            try
            {
                var contentValue = GetContentValuesFromSettingsParameter(settingsParameter);

                var result = await UpdateAsync(DbTableName, contentValue, "Setting=?", settingsParameter.Name);

                return result;
            }
            catch (Exception)
            {
                // ignored
            }
            return 0;
        }

        

        #endregion CRUD
        
        #region Helper Function

        private static ContentValues GetContentValuesFromSettingsParameter(SettingsParameter settingsParameter)
        {
            var contentValues = new ContentValues();

            contentValues.Put("Setting", settingsParameter.Name);
            contentValues.Put("Value", settingsParameter.Value);
            contentValues.Put("DeviceID", settingsParameter.DeviceId);

            return contentValues;
        }
        
        /// <summary>
        /// Reads the three columns by name from the current row, so column order in the table does
        /// not matter; GetString expects text in each of them.
        /// </summary>
        private static SettingsParameter GetSettingsParameterFromResult(System.Data.Common.DbDataReader reader)
        {
            var toReturn = new SettingsParameter()
            {
                Name = reader.GetString(reader.GetOrdinal("Setting")),
                Value = reader.GetString(reader.GetOrdinal("Value")),
                DeviceId = reader.GetString(reader.GetOrdinal("DeviceID"))
            };

            return toReturn;
        }

        #endregion Helper Function
    }
}
