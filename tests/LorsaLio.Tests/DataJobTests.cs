using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using IxnoNo;
using LorsaLio.Module;
using LorsaLio.Print;
using LorsaLio.Utility;
using Xunit;

namespace LorsaLio.Tests
{
    /// <summary>One test per data job, through the service modules as the server calls them.</summary>
    [Collection("MariaDB")]
    public class DataJobTests
    {
        [Fact]
        public async Task TaxesAreSavedListedAndDeleted()
        {
            Assert.True(await TaxesModule.SaveTax(new Tax { Name = "MwSt voll", Description = "8400", TaxValue = 19f, Country = 49 }));
            var saved = (await TaxesModule.GetAllTaxes()).Single(t => t.Name == "MwSt voll");
            Assert.Equal(19f, saved.TaxValue);
            Assert.Equal("8400", saved.Description);

            Assert.Equal(1, await TaxesModule.DeleteTax(saved.Id));
            Assert.DoesNotContain(await TaxesModule.GetAllTaxes(), t => t.Id == saved.Id);
        }

        [Fact]
        public async Task ProductsAreListedByTheirCategory()
        {
            Assert.True(await CategoriesModule.SaveCategory(new Category { Name = "Getränke", Color = "#0000FF", Mode = 1, SortId = 1 }));
            var category = await CategoriesModule.GetCategoryByName("Getränke");
            Assert.True(await ProductsModule.SaveProduct(new Product
            {
                Name = "Apfelschorle", Plu = "4711", CategoryId = category.Id, Price = 2.5f, Tax = 19f, TaxId = 1, ProductColor = "#FFFFFF"
            }));

            var product = Assert.Single(await ProductsModule.GetAllProducts(), p => p.CategoryId == category.Id);
            Assert.Equal("Apfelschorle", product.Name);
            Assert.Equal(2.5f, product.Price);
            Assert.Equal(product.Id, (await ProductsModule.GetProductByPlu("4711")).Id);

            Assert.True(await ProductsModule.DeleteProductsByCategoryId(category.Id));
            Assert.DoesNotContain(await ProductsModule.GetAllProducts(), p => p.CategoryId == category.Id);
        }

        [Fact]
        public async Task UsersLogInByPasswordAndByMagneticKey()
        {
            Assert.True(await UsersModule.SaveUser(new User
            {
                Name = "Anna", Login = "anna", Password = "1234", MagneticKey = "KEY-0042", Active = true,
                Settings = Enumerable.Repeat(true, Constants.UserSettingsArrayLength).ToList()
            }));

            var byPassword = await UsersModule.GetUserByPassword("1234");
            Assert.Equal("Anna", byPassword.Name);
            Assert.NotEqual("1234", byPassword.Password); // stored encrypted
            Assert.Null(await UsersModule.GetUserByPassword("4321"));

            var byKey = await UsersModule.GetUserByMagneticKey("KEY-0042");
            Assert.Equal(byPassword.Id, byKey.Id);
        }

        [Fact]
        public async Task OpenOrdersOfATableAreKeptUntilPaid()
        {
            var category = new Category { Name = "Speisen", Mode = 2, Color = "#00FF00" };
            await CategoriesModule.SaveCategory(category);
            category = await CategoriesModule.GetCategoryByName("Speisen");
            var session = new ActiveSessionModel
            {
                ActiveUser = new User { Id = 7, Name = "Kellner" },
                ActiveLevel = new Level { Id = 1, Name = "Terrasse" },
                ActiveLevelDetail = new LevelDetail { Id = 12, Name = "Tisch 12" },
                ActiveCategory = category,
                AllCategories = new List<Category> { category },
                ShoppingCart = new List<CompositeOrderItem>()
            };
            var product = new Product { Id = 501, Name = "Schnitzel", Plu = "501", CategoryId = category.Id, Price = 12.9f, Tax = 7f };

            var first = await OrderItemsModule.AddOrderToListAsync(product, session, 0, "Pommes");
            session.ShoppingCart.Add(first);
            var second = await OrderItemsModule.AddOrderToListAsync(product, session, 1, "Salat", 2);
            Assert.True(await OrderItemsModule.SaveOrderItems(new List<CompositeOrderItem> { first, second }) > 0);

            var open = await CompositeOrderItemModule.GetAllCompositeOrderItemsByTableId(12);
            Assert.Equal(2, open.Count);
            Assert.Equal(new[] { "Pommes", "Salat" }, open.Select(o => o.ProductSupplementName).OrderBy(s => s));
            Assert.Equal(12.9f * 3, await CompositeOrderItemModule.GetCompositeOrderItemsTotalSumByTableId(12), 3);

            Assert.True(await CompositeOrderItemModule.DeleteCompositeOrderItemsByTableId(12));
            Assert.Empty(await CompositeOrderItemModule.GetAllCompositeOrderItemsByTableId(12));
        }

