/*
 * Wraps the REST routes of the Express-Kasse server for the client. Each method sends one request
 * through RestCommunication (GET, POST, PUT, DELETE, a bodiless call or a file transfer) and turns
 * the JSON reply into model objects with Newtonsoft.Json. Lists and settings that views bind to
 * live in static fields and are loaded on the first read of their property, so every instance of
 * the class shares one cache. Save and delete methods replace a cached list with the list the
 * server sends back, and go through the property setter so PropertyChanged fires. A login method
 * must run first, because many routes append SessionId as the me query parameter.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Runtime;
using System.Threading.Tasks;
using IxnoNo;
using IxnoNo.SpecialNeedsConfig;
using IxnoNo.Wrappers;
using IxnoNo.Wrappers.Ecr;
using ExpressKasseHandelNet.Utilities;
using ExpressKasseHandelNet.Wrappers;
using Newtonsoft.Json;
using Formatting = Newtonsoft.Json.Formatting;
using PrinterDriver = IxnoNo.PrinterDriver;
using IxnoNo.Wrappers.Invoice;

namespace ExpressKasseHandelNet.HttpUtilities.Services
{
    /// <summary>
    /// Alle Axios-Funktionen zur Express-Kasse
    /// </summary>
    public class HttpDataService : INotifyPropertyChanged
    {
        /// <summary>
        /// All backing fields are static, so every HttpDataService instance reads and writes the
        /// same values. PropertyChanged is an instance event, though, so only the instance whose
        /// setter ran notifies its own listeners.
        /// </summary>
        private static string _sessionId;
        private static User _activeUser;
        private static BindingList<User> _users;
        private static Level _activeLevel;
        private static LevelDetail _activeLevelDetail;
        private static Customer _activeCustomer;
        private static Category _activeCategory;
        private static ObservableCollection<Area> _areas;
        private static Area _activeArea;
        private static BindingList<CompositeOrderItem> _orders;
        private static ObservableCollection<PrinterDriver> _printers;
        private static BindingList<Tax> _taxes;
        private static ObservableCollection<PrintersInCategory> _categoryPrinters;
        private static ObservableCollection<Discount> _discounts;
        private static ObservableCollection<CompositeOrderItem> _activeTransferItems;
        private static ObservableCollection<Level> _levels;
        private static ObservableCollection<LevelDetail> _levelDetails;
        private static Level _activeTransferLevel;
        private static LevelDetail _activeTransferDetail;
        private static ObservableCollection<LevelDetail> _transferLevelDetails;
        private static ObservableCollection<ChainedProduct> _productChains;
        private static ObservableCollection<ProductAddition> _additions;
        private static BindingList<Customer> _customers;
        private static ObservableCollection<ProductSupplement> _supplements;
        /// <summary>
        /// Filled on the first read of ExpressSettings from GetExpressSettings, which falls back to
        /// a default object when the reply cannot be parsed.
        /// </summary>
        private static SpecialNeedsPosSettings _expressSettings;
        /// <summary>
        /// Filled on the first read of CurrentConfig through the static GetConfig;
        /// SendEcPaymentRequest reads it to choose its route.
        /// </summary>
        private static Config _currentConfig;
        private static BindingList<Product> _products;
        private static BindingList<Category> _categories;

        #region Properties

        /// <summary>
        /// Set by the login methods. Routes built as "...?me=" + SessionId send an empty me value
        /// while this is still null, because concatenating null yields an empty string.
        /// </summary>
        public string SessionId
        {
            get => _sessionId;
            set
            {
                _sessionId = value;
                OnPropertyChanged("SessionId");
            }
        }

        public SpecialNeedsPosSettings ExpressSettings
        {
            // The first read, or any read after the field was set to null, calls
            // GetExpressSettings and keeps the result; this setter raises no PropertyChanged.
            get => _expressSettings ?? (_expressSettings = GetExpressSettings());
            set { _expressSettings = value; }
        }

        public User ActiveUser
        {
            // Never returns null: when no user is set, an empty User is created and stored, so
            // later reads return that same object. This lazy assignment goes to the field directly
            // and raises no PropertyChanged.
            get => _activeUser ?? (_activeUser = new User { });
            set
            {
                _activeUser = value;
                OnPropertyChanged("ActiveUser");
            }
        }

        public BindingList<User> Users
        {
            // The first read passes GetUsers to AsyncHelpers.RunSync and wraps the returned list.
            // A JSON null reply would make the BindingList constructor throw
            // ArgumentNullException. The setter, used by SaveUser and DeleteUser, raises no
            // PropertyChanged.
            get => _users ?? (_users = new BindingList<User>(AsyncHelpers.RunSync(GetUsers)));
            set => _users = value;
        }

        public Level ActiveLevel
        {
            // Same pattern as ActiveUser: an empty Level stands in until SelectLevelAsync or a
            // caller assigns a real one.
            get => _activeLevel ?? (_activeLevel = new Level { });
            set
            {
                _activeLevel = value;
                OnPropertyChanged("ActiveLevel");
            }
        }

        public LevelDetail ActiveLevelDetail
        {
            // An empty LevelDetail is stored on first read; SelectLevelDetailAsync swaps in the
            // chosen detail.
            get => _activeLevelDetail ?? (_activeLevelDetail = new LevelDetail { });
            set
            {
                _activeLevelDetail = value;
                OnPropertyChanged("ActiveLevelDetail");
            }
        }

        public Customer ActiveCustomer
        {
            // Returns a stored empty Customer when none was chosen, so bindings never receive
            // null.
            get => _activeCustomer ?? (_activeCustomer = new Customer { });
            set
            {
                _activeCustomer = value;
                OnPropertyChanged("ActiveCustomer");
            }
        }

        public Config CurrentConfig
        {
            // The first read downloads the config with GetConfig and keeps it. Setting the
            // property to null makes the next read download it again.
            get => _currentConfig ?? (_currentConfig = GetConfig());
            set
            {
                _currentConfig = value;
                OnPropertyChanged("CurrentConfig");
            }
        }

        public BindingList<Product> Products
        {
            // Loaded once from GetProductsAsync. SaveProduct and DeleteProduct later assign the
            // server's reply here, which replaces the whole list and raises PropertyChanged.
            get => _products ?? (_products = new BindingList<Product>(AsyncHelpers.RunSync(GetProductsAsync)));
            set
            {
                _products = value;
                OnPropertyChanged("Products");
            }
        }
        public BindingList<Category> Categories
        {
            // Only categories with Id > 0 survive the initial load: ids 0, 3 and 7 give a list
            // holding 3 and 7. SaveCategory and DeleteCategory assign the server reply through the
            // setter without this filter.
            get => _categories ??
                   (_categories =
                       new BindingList<Category>(AsyncHelpers.RunSync(GetCategoriesAsync)
                           .Where(x => x.Id > 0)
                           .ToList()));
            set
            {
                _categories = value;
                OnPropertyChanged("Categories");
            }
        }


        public Category ActiveCategory
        {
            // No lazy default here: ActiveCategory stays null until a caller sets it, unlike
            // ActiveLevel or ActiveArea.
            get => _activeCategory;
            set
            {
                _activeCategory = value;
                OnPropertyChanged("ActiveCategory");
            }
        }

        public ObservableCollection<Area> Areas
        {
            // Areas load once from GetAreasAsync; a null reply would make the ObservableCollection
            // constructor throw.
            get => _areas ?? (_areas = new ObservableCollection<Area>(AsyncHelpers.RunSync(GetAreasAsync)));
            set
            {
                _areas = value;
                OnPropertyChanged("Areas");
            }
        }

        public Area ActiveArea
        {
            // Empty Area placeholder on first read, stored so later reads return the same object.
            get => _activeArea ?? (_activeArea = new Area { });
            set
            {
                _activeArea = value;
                OnPropertyChanged("ActiveArea");
            }
        }

        public BindingList<CompositeOrderItem> Orders
        {
            // Loads every order through GetAllCompositeOrders, not just this session's orders,
            // which GetSessionCompositeOrderItemAsync fetches.
            get => _orders ?? (_orders = new BindingList<CompositeOrderItem>(AsyncHelpers.RunSync(GetCompositeOrderItemsAsync)));
            set
            {
                _orders = value;
                OnPropertyChanged("Orders");
            }
        }

        public ObservableCollection<PrinterDriver> Printers
        {
            // Printer drivers load once; nothing in this class reloads them, so refreshing means
            // assigning a new collection.
            get => _printers ?? (_printers = new ObservableCollection<PrinterDriver>(AsyncHelpers.RunSync(GetPrinterDriversAsync)));
            set
            {
                _printers = value;
                OnPropertyChanged("Printers");
            }
        }

        public BindingList<Tax> Taxes
        {
            // SaveTaxRates posts this list and then swaps it for the server's reply.
            get => _taxes ?? (_taxes = new BindingList<Tax>(AsyncHelpers.RunSync(GetTaxesAsync)));
            set
            {
                _taxes = value;
                OnPropertyChanged("Taxes");
            }
        }

        public ObservableCollection<PrintersInCategory> CategoryPrinters
        {
            // Category-to-printer links load once from GetPrintersInCategoriesAsync.
            get => _categoryPrinters ?? (_categoryPrinters =
                       new ObservableCollection<PrintersInCategory>(AsyncHelpers
                           .RunSync(GetPrintersInCategoriesAsync)));
            set
            {
                _categoryPrinters = value;
                OnPropertyChanged("CategoryPrinters");
            }
        }

        public ObservableCollection<Discount> Discounts
        {
            // GetDiscountsAsync maps a null reply to an empty list, so this getter always has a
            // non-null source.
            get => _discounts ?? (_discounts = new ObservableCollection<Discount>(AsyncHelpers.RunSync(GetDiscountsAsync)));
            set
            {
                _discounts = value;
                OnPropertyChanged("Discounts");
            }
        }

        public ObservableCollection<Level> Levels
        {
            // Levels load once from the GetLevels route.
            get => _levels ?? (_levels = new ObservableCollection<Level>(AsyncHelpers.RunSync(GetLevelsAsync)));
            set
            {
                _levels = value;
                OnPropertyChanged("Levels");
            }
        }

        public ObservableCollection<LevelDetail> LevelDetails
        {
            // Level details load once from the GetLevelDetails route.
            get => _levelDetails ?? (_levelDetails = new ObservableCollection<LevelDetail>(AsyncHelpers.RunSync(GetLevelDetailsAsync)));
            set
            {
                _levelDetails = value;
                OnPropertyChanged("LevelDetails");
            }
        }

        public ObservableCollection<LevelDetail> TransferLevelDetails
        {
            // Loads from the same route as LevelDetails but into a separate collection, so changes
            // to one list do not show up in the other.
            get => _transferLevelDetails ?? (_transferLevelDetails = new ObservableCollection<LevelDetail>(AsyncHelpers.RunSync(GetLevelDetailsAsync)));
            set
            {
                _transferLevelDetails = value;
                OnPropertyChanged("TransferLevelDetails");
            }
        }

        public ObservableCollection<ChainedProduct> ProductChains
        {
            // Product chains load once via the parameterless GetChainedProducts overload.
            get => _productChains ?? (_productChains = new ObservableCollection<ChainedProduct>(AsyncHelpers.RunSync(GetChainedProducts)));
            set
            {
                _productChains = value;
                OnPropertyChanged("ProductChains");
            }
        }

        public ObservableCollection<ProductAddition> Additions
        {
            // Additions load once via GetProductAdditions.
            get => _additions ?? (_additions = new ObservableCollection<ProductAddition>(AsyncHelpers.RunSync(GetProductAdditions)));
            set
            {
                _additions = value;
                OnPropertyChanged("Additions");
            }
        }

        public BindingList<Customer> Customers
        {
            // Loading customers also triggers one image request per customer inside
            // GetCustomersAsync, so the first read grows with the customer count.
            get => _customers ?? (_customers = new BindingList<Customer>(AsyncHelpers.RunSync(GetCustomersAsync)));
            set
            {
                _customers = value;
                OnPropertyChanged("Customers");
            }
        }

        public ObservableCollection<ProductSupplement> Supplements
        {
            // Supplements load once; the setter below stores the value without raising
            // PropertyChanged.
            get =>
                _supplements ?? (_supplements =
                    new ObservableCollection<ProductSupplement>(AsyncHelpers.RunSync(GetProductSupplementsAsync)));
            set => _supplements = value;
        }

        public Level ActiveTransferLevel
        {
            // Stays null until set; no placeholder is created for the transfer target.
            get => _activeTransferLevel;
            set
            {
                _activeTransferLevel = value;
                OnPropertyChanged("ActiveTransferLevel");
            }
        }

        public LevelDetail ActiveTransferDetail
        {
            // Transfer detail is null until assigned, unlike ActiveLevelDetail.
            get => _activeTransferDetail;
            set
            {
                _activeTransferDetail = value;
                OnPropertyChanged("ActiveTransferDetail");
            }
        }

        #endregion

        /// <summary>
        /// Returns a freshly downloaded config without storing it in CurrentConfig.
        /// </summary>
        public async Task<Config> GetConfigAsync()
        {
            return await RestCommunication.DownloadConfigAsync();
        }

        /// <summary>
        /// Static, so it can be called without an instance; the CurrentConfig getter uses it for
        /// its lazy load.
        /// </summary>
        public static Config GetConfig()
        {
            return RestCommunication.DownloadConfig();

        }

        public async Task<bool> PrintCriticalConsistencyAsync()
        {
            // Asks the server to print low-stock items; the reply is read as a JSON boolean.
            var ack = await RestCommunication.DownloadObjectAsync("PrintLowStockItems");
            return JsonConvert.DeserializeObject<bool>(ack);
        }

        /// <summary>
        /// Returns every category, including entries with Id &lt;= 0 that the Categories property
        /// drops.
        /// </summary>
        public async Task<List<Category>> GetCategoriesAsync()
        {
            var content = await RestCommunication.DownloadObjectAsync("GetCategories");
            return JsonConvert.DeserializeObject<List<Category>>(content);
        }
        public async Task<List<Category>> GetCategoriesByModeAsync(int areaMode)
        {
            // The area mode is posted as the body. The reply is read as an array and copied to a
            // list, so a JSON null reply makes ToList throw ArgumentNullException.
            var content = await RestCommunication.PostToServerAsync(areaMode, "SelectCategoryByMode");
            return JsonConvert.DeserializeObject<Category[]>(content).ToList();
        }

        public async Task<List<Product>> GetProductsAsync()
        {
            var content = await RestCommunication.DownloadObjectAsync("GetProducts");
            return JsonConvert.DeserializeObject<List<Product>>(content);
        }

        public async Task<List<Product>> GetProductsByPluAsync(string plu)
        {
            // The PLU string is posted as the body, not put into the route.
            var content = await RestCommunication.PostToServerAsync(plu, "GetProductsByPlu");
            return JsonConvert.DeserializeObject<List<Product>>(content);
        }

        public async Task<List<Area>> GetAreasAsync()
        {
            var content = await RestCommunication.DownloadObjectAsync("GetAreas");
            return JsonConvert.DeserializeObject<List<Area>>(content);
        }

        public async Task<List<LevelDetail>> GetLevelDetailsAsync()
        {
            var content = await RestCommunication.DownloadObjectAsync("GetLevelDetails");
            return JsonConvert.DeserializeObject<List<LevelDetail>>(content);
        }

        public async Task<List<Level>> GetLevelsAsync()
        {
            var content = await RestCommunication.DownloadObjectAsync("GetLevels");
            return JsonConvert.DeserializeObject<List<Level>>(content);
        }

        public async Task<List<Level>> GetLevelsAndDetailsAsync()
        {
            // Uses the GetLevelsAndDetails route; the reply is read into the same List<Level>
            // shape as GetLevelsAsync.
            var content = await RestCommunication.DownloadObjectAsync("GetLevelsAndDetails");
            return JsonConvert.DeserializeObject<List<Level>>(content);
        }

        public async Task<List<CompositeOrderItem>> GetCompositeOrderItemsAsync()
        {
            var content = await RestCommunication.DownloadObjectAsync("GetAllCompositeOrders");
            return JsonConvert.DeserializeObject<List<CompositeOrderItem>>(content);
        }

        /// <summary>
        /// Synchronous twin of GetCompositeOrderItemsAsync on the same route.
        /// </summary>
        public List<CompositeOrderItem> GetCompositeOrderItems()
        {
            var content = RestCommunication.DownloadObject("GetAllCompositeOrders");
            return JsonConvert.DeserializeObject<List<CompositeOrderItem>>(content);
        }

        public async Task<List<ProductAddition>> GetProductAdditions()
        {
            // Feeds the Additions property on its first read.
            var content = await RestCommunication.DownloadObjectAsync("GetAdditions");
            return JsonConvert.DeserializeObject<List<ProductAddition>>(content);
        }

        public async Task<List<User>> GetUsers()
        {
            // Feeds the Users property; the list itself is not stored here.
            var content = await RestCommunication.DownloadObjectAsync("GetUsers");
            return JsonConvert.DeserializeObject<List<User>>(content);
        }

        public async Task<List<PrinterDriver>> GetPrinterDriversAsync()
        {
            var content = await RestCommunication.DownloadObjectAsync("GetPrinterDrivers");
            return JsonConvert.DeserializeObject<List<PrinterDriver>>(content);
        }

        public async Task<List<Tax>> GetTaxesAsync()
        {
            var content = await RestCommunication.DownloadObjectAsync("GetTaxes");
            return JsonConvert.DeserializeObject<List<Tax>>(content);
        }

        public void SaveTaxRates()
        {
            // Reading Taxes here loads the rates first if they were never read, then posts the
            // current list as a plain List<Tax>.
            var ack = RestCommunication.PostToServer(Taxes.ToList(), "SaveTaxRates");
            List<Tax> dataObjects;
            try
            {
                // A reply that cannot be parsed leaves the cached rates unchanged instead of
                // raising the parse error.
                dataObjects = JsonConvert.DeserializeObject<List<Tax>>(ack);
            }
            catch (Exception exception)
            {
                dataObjects = null;
            }
            // A parsed, non-null list replaces Taxes through the setter, so PropertyChanged fires.
            if (dataObjects != null)
                Taxes = new BindingList<Tax>(dataObjects);
        }

        public async Task<List<HappyHour>> GetHappyHoursAsync()
        {
            var content = await RestCommunication.DownloadObjectAsync("GetHappyHours");
            return JsonConvert.DeserializeObject<List<HappyHour>>(content);
        }

        public async Task<List<Customer>> GetCustomersAsync()
        {
            var content = await RestCommunication.DownloadObjectAsync("GetCustomers");
            // A null reply becomes an empty array, so the loop and ToList below run over no
            // customers.
            var customers = JsonConvert.DeserializeObject<Customer[]>(content) ?? new Customer[] { };

            foreach (var customer in customers)
            {
                // One extra request per customer, run through AsyncHelpers.RunSync inside the
                // loop: 20 customers mean 21 requests in all.
                var image = AsyncHelpers.RunSync(() => GetImagesFromCustomerAsync(customer.CustomerId));
                if (image != null && image.Count > 0)
                    customer.CustomerImageUrl = "http://" + RestCommunication.ServerUrl + ":8001" + image[0].ImageUrl;
            }
            return customers.ToList();
        }

        public async Task<List<CustomerToImage>> GetImagesFromCustomerAsync(int customerId)
        {
            // The customer id is posted as the body; GetCustomerImages is the synchronous twin on
            // the same route.
            var content =
                await RestCommunication.PostToServerAsync(customerId, "GetCustomerImages");
            return JsonConvert.DeserializeObject<List<CustomerToImage>>(content);
        }

        public async Task<List<Discount>> GetDiscountsAsync()
        {
            var content = await RestCommunication.DownloadObjectAsync("GetDiscounts");
            // A null reply becomes an empty list, unlike most getters here, which pass null
            // through.
            return (JsonConvert.DeserializeObject<Discount[]>(content) ?? new Discount[] { }).ToList();
        }

        public async Task<List<ProductSupplement>> GetProductSupplementsAsync()
        {
            var content = await RestCommunication.DownloadObjectAsync("GetSupplements");
            // Feeds the Supplements property on first read.
            return JsonConvert.DeserializeObject<List<ProductSupplement>>(content);
        }

        public async Task<List<ChainedProduct>> GetChainedProducts()
        {
            var content = await RestCommunication.DownloadObjectAsync("GetProductChains");
            // Parameterless overload for the whole chain list; the overload taking a master
            // product posts to getProductSet instead.
            return JsonConvert.DeserializeObject<List<ChainedProduct>>(content);
        }

        public async Task<List<PrintersInCategory>> GetPrintersInCategoriesAsync()
        {
            var content = await RestCommunication.DownloadObjectAsync("GetPrintersInCategories");
            return JsonConvert.DeserializeObject<List<PrintersInCategory>>(content);
        }

        public async Task<User> GetActiveUserAsync()
        {
            // The route starts with a slash and carries the session as me, so SessionId must be
            // set before this call, as the login methods do.
            var content = await RestCommunication.DownloadObjectAsync("/GetActiveUser?me=" + SessionId);
            return JsonConvert.DeserializeObject<User>(content);
        }

        public User GetActiveUser()
        {
            // Synchronous twin used by LoginSession.
            var content = RestCommunication.DownloadObject("/GetActiveUser?me=" + SessionId);
            return JsonConvert.DeserializeObject<User>(content);
        }

        /// <summary>
        /// Holt die letzte Rechnungsnummer, sollte keine vorhanden sein,
        /// wird null zurückgegeben #Kein Exception
        /// </summary>
        /// <returns></returns>
        public string GetLastReceiptId()
        {
            // Returns the raw reply text; unlike the other getters it is not passed through
            // JsonConvert.
            return RestCommunication.DownloadObject("lastReceiptId");
        }

        public async Task<Product> GetProductById(int id)
        {
            // The id is posted as the body rather than placed in the route.
            var content = await RestCommunication.PostToServerAsync(id, "GetProductById");
            return JsonConvert.DeserializeObject<Product>(content);
        }

        public async Task<Customer> SaveCustomerSingle(Customer toSave)
        {
            // Returns the customer the server sends back; the Customers cache is not updated here.
            var ack = await RestCommunication.PostToServerAsync(toSave, "SaveCustomerSingle");
            return JsonConvert.DeserializeObject<Customer>(ack);
        }

        public async Task<List<SoldProduct>> GetPaidOrdersByIdAsync(int id)
        {
            // The id is serialized to JSON text before posting, while other methods hand ints
            // straight to PostToServerAsync. The reply is read as an array, so a JSON null reply
            // makes ToList throw.
            var content = await RestCommunication.PostToServerAsync(JsonConvert.SerializeObject(id), "receiptProducts");
            return JsonConvert.DeserializeObject<SoldProduct[]>(content).ToList();
        }

        public async Task<List<PaidOrders>> GetAllPaidOrders()
        {
            // Receipt lookup list for the paid-orders view.
            var ack = await RestCommunication.DownloadObjectAsync("getLookupReceipts");
            return JsonConvert.DeserializeObject<List<PaidOrders>>(ack);
        }

        public async Task<List<Product>> GetProductsByBarcodeAsync(string barcode)
        {
            // The barcode is posted as the body; the reply may list several products.
            var content = await RestCommunication.PostToServerAsync(barcode, "GetProductsByBarcode");
            return JsonConvert.DeserializeObject<List<Product>>(content);
        }

        public List<Product> GetProductsByBarcode(string barcode)
        {
            // Synchronous twin of GetProductsByBarcodeAsync on the same route.
            var ack = RestCommunication.PostToServer(barcode, "GetProductsByBarcode");
            return JsonConvert.DeserializeObject<List<Product>>(ack);
        }

        public async Task<string> LoginSessionAsync(string loginPass)
        {
            // The password is wrapped in a PassWrapper and posted to LoginPlebUser.
            var ack = await RestCommunication.PostToServerAsync(new PassWrapper { PotzWord = loginPass }, "LoginPlebUser");
            // The reply is the session id as a JSON string; removing every double quote turns
            // "\"abc\"" into abc.
            SessionId = ack.Replace("\"", "");
            // Must come after SessionId is set, because GetActiveUserAsync sends SessionId as the
            // me parameter.
            ActiveUser = await GetActiveUserAsync();
            return SessionId;
        }

        public string LoginSession(string loginPass)
        {
            // Synchronous login with the same order: post, store SessionId, then fetch the user
            // with that id.
            var password = new PassWrapper
            {
                PotzWord = loginPass
            };
            var ack = RestCommunication.PostToServer(password, "LoginPlebUser");
            SessionId = ack.Replace("\"", "");
            ActiveUser = GetActiveUser();
            return SessionId;
        }

        public async Task<string> LoginSessionByMagneticKeyAsync(string magneticKey)
        {
            var ack = await RestCommunication.PostToServerAsync(new PassWrapper { PotzWord = magneticKey },
                "LoginUserMagnetic");
            // Here the reply is decoded with JsonConvert instead of quote stripping; for a plain
            // JSON string both give the same id.
            SessionId = JsonConvert.DeserializeObject<string>(ack);
            ActiveUser = await GetActiveUserAsync();
            return SessionId;
        }

        public async Task<bool> PrintUserPullAsync()
        {
            // HollowGet gets the session id as its own argument instead of a me query in the
            // route.
            return await RestCommunication.HollowGet("PrintUserReport", SessionId);
        }

        public bool PrintUserPull()
        {
            return RestCommunication.HollowGetSync("PrintUserReport", SessionId);
        }

        public void PrintTestPage(WrapedPrinterName name)
        {
            // The reply is ignored; the method returns nothing.
            RestCommunication.PostToServer(name, "TestNetworkPrinter");
        }

        public bool ReprintLastReceipt()
        {
            // Passes an empty string where PrintUserPull passes SessionId.
            return RestCommunication.HollowGetSync("ReprintLastReceipt", string.Empty);
        }

        /// <summary>
        /// Einlage bzw. Entnahme Beleg
        /// </summary>
        /// <param name="sum"></param>
        /// <param name="comment"></param>
        /// <param name="input"></param>
        /// <param name="output"></param>
        /// <returns></returns>
        public async Task<bool> InsertInputOutputAsync(float sum, string comment, bool input = false, bool output = false)
        {
            // Both flags are passed as given; this method does not check that exactly one of input
            // and output is set.
            var wrapper = new InputOutputReceiptWrapper
            {
                Sum = sum,
                Comment = comment,
                SessionId = SessionId,
                Input = input,
                Output = output
            };
            var ack = await RestCommunication.PostToServerAsync(wrapper, "InputOutputReceipt");
            return JsonConvert.DeserializeObject<bool>(ack);
        }

        public bool InsertInputOutput(float sum, string comment, bool input = false, bool output = false)
        {
            // Synchronous twin of InsertInputOutputAsync with the same wrapper and route.
            var wrapper = new InputOutputReceiptWrapper
            {
                Sum = sum,
                Comment = comment,
                SessionId = SessionId,
                Input = input,
                Output = output
            };
            var ack = RestCommunication.PostToServer(wrapper, "InputOutputReceipt");
            return JsonConvert.DeserializeObject<bool>(ack);
        }

        public async Task<bool> CreateCollectionReceiptAsync()
        {
            // Null body: the session id in the query is all this request sends.
            var ack = await RestCommunication.PostToServerAsync(null, "PrintRksvCollectionReceipt?me=" + SessionId);
            return JsonConvert.DeserializeObject<bool>(ack);
        }

        public async Task<bool> CrateMonthlyReceiptAsync()
        {
            // Same pattern as the collection receipt, on the monthly route.
            var ack = await RestCommunication.PostToServerAsync(null, "PrintRksvMonthlyReceipt?me=" + SessionId);
            return JsonConvert.DeserializeObject<bool>(ack);
        }

        public async Task<bool> CreateAnnualReceiptAsync()
        {
            // Same pattern again, on the annual route.
            var ack = await RestCommunication.PostToServerAsync(null, "PrintRksvAnnualReceipt?me=" + SessionId);
            return JsonConvert.DeserializeObject<bool>(ack);
        }

        public async Task<bool> SelectLevelDetailAsync(LevelDetail selectedLevelDetail)
        {
            // ActiveLevelDetail is cleared to an empty placeholder before the request, so
            // listeners see two changes and readers see the empty object while the post is
            // awaited.
            ActiveLevelDetail = new LevelDetail();
            var ack = await RestCommunication.PostToServerAsync(selectedLevelDetail, "SelectLevelDetail?me=" + SessionId);
            // The selection is stored whatever the server answers; the boolean reply is only
            // returned to the caller.
            ActiveLevelDetail = selectedLevelDetail;
            return JsonConvert.DeserializeObject<bool>(ack);
        }

        public async Task<bool> SelectLevelAsync(Level selectedLevel)
        {
            // Same clear-then-set order as SelectLevelDetailAsync, applied to ActiveLevel.
            ActiveLevel = new Level();
            var ack = await RestCommunication.PostToServerAsync(selectedLevel, "SelectLevel?me=" + SessionId);
            ActiveLevel = selectedLevel;
            return JsonConvert.DeserializeObject<bool>(ack);
        }

        public async Task<bool> BulkInsertCancellations(List<ReturnedOrderItem> toInsert)
        {
            // The whole list goes in one request, tagged with the session.
            var ack = await RestCommunication.PostToServerAsync(toInsert, "BulkInsertCancellations?me=" + SessionId);
            return JsonConvert.DeserializeObject<bool>(ack);
        }

        public async Task<bool> InsertCancellationAsync(ReturnedOrderItem toInsert)
        {
            // Single cancellation; InsertCancellation is the synchronous twin.
            var ack = await RestCommunication.PostToServerAsync(toInsert, "InsertCancellation?me=" + SessionId);
            return JsonConvert.DeserializeObject<bool>(ack);
        }

        public bool InsertCancellation(ReturnedOrderItem toInsert)
        {
            var ack = RestCommunication.PostToServer(toInsert, "InsertCancellation?me=" + SessionId);
            return JsonConvert.DeserializeObject<bool>(ack);
        }

        /// <summary>
        /// Erstellt aller Nutzerrechnungen
        /// </summary>
        /// <returns></returns>
        public bool ExecuteBalanceReceipt()
        {
            // Null body with the session in the query; the reply is read as a JSON boolean.
            var ack = RestCommunication.PostToServer(null, "BalanceReceipts?me=" + SessionId);
            return JsonConvert.DeserializeObject<bool>(ack);
        }

        /// <summary>
        /// Kücheninfo
        /// </summary>
        /// <returns></returns>
        public bool ExecuteReceiptSnippets()
        {
            // Same request shape as ExecuteBalanceReceipt, on the order-snippet route.
            var ack = RestCommunication.PostToServer(null, "PrintOrderSnippets?me=" + SessionId);
            return JsonConvert.DeserializeObject<bool>(ack);
        }

        public async Task<CompositeOrderItem> SaveChangesToCompositeOrder(CompositeOrderItem toSave)
        {
            // Returns the order as the server saved it; the Orders cache is not updated here.
            var ack = await RestCommunication.PostToServerAsync(toSave, "SaveCompositeOrder?me=" + SessionId);
            return JsonConvert.DeserializeObject<CompositeOrderItem>(ack);
        }

        public async Task<bool> FlattenOrdersQuantity(List<CompositeOrderItem> toFlatten)
        {
            // Posts the whole list with the session; only a success flag comes back.
            var ack = await RestCommunication.PostToServerAsync(toFlatten, "FlattenOrdersQuantity?me=" + SessionId);
            return JsonConvert.DeserializeObject<bool>(ack);
        }

        public async Task<CompositeOrderItem> AddOrder(ProductOrderWrapper toAdd)
        {
            // Adding an order goes through the SelectProduct route; the reply is the resulting
            // order item.
            var ack = await RestCommunication.PostToServerAsync(toAdd, "SelectProduct?me=" + SessionId);
            return JsonConvert.DeserializeObject<CompositeOrderItem>(ack);
        }

        public CompositeOrderItem AddOrderSync(ProductOrderWrapper toAdd)
        {
            var ack = RestCommunication.PostToServer(toAdd, "SelectProduct?me=" + SessionId);
            return JsonConvert.DeserializeObject<CompositeOrderItem>(ack);
        }

        public async Task<bool> SendReceiptAsync(ReceiptWrapper toSend)
        {
            // Returns only a success flag, while SendReceipt on the same route reads the reply as
            // a Receipt.
            var ack = await RestCommunication.PostToServerAsync(toSend, "ExecuteReceipt?me=" + SessionId);
            return JsonConvert.DeserializeObject<bool>(ack);
        }

        public Receipt SendReceipt(ReceiptWrapper toSend)
        {
            // Same route as SendReceiptAsync, but the reply is deserialized into a Receipt object.
            var ack = RestCommunication.PostToServer(toSend, "ExecuteReceipt?me=" + SessionId);
            return JsonConvert.DeserializeObject<Receipt>(ack);
        }

        public async Task<bool> AcceptReturnAsync(int receiptNumber)
        {
            // Reads the reply as a boolean, while AcceptReturn on the same route reads a list of
            // paid orders.
            var ack = await RestCommunication.PostToServerAsync(receiptNumber, "acceptReturn?me=" + SessionId);
            return JsonConvert.DeserializeObject<bool>(ack);
        }

        public async Task<bool> ReprintReceiptByReceiptNumberAsync(int receiptNumber)
        {
            // No session is sent for reprints.
            var ack = await RestCommunication.PostToServerAsync(receiptNumber, "reprintReceipt");
            return JsonConvert.DeserializeObject<bool>(ack);
        }

        public bool ReprintReceiptByReceiptNumber(int receiptNumber)
        {
            // Synchronous twin of ReprintReceiptByReceiptNumberAsync.
            var ack = RestCommunication.PostToServer(receiptNumber, "reprintReceipt");
            return JsonConvert.DeserializeObject<bool>(ack);
        }

        public async Task<bool> PrintBusinessReceiptByReceiptNumber(int receiptNumber)
        {
            // Business-receipt variant; also sent without a session.
            var ack = await RestCommunication.PostToServerAsync(receiptNumber, "reprintBusinessReceipt");
            return JsonConvert.DeserializeObject<bool>(ack);
        }

        /// <summary>
        /// Kategorierechner
        /// </summary>
        /// <param name="toSend"></param>
        /// <returns></returns>
        public async Task<bool> PrintTempReceiptAsync(ReceiptWrapper toSend)
        {
            // Async variant that returns the server's boolean reply.
            var ack = await RestCommunication.PostToServerAsync(toSend, "PrintTempReceipt?me=" + SessionId);
            return JsonConvert.DeserializeObject<bool>(ack);
        }

        public bool PrintTempReceipt(ReceiptWrapper toSend)
        {
            try
            {
                // The reply text is not read.
                RestCommunication.PostToServer(toSend, "PrintTempReceipt?me=" + SessionId);
                return true;
            }
            catch (Exception e)
            {
                return true;
            }
        }

        public async Task<bool> AcceptEulaAsync()
        {
            // Sends a fixed me value rather than SessionId.
            var ack = await RestCommunication.DownloadObjectAsync("SaveEulaRead?me=9376680");
            return JsonConvert.DeserializeObject<bool>(ack);
        }

        public async Task<bool> GetEulaStatusAsync()
        {
            // Reads the EULA state as a JSON boolean.
            var ack = await RestCommunication.DownloadObjectAsync("EulaStatus");
            return JsonConvert.DeserializeObject<bool>(ack);
        }

        public async Task<bool> CheckDemoAsync()
        {
            // Reads the demo state as a JSON boolean; CheckDemo is the synchronous twin.
            var ack = await RestCommunication.DownloadObjectAsync("CheckDemo");
            return JsonConvert.DeserializeObject<bool>(ack);
        }

        public bool CheckDemo()
        {
            var ack = RestCommunication.DownloadObject("CheckDemo");
            return JsonConvert.DeserializeObject<bool>(ack);
        }


        /// <summary>
        /// Updated die Datenbank gemäss JSON_string in index.js
        /// </summary>
        /// <returns>Boolean Flag ob es erfolgreich verlaufen ist</returns>
        public async Task<bool> UpdateDatabase()
        {
            // Triggers the server-side update and returns its boolean reply.
            var ack = await RestCommunication.DownloadObjectAsync("UpdateDatabase");
            return JsonConvert.DeserializeObject<bool>(ack);
        }

        /// <summary>
        /// Wird für den einmaligen Start der Software benötigt um die
        /// Datenbank zu updaten
        /// </summary>
        /// <returns></returns>
        public static async Task<bool> UpdateDatabaseStatic()
        {
            // Static, so it can be called without an instance; otherwise the same request as
            // UpdateDatabase.
            var ack = await RestCommunication.DownloadObjectAsync("UpdateDatabase");
            return JsonConvert.DeserializeObject<bool>(ack);
        }

        public async Task<BarcodeFormat> GetBarcodeFormatByBarcodeAsync(string barcode)
        {
            // The barcode is posted as the body and the session goes into the query.
            var ack = await RestCommunication.PostToServerAsync(barcode, "GetBarcodeFormatByBarcode?me=" + SessionId);
            return JsonConvert.DeserializeObject<BarcodeFormat>(ack);
        }

        public async Task<List<CompositeOrderItem>> GetSessionCompositeOrderItemAsync()
        {
            // Session-scoped orders, unlike GetCompositeOrderItemsAsync, which uses
            // GetAllCompositeOrders without a session.
            var ack = await RestCommunication.DownloadObjectAsync("GetCompositeOrderItems?me=" + SessionId);
            return JsonConvert.DeserializeObject<List<CompositeOrderItem>>(ack);
        }

        #region NonAsync

        /// <summary>
        /// Job wird direkt ausgeführt und Zwischensumme wird gezogen
        /// </summary>
        /// <returns></returns>
        public DrawerPullModel ExecuteDrawerPull()
        {
            // The server answers with an array and only its first element is returned, so an empty
            // array throws IndexOutOfRangeException and a JSON null throws NullReferenceException.
            var ack = RestCommunication.DownloadObject("ExecutePull");
            return JsonConvert.DeserializeObject<DrawerPullModel[]>(ack)[0];
        }

        /// <summary>
        /// Job wird direkt ausgeführt und Zwischensumme wird gezogen
        /// </summary>
        /// <returns></returns>
        public DrawerPullModel ExecuteDrawerPullWithoutPrint()
        {
            // Same array-and-first-element handling as ExecuteDrawerPull, but this route carries
            // the session.
            var ack = RestCommunication.DownloadObject("ExecutePullWithoutPrint?me=" + SessionId);
            return JsonConvert.DeserializeObject<DrawerPullModel[]>(ack)[0];
        }

        public PrintRequest GetDrawerPullPrintRequest(DrawerPullModel reportNumber)
        {
            // Posts a pull model and gets back the print request for its preview.
            var ack = RestCommunication.PostToServer(reportNumber, "GetPullPrintPreview");
            return JsonConvert.DeserializeObject<PrintRequest>(ack);
        }

        public CompanyInfo SaveCompanyInfo(CompanyInfo toSave)
        {
            var ack = RestCommunication.PostToServer(toSave, "CompanyInfo?me=" + SessionId);
            // The reply is an array; element 0 is returned, so an empty reply throws.
            return JsonConvert.DeserializeObject<CompanyInfo[]>(ack)[0];
        }

        public bool SaveCustomer(Customer toSave)
        {
            // The server replies with the full customer list.
            var content = RestCommunication.PostToServer(toSave, "SaveCustomer");

            var ack = JsonConvert.DeserializeObject<Customer[]>(content);

            // A null result leaves Customers untouched and returns false. Unlike DeleteCustomer, a
            // reply that is not valid JSON is not caught, and the exception reaches the caller.
            if (ack != null)
            {
                Customers = new BindingList<Customer>(ack);
                return true;
            }

            return false;
        }

        public void DeleteCustomer(Customer toDelete)
        {
            // No result goes back to the caller; only the cache changes.
            string content = RestCommunication.PostToServer(toDelete, "DeleteCustomer");

            List<Customer> ack;
            try
            {
                ack = JsonConvert.DeserializeObject<List<Customer>>(content);
            }
            catch (Exception e)
            {
                ack = null;
            }

            // A failed parse or a null reply leaves Customers unchanged.
            if (ack != null)
                Customers = new BindingList<Customer>(ack);
        }

        public List<CustomerToImage> GetCustomerImages(int customerId)
        {
            // Synchronous twin of GetImagesFromCustomerAsync on the same route.
            const string route = "GetCustomerImages";
            string local = RestCommunication.PostToServer(customerId, route);
            return JsonConvert.DeserializeObject<List<CustomerToImage>>(local);
        }

        /// <summary>
        /// Lädt das Bild vom File system auf den Server wenn einstellung gesetzt auf
        /// Client &lt;-&gt; Server
        /// </summary>
        /// <param name="imagePath"></param>
        /// <param name="customerId"></param>
        public void UploadCustomerImage(string imagePath, string customerId)
        {
            // The me parameter carries the customer id here, not the session id.
            string uri = "/UploadCustomerImage?me=" + customerId;
            RestCommunication.UploadFile(imagePath, uri);
        }

        public string UploadImage(string imagePath)
        {
            // Returns whatever UploadFile returns for the UploadImage route.
            return RestCommunication.UploadFile(imagePath, "UploadImage");
        }

        public void DeleteCustomerImage(CustomerToImage toDelete)
        {
            const string route = "DeleteCustomerImage";
            // The reply is ignored.
            RestCommunication.PostToServer(toDelete, route);
        }

        /// <summary>
        /// Asks the server to produce the fiscal-export ZIP file (DSFINVK.zip)
        /// and downloads it afterwards.
        /// </summary>
        /// <param name="savePath">Absolute destination path on the local filesystem</param>
        /// <returns>Result of the file download</returns>
        public bool DownloadFiscalExport(string savePath)
        {
            // If the export request throws, the error goes to the console and false is returned
            // without attempting the download.
            try
            {
                // Tell the server to (re-)produce the ZIP file first
                RestCommunication.PostToServer(null, "DownloadFiscalReport");
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return false;
            }
            // Read back the file and persist it locally
            return RestCommunication.DownloadFile("user/downloads/DSFINVK.zip", savePath);
        }

        public void SaveUser(User toSave)
        {
            // The server replies with the full user list, which replaces Users when it parses.
            string content = RestCommunication.PostToServer(toSave, "SaveUser?me=" + SessionId);

            List<User> ack;
            try
            {
                ack = JsonConvert.DeserializeObject<List<User>>(content);
            }
            catch (Exception e)
            {
                ack = null;
            }

            if (ack != null)
                Users = new BindingList<User>(ack);
        }

        public void DeleteUser(User toDelete)
        {
            // Same handling as SaveUser: a parsed list replaces Users, and a bad reply leaves the
            // cache unchanged.
            string content = RestCommunication.PostToServer(toDelete, "DeleteUser?me=" + SessionId);


            List<User> ack;
            try
            {
                ack = JsonConvert.DeserializeObject<List<User>>(content);
            }
            catch (Exception e)
            {
                ack = null;
            }

            if (ack != null)
                Users = new BindingList<User>(ack);
        }

        public DeviceManagerModel GetDeviceManger()
        {
            try
            {
                // Any failure, including an empty array (IndexOutOfRangeException) or a null
                // reply, yields a new default DeviceManagerModel instead of an exception.
                return JsonConvert.DeserializeObject<DeviceManagerModel[]>(RestCommunication.DownloadObject("DeviceManagerVm"))[0];
            }
            catch (Exception e)
            {
                return new DeviceManagerModel();
            }
        }

        public DeviceManagerModel SaveDeviceSettings(DeviceManagerModel toSave)
        {
            try
            {
                // If saving or parsing fails, the current settings are fetched again, and that
                // fetch falls back to a default model in turn.
                return JsonConvert.DeserializeObject<DeviceManagerModel[]>(RestCommunication.PostToServer(toSave, "SaveDeviceSettings?me=" + SessionId))[0];
            }
            catch (Exception e)
            {
                return GetDeviceManger();
            }
        }

        /// <summary>
        /// Zum Editieren einer existierenden Kategorie
        /// </summary>
        /// <param name="toSave"></param>
        public void SaveCategory(Category toSave)
        {
            // The single-category save route returns the full category list, which replaces the
            // cache.
            string content = RestCommunication.PostToServer(toSave, "SaveCategorySingle");

            List<Category> ack;
            try
            {
                ack = JsonConvert.DeserializeObject<List<Category>>(content);
            }
            catch (Exception e)
            {
                ack = null;
            }

            if (ack != null)
                Categories = new BindingList<Category>(ack);
        }

        public void DeleteCategory(Category toDelete)
        {
            // Delete mirrors SaveCategory: a parsed list replaces Categories, and anything else
            // keeps the old one.
            string content = RestCommunication.PostToServer(toDelete, "DeleteCategorySingle");

            List<Category> ack;
            try
            {
                ack = JsonConvert.DeserializeObject<List<Category>>(content);
            }
            catch (Exception e)
            {
                ack = null;
            }

            if (ack != null)
                Categories = new BindingList<Category>(ack);
        }

        private SpecialNeedsPosSettings GetExpressSettings()
        {
            const string route = "GetExpressRetailSettings";
            // Parse errors and a null reply both produce a fresh default SpecialNeedsPosSettings,
            // so the ExpressSettings getter gets a non-null value.
            var local = RestCommunication.DownloadObject(route);

            SpecialNeedsPosSettings ack;
            try
            {
                ack = JsonConvert.DeserializeObject<SpecialNeedsPosSettings>(local);
            }
            catch (Exception e)
            {
                ack = null;
            }

            return ack ?? new SpecialNeedsPosSettings();
        }

        public void SaveExpressSettings()
        {
            const string route = "SaveExpressRetailSettings";
            // Reading ExpressSettings loads it first if it was never read, so this posts either
            // the current in-memory settings or freshly downloaded ones.
            var local = RestCommunication.PostToServer(ExpressSettings, route);
            SpecialNeedsPosSettings ack;
            try
            {
                ack = JsonConvert.DeserializeObject<SpecialNeedsPosSettings>(local);
            }
            catch (Exception e)
            {
                ack = null;
            }

            // An unusable reply keeps the local settings as they were.
            if (ack == null)
                return;

            // This setter raises no PropertyChanged.
            this.ExpressSettings = ack;
        }


        /// <summary>
        /// Scanbare Preisschild
        /// </summary>
        /// <param name="productId"></param>
        /// <returns></returns>
        public string GetBarcodeByProducts(string productId)
        {
            // productId goes into the query as given. The reply is a JSON string, so deserializing
            // removes its quotes.
            var content = RestCommunication.DownloadObject($"BarcodeByProduct?productId={productId}");

            return JsonConvert.DeserializeObject<string>(content);
        }

        /// <summary>
        /// Zum updaten eines Produktes #PUT
        /// </summary>
        /// <param name="toSave"></param>
        public void SaveProduct(WrappedProduct toSave)
        {
            // Updates use PUT on the products resource; the server's product list replaces
            // Products.
            string content = RestCommunication.PutOnServer(toSave, "products");


            List<Product> ack;
            try
            {
                ack = JsonConvert.DeserializeObject<List<Product>>(content);
            }
            catch (Exception e)
            {
                ack = null;
            }

            if (ack == null)
                return;

            Products = new BindingList<Product>(ack);
        }


        /// <summary>
        /// Zum löschen des Passenden Produktes
        /// </summary>
        public void DeleteProduct(string id)
        {

            // DELETE on products/{id} with an empty body; id "42" targets products/42.
            string content = RestCommunication.DeleteOnServer(string.Empty, $"products/{id}");

            List<Product> ack;
            try
            {
                ack = JsonConvert.DeserializeObject<List<Product>>(content);
            }
            catch (Exception e)
            {
                ack = null;
            }

            // A failed parse or a null reply leaves Products unchanged.
            if (ack == null)
                return;

            Products = new BindingList<Product>(ack);


        }

        /// <summary>
        /// Posts the master product and returns the products chained to it; the parameterless
        /// overload returns ChainedProduct entries instead.
        /// </summary>
        public List<WrappedProduct> GetChainedProducts(WrappedProduct master)
        {
            const string route = "getProductSet";
            string ack = RestCommunication.PostToServer(master, route);

            return JsonConvert.DeserializeObject<List<WrappedProduct>>(ack);
        }

        public List<WrappedProduct> AddChainProduct(WrappedProduct[] products)
        {
            const string route = "addChainProduct";
            // Returns the chain list as the server holds it after the addition.
            string ack = RestCommunication.PostToServer(products, route);

            return JsonConvert.DeserializeObject<List<WrappedProduct>>(ack);
        }

        public List<WrappedProduct> RemoveChainProduct(WrappedProduct[] products)
        {
            const string route = "removeChainProduct";
            // Returns the chain list as the server holds it after the removal.
            string ack = RestCommunication.PostToServer(products, route);

            return JsonConvert.DeserializeObject<List<WrappedProduct>>(ack);
        }

        public void PrintTestReceipt()
        {
            // Task.Run starts the request and returns at once; the caller gets no result and does
            // not wait. It reads the field _sessionId directly.
            Task.Run(() => RestCommunication.HollowGet("/PrintTestReceipt", _sessionId));
        }

        public void PrintTestAllowanceReceipt()
        {
            // Same fire-and-return pattern as PrintTestReceipt.
            Task.Run(() => RestCommunication.HollowGet("/PrintTestAllowanceReceipt", _sessionId));
        }

        public List<ExpressPullDisplay> GetDrawerPullList()
        {
            var pulls = RestCommunication.DownloadObject("/ExpressPulls");
            try
            {
                // An unparseable reply gives an empty list; a failure inside DownloadObject itself
                // happens before the try and reaches the caller.
                return JsonConvert.DeserializeObject<List<ExpressPullDisplay>>(pulls);
            }
            catch (Exception)
            {
                return new List<ExpressPullDisplay>();
            }
        }

        public PrintRequest GetStatisticsPrintPreview(string startDate, string endDate)
        {
            // The two date strings are posted as a JSON array in this order; their format is
            // whatever the caller passes.
            var ack = RestCommunication.PostToServer(new[] { startDate, endDate }, "dynamicLookupPreview?me=" + SessionId);
            return JsonConvert.DeserializeObject<PrintRequest>(ack);
        }

        public List<PaidOrders> GetPayments()
        {
            // All receipts, without a session or a filter.
            var ack = RestCommunication.DownloadObject("AllReceipts");
            return JsonConvert.DeserializeObject<List<PaidOrders>>(ack);
        }

        public List<SoldProduct> GetReceiptProducts(string receiptNumber)
        {
            const string route = "receiptProducts";
            // The receipt number is posted as a string here, while the async variant serializes an
            // int.
            var ack = RestCommunication.PostToServer(receiptNumber, route);
            return JsonConvert.DeserializeObject<List<SoldProduct>>(ack);
        }

        public List<PaidOrders> AcceptReturn(int receiptNumber)
        {
            // Same route as AcceptReturnAsync, but the reply is read as the updated list of paid
            // orders.
            var ack = RestCommunication.PostToServer(receiptNumber, "acceptReturn?me=" + SessionId);
            return JsonConvert.DeserializeObject<List<PaidOrders>>(ack);
        }

        public List<PaidOrders> AcceptProductReturn(int soldProductId)
        {
            // Single-product return; the reply is the updated paid-orders list.
            var ack = RestCommunication.PostToServer(soldProductId, "acceptProductReturn?me=" + SessionId);
            return JsonConvert.DeserializeObject<List<PaidOrders>>(ack);
        }

        public bool ResetSales()
        {
            var ack = RestCommunication.PostToServer(null, "FirstUseSetup?me=" + SessionId);
            // A blank reply counts as success; otherwise the reply is read as a JSON boolean.
            if (string.IsNullOrWhiteSpace(ack))
                return true;

            return JsonConvert.DeserializeObject<bool>(ack);
        }

        public bool ResetConsistency()
        {
            var ack = RestCommunication.PostToServer(null, "ResetInventoryCount?me=" + SessionId);
            // Same blank-means-success rule as ResetSales.
            if (string.IsNullOrWhiteSpace(ack))
                return true;

            return JsonConvert.DeserializeObject<bool>(ack);
        }

        public List<ReturnedOrderItem> GetReturns(int userId = 0, long startDate = 0, long endDate = 0)
        {
            // With userId 3, startDate 100, endDate 200 and SessionId "abc" the route is
            // ReturnsByUser/3/100-200?me=abc; the defaults give ReturnsByUser/0/0-0.
            var ack = RestCommunication.DownloadObject("ReturnsByUser/" + userId + "/" + startDate + "-" + endDate + "?me=" + SessionId);
            return JsonConvert.DeserializeObject<List<ReturnedOrderItem>>(ack);
        }


        #region License

        public List<KeyWrapper> GetKeyWrappers()
        {
            // Reads the license view as a list of key wrappers.
            var ack = RestCommunication.DownloadObject("LicenseVm");
            return JsonConvert.DeserializeObject<List<KeyWrapper>>(ack);
        }

        public string GetHardwareKey()
        {
            var ack = RestCommunication.DownloadObject("/GetSoftwareKey");
            // Every double quote is stripped from the raw reply instead of deserializing it.
            return ack.Replace("\"", "");
        }

        public bool IsActivated()
        {
            const string route = "IsActivated";
            string ack = RestCommunication.DownloadObject(route);
            // Reads the activation state as a JSON boolean.
            return JsonConvert.DeserializeObject<bool>(ack);
        }

        public bool ActivateOnline(KeyWrapper toActivate)
        {
            const string route = "activateClient";
            // Online activation route; LocalActivate uses activateSerial with the same wrapper.
            string content = RestCommunication.PostToServer(toActivate, route);
            return JsonConvert.DeserializeObject<bool>(content);
        }

        public bool ActivateLocal(KeyWrapper toActivate)
        {
            const string route = "activateSerial";
            // Same body as ActivateOnline, sent to the serial route.
            string ack = RestCommunication.PostToServer(toActivate, route);
            return JsonConvert.DeserializeObject<bool>(ack);
        }

        #endregion

        #region TSE

        public TseStatus GetTseStatus()
        {
            // Reads the TSE status model from GetTseStatus.
            var ack = RestCommunication.DownloadObject("GetTseStatus");
            return JsonConvert.DeserializeObject<TseStatus>(ack);
        }

        public WormStatus GetWormStatus()
        {
            // WormStatus comes from the GetSwissBitStatus route.
            var ack = RestCommunication.DownloadObject("GetSwissBitStatus");
            return JsonConvert.DeserializeObject<WormStatus>(ack);
        }


        public bool SaveTseSettings(InitTse toSend)
        {
            const string route = "SaveTseSettings?me=";
            var local = RestCommunication.PostToServer(toSend, route + SessionId);

            // Succeeds when the lowercased reply contains "true", so both True and "\"true\""
            // pass.
            if (local.ToLower().Contains("true"))
                return true;

            return false;
        }
        public object FirstRunTse(InitTse toSend)
        {
            const string route = "FirstRunTse?me=";
            var local = RestCommunication.PostToServer(toSend, route + SessionId);

            // The return type depends on SwissbitTse: WormStatus when it is set, TseStatus
            // otherwise, so callers must cast.
            if (toSend.SwissbitTse)
                return JsonConvert.DeserializeObject<WormStatus>(local);
            return JsonConvert.DeserializeObject<TseStatus>(local);
        }

        #endregion

        #region Parameter

        public SettingsParameter GetParameter(string parameterName)
        {
            // The parameter name is interpolated into the query as given.
            var ack = RestCommunication.DownloadObject($"GetSpecificConfig?settingName={parameterName}");
            return JsonConvert.DeserializeObject<SettingsParameter>(ack);
        }

        public SettingsParameter SaveSettingsParameter(SettingsParameter toSave)
        {
            const string route = "SaveSpecificConfig";
            var ack = RestCommunication.PostToServer(toSave, route);
            // Returns the parameter the server sends back after saving.
            return JsonConvert.DeserializeObject<SettingsParameter>(ack);
        }

        #endregion

        #region CustomerDisplay

        public bool PrintToCustomerDisplay(List<string> toSend)
        {
            const string route = "PrintToCustomer";
            // Each string in the list is sent in one request; the reply is read as a JSON boolean.
            var local = RestCommunication.PostToServer(toSend, route);
            return JsonConvert.DeserializeObject<bool>(local);
        }

        public bool PrintCustomerDisplayGreeting()
        {
            const string route = "PrintCustomerDisplayGreeting";
            // Bodiless call with an empty second argument, as for the other display and drawer
            // routes.
            return RestCommunication.HollowGetSync(route, string.Empty);
        }

        public bool PrintToCustomerDisplayClosed()
        {
            const string route = "PrintCustomerDisplayClosed";
            return RestCommunication.HollowGetSync(route, string.Empty);
        }

        #endregion

        #endregion

        public bool OpenCashDrawer()
        {
            // Same bodiless call pattern; returns HollowGetSync's result.
            return RestCommunication.HollowGetSync("OpenCashDrawer", string.Empty);
        }

        public PressReportWrapper GetPressReport(PressReportWrapper lookupTemplate = null)
        {
            // A null template fetches the default report by GET; a template is posted for a date
            // lookup. Both read an array and return element 0, so an empty reply throws.
            if (lookupTemplate == null)
            {
                const string route = "PressReportVm";
                var local = RestCommunication.DownloadObject(route);
                return JsonConvert.DeserializeObject<PressReportWrapper[]>(local)[0];
            }
            else
            {
                const string route = "PressReportDateLookup";
                var local = RestCommunication.PostToServer(lookupTemplate, route);
                return JsonConvert.DeserializeObject<PressReportWrapper[]>(local)[0];
            }
        }

        /// <summary>
        /// Holt Boolean ob die TSE deaktiviert werden muss wegen Updates
        /// </summary>
        /// <returns></returns>
        public static bool CheckTse()
        {
            // Static, so it can be checked without an instance; the reply is read as a JSON
            // boolean.
            var ack = RestCommunication.DownloadObject("checkTseStatus");
            return JsonConvert.DeserializeObject<bool>(ack);
        }

        /// <summary>
        /// C# -> dynamicDevice HttpListener (http://127.0.0.1:8080) muss mit Zvt V5.14 kommunizieren
        /// </summary>
        /// <param name="container">Zahlungsbetrag</param>
        /// <remarks>Singleton wegen async Problemen, daher übergabe</remarks>
        /// <returns></returns>
        public EcrZvtResponseWrapper SendEcPaymentRequest(EcContainer container)
        {
            // The route depends on CurrentConfig.ZvtEmbeddedTerminal, which loads the config on
            // first use. The request goes through PostToListener, not PostToServer.
            return JsonConvert.DeserializeObject<EcrZvtResponseWrapper>(RestCommunication.PostToListener(container,
                CurrentConfig.ZvtEmbeddedTerminal ? "PrepareFeigEcPayment" : "PrepareEcPayment"));
        }

        public bool SaveEcrWrapper(EcrZvtResponseWrapper toSave)
        {
            // True when the reply text contains "true" in any letter case.
            return RestCommunication.PostToServer(toSave, "StoreEcrPayment").ToLower().Contains("true");
        }

        public bool PrintString(string toPrint)
        {
            // Same reply check as SaveEcrWrapper.
            return RestCommunication.PostToServer(toPrint, "PrintRawText").ToLower().Contains("true");
        }




        #region OnPropertyChanged

        /// <summary>
        /// Raised by the property setters of this instance only, although the values behind them
        /// are static and shared.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // With no subscribers nothing is called. Every setter passes its name explicitly, so
            // CallerMemberName only fills it in when a caller leaves it out.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
