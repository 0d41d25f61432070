using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using IxnoNo;
using LorsaLio.Module;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace PrisaLor.Tests
{
    /// <summary>
    /// Order taking at tables, the self-order terminal, the live display and the table limits, by HTTP against the
    /// started server; kitchen prints go through the started device listener (fixed port 8005) to the receipt-printer
    /// stand-in behind a CUPS raw queue.
    /// </summary>
    [Collection("PrisaLor server")]
    public class OrderJobTests : IClassFixture<OrderJobTests.Server>
    {
        /// <summary>
        /// The server with its master data made by the data modules: a waiter, a tax, a kitchen category with its
        /// printer, two dishes, a level with one table.
        /// </summary>
        public class Server : PrisaLorServer
        {
            public const string Queue = "kasse_kitchen_test";

            public Server()
            {
                UsersModule.SaveUser(new User { Name = "Kellner", Login = "kellner", Password = "2222",
                    Settings = Enumerable.Repeat(true, Constants.UserSettingsArrayLength).ToList() }).Wait();
                TaxesModule.SaveTax(new Tax { Name = "MwSt 19", Description = "19 %", TaxValue = 19 }).Wait();
                CategoriesModule.SaveCategory(new Category { Name = "Küche", Color = "#fff", Mode = Category.CategoryFoodsMode }).Wait();
                var category = CategoriesModule.GetLastCreatedCategory().Result.Id;
                foreach (var (name, price) in new[] { ("Schnitzel", 12.5f), ("Salat", 6.9f) })
                    ProductsModule.SaveProduct(new Product { Name = name, KitchenName = name, Plu = name.Substring(0, 3), Price = price,
                        HappyHourPrice = price - 1, TaxId = 1, Tax = 19, CategoryId = category, ProductColor = "#fff" }).Wait();
                PrinterDriversModule.SavePrinterDriver(KitchenPrinter()).Wait();
                PrintersInCategoryModule.SavePrintersInCategory(new PrintersInCategory { CategoryId = category,
                    PrinterId = PrinterDriversModule.GetAllPrinterDrivers().Result.Single().Id }).Wait();
                LevelsModule.InsertLevel(new Level { Name = "Terrasse", Color = "#fff", Users = new[] { 1, 2, 3 } }).Wait();
                foreach (var table in new[] { "Tisch 1", "Tisch 2" })
                    LevelsDetailModule.SaveLevelDetail(new LevelDetail { Name = table, LevelId = 1, ColorString = "#fff", Users = new[] { 1, 2, 3 } }).Wait();
                var terminalPort = FreePort();
                _terminal = StartTerminal(terminalPort, 5000);
                foreach (var (name, value) in new[] { ("DEFAULT_PRINTER_ID", "1"), ("ZVT_EMBEDDED_TERMINAL", "True"), ("ZVT_IP_ADDRESS", "127.0.0.1"), ("ZVT_NETWORK_PORT", terminalPort.ToString()) })
                    SettingsParameterModule.SaveSettingsParameter(new SettingsParameter(name, value)).Wait();
                StopServer();
                StartServer();
            }

            /// <summary>The ZVT card-terminal stand-in (TLS, payments up to 50,00 EUR).</summary>
            private readonly Process _terminal;

            public override void Dispose()
            {
                Stop(_terminal);
                base.Dispose();
            }

            /// <summary>The kitchen printer: the CUPS queue, with the standard ESC/POS commands.</summary>
            private static PrinterDriver KitchenPrinter() => new PrinterDriver { Name = "Küchendrucker", WinHandle = Queue, LineCharCount = 42 };

            /// <summary>
            /// The receipt-printer stand-in behind the CUPS queue and the device listener on :8005; disposing stops them.
            /// </summary>
            public Devices StartDevices() => new Devices();

            public sealed class Devices : IDisposable
            {
                private readonly string _output = Path.Combine(Path.GetTempPath(), "kitchen-" + Guid.NewGuid().ToString("N"));
                private readonly Process _printer;
                private readonly Process _listener;

                public Devices()
                {
                    var port = FreePort();
                    _printer = Start("mono", Exe(Path.Combine("stubs", "ReceiptPrinter"), "ReceiptPrinter.exe") + " " + port + " " + _output, null);
                    var script = Path.Combine(Path.GetDirectoryName(Exe(Path.Combine("stubs", "ReceiptPrinter"), "x")), "..", "..", "..", "cups-queue.sh");
                    using (var queue = Process.Start(new ProcessStartInfo("sh", script + " " + Queue + " " + port) { UseShellExecute = false }))
                        queue.WaitForExit(60000);
                    Process.Start("lpadmin", "-d " + Queue).WaitForExit(10000);
                    _listener = Start("mono", Exe("PosDeviceListener", "PosDeviceListener.exe"), null);
                    WaitFor(() => new System.Net.Sockets.TcpClient("127.0.0.1", 8005).Dispose(), () => null);
                }

                /// <summary>What the printer got, waiting until it holds the text.</summary>
                public string Printed(string text)
                {
                    var printed = "";
                    for (var i = 0; i < 100 && !printed.Contains(text); i++, Thread.Sleep(200))
                        printed = File.Exists(_output) ? Encoding.GetEncoding("ISO-8859-1").GetString(File.ReadAllBytes(_output)) : "";
                    return printed;
                }

                public void Dispose()
                {
                    Stop(_listener);
                    Stop(_printer);
                    Process.Start("lpadmin", "-x " + Queue).WaitForExit(10000);
                    File.Delete(_output);
                }
            }

            public JToken Json(string path, object body = null)
            {
                var answer = body == null ? Get(path) : Post(path, body as string ?? JsonConvert.SerializeObject(body));
                Assert.True(answer.Status == HttpStatusCode.OK, path + ": " + answer.Status + " " + answer.Body);
                return JToken.Parse(answer.Body);
            }

            /// <summary>A waiter's session at the table "Tisch 1" (or "Tisch 2").</summary>
            public string WaiterAtTable(int table = 0)
            {
                var session = Post("/LoginPlebUser", "{\"PotzWord\":\"2222\"}").Body.Trim('"');
                var level = Json("/GetLevelsAndDetails")[0];
                Assert.Equal("true", Post("/SelectLevel?me=" + session, level.ToString()).Body);
                Assert.Equal("true", Post("/SelectLevelDetail?me=" + session, level["LevelDetails"][table].ToString()).Body);
                return session;
            }

            public JToken Select(string session, string product, int count = 1) =>
                Json("/SelectProduct?me=" + session, new { Payload = ProductsModule.GetAllProducts().Result.Single(p => p.Name == product), Supplement = "", Count = count });
        }

        private readonly Server _server;

        public OrderJobTests(Server server)
        {
            _server = server;
            Constants.MySqlConnection = server.Connection;
        }

        [Fact]
        public void Waiter_OrdersAtTableAndSendsToKitchen_PrintReachesPrinterOnlyThroughListener()
        {
            var session = _server.WaiterAtTable();
            var schnitzel = _server.Select(session, "Schnitzel");
            _server.Select(session, "Salat");
            schnitzel["ProductCount"] = 3;
            Assert.Equal("", _server.Post("/SaveCompositeOrder", schnitzel.ToString()).Body);
            Assert.Equal(3, (int)_server.Json("/SaveCompositeOrder?me=" + session, schnitzel.ToString())["ProductCount"]);
            Assert.Equal(2, _server.Json("/GetCompositeOrderItems?me=" + session).Count());

            Assert.Equal("true", _server.Post("/BalanceReceipts?me=" + session, "").Body);
            PrisaLorServer.WaitFor(() => Assert.Contains("Druck an 127.0.0.1 fehlgeschlagen", _server.Output), () => null);
            Assert.All(_server.Json("/GetCompositeOrderItems?me=" + session), item => Assert.True((bool)item["IsSaldo"]));

            using (var devices = _server.StartDevices())
            {
                _server.Select(session, "Schnitzel", 2);
                Assert.Equal("true", _server.Post("/BalanceReceipts?me=" + session, "").Body);

                var printed = devices.Printed("Schnitzel");
                Assert.Contains("Tisch 1", printed);
                Assert.Contains("Schnitzel", printed);
                Assert.DoesNotContain("Salat", printed);

                var salat = _server.Json("/GetCompositeOrderItems?me=" + session).Single(item => (string)item["ProductName"] == "Salat");
                var cancellation = new ReturnedOrderItem
                    { ItemIdName = (string)salat["ItemIdName"], ProductName = "Salat", ProductCount = 1, ReversalComment = "falsch bestellt" };
                Assert.Equal(HttpStatusCode.BadRequest, _server.Post("/InsertCancellation", JsonConvert.SerializeObject(cancellation)).Status);
                Assert.True((bool)_server.Json("/InsertCancellation?me=" + session, cancellation));

                Assert.Contains("*** STORNO ***", devices.Printed("STORNO"));
                Assert.DoesNotContain(_server.Json("/GetCompositeOrderItems?me=" + session), item => (string)item["ProductName"] == "Salat");
                Assert.Equal("falsch bestellt", _server.Sql("SELECT tpReversalComment FROM storage.tbl_returned_order_items"));
            }
        }

        [Fact]
        public void Terminal_OrderChangedAndConfirmedIsPrinted_AnotherOrderCleared()
        {
            var products = ProductsModule.GetAllProducts().Result;
            var session = (string)_server.Json("/LoginTerminal", "");
            var schnitzel = _server.Json($"/selectProductWebOrder?me={session}&qnt=2", products[0])[0];
            var salat = _server.Json($"/selectProductWebOrder?me={session}&qnt=1", products[1])[0];
            schnitzel["ProductCount"] = 3;
            Assert.True((bool)_server.Json("/changeWebOrder?me=" + session, schnitzel.ToString()));
            Assert.True((bool)_server.Json("/deleteWebOrder?me=" + session, salat.ToString()));

            string next;
            using (var devices = _server.StartDevices())
            {
                next = _server.Post("/confirmWebOrder?me=" + session, "").Body;
                var printed = devices.Printed("SUMME");
                Assert.Contains("BESTELLUNG\n" + session, printed);
                Assert.Contains("3 x Schnitzel", printed);
                Assert.DoesNotContain("Salat", printed);
            }
            Assert.NotEqual(session, next);
            var confirmed = _server.Json("/GetAllCompositeOrders").Where(item => (string)item["TableName"] == "TS" + session).ToList();
            Assert.Equal(3, (int)confirmed.Single()["ProductCount"]);

            var other = (string)_server.Json("/LoginTerminal", "");
            _server.Json($"/selectProductWebOrder?me={other}&qnt=1", products[1]);
            Assert.True((bool)_server.Json("/clearWebOrders?me=" + other, ""));
            Assert.DoesNotContain(_server.Json("/GetAllCompositeOrders"), item => (string)item["TableName"] == "TS" + other);
        }

        [Fact]
        public void Terminal_EcPaymentThroughListener_StoresReceiptOrRefusesAboveTerminalLimit()
        {
            var schnitzel = ProductsModule.GetAllProducts().Result[0];
            var sahne = _server.Json("/SaveAddition?me=" + _server.Post("/LoginPlebUser", "{\"PotzWord\":\"2222\"}").Body.Trim('"'), new { Name = "Sahne", Price1 = 0.5 }).Single(x => (string)x["Name"] == "Sahne");
            var paid = (string)_server.Json("/LoginTerminal", "");
            _server.Json($"/selectProductWebOrder?me={paid}&qnt=1&add={sahne["Id"]};", schnitzel);
            var refused = (string)_server.Json("/LoginTerminal", "");
            _server.Json($"/selectProductWebOrder?me={refused}&qnt=5", schnitzel);

            using (var devices = _server.StartDevices())
            {
                var answer = _server.Post("/confirmWebEcPayment?me=" + paid, "");
                Assert.True(answer.Status == HttpStatusCode.OK, answer.Body);
                Assert.NotEqual(paid, answer.Body);
                Assert.Contains("Zahlung erfolgt", devices.Printed("Zahlung erfolgt"));
                Assert.Contains("Sahne;", devices.Printed("Sahne;"));
                Assert.Equal(HttpStatusCode.BadRequest, _server.Post("/confirmWebEcPayment?me=" + refused, "").Status);
            }
            Assert.Equal(1L, Convert.ToInt64(_server.Sql("SELECT COUNT(*) FROM storage.tbl_paymentreceipts")));
            Assert.Equal("EC CARD", _server.Sql("SELECT PaymentMode FROM storage.tbl_paymentreceipts"));
            Assert.Equal("Sahne;", _server.Sql("SELECT productAdditions FROM storage.tbl_paymentproducts"));
        }

        [Fact]
        public void NewOrderAndBroadcast_ReachTheConnectedLevelDetailsDisplay()
        {
            var session = _server.WaiterAtTable(1);
            _server.Select(session, "Salat");
            var request = (HttpWebRequest)WebRequest.Create($"http://127.0.0.1:{_server.Port}/signalr/events?hub=LevelDetail");
            request.ReadWriteTimeout = 20000;
            using (var response = request.GetResponse())
            using (var display = new StreamReader(response.GetResponseStream()))
            {
                var seen = new StringBuilder();
                string Next()
                {
                    for (var i = 0; i < 20; i++)
                    {
                        var line = display.ReadLine();
                        seen.AppendLine(line);
                        if (line != null && line.StartsWith("data:")) return line;
                    }
                    throw new InvalidOperationException("no call: " + seen);
                }
                Assert.Equal(": verbunden", display.ReadLine());

                Assert.Equal("true", _server.Post("/NewOrder?me=" + session, "{\"ProductName\":\"Schnitzel\",\"TableName\":\"Tisch 1\"}").Body);
                var added = JObject.Parse(Next().Substring(5));
                Assert.Equal("AddOrder", (string)added["method"]);
                Assert.Equal("Schnitzel", (string)added["args"][0]["ProductName"]);

                _server.Get("/BroadcastOrdersChanged");
                var refresh = JObject.Parse(Next().Substring(5));
                Assert.Equal("Refresh", (string)refresh["method"]);
                Assert.Contains(refresh["args"][0], table => (string)table["Name"] == "Tisch 2" && (float)table["UnpaidDetail"] > 0);
            }
            Assert.Equal(HttpStatusCode.BadRequest, _server.Post("/NewOrder?me=unbekannt", "{}").Status);
        }
    }

    /// <summary>
    /// The rules under the order jobs, on a server of the edition GastroS with a happy hour today and 26 tables.
    /// </summary>
    [Collection("PrisaLor server")]
    public class OrderRuleTests : IClassFixture<OrderRuleTests.RuleServer>
    {
        public class RuleServer : OrderJobTests.Server
        {
            public RuleServer()
            {
                StopServer();
                Constants.MySqlConnection = Connection;
                SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("SOFTWARE_EDITION", "GastroS")).Wait();
                SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("USE_HAPPY_HOUR", "true")).Wait();
                // IsNowProductHappyHour excludes both bounds: -0:01 to 24:00 on every weekday holds at any time of the run
                for (var weekDay = 1; weekDay <= 7; weekDay++)
                    HappyHoursModule.SaveHappyHour(new HappyHour { CategoryId = 1, WeekDayNumber = weekDay, StartMinute = -1, EndHour = 24, Discount = 20 }).Wait();
                LevelsModule.InsertLevel(new Level { Name = "Saal", Color = "#fff", Users = new[] { 1 } }).Wait();
                for (var i = 3; i <= 26; i++)
                    LevelsDetailModule.SaveLevelDetail(new LevelDetail { Name = "Saal " + i, LevelId = 2, ColorString = "#fff", Users = new[] { 1 } }).Wait();
                StartServer();
            }
        }

        private readonly RuleServer _server;

        public OrderRuleTests(RuleServer server)
        {
            _server = server;
            Constants.MySqlConnection = server.Connection;
        }

        [Fact]
        public void SaveLevelDetail_GastroS_RefusesLevelOneAndTablesPastTwentySix()
        {
            string Table(int level, string name) => JsonConvert.SerializeObject(new LevelDetail { Name = name, LevelId = level, ColorString = "#fff", Users = new[] { 1 } });
            var save = "/SaveLevelDetail?me=" + _server.Post("/LoginPlebUser", "{\"PotzWord\":\"2222\"}").Body.Trim('"');

            Assert.Equal(26, _server.Json(save, Table(1, "Terrasse 2")).Count());
            Assert.Equal(27, _server.Json(save, Table(2, "Saal 27")).Count());
            Assert.Equal(27, _server.Json(save, Table(2, "Saal 28")).Count());
            Assert.Equal(27L, Convert.ToInt64(_server.Sql("SELECT COUNT(*) FROM settings.tbl_level_details")));
        }

        [Fact]
        public void SelectProduct_InHappyHour_TakesTheHigherOfHappyHourPriceAndDiscount()
        {
            var item = _server.Select(_server.WaiterAtTable(), "Schnitzel");

            Assert.True((bool)item["IsHappyHour"]);
            Assert.Equal(11.5f, (float)item["ProductPrice"]);
            Assert.Equal(0f, (float)item["MaxProductDiscount"]);
        }

        [Fact]
        public void FlattenOrdersQuantity_SplitsALineIntoSingleLines()
        {
            var session = _server.WaiterAtTable();
            var salat = _server.Select(session, "Salat", 3);

            Assert.Equal("true", _server.Post("/FlattenOrdersQuantity?me=" + session, "[" + salat + "]").Body);

            var lines = _server.Json("/GetCompositeOrderItems?me=" + session).Where(item => (string)item["ProductName"] == "Salat").ToList();
            Assert.Equal(3, lines.Count);
            Assert.All(lines, line => Assert.Equal(1, (int)line["ProductCount"]));
        }

        [Fact]
        public void BulkInsertCancellations_ClearsTheTableAndKeepsTheReturns()
        {
            var session = _server.WaiterAtTable(1);
            var lines = new[] { _server.Select(session, "Salat"), _server.Select(session, "Schnitzel") };

            Assert.Equal("true", _server.Post("/BulkInsertCancellations?me=" + session, JsonConvert.SerializeObject(lines.Select(line =>
                new ReturnedOrderItem { ItemIdName = (string)line["ItemIdName"], ProductName = (string)line["ProductName"], IsInstantReversal = true }))).Body);

            Assert.Empty(_server.Json("/GetCompositeOrderItems?me=" + session));
            Assert.True(Convert.ToInt64(_server.Sql("SELECT COUNT(*) FROM storage.tbl_returned_order_items WHERE tpIsInstantReversal = 1")) >= 2);
        }
    }
}
