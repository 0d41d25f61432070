using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using IxnoNo;
using LorsaLio.Module;
using LorsaLio.Utility;
using Newtonsoft.Json;
using Xunit;
using static IxnoNo.Wrappers.ReportContainer;

namespace PrisaLor.Tests
{
    /// <summary>
    /// The jobs of the Z report, the statistics, the ledger, the reports, the log and the exports, by HTTP against the
    /// started program, over the receipts of a made-up day stored through the LorsaLio data modules.
    /// </summary>
    [Collection("PrisaLor server")]
    public class ReportJobTests : IClassFixture<ReportJobTests.Server>
    {
        /// <summary>The made-up day: 2 March 2026</summary>
        public static readonly DateTime Day = new DateTime(2026, 3, 2);

        /// <summary>
        /// The server with Anna logged in and the receipts 1 to 3 of the day: 1 cash 10.00 (2 x Kaffee 2.50 at 19 %,
        /// Kuchen 5.00 at 7 %), 2 by card 9.50 (Pizza 8.00 at 7 %, Wasser 1.50 at 19 %), 3 the cash reversal of the Kuchen;
        /// and one returned order line.
        /// </summary>
        public class Server : PrisaLorServer
        {
            private readonly object _pullLock = new object();
            private DrawerPullModel _firstPull;

            public string Session { get; }

            public Server()
            {
                UsersModule.SaveUser(new User { Name = "Anna", Login = "anna", Password = "4711",
                    Settings = Enumerable.Repeat(true, Constants.UserSettingsArrayLength).ToList() }).Wait();
                Session = Post("/LoginUser", "{\"PotzWord\":\"4711\"}").Body.Trim('"');
                PrinterDriversModule.SavePrinterDriver(new PrinterDriver
                {
                    Name = "Bon", WinHandle = "Bondrucker", LineCharCount = 42, InitPrinterCommand = new byte[] { 27, 64 },
                    CutPaperCommand = new byte[] { 29, 86, 0 }, LineFeedCommand = new byte[] { 10 }, SetTextAlignCommand = new byte[] { 27, 97 },
                    SetPrintModeCommand = new byte[] { 27, 33 }, AlignLeft = 48, AlignCenter = 49, AlignRight = 50
                }).Wait();
                Post("/SaveSpecificConfig", "{\"Name\":\"DEFAULT_PRINTER_ID\",\"Value\":\"" + PrinterDriversModule.GetPrinterDriverByName("Bon").Result.Id + "\"}");
                Receipt("1", 10f, true, 9, Sold("Kaffee", 2, 2.5f, 19f, "Getränke"), Sold("Kuchen", 1, 5f, 7f, "Speisen"));
                Receipt("2", 9.5f, false, 12, Sold("Pizza", 1, 8f, 7f, "Speisen"), Sold("Wasser", 1, 1.5f, 19f, "Getränke"));
                var reversal = Sold("Kuchen", 1, -5f, 7f, "Speisen");
                reversal.Reversal = true;
                Receipt("3", -5f, true, 15, reversal);
                ReturnedOrderItemsModule.InsertReturnedOrderItem(new ReturnedOrderItem
                {
                    ItemIdName = "Anna_3_1", ProductName = "Kuchen", ProductCount = 1, ProductPrice = 5f, ProductTax = 7f,
                    LevelDetailName = "Tisch 3", ReversalComment = "zu trocken", ReversalUserName = "Anna", UserId = 1,
                    Date = At(15)
                }).Wait();
            }

            /// <summary>The first Z report of the day, executed once by GET /ExecutePullWithoutPrint</summary>
            public DrawerPullModel FirstPull
            {
                get
                {
                    lock (_pullLock)
                        return _firstPull ?? (_firstPull = JsonConvert.DeserializeObject<DrawerPullModel[]>(
                            Get("/ExecutePullWithoutPrint?me=" + Session).Body).Single());
                }
            }

            public static long At(int hour) => Day.AddHours(hour).ToMillisecondEpoch();

            public static SoldProduct Sold(string name, int count, float price, float tax, string category) => new SoldProduct
            {
                Name = name, Plu = name, Count = count, Price = price, Tax = tax, StaticTax = true, CategoryId = 1,
                CategoryName = category, UserId = 1, UserName = "Anna"
            };