        [Fact]
        public async Task APaidOrderIsStoredWithItsSoldProducts()
        {
            var order = TestData.Order("2001", 9.5f);
            var items = new List<SoldProduct> { TestData.Sold("2001", "Pizza", 1, 8f, 7f), TestData.Sold("2001", "Wasser", 1, 1.5f, 19f) };
            Assert.True(await ReceiptModule.InsertReceipt(order, items));

            var stored = await PaymentModule.GetPaidOrdersByBonNumber("2001");
            Assert.Equal(9.5f, stored.Summ);
            Assert.Equal(PaidOrders.PaymentModeCasch, stored.PaymentMode);
            var sold = await PaymentModule.GetSoldProductsByBonNumber("2001");
            Assert.Equal(new[] { "Pizza", "Wasser" }, sold.Select(s => s.Name).OrderBy(n => n));

            var receipt = await ReceiptModule.GetReceiptFromPaidOrders(stored);
            Assert.Equal(2, receipt.ReceiptItems.Count);

            Assert.True(await PaymentModule.DeleteSoldProduct(sold.Single(s => s.Name == "Wasser")));
            Assert.Equal("Pizza", Assert.Single(await PaymentModule.GetSoldProductsByBonNumber("2001")).Name);

            // eine Position, die die Datenbank ablehnt (Extras länger als ihre Spalte): kein Bon ohne Positionen
            var pizza = TestData.Sold("2002", "Pizza", 1, 8f, 7f);
            pizza.Additions = string.Concat(Enumerable.Repeat("extra Käse;", 30));
            Assert.False(await ReceiptModule.InsertReceipt(TestData.Order("2002", 8f), new List<SoldProduct> { pizza }));
            Assert.Null(await PaymentModule.GetPaidOrdersByBonNumber("2002"));
        }

        [Fact]
        public async Task APaidOrderIsPrintedAsReceipt()
        {
            await PrinterDriversModule.SavePrinterDriver(TestData.Printer());
            var printer = await PrinterDriversModule.GetPrinterDriverByName("Bon");
            await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("DEFAULT_PRINTER_ID", printer.Id.ToString()));
            StaticHelpers.StaticConfig = await ConfigModule.GetConfig();
            await ReceiptModule.InsertReceipt(TestData.Order("2101", 10f), new List<SoldProduct>
            {
                TestData.Sold("2101", "Kaffee", 2, 2.5f, 19f), TestData.Sold("2101", "Kuchen", 1, 5f, 7f)
            });
            var receipt = await ReceiptModule.GetReceiptFromPaidOrders(await PaymentModule.GetPaidOrdersByBonNumber("2101"));

            var bytes = await TemplateParser.SendReceipt(receipt, "Tisch 3", "Anna");

            var text = new string(bytes.Select(b => (char)b).ToArray());
            Assert.Contains("Beleg-Nr.: 2101", text);
            Assert.Contains("2 x Kaffee", text);
            Assert.Contains("5.00 A", text.Replace(',', '.'));
            Assert.Contains("10.00", text.Replace(',', '.'));
            Assert.Contains("19.0%", text.Replace(',', '.'));
            Assert.Contains(" 7.0%", text.Replace(',', '.'));
        }

        [Fact]
        public async Task TheZReportIsExecutedAndPrinted()
        {
            await PrinterDriversModule.SavePrinterDriver(TestData.Printer());
            await ReceiptModule.InsertReceipt(TestData.Order("2201", 4.5f), new List<SoldProduct> { TestData.Sold("2201", "Tee", 1, 4.5f, 19f) });
            StaticHelpers.StaticConfig = await ConfigModule.GetConfig();

            var pull = (await DrawerPullModule.ExecutePull(StaticHelpers.StaticConfig)).Single();
            var marker = (await DrawerPullModule.GetAllPullMarkers()).Last();
            Assert.Equal(pull.EndReceiptNumber, marker.EndReceiptNumber);
            Assert.Equal(2201, marker.EndReceiptNumber);
            var row = LorsaLio.Data.DbAdapter.DirectSqlToDataTable.ReturnTable("SELECT TotalPriceStorno, CashInCashBox FROM storage.tbl_zpayment WHERE ReportNumber=" + marker.DrawerPullNumber).Rows[0];
            Assert.Equal(pull.CanceledSum, Convert.ToSingle(row["TotalPriceStorno"]), 2);
            Assert.Equal(pull.CashInDrawer, Convert.ToSingle(row["CashInCashBox"]), 2);

            var bytes = await DrawerPullModule.PrintDrawerPullReceipt(marker.DrawerPullNumber.ToString());
            var text = new string(bytes.Select(b => (char)b).ToArray());
            Assert.Contains("Z-BERICHT Nr. " + marker.DrawerPullNumber, text);
            Assert.Contains("19%", text);
            Assert.DoesNotContain("[", text);
        }

