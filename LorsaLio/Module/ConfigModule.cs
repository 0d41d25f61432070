/*
 * Builds the application's Config object and a SpecialNeedsPosSettings view of it from named
 * settings parameters, and saves the special-needs view back. GetConfig and GetHandicappedSettings
 * each start by replacing a shared static map with a fresh copy from SettingsParameterModule. They
 * then read values from that map through typed private getters, which turn a missing key, a null
 * entry or a parse failure into a fixed fallback instead of an exception. SaveHandicappedSettings
 * saves each field as a string parameter, copies the fields shared with Config into the Config
 * object it was given, and ends by calling GetHandicappedSettings, so the caller gets the values
 * as read back. The getters depend on call order: they must run after the map has been reloaded.
 */
using LorsaLio.Data.DbAdapter;
using IxnoNo;
using IxnoNo.SpecialNeedsConfig;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace LorsaLio.Module
{
    /// <summary>
    /// A static class, which is what lets the two handicapped-settings methods be extension methods
    /// on Config, called as config.GetHandicappedSettings().
    /// </summary>
    public static class ConfigModule
    {
        /// <summary>
        /// Holds the settings parameters, keyed by name, for the typed getters below. It starts
        /// empty, so a getter called before any load finds no key and returns its fallback. Each
        /// GetConfig or GetHandicappedSettings call replaces the whole dictionary rather than
        /// merging into it. Because the field is static and shared, overlapping loads leave it
        /// holding whichever map was assigned last.
        /// </summary>
        private static Dictionary<string, SettingsParameter> _settingsParameterHashMap = new Dictionary<string, SettingsParameter>();

        /// <summary>
        /// Creates a new Config on every call and fills it from the settings store; apart from the
        /// map in the static field, nothing carries over between calls. The getters never raise for
        /// missing or unparsable entries: they return their fallback. A store without these keys
        /// therefore yields a Config full of false, 0 and empty strings.
        /// </summary>
        public static async Task<Config> GetConfig()
        {
            var config = new Config();
            // Must come before any getter call, because every getter reads only
            // _settingsParameterHashMap. A getter moved above this line would read the map from an
            // earlier load, or the initial empty one.
            _settingsParameterHashMap = await SettingsParameterModule.GetAllSettingsParametersAsHashMap();
            config.NetworkZvt = GetBooleanValue("NETWORK_ZVT");
            config.ZvtIpAddress = GetStringValue("ZVT_IP_ADDRESS");
            // Port numbers come through GetIntValue, so a missing or non-numeric port reads as 0
            // here rather than raising an error.
            config.ZvtNetworkPort = GetIntValue("ZVT_NETWORK_PORT");
            config.ZvtEmbeddedTerminal = GetBooleanValue("ZVT_EMBEDDED_TERMINAL");
            config.SalesPageLayout = GetIntValue("SALES_PAGE_LAYOUT");
            config.KdsLimit = GetIntValue("KDS_LIMIT");
            config.FormalLogoName = GetStringValue("FORMAL_INVOICE_LOGO");
            config.UseOldLevelSelector = GetBooleanValue("USE_OLD_LEVEL_SELECTOR");
            config.RingBuzzerOnSentBalance = GetBooleanValue("RING_BUZZER_ON_SENT_BALANCE");
            config.DisableMiscProducts = GetBooleanValue("DISABLE_MISC_PRODUCTS");
            config.LocalPrint = GetBooleanValue("FORCE_LOCAL_PRINT");
            config.DrawerPullPrinter = GetStringValue("DRAWER_PULL_PRINTER_HANDLE");
            config.UseDrawerPullPrinter = GetBooleanValue("USE_DRAWER_PULL_PRINTER_HANDLE");
            config.TseInitialized = GetBooleanValue("TSE_INITIALIZED");
            config.TsePath = GetStringValue("TSE_PATH");
            config.TseClientId = GetStringValue("TSE_CLIENT_ID");
            config.TseLicenseKey = GetStringValue("TSE_LICENSE_KEY");
            config.TseTimeAdminPin = GetStringValue("TSE_TIME_ADMIN_PIN");
            config.TseTimeAdminPuk = GetStringValue("TSE_TIME_ADMIN_PUK");
            config.TseAdminPin = GetStringValue("TSE_ADMIN_PIN");
            config.TseAdminPuk = GetStringValue("TSE_ADMIN_PUK");
            config.PrintTseQr = GetBooleanValue("PRINT_TSE_QR");
            config.SwissbitTse = GetBooleanValue("SWISSBIT_TSE");
            // Unlike most strings here, this one has a default: a missing key gives 127.0.0.1. A
            // key that is present with an empty value keeps the empty string. A key mapped to a
            // null entry throws inside the getter, and the getter then returns the default.
            config.TseIpAddress = GetStringValueWithDefault("TSE_IP_ADDRESS", "127.0.0.1");
            config.MessageByProductConsistedLittleAs = GetIntValue("MESSAGE_BY_PRODUCT_CONSISTED_LITTLE_AS");
            config.DatevExportCustomerId = GetStringValue("DATEV_CLIENT_ID");
            config.DatevExportInvoiceId = GetStringValue("DATEV_INVOICE_ID");
            // Read as a 64-bit number, so values beyond the int range still parse; text that is
            // not a valid long gives 0.
            config.DatevExpirationDate = GetLongValue("DATEV_EXPIRATION_DATE");
            // These two are fixed values set here, whatever the settings store holds.
            config.SingleUserMode = false;
            config.NeedLoginWithPassword = true;
            config.IsActivated = GetBooleanValue("IS_ACTIVATED");

            try
            {
                config.PrintSingleBonItemsAfterBon = GetBooleanValue("PRINT_SINGLE_BON_ITEMS_AFTER_BON");
            }
            catch (System.Exception)
            {
            }

            config.ShowProductConsisted = GetBooleanValue("SHOW_PRODUCT_CONSISTED");
            config.CheckProductConsisted = GetBooleanValue("CHECK_PRODUCT_CONSISTED");
            config.NoAddProductsByConsistedMinus = GetBooleanValue("NO_ADD_PRODUCTS_BY_CONSISTED_MINUS");
            config.UseDrinkmoneyFunction = GetBooleanValue("USE_DRINKMONEY_FUNCTION");
            config.UseCondenceBonProductsFunction = GetBooleanValue("USE_CONDENCE_BON_PRODUCTS_FUNCTION");
            config.UseCondenceSaldoProductsFunction = GetBooleanValue("USE_CONDENCE_SALDO_PRODUCTS_FUNCTION");
            config.UseBonStornoFunction = GetBooleanValue("USE_BON_STORNO_FUNCTION");
            config.SaldoWithoutPrintFunction = GetBooleanValue("SALDO_WITHOUT_PRINT_FUNCTION");
            config.OnlyFirsrtUserCanServe = GetBooleanValue("ONLY_FIRSRT_USER_CAN_SERVE");
            config.UseSaveSaldoOnServer = GetBooleanValue("USE_SAVE_SALDO_ON_SERVER");
            config.PrintSaldoSingleProducts = GetBooleanValue("PRINT_SALDO_SINGLE_PRODUCTS");
            config.CurrencyName = GetStringValue("CURRENCY_NAME");
            config.OtherProductsStartText = GetStringValue("OTHER_PRODUCTS_START_TEXT");
            config.ProductTaxIdDefaultValue = GetIntValue("PRODUCT_TAX_ID_DEFAULT_VALUE");
            // Parsed by GetFloatValue, so both 19.5 and 19,5 read as 19.5 whatever the machine
            // culture is, while a value without a separator, such as 19, is parsed with the
            // current culture.
            config.ProductTaxDefaultValue = GetFloatValue("PRODUCT_TAX_DEFAULT_VALUE");
            config.DefaultPrinterId = GetIntValue("DEFAULT_PRINTER_ID");
            config.SecondaryPrinterId = GetIntValue("SECONDARY_PRINTER_ID");
            config.ZvtEmbeddedTerminal = GetBooleanValue("ZVT_EMBEDDED_TERMINAL");
            config.DefaultPrintServerPort = GetIntValue("DEFAULT_PRINT_SERVER_PORT");
            config.DefaultPrintServerIp = GetStringValue("DEFAULT_PRINT_SERVER_IP");
            config.UseFtpServerBackup = GetBooleanValue("USE_FTP_SERVER_BACKUP");
            config.FtpServerIp = GetStringValue("FTP_SERVER_IP");
            config.FtpServerPort = GetIntValue("FTP_SERVER_PORT");
            config.FtpServerDir = GetStringValue("FTP_SERVER_DIR");
            config.FtpServerUsername = GetStringValue("FTP_SERVER_USERNAME");
            config.FtpServerUserpassword = GetStringValue("FTP_SERVER_USERPASSWORD");
            config.CustomerDisplayServerIp = GetStringValue("CUSTOMER_DISPLAY_SERVER_IP");
            config.CustomerDisplayServerPort = GetIntValue("CUSTOMER_DISPLAY_SERVER_PORT");
            config.CustomerDisplayCharsProLine = GetIntValue("CUSTOMER_DISPLAY_CHARS_PRO_LINE");
            config.CustomerDisplayLeftCharsCount = GetIntValue("CUSTOMER_DISPLAY_LEFT_CHARS_COUNT");
            config.CustomerDisplayStartMessage = GetStringValue("CUSTOMER_DISPLAY_START_MESSAGE");
            // Also goes through GetFloatValue, so text with two dots fails to parse and reads as
            // 0, the same as a missing key.
            config.DatabaseVersion = GetFloatValue("DATABASE_VERSION");
            config.CustomerDisplayHandle = GetStringValue("CUSTOMER_DISPLAY_HANDLE");
            config.UseSeconderyDisplay = GetBooleanValue("USE_SECONDERY_DISPLAY");
            config.SecondaryDisplayPath = GetStringValue("SECONDARY_DISPLAY_PATH ");
            // The fallback passed in is null. The property is therefore null when the key is
            // missing, but an empty array when the key exists and its entry is null.
            config.CustomerDisplayPrefix = GetByteArrayValue(null, "CUSTOMER_DISPLAY_PREFIX");
            config.GameDirectory = GetStringValue("GAME_DIRECTORY");
            config.EnableGame = GetBooleanValue("ENABLE_GAME");
            // The SALDO keys feed the AfterOrder properties and the BON keys below feed the
            // AfterReceipt properties; the TABLES keys map to the LevelDetails properties, so
            // trace these by key rather than by property name.
            config.AfterOrderGotoLevelDetails = GetBooleanValue("GOTO_TABLES_AFTER_SALDO");
            config.AfterOrderGotoLevels = GetBooleanValue("GOTO_LEVELS_AFTER_SALDO");
            config.AfterOrderLogout = GetBooleanValue("LOGOUT_AFTER_SALDO");
            config.AfterReceiptGotoLevelDetails = GetBooleanValue("GOTO_TABLES_AFTER_BON");
            config.AfterReceiptGotoLevels = GetBooleanValue("GOTO_LEVELS_AFTER_BON");
            config.AfterReceiptLogout = GetBooleanValue("LOGOUT_AFTER_BON");
            // The FIRMS_ keys feed the Company properties, and each key name differs from its
            // property name.
            config.CompanyName = GetStringValue("FIRMS_NAME");
            config.CompanyAdress = GetStringValue("FIRMS_STREET");
            config.CompanyCity = GetStringValue("FIRMS_CITY");
            config.CompanyEmail = GetStringValue("FIRMS_EMAIL");
            config.CompanyOwner = GetStringValue("FIRMS_PERSON_NAME");
            config.CompanyPhone = GetStringValue("FIRMS_TELEFON");
            config.CompanyTaxId = GetStringValue("FIRMS_TAX_NUMBER");
            config.CompanyZip = GetStringValue("FIRMS_ZIP");
            config.PrintCompanyName = GetBooleanValue("PRINT_COMPANY_NAME");
            config.PrintCompanyStreet = GetBooleanValue("PRINT_COMPANY_STREET");
            config.PrintCompanyPhone = GetBooleanValue("PRINT_COMPANY_PHONE");
            config.PrintCompanyOwner = GetBooleanValue("PRINT_COMPANY_OWNER");
            config.PrintCompanyZip = GetBooleanValue("PRINT_COMPANY_ZIP");
            config.PrintCompanyTurnoverTaxId = GetBooleanValue("PRINT_COMPANY_TURNOVER_TAX_ID");
            config.PrintCompanyEmail = GetBooleanValue("PRINT_COMPANY_EMAIL");
            config.PrintCompanyCity = GetBooleanValue("PRINT_COMPANY_CITY");
            config.CashDrawerPort = GetStringValue("CASH_DRAWER_PORT");
            config.EcTerminalPort = GetStringValue("EC_TERMINAL_PORT");
            config.KdsPrinterHandle = GetStringValue("KDS_PRINTER_HANDLE");
            config.UseZvtTerminal = GetBooleanValue("USE_ZVT_TERMINAL");
            // Both serial values fall back when the stored text is missing, null, empty or
            // whitespace. A missing key gives string.Empty and a blank one gives the same, so
            // either becomes 9600 here, while a stored 19200 passes through. The stop bits below
            // fall back to 1 in the same way.
            config.ZvtBaud = string.IsNullOrWhiteSpace(GetStringValue("ZVT_BAUD")) ? "9600" : GetStringValue("ZVT_BAUD");
            config.ZvtStopBits = string.IsNullOrWhiteSpace(GetStringValue("ZVT_STOP_BITS")) ? "1" : GetStringValue("ZVT_STOP_BITS");
            config.ZvtRegistrationRequired = GetBooleanValue("ZVT_REGISTRATION_REQUIRED");
            config.SoftwareEdition = GetStringValue("SOFTWARE_EDITION");
            config.ReceiptFooter = GetStringValue("BON_FOOTER");
            config.UseRksvModule = GetBooleanValue("USE_RKSV");
            config.RksvConfigured = GetBooleanValue("RKSV_CONFIGURED");
            // IsActive reads the same USE_RKSV key as UseRksvModule, so after loading the two
            // properties always hold the same value.
            config.IsActive = GetBooleanValue("USE_RKSV");
            config.AesKey = GetStringValue("RKSV_AES_KEY");
            config.AesChecksum = GetStringValue("RKSV_AES_CHECKSUM");
            config.Cin = GetStringValue("RKSV_CIN");
            config.Certificate = GetStringValue("RKSV_CERTIFICATE");
            config.CertificatePublicKey = GetStringValue("RKSV_CERTIFICATE_PUBLIC_KEY");
            config.CertificateSerialNumber = GetStringValue("RKSV_CERTIFICATE_SERIAL_NUMBER");
            config.LastReceiptId = GetIntValue("RKSV_LAST_RECEIPT_ID");
            config.Pin = GetStringValue("RKSV_PIN");
            config.ReceiptPrefix = GetStringValue("RKSV_RECEIPT_PREFIX");
            config.AwaitingCollectionReceipt = GetBooleanValue("RKSV_AWAITING_COLLECTION");
            config.FirstDamagedReceiptSignature = GetStringValue("RKSV_FIRST_DAMAGED_RECEIPT");
            config.LastDamagedRecieptSignature = GetStringValue("RKSV_LAST_DAMAGED_RECEIPT");
            // The one value in GetConfig that comes from neither the settings map nor a fixed
            // value. It is queried from the database through a new ConfigDbAdapter on the MySQL
            // connection constant. Unlike the getters, this call is not wrapped in a catch, so an
            // exception from the query reaches the caller.
            config.Turnover = await new ConfigDbAdapter(IxnoNo.Constants.MySqlConnection).GetTurnover();
            config.Uid = GetStringValue("RKSV_UID");
            config.RegisterName = GetStringValue("RKSV_CASHBOX_ID");
            config.LastSignature = GetStringValue("RKSV_LAST_SIGNATURE");
            config.StartReceiptPrinted = GetBooleanValue("RKSV_START_RECEIPT_DONE");
            config.DeviceDamagedStartDate = GetStringValue("DEVICE_DAMAGED_START_DATE");
            config.RksvTrainingMode = GetBooleanValue("RKSV_TRAINING_MODE");
            config.UseInsika = GetBooleanValue("USE_INSIKA");
            config.DemoStamp = GetLongValue("DEMO_STAMP");
            config.UseMagneticKey = GetBooleanValue("USE_MAGNETIC_KEY");
            config.InstantSale = GetBooleanValue("INSTANT_SALE");
            config.UseTcpCustomerDisplay = GetBooleanValue("USE_TCP_CUSTOMER_DISPLAY");
            config.TcpCustomerDisplayHost = GetStringValue("TCP_CUSTOMER_DISPLAY_HOST");
            config.TcpCustomerDisplayPort = GetIntValue("TCP_CUSTOMER_DISPLAY_PORT");
            config.UseTcpCammeraController = GetBooleanValue("USE_TCP_CAMERA_CONTROLLER");
            config.TcpCameraControllerHost = GetStringValue("TCP_CAMERA_CONTROLLER_HOST");
            config.TcpCameraControllerPort = GetIntValue("TCP_CAMERA_CONTROLLER_PORT");
            config.UseTcpOrderStatusDisplay = GetBooleanValue("USE_TCP_ORDER_STATUS_DISPLAY");
            config.TcpOrderStatusDisplayHost = GetStringValue("TCP_ORDER_STATUS_DISPLAY_HOST");
            config.TcpOrderStatusDisplayPort = GetIntValue("TCP_ORDER_STATUS_DISPLAY_PORT");
            config.DisableLookupReceipt = GetBooleanValue("DISABLE_LOOKUP_RECEIPT");
            config.DisableReprintReceipt = GetBooleanValue("DISABLE_REPRINT_RECEIPT");
            config.DisableReprintBusinessReceipt = GetBooleanValue("DISABLE_REPRINT_BUSINESS_RECEIPT");
            config.DisableCashOutput = GetBooleanValue("DISABLE_CASH_OUTPUT");
            config.DisableCashInput = GetBooleanValue("DISABLE_CASH_INPUT");
            config.DisableSelectCustomer = GetBooleanValue("DISABLE_SELECT_CUSTOMER");
            config.DisableDrawerPull = GetBooleanValue("DISABLE_DRAWER_PULL");
            config.DisableUserReport = GetBooleanValue("DISABLE_USER_REPORT");
            config.DisableSplitProductCount = GetBooleanValue("DISABLE_SPLIT_PRODUCT_COUNT");
            config.DisableUnpaidLevelDetails = GetBooleanValue("DISABLE_UNPAID_LEVEL_DETAILS");
            config.DisableOpenCashDrawer = GetBooleanValue("DISABLE_OPEN_CASH_DRAWER");
            config.DisableEcPayment = GetBooleanValue("DISABLE_EC_PAYMENT");
            config.DisableTakeAwayKey = GetBooleanValue("DISABLE_TAKE_AWAY_KEY");
            config.DisableNoReceiptKey = GetBooleanValue("DISABLE_NO_RECEIPT_KEY");
            config.DisableTempReceipt = GetBooleanValue("DISABLE_TEMP_RECEIPT");
            config.DisableDeliveryAddress = GetBooleanValue("DISABLE_DELIVERY_ADDRESS");
            config.DisableDeliveryNote = GetBooleanValue("DISABLE_DELIVERY_NOTE");
            config.DisableBusinessReceiptInInvoice = GetBooleanValue("DISABLE_BUSINESS_RECEIPT_IN_INVOICE");
            config.DisableAreaChange = GetBooleanValue("DISABLE_AREA_CHANGE");
            config.UseHappyHour = GetBooleanValue("USE_HAPPY_HOUR");
            config.InvoiceBankAccount = GetStringValue("INVOICE_BANK_ACCOUNT");
            config.InvoiceBankCode = GetStringValue("INVOICE_BANK_CODE");
            config.InvoiceBankCountry = GetStringValue("INVOICE_BANK_COUNTRY");
            config.InvoiceBankName = GetStringValue("INVOICE_BANK_NAME");
            config.InvoiceBankIban = GetStringValue("INVOICE_BANK_IBAN");
            config.InvoiceSwiftCode = GetStringValue("INVOICE_SWIFT_CODE");
            config.ReceiptToDatevExport = GetBooleanValue("RECEIPT_TO_DATEV_EXPORT");
            config.SendDrawerPullAsEmail = GetBooleanValue("SEND_DRAWER_PULL_AS_EMAIL");
            config.DrawerPullEmail = GetStringValue("DRAWER_PULL_EMAIL");
            config.PrintReceiptPicture = GetBooleanValue("PRINT_RECEIPT_LOGO");
            config.ReceiptPictureUrl = GetStringValue("RECEIPT_PICTURE_SRC");
            return config;
        }

        /// <summary>
        /// Builds the special-needs view of a Config that is already loaded. It reloads the
        /// settings map, then reads the HANDICAPPED_ values and PRINT_RECEIPT_NUMBER_AS_BARCODE
        /// from the store. Fifteen other fields are copied from the reference object instead of the
        /// store. Those fields reflect the Config instance as it is in memory, so a Config changed
        /// without saving shows its own values there.
        /// </summary>
        public static async Task<SpecialNeedsPosSettings> GetHandicappedSettings(this Config reference)
        {
            // Replaces the same shared map that GetConfig uses, so the HANDICAPPED_ reads see the
            // store's current state even if the Config was loaded long before.
            _settingsParameterHashMap = await SettingsParameterModule.GetAllSettingsParametersAsHashMap();

            // DisableDeliveryAddressField is paired with DisableDeliveryNote, and
            // DisableReceiptCancelButton with DisableLookupReceipt. SaveHandicappedSettings writes
            // these back to DISABLE_DELIVERY_NOTE and DISABLE_LOOKUP_RECEIPT, so loading and
            // saving use the same keys.
            return new SpecialNeedsPosSettings
            {
                DisableCustomerButton = reference.DisableSelectCustomer,
                DisableReceiptButton = GetBooleanValue("HANDICAPPED_DISABLE_RECEIPT_BUTTON"),
                DisableReceiptPrinting = GetBooleanValue("HANDICAPPED_DISABLE_RECEIPT_PRINTING"),
                ForceInHouse = GetBooleanValue("HANDICAPPED_FORCE_IN_HOUSE"),
                DisableReceiptCancelButton = reference.DisableLookupReceipt,
                DepositsCaption = GetStringValue("HANDICAPPED_DEPOSITS_CAPTION"),
                DisableDepositButton = GetBooleanValue("HANDICAPPED_DISABLE_DEPOSITS_BUTTON"),
                DisableDiscountButton = GetBooleanValue("HANDICAPPED_DISABLE_DISCOUNT_BUTTON"),
                DisableExitButton = GetBooleanValue("HANDICAPPED_DISABLE_EXIT_BUTTON"),
                DisableLogoutReceipt = GetBooleanValue("HANDICAPPED_DISABLE_LOGOUT_RECEIPT"),
                DisableParkingButton = GetBooleanValue("HANDICAPPED_DISABLE_PARKING_BUTTON"),
                DisablePasswordHint = GetBooleanValue("HANDICAPPED_DISABLE_PASSWORD_HINT"),
                DisableSnippetButton = GetBooleanValue("HANDICAPPED_DISABLE_SNIPPET_BUTTON"),
                DisableSplitButton = GetBooleanValue("HANDICAPPED_DISABLE_SPLIT_BUTTON"),
                DisableBusinessReceiptButton = reference.DisableBusinessReceiptInInvoice,
                DisableCardPaymentButton = reference.DisableEcPayment,
                DisableCashDrawerButton = reference.DisableOpenCashDrawer,
                DisableDeliveryAddressField = reference.DisableDeliveryNote,
                DisableDrawerPullButton = reference.DisableDrawerPull,
                DisableReprintReceiptButton = reference.DisableReprintReceipt,
                DisableUserPullButton = reference.DisableUserReport,
                DisplayLowStockWarning = reference.CheckProductConsisted,
                DrawerPullEmailAddress = reference.DrawerPullEmail,
                DisableDepositsAndEmptiesButton = GetBooleanValue("HANDICAPPED_DISABLE_DEPOSITS_AND_EMPTIES_BUTTON"),
                DisableTakeAwayReceiptButton = GetBooleanValue("HANDICAPPED_DISABLE_TAKE_AWAY_RECEIPT_BUTTON"),
                FakeDeviceId = GetStringValue("HANDICAPPED_FAKE_DEVICE_ID"),
                BackgroundColor = GetStringValue("HANDICAPPED_BACKGROUND_COLOR"),
                BackgroundImagePath = GetStringValue("HANDICAPPED_BACKGROUND_IMAGE_PATH"),
                MiscProductsCaption = reference.OtherProductsStartText,
                SendDrawerPullEmail = reference.SendDrawerPullAsEmail,
                SleepSecondsAfterReceipt = GetIntValue("HANDICAPPED_SLEEPY_TIME"),
                ReprintReceiptOnCardPayment = GetBooleanValue("HANDICAPPED_REPRINT_RECEIPT_ON_CARD_PAYMENT"),
                LogoutAfterReceipt = GetBooleanValue("HANDICAPPED_LOGOUT_AFTER_RECEIPT"),
                EmptiesCaption = GetStringValue("HANDICAPPED_EMPTIES_CAPTION"),
                StartingMoney = GetFloatValue("HANDICAPPED_STARTING_MONEY"),
                FakeReceiptNumber = GetIntValue("HANDICAPPED_FAKE_RECEIPT_NUMBER"),
                LowStockWarningAmount = reference.MessageByProductConsistedLittleAs,
                EnableSleepAfterReceipt = GetBooleanValue("HANDICAPPED_ENABLE_SLEEPY_TIME"),
                Currency = reference.CurrencyName,
                PrintReceiptTwice = GetBooleanValue("HANDICAPPED_PRINT_TWICE"),
                PrintSnippetsWithoutReceipt = GetBooleanValue("HANDICAPPED_SNIPPETS_WITHOUT_RECEIPT"),
                SellInHouse = GetBooleanValue("HANDICAPPED_SELL_IN_HOUSE"),
                PrintReceiptNumberAsBarcode = GetBooleanValue("PRINT_RECEIPT_NUMBER_AS_BARCODE")
            };
        }

        /// <summary>
        /// Saves a SpecialNeedsPosSettings and returns it as read back. The first fifteen fields
        /// are shared with Config: each is assigned to the reference object and saved under the
        /// Config key it was loaded from, which keeps the in-memory Config matching the store. The
        /// remaining fields are only saved, under their HANDICAPPED_ keys and
        /// PRINT_RECEIPT_NUMBER_AS_BARCODE. The saves run one at a time and none is caught. A
        /// failure part way leaves earlier keys saved, later ones unsaved, and the reference object
        /// already updated for the pairs before the failure.
        /// </summary>
        public static async Task<SpecialNeedsPosSettings> SaveHandicappedSettings(this Config reference,
            SpecialNeedsPosSettings handicapped)
        {
            // The object is updated before its save is awaited. If that save throws, the in-memory
            // value has already changed while the store keeps the old one.
            reference.DisableSelectCustomer = handicapped.DisableCustomerButton;
            // Booleans are saved through bool.ToString, so the store receives True or False, which
            // GetBooleanValue later turns back into a flag through GetSettingsBooleanValue.
            await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("DISABLE_SELECT_CUSTOMER", handicapped.DisableCustomerButton.ToString()));
            reference.DisableLookupReceipt = handicapped.DisableReceiptCancelButton;
            await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("DISABLE_LOOKUP_RECEIPT", handicapped.DisableReceiptCancelButton.ToString()));
            reference.DisableBusinessReceiptInInvoice = handicapped.DisableBusinessReceiptButton;
            await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("DISABLE_BUSINESS_RECEIPT_IN_INVOICE", handicapped.DisableBusinessReceiptButton.ToString()));
            reference.DisableEcPayment = handicapped.DisableCardPaymentButton;
            await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("DISABLE_EC_PAYMENT", handicapped.DisableCardPaymentButton.ToString()));
            reference.DisableOpenCashDrawer = handicapped.DisableCashDrawerButton;
            await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("DISABLE_OPEN_CASH_DRAWER", handicapped.DisableCashDrawerButton.ToString()));
            reference.DisableDeliveryNote = handicapped.DisableDeliveryAddressField;
            await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("DISABLE_DELIVERY_NOTE", handicapped.DisableDeliveryAddressField.ToString()));
            reference.DisableDrawerPull = handicapped.DisableDrawerPullButton;
            await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("DISABLE_DRAWER_PULL", handicapped.DisableDrawerPullButton.ToString()));
            reference.DisableReprintReceipt = handicapped.DisableReprintReceiptButton;
            await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("DISABLE_REPRINT_RECEIPT", handicapped.DisableReprintReceiptButton.ToString()));
            reference.DisableUserReport = handicapped.DisableUserPullButton;
            await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("DISABLE_USER_REPORT", handicapped.DisableUserPullButton.ToString()));
            reference.CheckProductConsisted = handicapped.DisplayLowStockWarning;
            await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("CHECK_PRODUCT_CONSISTED", handicapped.DisplayLowStockWarning.ToString()));
            reference.DrawerPullEmail = handicapped.DrawerPullEmailAddress;
            // Calling ToString on a null string property throws NullReferenceException. The email
            // address, captions, currency and the other text fields must therefore not be null, or
            // the save stops at that line.
            await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("DRAWER_PULL_EMAIL", handicapped.DrawerPullEmailAddress.ToString()));
            reference.OtherProductsStartText = handicapped.MiscProductsCaption;
            await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("OTHER_PRODUCTS_START_TEXT", handicapped.MiscProductsCaption.ToString()));
            reference.SendDrawerPullAsEmail = handicapped.SendDrawerPullEmail;
            await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("SEND_DRAWER_PULL_AS_EMAIL", handicapped.SendDrawerPullEmail.ToString()));
            reference.MessageByProductConsistedLittleAs = handicapped.LowStockWarningAmount;
            await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("MESSAGE_BY_PRODUCT_CONSISTED_LITTLE_AS", handicapped.LowStockWarningAmount.ToString()));
            reference.CurrencyName = handicapped.Currency;
            await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("CURRENCY_NAME", handicapped.Currency.ToString()));
            // From here on only the store is written; these HANDICAPPED_ keys have no matching
            // Config property to update.
            await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("HANDICAPPED_DISABLE_RECEIPT_BUTTON", handicapped.DisableReceiptButton.ToString()));
            await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("HANDICAPPED_DISABLE_RECEIPT_PRINTING", handicapped.DisableReceiptPrinting.ToString()));
            await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("HANDICAPPED_FORCE_IN_HOUSE", handicapped.ForceInHouse.ToString()));
            await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("HANDICAPPED_DEPOSITS_CAPTION", handicapped.DepositsCaption.ToString()));
            await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("HANDICAPPED_DISABLE_DEPOSITS_BUTTON", handicapped.DisableDepositButton.ToString()));
            await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("HANDICAPPED_DISABLE_DISCOUNT_BUTTON", handicapped.DisableDiscountButton.ToString()));
            await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("HANDICAPPED_DISABLE_EXIT_BUTTON", handicapped.DisableExitButton.ToString()));
            await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("HANDICAPPED_DISABLE_LOGOUT_RECEIPT", handicapped.DisableLogoutReceipt.ToString()));
            await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("HANDICAPPED_DISABLE_PARKING_BUTTON", handicapped.DisableParkingButton.ToString()));
            await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("HANDICAPPED_DISABLE_PASSWORD_HINT", handicapped.DisablePasswordHint.ToString()));
            await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("HANDICAPPED_DISABLE_SNIPPET_BUTTON", handicapped.DisableSnippetButton.ToString()));
            await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("HANDICAPPED_DISABLE_SPLIT_BUTTON", handicapped.DisableSplitButton.ToString()));
            await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("HANDICAPPED_DISABLE_DEPOSITS_AND_EMPTIES_BUTTON", handicapped.DisableDepositsAndEmptiesButton.ToString()));
            await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("HANDICAPPED_DISABLE_TAKE_AWAY_RECEIPT_BUTTON", handicapped.DisableTakeAwayReceiptButton.ToString()));
            await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("HANDICAPPED_FAKE_DEVICE_ID", handicapped.FakeDeviceId.ToString()));
            await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("HANDICAPPED_BACKGROUND_COLOR", handicapped.BackgroundColor.ToString()));
            await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("HANDICAPPED_BACKGROUND_IMAGE_PATH", handicapped.BackgroundImagePath.ToString()));
            await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("HANDICAPPED_SLEEPY_TIME", handicapped.SleepSecondsAfterReceipt.ToString()));
            await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("HANDICAPPED_REPRINT_RECEIPT_ON_CARD_PAYMENT", handicapped.ReprintReceiptOnCardPayment.ToString()));
            await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("HANDICAPPED_LOGOUT_AFTER_RECEIPT", handicapped.LogoutAfterReceipt.ToString()));
            await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("HANDICAPPED_EMPTIES_CAPTION", handicapped.EmptiesCaption.ToString()));
            // A fractional value such as 12.5 is written with the current culture's ToString:
            // "12,5" under a German culture and "12.5" under an English one. GetFloatValue picks
            // de-DE or en-US from the separator, so both read back as 12.5.
            await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("HANDICAPPED_STARTING_MONEY", handicapped.StartingMoney.ToString()));
            await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("HANDICAPPED_ENABLE_SLEEPY_TIME", handicapped.EnableSleepAfterReceipt.ToString()));
            await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("HANDICAPPED_PRINT_TWICE", handicapped.PrintReceiptTwice.ToString()));
            await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("HANDICAPPED_SNIPPETS_WITHOUT_RECEIPT", handicapped.PrintSnippetsWithoutReceipt.ToString()));
            await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("HANDICAPPED_FAKE_RECEIPT_NUMBER", handicapped.FakeReceiptNumber.ToString()));
            await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("HANDICAPPED_SELL_IN_HOUSE", handicapped.SellInHouse.ToString()));
            await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("PRINT_RECEIPT_NUMBER_AS_BARCODE", handicapped.PrintReceiptNumberAsBarcode.ToString()));
            // Reloads through GetHandicappedSettings instead of returning the argument, so the
            // result combines what the store now holds with the reference fields that were just
            // updated.
            return await reference.GetHandicappedSettings();
        }

        /// <summary>
        /// Returns true only when the key exists, its entry is non-null and GetSettingsBooleanValue
        /// reports true. A missing key, a null entry or any exception from the conversion gives
        /// false, so a malformed flag reads as off.
        /// </summary>
        private static bool GetBooleanValue(string valuesName)
        {
            try
            {
                if (!_settingsParameterHashMap.TryGetValue(valuesName, out var value))
                {
                    return false;
                }

                // The null check covers a key stored with a null entry before its conversion
                // method is called on it.
                return value != null && value.GetSettingsBooleanValue();
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Uses int.Parse with the current culture: "12" gives 12, while "12.5", "" or a number
        /// beyond the int range throws and falls through to 0. A missing key, a null entry and a
        /// null Value also give 0, so callers cannot tell a stored 0 from a broken or absent value.
        /// </summary>
        private static int GetIntValue(string valuesName)
        {
            try
            {
                return !_settingsParameterHashMap.TryGetValue(valuesName, out var value) ? 0 : value != null ? int.Parse(value.Value) : 0;
            }
            catch (Exception ex)
            {
                return 0;
            }
        }

        /// <summary>
        /// Same rules as GetIntValue but with long.Parse, so values up to the 64-bit range parse;
        /// anything unparsable, missing or null reads as 0.
        /// </summary>
        private static long GetLongValue(string valuesName)
        {
            try
            {
                return !_settingsParameterHashMap.TryGetValue(valuesName, out var value) ? 0 : value != null ? long.Parse(value.Value) : 0;
            }
            catch (Exception ex)
            {
                return 0;
            }
        }

        /// <summary>
        /// Chooses the parse culture from the separator in the text. A value containing a dot is
        /// parsed as en-US, so "19.5" gives 19.5. Otherwise, a value containing a comma is parsed
        /// as de-DE, so "19,5" also gives 19.5. Anything else, such as "7", uses the current
        /// culture. The dot test runs first, so text holding both separators takes the en-US path.
        /// A missing key, a null Value (which makes Contains throw) and any parse failure return 0.
        /// </summary>
        private static float GetFloatValue(string valuesName)
        {
            try
            {
                if (!_settingsParameterHashMap.TryGetValue(valuesName, out var value))
                {
                    return 0;
                }

                if (value != null && value.Value.Contains("."))
                {
                    var thisValueClone = value.Value;
                    return float.Parse(thisValueClone, new CultureInfo("en-US"));
                }

                if (value != null && value.Value.Contains(","))
                {
                    var thisValueClone = value.Value;
                    return float.Parse(thisValueClone, new CultureInfo("de-DE"));
                }

                return value != null ? float.Parse(value.Value) : 0;
            }
            catch (Exception ex)
            {
                return 0;
            }
        }

        /// <summary>
        /// A missing key yields string.Empty, but a key mapped to a null entry yields null. Callers
        /// such as the ZVT defaults in GetConfig test with IsNullOrWhiteSpace to cover both cases.
        /// </summary>
        private static string GetStringValue(string valuesName)
        {
            try
            {
                return !_settingsParameterHashMap.TryGetValue(valuesName, out var value) ? string.Empty : value?.Value;
            }
            catch (Exception ex)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns the default only when the key is absent or the lookup throws; a present key
        /// returns its Value as is, even when empty. A null entry makes value.Value throw
        /// NullReferenceException, and the catch turns that into the default.
        /// </summary>
        private static string GetStringValueWithDefault(string valuesName, string defaultValue)
        {
            try
            {
                return _settingsParameterHashMap.TryGetValue(valuesName, out var value) ? value.Value : defaultValue;
            }
            catch (Exception ex)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Splits the stored text on commas through GetSettingsByteArrayValues. configValue is
        /// returned when the key is missing or the conversion throws. A null entry, or a null
        /// result from the conversion, gives an empty array instead.
        /// </summary>
        private static byte[] GetByteArrayValue(byte[] configValue, string valuesName)
        {
            try
            {
                if (_settingsParameterHashMap.TryGetValue(valuesName, out var value))
                {
                    return value?.GetSettingsByteArrayValues(",") ?? new byte[0];
                }
            }
            catch (Exception ex)
            {
                return configValue;
            }

            return configValue;
        }
    }
}