            public static void Receipt(string number, float sum, bool cash, int hour, params SoldProduct[] items)
            {
                foreach (var item in items)
                {
                    item.ReceiptNumber = number;
                    item.PaymentOrderNumber = number + "01";
                    item.Date = At(hour);
                }
                Assert.True(ReceiptModule.InsertReceipt(new PaidOrders
                {
                    ReceiptNumber = number, PaymentOrdersNumber = number + "01", Date = At(hour), Summ = sum, MoneyGiven = sum,
                    PaymentMode = cash ? PaidOrders.PaymentModeCasch : PaidOrders.PaymentModeEcCard, Paid = true,
                    IsReversal = sum < 0, PersonnelId = 1, PersonnelName = "Anna", LevelDetailId = 3, LevelDetailText = "Tisch 3",
                    OrderMode = IxnoNo.Receipt.OrderModeTakeAway, ProductCount = items.Length
                }, items.ToList()).Result);
            }
        }

        private readonly Server _server;

        public ReportJobTests(Server server)
        {
            _server = server;
        }

        [Fact]
        public void ExecutePull_GivesTotalsPerTaxRateAndPaymentType_AndTheNextPullStartsAfterIt()
        {
            var pull = _server.FirstPull;

            Assert.Equal(1, pull.ReportNumber);
            Assert.Equal((1, 3), (pull.StartReceiptNumber, pull.EndReceiptNumber));
            Assert.Equal(new[] { (7f, 8.0), (19f, 6.5) }, pull.Entries.Select(e => (e.TaxValue, Math.Round(e.WithTaxSum, 2))));
            Assert.Equal(0.52, Math.Round(pull.Entries[0].TaxTotal, 2));
            Assert.Equal(14.5, Math.Round(pull.SumTaxed, 2));
            Assert.Equal(10.0, Math.Round(pull.CashSum, 2));
            Assert.Equal(9.5, Math.Round(pull.ElectronicCashSum, 2));
            Assert.Equal(-5.0, Math.Round(pull.CanceledSum, 2));
            Assert.Equal(-5.0, Math.Round(Convert.ToDouble(_server.Sql("SELECT TotalPriceStorno FROM storage.tbl_zpayment WHERE ReportNumber = 1")), 2));
            Assert.Equal(3, pull.ReceiptsCount);

            Server.Receipt("4", 3f, true, 30, Server.Sold("Tee", 1, 3f, 19f, "Getränke"));
            var second = JsonConvert.DeserializeObject<DrawerPullModel[]>(_server.Get("/ExecutePullWithoutPrint?me=" + _server.Session).Body).Single();

            Assert.Equal((2, 4, 4), (second.ReportNumber, second.StartReceiptNumber, second.EndReceiptNumber));
            Assert.Equal(3.0, Math.Round(second.SumTaxed, 2));
            // the statistics of the day end at midnight: the next day's receipt stays out
            var day = JsonConvert.DeserializeObject<DrawerPullModel[]>(_server.Post("/dynamicLookup?me=" + _server.Session, DayRange).Body).Single();
            Assert.Equal(3, day.EndReceiptNumber);
            // the first pull is looked up again by its receipts, and listed among the express pulls
            var lookup = JsonConvert.DeserializeObject<DrawerPullModel[]>(_server.Post("/PullLookup",
                "{\"StartReceiptNumber\":1,\"EndReceiptNumber\":3,\"PullDate\":\"\"}").Body).Single();
            Assert.Equal((1, 14.5), (lookup.ReportNumber, Math.Round(lookup.SumTaxed, 2)));
            var express = JsonConvert.DeserializeObject<ExpressPullDisplay[]>(_server.Get("/ExpressPulls").Body);
            Assert.Equal(new[] { (1, "Anna", 14.5f), (2, "Anna", 3f) }, express.Select(e => (e.ReportNumber, e.UserName, e.Sum)));
        }

        private const string DayRange = "[\"2026-03-02T00:00:00\",\"2026-03-02T23:59:59\"]";

        [Fact]
        public void DynamicLookup_GivesTheStatisticsOfTheDay()
        {
            var day = JsonConvert.DeserializeObject<DrawerPullModel[]>(_server.Post("/dynamicLookup?me=" + _server.Session, DayRange).Body).Single();

            Assert.Equal((1, 3, 3), (day.StartReceiptNumber, day.EndReceiptNumber, day.ReceiptsCount));
            Assert.Equal(14.5, Math.Round(day.SumTaxed, 2));
            Assert.Equal(new[] { ("Speisen", 8f), ("Getränke", 6.5f) }, day.CategoryEntries.Select(c => (c.CategoryName, c.CategorySum)));
            Assert.Equal(-5.0, Math.Round(day.CanceledSum, 2));
        }

