/*
 * Builds the point-of-sale database layout on a MySQL/MariaDB server from fixed SQL text. The
 * layout is four databases (temp, storage, settings and log) and one CREATE TABLE IF NOT EXISTS
 * statement per table. _dbNames fixes the order of the databases, and _dbTables groups the table
 * statements under those same names. CreateDefaultSchemaAsync runs the whole job in three passes:
 * access grants through CreateUserAsync, then each database through CreateDatabaseAsync, then each
 * table statement. It returns the sum of every value ExecuteRawAsync hands back. Each statement
 * goes through a new BaseDbAdapter. Nothing is held between calls except the static, read-only
 * text.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LorsaLio.Data.DbAdapter;
using IxnoNo;

// ReSharper disable ALL
namespace PrisaLor.Module
{
    /// <summary>
    /// Static holder of the layout text and of the three async steps that apply it. Every statement
    /// uses IF NOT EXISTS, so running it again on an existing server skips objects that already
    /// exist. Running it again also does not change a table whose columns differ from the text
    /// here. Adding a column to a constant therefore only affects servers where the table does not
    /// yet exist.
    /// </summary>
    public static class DatabaseCreationModule
    {
        #region Constants

        /// <summary>
        /// Used only as the default of CreateUserAsync's connectionString parameter.
        /// CreateDefaultSchemaAsync calls CreateUserAsync with no argument, so its grants run
        /// through this local root connection on port 3306. Its databases and tables are created
        /// through Constants.MySqlConnection instead.
        /// </summary>
        private const string DefaultMariaDbConnectionString = "Server=localhost;Port=3306;Uid=root;Pwd=; ";
        /// <summary>
        /// Sets both which databases exist and the order they are handled in, for grants, database
        /// creation and table creation. Every name here must also be a key of _dbTables.
        /// CreateDefaultSchemaAsync indexes _dbTables with each name, so a name added here alone
        /// throws KeyNotFoundException during table creation.
        /// </summary>
        private static readonly List<string> _dbNames = new List<string> { "storage", "temp", "settings", "log" };
        #region DB Structure

        #region TEMP
        /// <summary>
        /// Order lines kept in the temp database, one row per ordered product. The UNIQUE key on
        /// tpOrderItemIdName makes a second insert with the same item name fail rather than
        /// duplicate the line. The empty default counts as a value too, so two rows that both omit
        /// the name collide. Date columns are decimal(15,0), which holds whole numbers of up to 15
        /// digits. ID is the auto-increment primary key.
        /// </summary>
        private const string TblTemp = @"CREATE TABLE IF NOT EXISTS temp.tbl_temp (
                                        `ID` int (11) NOT NULL auto_increment,
                                        `tpOrderItemIdName` varchar(50) NOT NULL default '',
                                        `tpTableID` int (11) NOT NULL default '0',
                                        `tpProdID` int (11) NOT NULL default '0',
                                        `tpPLU` varchar(6) NOT NULL default '',
                                        `tpKellnerID` int (11) NOT NULL default '0',
                                        `tpKellnerName` varchar(50) NOT NULL default '',
                                        `tpProdName` varchar(70) NOT NULL default '',
                                        `tpProdPrice` double NOT NULL default '0',
                                        `tpProdDiscount` double NOT NULL default '0',
                                        `tpProdTax` double NOT NULL default '0',
                                        `tpProdVol` int (11) NOT NULL default '0',
                                        `tpDate` decimal (15,0) NOT NULL default '0',
                                        `tpBonID` varchar(50) NOT NULL default '',
                                        `tpCatID` int (11) NOT NULL default '0',
                                        `tpRabatt` tinyint(1) NOT NULL default '0',
                                        `tpHappyHour` tinyint(1) NOT NULL default '0',
                                        `tpMode` int (11) NOT NULL default '0',
                                        `tpKeyID` int (11) NOT NULL default '0',
                                        `tpStorno` tinyint(1) NOT NULL default '0',
                                        `tpSaldo` tinyint(1) NOT NULL default '0',
                                        `tpBestellMode` int (11) NOT NULL default '0',
                                        `tpBestellPrint` int (11) default '0',
                                        `tpKundenNr` varchar(50) NOT NULL default '',
                                        `tpBestellTalonPrint` int (11) NOT NULL default '0',
                                        `tpKundenRabatt` double NOT NULL default '0',
                                        `tpZutaten` varchar(255) NOT NULL default '',
                                        `tpBeilage` varchar(150) NOT NULL default '',
                                        `tpSitzplatz` int (11) NOT NULL default '0',
                                        `tpStatus` int (11) NOT NULL default '1',
                                        `tpLastUpdate` decimal (15,0) NOT NULL default '0',
                                        `tpServerReadSuccesfull` tinyint(1) NOT NULL default '0',
                                        `tpTableName` varchar(24) NOT NULL default '',
                                        `tpComment` text NOT NULL default '',
                                        `tpGang` int (11) NOT NULL default '0',
                                        `IsProcessed` int (11) default '0',
                                        `idB` int (11) default '-123',
                                        `ProcessedTime` decimal (15,0) default NULL,
                                        `StaticTax` tinyint(4) NOT NULL default '0',
                                        PRIMARY KEY(`ID`),
                                        UNIQUE KEY `tpOrderItemIdName_UNIQUE` (`tpOrderItemIdName`)
                                        )";

        /// <summary>
        /// The only statement that fixes its storage engine, start value and character set.
        /// ENGINE=MyISAM replaces the server default engine, and AUTO_INCREMENT=10 makes the first
        /// generated Id 10 rather than 1. DEFAULT CHARSET=latin1 sets the text encoding for its
        /// varchar columns. Both the primary key and a unique key are declared on Id. Its times are
        /// bigint(20), unlike the decimal(15,0) dates in tbl_temp.
        /// </summary>
        private const string TblKdsProcessed = @"CREATE TABLE IF NOT EXISTS temp.kds_processed (
                                              `Id` int(11) NOT NULL auto_increment,
                                              `OrderId` int(11) default '0',
                                              `ProductId` int(11) default '0',
                                              `ProductName` varchar(256) default '',
                                              `UserId` int(11) default '0',
                                              `UserName` varchar(256) default '',
                                              `ProductCount` int(11) default '0',
                                              `LevelDetailId` int(11) default '0',
                                              `LevelDetailName` varchar(256) default '',
                                              `TimeAdded` bigint(20) default '0',
                                              `TimeProcessed` bigint(20) default '0',
                                              `ProductPrice` double default '0',
                                              `Supplement` varchar(256) default '',
                                              `Additions` varchar(2560) default '',
                                              PRIMARY KEY  (`Id`),
                                              UNIQUE KEY `Id_UNIQUE` (`Id`)
                                            ) ENGINE=MyISAM AUTO_INCREMENT=10 DEFAULT CHARSET=latin1;
                                            ";
        #endregion

        #region Storage

        /// <summary>
        /// One row per Z report in storage. The row key is key_ident, a bigint auto-increment. The
        /// separate `id` column is a plain int that defaults to 0 and carries no uniqueness. Money
        /// totals are float columns and counts are int(11). reportnumber and userid default to -1
        /// when not given. totalcategoriesstatictic is TEXT with no default.
        /// </summary>
        private const string TblZPayment = @"CREATE TABLE IF NOT EXISTS storage.tbl_zpayment (
                                              `key_ident` bigint(20) NOT NULL auto_increment,
                                              `enddate` bigint(20) default '0',
                                              `startdate` bigint(20) default '0',
                                              `username` varchar(40) default '',
                                              `reportnumber` bigint(20) default '-1',
                                              `startcashincashbox` float default '0',
                                              `totalinputmoney` float default '0',
                                              `totalinputmoneycount` int(11) default '0',
                                              `totalinvoicescount` int(11) default '0',
                                              `totaloutputmoney` float default '0',
                                              `totaloutputmoneycount` int(11) default '0',
                                              `totalprice` float default '0',
                                              `totalpricecashpayment` float default '0',
                                              `totalpriceecpayment` float default '0',
                                              `totalpricestorno` float default '0',
                                              `totalpricewithouttax` float default '0',
                                              `totalsoldproductscount` int(11) default '0',
                                              `totaltax` float default '0',
                                              `totaltaxcashpayment` float default '0',
                                              `totaltaxecpayment` float default '0',
                                              `totaltaxpricestorno` float default '0',
                                              `cashincashbox` float default '0',
                                              `userid` int(11) default '-1',
                                              `id` int(11) default '0',
                                              `deviceid` varchar(50) default NULL,
                                              `lastzaction` bigint(20) default '0',
                                              `totalcategoriesstatictic` text,
                                              `totalstornoproductscount` int(11) default '0',
                                              `StartBonNumber` bigint(20) default '0',
                                              `EndBonNumber` bigint(20) default '0',
                                              `PersonalID` int(11) default '0',
                                              `PersonalName` varchar(40) default '',
                                              `Date` bigint(20) default '0',
                                              PRIMARY KEY  (`key_ident`)
                                              )";

        /// <summary>
        /// Storage table for returned or reversed order items. Each row holds both the original
        /// user and the reversing user (tpUserId/tpReversalUserId) and both dates
        /// (tpDate/tpReversalDate). Every column is NOT NULL with a default, so an insert may name
        /// only the columns it knows. tpAdditions, tpComment and tpReversalComment allow up to 2255
        /// characters. tpDeviceId is text whose default is the character '0'.
        /// </summary>
        private const string TblReturnedOrderItem = @"CREATE TABLE IF NOT EXISTS storage.tbl_returned_order_items (
                                                  `Id` int(11) NOT NULL auto_increment,
                                                  `tpOrderItemIdName` varchar(255) NOT NULL default '',
                                                  `tpLevelDetailId` int(11) NOT NULL default '0',
                                                  `tpLevelDetailName` varchar(255) NOT NULL default '',
                                                  `tpProdId` int(11) NOT NULL default '0',
                                                  `tpPlu` varchar(255) NOT NULL default '',
                                                  `tpUserId` int(11) NOT NULL default '0',
                                                  `tpUserName` varchar(255) NOT NULL default '',
                                                  `tpReversalUserId` int(11) NOT NULL default '0',
                                                  `tpReversalUserName` varchar(255) NOT NULL default '',
                                                  `tpProdName` varchar(255) NOT NULL default '',
                                                  `tpProdCount` int(11) NOT NULL default '0',
                                                  `tpProdPrice` float NOT NULL default '0',
                                                  `tpProdDiscount` float NOT NULL default '0',
                                                  `tpProdTax` float NOT NULL default '0',
                                                  `tpDate` bigint(20) NOT NULL default '0',
                                                  `tpReversalDate` bigint(20) NOT NULL default '0',
                                                  `tpCatId` int(11) NOT NULL default '0',
                                                  `tpIsDiscounted` tinyint(4) NOT NULL default '0',
                                                  `tpIsHappyHour` tinyint(4) NOT NULL default '0',
                                                  `tpAdditions` varchar(2255) NOT NULL default '',
                                                  `tpSupplement` varchar(255) NOT NULL default '',
                                                  `tpComment` varchar(2255) NOT NULL default '',
                                                  `tpReversalComment` varchar(2255) NOT NULL default '',
                                                  `tpSeating` int(11) NOT NULL default '0',
                                                  `tpCourse` int(11) NOT NULL default '0',
                                                  `tpIsInstantReversal` tinyint(4) NOT NULL default '0',
                                                  `tpDeviceId` varchar(256) NOT NULL default '0',
                                                  PRIMARY KEY  (`Id`)
                                                )";

        /// <summary>
        /// Storage table of sold products, one row per product line of a receipt. bonNumber and
        /// paymentOrdersNumber are plain bigint columns with no index or foreign key. Nothing here
        /// ties a row to tbl_paymentreceipts, so keeping the two in step is left to the code that
        /// writes them. Flags such as storno, staticTax and serverReadSuccesfull are char(1)
        /// holding '0' by default, not tinyint.
        /// </summary>
        private const string TblPaymentProducts = @"CREATE TABLE IF NOT EXISTS storage.tbl_paymentproducts (
                                                  `id` bigint(20) NOT NULL auto_increment,
                                                  `bonNumber` bigint(20) default '0',
                                                  `userName` varchar(255) default NULL,
                                                  `productSupplementName` varchar(255) default NULL,
                                                  `deviceId` varchar(255) default NULL,
                                                  `productPLU` varchar(255) default NULL,
                                                  `productName` varchar(255) default NULL,
                                                  `orderIdName` varchar(255) default NULL,
                                                  `paymentOrdersNumber` bigint(20) default '0',
                                                  `productAdditions` varchar(255) default '',
                                                  `productCategorieName` varchar(255) default NULL,
                                                  `dateb` bigint(20) default '0',
                                                  `productCount` int(11) default '0',
                                                  `productDiscount` float default NULL,
                                                  `productId` bigint(20) default '0',
                                                  `mode` int(11) default '0',
                                                  `idb` bigint(20) default '0',
                                                  `productPrice` float default '0',
                                                  `productCategorieId` int(11) default '0',
                                                  `productTax` float default '0',
                                                  `productTaxId` float default '0',
                                                  `serverReadSuccesfull` char(1) default '0',
                                                  `staticTax` char(1) default '0',
                                                  `storno` char(1) default '0',
                                                  `userId` int(11) default '0',
                                                  `customerDiscount` float default '0',
                                                  `IsProcessed` int(11) default '0',
                                                  `ProcessedTime` bigint(20) default '0',
                                                  PRIMARY KEY  (`id`)
                                                )";

        /// <summary>
        /// Storage table of receipt headers. The auto-increment id is the only key; bonNumber is an
        /// ordinary bigint with no uniqueness, so two receipts can carry the same number.
        /// receiptSignature is the only NOT NULL column besides id and accepts up to 2580
        /// characters, defaulting to empty text. Amounts are float and paid/storno are char(1)
        /// flags.
        /// </summary>
        private const string TblPaymentReceipts = @"CREATE TABLE IF NOT EXISTS storage.tbl_paymentreceipts (
                                                  `id` bigint(20) NOT NULL auto_increment,
                                                  `tableText` varchar(255) default NULL,
                                                  `personalName` varchar(255) default NULL,
                                                  `bonNumber` bigint(20) default '0',
                                                  `comment` varchar(255) default NULL,
                                                  `paymentOrdersNumber` bigint(20) default NULL,
                                                  `customerNumber` varchar(255) default NULL,
                                                  `customerShippingAdress` varchar(255) default NULL,
                                                  `customerText` varchar(255) default NULL,
                                                  `paymentMode` varchar(255) default NULL,
                                                  `deviceId` varchar(255) default NULL,
                                                  `dateb` bigint(20) default '0',
                                                  `givenMoney` float default '0',
                                                  `inputMoney` float default '0',
                                                  `orderMode` int(11) default '0',
                                                  `outputMoney` float default '0',
                                                  `paid` char(1) default '0',
                                                  `drinkMoney` float default '0',
                                                  `customerDiscount` float default '0',
                                                  `personalId` int(11) default '0',
                                                  `backMoney` float default '0',
                                                  `serverReadSuccesfull` char(1) default '0',
                                                  `storno` char(1) default '0',
                                                  `summ` float default '0',
                                                  `tableIdb` int(11) default '0',
                                                  `Idb` bigint(20) default '0',
                                                  `totalDiscount` float default '0',
                                                  `totalPrice` float default '0',
                                                  `totalProductsCount` int(11) default '0',
                                                  `receiptSignature` varchar(2580) NOT NULL default '',
                                                  PRIMARY KEY  (`id`)
                                                )";

        /// <summary>
        /// Settings table of product additions, each with four separate price columns. Consisted
        /// defaults to 1, unlike most flags in this layout, which default to 0. AdditionsName is
        /// limited to 50 characters. AdditionsKitchenName allows up to 255.
        /// </summary>
        private const string TblAdditions = @"CREATE TABLE IF NOT EXISTS settings.`tbl_additions` (
                                              `ID` int(11) NOT NULL auto_increment,
                                              `AdditionsName` varchar(50) NOT NULL default '',
                                              `Price1` double NOT NULL default '0',
                                              `Price2` double NOT NULL default '0',
                                              `Price3` double NOT NULL default '0',
                                              `Price4` double NOT NULL default '0',
                                              `SortID` int(11) NOT NULL default '0',
                                              `Consisted` tinyint(1) NOT NULL default '1',
                                              `Mode` int(11) default '0',
                                              `Kod_Sinchro` varchar(50) NOT NULL default '',
                                              `DeviceID` varchar(50) NOT NULL default '',
                                              `AdditionsColor` varchar(50) NOT NULL default '',
                                              `AdditionsKitchenName` varchar(255) NOT NULL default '',
                                              PRIMARY KEY  (`ID`)
                                            )";

        /// <summary>
        /// Settings table of areas: a 45-character name and an integer AreaMode. It also has the
        /// Kod_Sinchro/DeviceID text pair that most settings tables carry.
        /// </summary>
        private const string TblAreas = @"CREATE TABLE IF NOT EXISTS settings.`tbl_areas` (
                                          `ID` int(11) NOT NULL auto_increment,
                                          `AreaName` varchar(45) NOT NULL default '',
                                          `AreaMode` int(11) NOT NULL default '0',
                                          `Kod_Sinchro` varchar(50) NOT NULL default '',
                                          `DeviceID` varchar(50) NOT NULL default '',
                                          PRIMARY KEY  (`ID`)
                                        )";

        /// <summary>
        /// Maps a barcode text of up to 256 characters to a bigint ProductId. Barcode has no unique
        /// key, so the same barcode can be stored for several products. No foreign key checks
        /// ProductId against tbl_products.
        /// </summary>
        private const string TblBarcodeToProduct = @"CREATE TABLE IF NOT EXISTS settings.`tbl_barcode_to_product` (
                                                  `Id` int(11) NOT NULL auto_increment,
                                                  `Barcode` varchar(256) NOT NULL default '',
                                                  `ProductId` bigint(20) NOT NULL default '0',
                                                  PRIMARY KEY  (`Id`)
                                                )";

        /// <summary>
        /// Settings table of barcode formats: a prefix, a total length and a tax id with its rate.
        /// Unlike the other settings tables here, its Kod_Sinchro and DeviceID columns may be NULL,
        /// though they still default to empty text.
        /// </summary>
        private const string TblBarcodeFormat = @"CREATE TABLE IF NOT EXISTS settings.`tbl_barcodeformat` (
                                              `ID` int(11) NOT NULL auto_increment,
                                              `BarcodeFormatName` varchar(100) NOT NULL default '',
                                              `BarcodeFormatPrefix` varchar(100) NOT NULL default '',
                                              `BarcodeFormatLength` int(11) NOT NULL default '0',
                                              `BarcodeFormatTaxID` int(11) NOT NULL default '0',
                                              `BarcodeFormatTax` float NOT NULL default '0',
                                              `Kod_Sinchro` varchar(50) default '',
                                              `DeviceID` varchar(50) default '',
                                              PRIMARY KEY  (`ID`)
                                            )";

        /// <summary>
        /// Field definitions inside a barcode format. BarcodeFormatID refers to a tbl_barcodeformat
        /// row by value only, since no foreign key is declared. Each row gives a field type and
        /// start/stop positions as plain integers. No check holds start below stop.
        /// </summary>
        private const string TblBarcodeFormatFields = @"CREATE TABLE IF NOT EXISTS settings.`tbl_barcodeformatfields` (
                                                      `ID` int(11) NOT NULL auto_increment,
                                                      `BarcodeFormatID` int(11) NOT NULL default '0',
                                                      `BarcodeFormatFieldTyp` int(11) NOT NULL default '0',
                                                      `BarcodeFormatFieldStart` int(11) NOT NULL default '0',
                                                      `BarcodeFormatFieldStop` int(11) NOT NULL default '0',
                                                      `DeviceID` varchar(50) NOT NULL default '',
                                                      PRIMARY KEY  (`ID`)
                                                    )";

        /// <summary>
        /// Settings table of product categories with a colour, a mode, a smallint SortID and an
        /// integer NotPrintSaldo flag. Catname is limited to 45 characters.
        /// </summary>
        private const string TblCategories = @"CREATE TABLE IF NOT EXISTS settings.`tbl_categories` (
                                              `ID` int(11) NOT NULL auto_increment,
                                              `Catname` varchar(45) NOT NULL default '',
                                              `Catcolor` varchar(50) NOT NULL default '',
                                              `Mode` int(11) NOT NULL default '0',
                                              `Kod_Sinchro` varchar(50) NOT NULL default '',
                                              `DeviceID` varchar(50) NOT NULL default '',
                                              `SortID` smallint(6) NOT NULL default '0',
                                              `NotPrintSaldo` int(11) NOT NULL default '0',
                                              PRIMARY KEY  (`ID`)
                                            )";

        /// <summary>
        /// Key/value settings store. The UNIQUE key covers Setting alone, so a setting name can
        /// appear once whatever its DeviceID, and a second insert of the same name fails. Value is
        /// TEXT, so it holds text longer than the 255 characters allowed for Setting.
        /// </summary>
        private const string TblConfig = @"CREATE TABLE IF NOT EXISTS settings.`tbl_config` (
                                          `ID` int(11) NOT NULL auto_increment,
                                          `Setting` varchar(255) NOT NULL default '',
                                          `Value` text NOT NULL default '',
                                          `DeviceID` varchar(50) NOT NULL default '',
                                          PRIMARY KEY  (`ID`),
                                          UNIQUE KEY `Setting_UNIQUE` (`Setting`)
                                        )";

        /// <summary>
        /// Settings table of customers. CustomerDate and CustomerBirthday are decimal(15,0), like
        /// the dates in tbl_temp. CustomerNummer and CustomerCard have no unique key.
        /// CustomerDiscount is a double.
        /// </summary>
        private const string TblCustomers = @"CREATE TABLE IF NOT EXISTS settings.`tbl_customers` (
                                          `ID` int(11) NOT NULL auto_increment,
                                          `CustomerNummer` varchar(50) NOT NULL default '',
                                          `CustomerFirma` varchar(100) NOT NULL default '',
                                          `CustomerName` varchar(100) NOT NULL default '',
                                          `CustomerStreet` varchar(100) NOT NULL default '',
                                          `CustomerZip` varchar(12) NOT NULL default '',
                                          `CustomerCity` varchar(80) NOT NULL default '',
                                          `CustomerCard` varchar(50) NOT NULL default '',
                                          `CustomerDiscount` double NOT NULL default '0',
                                          `CustomerComment` varchar(255) NOT NULL default '',
                                          `CustomerDate` decimal(15,0) NOT NULL default '0',
                                          `CustomerBirthday` decimal(15,0) NOT NULL default '0',
                                          `Kod_Sinchro` varchar(50) NOT NULL default '',
                                          `DeviceID` varchar(50) NOT NULL default '',
                                          PRIMARY KEY  (`ID`)
                                        )";

        /// <summary>
        /// Named discounts. IsDiscountPercentual is a tinyint(1) flag that tells which reading
        /// DiscountValue gets. OverrideMinimalPrice is a separate tinyint(4) flag. DiscountCode has
        /// no uniqueness.
        /// </summary>
        private const string TblDiscount = @"CREATE TABLE IF NOT EXISTS settings.`tbl_discount` (
                                          `Id` int(11) NOT NULL auto_increment,
                                          `DiscountName` varchar(50) NOT NULL default '',
                                          `DiscountValue` float NOT NULL default '0',
                                          `IsDiscountPercentual` tinyint(1) NOT NULL default '0',
                                          `DiscountCode` varchar(50) NOT NULL default '',
                                          `OverrideMinimalPrice` tinyint(4) NOT NULL default '0',
                                          PRIMARY KEY  (`Id`)
                                        )";

        /// <summary>
        /// Happy-hour rules, each scoped by category id, product id and a weekday number. The start
        /// and end times are split into separate hour and minute integers, with a double discount.
        /// No check constrains the ranges of these integers.
        /// </summary>
        private const string TblHappyHour = @"CREATE TABLE IF NOT EXISTS settings.`tbl_happyhour` (
                                          `ID` int(11) NOT NULL auto_increment,
                                          `categorieID` int(11) NOT NULL default '0',
                                          `productID` int(11) NOT NULL default '0',
                                          `weekDayNumber` int(11) NOT NULL default '0',
                                          `beginnHour` int(11) NOT NULL default '0',
                                          `beginnMinute` int(11) NOT NULL default '0',
                                          `endHour` int(11) NOT NULL default '0',
                                          `endMinute` int(11) NOT NULL default '0',
                                          `discount` double NOT NULL default '0',
                                          `Kod_Sinchro` varchar(50) NOT NULL default '',
                                          `DeviceID` varchar(50) NOT NULL default '',
                                          PRIMARY KEY  (`ID`)
                                        )";

        /// <summary>
        /// Settings table of level details. The primary key is LevelDetailID rather than ID.
        /// LevelID holds the owning tbl_levels row by value, with no declared foreign key.
        /// LevelDetailName is limited to 24 characters and LevelDetailColor to 12.
        /// </summary>
        private const string TblLevelDetails = @"CREATE TABLE IF NOT EXISTS settings.`tbl_level_details` (
                                              `LevelDetailID` int(11) NOT NULL auto_increment,
                                              `LevelID` int(11) NOT NULL default '0',
                                              `LevelDetailText` varchar(255) NOT NULL default '',
                                              `LevelDetailName` varchar(24) NOT NULL default '',
                                              `LevelDetailColor` varchar(12) NOT NULL default '',
                                              `Kod_Sinchro` varchar(50) NOT NULL default '',
                                              `DeviceID` varchar(50) NOT NULL default '',
                                              `LevelDetailPersonal` varchar(100) NOT NULL default '',
                                              `SortID` int(11) NOT NULL default '0',
                                              PRIMARY KEY  (`LevelDetailID`)
                                            )";

        /// <summary>
        /// Settings table of levels with display data (colour, image, sort order) and several
        /// integer switches such as LevelTaxMode, LevelPriceDeviation and SetOutOfHouseAsDefault.
        /// Each switch is a plain int defaulting to 0.
        /// </summary>
        private const string TblLevels = @"CREATE TABLE IF NOT EXISTS settings.`tbl_levels` (
                                          `ID` int(11) NOT NULL auto_increment,
                                          `LevelName` varchar(50) NOT NULL default '',
                                          `LevelColor` varchar(12) NOT NULL default '',
                                          `SortID` int(11) NOT NULL default '0',
                                          `LevelMode` int(11) NOT NULL default '0',
                                          `LevelTaxMode` int(11) NOT NULL default '0',
                                          `LevelText` varchar(255) NOT NULL default '',
                                          `LevelPersonal` varchar(100) NOT NULL default '',
                                          `Kod_Sinchro` varchar(50) NOT NULL default '',
                                          `DeviceID` varchar(50) NOT NULL default '',
                                          `LevelImage` varchar(150) NOT NULL default '',
                                          `LevelImageMode` int(11) NOT NULL default '0',
                                          `LevelPriceDeviation` int(11) NOT NULL default '0',
                                          `SetOutOfHouseAsDefault` int(11) NOT NULL default '0',
                                          `ShowCustomerDialogByNewTable` int(11) NOT NULL default '0',
                                          PRIMARY KEY  (`ID`)
                                        )";

        /// <summary>
        /// Written without backticks. Column names here are plain identifiers and match
        /// case-insensitively on MySQL/MariaDB. The PLU column is text of up to 20 characters with
        /// no unique key. ProdKitchenName is TEXT NOT NULL with a default of empty text.
        /// </summary>
        private const string TblMiscProducts = @"CREATE TABLE IF NOT EXISTS settings.tbl_misc_products (
                                                Id INTEGER AUTO_INCREMENT NOT NULL,PLU VARCHAR(20) NOT NULL DEFAULT '',
                                                ProdName VARCHAR(255) NOT NULL DEFAULT '',
                                                Price DOUBLE  NOT NULL DEFAULT 0,
                                                ProdTaxID INTEGER  NOT NULL DEFAULT 0,
                                                ProdTax DOUBLE NOT NULL DEFAULT 0,
                                                ProdColor VARCHAR(50) NOT NULL DEFAULT '',
                                                SortID INTEGER NOT NULL DEFAULT 0,
                                                ProdKitchenName TEXT NOT NULL DEFAULT '', 
                                                PRIMARY KEY (Id)
                                            )";

        /// <summary>
        /// `bool` is a synonym for tinyint(1) in MySQL/MariaDB, so active and deffered store 0 or 1
        /// and default to 0 (false). The column names are used exactly as written, including
        /// deffered.
        /// </summary>
        private const string TblPaymentTypes = @"CREATE TABLE IF NOT EXISTS settings.tbl_payment_types (
                                                Id INTEGER  NOT NULL AUTO_INCREMENT, name varchar(50) default '' NOT NULL, 
                                                description VARCHAR(255) default '' NOT NULL, 
                                                active bool default false not null, 
                                                deffered bool default false not null, PRIMARY KEY (Id))";

        /// <summary>
        /// Staff accounts. The key is PersonalID. Login is limited to 12 characters and Password to
        /// 255, and Login has no unique key. UserSetting1 to UserSetting10 are independent int
        /// columns. MagneticKey holds text of up to 255 characters.
        /// </summary>
        private const string TblPersonal = @"CREATE TABLE IF NOT EXISTS settings.`tbl_personal` (
                                          `PersonalID` int(11) NOT NULL auto_increment,
                                          `Login` varchar(12) NOT NULL default '',
                                          `Password` varchar(255) NOT NULL default '',
                                          `UserSetting1` int(11) NOT NULL default '0',
                                          `UserSetting2` int(11) NOT NULL default '0',
                                          `UserSetting3` int(11) NOT NULL default '0',
                                          `UserSetting4` int(11) NOT NULL default '0',
                                          `UserSetting5` int(11) NOT NULL default '0',
                                          `UserSetting6` int(11) NOT NULL default '0',
                                          `UserSetting7` int(11) NOT NULL default '0',
                                          `UserSetting8` int(11) NOT NULL default '0',
                                          `UserSetting9` int(11) NOT NULL default '0',
                                          `UserSetting10` int(11) NOT NULL default '0',
                                          `UserName` varchar(50) NOT NULL default '',
                                          `Status` smallint(6) NOT NULL default '0',
                                          `aktiv` smallint(6) NOT NULL default '0',
                                          `tischColor` varchar(24) NOT NULL default '',
                                          `Discount` double NOT NULL default '0',
                                          `DeviceID` varchar(50) NOT NULL default '',
                                          `MagneticKey` varchar(255) NOT NULL default '',
                                          PRIMARY KEY  (`PersonalID`)
                                        ) ";

        /// <summary>
        /// A list of URLs of up to 450 characters each, keyed only by an auto-increment Id. Nothing
        /// stops the same URL from being stored twice.
        /// </summary>
        private const string TblPicInPicUrls = @"CREATE TABLE IF NOT EXISTS settings.tbl_pic_in_pic_urls (
                                                Id INT NOT NULL AUTO_INCREMENT, 
                                                Url VARCHAR(450) NOT NULL DEFAULT '', 
                                                PRIMARY KEY (Id))";

        /// <summary>
        /// Maps a PLU of up to 20 characters to an EAN of up to 255. Neither column is unique, so
        /// one PLU can have several EANs and one EAN several PLUs.
        /// </summary>
        private const string TblPluToEan = @"CREATE TABLE IF NOT EXISTS settings.`tbl_plu_to_eans` (
                                          `ID` int(11) NOT NULL auto_increment,
                                          `tpPLU` varchar(20) NOT NULL default '',
                                          `tpEAN` varchar(255) NOT NULL default '',
                                          `Kod_Sinchro` varchar(50) NOT NULL default '',
                                          `DeviceID` varchar(50) NOT NULL default '',
                                          PRIMARY KEY  (`ID`)
                                        )";

        /// <summary>
        /// Printer definitions. Most command columns default to text made of comma-separated
        /// numbers. Because these columns are varchar(50), a longer command list does not fit. The
        /// barcode command columns are widened to varchar(256). tpUseESCPOS is a tinyint(1) that
        /// defaults to 1.
        /// </summary>
        private const string TblPrinters = @"CREATE TABLE IF NOT EXISTS settings.`tbl_printers` (
                                          `ID` int(11) NOT NULL auto_increment,
                                          `tpPrinterName` varchar(50) NOT NULL default '',
                                          `tpPrinterServerIP` varchar(50) NOT NULL default '',
                                          `tpPrinterPort` int(11) NOT NULL default '0',
                                          `tpPrinterCharCountProLine` int(11) NOT NULL default '0',
                                          `tpPrinterLineSpacing` int(11) NOT NULL default '0',
                                          `tpSetTextAlignCommand` varchar(50) NOT NULL default '27, 97',
                                          `tpTextAlignLeftValue` varchar(50) NOT NULL default '48',
                                          `tpTextAlignCenterValue` varchar(50) NOT NULL default '49',
                                          `tpTextAlignRightValue` varchar(50) NOT NULL default '50',
                                          `tpLineFeedCommand` varchar(50) NOT NULL default '10',
                                          `tpInitPrinterCommand` varchar(50) NOT NULL default '27, 64',
                                          `tpCutParerCommand` varchar(50) NOT NULL default '27, 105',
                                          `tpOpenCashBoxCommand` varchar(50) NOT NULL default '27, 112, 0, 120, 120',
                                          `tpSetPrintModeCommand` varchar(50) NOT NULL default '27, 33',
                                          `tpSetCharsetCommand` varchar(50) NOT NULL default '27, 116',
                                          `tpSetDefaultLineSpacingCommand` varchar(50) NOT NULL default '27, 50',
                                          `tpSetLineSpacingCommand` varchar(50) NOT NULL default '27, 51',
                                          `Kod_Sinchro` varchar(50) NOT NULL default '',
                                          `DeviceID` varchar(50) NOT NULL default '',
                                          `tpPrintNVImageCommand` varchar(50) NOT NULL default '28,112,1',
                                          `tpPrintNVImageNormalValue` varchar(50) NOT NULL default '48',
                                          `tpPrintNVImageDoubleWidthValue` varchar(50) NOT NULL default '49',
                                          `tpPrintNVImageDoubleHeightValue` varchar(50) NOT NULL default '50',
                                          `tpPrintNVImageDoubleQuadrupleValue` varchar(50) NOT NULL default '51',
                                          `tpPrinterCharSetTable` int(11) NOT NULL default '0',
                                          `tpPrinterWindowsName` varchar(50) NOT NULL default '',
                                          `tpUseESCPOS` tinyint(1) NOT NULL default '1',
                                          `tpPrintBarCodeCommand` varchar(256) NOT NULL default '29, 107, 4, 50',
                                          `printBarCodeSizeValues` varchar(256) NOT NULL default '29, 104, 100',
                                          PRIMARY KEY  (`ID`))";

        /// <summary>
        /// Link table between categories and printers by id, with no unique pair, so the same
        /// category/printer pair can be stored more than once.
        /// </summary>
        private const string TblPrintersInCategories = @"CREATE TABLE IF NOT EXISTS settings.`tbl_printers_in_categories` (
                                                      `ID` int(11) NOT NULL auto_increment,
                                                      `tpCategoriesId` int(11) NOT NULL default '0',
                                                      `tpPrintersId` int(11) NOT NULL default '0',
                                                      `Kod_Sinchro` varchar(50) NOT NULL default '',
                                                      `DeviceID` varchar(50) NOT NULL default '',
                                                      PRIMARY KEY  (`ID`))";

        /// <summary>
        /// Links a master product to a chained product by bigint ids. No uniqueness or foreign key
        /// is declared, so one master can hold many chain rows and repeats are possible.
        /// </summary>
        private const string TblProductsChain = @"CREATE TABLE IF NOT EXISTS settings.tbl_product_chain (
                                                Id INT NOT NULL AUTO_INCREMENT, 
                                                MasterProductId BIGINT NOT NULL DEFAULT 0, 
                                                ChainProductId BIGINT NOT NULL DEFAULT 0, 
                                                PRIMARY KEY(Id))";
        #endregion
        #endregion

        // Tabellen ohne DDL im Code: aus den Spalten, die die Adapter lesen und schreiben
        private const string TblProducts = @"CREATE TABLE IF NOT EXISTS settings.tbl_products (
                                          `ID` int(11) NOT NULL auto_increment,
                                          `PLU` varchar(255) NOT NULL default '',
                                          `ProdName` varchar(255) NOT NULL default '',
                                          `CatID` int(11) NOT NULL default '0',
                                          `Price` float NOT NULL default '0',
                                          `PriceHH` float NOT NULL default '0',
                                          `ProdConsisted` int(11) NOT NULL default '0',
                                          `ProdMaxDiscount` float NOT NULL default '0',
                                          `ProdTaxID` int(11) NOT NULL default '0',
                                          `ProdTax` float NOT NULL default '0',
                                          `StaticTax` tinyint(1) NOT NULL default '0',
                                          `Supplement` tinyint(1) NOT NULL default '0',
                                          `ProdColor` varchar(50) NOT NULL default '',
                                          `SortID` int(11) NOT NULL default '0',
                                          `ProdKitchenName` varchar(255) NOT NULL default '',
                                          `IsHoldingSet` tinyint NOT NULL default '0',
                                          `HasVariablePrice` tinyint NOT NULL default '0',
                                          `UsedInOrderterminal` tinyint NOT NULL default '0',
                                          PRIMARY KEY  (`ID`)
                                        )";

        /// <summary>
        /// Tax rates, each with a float Tax value, an integer Country and an integer Status. No
        /// column ties a rate to tbl_products other than the ProdTaxID value kept there.
        /// </summary>
        private const string TblTax = @"CREATE TABLE IF NOT EXISTS settings.tbl_tax (
                                          `ID` int(11) NOT NULL auto_increment,
                                          `Name` varchar(100) NOT NULL default '',
                                          `Description` varchar(255) NOT NULL default '',
                                          `Tax` float NOT NULL default '0',
                                          `Country` int(11) NOT NULL default '0',
                                          `Status` int(11) NOT NULL default '0',
                                          `DeviceID` varchar(50) NOT NULL default '',
                                          PRIMARY KEY  (`ID`)
                                        )";

        /// <summary>
        /// Supplements scoped by CategorieID and ProductID, with a mode and sort order. Consisted
        /// defaults to 1, as in tbl_additions.
        /// </summary>
        private const string TblSupplements = @"CREATE TABLE IF NOT EXISTS settings.tbl_supplements (
                                          `ID` int(11) NOT NULL auto_increment,
                                          `SupplementName` varchar(100) NOT NULL default '',
                                          `SupplementColor` varchar(50) NOT NULL default '',
                                          `CategorieID` int(11) NOT NULL default '0',
                                          `ProductID` int(11) NOT NULL default '0',
                                          `Mode` int(11) NOT NULL default '0',
                                          `SortID` int(11) NOT NULL default '0',
                                          `Consisted` tinyint(1) NOT NULL default '1',
                                          PRIMARY KEY  (`ID`)
                                        )";

        /// <summary>
        /// Payment devices, each with a name, an address and the user name and password columns
        /// used to reach it. All of them are varchar(255) that default to empty text.
        /// </summary>
        private const string TblPaymentDevices = @"CREATE TABLE IF NOT EXISTS settings.tbl_payment_devices (
                                          `Id` int(11) NOT NULL auto_increment,
                                          `Name` varchar(255) NOT NULL default '',
                                          `Address` varchar(255) NOT NULL default '',
                                          `DeviceUserName` varchar(255) NOT NULL default '',
                                          `DevicePassword` varchar(255) NOT NULL default '',
                                          PRIMARY KEY  (`Id`)
                                        )";

        /// <summary>
        /// Creates storage.ledger with only an auto-increment Id and a UserId. Like the other
        /// statements, it will not add columns to an existing ledger table.
        /// </summary>
        private const string TblLedger = @"CREATE TABLE IF NOT EXISTS storage.ledger (
                                          `Id` int(11) NOT NULL auto_increment,
                                          `UserId` int(11) NOT NULL default '0',
                                          PRIMARY KEY  (`Id`)
                                        )";

        // Steuersummen je Beleg (IxnoNo.ReceiptTaxProducts); /FirstUseSetup leert sie mit den übrigen Belegtabellen
        private const string TblPaymentTaxProducts = @"CREATE TABLE IF NOT EXISTS storage.tbl_paymenttaxproducts (
                                          `Id` int(11) NOT NULL auto_increment,
                                          `TaxValue` float NOT NULL default '0',
                                          `TotalBrutto` float NOT NULL default '0',
                                          `TotalNetto` float NOT NULL default '0',
                                          `TotalAbsoluteTax` float NOT NULL default '0',
                                          PRIMARY KEY  (`Id`)
                                        )";

        /// <summary>
        /// The only table in the log database. It keeps an event type, a bigint TimeStamp, the
        /// acting user, and the original and changed values. ChangedValue is the only column
        /// declared NULL-able here, though it defaults to empty text.
        /// </summary>
        private const string TblEvents = @"CREATE TABLE IF NOT EXISTS log.events (
                                          `Id` int(11) NOT NULL auto_increment,
                                          `EventType` varchar(255) NOT NULL default '',
                                          `TimeStamp` bigint(20) NOT NULL default '0',
                                          `Comment` varchar(1240) NOT NULL default '',
                                          `UserId` int(11) NOT NULL default '0',
                                          `UserName` varchar(500) NOT NULL default '',
                                          `OriginalValue` varchar(1240) NOT NULL default '',
                                          `ChangedValue` varchar(1240) NULL default '',
                                          PRIMARY KEY  (`Id`)
                                        )";

        /// <summary>
        /// Per-database lists of table statements, read only by CreateDefaultSchemaAsync. Each
        /// statement names its own database in the table name (for example storage.ledger). The key
        /// therefore only decides in which pass the statement runs, not where the table lands. None
        /// of the statements declare foreign keys, so their order within a list carries no
        /// dependency. Counting the lists gives 2 + 6 + 24 + 1 = 33 table statements.
        /// </summary>
        private static Dictionary<string, List<string>> _dbTables =
            new Dictionary<string, List<string>>
            {
                {
                    "temp",
                    new List<string>(new[]
                    {
                        TblTemp,
                        TblKdsProcessed
                    })
                },
                {
                    "storage",
                    new List<string>(new[]
                    {
                        TblZPayment, TblReturnedOrderItem, TblPaymentProducts, TblPaymentReceipts, TblPaymentTaxProducts, TblLedger
                    })
                },
                {
                    "settings",
                    new List<string>(new[]
                    {
                        TblAdditions, TblAreas, TblBarcodeToProduct, TblBarcodeFormat, TblBarcodeFormatFields, TblCategories,
                        TblConfig, TblCustomers, TblDiscount, TblHappyHour, TblLevelDetails, TblLevels, TblMiscProducts,
                        TblPaymentTypes, TblPersonal, TblPicInPicUrls, TblPluToEan, TblPrinters, TblPrintersInCategories,
                        TblProductsChain, TblProducts, TblTax, TblSupplements, TblPaymentDevices
                    })
                },
                {
                    "log",
                    new List<string>(new[]
                    {
                        TblEvents
                    })
                }
            };
        #endregion

        /// <summary>
        /// Grants full rights on each database in _dbNames to a fixed client account. It runs one
        /// GRANT per name, in _dbNames order, and adds up what each ExecuteRawAsync call returns. A
        /// grant on `name`.* applies to every table in that database, including tables created
        /// after the grant. The connection defaults to DefaultMariaDbConnectionString when the
        /// caller passes nothing.
        /// </summary>
        public static async Task<int> CreateUserAsync(
            string connectionString = DefaultMariaDbConnectionString)
        {
            // Any exception from any grant is caught here. Grants that already ran stay in effect
            // on the server, but the partial sum is dropped.
            try
            {
                // Running total of the values returned by the four grant statements.
                var result = 0;
                // The names come from the fixed _dbNames list and are placed between backticks as
                // written. This differs from CreateDatabaseAsync, which doubles any backtick in
                // the name.
                foreach (var dbName in _dbNames)
                {
                    // A new adapter is built for each grant and receives the caller's connection
                    // string and an empty second argument. A failing grant jumps straight to the
                    // catch, so later names in _dbNames get no grant.
                    result += await new BaseDbAdapter(connectionString, string.Empty)
                        .ExecuteRawAsync($"GRANT ALL ON `{dbName}`.* TO 'blitzclient'@'%' IDENTIFIED BY 'YOUR_DB_PASSWORD';");
                }
                // Reached only when all grants ran without throwing; the value is the sum of the
                // returned values.
                return result;
            }
            catch (Exception)
            {
                // A failure gives 0, the same value a successful run could give if every call
                // returned 0. The caller cannot tell the two cases apart from the result.
                return 0;
            }
        }

        /// <summary>
        /// Runs the full setup in a fixed order: grants, then databases, then tables. Every CREATE
        /// TABLE names a database (for example temp.tbl_temp), so that database must exist first.
        /// This is why the database loop finishes before the table loop starts. No exception is
        /// caught here, so a failing database or table statement ends the run and its counter is
        /// lost. A full run issues 4 grants, 4 CREATE DATABASE and 33 CREATE TABLE statements.
        /// </summary>
        public static async Task<int> CreateDefaultSchemaAsync()
        {
            // Accumulates the values returned by every statement issued during the run.
            var counter = 0;

            // Called with no argument, so the grants use DefaultMariaDbConnectionString. Because
            // CreateUserAsync returns 0 on any failure instead of throwing, database and table
            // creation still go ahead when the grants fail.
            counter += await CreateUserAsync();

            // First pass over _dbNames: create each database before any table is created in it.
            foreach (var schemaName in _dbNames)
            {
                // CreateDatabaseAsync uses Constants.MySqlConnection, not the connection used for
                // the grants.
                counter += await CreateDatabaseAsync(schemaName);
            }

            // Second pass, in the same _dbNames order. Its tables land in the database named
            // inside each statement.
            foreach (var schemaName in _dbNames)
            {
                // Throws KeyNotFoundException if _dbNames holds a name that has no entry in
                // _dbTables.
                foreach (var table in _dbTables[schemaName])
                {
                    // A new adapter on Constants.MySqlConnection runs each statement. Because of
                    // IF NOT EXISTS, an existing table is left as it is; a statement with bad SQL
                    // throws out of this method.
                    counter += await new BaseDbAdapter(Constants.MySqlConnection, string.Empty).ExecuteRawAsync(table);
                }
            }

            // The sum from grants, databases and tables together, with no split between the three.
            return counter;
        }

        #region CREATE DB STRUCTURE

        /// <summary>
        /// Creates one database if it is missing, using Constants.MySqlConnection, and returns what
        /// ExecuteRawAsync returns. CreateDefaultSchemaAsync calls it once per name in _dbNames
        /// before any table is created.
        /// </summary>
        public static async Task<int> CreateDatabaseAsync(string databaseName)
        {
            // Backticks in the name are doubled so that the name stays one quoted identifier; for
            // example my`db becomes `my``db`. A null name passes through the null-conditional
            // Replace as null and interpolates as nothing, leaving just the two quoting backticks
            // in the statement.
            return await new BaseDbAdapter(Constants.MySqlConnection, string.Empty).ExecuteRawAsync(
                $"CREATE DATABASE IF NOT EXISTS `{databaseName?.Replace("`", "``")}`;");
        }

        #endregion
    }
}
