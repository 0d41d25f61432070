using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using IxnoNo;
using LorsaLio.Module;
using Newtonsoft.Json.Linq;
using Xunit;

namespace PrisaLor.Tests
{
    /// <summary>
    /// The jobs of the TSE and RKSV administration, the device management, the device service and the kitchen display,
    /// by HTTP against the started program, with the device listener (fixed port 8005: run inside `unshare -n`), its TSE
    /// stand-in, the receipt-printer stand-in and the display stand-in behind raw CUPS queues.
    /// </summary>
    [Collection("PrisaLor server")]
    public class DeviceJobTests : IClassFixture<DeviceJobTests.Server>
    {
        /// <summary>
        /// The server with a receipt printer driver (standard ESC/POS commands) as default printer and one open kitchen order (Schnitzel at table 12),
        /// restarted so that it loads them; the device listener on this machine and the two device stand-ins.
        /// </summary>
        public class Server : PrisaLorServer, IDisposable
        {
            public const string PrinterQueue = "kasse_prisalor_printer";
            public const string DisplayQueue = "kasse_prisalor_display";
            public readonly string Directory = Path.Combine(Path.GetTempPath(), "prisalor-devices-" + Guid.NewGuid().ToString("N"));
            private readonly Process _printer;
            private readonly Process _display;
            private readonly Process _listener;
            private readonly Lazy<(HttpStatusCode Status, string Body)> _firstRunTse;
            private readonly Lazy<JObject> _deviceSettings;

            public string PrinterFile => Path.Combine(Directory, "printer.out");
            public string DisplayFile => Path.Combine(Directory, "display.out");
            public int KitchenOrderId { get; }
            public string Session { get; }

            public Server()
            {
                System.IO.Directory.CreateDirectory(Path.Combine(Directory, "tse"));
                UsersModule.SaveUser(new User { Name = "Anna", Login = "anna", Password = "4711",
                    Settings = Enumerable.Repeat(true, Constants.UserSettingsArrayLength).ToList() }).Wait();
                PrinterDriversModule.SavePrinterDriver(new PrinterDriver { Name = "Bondrucker", WinHandle = "", IpAdress = "", UseStandartCommands = true }).Wait();
                SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("DEFAULT_PRINTER_ID",
                    PrinterDriversModule.GetAllPrinterDrivers().Result.Single().Id.ToString())).Wait();
                CompositeOrderItemModule.SaveCompositeOrderItem(new CompositeOrderItem
                {
                    OrderIdName = "Anna_12_1", ItemIdName = "Anna_12_1", Plu = "501", ProductName = "Schnitzel", ProductCount = 1,
                    ProductPrice = 12.9f, TableId = 12, TableName = "Tisch 12", UserName = "Anna", IsSaldo = true,
                    CustomerNumber = "", ProductAdditionsString = "", ProductSupplementName = "", Comment = "",
                    Date = DateTimeOffset.Now.ToUnixTimeMilliseconds()
                }).Wait();
                KitchenOrderId = Convert.ToInt32(Sql("SELECT MAX(ID) FROM temp.tbl_temp"));
                StopServer();
                StartServer();
                Session = Post("/LoginUser", "{\"PotzWord\":\"4711\"}").Body.Trim('"');

                var printerPort = FreePort();
                var displayPort = FreePort();
                _printer = Start("mono", Exe(Path.Combine("stubs", "ReceiptPrinter"), "ReceiptPrinter.exe") + $" {printerPort} {PrinterFile}", null);
                _display = Start("mono", Exe(Path.Combine("stubs", "CustomerDisplay"), "CustomerDisplay.exe") + $" {DisplayFile} {displayPort}", null);
                var queueScript = Path.Combine(Path.GetDirectoryName(Exe(Path.Combine("stubs", "ReceiptPrinter"), "x")), "..", "..", "..", "cups-queue.sh");
                foreach (var (queue, port) in new[] { (PrinterQueue, printerPort), (DisplayQueue, displayPort) })
                    using (var script = Process.Start("sh", $"{queueScript} {queue} {port}")) script.WaitForExit(60000);
                _listener = Start("mono", Exe("PosDeviceListener", "PosDeviceListener.exe"), null);
                WaitFor(() => new WebClient().DownloadString("http://127.0.0.1:8005/printers"),
                    () => _listener.HasExited ? "PosDeviceListener ended" : null);