        [Fact]
        public void DynamicLedgerLookup_ListsTheCashReceiptsOfTheDay()
        {
            var ledger = JsonConvert.DeserializeObject<LedgerModel[]>(_server.Post("/dynamicLedgerLookup", DayRange).Body).Single();

            Assert.Equal(new[] { (1, 10.0), (3, -5.0) }, ledger.Entries.Select(e => (e.ReceiptId, Math.Round(e.Sum, 2))).OrderBy(e => e.ReceiptId));
            Assert.Equal(5.0, Math.Round(ledger.CashInDrawer, 2));
            Assert.Equal(9.5, Math.Round(ledger.ElectronicCashSum, 2));
        }

        [Fact]
        public void FilterTopAndFlop_OrderTheProductsOfTheDayByCount()
        {
            const string filter = "{\"ReturnStartDate\":\"2026-03-02T00:00:00\",\"ReturnEndDate\":\"2026-03-02T23:59:59\",\"Count\":2}";

            var top = JsonConvert.DeserializeObject<TopReportModel[]>(_server.Post("/FilterTop?me=" + _server.Session, filter).Body).Single();
            var flop = JsonConvert.DeserializeObject<TopReportModel[]>(_server.Post("/FilterFlop?me=" + _server.Session, filter).Body).Single();

            Assert.Equal(2, top.ReportBodyRows.Length);
            Assert.Equal("Kaffee", top.ReportBodyRows[0].ProductName);
            Assert.Equal(2, flop.ReportBodyRows.Length);
            Assert.DoesNotContain(flop.ReportBodyRows, r => r.ProductName == "Kaffee");
        }

        [Fact]
        public void ReturnsDateLookup_ListsTheReturnedLineWithItsReason()
        {
            // the data module stamps a return with the time it is booked
            string Range(DateTime day) => "{\"ReturnStartDate\":\"" + day.ToString("s") + "\",\"ReturnEndDate\":\"" + day.AddDays(1).AddSeconds(-1).ToString("s") + "\"}";

            Assert.Equal(HttpStatusCode.BadRequest, _server.Post("/returnsDateLookup", Range(DateTime.Today)).Status);
            var answer = _server.Post("/returnsDateLookup?me=" + _server.Session, Range(DateTime.Today));

            Assert.Equal(HttpStatusCode.OK, answer.Status);
            Assert.Contains("\"ReversalComment\":\"zu trocken\"", answer.Body);
            Assert.DoesNotContain("zu trocken", _server.Post("/returnsDateLookup?me=" + _server.Session, Range(DateTime.Today.AddDays(1))).Body);
        }

        [Fact]
        public void ReceiptDateLookup_GivesTheSoldProductsOfTheDay()
        {
            Assert.Equal("true", _server.Post("/ReceiptDateLookup", "{\"ReturnStartDate\":\"2026-03-02T00:00:00\",\"ReturnEndDate\":\"2026-03-02T23:59:59\"}").Body);

            var report = JsonConvert.DeserializeObject<PrisaLor.Model.ReceiptReportModel[]>(_server.Get("/ReceiptResponseData").Body).Single();
            Assert.Equal(2, report.Entries.Single(e => e.ProductName == "Kaffee").ProductCount);
            Assert.Equal(14.5f, report.UserEntries.Single().UserSum);
        }

        [Fact]
        public void DownloadFiscalReport_WritesTheDsfinvkFilesOfTheClosedDay()
        {
            Assert.Equal(1, _server.FirstPull.ReportNumber);

            Assert.EndsWith("DSFINVK.zip\"", _server.Post("/DownloadFiscalReport", "").Body);

            Assert.Contains("lines.csv", _server.Get("/user/downloads/DSFINVK.zip").Body);
            var folder = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "BlitzKasseDownloads");
            var lines = System.IO.File.ReadAllText(System.IO.Path.Combine(folder, "DSFINVK-Export", "lines.csv"));
            Assert.Contains("Kaffee", lines);
            Assert.Contains("Pizza", lines);
            Assert.Contains("2026-03-02", System.IO.File.ReadAllText(System.IO.Path.Combine(folder, "DSFINVK-Export", "transactions.csv")));
        }

        [Fact]
        public void PullPrintPreviewAndStatisticPreview_RenderTheReceiptsForTheDefaultPrinter()
        {
            Assert.Equal(1, _server.FirstPull.ReportNumber);

            var pull = JsonConvert.DeserializeObject<PrisaLor.Containers.PrintRequest>(_server.Post("/GetPullPrintPreview", "{\"ReportNumber\":1}").Body);
            Assert.Equal(HttpStatusCode.BadRequest, _server.Post("/dynamicLookupPreview", DayRange).Status);
            var statistic = JsonConvert.DeserializeObject<PrisaLor.Containers.PrintRequest>(_server.Post("/dynamicLookupPreview?me=" + _server.Session, DayRange).Body);

            Assert.Equal("Bondrucker", pull.PrinterName);
            Assert.Contains("Z-BERICHT Nr. 1", Text(pull.Payload));
            Assert.Equal("Bondrucker", statistic.PrinterName);
            Assert.Contains("14.50", Text(statistic.Payload).Replace(',', '.'));
        }