        [Fact]
        public async Task ASoldProductIsStoredWithItsNameAsGiven()
        {
            Assert.True(await ReceiptModule.InsertReceipt(TestData.Order("2011", 3f), new List<SoldProduct> { TestData.Sold("2011", "Brot, hell", 1, 3f, 7f) }));

            Assert.Equal("Brot, hell", Assert.Single(await PaymentModule.GetSoldProductsByBonNumber("2011")).Name);
        }

        [Fact]
        public async Task ReturnedItemsAreFoundByTheirOrderLine()
        {
            Assert.True(await ReturnedOrderItemsModule.InsertReturnedOrderItem(new ReturnedOrderItem
            {
                ItemIdName = "Kellner_12_5", ProductName = "Bier", ProductCount = 1, ProductPrice = 3.8f, ProductTax = 19f,
                LevelDetailName = "Tisch 12", ReversalComment = "falsch bestellt", ReversalUserName = "Anna",
                Date = DateTime.Now.ToMillisecondEpoch(), ReversalDate = DateTime.Now.ToMillisecondEpoch()
            }));

            var returned = await ReturnedOrderItemsModule.GetReturnedOrderItemByOrderIdName("Kellner_12_5");
            Assert.Equal("Bier", returned.ProductName);
            Assert.Equal("falsch bestellt", returned.ReversalComment);
            Assert.Contains(await ReturnedOrderItemsModule.GetAllReturnedOrderItems(), r => r.ItemIdName == "Kellner_12_5");
        }

        [Fact]
        public async Task SettingsAreWrittenOnceAndReadIntoTheConfig()
        {
            await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("FIRMS_NAME", "Café Alt"));
            await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("FIRMS_NAME", "Café Neu"));

            Assert.Equal("Café Neu", await SettingsParameterModule.GetSettingsParameterValueByName("FIRMS_NAME"));
            Assert.Single(await SettingsParameterModule.GetAllSettingsParameters(), p => p.Name == "FIRMS_NAME");
            Assert.Equal("Café Neu", (await ConfigModule.GetConfig()).CompanyName);
        }

        [Fact]
        public async Task LogEntriesAreWrittenAndReadBack()
        {
            Assert.True(LogModule.SaveLog(new LogEntry
            {
                Comment = "TSE_INIT", EntryType = "120", OriginalValue = "0", ChangedValue = "INIT", UserId = 1, UserName = "admin",
                TimeStamp = DateTime.Now.ToMillisecondEpoch()
            }));

            var entry = Assert.Single(await LogModule.GetTseInitAttempts());
            Assert.Equal("INIT", entry.ChangedValue);
            Assert.Contains(await LogModule.GetAllEntries(), e => e.Comment == "TSE_INIT");
            // the export goes to the download folder the server publishes as /user/downloads
            System.IO.Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "/BlitzKasseDownloads");
            var export = await LogModule.CsvExportAll();
            Assert.Contains("TSE_INIT", System.IO.File.ReadAllText(System.IO.Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "BlitzKasseDownloads", export)));
        }
    }

    internal static class TestData
    {
        public static PaidOrders Order(string number, float sum, bool cash = true)
        {
            return new PaidOrders
            {
                ReceiptNumber = number, PaymentOrdersNumber = number + "01", Date = DateTime.Now.ToMillisecondEpoch(), Summ = sum,
                MoneyGiven = sum, PaymentMode = cash ? PaidOrders.PaymentModeCasch : PaidOrders.PaymentModeEcCard, Paid = true,
                PersonnelId = 7, PersonnelName = "Anna", LevelDetailId = 3, LevelDetailText = "Tisch 3", OrderMode = 2, ProductCount = 1
            };
        }

        public static SoldProduct Sold(string number, string name, int count, float price, float tax)
        {
            return new SoldProduct
            {
                ReceiptNumber = number, PaymentOrderNumber = number + "01", Name = name, Plu = name, Count = count, Price = price, Tax = tax,
                StaticTax = true, CategoryId = 1, CategoryName = "Speisen", UserId = 7, UserName = "Anna", Date = DateTime.Now.ToMillisecondEpoch()
            };
        }

        public static PrinterDriver Printer()
        {
            return new PrinterDriver
            {
                Name = "Bon", WinHandle = "@SysDefault", IpAdress = "127.0.0.1", Port = 9100, LineCharCount = 42,
                InitPrinterCommand = new byte[] { 27, 64 }, CutPaperCommand = new byte[] { 27, 105 }, LineFeedCommand = new byte[] { 10 },
                OpenCashDrawerCommand = new byte[] { 27, 112, 0, 120, 120 }, SetTextAlignCommand = new byte[] { 27, 97 },
                SetPrintModeCommand = new byte[] { 27, 33 }, SetCharsetCommand = new byte[] { 27, 116 },
                SetLineSpacingCommand = new byte[] { 27, 51 }, SetDefaultLineSpacingCommand = new byte[] { 27, 50 },
                PrintNvImageCommand = new byte[] { 28, 112, 1 }, AlignLeft = 48, AlignCenter = 49, AlignRight = 50
            };
        }
    }
}
