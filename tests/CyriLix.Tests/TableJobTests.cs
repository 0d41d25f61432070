using System;
using System.Linq;
using System.Threading.Tasks;
using CyriLix.HttpUtilities;
using CyriLix.Interfaces;
using ExpressKasseHandelNet.HttpUtilities;
using IxnoNo;
using IxnoNo.Utility;
using IxnoNo.Wrappers;
using LorsaLio.Module;
using PrisaLor.Tests;
using Xunit;

// der REST-Client hält Sitzung, Benutzer und Konfiguration statisch: die Tests laufen nacheinander
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CyriLix.Tests
{
    /// <summary>
    /// Die WPF-Kasse am Tisch über ihren REST-Client (IHttpDataService, wie ihn der ViewModelLocator anmeldet) gegen den
    /// gestarteten Server auf :8001 mit seiner Datenbank: die Schritte, die Login-, Level-, Verkaufs- und Abrechnungs-View-Model gehen.
    /// </summary>
    public class TableJobTests : IClassFixture<TableJobTests.Server>
    {
        private readonly Server _server;

        public TableJobTests(Server server)
        {
            _server = server;
        }

        /// <summary>Ein Kellner (PIN 4711), ein Raum "Saal" mit "Tisch 3", eine Warengruppe mit Cola, ein Extra "Eis"; der Server neu gestartet.</summary>
        public class Server : PrisaLorServer
        {
            public override int Port => 8001;

            public Server()
            {
                try
                {
                    TaxesModule.SaveTax(new Tax { Name = "MwSt", Description = "19 %", TaxValue = 19 }).Wait();
                    CategoriesModule.SaveCategory(new Category { Name = "Getränke", Color = "#88CCFF", Mode = 1 }).Wait();
                    ProductsModule.SaveProduct(new Product { Plu = "100", Name = "Cola", Price = 2.5f, TaxId = 1, Tax = 19, CategoryId = 1 }).Wait();
                    UsersModule.SaveUser(new User { Name = "Anna", Login = "anna", Password = "4711",
                        Settings = Enumerable.Repeat(true, Constants.UserSettingsArrayLength).ToList() }).Wait();
                    LevelsModule.InsertLevel(new Level { Name = "Saal", Color = "#fff", Users = new[] { 1 } }).Wait();
                    LevelsDetailModule.SaveLevelDetail(new LevelDetail { Name = "Tisch 3", LevelId = 1, ColorString = "#fff", Users = new[] { 1 } }).Wait();
                    ProductAdditionModule.SaveProductAddition(new ProductAddition { Name = "Eis", KitchenName = "Eis", Mode = 1, Price1 = 0.5f }).Wait();
                    StopServer();
                    StartServer();
                    RestCommunication.ServerUrl = "127.0.0.1";
                }
                catch (Exception)
                {
                    Dispose();
                    throw;
                }
            }
        }

        /// <summary>Die Rechnung, wie die Abrechnung sie schickt (Zahlungsnummer und Datum in Millisekunden).</summary>
        private static ReceiptWrapper Bill(PaidOrders order, params CompositeOrderItem[] items)
        {
            order.Date = DateTime.Now.ToMillisecondEpoch();
            order.PaymentOrdersNumber = order.Date.ToString();
            return new ReceiptWrapper
            {
                Order = order,
                OrderProducts = items.Select(x => new SoldProduct { ProductId = x.ProductId, Name = x.ProductName, Plu = x.Plu, Count = x.ProductCount,
                    Price = x.ProductPrice, AdditionsPrice = x.ProductAdditionsPrice, Tax = x.ProductTax, CategoryId = x.CategoryId, CategoryName = "Getränke", Additions = string.Empty,
                    PaymentOrderNumber = order.PaymentOrdersNumber }).ToList(),
                OrderPrecursors = items.ToList(),
                NoPrint = true
            };
        }

        /// <summary>Mit der PIN angemeldet, der Raum und sein Tisch gewählt, zwei Cola am Tisch.</summary>
        private static async Task<(IHttpDataService till, LevelDetail table, CompositeOrderItem item)> TwoColasAtTheTable()
        {
            IHttpDataService till = new HttpDataService();
            await till.LoginSessionAsync("4711");
            var level = (await till.GetLevelsAndDetailsAsync()).Single();
            var table = level.LevelDetails.Single();
            Assert.True(await till.SelectLevelAsync(level));
            Assert.True(await till.SelectLevelDetailAsync(table));
            return (till, table, await till.AddOrderAsync(new ProductOrderWrapper { Payload = (await till.GetProductsAsync()).Single(), Count = 2 }));
        }

        [Fact]
        public async Task AWaiterPaysTheTablesOrderInCashAndTheTableIsCleared()
        {
            var (till, table, item) = await TwoColasAtTheTable();
            Assert.Equal("Tisch 3", table.Caption);
            Assert.Equal(table.Id, item.TableId);

            Assert.True(await till.SendReceipt(Bill(new PaidOrders { PaymentMode = PaidOrders.PaymentModeCasch, Paid = true, Summ = 5, MoneyGiven = 10 }, item)));
            Assert.DoesNotContain(await till.GetCompositeOrderItems(), x => x.TableId == table.Id);
        }

        [Fact]
        public async Task AnExtraChosenForAnItemComesBackWithTheTablesOrderAndIsPaid()
        {
            var (till, table, item) = await TwoColasAtTheTable();

            // wie AdditionViewModel.SelectAddition: das Extra "mit" zu seinem ersten Preis an die Position, die gespeichert wird
            var extra = (await till.GetProductAdditions()).Single();
            item.ProductAdditionsList.Add(new ProductAddition { Id = extra.Id, Name = extra.Name, Price = extra.Price1, With = true });
            await till.SaveChangesToCompositeOrder(item);

            var stored = (await till.GetCompositeOrderItems()).Single(x => x.TableId == table.Id);
            Assert.Equal("Eis", stored.ProductAdditionsList.Single().Name);
            Assert.Equal(6f, stored.FullPrice);
            Assert.True(await till.SendReceipt(Bill(new PaidOrders { Paid = true, Summ = 6, MoneyGiven = 6 }, stored)));
            Assert.Equal(6d, Convert.ToDouble(_server.Sql("SELECT summ FROM storage.tbl_paymentreceipts ORDER BY id DESC LIMIT 1")), 3);
        }

        [Fact]
        public async Task AReceiptTheServerDidNotStoreIsNotPaid()
        {
            IHttpDataService till = new HttpDataService();
            await till.LoginSessionAsync("4711");

            // eine leere Rechnung: der Server antwortet mit einem Beleg ohne Nummer
            Assert.False(await till.SendReceipt(Bill(new PaidOrders())));
            // ohne Kundennummer: 500 mit dem Fehlertext
            Assert.False(await till.SendReceipt(Bill(new PaidOrders { CustomerNumber = null })));
            // eine unbekannte Sitzung: 400 ohne Inhalt
            till.SessionId = "unbekannt";
            Assert.False(await till.SendReceipt(Bill(new PaidOrders())));
        }
    }
}