                // as the TSE settings page does it on a new till: the first run with the entered PINs and PUKs, then the
                // initialisation from the stored settings
                _firstRunTse = new Lazy<(HttpStatusCode, string)>(() =>
                {
                    var firstRun = Post("/FirstRunTseWeb",
                        "{\"AdminPin\":\"12345\",\"AdminPuk\":\"123456\",\"TimeAdminPin\":\"11111\",\"TimeAdminPuk\":\"111111\"," +
                        "\"ClientId\":\"REG1\",\"DevicePath\":\"" + Path.Combine(Directory, "tse") + "\"}");
                    Assert.Equal(HttpStatusCode.OK, firstRun.Status);
                    return Get("/SelfInitTse?me=" + Session);
                });
                // as the device manager page does it: its view model, changed and sent back
                _deviceSettings = new Lazy<JObject>(() =>
                {
                    var model = (JObject)JArray.Parse(Get("/DeviceManagerVm").Body)[0];
                    model["InstalledPrinters"][0]["PrinterHandle"] = PrinterQueue;
                    model["CashDrawerPort"] = "An Rechnungsdrucker angeschlossen";
                    model["CustomerDisplayName"] = DisplayQueue;
                    model["CustomerDisplayLineSize"] = "20";
                    model["CustomerDisplayGreeting"] = "Herzlich willkommen";
                    model["KdsPrinterHandle"] = PrinterQueue;
                    return (JObject)JArray.Parse(Post("/SaveDeviceSettings?me=" + Session, model.ToString()).Body)[0];
                });
            }

            public (HttpStatusCode Status, string Body) FirstRunTse => _firstRunTse.Value;

            public JObject DeviceSettings => _deviceSettings.Value;

            public static string View(string name) =>
                File.ReadAllText(Path.Combine(Path.GetDirectoryName(Exe("PrisaLor", "x")), "Views", name + ".html"));

            public static string Read(string file, string expected)
            {
                var text = "";
                WaitFor(() => Assert.Contains(expected, text = File.Exists(file) ? Encoding.GetEncoding(850).GetString(ReadShared(file)) : ""),
                    () => null);
                return text;
            }

            private static byte[] ReadShared(string file)
            {
                using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (var memory = new MemoryStream())
                {
                    stream.CopyTo(memory);
                    return memory.ToArray();
                }
            }

            public new void Dispose()
            {
                Stop(_listener);
                Stop(_printer);
                Stop(_display);
                foreach (var queue in new[] { PrinterQueue, DisplayQueue })
                    using (var lpadmin = Process.Start("lpadmin", "-x " + queue)) lpadmin.WaitForExit(10000);
                try { System.IO.Directory.Delete(Directory, true); } catch (Exception) { }
                base.Dispose();
            }
        }

        private readonly Server _server;

        public DeviceJobTests(Server server)
        {
            _server = server;
        }

        [Fact]
        public void FirstRunTseWeb_SetsUpTheTseAndSavesItsSettings_SelfInitTseAndGetTseStatusReadIt()
        {
            var init = _server.FirstRunTse;
            Assert.Equal(HttpStatusCode.OK, init.Status);
            Assert.Equal(JTokenType.Null, JObject.Parse(init.Body)["Exception"].Type);
            Assert.Equal("True", _server.Sql("SELECT Value FROM settings.tbl_config WHERE Setting = 'TSE_INITIALIZED'"));
            Assert.Equal("REG1", _server.Sql("SELECT Value FROM settings.tbl_config WHERE Setting = 'TSE_CLIENT_ID'"));

            var status = JObject.Parse(_server.Get("/GetTseStatus").Body);

            Assert.Equal(JTokenType.Null, status["Exception"].Type);
            Assert.EndsWith("_=_REG1", (string)status["ErsMappings"].Single());
            Assert.Equal((string)JObject.Parse(init.Body)["PublicKey"], (string)status["PublicKey"]);
        }

