using System;
using System.IO;
using System.Linq;
using System.Net;
using IxnoNo;
using IxnoNo.Wrappers;
using LorsaLio.Module;
using Newtonsoft.Json;
using PrisaLor.ApplicationModule.Import;
using Xunit;

namespace PrisaLor.Tests
{
    /// <summary>
    /// The office's master-data jobs and the routes the tills call, by HTTP against the started program.
    /// </summary>
    [Collection("PrisaLor server")]
    public class MasterDataJobTests : IClassFixture<MasterDataJobTests.Server>
    {
        /// <summary>
        /// The server on an empty database with what the office sets up first: the two tax rates (/SaveTaxRates),
        /// a receipt printer (made by the device manager, here through the program's printer module), a drinks
        /// category (/SaveCategorySingle) and the first user (/SaveUser, all rights) with a session.
        /// </summary>
        public class Server : PrisaLorServer
        {
            public int Category { get; }
            public string Session { get; }

            public Server()
            {
                Post("/SaveTaxRates", "[{\"Name\":\"MwSt 19\",\"TaxValue\":19,\"Status\":1},{\"Name\":\"MwSt 7\",\"TaxValue\":7,\"Status\":1}]");
                PrinterDriversModule.SavePrinterDriver(new PrinterDriver { Name = "Bon", WinHandle = "@SysDefault", LineCharCount = 42 }).Wait();
                PrinterDriversModule.SavePrinterDriver(new PrinterDriver { Name = "Küche", WinHandle = "kueche", LineCharCount = 42 }).Wait();
                Category = JsonConvert.DeserializeObject<Category[]>(
                    Post("/SaveCategorySingle", "{\"Name\":\"Getränke\",\"Color\":\"#00ff00\",\"Mode\":2}").Body).Single().Id;
                Post("/SaveUser", "{\"Name\":\"Chef\",\"Login\":\"admin\",\"Password\":\"9999\",\"Settings\":" +
                                  JsonConvert.SerializeObject(Enumerable.Repeat(true, Constants.UserSettingsArrayLength)) + "}");
                Session = JsonConvert.DeserializeObject<string>(Post("/LoginUser", "{\"PotzWord\":\"9999\"}").Body);
            }

            public int TaxId(float value) =>
                JsonConvert.DeserializeObject<Tax[]>(Get("/GetTaxes").Body).Single(x => x.TaxValue == value).Id;

            public T Get<T>(string path) => JsonConvert.DeserializeObject<T>(Get(path).Body);

            public T Post<T>(string path, object body) => JsonConvert.DeserializeObject<T>(Post(path, JsonConvert.SerializeObject(body)).Body);
        }

        private readonly Server _server;

        public MasterDataJobTests(Server server)
        {
            _server = server;
        }

        [Fact]
        public void Product_CreateListChangeDelete_WithCategoryTaxAndBarcode()
        {
            _server.Post("/SaveProduct", JsonConvert.SerializeObject(new WrappedProduct
            {
                ProductName = "Cola", ProductPlu = "100", ProductBarcode = "4000000000100", ProductPrice = 2.5f,
                ProductCategoryId = _server.Category, ProductTaxId = _server.TaxId(19)
            }));
            var cola = _server.Get<Product[]>("/GetProducts").Single(x => x.Plu == "100");
            Assert.Equal(new object[] { "Cola", 2.5f, 19f, _server.Category }, new object[] { cola.Name, cola.Price, cola.Tax, cola.CategoryId });

            _server.Post("/SaveProduct", JsonConvert.SerializeObject(new WrappedProduct
            {
                ProductId = cola.Id, ProductName = "Cola Zero", ProductPlu = "100", ProductBarcode = "4000000000100",
                ProductPrice = 2.7f, ProductCategoryId = _server.Category, ProductTaxId = _server.TaxId(7)
            }));
            var changed = _server.Post<Product>("/GetProductById", cola.Id);
            Assert.Equal(new object[] { "Cola Zero", 2.7f, 7f }, new object[] { changed.Name, changed.Price, changed.Tax });

            _server.Post("/DeleteProduct", JsonConvert.SerializeObject(new WrappedProduct { ProductId = cola.Id, ProductCategoryId = _server.Category }));
            Assert.DoesNotContain(_server.Get<Product[]>("/GetProducts"), x => x.Id == cola.Id);
            Assert.Empty(_server.Post<Product[]>("/GetProductsByBarcode", "4000000000100"));
        }

