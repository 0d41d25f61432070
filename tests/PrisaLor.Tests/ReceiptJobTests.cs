using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using IxnoNo;
using LorsaLio.Module;
using LorsaLio.Utility;
using PrisaLor.ApplicationModule.Fiscalisation;
using PrisaLor.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace PrisaLor.Tests
{
    /// <summary>
    /// Paying, signing, looking up, reprinting and returning receipts by HTTP against the started server, its MariaDB
    /// and the started device listener (fixed port 8005: run inside "unshare -n") with its TSE stand-in.
    /// </summary>
    [Collection("PrisaLor server")]
    public class ReceiptJobTests : IClassFixture<ReceiptJobTests.Server>
    {
        /// <summary>
        /// Master data made by the program's own data code, the server restarted to load its config, the device listener
        /// started with an "lp" that writes the print jobs to a file, a waiter logged in at table 3 and the TSE set up
        /// through the server's own /FirstRunTse.
        /// </summary>
        public class Server : PrisaLorServer
        {

            public string Session { get; }
            public Product Cola { get; }
            public Product Soup { get; }

            public Server()
            {
                try
                {
                    TaxesModule.SaveTax(new Tax { Name = "MwSt voll", Description = "8400", TaxValue = 19f, Country = 49 }).Wait();
                    TaxesModule.SaveTax(new Tax { Name = "MwSt ermäßigt", Description = "8300", TaxValue = 7f, Country = 49 }).Wait();
                    CategoriesModule.SaveCategory(new Category { Name = "Karte", Color = "#FFFFFF", Mode = 1, SortId = 1 }).Wait();
                    var category = CategoriesModule.GetCategoryByName("Karte").Result;
                    ProductsModule.SaveProduct(new Product { Name = "Cola", Plu = "11", CategoryId = category.Id, Price = 3.5f, Tax = 19f, TaxId = 1, StaticTax = true, ProductColor = "#FFFFFF" }).Wait();
                    ProductsModule.SaveProduct(new Product { Name = "Suppe", Plu = "12", CategoryId = category.Id, Price = 5.2f, Tax = 7f, TaxId = 2, StaticTax = true, ProductColor = "#FFFFFF" }).Wait();
                    Cola = ProductsModule.GetAllProducts().Result.Single(p => p.Name == "Cola");
                    Soup = ProductsModule.GetAllProducts().Result.Single(p => p.Name == "Suppe");
                    PrinterDriversModule.SavePrinterDriver(new PrinterDriver
                    {
                        Name = "Bon", WinHandle = "kasse_bon", IpAdress = "127.0.0.1", Port = 9100, LineCharCount = 42,
                        InitPrinterCommand = new byte[] { 27, 64 }, CutPaperCommand = new byte[] { 27, 105 }, LineFeedCommand = new byte[] { 10 },
                        OpenCashDrawerCommand = new byte[] { 27, 112, 0, 120, 120 }, SetTextAlignCommand = new byte[] { 27, 97 },
                        SetPrintModeCommand = new byte[] { 27, 33 }, SetCharsetCommand = new byte[] { 27, 116 },
                        SetLineSpacingCommand = new byte[] { 27, 51 }, SetDefaultLineSpacingCommand = new byte[] { 27, 50 },
                        PrintNvImageCommand = new byte[] { 28, 112, 1 }, AlignLeft = 48, AlignCenter = 49, AlignRight = 50
                    }).Wait();
                    var printer = PrinterDriversModule.GetPrinterDriverByName("Bon").Result;
                    SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("DEFAULT_PRINTER_ID", printer.Id.ToString())).Wait();
                    UsersModule.SaveUser(new User { Name = "Anna", Login = "anna", Password = "4711",
                        Settings = Enumerable.Repeat(true, Constants.UserSettingsArrayLength).ToList() }).Wait();
                    StopServer();
                    StartServer();

                    StartListener();
                    Session = Post("/LoginPlebUser", "{\"PotzWord\":\"4711\"}").Body.Trim('"');
                    Post("/SelectLevel?me=" + Session, "{\"Id\":1,\"Name\":\"Saal\"}");
                    Post("/SelectLevelDetail?me=" + Session, "{\"Id\":3,\"LevelId\":1,\"Name\":\"Tisch 3\"}");
                    var tse = Path.Combine(Bin, "tse");
                    Directory.CreateDirectory(tse);
                    var firstRun = Post("/FirstRunTse?me=" + Session, JsonConvert.SerializeObject(new
                    {
                        AdminPin = "12345"u8.ToArray(), AdminPuk = "123456"u8.ToArray(), TimeAdminPin = "11111"u8.ToArray(),
                        TimeAdminPuk = "111111"u8.ToArray(), DevicePath = tse, ClientId = "REG1"
                    }));
                    Assert.True(firstRun.Status == HttpStatusCode.OK, firstRun.Body);
                }
                catch (Exception)
                {
                    Dispose();
                    throw;
                }
            }
        }

        private readonly Server _server;

        public ReceiptJobTests(Server server)
        {
            _server = server;
        }

        private SoldProduct Line(Product product, int count) => new SoldProduct
        {
            ProductId = product.Id, Name = product.Name, Plu = product.Plu, Count = count, Price = product.Price, Tax = product.Tax,
            StaticTax = true, CategoryId = product.CategoryId, CategoryName = "Karte", UserName = "Anna", Additions = string.Empty,
            Date = DateTime.Now.ToMillisecondEpoch()
        };

        /// <summary>Pays two lines (2 Cola at 19 %, 1 soup at 7 %) the way the till sends them to /ExecuteReceipt.</summary>
        private JObject Pay(string paymentMode) => JObject.Parse(Send("/ExecuteReceipt", paymentMode));

        private string Send(string route, string paymentMode)
        {
            Thread.Sleep(5);
            var paymentOrdersNumber = DateTime.Now.ToMillisecondEpoch().ToString();
            var lines = new List<SoldProduct> { Line(_server.Cola, 2), Line(_server.Soup, 1) };
            lines.ForEach(line => line.PaymentOrderNumber = paymentOrdersNumber);
            var wrapper = new
            {
                Order = new PaidOrders
                {
                    PaymentMode = paymentMode, OrderMode = 1, Paid = true, PersonnelName = "Anna", LevelDetailId = 3,
                    LevelDetailText = "Tisch 3", PaymentOrdersNumber = paymentOrdersNumber,
                    Summ = 12.2f, MoneyGiven = 20f, ProductCount = 3
                },
                OrderProducts = lines,
                OrderPrecursors = new object[0]
            };
            var answer = _server.Post(route + "?me=" + _server.Session, JsonConvert.SerializeObject(wrapper));
            Assert.True(answer.Status == HttpStatusCode.OK, answer.Status + " " + answer.Body);
            return answer.Body;
        }

        [Fact]
        public void ExecuteReceipt_Cash_IsSignedByTheTseStoredWithTaxLinesAndPrinted()
        {
            var receipt = Pay(PaidOrders.PaymentModeCasch);
            var number = (string)receipt["ReceiptNumber"];

            var stored = PaymentModule.GetPaidOrdersByBonNumber(number).Result;
            Assert.Equal(12.2f, stored.Summ, 2);
            Assert.Equal("REG1", stored.SecureElementClient);
            Assert.Equal(64, stored.SecureElementSerial.Length);
            Assert.True(stored.SecureElementCounter > 0 && stored.SecureElementSequence > 0);
            Assert.Equal("Beleg^0.00_0.00_0.00_0.00_0.00^Cash", (string)receipt["TransactionData"]);
            Assert.StartsWith("V0;REG1;Kassenbeleg-V1;Beleg^7.00_5.20_0.00_0.00_0.00^12.20:Bar;" + stored.SecureElementSequence + ";"
                              + stored.SecureElementCounter + ";", stored.ReceiptsSignature);
            var full = ReceiptModule.GetReceiptFromPaidOrders(stored).Result;
            Assert.Equal(2, full.ReceiptItems.Count);
            Assert.Equal(7.0f, full.TaxProducts.Single(t => t.TaxValue == 19f).TotalBrutto, 2);
            Assert.Equal(5.2f, full.TaxProducts.Single(t => t.TaxValue == 7f).TotalBrutto, 2);
            Assert.Contains(number, _server.Printed(number));
        }

        [Fact]
        public void ExecuteReceipt_Card_IsSignedAsCashless()
        {
            var ecr = _server.Post("/StoreEcrPayment", "{\"Success\":true,\"PrintableBlob\":\"Kartenzahlung\\nBetrag: EUR 12,20\"}");
            Assert.Equal("true", ecr.Body);

            var receipt = Pay(PaidOrders.PaymentModeEcCard);

            var stored = PaymentModule.GetPaidOrdersByBonNumber((string)receipt["ReceiptNumber"]).Result;
            Assert.Equal(PaidOrders.PaymentModeEcCard, stored.PaymentMode);
            Assert.EndsWith("^EC CARD", (string)receipt["TransactionData"]);
            Assert.Contains("^12.20:Unbar;", stored.ReceiptsSignature);
        }

        [Fact]
        public void ExecuteReceipt_TseUnreachable_IsNotStored()
        {
            var before = PaymentModule.GetPaidOrdersCount().Result;
            _server.StopListener();
            try
            {
                var receipt = Pay(PaidOrders.PaymentModeCasch);
                Assert.Equal("TSE ConnectionFailed", (string)receipt["ReceiptsSignature"]);
                Assert.Equal(before, PaymentModule.GetPaidOrdersCount().Result);
            }
            finally
            {
                _server.StartListener();
            }
        }

        [Fact]
        public void ExecuteRemoteReceipt_IsSignedStoredAndPrinted_NotStoredWhileTheTseIsUnreachable()
        {
            var printedBefore = _server.Printed().Length;

            Assert.Equal("false", Send("/ExecuteRemoteReceipt", PaidOrders.PaymentModeCasch));

            var stored = PaymentModule.GetLastPaidOrders().Result;
            Assert.Equal(12.2f, stored.Summ, 2);
            Assert.Equal("REG1", stored.SecureElementClient);
            Assert.False(string.IsNullOrEmpty(stored.ReceiptsSignature));
            Assert.Contains(stored.ReceiptNumber, _server.Printed(stored.ReceiptNumber, printedBefore));

            _server.StopListener();
            try
            {
                Assert.Contains("TSE ConnectionFailed", Send("/ExecuteRemoteReceipt", PaidOrders.PaymentModeCasch));
                Assert.Equal(stored.ReceiptNumber, PaymentModule.GetLastPaidOrders().Result.ReceiptNumber);
            }
            finally
            {
                _server.StartListener();
            }
        }

        [Fact]
        public void Lookup_ByNumberAndInTheList_AndReprint()
        {
            var number = (string)Pay(PaidOrders.PaymentModeCasch)["ReceiptNumber"];

            var byNumber = JArray.Parse(_server.Get("/Receipt?receiptNumber=" + number).Body);
            Assert.Equal(12.2f, (float)byNumber.Single()["Summ"], 2);
            Assert.Contains(JArray.Parse(_server.Get("/getLookupReceipts?page=1").Body), r => (string)r["ReceiptNumber"] == number);
            Assert.Contains(JArray.Parse(_server.Get("/getLookupReceiptsRange?search=" + number).Body), r => (string)r["ReceiptNumber"] == number);
            Assert.Equal(number, _server.Get("/lastReceiptId").Body);
            Assert.Equal(2, JArray.Parse(_server.Post("/receiptProducts", number).Body).Count);

            var printedBefore = _server.Printed().Length;
            Assert.Equal("true", _server.Post("/reprintReceipt", number).Body);
            Assert.Contains(number, _server.Printed(number, printedBefore));
        }

        [Fact]
        public void FormalInvoice_ShowsTheReceiptWithItsTaxes()
        {
            var number = (string)Pay(PaidOrders.PaymentModeCasch)["ReceiptNumber"];

            var page = _server.Get("/FormalReceipt?me=" + number);
            Assert.Equal(HttpStatusCode.OK, page.Status);
            Assert.Contains("/GetFormalReceipt?rnr=" + number, page.Body);
            var invoice = JArray.Parse(_server.Get("/GetFormalReceipt?rnr=" + number).Body).Single();
            Assert.Equal("12.20", (string)invoice["ReceiptSum"]);
            Assert.Equal(new[] { "19.00", "7.00" }, invoice["TaxData"].Select(t => (string)t["TaxTitle"]));
        }

        [Fact]
        public void Returns_OneProductThenTheWholeReceipt_AreSignedReversals()
        {
            var number = (string)Pay(PaidOrders.PaymentModeCasch)["ReceiptNumber"];
            var cola = JArray.Parse(_server.Post("/receiptProducts", number).Body).Single(p => (string)p["Name"] == "Cola");

            var list = JArray.Parse(_server.Post("/acceptProductReturn?me=" + _server.Session, (string)cola["Id"]).Body);

            var reversal = list.First(r => (bool)r["IsReversal"]);
            Assert.Equal(-7.0f, (float)reversal["Summ"], 2);
            Assert.Equal("REG1", (string)reversal["SecureElementClient"]);
            Assert.False(string.IsNullOrEmpty((string)reversal["ReceiptsSignature"]));
            Assert.True(PaymentModule.GetSoldProductById((int)cola["Id"]).Result.Reversal);

            var whole = Pay(PaidOrders.PaymentModeCasch);
            // a user without the right to cancel (Settings[0]) may not reverse it
            UsersModule.SaveUser(new User { Name = "Azubi", Login = "azubi", Password = "4712",
                Settings = Enumerable.Range(0, Constants.UserSettingsArrayLength).Select(i => i != 0).ToList() }).Wait();
            Assert.Equal(HttpStatusCode.BadRequest, _server.Post("/acceptReturn?me=" + _server.Post("/LoginPlebUser", "{\"PotzWord\":\"4712\"}").Body.Trim('"'), (string)whole["ReceiptNumber"]).Status);
            list = JArray.Parse(_server.Post("/acceptReturn?me=" + _server.Session, (string)whole["ReceiptNumber"]).Body);
            reversal = list.First(r => (bool)r["IsReversal"]);
            Assert.Equal(-12.2f, (float)reversal["Summ"], 2);
            Assert.True((int)reversal["SecureElementCounter"] > (int)whole["SecureElementCounter"]);
            Assert.Equal(HttpStatusCode.BadRequest, _server.Post("/acceptReturn?me=" + _server.Session, (string)whole["ReceiptNumber"]).Status);
        }

        [Fact]
        public void ReactivateReceipt_ReversesItAndPutsItsProductsBackOnTheTable()
        {
            var number = (string)Pay(PaidOrders.PaymentModeCasch)["ReceiptNumber"];

            var list = JArray.Parse(_server.Post("/reactivateReceipt?me=" + _server.Session, number).Body);

            Assert.Equal(-12.2f, (float)list.First(r => (bool)r["IsReversal"])["Summ"], 2);
            var table = CompositeOrderItemModule.GetAllCompositeOrderItemsByTableId(3).Result;
            Assert.Equal(2, table.Single(o => o.ProductName == "Cola").ProductCount);
            Assert.Contains(table, o => o.ProductName == "Suppe");
        }

        [Fact]
        public void PrintTempReceipt_PrintsWithoutStoring()
        {
            var before = PaymentModule.GetPaidOrdersCount().Result;
            var wrapper = new
            {
                Order = new PaidOrders { PaymentMode = PaidOrders.PaymentModeCasch, ReceiptNumber = "ZWISCHENRECHNUNG", OrderMode = 1 },
                OrderProducts = new List<SoldProduct> { Line(_server.Cola, 1) }
            };
            var printedBefore = _server.Printed().Length;

            Assert.Equal("false", _server.Post("/PrintTempReceipt?me=" + _server.Session, JsonConvert.SerializeObject(wrapper)).Body);

            Assert.Contains("ZWISCHENRECHNUNG", _server.Printed("ZWISCHENRECHNUNG", printedBefore));
            Assert.Equal(before, PaymentModule.GetPaidOrdersCount().Result);
        }

        [Fact]
        public void InputOutputReceipt_CashInAndCashOut_AreStored()
        {
            Assert.Equal("true", _server.Post("/InputOutputReceipt",
                "{\"SessionId\":\"" + _server.Session + "\",\"Sum\":50,\"Input\":true}").Body);
            Assert.Equal("true", _server.Post("/InputOutputReceipt",
                "{\"SessionId\":\"" + _server.Session + "\",\"Sum\":20,\"Output\":true,\"Comment\":\"Wechselgeld\"}").Body);

            var last = PaymentModule.Take(0, 2).Result;
            Assert.Contains(last, r => r.InputMoney == 50f && r.Comment == "Einlage");
            Assert.Contains(last, r => r.OutputMoney == 20f && r.Comment == "Wechselgeld");
        }

        [Fact]
        public void RksvReceipts_WithoutSignatureCard_AreRefusedAndSalesRunInDamagedMode()
        {
            foreach (var route in new[] { "PrintRksvCollectionReceipt", "PrintRksvMonthlyReceipt", "PrintRksvAnnualReceipt" })
                Assert.Equal("false", _server.Post("/" + route + "?me=" + _server.Session, "").Body);

            var lines = new List<SoldProduct> { Line(_server.Cola, 2), Line(_server.Soup, 1) };
            lines[0].Tax = 20f;
            lines[1].Tax = 10f;
            var config = SessionDispatcher.SharedSession.CurrentConfig;
            var before = ConfigModule.GetConfig().Result.Turnover;

            var regular = Rksv.RksvTransactionAsync(lines).Result;

            Assert.Null(regular.Key[0]);
            Assert.Equal(before + 1220, ConfigModule.GetConfig().Result.Turnover);
            Assert.True(config.AwaitingCollectionReceipt);
            Assert.Equal("True", SettingsParameterModule.GetSettingsParameterValueByName("RKSV_AWAITING_COLLECTION").Result);

            config.RksvTrainingMode = true;
            try
            {
                Rksv.RksvTransactionAsync(lines).Result.ToString();
                Assert.Equal(before + 1220, ConfigModule.GetConfig().Result.Turnover);
            }
            finally
            {
                config.RksvTrainingMode = false;
            }
        }
    }
}
