using System;
using System.Globalization;
using System.Linq;

namespace IxnoNo
{
    /// <summary>
    /// One setting of the register as key and text value (settings.tbl_config)
    /// </summary>
    public class SettingsParameter
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public string DeviceId { get; set; }

        public SettingsParameter()
        {
        }

        public SettingsParameter(string name, string value)
        {
            Name = name;
            Value = value;
        }

        /// <summary>"True"/"1" (any case) is true, everything else false</summary>
        public bool GetSettingsBooleanValue()
        {
            var value = Value?.Trim() ?? string.Empty;
            return value == "1" || value.Equals(bool.TrueString, StringComparison.OrdinalIgnoreCase);
        }

        public int GetSettingsIntValue()
        {
            return int.TryParse(Value?.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var result) ? result : 0;
        }

        /// <summary>Reads "19.5" and "19,5" alike (values are written with the culture of the writer)</summary>
        public float GetSettingsFloatValue()
        {
            return float.TryParse(Value?.Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out var result) ? result : 0f;
        }

        public byte GetSettingsByteValue()
        {
            return byte.TryParse(Value?.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var result) ? result : (byte) 0;
        }

        /// <summary>A list of bytes such as "27,112,0" (separator given)</summary>
        public byte[] GetSettingsByteArrayValues(string separator)
        {
            return GetSettingsStringArrayValues(separator)
                .Select(s => byte.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var b) ? (byte?) b : null)
                .Where(b => b.HasValue).Select(b => b.Value).ToArray();
        }

        public string[] GetSettingsStringArrayValues(string separator)
        {
            if (string.IsNullOrEmpty(Value)) return new string[0];
            return Value.Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim())
                .Where(s => s.Length > 0).ToArray();
        }
    }
}