        [Fact]
        public void Category_SavedWithItsPrinter_FoundByMode_SecondPrinterAddedAndRemoved()
        {
            var kitchen = _server.Get<PrinterDriver[]>("/GetPrinterDrivers").Single(x => x.Name == "Küche").Id;

            var food = _server.Post<Category[]>("/SaveCategorySingle", new { Name = "Speisen", Mode = Category.CategoryFoodsMode, PrinterId = kitchen })
                .Single(x => x.Name == "Speisen");

            Assert.Contains(_server.Get<PrintersInCategory[]>("/GetPrintersInCategories"), x => x.CategoryId == food.Id && x.PrinterId == kitchen);
            Assert.Equal(new[] { "Speisen" }, _server.Post<Category[]>("/SelectCategoryByMode", Category.CategoryFoodsMode).Select(x => x.Name));

            // a second printer for the category, and off again
            var receipt = _server.Get<PrinterDriver[]>("/GetPrinterDrivers").Single(x => x.Name == "Bon").Id;
            _server.Post("/addPrinterToCategory", JsonConvert.SerializeObject(new { CategoryId = food.Id, PrinterId = receipt }));
            var added = _server.Get<PrintersInCategory[]>("/GetPrintersInCategories").Single(x => x.CategoryId == food.Id && x.PrinterId == receipt);
            _server.Post("/removePrinterInCategory", JsonConvert.SerializeObject(new { added.Id }));
            Assert.DoesNotContain(_server.Get<PrintersInCategory[]>("/GetPrintersInCategories"), x => x.Id == added.Id);
        }

        [Fact]
        public void Area_SavedListedDeleted()
        {
            _server.Post("/saveArea", "{\"AreaName\":\"Terrasse\",\"AreaMode\":1}");
            var area = _server.Get<Area[]>("/GetAreas").Single(x => x.AreaName == "Terrasse");

            _server.Post("/deleteArea", JsonConvert.SerializeObject(area));

            Assert.DoesNotContain(_server.Get<Area[]>("/GetAreas"), x => x.AreaId == area.AreaId);
        }

        [Fact]
        public void AdditionSupplementAndRedirect_CreateChangeDelete()
        {
            var addition = _server.Post<ProductAddition[]>("/SaveAddition?me=" + _server.Session, new { Name = "Sahne", Price1 = 0.5 }).Single(x => x.Name == "Sahne");
            addition.Price1 = 0.7f;
            Assert.Equal(0.7f, _server.Post<ProductAddition[]>("/SaveAddition?me=" + _server.Session, addition).Single(x => x.Id == addition.Id).Price1);
            Assert.Equal(HttpStatusCode.BadRequest, _server.Post("/SaveAddition", JsonConvert.SerializeObject(addition)).Status);
            Assert.Equal(HttpStatusCode.BadRequest, _server.Post("/DeleteAddition", JsonConvert.SerializeObject(addition)).Status);
            Assert.DoesNotContain(_server.Post<ProductAddition[]>("/DeleteAddition?me=" + _server.Session, addition), x => x.Id == addition.Id);

            var supplement = _server.Post<ProductSupplement[]>("/SaveSupplement", new { Name = "groß", CategoryId = _server.Category }).Single(x => x.Name == "groß");
            supplement.SortId = 3;
            Assert.Equal(3, _server.Post<ProductSupplement[]>("/SaveSupplement", supplement).Single(x => x.Id == supplement.Id).SortId);
            Assert.DoesNotContain(_server.Post<ProductSupplement[]>("/DeleteSupplement", supplement), x => x.Id == supplement.Id);

            var redirect = _server.Post<Redirect[]>("/SaveRedirect?me=" + _server.Session, new { Name = "Shop", Url = "http://127.0.0.1/shop" }).Single(x => x.Name == "Shop");
            Assert.Equal(HttpStatusCode.OK, _server.Get("/ElecticEye?me=" + _server.Session).Status);
            Assert.DoesNotContain(_server.Post<Redirect[]>("/DeleteRedirect?me=" + _server.Session, redirect), x => x.Id == redirect.Id);
        }

