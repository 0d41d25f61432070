global using InitTse = PrisaLor.Containers.InitTse;
global using PrintRequest = PrisaLor.Containers.PrintRequest;
global using TseStatus = PrisaLor.Containers.TseStatus;
global using WormStatus = PrisaLor.Containers.WormStatus;
global using static IxnoNo.Wrappers.ReportContainer;
global using PressReportWrapper = IxnoNo.Wrappers.PressReportModel;
using System;
using System.Windows.Forms;
using IxnoNo;
using ExpressKasseHandelNet.HttpUtilities;
using ExpressKasseHandelNet.HttpUtilities.Services;

namespace ExpressKasseHandelNet
{
    /// <summary>
    /// Start der Express-Kasse: Serveradresse aus kasse.settings.json neben der exe, dann Anmeldung
    /// </summary>
    public static class Program
    {
        public static HttpDataService DataService { get; set; }

        [STAThread]
        public static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Start();
            Application.Run(new Login());
        }

        /// <summary>
        /// Liest "ServerUrl" (Host von PrisaLor, :8001) und "DeviceListenerHost" (Geräte-Listener, :8005)
        /// </summary>
        public static void Start()
        {
            RestCommunication.ServerUrl = Constants.ReadSetting("ServerUrl") ?? "localhost";
            RestCommunication.ListenerUrl = Constants.ReadSetting("DeviceListenerHost") ?? "localhost";
            DataService = new HttpDataService();
        }
    }
}