        [Fact]
        public void UnblockAdmin_WithThePuk_SetsThePin_WithAWrongPukIsRefused()
        {
            Assert.Equal(HttpStatusCode.OK, _server.FirstRunTse.Status);

            Assert.Equal(HttpStatusCode.BadRequest, _server.Get("/UnblockAdmin?puk=123456&newPin=12345").Status);
            Assert.NotEqual("0", _server.Get("/UnblockAdmin?me=" + _server.Session + "&puk=999999&newPin=12345").Body);
            // the PIN stays the one in the settings, so that the TSE can be initialised from them again
            Assert.Equal("0", _server.Get("/UnblockAdmin?me=" + _server.Session + "&puk=123456&newPin=12345").Body);
        }

        [Fact]
        public void SaveDeviceSettings_StoresThem_TestNetworkPrinterPrintsTheTestPage()
        {
            var saved = _server.DeviceSettings;
            Assert.Equal(Server.DisplayQueue, (string)saved["CustomerDisplayName"]);
            Assert.Equal(Server.PrinterQueue, (string)saved["InstalledPrinters"][0]["PrinterHandle"]);
            Assert.Equal("Herzlich willkommen", _server.Sql("SELECT Value FROM settings.tbl_config WHERE Setting = 'CUSTOMER_DISPLAY_START_MESSAGE'"));
            var refused = (JObject)saved.DeepClone();
            refused["CustomerDisplayGreeting"] = "Hallo";
            Assert.Equal("", _server.Post("/SaveDeviceSettings", refused.ToString()).Body);
            Assert.Equal("Herzlich willkommen", _server.Sql("SELECT Value FROM settings.tbl_config WHERE Setting = 'CUSTOMER_DISPLAY_START_MESSAGE'"));

            Assert.Equal("\"\\\"" + Server.PrinterQueue + "\\\"\"",
                _server.Post("/TestNetworkPrinter", "{\"PrinterName\":\"" + Server.PrinterQueue + "\"}").Body);

            Server.Read(_server.PrinterFile, "Testseite / Test page");
        }

        [Fact]
        public void OpenCashDrawer_SendsTheDrawerCommandToTheReceiptPrinter()
        {
            Assert.Equal(Server.PrinterQueue, (string)_server.DeviceSettings["InstalledPrinters"][0]["PrinterHandle"]);

            Assert.Equal("true", _server.Get("/OpenCashDrawer").Body);

            Server.Read(_server.PrinterFile, "\x1b@\x1b@\x1bp\0xx");
        }

        [Fact]
        public void PrintCustomerDisplayGreeting_ShowsTheGreetingOnTheDisplay()
        {
            Assert.Equal(Server.DisplayQueue, (string)_server.DeviceSettings["CustomerDisplayName"]);

            Assert.Equal("true", _server.Get("/PrintCustomerDisplayGreeting").Body);

            Server.Read(_server.DisplayFile, "Herzlich willkommen");
        }

        [Fact]
        public void KdsViewModel_ListsOpenOrders_OrderProcessedIsRefusedWithoutKdsLicence()
        {
            var model = JArray.Parse(_server.Get("/KDSViewModel").Body)[0];
            var order = model["Orders"].Single();
            Assert.Equal("Schnitzel", (string)order["ProductName"]);
            Assert.Equal("Tisch 12", (string)order["LevelDetailName"]);

            Assert.Equal("false", _server.Post("/OrderProcessed", "{\"OrderId\":" + _server.KitchenOrderId + "}").Body);
            Assert.Single(JArray.Parse(_server.Get("/KDSViewModel").Body)[0]["Orders"]);
        }

        [Fact]
        public void RksvSettings_WithoutRksvLicence_ShowsTheLicencePage()
        {
            var page = _server.Get("/RksvSettings");

            Assert.Equal(HttpStatusCode.OK, page.Status);
            Assert.Equal(Server.View("License"), page.Body);
        }
    }
}