        [Fact]
        public void TaxRate_AddedInRegisterSettings_ChangedRateReachesItsProducts_Deleted()
        {
            _server.Post("/SaveTax", JsonConvert.SerializeObject(new { Taxes = new object[0], NewTaxName = "MwSt 10", NewTaxValue = 10, DefaultTaxID = _server.TaxId(19) }));
            var tax = _server.Get<Tax[]>("/GetTaxes").Single(x => x.Name == "MwSt 10");
            _server.Post("/SaveProduct", JsonConvert.SerializeObject(new WrappedProduct
                { ProductName = "Blume", ProductPlu = "B-1", ProductPrice = 3, ProductCategoryId = _server.Category, ProductTaxId = tax.Id }));

            tax.TaxValue = 13;
            _server.Post("/SaveTaxRates", JsonConvert.SerializeObject(new[] { tax }));

            Assert.Equal(13f, _server.Get<Tax>("/GetTaxById/?taxId=" + tax.Id).TaxValue);
            Assert.Equal(13f, _server.Post<Product[]>("/GetProductsByPlu", "B-1").Single().Tax);
            _server.Post("/DeleteTax", tax.Id.ToString());
            Assert.DoesNotContain(_server.Get<Tax[]>("/GetTaxes"), x => x.Id == tax.Id);
        }

        [Fact]
        public void RegisterSettings_Saved_ReachConfigAndView()
        {
            var model = _server.Get<Newtonsoft.Json.Linq.JObject[]>("/RegisterVm?me=" + _server.Session)[0];
            model["ReceiptFooter"] = "Danke und bis bald";
            model["SingleUserMode"] = true;

            Assert.Equal(HttpStatusCode.BadRequest, _server.Post("/SaveRegisterSettings", model.ToString()).Status);
            Assert.Equal("true", _server.Post("/SaveRegisterSettings?me=" + _server.Session, model.ToString()).Body);

            var config = _server.Get<Config>("/ConfigComplete");
            Assert.Equal("Danke und bis bald", config.ReceiptFooter);
            Assert.True(config.SingleUserMode);
            Assert.Equal("Danke und bis bald", (string)_server.Get<Newtonsoft.Json.Linq.JObject[]>("/RegisterVm?me=" + _server.Session)[0]["ReceiptFooter"]);
        }

        [Fact]
        public void ProductSet_SavedChainListedAndOneLinkRemoved()
        {
            var ids = new[] { "Menü", "Burger", "Pommes" }.Select(name =>
            {
                _server.Post("/SaveProduct", JsonConvert.SerializeObject(new WrappedProduct
                    { ProductName = name, ProductPlu = "M-" + name, ProductPrice = 5, ProductCategoryId = _server.Category, ProductTaxId = _server.TaxId(19) }));
                return _server.Post<Product[]>("/GetProductsByPlu", "M-" + name).Single().Id;
            }).ToArray();

            Assert.Equal(new[] { "Burger", "Pommes" }, _server.Post<WrappedProduct[]>("/saveProductSet", ids).Select(x => x.ProductName));
            Assert.Equal(2, _server.Get<ChainedProduct[]>("/GetProductChains").Count(x => x.MasterId == ids[0]));

            var rest = _server.Post<WrappedProduct[]>("/removeChainProduct", new[] { new { ProductId = ids[0] }, new { ProductId = ids[2] } });
            Assert.Equal(new[] { "Burger" }, rest.Select(x => x.ProductName));
            Assert.Equal(new[] { "Burger" }, _server.Post<WrappedProduct[]>("/getProductSet", new { ProductId = ids[0] }).Select(x => x.ProductName));
        }

