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
                Receipt("1", 10f, true, 9, Sold("Kaffee", 2, 2.5f, 19f, "Getränke"), Sold("Kuchen", 1, 5f, 7f, "Speisen"));
                Receipt("2", 9.5f, false, 12, Sold("Pizza", 1, 8f, 7f, "Speisen"), Sold("Wasser", 1, 1.5f, 19f, "Getränke"));
                var reversal = Sold("Kuchen", 1, -5f, 7f, "Speisen");
                reversal.Reversal = true;
                Receipt("3", -5f, true, 15, reversal);
                ReturnedOrderItemsModule.InsertReturnedOrderItem(new ReturnedOrderItem
                {
                    ItemIdName = "Anna_3_1", ProductName = "Kuchen", ProductCount = 1, ProductPrice = 5f, ProductTax = 7f,
                    LevelDetailName = "Tisch 3", ReversalComment = "zu trocken", ReversalUserName = "Anna", UserId = 1,
                    Date = At(15), ReversalDate = At(15)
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
                    OrderMode = 2, ProductCount = items.Length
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
            Assert.Equal(3, pull.ReceiptsCount);

            Server.Receipt("4", 3f, true, 30, Server.Sold("Tee", 1, 3f, 19f, "Getränke"));
            var second = JsonConvert.DeserializeObject<DrawerPullModel[]>(_server.Get("/ExecutePullWithoutPrint?me=" + _server.Session).Body).Single();

            Assert.Equal((2, 4, 4), (second.ReportNumber, second.StartReceiptNumber, second.EndReceiptNumber));
            Assert.Equal(3.0, Math.Round(second.SumTaxed, 2));
        }
    }
}
