/*
 * Holds export configuration: a language string plus a settings object whose string properties
 * describe the signing unit, currency, software and register.
 */
namespace LorsaLio.Export.Dsfinvk
{
    public class DsfinvkConfig
    {
        public string lang { get; set; }
        public DsfinvkSettingJson  setting  {get; set; }
        /// <summary>
        /// Each call creates a new empty settings object, stores it in setting, and returns it, so
        /// any values filled into the previous setting are dropped.
        /// </summary>
        public DsfinvkSettingJson GetHandlerSetting()
        {
            var settings = new DsfinvkSettingJson();
            this.setting = settings;
            return settings;
        }
    }
    /// <summary>
    /// Every property is an unvalidated string that stays null until assigned.
    /// </summary>
    public class DsfinvkSettingJson
    {
        public string TSESerialNummer { get; set; }
        public string TSESignatur { get; set; }
        public string TSEAlgoritm { get; set; }
        public string TSETimeFormat { get; set; }
        public string TSEPDEncode { get; set; }
        public string TSEPublicKey { get; set; }
        public string TSESertifacate { get; set; }
        public string Currency { get; set; }
        public string SoftwareVersion { get; set; }
        public string SoftwareName { get; set; }
        public string versionDSFinVK { get; set; }
        public string KassenBrand { get; set; }
        public string KassenModel { get; set; }
        public string KassenSerialNumber { get; set; }
    }
}