        [Fact]
        public void ProductLookup_ByPluAndBarcode_UnknownCodeGivesEmptyListAndNoProduct()
        {
            _server.Post("/SaveProduct", JsonConvert.SerializeObject(new WrappedProduct
            {
                ProductName = "Wasser", ProductPlu = "200", ProductBarcode = "4000000000200", ProductPrice = 1.5f,
                ProductCategoryId = _server.Category, ProductTaxId = _server.TaxId(19)
            }));

            var byPlu = _server.Post<Product[]>("/GetProductsByPlu", "200").Single();
            Assert.Equal("Wasser", _server.Post<Product[]>("/GetProductsByBarcode", "4000000000200").Single().Name);
            Assert.Equal("4000000000200", _server.Get<string>("/BarcodeByProduct?productId=" + byPlu.Id));
            Assert.Empty(_server.Post<Product[]>("/GetProductsByPlu", "99999"));
            Assert.Empty(_server.Post<Product[]>("/GetProductsByBarcode", "0000000000000"));
            Assert.Null(_server.Post<Product>("/GetProductById", 424242));
        }

        [Fact]
        public void PrintLowStockItems_PrintsProductsAtOrBelowTheLimitOnTheDefaultPrinter()
        {
            var kitchen = _server.Get<PrinterDriver[]>("/GetPrinterDrivers").Single(x => x.Name == "Küche").Id;
            _server.Post("/SaveSpecificConfig", JsonConvert.SerializeObject(new SettingsParameter("DEFAULT_PRINTER_ID", kitchen.ToString())));
            _server.Post("/SaveSpecificConfig", JsonConvert.SerializeObject(new SettingsParameter("MESSAGE_BY_PRODUCT_CONSISTED_LITTLE_AS", "3")));
            foreach (var (name, stock) in new[] { ("Restposten", 2), ("Vorrat", 50) })
                _server.Post("/SaveProduct", JsonConvert.SerializeObject(new WrappedProduct
                    { ProductName = name, ProductPlu = name, ProductPrice = 1, ProductInventoryCount = stock, ProductCategoryId = _server.Category, ProductTaxId = _server.TaxId(19) }));

            // the device listener of the calling till (:8005 on 127.0.0.1)
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add("http://127.0.0.1:8005/");
                listener.Start();
                var print = System.Threading.Tasks.Task.Run(() =>
                {
                    var context = listener.GetContext();
                    string body;
                    using (var reader = new StreamReader(context.Request.InputStream)) body = reader.ReadToEnd();
                    context.Response.Close(System.Text.Encoding.UTF8.GetBytes("true"), false);
                    return (context.Request.Url.AbsolutePath, JsonConvert.DeserializeObject<PrisaLor.Containers.PrintRequest>(body));
                });

                Assert.Equal("true", _server.Get("/PrintLowStockItems").Body);

                var (path, request) = print.Result;
                var text = System.Text.Encoding.ASCII.GetString(request.Payload);
                Assert.Equal(new object[] { "/print", "kueche" }, new object[] { path, request.PrinterName });
                Assert.Contains("Mindestbestand 3", text);
                Assert.Contains("Restposten Restposten: 2", text);
                Assert.DoesNotContain("Vorrat", text);
            }
        }

