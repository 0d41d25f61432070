/*
 * Builds a Config object from stored settings parameters. GetConfig loads every parameter into a
 * static dictionary keyed by name, then fills each Config property through typed helpers. Each
 * helper looks up one key and converts its text value. The helpers read only that shared
 * dictionary, so they see whatever the latest GetConfig call loaded. Every helper swallows lookup
 * and parse failures and falls back to false, 0, an empty string or a caller-given array. Turnover
 * is the one value that comes from a separate database query instead of the dictionary.
 */
using GarnoFen.Data.DbAdapter;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using IxnoNo;
using System.Threading.Tasks;
using System.Globalization;

namespace GarnoFen.Module
{
    /// <summary>
    /// Holds no state besides the settings dictionary below, which GetConfig overwrites on each
    /// call.
    /// </summary>
    public static class ConfigModule
    {
    

        /// <summary>
        /// Returns a new Config on every call. The settings load must finish before any Get*Value
        /// call below, because all of them read _settingsParameterHashMap.
        /// </summary>
        public static async Task<Config> GetConfig()
        {
            var config = new Config();
            // Replaces the shared dictionary instead of merging into it, so a key removed from
            // storage stops affecting later Config objects.
            _settingsParameterHashMap = await SettingsParameterModule.GetAllSettingsParametersAsHashMap();

            config.DatevExportCustomerId = GetStringValue("DATEV_CLIENT_ID");
            config.DatevExportInvoiceId = GetStringValue("DATEV_INVOICE_ID");
            config.DatevExpirationDate = GetLongValue("DATEV_EXPIRATION_DATE");
            // These two flags are fixed here and are not read from any setting.
            config.SingleUserMode = false;
            config.NeedLoginWithPassword = true;
            config.IsActivated = GetBooleanValue("IS_ACTIVATED");

            // Any exception thrown while reading this flag is discarded, and the property keeps
            // the value the new Config started with.
            try
            {
                config.PrintSingleBonItemsAfterBon = GetBooleanValue("PRINT_SINGLE_BON_ITEMS_AFTER_BON");

            }
            catch (Exception e)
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
            config.ProductTaxDefaultValue = GetFloatValue("PRODUCT_TAX_DEFAULT_VALUE");
            config.DefaultPrinterId = GetIntValue("DEFAULT_PRINTER_ID");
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
            config.DatabaseVersion = GetFloatValue("DATABASE_VERSION");
            config.CustomerDisplayHandle = GetStringValue("CUSTOMER_DISPLAY_HANDLE");
            config.UseSeconderyDisplay = GetBooleanValue("USE_SECONDERY_DISPLAY");
            config.SecondaryDisplayPath = GetStringValue("SECONDARY_DISPLAY_PATH ");
            config.GameDirectory = GetStringValue("GAME_DIRECTORY");
            config.EnableGame = GetBooleanValue("ENABLE_GAME");
            // From here property names and keys differ: the AfterOrder flags read the
            // *_AFTER_SALDO keys and the AfterReceipt flags read the *_AFTER_BON keys.
            config.AfterOrderGotoLevelDetails = GetBooleanValue("GOTO_TABLES_AFTER_SALDO");
            config.AfterOrderGotoLevels = GetBooleanValue("GOTO_LEVELS_AFTER_SALDO");
            config.AfterOrderLogout = GetBooleanValue("LOGOUT_AFTER_SALDO");
            config.AfterReceiptGotoLevelDetails = GetBooleanValue("GOTO_TABLES_AFTER_BON");
            config.AfterReceiptGotoLevels = GetBooleanValue("GOTO_LEVELS_AFTER_BON");
            config.AfterReceiptLogout = GetBooleanValue("LOGOUT_AFTER_BON");
            // Company fields come from FIRMS_* keys; for example CompanyAdress reads FIRMS_STREET
            // and CompanyTaxId reads FIRMS_TAX_NUMBER.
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
            config.SoftwareEdition = GetStringValue("SOFTWARE_EDITION");

            // ReceiptFooter is stored under the BON_FOOTER key.
            config.ReceiptFooter = GetStringValue("BON_FOOTER");
            config.UseRksvModule = GetBooleanValue("USE_RKSV");
            config.RksvConfigured = GetBooleanValue("RKSV_CONFIGURED");
            // IsActive reads the same USE_RKSV key as UseRksvModule, so both properties get the
            // same value from one load.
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
            // Turnover is queried through ConfigDbAdapter with Constants.MySqlConnection rather
            // than taken from the settings dictionary. Nothing here catches its failure, so an
            // exception from this query propagates out of GetConfig.
            config.Turnover = await new ConfigDbAdapter(Constants.MySqlConnection).GetTurnover();
            config.Uid = GetStringValue("RKSV_UID");
            // RegisterName is stored under the RKSV_CASHBOX_ID key.
            config.RegisterName = GetStringValue("RKSV_CASHBOX_ID");
            config.LastSignature = GetStringValue("RKSV_LAST_SIGNATURE");
            config.StartReceiptPrinted = GetBooleanValue("RKSV_START_RECEIPT_DONE");
            config.AwaitingCollectionReceipt = GetBooleanValue("RKSV_AWAITING_COLLECTION");
            config.FirstDamagedReceiptSignature = GetStringValue("RKSV_FIRST_DAMAGED_RECEIPT");
            config.LastDamagedRecieptSignature = GetStringValue("RKSV_LAST_DAMAGED_RECEIPT");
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


            return config;
        }



