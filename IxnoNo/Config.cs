namespace IxnoNo
{
    /// <summary>
    /// The configuration of the register, filled by ConfigModule.GetConfig from settings.tbl_config
    /// (comment = settings key of the property)
    /// </summary>
    public class Config
    {
        public bool AfterOrderGotoLevelDetails { get; set; } // GOTO_TABLES_AFTER_SALDO
        public bool AfterOrderGotoLevels { get; set; } // GOTO_LEVELS_AFTER_SALDO
        public bool AfterOrderLogout { get; set; } // LOGOUT_AFTER_SALDO
        public bool AfterReceiptGotoLevelDetails { get; set; } // GOTO_TABLES_AFTER_BON
        public bool AfterReceiptGotoLevels { get; set; } // GOTO_LEVELS_AFTER_BON
        public bool AfterReceiptLogout { get; set; } // LOGOUT_AFTER_BON
        public bool AwaitingCollectionReceipt { get; set; } // RKSV_AWAITING_COLLECTION
        public bool CheckProductConsisted { get; set; } // CHECK_PRODUCT_CONSISTED
        public bool DatevActive { get; set; }
        public bool DisableAreaChange { get; set; } // DISABLE_AREA_CHANGE
        public bool DisableBusinessReceiptInInvoice { get; set; } // DISABLE_BUSINESS_RECEIPT_IN_INVOICE
        public bool DisableCashInput { get; set; } // DISABLE_CASH_INPUT
        public bool DisableCashOutput { get; set; } // DISABLE_CASH_OUTPUT
        public bool DisableDeliveryAddress { get; set; } // DISABLE_DELIVERY_ADDRESS
        public bool DisableDeliveryNote { get; set; } // DISABLE_DELIVERY_NOTE
        public bool DisableDrawerPull { get; set; } // DISABLE_DRAWER_PULL
        public bool DisableEcPayment { get; set; } // DISABLE_EC_PAYMENT
        public bool DisableLookupReceipt { get; set; } // DISABLE_LOOKUP_RECEIPT
        public bool DisableMiscProducts { get; set; } // DISABLE_MISC_PRODUCTS
        public bool DisableNoReceiptKey { get; set; } // DISABLE_NO_RECEIPT_KEY
        public bool DisableOpenCashDrawer { get; set; } // DISABLE_OPEN_CASH_DRAWER
        public bool DisableReprintBusinessReceipt { get; set; } // DISABLE_REPRINT_BUSINESS_RECEIPT
        public bool DisableReprintReceipt { get; set; } // DISABLE_REPRINT_RECEIPT
        public bool DisableSelectCustomer { get; set; } // DISABLE_SELECT_CUSTOMER
        public bool DisableSelfOrderTerminalCash { get; set; } // DISABLE_SELF_SERVICE_TERMINAL_CASH
        public bool DisableSelfOrderTerminalEcr { get; set; } // DISABLE_SELF_SERVICE_TERMINAL_ECR
        public bool DisableSplitProductCount { get; set; } // DISABLE_SPLIT_PRODUCT_COUNT
        public bool DisableTakeAwayKey { get; set; } // DISABLE_TAKE_AWAY_KEY
        public bool DisableTempReceipt { get; set; } // DISABLE_TEMP_RECEIPT
        public bool DisableUnpaidLevelDetails { get; set; } // DISABLE_UNPAID_LEVEL_DETAILS
        public bool DisableUserReport { get; set; } // DISABLE_USER_REPORT
        public bool EnableGame { get; set; } // ENABLE_GAME
        public bool InstantSale { get; set; } // INSTANT_SALE
        public bool IsActivated { get; set; } // IS_ACTIVATED
        public bool IsActive { get; set; } // USE_RKSV
        public bool LocalPrint { get; set; } // FORCE_LOCAL_PRINT
        public bool NeedLoginWithPassword { get; set; }
        public bool NetworkZvt { get; set; } // NETWORK_ZVT
        public bool NoAddProductsByConsistedMinus { get; set; } // NO_ADD_PRODUCTS_BY_CONSISTED_MINUS
        public bool OnlyFirsrtUserCanServe { get; set; } // ONLY_FIRSRT_USER_CAN_SERVE
        public bool PrintCompanyCity { get; set; } // PRINT_COMPANY_CITY
        public bool PrintCompanyEmail { get; set; } // PRINT_COMPANY_EMAIL
        public bool PrintCompanyName { get; set; } // PRINT_COMPANY_NAME
        public bool PrintCompanyOwner { get; set; } // PRINT_COMPANY_OWNER
        public bool PrintCompanyPhone { get; set; } // PRINT_COMPANY_PHONE
        public bool PrintCompanyStreet { get; set; } // PRINT_COMPANY_STREET
        public bool PrintCompanyTurnoverTaxId { get; set; } // PRINT_COMPANY_TURNOVER_TAX_ID
        public bool PrintCompanyZip { get; set; } // PRINT_COMPANY_ZIP
        public bool PrintReceiptPicture { get; set; } // PRINT_RECEIPT_LOGO
        public bool PrintSaldoSingleProducts { get; set; } // PRINT_SALDO_SINGLE_PRODUCTS
        public bool PrintSingleBonItemsAfterBon { get; set; } // PRINT_SINGLE_BON_ITEMS_AFTER_BON
        public bool PrintTseQr { get; set; } // PRINT_TSE_QR
        public bool ReceiptToDatevExport { get; set; } // RECEIPT_TO_DATEV_EXPORT
        public bool RingBuzzerOnSentBalance { get; set; } // RING_BUZZER_ON_SENT_BALANCE
        public bool RksvConfigured { get; set; } // RKSV_CONFIGURED
        public bool RksvTrainingMode { get; set; } // RKSV_TRAINING_MODE
        public bool SaldoWithoutPrintFunction { get; set; } // SALDO_WITHOUT_PRINT_FUNCTION
        public bool SendDrawerPullAsEmail { get; set; } // SEND_DRAWER_PULL_AS_EMAIL
        public bool ShowProductConsisted { get; set; } // SHOW_PRODUCT_CONSISTED
        public bool SingleUserMode { get; set; }
        public bool StartReceiptPrinted { get; set; } // RKSV_START_RECEIPT_DONE
        public bool SwissbitTse { get; set; } // SWISSBIT_TSE
        public bool TseInitialized { get; set; } // TSE_INITIALIZED
        public bool UseBonStornoFunction { get; set; } // USE_BON_STORNO_FUNCTION
        public bool UseCondenceBonProductsFunction { get; set; } // USE_CONDENCE_BON_PRODUCTS_FUNCTION
        public bool UseCondenceSaldoProductsFunction { get; set; } // USE_CONDENCE_SALDO_PRODUCTS_FUNCTION
        public bool UseDrawerPullPrinter { get; set; } // USE_DRAWER_PULL_PRINTER_HANDLE
        public bool UseDrinkmoneyFunction { get; set; } // USE_DRINKMONEY_FUNCTION
        public bool UseFtpServerBackup { get; set; } // USE_FTP_SERVER_BACKUP
        public bool UseHappyHour { get; set; } // USE_HAPPY_HOUR
        public bool UseInsika { get; set; } // USE_INSIKA
        public bool UseMagneticKey { get; set; } // USE_MAGNETIC_KEY
        public bool UseOldLevelSelector { get; set; } // USE_OLD_LEVEL_SELECTOR
        public bool UseRksvModule { get; set; } // USE_RKSV
        public bool UseSaveSaldoOnServer { get; set; } // USE_SAVE_SALDO_ON_SERVER
        public bool UseSeconderyDisplay { get; set; } // USE_SECONDERY_DISPLAY
        public bool UseTcpCammeraController { get; set; } // USE_TCP_CAMERA_CONTROLLER
        public bool UseTcpCustomerDisplay { get; set; } // USE_TCP_CUSTOMER_DISPLAY
        public bool UseTcpOrderStatusDisplay { get; set; } // USE_TCP_ORDER_STATUS_DISPLAY
        public bool UseZvtTerminal { get; set; } // USE_ZVT_TERMINAL
        public bool ZvtEmbeddedTerminal { get; set; } // ZVT_EMBEDDED_TERMINAL
        public bool ZvtRegistrationRequired { get; set; } // ZVT_REGISTRATION_REQUIRED
        public int CustomerDisplayCharsProLine { get; set; } // CUSTOMER_DISPLAY_CHARS_PRO_LINE
        public int CustomerDisplayLeftCharsCount { get; set; } // CUSTOMER_DISPLAY_LEFT_CHARS_COUNT
        public int CustomerDisplayServerPort { get; set; } // CUSTOMER_DISPLAY_SERVER_PORT
        public int DefaultPrinterId { get; set; } // DEFAULT_PRINTER_ID
        public int DefaultPrintServerPort { get; set; } // DEFAULT_PRINT_SERVER_PORT
        public int SecondaryPrinterId { get; set; } // SECONDARY_PRINTER_ID
        public int FtpServerPort { get; set; } // FTP_SERVER_PORT
        public int KdsLimit { get; set; } // KDS_LIMIT
        public int LastReceiptId { get; set; } // RKSV_LAST_RECEIPT_ID
        public int MessageByProductConsistedLittleAs { get; set; } // MESSAGE_BY_PRODUCT_CONSISTED_LITTLE_AS
        public int ProductTaxIdDefaultValue { get; set; } // PRODUCT_TAX_ID_DEFAULT_VALUE
        public int SalesPageLayout { get; set; } // SALES_PAGE_LAYOUT
        public int TcpCameraControllerPort { get; set; } // TCP_CAMERA_CONTROLLER_PORT
        public int TcpCustomerDisplayPort { get; set; } // TCP_CUSTOMER_DISPLAY_PORT
        public int TcpOrderStatusDisplayPort { get; set; } // TCP_ORDER_STATUS_DISPLAY_PORT
        public int ZvtNetworkPort { get; set; } // ZVT_NETWORK_PORT
        public long DatevExpirationDate { get; set; } // DATEV_EXPIRATION_DATE
        public long DemoStamp { get; set; } // DEMO_STAMP
        public long Turnover { get; set; } // settings.tbl_rksv turnover
        public float DatabaseVersion { get; set; } // DATABASE_VERSION
        public float ProductTaxDefaultValue { get; set; } // PRODUCT_TAX_DEFAULT_VALUE
        public float StartCashInDrawer { get; set; }
        public string AesChecksum { get; set; } // RKSV_AES_CHECKSUM
        public string AesKey { get; set; } // RKSV_AES_KEY
        public string CashDrawerPort { get; set; } // CASH_DRAWER_PORT
        public string Certificate { get; set; } // RKSV_CERTIFICATE
        public string CertificatePublicKey { get; set; } // RKSV_CERTIFICATE_PUBLIC_KEY
        public string CertificateSerialNumber { get; set; } // RKSV_CERTIFICATE_SERIAL_NUMBER
        public string Cin { get; set; } // RKSV_CIN
        public string CompanyAdress { get; set; } // FIRMS_STREET
        public string CompanyCity { get; set; } // FIRMS_CITY
        public string CompanyEmail { get; set; } // FIRMS_EMAIL
        public string CompanyName { get; set; } // FIRMS_NAME
        public string CompanyOwner { get; set; } // FIRMS_PERSON_NAME
        public string CompanyPhone { get; set; } // FIRMS_TELEFON
        public string CompanyTaxId { get; set; } // FIRMS_TAX_NUMBER
        public string CompanyZip { get; set; } // FIRMS_ZIP
        public string CurrencyName { get; set; } // CURRENCY_NAME
        public string CustomerDisplayHandle { get; set; } // CUSTOMER_DISPLAY_HANDLE
        public string CustomerDisplayServerIp { get; set; } // CUSTOMER_DISPLAY_SERVER_IP
        public string CustomerDisplayStartMessage { get; set; } // CUSTOMER_DISPLAY_START_MESSAGE
        public string DatevExportCustomerId { get; set; } // DATEV_CLIENT_ID
        public string DatevExportInvoiceId { get; set; } // DATEV_INVOICE_ID
        public string DefaultPrintServerIp { get; set; } // DEFAULT_PRINT_SERVER_IP
        public string DeviceDamagedStartDate { get; set; } // DEVICE_DAMAGED_START_DATE
        public string DrawerPullEmail { get; set; } // DRAWER_PULL_EMAIL
        public string DrawerPullPrinter { get; set; } // DRAWER_PULL_PRINTER_HANDLE
        public string EcTerminalPort { get; set; } // EC_TERMINAL_PORT
        public string FirstDamagedReceiptSignature { get; set; } // RKSV_FIRST_DAMAGED_RECEIPT
        public string FormalLogoName { get; set; } // FORMAL_INVOICE_LOGO
        public string FtpServerDir { get; set; } // FTP_SERVER_DIR
        public string FtpServerIp { get; set; } // FTP_SERVER_IP
        public string FtpServerUsername { get; set; } // FTP_SERVER_USERNAME
        public string FtpServerUserpassword { get; set; } // FTP_SERVER_USERPASSWORD
        public string GameDirectory { get; set; } // GAME_DIRECTORY
        public string InvoiceBankAccount { get; set; } // INVOICE_BANK_ACCOUNT
        public string InvoiceBankCode { get; set; } // INVOICE_BANK_CODE
        public string InvoiceBankCountry { get; set; } // INVOICE_BANK_COUNTRY
        public string InvoiceBankIban { get; set; } // INVOICE_BANK_IBAN
        public string InvoiceBankName { get; set; } // INVOICE_BANK_NAME
        public string InvoiceSwiftCode { get; set; } // INVOICE_SWIFT_CODE
        public string KdsPrinterHandle { get; set; } // KDS_PRINTER_HANDLE
        public string LastDamagedRecieptSignature { get; set; } // RKSV_LAST_DAMAGED_RECEIPT
        public string LastSignature { get; set; } // RKSV_LAST_SIGNATURE
        public string OtherProductsStartText { get; set; } // OTHER_PRODUCTS_START_TEXT
        public string Pin { get; set; } // RKSV_PIN
        public string ReceiptFooter { get; set; } // BON_FOOTER
        public string ReceiptPictureUrl { get; set; } // RECEIPT_PICTURE_SRC
        public string ReceiptPrefix { get; set; } // RKSV_RECEIPT_PREFIX
        public string RegisterName { get; set; } // RKSV_CASHBOX_ID
        public string SecondaryDisplayPath { get; set; }
        public string SoftwareEdition { get; set; } // SOFTWARE_EDITION
        public string TcpCameraControllerHost { get; set; } // TCP_CAMERA_CONTROLLER_HOST
        public string TcpCustomerDisplayHost { get; set; } // TCP_CUSTOMER_DISPLAY_HOST
        public string TcpOrderStatusDisplayHost { get; set; } // TCP_ORDER_STATUS_DISPLAY_HOST
        [Newtonsoft.Json.JsonIgnore]
        public string TseAdminPin { get; set; } // TSE_ADMIN_PIN
        [Newtonsoft.Json.JsonIgnore]
        public string TseAdminPuk { get; set; } // TSE_ADMIN_PUK
        public string TseClientId { get; set; } // TSE_CLIENT_ID
        public string TseIpAddress { get; set; } // TSE_IP_ADDRESS
        public string TseLicenseKey { get; set; } // TSE_LICENSE_KEY
        public string TsePath { get; set; } // TSE_PATH
        [Newtonsoft.Json.JsonIgnore]
        public string TseTimeAdminPin { get; set; } // TSE_TIME_ADMIN_PIN
        [Newtonsoft.Json.JsonIgnore]
        public string TseTimeAdminPuk { get; set; } // TSE_TIME_ADMIN_PUK
        public string Uid { get; set; } // RKSV_UID
        public string ZvtBaud { get; set; } // ZVT_BAUD
        public string ZvtIpAddress { get; set; } // ZVT_IP_ADDRESS
        public string ZvtStopBits { get; set; } // ZVT_STOP_BITS
        public byte[] CustomerDisplayPrefix { get; set; } // CUSTOMER_DISPLAY_PREFIX
    }
}