        [Fact]
        public void User_SavedWithoutRights_LogsInByPinAndMagneticKey_ThenRenamedNewPinAndDeleted()
        {
            // the till sends a user without its rights list: status, aktiv and the magnetic key must still be written
            var users = _server.Post<User[]>("/SaveUser?me=" + _server.Session, new { Name = "Kellner", Login = "kellner", Password = "4242", MagneticKey = "MK-4242" });
            var waiter = users.Single(x => x.Login == "kellner");
            Assert.Equal("", waiter.Password);
            Assert.Equal("MK-4242", waiter.MagneticKey);

            var byPin = _server.Post<string>("/LoginPlebUser", new { PotzWord = "4242" });
            var byKey = _server.Post<string>("/LoginUserMagnetic", new { PotzWord = "MK-4242" });
            Assert.Equal("Kellner", _server.Get<User>("/GetActiveUser?me=" + byPin).Name);
            Assert.Equal("Kellner", _server.Get<User>("/GetActiveUser?me=" + byKey).Name);
            Assert.Equal("0", _server.Post<string>("/LoginUser", new { PotzWord = "4242" }));

            waiter.Name = "Oberkellner";
            waiter.Password = "";
            _server.Post("/SaveUser?me=" + _server.Session, JsonConvert.SerializeObject(waiter));
            Assert.Contains(_server.Get<User[]>("/GetUsers"), x => x.Id == waiter.Id && x.Name == "Oberkellner");
            Assert.NotEqual("0", _server.Post<string>("/LoginPlebUser", new { PotzWord = "4242" }));
            waiter.Password = "4343";
            // once a user exists, only the first user's session may save or delete users
            Assert.Equal(HttpStatusCode.BadRequest, _server.Post("/SaveUser", JsonConvert.SerializeObject(waiter)).Status);
            Assert.NotEqual("0", _server.Post<string>("/LoginPlebUser", new { PotzWord = "4242" }));
            _server.Post("/SaveUser?me=" + _server.Session, JsonConvert.SerializeObject(waiter));
            Assert.Equal("0", _server.Post<string>("/LoginPlebUser", new { PotzWord = "4242" }));
            Assert.NotEqual("0", _server.Post<string>("/LoginPlebUser", new { PotzWord = "4343" }));
            // /SavePassword sets the password of the session's own user, and none without a session
            Assert.Equal("false", _server.Post("/SavePassword?me=" + waiter.Id, "\"4444\"").Body);
            Assert.Equal("true", _server.Post("/SavePassword?me=" + _server.Post<string>("/LoginPlebUser", new { PotzWord = "4343" }), "\"4444\"").Body);
            Assert.NotEqual("0", _server.Post<string>("/LoginPlebUser", new { PotzWord = "4444" }));

            Assert.Equal(HttpStatusCode.BadRequest, _server.Post("/DeleteUser", JsonConvert.SerializeObject(waiter)).Status);
            _server.Post("/DeleteUser?me=" + _server.Session, JsonConvert.SerializeObject(waiter));
            Assert.DoesNotContain(_server.Get<User[]>("/GetUsers"), x => x.Id == waiter.Id);
            Assert.Equal("0", _server.Post<string>("/LoginUserMagnetic", new { PotzWord = "MK-4242" }));
        }

        [Fact]
        public void UsersPage_OnlyForTheFirstUser()
        {
            Assert.Equal(HttpStatusCode.OK, _server.Get("/Users?me=" + _server.Session).Status);
            var other = _server.Post<User[]>("/SaveUser?me=" + _server.Session, new { Name = "Gast", Login = "gast", Password = "5151", MagneticKey = "MK-5151" });
            Assert.Equal(HttpStatusCode.BadRequest, _server.Get("/Users?me=" + _server.Post<string>("/LoginPlebUser", new { PotzWord = "5151" })).Status);
            _server.Post("/DeleteUser?me=" + _server.Session, JsonConvert.SerializeObject(other.Single(x => x.Login == "gast")));
        }

        [Fact]
        public void Customer_CreateFindChangeDelete_WithAnImage()
        {
            var created = _server.Post<Customer>("/SaveCustomerSingle", new Customer { CustomerName = "Meier", CustomerNumber = "K-1", CustomerCity = "Berlin" });
            Assert.NotEqual(0, created.CustomerId);
            Assert.Equal(created.CustomerId, _server.Get<Customer[]>("/GetCustomers?search=meI").Single().CustomerId);
            Assert.Empty(_server.Get<Customer[]>("/GetCustomers?search=Schulze"));

            var picture = Path.GetTempFileName();
            File.WriteAllText(picture, "Bild");
            using (var client = new WebClient())
                client.UploadFile($"http://127.0.0.1:{_server.Port}/UploadCustomerImage?me={created.CustomerId}", picture);
            File.Delete(picture);
            var image = _server.Post<CustomerToImage[]>("/GetCustomerImages", created.CustomerId).Single();
            Assert.Equal("Bild", _server.Get(image.ImageUrl).Body);
            Assert.Empty(_server.Post<CustomerToImage[]>("/DeleteCustomerImage", image));
            Assert.Equal(HttpStatusCode.NotFound, _server.Get(image.ImageUrl).Status);

            created.CustomerName = "Meier GmbH";
            Assert.Contains(_server.Post<Customer[]>("/SaveCustomer", created), x => x.CustomerName == "Meier GmbH");

            Assert.DoesNotContain(_server.Post<Customer[]>("/DeleteCustomer", created), x => x.CustomerId == created.CustomerId);
        }

