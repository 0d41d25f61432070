/*
 * Declares the contract for the shared data service behind the point-of-sale screens. Settable
 * properties hold the current selection (session, user, level, level detail, area, category,
 * customer, config, and a separate transfer level and detail) beside observable collections for
 * list binding. The methods cover lookups, logins, orders, cancellations, receipts and printing,
 * and most of them return a Task. Parameterless calls such as GetUserBySessionIdAsync and
 * GetSessionCompositeOrderItemAsync take no session argument.
 */
using IxnoNo;
using IxnoNo.Wrappers;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace CyriLix.Interfaces
{
    public interface IHttpDataService
    {
        string SessionId { get; set; }
        User ActiveUser { get; set; }
        Level ActiveLevel { get; set; }
        LevelDetail ActiveLevelDetail { get; set; }
        Customer ActiveCustomer { get; set; }
        Config CurrentConfig { get; set; }
        /// <summary>
        /// ObservableCollection notifies subscribers when items are added or removed, but assigning
        /// a new collection through the setter raises no such event, so bindings on the old
        /// instance keep watching the old instance.
        /// </summary>
        ObservableCollection<Product> Products { get; set; }
        ObservableCollection<Category> Categories { get; set; }
        Category ActiveCategory { get; set; }
        ObservableCollection<Area> Areas { get; set; }
        Area ActiveArea { get; set; }
        ObservableCollection<CompositeOrderItem> Orders { get; set; }
        ObservableCollection<PrinterDriver> Printers { get; set; }
        ObservableCollection<Tax> Taxes { get; set; }
        ObservableCollection<PrintersInCategory> CategoryPrinters { get; set; }
        ObservableCollection<Discount> Discounts { get; set; }
        ObservableCollection<Level> Levels { get; set; }
        ObservableCollection<LevelDetail> LevelDetails { get; set; }
        /// <summary>
        /// Kept apart from LevelDetails so that a second set of details can be loaded without
        /// replacing the list of the active level.
        /// </summary>
        ObservableCollection<LevelDetail> TransferLevelDetails { get; set; }
        ObservableCollection<ChainedProduct> ProductChains { get; set; }
        ObservableCollection<ProductAddition> Additions { get; set; }
        ObservableCollection<Customer> Customers { get; set; }
        ObservableCollection<ProductSupplement> Supplements { get; set; }

        /// <summary>
        /// The transfer pair is separate from ActiveLevel and ActiveLevelDetail, so two selections
        /// can be held at the same time.
        /// </summary>
        Level ActiveTransferLevel { get; set; }
        LevelDetail ActiveTransferDetail { get; set; }

        Task<Config> GetConfigAsync();
        Task<bool> PrintCriticalConsistencyAsync();
        Task<List<Category>> GetCategoriesAsync();
        /// <summary>
        /// Categories, supplements and areas can all be looked up by an integer mode as well as by
        /// id.
        /// </summary>
        Task<List<Category>> GetCategoriesByModeAsync(int areaMode);
        Task<List<Product>> GetProductsByBarcode(string barcode);
        Task<List<Product>> GetProductsAsync();
        Task<List<Product>> GetProductsByPluAsync(string plu);
        Task<List<Area>> GetAreasAsync();
        Task<List<LevelDetail>> GetLevelDetailsAsync();
        Task<List<LevelDetail>> GetLevelDetailsByLevelAsync(Level selectedLevel);
        Task<List<Level>> GetLevelsAsync();
        Task<List<Level>> GetLevelsAndDetailsAsync();
        Task<List<Level>> GetLevelsByUserAsync(User selectedUser);
        Task<List<CompositeOrderItem>> GetCompositeOrderItemsByLevelDetailName(string levelDetailName);
        Task<List<CompositeOrderItem>> GetCompositeOrderItemsByLevelDetailId(int id);
        Task<List<CompositeOrderItem>> GetSessionCompositeOrderItemAsync();
        Task<List<CompositeOrderItem>> GetCompositeOrderItems();
        Task<List<ProductAddition>> GetProductAdditions();
        Task<List<PrinterDriver>> GetPrinterDriversAsync();
        Task<List<Tax>> GetTaxesAsync();
        Task<List<HappyHour>> GetHappyHoursAsync();
        /// <summary>
        /// This is the synchronous counterpart of GetCustomersAsync, and it returns the list
        /// directly, so the calling thread waits for the result.
        /// </summary>
        List<Customer> GetCustomers(string param);
        Task<List<Customer>> GetCustomersAsync(string searchParam);
        Task<List<CustomerToImage>> GetImagesFromCustomerAsync(int customerId);
        Task<List<Discount>> GetDiscountsAsync();
        Task<List<ProductSupplement>> GetProductSupplementsAsync();
        Task<List<ProductSupplement>> GetSupplementByCategoryId(int categoryId);
        Task<List<ProductSupplement>> GetSupplementByAreaMode(int areaMode);
        Task<List<ChainedProduct>> GetChainedProducts();
        Task<List<PrintersInCategory>> GetPrintersInCategoriesAsync();
        Task<User> GetActiveUser();
        Task<Category> GetCategoryByIdAsync(int id);
        Task<Product> GetProductById(int id);
        /// <summary>
        /// Returns a Customer rather than a flag, so the caller gets the saved record back from the
        /// result.
        /// </summary>
        Task<Customer> SaveCustomer(Customer toSave);
        Task<List<SoldProduct>> GetPaidOrdersByIdAsync(int id);
        Task<List<PaidOrders>> GetAllPaidOrders();
        Task<string> GetLastReceiptId();
        Task<Area> GetAreaByModeAsync(int modeId);
        Task<Area> GetAreaByIdAsync(int id);
        Task<LevelDetail> GetLevelDetailByIdAsync(int id);
        Task<Level> GetLevelByIdAsync(int id);
        Task<string> LoginUserViaPasswordAsync(string password);
        Task<string> LoginUserViaMagneticKeyAsync(string magneticKey);
        Task<User> GetUserBySessionIdAsync();
        Task<User> GetUserByIdAsync(int id);
        Task<User> GetUserByPasswordAsync(string password);
        Task<HappyHour> GetHappyHourById(int id);
        Task<Customer> GetCustomerByIdAsync(int id);
        Task<Discount> GetDiscountByIdAsync(int id);
        /// <summary>
        /// The async login returns a string, while the synchronous LoginSession below takes the
        /// same input and gives only a bool.
        /// </summary>
        Task<string> LoginSessionAsync(string loginPass);
        bool LoginSession(string loginPass);
        Task<string> LoginSessionByMagneticKeyAsync(string magneticKey);
        Task<bool> PrintUserPullAsync();
        /// <summary>
        /// The input and output flags are independent optional bools that default to false, so the
        /// caller sets the one that matches the movement; the signature itself also accepts both or
        /// neither.
        /// </summary>
        Task<bool> InsertInputOutputAsync(float sum, string comment, bool input = false, bool output = false);
        Task<bool> CreateCollectionReceiptAsync();
        Task<bool> CrateMonthlyReceiptAsync();
        Task<bool> CreateAnnualReceiptAsync();
        Task<bool> SelectLevelDetailAsync(LevelDetail selectedLevelDetail);
        Task<bool> SelectLevelAsync(Level selectedLevel);
        Task<bool> BulkInsertCancellations(List<ReturnedOrderItem> toInsert);
        Task<bool> InsertCancellation(ReturnedOrderItem toInsert);
        Task<bool> ExecuteBalanceReceipt();
        Task<bool> ExecuteReceiptSnippets();
        Task<CompositeOrderItem> SaveChangesToCompositeOrder(CompositeOrderItem toSave);
        Task<bool> FlattenOrdersQuantity(List<CompositeOrderItem> toFlatten);
        /// <summary>
        /// Four add methods take a ProductOrderWrapper: AddOrderAsync returns a Task, AddOrder and
        /// AddOrderSync return the item directly, and AddOrders returns a list, so one wrapper can
        /// yield several items.
        /// </summary>
        Task<CompositeOrderItem> AddOrderAsync(ProductOrderWrapper toAdd);
        CompositeOrderItem AddOrder(ProductOrderWrapper toAdd);
        Task<List<CompositeOrderItem>> AddOrders(ProductOrderWrapper toAdd);
        CompositeOrderItem AddOrderSync(ProductOrderWrapper toAdd);
        Task<bool> SendReceipt(ReceiptWrapper toSend);
        /// <summary>
        /// Receipt actions take an int, while GetLastReceiptId returns a string, so a value such as
        /// "42" must be parsed to 42 before it is passed here.
        /// </summary>
        Task<bool> AcceptReturn(int receiptNumber);
        Task<bool> ReprintReceiptByReceiptNumber(int receiptNumber);
        Task<bool> PrintBusinessReceiptByReceiptNumber(int receiptNumber);
        Task<bool> PrintTempReceipt(ReceiptWrapper toSend);
        Task<bool> AcceptEulaAsync();
        Task<bool> GetEulaStatusAsync();
        Task<bool> CheckDemo();
        Task<bool> UpdateDatabase();
        Task<BarcodeFormat> GetBarcodeFormatByBarcodeAsync(string barcode);
    }
}