        [Fact]
        public void ExecutePullAndPrintPullReceipt_SendTheZReportToTheDeviceListenerOfTheCaller()
        {
            Assert.Equal(1, _server.FirstPull.ReportNumber);

            var printed = Printed(2, () =>
            {
                // no new receipts: the execution prints the last Z report again
                Assert.Contains("\"ReportNumber\":", _server.Get("/ExecutePull?me=" + _server.Session).Body);
                Assert.Equal("true", _server.Post("/PrintPullReceipt", "{\"ReportNumber\":1}").Body);
            });

            Assert.All(printed, p => Assert.Equal(("/print", "Bondrucker"), (p.Path, p.Request.PrinterName)));
            Assert.Contains("Z-BERICHT Nr. 1", Text(printed[1].Request.Payload));
        }

        /// <summary>What the calls send to the device listener's port 8005 on this machine (count requests)</summary>
        public static List<(string Path, PrisaLor.Containers.PrintRequest Request)> Printed(int count, Action calls)
        {
            var printed = new List<(string Path, PrisaLor.Containers.PrintRequest Request)>();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add("http://127.0.0.1:8005/");
                listener.Start();
                var receiving = System.Threading.Tasks.Task.Run(() =>
                {
                    for (var i = 0; i < count; i++)
                    {
                        var context = listener.GetContext();
                        using (var reader = new System.IO.StreamReader(context.Request.InputStream))
                            printed.Add((context.Request.Url.AbsolutePath, JsonConvert.DeserializeObject<PrisaLor.Containers.PrintRequest>(reader.ReadToEnd())));
                        context.Response.Close();
                    }
                });
                calls();
                Assert.True(receiving.Wait(10000));
            }
            return printed;
        }

        [Fact]
        public void ExportLedger_ZipsTheDatevCashLedgerOfThePull()
        {
            var link = _server.Post("/ExportLedger", "{\"ReportNumber\":1,\"StartReceiptNumber\":1,\"EndReceiptNumber\":3}").Body;

            Assert.Equal("user/downloads/ZBerichtNo1.zip", link);
            var zip = _server.Get("/" + link);
            Assert.Equal(HttpStatusCode.OK, zip.Status);
            Assert.Contains("document.xml", zip.Body);
        }

        public static string Text(byte[] bytes) => new string(bytes.Select(b => (char)b).ToArray());

        [Fact]
        public void ExportInvoices_DatevExport_IsRefusedByTheLicenseServer()
        {
            var answer = _server.Post("/ExportInvoices", "{\"ReportNumber\":1,\"StartReceiptNumber\":1,\"EndReceiptNumber\":3}");

            Assert.Equal("", answer.Body);
            lock (_server.LicenseServerRequests)
                Assert.Contains(_server.LicenseServerRequests, line => line.Contains("checkDatevLicense"));
        }

        [Fact]
        public void DownloadLogfile_ShowsTheLoginOfTodayWithItsTime()
        {
            var page = _server.Get("/DownloadLogfile").Body;
            var link = System.Text.RegularExpressions.Regex.Match(page, "href=\"(/user/downloads/[^\"]+)\"").Groups[1].Value;

            var log = _server.Get(link);
            Assert.Equal(HttpStatusCode.OK, log.Status);
            var login = log.Body.Split('\n').First(l => l.Contains("LOGIN"));
            Assert.Contains(DateTime.Now.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture), login);
        }
    }

    /// <summary>
    /// The X (user) report over a second server with the same day and no Z report yet.
    /// </summary>
    [Collection("PrisaLor server")]
    public class UserReportTests : IClassFixture<ReportJobTests.Server>
    {
        private readonly ReportJobTests.Server _server;

        public UserReportTests(ReportJobTests.Server server)
        {
            _server = server;
        }

        [Fact]
        public void PrintUserReport_PrintsTheWaitersSalesSinceTheLastZReport()
        {
            var printed = ReportJobTests.Printed(1, () => _server.Get("/PrintUserReport?me=" + _server.Session));

            var text = ReportJobTests.Text(printed.Single().Request.Payload);
            Assert.Contains("BEDIENERBERICHT (X)", text);
            Assert.Contains("Anna", text);
            Assert.Contains("14.50", text.Replace(',', '.'));
        }
    }
}