        [Fact]
        public void Discount_CreateChangeDelete()
        {
            var discount = _server.Post<Discount[]>("/SaveDiscount?me=" + _server.Session, new { DiscountName = "Stammgast", DiscountValue = 10, IsPercentualDiscount = true })
                .Single(x => x.DiscountName == "Stammgast");

            var changed = _server.Post<Discount[]>("/SaveDiscount?me=" + _server.Session, new { discount.DiscountId, DiscountName = "Stammgast", DiscountValue = 15, IsPercentualDiscount = true });
            Assert.Equal(15f, changed.Single(x => x.DiscountId == discount.DiscountId).DiscountValue);
            Assert.Equal(15f, _server.Get<Discount[]>("/GetDiscounts").Single(x => x.DiscountId == discount.DiscountId).DiscountValue);

            Assert.DoesNotContain(_server.Post<Discount[]>("/DeleteDiscount?me=" + _server.Session, new { discount.DiscountId }), x => x.DiscountId == discount.DiscountId);
        }

        [Fact]
        public void CsvImport_TwoRowsAndMalformedRow_ImportsTheTwoAndReturnsTheFaultLines()
        {
            var file = Path.GetTempFileName();
            File.WriteAllText(file, "Name;Plu;Price;ProductBarcode\nTee;300;1.80;4000000000300\nKaffee;301;2.20;4000000000301\nkaputt;302;zwei Euro\n");
            string rows;
            using (var client = new WebClient())
                rows = System.Text.Encoding.UTF8.GetString(client.UploadFile($"http://127.0.0.1:{_server.Port}/CsvToProductRows?separator=;", file));
            File.Delete(file);

            var faults = JsonConvert.DeserializeObject<dynamic[]>(_server.Post("/RowCollectionToProducts",
                "{\"ColumnOptions\":[{\"Name\":\"Name\"},{\"Name\":\"Plu\"},{\"Name\":\"Price\"},{\"Name\":\"ProductBarcode\"}]," +
                "\"SelectedCategory\":{\"Id\":" + _server.Category + "},\"Rows\":" + rows + "}").Body);

            // the header line (no price) and the malformed line come back
            Assert.Equal(new[] { "Name", "kaputt" }, faults.Select(x => (string)x.Data[0].Data));
            var coffee = _server.Post<Product[]>("/GetProductsByBarcode", "4000000000301").Single();
            Assert.Equal(new object[] { "Kaffee", "301", 2.2f, _server.Category }, new object[] { coffee.Name, coffee.Plu, coffee.Price, coffee.CategoryId });
            Assert.Single(_server.Post<Product[]>("/GetProductsByPlu", "300"));
            Assert.Empty(_server.Post<Product[]>("/GetProductsByPlu", "302"));
        }

        [Fact]
        public void ImportParsing_AutoDelimiter_NoneColumnSkipped_UnparsableRowIsFaultLine()
        {
            // no delimiter given: the one that occurs more often wins; quotes are dropped
            var rows = ParseImport.CreateRowCollection(new[] { "\"Brot\";1,5;1", "Milch;0,9;zwei" }, ' ');
            Assert.Equal(new[] { "Brot", "1,5", "1" }, rows[0].Data.Select(x => x.Data));

            foreach (var row in rows)
            {
                row.Data[0].Name = "Name";
                row.Data[1].Name = "NONE";
                row.Data[2].Name = "SortId";
            }
            var faults = new System.Collections.Generic.List<PrisaLor.Containers.ImportRow>();
            var products = rows.ToObject<WrappedProduct>(ref faults);

            Assert.Equal("Milch", faults.Single().Data[0].Data);
            var bread = products.Single();
            Assert.Equal(new object[] { "Brot", 1, 0f }, new object[] { bread.Name, bread.SortId, bread.Price });
        }

