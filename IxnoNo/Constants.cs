using System;
using System.IO;
using Newtonsoft.Json.Linq;

namespace IxnoNo
{
    /// <summary>
    /// Fixed values of the suite and the connection string of its database
    /// </summary>
    public static class Constants
    {
        /// <summary>The settings file beside the program (json object, e.g. {"MySqlConnection": "Server=127.0.0.1;..."})</summary>
        public const string SettingsFileName = "kasse.settings.json";

        private static string _mySqlConnection;

        /// <summary>
        /// Connection string of the MariaDB. Unless the program sets it, it is the value "MySqlConnection"
        /// of kasse.settings.json beside the program (null when there is none).
        /// </summary>
        public static string MySqlConnection
        {
            get => _mySqlConnection ?? (_mySqlConnection = ReadSetting("MySqlConnection"));
            set => _mySqlConnection = value;
        }

        /// <summary>
        /// Reads one value of kasse.settings.json beside the program; null when the file or the key is missing
        /// </summary>
        public static string ReadSetting(string key)
        {
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, SettingsFileName);
            if (!File.Exists(path)) return null;
            var token = JObject.Parse(File.ReadAllText(path))[key];
            return token == null || token.Type == JTokenType.Null ? null : token.ToString();
        }

        public const string CsvSeparater = ";";
        public const string LineEnd = "\r\n";
        public const string DatabaseListSeparator = ",";

        public const string XmlHeader = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>";
        public const string XmlPrefix = "<BlitzKasse>";
        public const string XmlSufix = "</BlitzKasse>";

        /// <summary>Returned by counts and look-ups that found nothing</summary>
        public const int NoFindIndex = -1;

        /// <summary>Login of the administrator, who cannot be deleted</summary>
        public const string AdministratorLogin = "admin";

        /// <summary>Number of the UserSetting1..N columns of a user</summary>
        public const int UserSettingsArrayLength = 12;
        /// <summary>Index of the right to sell with negative prices (discounts) in User.Settings</summary>
        public const int UserSettingsArrayDiscountIndex = 3;

        public const string ConfigProductTaxDefaultValueSettingsName = "PRODUCT_TAX_DEFAULT_VALUE";
        public const string ConfigProductTaxIdDefaultValueSettingsName = "PRODUCT_TAX_ID_DEFAULT_VALUE";
        public const int DefaultInHouseTaxId = 1;
        public const float DefaultInHouseTaxValue = 19f;

        public const float ProductMaximalDiscountDefaultValue = 100f;

        /// <summary>Plu of the miscellaneous products, which have no stock</summary>
        public const string OtherProductsPluValue = "";
    }
}
