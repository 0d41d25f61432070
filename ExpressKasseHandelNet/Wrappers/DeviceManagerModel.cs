using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ExpressKasseHandelNet.Wrappers
{
    /// <summary>
    /// Geräte-Einstellungen, wie der Server sie unter DeviceManagerVm liefert und unter SaveDeviceSettings speichert
    /// (PrisaLor.Model.DeviceManagerModel); Felder, die der Geräte-Manager nicht zeigt, reisen unverändert in Other mit
    /// </summary>
    public class DeviceManagerModel
    {
        public WrapedPrinterName[] AvailablePrinters { get; set; } = new WrapedPrinterName[0];
        public InstalledPrinter[] InstalledPrinters { get; set; } = new InstalledPrinter[0];
        public WrapedPrinterName[] CustomerDisplays { get; set; } = new WrapedPrinterName[0];
        public WrapedPrinterName[] CashDrawerPorts { get; set; } = new WrapedPrinterName[0];
        public string CustomerDisplayName { get; set; }
        public string CashDrawerPort { get; set; }
        public bool EnableZvt { get; set; }
        public string ZvtPort { get; set; }
        public string ZvtBaud { get; set; }
        public string ZvtStopBits { get; set; }
        public bool UseTcpCammeraController { get; set; }
        public string TcpCameraControllerHost { get; set; }
        public string TcpCameraControllerPort { get; set; }
        public bool UseTcpCustomerDisplay { get; set; }
        public string TcpCustomerDisplayHost { get; set; }
        public string TcpCustomerDisplayPort { get; set; }
        public bool UseTcpOrderStatusDisplay { get; set; }
        public string TcpOrderStatusDisplayHost { get; set; }
        public string TcpOrderStatusDisplayPort { get; set; }
        public bool PrintTseQr { get; set; }

        [JsonExtensionData]
        public IDictionary<string, JToken> Other { get; set; }

        public class InstalledPrinter
        {
            public int PrinterId { get; set; }
            public string PrinterHandle { get; set; }

            [JsonExtensionData]
            public IDictionary<string, JToken> Other { get; set; }
        }
    }
}