        [Fact]
        public void ImportParsing_PriceWithPointOrComma_IsReadAsDecimalUnderAGermanCulture()
        {
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                var rows = ParseImport.CreateRowCollection(new[] { "Tee;2.20", "Kaffee;1,80" }, ';');
                foreach (var row in rows)
                {
                    row.Data[0].Name = "Name";
                    row.Data[1].Name = "Price";
                }
                var faults = new System.Collections.Generic.List<PrisaLor.Containers.ImportRow>();

                Assert.Equal(new[] { 2.2f, 1.8f }, rows.ToObject<WrappedProduct>(ref faults).Select(x => x.Price));
                Assert.Empty(faults);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void PressProduct_SavedFormat_MatchesScannedCodeByPrefixAndLength_PriceFromDigitsNineToTwelve()
        {
            _server.Post("/SavePressProduct", JsonConvert.SerializeObject(new BarcodeFormat
            {
                BarcodeFormatName = "Zeitschrift", BarcodeFormatPrefix = "977", BarcodeFormatLength = 13, BarcodeFormatTaxId = _server.TaxId(7)
            }));

            var format = _server.Post<BarcodeFormat>("/GetBarcodeFormatByBarcode?me=" + _server.Session, "9770000003455");

            Assert.Equal(new object[] { "Zeitschrift", 7f }, new object[] { format.BarcodeFormatName, format.BarcodeFormatTax });
            Assert.Equal(3.45f, format.GetBarcodeFormatPrice("9770000003455"));
            Assert.Null(_server.Post<BarcodeFormat>("/GetBarcodeFormatByBarcode?me=" + _server.Session, "97700000345"));
            Assert.Equal(HttpStatusCode.BadRequest, _server.Post("/GetBarcodeFormatByBarcode?me=unbekannt", "\"9770000034505\"").Status);
        }

        [Fact]
        public void ImageUploads_AreServedUnderUserImages_KitchenImageDeletedAgain()
        {
            var file = Path.GetTempFileName();
            File.WriteAllText(file, "Logo");
            string url;
            using (var client = new WebClient())
                url = System.Text.Encoding.UTF8.GetString(client.UploadFile($"http://127.0.0.1:{_server.Port}/UploadImage", file));
            Assert.Equal("/user/images/" + Path.GetFileName(file), url);
            Assert.Equal("Logo", _server.Get(url).Body);
            File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "FenviZaImages", Path.GetFileName(file)));

