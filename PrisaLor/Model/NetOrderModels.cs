/*
 * Holds the view and transfer models for register settings, returns reports, card status and
 * signing exchanges, user editing and web ordering, plus the static session layer they read from.
 * SessionDispatcher keeps a process-wide list of per-login sessions, matched by the "me" query
 * value. It also holds one shared cache whose lists load from their modules on first read, by
 * blocking on the task result. ReturnsListHelpers loads returned order items, narrows them by date
 * range and user, and fills the company header from the shared config. Two model constructors,
 * SupplementModel and Users, also load data synchronously when created.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using LorsaLio.Module;
using LorsaLio.Utility;
using IxnoNo;
using IxnoNo.Wrappers;
using Nancy;
using PrisaLor.Extension;

namespace PrisaLor.Model
{
    /// <summary>
    /// Flat settings form for the register. The invoice bank fields start as "DE" and empty strings
    /// rather than null, so a freshly created model shows defined values before anything is
    /// assigned. All other members keep their type defaults (false, 0, null) until filled.
    /// </summary>
    public class RegisterModel
    {
        public int SalesPageLayout { get; set; }
        public ComboBoxContent[] SalesLayoutOptions { get; set; }
        public int KdsLimit { get; set; }

        public bool UseOldLevelSelector { get; set; }

        public string InvoiceBankCountry { get; set; } = "DE";
        public string InvoiceBankAccount { get; set; } = String.Empty;
        public string InvoiceBankCode { get; set; } = String.Empty;
        public string InvoiceBankName { get; set; } = String.Empty;
        public string InvoiceBankIban { get; set; } = String.Empty;
        public string InvoiceSwiftCode { get; set; } = String.Empty;

        public bool DisableMiscProducts { get; set; }
        public string MiscProductsDescription { get; set; }

        public bool SingleUserMode { get; set; }

        public bool ShowInventoryCount { get; set; }

        public bool CheckInventoryCount { get; set; }

        public bool DisableSalesWithoutInventoryStock { get; set; }


        public int InventoryCountWarning { get; set; }
        public string ReceiptFooter { get; set; }

        public bool PrintSingleProducts { get; set; }

        public string CurrencyName { get; set; }
        public bool EnableTipping { get; set; }
        public bool OrderWithoutPrint { get; set; }
        public bool AllocateLevelDetailToFirstUser { get; set; }
        public bool CondenseReceipt { get; set; }
        public bool CondenseOrder { get; set; }
        public int AfterOrderAction { get; set; }
        public int AfterReceiptAction { get; set; }
        public string ReportLogoPath { get; set; }
        public int DefaultTaxID { get; set; }
        public float DefaultTaxValue { get; set; }
        public AfterPrintActions[] AfterOrderActions { get; set; }
        public Tax[] Taxes { get; set; }


        public string NewTaxName { get; set; }
        public string NewTaxDescription { get; set; }
        public float NewTaxValue { get; set; }

        public bool PrintRunningReceipts { get; set; }

        public bool InstantSale { get; set; }

        public bool DisableLookupReceipt { get; set; }
        public bool DisableReprintReceipt { get; set; }
        public bool DisableReprintBusinessReceipt { get; set; }

        public bool DisableCashOutput { get; set; }

        public bool DisableCashInput { get; set; }

        public bool DisableSelectCustomer { get; set; }

        public bool DisableDrawerPull { get; set; }

        public bool DisableUserReport { get; set; }
        public bool DisableSplitProductCount { get; set; }
        public bool DisableUnpaidLevelDetails { get; set; }

        public bool DisableOpenCashDrawer { get; set; }

        public bool DisableEcPayment { get; set; }
        public bool DisableTakeAwayKey { get; set; }

        public bool DisableNoReceiptKey { get; set; }
        public bool DisableTempReceipt { get; set; }
        public bool DisableDeliveryAddress { get; set; }
        public bool DisableDeliveryNote { get; set; }
        public bool DisableBusinessReceiptInInvoice { get; set; }

        public bool DisableAreaChange { get; set; }

        public string BackupPath { get; set; }
        public bool UseHappyHour { get; set; }

        public bool DatevActive { get; set; }
        public bool ReceiptToDatevExport { get; set; }
        public bool DisableSelfOrderTerminalEcr { get; set; }
        public bool DisableSelfOrderTerminalCash { get; set; }
    }

    /// <summary>
    /// Plain Id and Description pair, the element type of RegisterModel.AfterOrderActions.
    /// </summary>
    public class AfterPrintActions
    {
        public int Id { get; set; }
        public string Description { get; set; }
    }

    /// <summary>
    /// Same Id and Description shape as AfterPrintActions, used as the element type of
    /// RegisterModel.SalesLayoutOptions.
    /// </summary>
    public class ComboBoxContent
    {
        public int Id { get; set; }
        public string Description { get; set; }
    }


    /// <summary>
    /// One returns report: company header values, the matching entries and the user list. The two
    /// date pairs hold the same two instants in different text forms. StartDate and EndDate use the
    /// current culture for display. ReturnStartDate and ReturnEndDate use the "s" sortable pattern,
    /// for example 2000-01-31T13:05:00.
    /// </summary>
    public class ReturnsListModel
    {

        public string CompanyName { get; set; }
        public string CompanyAdress { get; set; }
        public string CompanyZip { get; set; }
        public string CompanyCity { get; set; }
        public string CompanyPhone { get; set; }
        public string CompanyOwner { get; set; }
        public string CompanyEmail { get; set; }
        public string CompanyTurnTaxId { get; set; }

        public string StartDate { get; set; }
        public string EndDate { get; set; }

        public ReturnedOrderItem[] Entries { get; set; }

        public string ReturnStartDate { get; set; }

        public string ReturnEndDate { get; set; }

        public User[] UsersList { get; set; }
    }

    public static class ReturnsListHelpers
    {
        /// <summary>
        /// Builds the returns report model and wraps it in a one-element array. A zero for both
        /// dates means no date filter, and a zero userId means all users. The filtering is the same
        /// as GetReturnsListAsync, so change both together if the rules change.
        /// </summary>
        public static async Task<ReturnsListModel[]> ReturnsDataCreator(long startDate = 0, long endDate = 0, int userId = 0)
        {
            // Every header value comes from SharedSession.CurrentConfig, which passes through to
            // StaticHelpers.StaticConfig. Note that CompanyTaxId lands in CompanyTurnTaxId.
            var model = new ReturnsListModel
            {
                CompanyCity = SessionDispatcher.SharedSession.CurrentConfig.CompanyCity,
                CompanyAdress = SessionDispatcher.SharedSession.CurrentConfig.CompanyAdress,
                CompanyEmail =
                    SessionDispatcher.SharedSession.CurrentConfig.CompanyEmail,
                CompanyName = SessionDispatcher.SharedSession.CurrentConfig.CompanyName,
                CompanyOwner =
                    SessionDispatcher.SharedSession.CurrentConfig.CompanyOwner,
                CompanyPhone =
                    SessionDispatcher.SharedSession.CurrentConfig.CompanyPhone,
                CompanyTurnTaxId =
                     SessionDispatcher.SharedSession.CurrentConfig.CompanyTaxId,
                CompanyZip = SessionDispatcher.SharedSession.CurrentConfig.CompanyZip
            };

            List<ReturnedOrderItem> returns;

            // The range filter applies only when both bounds are non-zero, and both ends are
            // inclusive. For example, with startDate 1000 and endDate 2000, items at 1000 and 2000
            // stay and an item at 2001 is dropped. If only one bound is set, no date filter runs
            // at all.
            if (startDate != 0 && endDate != 0)
            {
                returns = (await ReturnedOrderItemsModule.GetAllReturnedOrderItems())
                    .Where(a => a.ReversalDate >= startDate && a.ReversalDate <= endDate).ToList();
            }
            else
            {
                returns = await ReturnedOrderItemsModule.GetAllReturnedOrderItems();
            }

            // Runs after the date filter, so both conditions combine. For example, userId 3 keeps
            // only items whose UserId is 3.
            if (userId != 0)
            {
                returns = returns.Where(entry => entry.UserId == userId).ToList();
            }

            // The user list is always the full set from UsersModule, not narrowed by the userId
            // filter.
            model.UsersList = (await UsersModule.GetAllUsers()).ToArray();

            // The dates come from the first and last entries in the order the module returned
            // them, with no sorting here. When the filtered list is empty, Last throws
            // InvalidOperationException. The catch then adds one placeholder entry, so Entries is
            // never empty and the date fields stay null.
            try
            {
                // The ToString call uses CultureInfo.CurrentCulture, so this text depends on the
                // culture of the thread handling the request.
                model.EndDate = DateUtility.FromMillisecondEpoch(new DateTime(), returns.Last().ReversalDate).ToString(CultureInfo.CurrentCulture);

                model.StartDate = DateUtility.FromMillisecondEpoch(new DateTime(), returns.First().ReversalDate).ToString(CultureInfo.CurrentCulture);

                model.ReturnEndDate = $"{DateUtility.FromMillisecondEpoch(new DateTime(), returns.Last().ReversalDate):s}";
                model.ReturnStartDate = $"{DateUtility.FromMillisecondEpoch(new DateTime(), returns.First().ReversalDate):s}";
            }
            catch (Exception e)
            {
                // The placeholder sets only ReversalComment, with a German-language notice. Its
                // other members keep defaults, so ReversalDate and UserId are 0.
                returns.Add(new ReturnedOrderItem
                {

                    ReversalComment = "Keine Storno-Buchungen vorhanden!"
                });
            }

            model.Entries = returns.ToArray();

            // A single model goes inside an array, presumably because the caller consumes a
            // sequence of report pages.
            return new[] { model };
        }

        /// <summary>
        /// Returns the filtered list only, with the same rules as ReturnsDataCreator: both dates
        /// non-zero for an inclusive range, and userId non-zero for a user filter. An empty result
        /// stays empty and gets no placeholder entry.
        /// </summary>
        public static async Task<List<ReturnedOrderItem>> GetReturnsListAsync(long startDate = 0, long endDate = 0, int userId = 0)
        {
            List<ReturnedOrderItem> returns;

            if (startDate != 0 && endDate != 0)
            {
                returns = (await ReturnedOrderItemsModule.GetAllReturnedOrderItems())
                    .Where(a => a.ReversalDate >= startDate && a.ReversalDate <= endDate).ToList();
            }
            else
            {
                returns = await ReturnedOrderItemsModule.GetAllReturnedOrderItems();
            }

            if (userId != 0)
            {
                returns = returns.Where(entry => entry.UserId == userId).ToList();
            }

            return returns;
        }
    }

    /// <summary>
    /// Static, process-wide state shared by every request handler. Both members create their
    /// backing objects lazily on first read.
    /// </summary>
    public static class SessionDispatcher
    {
        private static List<CompositeSession> _session;
        private static SharedSessionModel _sharedSession;

        public static List<CompositeSession> Sessions
        {
            // Setting null is allowed. The next read then starts a fresh empty list.
            get { return _session ?? (_session = new List<CompositeSession>()); }
            set => _session = value;
        }

        /// <summary>
        /// Read-only. One SharedSessionModel instance exists for the life of the process once first
        /// read.
        /// </summary>
        public static SharedSessionModel SharedSession
            => _sharedSession ?? (_sharedSession = new SharedSessionModel());

        /// <summary>
        /// Extension on a Nancy module. It reads the "me" query value and strips every double quote
        /// and slash, so ?me="abc/" looks up abc. A missing value gives a null id, which matches no
        /// session and so returns null. Matching uses string Equals, which is case-sensitive.
        /// </summary>
        public static CompositeSession GetSession(this NancyModule module)
        {
            string sessionId = ((string)module.Request.Query["me"].Value)?.Replace("\"", "").Replace("/", "");

            if (!Sessions.Any())
            {
                return null;
            }

            return Sessions.FirstOrDefault(x => x.SessionId.Equals(sessionId));
        }

        /// <summary>
        /// true, wenn ?me= eine Sitzung mit Zugang zum Büro (Settings[7]) nennt
        /// </summary>
        public static bool HasDeskAccess(this NancyModule module)
        {
            // Short-circuits to false when no session matches. A matched session must have
            // SessionUser set, with Settings long enough for the AccessToDeskIDs index.
            var session = GetSession(module);
            return session != null && session.SessionUser.Settings[(int)UserSetting.AccessToDeskIDs];
        }
    }

    /// <summary>
    /// One logged-in session. The constructor assigns a new GUID string, which contains no quotes
    /// or slashes, so GetSession's stripping never alters a stored id. The other members stay null
    /// or zero until set.
    /// </summary>
    public class CompositeSession : ActiveSessionModel
    {
        public User SessionUser { get; set; }
        public long SessionTimeout { get; set; }
        public Dictionary<string, object> VmStorage { get; set; }
        public string LoginAdress { get; set; }
        public Config CurrentConfig { get; set; }

        public CompositeSession()
        {
            SessionId = Guid.NewGuid().ToString();
        }
    }

    /// <summary>
    /// Shared cache for catalog and order data. Most list getters call their module once and block
    /// on Result, so the first reader pays the load cost. Any exception surfaces wrapped in an
    /// AggregateException. Assigning null to one of these forces a reload on the next read.
    /// DrawerPulls, PaidOrders, SoldProducts, Receipts and ProcessedOrders never self-load and stay
    /// null until assigned.
    /// </summary>
    public class SharedSessionModel
    {
        private List<Category> _categories;
        private List<Area> _areas;
        private List<ProductAddition> _additions;
        private List<Product> _products;
        private List<ChainedProduct> _linkedProducts;
        private List<CompositeOrderItem> _orders;
        private List<DrawerPull> _drawerPulls;
        private List<PaidOrders> _paidOrders;
        private List<SoldProduct> _soldProducts;
        private List<Receipt> _receipts;
        private List<ProcessedKdsOrder> _processedOrders;
        private List<Customer> _customers;
        private List<Discount> _discounts;
        private List<HappyHour> _happyHours;
        private List<LevelDetail> _levelDetails;
        private List<Level> _levels;
        private List<Tax> _taxRates;
        private List<ProductSupplement> _supplements;
        private Dictionary<string, List<CompositeOrderItem>> _webOrderShoppingCarts;

        /// <summary>
        /// No backing field: reads and writes go straight to StaticHelpers.StaticConfig.
        /// CompositeSession.CurrentConfig is a separate property and is not linked to this one.
        /// </summary>
        public Config CurrentConfig
        {
            get => StaticHelpers.StaticConfig;
            set => StaticHelpers.StaticConfig = value;
        }

        public List<Product> Products
        {
            // The loaded list is kept as is, so later changes to the list are seen by every reader
            // until the property is reassigned.
            get { return _products ?? (_products = ProductsModule.GetAllProducts().Result); }
            set => _products = value;
        }

        public List<ProductAddition> Additions
        {
            get => _additions ?? (_additions = ProductAdditionModule.GetAllProductAdditions().Result);
            set => _additions = value;
        }

        public List<Category> Categories
        {
            get => _categories ?? (_categories = CategoriesModule.GetAllCategories().Result);
            set => _categories = value;
        }

        public List<Area> Areas
        {
            get { return _areas ?? (_areas = AreasModule.GetAllAreas().Result); }
            set => _areas = value;
        }

        public List<ChainedProduct> LinkedProducts
        {
            get => _linkedProducts ?? (_linkedProducts = ChainProductModule.GetAllChainedProducts().Result);
            set => _linkedProducts = value;
        }

        public List<Level> Levels
        {
            get => _levels ?? (_levels = LevelsModule.GetAllLevels().Result);
            set => _levels = value;
        }

        public List<LevelDetail> LevelDetails
        {
            get
                => _levelDetails ?? (_levelDetails = LevelsDetailModule.GetAllLevelDetails().Result);
            set => _levelDetails = value;
        }

        public List<Customer> Customers
        {
            get => _customers ?? (_customers = CustomersModule.GetAllCustomers().Result);
            set => _customers = value;
        }

        public List<Discount> Discounts
        {
            get => _discounts ?? (_discounts = DiscountModule.GetAllDiscounts().Result);
            set => _discounts = value;
        }

        public List<HappyHour> HappyHours
        {
            get => _happyHours ?? (_happyHours = HappyHoursModule.GetAllHappyHours().Result);
            set => _happyHours = value;
        }

        public List<Tax> TaxRates
        {
            get => _taxRates ?? (_taxRates = TaxesModule.GetAllTaxes().Result);
            set => _taxRates = value;
        }

        public List<ProductSupplement> Supplements
        {
            get => _supplements ?? (_supplements = ProductSupplementModule.GetAllProductSupplements().Result);
            set => _supplements = value;
        }

        /// <summary>
        /// Users and UserDisplaySettings are not lazily loaded and remain null until some caller
        /// assigns them.
        /// </summary>
        public List<User> Users { get; set; }

        public List<UserSettings> UserDisplaySettings { get; set; }

        public List<CompositeOrderItem> Orders
        {
            get => _orders ?? (_orders = CompositeOrderItemModule.GetAllCompositeOrderItems().Result);
            set => _orders = value;
        }

        public List<DrawerPull> DrawerPulls
        {
            get => _drawerPulls;
            set => _drawerPulls = value;
        }

        public List<PaidOrders> PaidOrders
        {
            get => _paidOrders;
            set => _paidOrders = value;
        }

        public List<SoldProduct> SoldProducts
        {
            get => _soldProducts;
            set => _soldProducts = value;
        }

        public List<Receipt> Receipts
        {
            get => _receipts;
            set => _receipts = value;
        }

        public List<ProcessedKdsOrder> ProcessedOrders
        {
            get => _processedOrders;
            set => _processedOrders = value;
        }

        /// <summary>
        /// The printer registrations, printer-category links and redirects are also plain
        /// properties, filled only by assignment.
        /// </summary>
        public List<PrinterDriver> RegisteredPrinters { get; set; }

        public List<PrintersInCategory> PrinterLinks { get; set; }

        public List<Redirect> RegisteredRedirects { get; set; }

        public Dictionary<string, List<CompositeOrderItem>> WebOrderShoppingCarts
        {
            // Starts as an empty dictionary, keyed by string, with one list of order items per
            // key. Setting null makes the next read create a new empty dictionary.
            get => _webOrderShoppingCarts ?? (_webOrderShoppingCarts = new Dictionary<string, List<CompositeOrderItem>>());
            set => _webOrderShoppingCarts = value;
        }

        /// <summary>
        /// Independent of Orders: nothing here loads ActiveOrders, so it stays null until assigned.
        /// </summary>
        public List<CompositeOrderItem> ActiveOrders { get; set; }
    }

    public class StausInfoModel
    {
        public string LastOrderDate { get; set; }
        public int ActiveOrdersCount { get; set; }
        public int MonthlyOrdersCount { get; set; }
    }

    /// <summary>
    /// Form model for supplements. The constructor reads ProductSupplementModule directly rather
    /// than SharedSession.Supplements, so every new instance triggers a blocking load. The Selected
    /// fields all start at their type defaults.
    /// </summary>
    public class SupplementModel
    {
        public WrappedSupplement[] Supplements;
        public Area SelectedArea;
        public Category SelectedCategory;
        public int SelectedSupplementId;
        public string SelectedSupplementName;
        public string SelectedSupplementColor;
        public int SelectedSupplementSortId;
        public bool SelectedSupplementConsisted;
        public int SelectedSupplementMode;
        public int SelectedSupplementCategoryId;

        public SupplementModel()
        {
            var supplements = new List<WrappedSupplement>();

            foreach (var supplement in ProductSupplementModule.GetAllProductSupplements().Result)
            {
                // Each supplement is copied field by field into a WrappedSupplement, so the array
                // holds copies rather than the module's objects.
                supplements.Add(new WrappedSupplement()
                {
                    CategoryId = supplement.CategoryId,
                    Color = supplement.Color,
                    Consisted = supplement.Consisted,
                    Id = supplement.Id,
                    ModeId = supplement.ModeId,
                    Name = supplement.Name,
                    SortId = supplement.SortId
                });
            }

            Supplements = supplements.ToArray();
        }
    }

    /// <summary>
    /// Public-field mirror of ProductSupplement with seven members. UnwrapSupplement copies the
    /// same seven back into a new ProductSupplement, and a null argument throws
    /// NullReferenceException. A member added to ProductSupplement is dropped by both copies unless
    /// added here and in SupplementModel's constructor.
    /// </summary>
    public class WrappedSupplement
    {
        public int Id;
        public string Name;
        public string Color;
        public int SortId;
        public bool Consisted;
        public int ModeId;
        public int CategoryId;

        public static ProductSupplement UnwrapSupplement(WrappedSupplement ToUnwrap)
        {
            return new ProductSupplement()
            {
                Color = ToUnwrap.Color,
                Consisted = ToUnwrap.Consisted,
                Id = ToUnwrap.Id,
                Name = ToUnwrap.Name,
                SortId = ToUnwrap.SortId,
                CategoryId = ToUnwrap.CategoryId,
                ModeId = ToUnwrap.ModeId
            };
        }
    }

    class SystemLogModel
    {
    }

    public class TestModel
    {
        public string Test { get; set; }
    }

    /// <summary>
    /// Data holder for a status reply. The members use lower camel case names, and several counters
    /// are uint, so they cannot hold negative values. The explicit 0 on taxPayerIDCurrentNummer
    /// equals the uint default.
    /// </summary>
    public class TIMStatusResponseObject
    {
        public string errorMessage { get; set; }

        public string cardReaderName { get; set; }

        public string versionCardOS { get; set; }

        public string versionCard { get; set; }

        public uint lifeCycle { get; set; }

        public string version { get; set; }

        public string taxPayerID { get; set; }

        public uint taxPayerIDCurrentNummer { get; set; } = 0;

        public string serialNumber { get; set; }

        public uint currencyCode { get; set; }

        public string lastMonth { get; set; }

        public uint bookingSequenceNummer { get; set; }

        public uint endOfDaySequenceNummer { get; set; }

        public uint countryCode { get; set; }

        public uint hashLength { get; set; }

        public string cryptographicAlgorithm0 { get; set; }

        public string cryptographicAlgorithm1 { get; set; }

        public string cryptographicAlgorithm2 { get; set; }

        public bool validity { get; set; }
    }

    /// <summary>
    /// Request flags with insikaOperator defaulting to an empty string, so it is never null unless
    /// set so.
    /// </summary>
    public class TransactionRequestObject
    {
        public bool trainingMode { get; set; }

        public bool deliveryNote { get; set; }

        public string insikaOperator { get; set; } = string.Empty;
    }

    /// <summary>
    /// Reply data, with the date and time kept as separate strings and the sequence counters as
    /// uint.
    /// </summary>
    public class TransactionResponseObject
    {
        public string errorMessage { get; set; }

        public string qrBase64String { get; set; }

        public string hashCode32Parts5 { get; set; }

        public string signatur32Parts5 { get; set; }

        public string transactionDate { get; set; }

        public string transactionTime { get; set; }

        public string insikaOperator { get; set; }

        public string taxPayerID { get; set; }

        public uint taxPayerIDCurrentNummer { get; set; }

        public uint bookingSequenceNummer { get; set; }
    }

    /// <summary>
    /// User editing form. The constructor loads every user by blocking on UsersModule.GetAllUsers.
    /// The text fields start empty rather than null, and the ten settings are flat booleans instead
    /// of an array.
    /// </summary>
    public class Users
    {
        public User[] AvailableUsers;
        public int SelectedId;
        public string SelectedName = string.Empty;
        public string SelectedLogin = string.Empty;
        public string SelectedPassword = string.Empty;
        public string MagneticKey = string.Empty;
        public float SelectedDiscount;
        public bool SelectedAktiv;
        public int SelectedStatus;
        public bool SelectedSetting1;
        public bool SelectedSetting2;
        public bool SelectedSetting3;
        public bool SelectedSetting4;
        public bool SelectedSetting5;
        public bool SelectedSetting6;
        public bool SelectedSetting7;
        public bool SelectedSetting8;
        public bool SelectedSetting9;
        public bool SelectedSetting10;

        public Users()
        {
            AvailableUsers = UsersModule.GetAllUsers().Result.ToArray();
        }
    }

    /// <summary>
    /// Aggregate for the web ordering page. Every array stays null until assigned, and nothing here
    /// loads them.
    /// </summary>
    public class WebOrderModel
    {
        public Category[] AvailableCategories { get; set; }
        public WrappedProduct[] AvailableProducts { get; set; }
        public ProductAddition[] AvailableAdditions { get; set; }
        public WrappedSupplement[] AvailableSupplements { get; set; }
        public CompositeOrderItem[] ActiveOrders { get; set; }
    }
}
