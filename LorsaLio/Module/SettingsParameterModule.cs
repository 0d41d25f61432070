/*
 * Reads and writes named settings rows through SettingsParameterDbAdapter, creating a new adapter
 * on each call. The typed getters all go through GetSettingsParameterByName and convert the value
 * with the SettingsParameter helpers. When no row comes back, each getter returns a fixed fallback
 * (empty string, MinValue, 0, false or null) instead of throwing. The save method and the
 * existence check count a row as present only when it is non-null and has a non-null Name.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using LorsaLio.Data.DbAdapter;
using IxnoNo;

namespace LorsaLio.Module
{

    public static class SettingsParameterModule
    {
        public static async Task<string> GetSettingsParameterValueByName(string settingsParameterName)
        {
            var settingsParameter = await GetSettingsParameterByName(settingsParameterName);
            return settingsParameter == null ? string.Empty : settingsParameter.Value;
        }

        public static async Task<float> GetSettingsParameterFloatValueByName(string settingsParameterName)
        {
            var settingsParameter = await GetSettingsParameterByName(settingsParameterName);
            // float.MinValue marks a missing row. Callers that pass it on, such as the receipt tax
            // default, receive that value rather than an error.
            return settingsParameter?.GetSettingsFloatValue() ?? float.MinValue;
        }

        public static async Task<int> GetSettingsParameterIntValueByName(string settingsParameterName)
        {
            var settingsParameter = await GetSettingsParameterByName(settingsParameterName);
            // int.MinValue marks a missing row, which keeps it apart from a stored 0.
            return settingsParameter?.GetSettingsIntValue() ?? int.MinValue;
        }

        public static async Task<byte> GetSettingsParameterByteValueByName(string settingsParameterName)
        {
            var settingsParameter = await GetSettingsParameterByName(settingsParameterName);
            // A missing row reads as 0, the same as a stored 0.
            return settingsParameter == null ? (byte) 0 : settingsParameter.GetSettingsByteValue();
        }
        
        public static async Task<bool> GetSettingsParameterBoolValueByName(string settingsParameterName)
        {
            var settingsParameter = await GetSettingsParameterByName(settingsParameterName);
            // A missing row reads as false.
            return settingsParameter != null && settingsParameter.GetSettingsBooleanValue();
        }

        public static async Task<bool> IsSettingsParameterByName(string settingsParameterName)
        {
            var settingsParameter = await GetSettingsParameterByName(settingsParameterName);
            // True only when a row came back with a non-null Name, the same test
            // SaveSettingsParameter uses.
            return settingsParameter?.Name != null;
        }
        
        public static async Task<byte[]> GetSettingsParameterByteArrayValueByName(string settingsParameterName, string spitter)
        {
            var settingsParameter = await GetSettingsParameterByName(settingsParameterName);
            // Null when the row is missing. The SettingsParameter helper splits the value on the
            // given separator.
            return settingsParameter?.GetSettingsByteArrayValues(spitter);
        }
        
        public static async Task<string[]> GetSettingsParameterStringArrayValueByName(string settingsParameterName, string spitter)
        {
            var settingsParameter = await GetSettingsParameterByName(settingsParameterName);
            return settingsParameter?.GetSettingsStringArrayValues(spitter);
        }

        public static async Task<SettingsParameter> GetSettingsParameterByName(string settingsParameterName)
        {
            return await new SettingsParameterDbAdapter(Constants.MySqlConnection).GetSettingsParameterByName(settingsParameterName);
        }

        public static async Task<List<SettingsParameter>> GetAllSettingsParameters()
        {
            return await new SettingsParameterDbAdapter(Constants.MySqlConnection).GetAllSettingsParameters();
        }

        public static async Task<long> InsertSettingsParameter(SettingsParameter settingsParameter)
        {
            return await new SettingsParameterDbAdapter(Constants.MySqlConnection).InsertSettingsParameter(settingsParameter);
        }

        public static async Task<long> UpdateSettingsParameter(SettingsParameter settingsParameter)
        {
            return await new SettingsParameterDbAdapter(Constants.MySqlConnection).UpdateSettingsParameter(settingsParameter);
        }

        /// <summary>
        /// Makes two round-trips: it updates the row when the lookup finds one with a Name and
        /// inserts otherwise. The returned long is whatever the chosen adapter method returns.
        /// </summary>
        public static async Task<long> SaveSettingsParameter(SettingsParameter settingsParameter)
        {
            var dbAdapter = new SettingsParameterDbAdapter(Constants.MySqlConnection);

            var settingsParameterFromDb = await dbAdapter.GetSettingsParameterByName(settingsParameter.Name);
            if (settingsParameterFromDb?.Name != null)
            {
                return await dbAdapter.UpdateSettingsParameter(settingsParameter);
            }

            return await dbAdapter.InsertSettingsParameter(settingsParameter);
        }

        public static async Task<Dictionary<string, SettingsParameter>> GetAllSettingsParametersAsHashMap()
        {
            var settingsParametersHash = new Dictionary<string, SettingsParameter>();

            var settingsParameters = await GetAllSettingsParameters();
            if (settingsParameters == null)
            {
                // A null list from the adapter yields an empty map.
                return settingsParametersHash;
            }

            foreach (var settingsParameter in settingsParameters)
            {
                if (settingsParameter != null)
                {
                    // Add throws on a repeated or null Name, so duplicate rows stop the whole map
                    // from being built.
                    settingsParametersHash.Add(settingsParameter.Name, settingsParameter);
                }
            }

            return settingsParametersHash;
        }
        
         public static async Task<int> GetSettingsParameterCount()
        {
            return await new SettingsParameterDbAdapter(Constants.MySqlConnection).GetRowCount();
        }
    }
}
