namespace LorsaLio.Export.Dsfinvk
{
    public class DSVinkConfig
    {
        public string lang { get; set; }
        public DSVinkSettingJson  setting  {get; set; }
        public DSVinkSettingJson GetHandlerSetting()
        {
            var settings = new DSVinkSettingJson();
            this.setting = settings;
            return settings;
        }
    }
    public class DSVinkSettingJson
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