        /// <summary>
        /// Settings keyed by parameter name, shared by every helper below. It starts empty, so a
        /// helper called before the first GetConfig completes returns its default. Each GetConfig
        /// call swaps in a fresh dictionary.
        /// </summary>
        private static Dictionary<string, SettingsParameter> _settingsParameterHashMap = new Dictionary<string, SettingsParameter>();

     
      

        /// <summary>
        /// A missing key, a null entry or any exception during the conversion all yield false.
        /// Otherwise the parameter's own boolean conversion decides the result.
        /// </summary>
        private static bool GetBooleanValue(string valuesName)
        {
            try
            {
                if (!_settingsParameterHashMap.TryGetValue(valuesName, out var parameter))
                    return false;

                return parameter != null && parameter.GetSettingsBooleanValue();
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Parses the text with int.Parse under the current culture. Example: "9100" gives 9100,
        /// while "abc", an empty value, a null value or "3000000000" (beyond int range) throw
        /// inside the try and give 0. A missing key or a null entry also returns 0.
        /// </summary>
        private static int GetIntValue(string valuesName)
        {
            try
            {
                if (!_settingsParameterHashMap.TryGetValue(valuesName, out var parameter))
                    return 0;

                return parameter != null ? int.Parse(parameter.Value) : 0;
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        /// <summary>
        /// Follows the same rules as GetIntValue but with long range. For example, "5000000000"
        /// parses here, whereas GetIntValue would return 0 for it.
        /// </summary>
        private static long GetLongValue(string valuesName)
        {
            try
            {
                if (!_settingsParameterHashMap.TryGetValue(valuesName, out var parameter))
                    return 0;

                return parameter != null ? long.Parse(parameter.Value) : 0;
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        /// <summary>
        /// Chooses the parse culture from the separator in the text. "19.5" contains a dot and
        /// parses with en-US rules to 19.5, "19,5" contains a comma and parses with de-DE rules to
        /// 19.5, and "7" has neither and parses with the current culture. The dot check runs first,
        /// so text holding both characters is parsed with en-US rules. A null Value makes Contains
        /// throw, and the catch turns that into 0.
        /// </summary>
        private static float GetFloatValue(string valuesName)
        {
            try
            {
                if (!_settingsParameterHashMap.TryGetValue(valuesName, out var parameter))
                    return 0;

                if (parameter != null && parameter.Value.Contains("."))
                    return float.Parse(parameter.Value, new CultureInfo("en-US"));

                if (parameter != null && parameter.Value.Contains(","))
                    return float.Parse(parameter.Value, new CultureInfo("de-DE"));

                return parameter != null ? float.Parse(parameter.Value) : 0;
            }
            catch (Exception e)
            {
                return 0;
            }
            
        }

        /// <summary>
        /// A missing key gives an empty string, but a key present with a null entry gives null
        /// through the null-conditional, so callers can receive either. Any exception also gives an
        /// empty string.
        /// </summary>
        private static string GetStringValue(string valuesName)
        {
            try
            {
                return _settingsParameterHashMap.TryGetValue(valuesName, out var parameter)? parameter?.Value : string.Empty;
            }
            catch (Exception e)
            {
                return string.Empty;
            }
            
        }

        /// <summary>
        /// A missing key or an exception returns configValue unchanged. A present key returns the
        /// parameter's GetSettingsByteArrayValues result, called with a comma argument. It returns
        /// an empty array when the entry or that result is null, because ?? binds before the
        /// conditional operator.
        /// </summary>
        private static byte[] GetByteArrayValue(byte[] configValue, string valuesName)
        {
            try
            {
                return _settingsParameterHashMap.TryGetValue(valuesName, out var parameter)?parameter?.GetSettingsByteArrayValues(",")??new byte[] {}:configValue ;
            }
            catch (Exception e)
            {
                return configValue;
            }
            
        }
    }
}