            // a 1x1 bitmap, stored as KitchenImage<me>.bmp where the kitchen print template looks for it
            File.WriteAllBytes(file, Convert.FromBase64String("Qk06AAAAAAAAADYAAAAoAAAAAQAAAAEAAAABABgAAAAAAAQAAAAAAAAAAAAAAAAAAAAAAAAAAAD/AA=="));
            using (var client = new WebClient())
                client.UploadFile($"http://127.0.0.1:{_server.Port}/UploadKitchenImage?me=4711", file);
            File.Delete(file);
            Assert.Equal(HttpStatusCode.OK, _server.Get("/user/images/KitchenImage4711.bmp").Status);
            Assert.True(File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "FenviZaImages", "KitchenImage4711.bmp")));
            _server.Post("/DeleteKitchenImage?me=4711", "{}");
            Assert.Equal(HttpStatusCode.NotFound, _server.Get("/user/images/KitchenImage4711.bmp").Status);
        }

        [Fact]
        public void FirstUseSetup_ClearsTheSalesAndLogsWhoDidIt()
        {
            _server.Sql("INSERT INTO storage.tbl_paymentreceipts (bonNumber) VALUES (1)");

            Assert.Equal("false", _server.Post("/FirstUseSetup?me=" + _server.Session, "{}").Body);

            Assert.Equal(0L, Convert.ToInt64(_server.Sql("SELECT COUNT(*) FROM storage.tbl_paymentreceipts")));
            Assert.Equal("Chef", _server.Sql("SELECT Comment FROM log.events WHERE EventType = 'FIRSTRUN_SETUP'"));
            Assert.Equal(HttpStatusCode.BadRequest, _server.Post("/FirstUseSetup?me=unbekannt", "{}").Status);
        }

        [Fact]
        public void CompanyInfo_Saved_WritesReceiptHeaderTemplateAndConfig()
        {
            var company = JsonConvert.SerializeObject(new
            {
                CompanyName = "Imbiss am Eck", CompanyAdress = "Hauptstr. 1", CompanyCity = "Berlin", CompanyPhone = "030 123",
                PrintName = true, PrintAdress = true, PrintPhone = false
            });
            Assert.Equal(HttpStatusCode.BadRequest, _server.Post("/CompanyInfo", company).Status);
            Assert.NotEqual("Imbiss am Eck", (string)_server.Get<dynamic[]>("/CompanyInfoVm")[0].CompanyName);
            _server.Post("/CompanyInfo?me=" + _server.Session, company);

            var header = File.ReadAllLines(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                "BlitzKasseSettings", "Templates", "Bon_header.tpl"));
            Assert.Equal(new[] { "Imbiss am Eck", "<br>", "Hauptstr. 1", "<br>" }, header);
            var info = _server.Get<dynamic[]>("/CompanyInfoVm")[0];
            Assert.Equal("Imbiss am Eck", (string)info.CompanyName);
            Assert.True((bool)info.PrintAdress);
            Assert.False((bool)info.PrintPhone);
        }
    }

    /// <summary>
    /// The office views that depend on the edition (SOFTWARE_EDITION): gastronomy, and retail "HandelJ".
    /// </summary>
    [Collection("PrisaLor server")]
    public class EditionViewTests : IClassFixture<PrisaLorServer>
    {
        private readonly PrisaLorServer _server;

        public EditionViewTests(PrisaLorServer server)
        {
            _server = server;
        }

        private string Login() => JsonConvert.DeserializeObject<string>(_server.Post("/LoginUser", "{\"PotzWord\":\"7777\"}").Body);

        [Fact]
        public void HandelJEdition_ServesRetailMenuAndRetailInventory()
        {
            _server.Post("/SaveUser", "{\"Name\":\"Chef\",\"Password\":\"7777\",\"Settings\":" +
                                      JsonConvert.SerializeObject(Enumerable.Repeat(true, Constants.UserSettingsArrayLength)) + "}");
            Assert.Contains("<title>Backoffice</title>", _server.Get("/").Body);
            Assert.Contains("Artikelverwaltung (Gastronomie)", _server.Get("/Inventory?me=" + Login()).Body);

            _server.StopServer();
            Constants.MySqlConnection = _server.Connection;
            SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("SOFTWARE_EDITION", "HandelJ")).Wait();
            _server.StartServer();

            Assert.Contains("<title>Backoffice Handel J</title>", _server.Get("/").Body);
            Assert.Contains("Artikelverwaltung (Handel J)", _server.Get("/Inventory?me=" + Login()).Body);
            Assert.Equal(HttpStatusCode.BadRequest, _server.Get("/Inventory?me=unbekannt").Status);
        }
    }

    /// <summary>
    /// /ResetInventory on its own server: it empties the master-data tables the other tests build on.
    /// </summary>
    [Collection("PrisaLor server")]
    public class InventoryResetTests : IClassFixture<PrisaLorServer>
    {
        private readonly PrisaLorServer _server;

        public InventoryResetTests(PrisaLorServer server)
        {
            _server = server;
        }

        [Fact]
        public void ResetInventory_EmptiesAdditionsSupplementsAndCustomers()
        {
            _server.Post("/SaveUser", "{\"Name\":\"Chef\",\"Password\":\"8888\",\"Settings\":" +
                                      JsonConvert.SerializeObject(Enumerable.Repeat(true, Constants.UserSettingsArrayLength)) + "}");
            var session = JsonConvert.DeserializeObject<string>(_server.Post("/LoginUser", "{\"PotzWord\":\"8888\"}").Body);
            _server.Post("/SaveAddition?me=" + session, "{\"Name\":\"Sahne\"}");
            _server.Post("/SaveSupplement", "{\"Name\":\"groß\",\"CategoryId\":1}");
            _server.Post("/SaveCustomerSingle", "{\"CustomerName\":\"Meier\"}");

            _server.Post("/ResetInventory?me=" + session, "{}");

            foreach (var table in new[] { "tbl_additions", "tbl_supplements", "tbl_customers" })
                Assert.Equal(0L, Convert.ToInt64(_server.Sql("SELECT COUNT(*) FROM settings." + table)));
            Assert.Equal("[]", _server.Get("/GetCustomers").Body);
        }
    }
}
