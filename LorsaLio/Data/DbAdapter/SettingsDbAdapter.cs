/*
 * Creates and migrates MySQL tables in the settings, storage, temp and log databases, and seeds
 * barcode-format rows. RawQuery and RawAlter each open a fresh connection, run one non-query
 * statement and turn any exception into a false result, so callers can send statements that may
 * already have been applied. UpdateDatabase runs a fixed, ordered list of CREATE and ALTER
 * statements through them and then records a database version. RemakePressProducts and
 * FillPressProducts insert four barcode formats and four format fields when the module layer
 * reports those tables empty. Their inserts fail quietly unless UpdateDatabase has already created
 * tbl_barcodeformat and tbl_barcodeformatfields.
 */
using System;
using LorsaLio.Module;
using IxnoNo;
using MySql.Data.MySqlClient;

namespace LorsaLio.Data.DbAdapter
{
    /// <summary>
    /// Static-only helper whose only shared state is the cached connection string.
    /// </summary>
    public class SettingsDbAdapter
    {
        /// <summary>
        /// Captured once, when the class is first used; RawQuery uses this value, while RawAlter
        /// reads Constants.MySqlConnection again on each call.
        /// </summary>
        private static readonly string ConnectionString = Constants.MySqlConnection;

        /// <summary>
        /// Runs one statement with ExecuteNonQuery on a new connection and returns true once it
        /// completes, whatever the number of affected rows. Any failure, such as the connection not
        /// opening, a syntax error, or a table or column that already exists, is swallowed and
        /// reported only as false, so the caller cannot tell which error occurred. The query text
        /// runs exactly as given, with no parameters.
        /// </summary>
        public static bool RawQuery(string query)
        {
            MySqlCommand command = new MySqlCommand(query);
            try
            {
                // The using block disposes the connection on both the success path and the
                // exception path, so a failed statement leaves no open connection behind.
                using (var connection = new MySqlConnection
                {
                    ConnectionString = ConnectionString
                })
                {
                    connection.Open();

                    command.Connection = connection;

                    command.ExecuteNonQuery();
                    command.Connection.Close();
                    return true;
                }
            }
            catch (Exception)
            {
                // ignored
            }

            // Reached only when something inside the try threw.
            return false;
        }

        /// <summary>
        /// Behaves like RawQuery: one statement on a fresh connection, true on completion and false
        /// on any exception. The only difference is that it reads the connection string from
        /// Constants at call time. UpdateDatabase uses it for ALTER statements that may fail on
        /// databases that already have the column.
        /// </summary>
        public static bool RawAlter(string query)
        {
            MySqlCommand command = new MySqlCommand(query);
            try
            {
                using (var connection = new MySqlConnection
                {
                    ConnectionString = Constants.MySqlConnection
                })
                {
                    connection.Open();

                    command.Connection = connection;

                    command.ExecuteNonQuery();
                    command.Connection.Close();
                    return true;
                }
            }
            catch (Exception)
            {
                // ignored
            }

            return false;
        }
        
        /// <summary>
        /// Seeds barcode formats and their fields. When tbl_barcodeformat is empty, it inserts four
        /// formats and one field row for each. It then checks tbl_barcodeformatfields separately
        /// and inserts the four field rows again only if that table is still empty. Trace for a
        /// fresh database: the format count is 0, so four formats and four fields go in; the field
        /// count is then 4, so the second block is skipped. If the format inserts succeed but the
        /// field inserts fail, the second block retries the fields. If formats are missing but
        /// fields already exist, the first block still adds four more field rows.
        /// </summary>
        public static void RemakePressProducts()
        {
            try
            {
                // .Result blocks this thread until the count task finishes. An exception from that
                // task surfaces here and is swallowed by the catch below, which skips all seeding.
                if (BarcodeFormatModule.GetBarcodeFormatsCount().Result == 0)
                {
                    // The four formats differ by prefix (419, 414, 439, 434) and by tax pair, and
                    // all of them have length 13. In every row, BarcodeFormatTaxID 2 goes with tax
                    // 7 and ID 1 goes with tax 19.
                    RawQuery(
                        "INSERT INTO settings.tbl_barcodeformat (BarcodeFormatName, BarcodeFormatPrefix, BarcodeFormatLength, BarcodeFormatTaxID, BarcodeFormatTax) VALUES('Presse 7%', '419', '13', '2', '7');");
                    RawQuery(
                        "INSERT INTO settings.tbl_barcodeformat (BarcodeFormatName, BarcodeFormatPrefix, BarcodeFormatLength, BarcodeFormatTaxID, BarcodeFormatTax) VALUES('Presse 19%', '414', '13', '1', '19');");
                    RawQuery(
                        "INSERT INTO settings.tbl_barcodeformat (BarcodeFormatName, BarcodeFormatPrefix, BarcodeFormatLength, BarcodeFormatTaxID, BarcodeFormatTax) VALUES('Presse 7%', '439', '13', '2', '7');");
                    RawQuery(
                        "INSERT INTO settings.tbl_barcodeformat (BarcodeFormatName, BarcodeFormatPrefix, BarcodeFormatLength, BarcodeFormatTaxID, BarcodeFormatTax) VALUES('Presse 19%', '434', '13', '1', '19');");

                    // These field rows reference BarcodeFormatID 1 to 4. They line up with the
                    // formats above only if those rows received auto-increment IDs 1 to 4 in
                    // insertion order, as in a table that has never held rows. Each row defines
                    // field type 1 running from position 9 to 12.
                    RawQuery("INSERT INTO settings.tbl_barcodeformatfields (BarcodeFormatID, BarcodeFormatFieldTyp, BarcodeFormatFieldStart, BarcodeFormatFieldStop) VALUES('1', '1', '9', '12');");
                    RawQuery("INSERT INTO settings.tbl_barcodeformatfields (BarcodeFormatID, BarcodeFormatFieldTyp, BarcodeFormatFieldStart, BarcodeFormatFieldStop) VALUES('2', '1', '9', '12');");
                    RawQuery("INSERT INTO settings.tbl_barcodeformatfields (BarcodeFormatID, BarcodeFormatFieldTyp, BarcodeFormatFieldStart, BarcodeFormatFieldStop) VALUES('3', '1', '9', '12');");
                    RawQuery("INSERT INTO settings.tbl_barcodeformatfields (BarcodeFormatID, BarcodeFormatFieldTyp, BarcodeFormatFieldStart, BarcodeFormatFieldStop) VALUES('4', '1', '9', '12');");
                }
                // Reads the field table independently of the format check, so fields can be seeded
                // even when formats already exist.
                if (BarcodeFormatFieldModule.GetAllBarcodeFormatFields().Result.Count == 0)
                {
                    RawQuery("INSERT INTO settings.tbl_barcodeformatfields (BarcodeFormatID, BarcodeFormatFieldTyp, BarcodeFormatFieldStart, BarcodeFormatFieldStop) VALUES('1', '1', '9', '12');");
                    RawQuery("INSERT INTO settings.tbl_barcodeformatfields (BarcodeFormatID, BarcodeFormatFieldTyp, BarcodeFormatFieldStart, BarcodeFormatFieldStop) VALUES('2', '1', '9', '12');");
                    RawQuery("INSERT INTO settings.tbl_barcodeformatfields (BarcodeFormatID, BarcodeFormatFieldTyp, BarcodeFormatFieldStart, BarcodeFormatFieldStop) VALUES('3', '1', '9', '12');");
                    RawQuery("INSERT INTO settings.tbl_barcodeformatfields (BarcodeFormatID, BarcodeFormatFieldTyp, BarcodeFormatFieldStart, BarcodeFormatFieldStop) VALUES('4', '1', '9', '12');");
                }
                    

            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Uses the same seeding data as RemakePressProducts, but each table is filled only on its
        /// own emptiness check: formats when tbl_barcodeformat has no rows, and fields when
        /// tbl_barcodeformatfields has no rows. Neither block adds rows to a table that already has
        /// any. A failed RawQuery inside either block is ignored and does not stop the remaining
        /// inserts.
        /// </summary>
        public static void FillPressProducts()
        {
            try
            {
                // Both checks sit inside the same try, so an exception from this blocking .Result
                // call skips both blocks.
                if (BarcodeFormatModule.GetBarcodeFormatsCount().Result == 0)
                {
                    RawQuery(
                        "INSERT INTO settings.tbl_barcodeformat (BarcodeFormatName, BarcodeFormatPrefix, BarcodeFormatLength, BarcodeFormatTaxID, BarcodeFormatTax) VALUES('Presse 7%', '419', '13', '2', '7');");
                    RawQuery(
                        "INSERT INTO settings.tbl_barcodeformat (BarcodeFormatName, BarcodeFormatPrefix, BarcodeFormatLength, BarcodeFormatTaxID, BarcodeFormatTax) VALUES('Presse 19%', '414', '13', '1', '19');");
                    RawQuery(
                        "INSERT INTO settings.tbl_barcodeformat (BarcodeFormatName, BarcodeFormatPrefix, BarcodeFormatLength, BarcodeFormatTaxID, BarcodeFormatTax) VALUES('Presse 7%', '439', '13', '2', '7');");
                    RawQuery(
                        "INSERT INTO settings.tbl_barcodeformat (BarcodeFormatName, BarcodeFormatPrefix, BarcodeFormatLength, BarcodeFormatTaxID, BarcodeFormatTax) VALUES('Presse 19%', '434', '13', '1', '19');");
                }
                // When both tables start empty, the formats go in first and these fields then
                // point at IDs 1 to 4. If formats already existed with other IDs, these field rows
                // still use 1 to 4.
                if (BarcodeFormatFieldModule.GetAllBarcodeFormatFields().Result.Count == 0)
                {
                    RawQuery("INSERT INTO settings.tbl_barcodeformatfields (BarcodeFormatID, BarcodeFormatFieldTyp, BarcodeFormatFieldStart, BarcodeFormatFieldStop) VALUES('1', '1', '9', '12');");
                    RawQuery("INSERT INTO settings.tbl_barcodeformatfields (BarcodeFormatID, BarcodeFormatFieldTyp, BarcodeFormatFieldStart, BarcodeFormatFieldStop) VALUES('2', '1', '9', '12');");
                    RawQuery("INSERT INTO settings.tbl_barcodeformatfields (BarcodeFormatID, BarcodeFormatFieldTyp, BarcodeFormatFieldStart, BarcodeFormatFieldStop) VALUES('3', '1', '9', '12');");
                    RawQuery("INSERT INTO settings.tbl_barcodeformatfields (BarcodeFormatID, BarcodeFormatFieldTyp, BarcodeFormatFieldStart, BarcodeFormatFieldStop) VALUES('4', '1', '9', '12');");
                }

            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Applies schema changes in list order, each through RawQuery, and ignores every result,
        /// so one failing statement never stops the rest. Statements with IF NOT EXISTS succeed
        /// quietly on repeat runs. Plain CREATE TABLE and ALTER TABLE ... ADD COLUMN fail once the
        /// table or column exists, and ignoring those failures is what lets the method be rerun on
        /// a database that is already up to date. Any new statement therefore has to be harmless to
        /// rerun or has to fail without side effects. Tables created here, such as
        /// tbl_barcodeformat, must exist before RemakePressProducts or FillPressProducts can insert
        /// into them.
        /// </summary>
        public static void UpdateDatabase()
        {
            // COMMON UPDATES, ALTER OR CREATE TABLES
            foreach (string query in new[]
                                     {
                                       @"CREATE TABLE IF NOT EXISTS storage.`ecrpayments` (
	                                    `Id` int(11) NOT NULL AUTO_INCREMENT,
	                                    `EcrType` int(11) DEFAULT NULL,
	                                    `Exception` varchar(256) DEFAULT NULL,
	                                    `CreditCardAdditional` varchar(2560) DEFAULT NULL,
	                                    `CreditCardContractNumber` varchar(256) DEFAULT NULL,
	                                    `PaymentType` int(11) DEFAULT NULL,
	                                    `CardTypeName` varchar(256) DEFAULT NULL,
	                                    `CardTypeId` int(11) DEFAULT NULL,
	                                    `TraceNumber` bigint(20) DEFAULT NULL,
	                                    `SequenceNumber` bigint(20) DEFAULT NULL,
	                                    `Success` int(11) DEFAULT NULL,
	                                    `TransactionId` bigint(20) DEFAULT NULL,
	                                    `TerminalId` bigint(20) DEFAULT NULL,
	                                    `TerminalReceiptId` bigint(20) DEFAULT NULL,
	                                     PRIMARY KEY (`Id`)
                                        )",
                                       @"CREATE TABLE IF NOT EXISTS settings.tbl_discount (
											Id INTEGER  NOT NULL AUTO_INCREMENT,
											DiscountName varchar(50) default '' NOT NULL,
											DiscountValue float default 0 NOT NULL,
											IsDiscountPercentual bool default false not null,
											DiscountCode varchar(50) default '' not null,
											PRIMARY KEY (Id)
											)",
                                       @"CREATE TABLE IF NOT EXISTS settings.tbl_misc_products (
											Id INTEGER AUTO_INCREMENT NOT NULL,PLU VARCHAR(20) NOT NULL DEFAULT '',
											ProdName VARCHAR(255) NOT NULL DEFAULT '',
											Price DOUBLE  NOT NULL DEFAULT 0,
											ProdTaxID INTEGER  NOT NULL DEFAULT 0,
											ProdTax DOUBLE NOT NULL DEFAULT 0,
											ProdColor VARCHAR(50) NOT NULL DEFAULT '',SortID INTEGER NOT NULL DEFAULT 0,
											ProdKitchenName TEXT NOT NULL DEFAULT '',
											PRIMARY KEY (Id)
											)",
                                       @"CREATE TABLE IF NOT EXISTS settings.tbl_payment_types (
											Id INTEGER  NOT NULL AUTO_INCREMENT,
											name varchar(50) default '' NOT NULL,
											description VARCHAR(255) default '' NOT NULL,
											active bool default false not null,
											deffered bool default false not null,
											PRIMARY KEY (Id)
											)",
                                       @"CREATE TABLE IF NOT EXISTS settings.tbl_barcode_to_product (
												Id INTEGER NOT NULL AUTO_INCREMENT,
												Barcode VARCHAR(256) NOT NULL DEFAULT '',
												ProductId BIGINT NOT NULL DEFAULT 0,
												PRIMARY KEY(Id)
											)",
                                       @"CREATE TABLE IF NOT EXISTS settings.tbl_barcode_to_product (
											ID INT NOT NULL AUTO_INCREMENT ,
											productId BIGINT NOT NULL DEFAULT '0' ,
											barcode VARCHAR(256) NOT NULL DEFAULT '' ,
											PRIMARY KEY (ID)
										);",
										@"CREATE TABLE IF NOT EXISTS settings.tbl_pic_in_pic_urls (
												Id INT NOT NULL AUTO_INCREMENT,
												Url VARCHAR(450) NOT NULL DEFAULT '',
												PRIMARY KEY (Id)
										);",
                                       @"CREATE TABLE IF NOT EXISTS storage.tbl_returned_order_items (
										Id INTEGER  NOT NULL AUTO_INCREMENT,
										tpOrderItemIdName varchar(255) NOT NULL default '',
										tpLevelDetailId int(11) NOT NULL default '0',
										tpLevelDetailName varchar(255) NOT NULL default '',
										tpProdId int(11) NOT NULL default '0',
										tpPlu varchar(255) NOT NULL default '',
										tpUserId int(11) NOT NULL default '0',
										tpUserName varchar(255) NOT NULL default '',
										tpReversalUserId int(11) NOT NULL default '0',
										tpReversalUserName varchar(255) NOT NULL,
										tpProdName varchar(255) NOT NULL default '',
										tpProdCount int(11) NOT NULL default '0',
										tpProdPrice float NOT NULL default '0',
										tpProdDiscount float NOT NULL default '0',
										tpProdTax float NOT NULL default '0',
										tpDate bigint(20) NOT NULL default '0',
										tpReversalDate bigint(20) NOT NULL default '0',
										tpCatId int(11) NOT NULL default '0',
										tpIsDiscounted tinyint(4) NOT NULL default '0',
										tpIsHappyHour tinyint(4) NOT NULL default '0',
										tpAdditions varchar(2255) NOT NULL,
										tpSupplement varchar(255) NOT NULL default '',
										tpComment varchar(2255) NOT NULL default '',
										tpReversalComment varchar(2255) NOT NULL default '',
										tpSeating int(11) NOT NULL default '0',
										tpCourse int(11) NOT NULL default '0',
										tpIsInstantReversal tinyint(4) NOT NULL,
										tpDeviceId varchar(256) NOT NULL default '0',
										PRIMARY KEY  (Id)
										);",
                                       @"CREATE TABLE IF NOT EXISTS settings.tbl_product_chain ( Id INT NOT NULL AUTO_INCREMENT, MasterProductId BIGINT NOT NULL DEFAULT 0, ChainProductId BIGINT NOT NULL DEFAULT 0, PRIMARY KEY(Id))",
                                       @"ALTER TABLE temp.kds_processed ADD COLUMN Supplement VARCHAR(256) NULL DEFAULT '', ADD COLUMN Additions VARCHAR(2560) NULL DEFAULT '';",
                                       @"ALTER TABLE storage.tbl_paymentreceipts ADD COLUMN receiptSignature VARCHAR(2580) NOT NULL DEFAULT '';",
                                       @"CREATE TABLE settings.tbl_rksv (id INT NOT NULL AUTO_INCREMENT , settingName VARCHAR(256) NOT NULL DEFAULT '' ,turnover BIGINT NOT NULL DEFAULT 0, PRIMARY KEY (id));",
                                       @"CREATE TABLE settings.tbl_barcodeformat (ID INT NOT NULL AUTO_INCREMENT , BarcodeFormatName VARCHAR(100) NOT NULL DEFAULT '' ,BarcodeFormatPrefix VARCHAR(100) NOT NULL DEFAULT '' ,BarcodeFormatLength INT NOT NULL DEFAULT 0, BarcodeFormatTaxID INT NOT NULL DEFAULT 0, BarcodeFormatTax FLOAT NOT NULL DEFAULT 0, Kod_Sinchro  VARCHAR(50) NULL DEFAULT '', DeviceID VARCHAR(50) NULL DEFAULT '', PRIMARY KEY (ID));",
                                       @"CREATE TABLE settings.tbl_barcodeformatfields (ID INT NOT NULL AUTO_INCREMENT , BarcodeFormatID INT NOT NULL DEFAULT 0,BarcodeFormatFieldTyp INT NOT NULL DEFAULT 0 ,BarcodeFormatFieldStart INT NOT NULL DEFAULT 0 ,BarcodeFormatFieldStop INT NOT NULL DEFAULT 0, DeviceID VARCHAR(50) NOT NULL DEFAULT '', PRIMARY KEY (ID));",
                                       @"ALTER TABLE settings.tbl_products ADD COLUMN HasVariablePrice TINYINT NOT NULL DEFAULT 0; ",
                                       @"ALTER TABLE settings.tbl_personal ADD COLUMN MagneticKey VARCHAR(255) NOT NULL DEFAULT '';",
                                       @"ALTER TABLE storage.tbl_paymentproducts ADD COLUMN IsProcessed INT NULL DEFAULT 0, ADD COLUMN ProcessedTime BIGINT(20) NULL DEFAULT 0;",
                                       @"ALTER TABLE storage.tbl_paymentreceipts ADD COLUMN ReceiptSignature VARCHAR(700) NOT NULL DEFAULT '';",
                                       @"ALTER TABLE storage.tbl_paymentreceipts ADD COLUMN `SecureElementClient` VARCHAR(255) NOT NULL DEFAULT '' ", 
                                       @"ALTER TABLE storage.tbl_paymentreceipts ADD COLUMN `SecureElementSequence` INT NOT NULL DEFAULT '0' ",
                                       @"ALTER TABLE storage.tbl_paymentreceipts ADD COLUMN `SecureElementCounter` INT NOT NULL DEFAULT '0' ", 
                                       @"ALTER TABLE storage.tbl_paymentreceipts ADD COLUMN `SecureElementSerial` VARCHAR(255) NOT NULL DEFAULT '0' ",
                                       @"ALTER TABLE storage.tbl_paymentreceipts ADD COLUMN `SecureElementLogTime` bigint(20) NOT NULL DEFAULT '0' ",
                                       @"ALTER TABLE settings.tbl_products ADD COLUMN UsedInOrderterminal TINYINT NOT NULL DEFAULT 0;",
                                       @"CREATE TABLE IF NOT EXISTS settings.tbl_product_to_picture (
												Id INT NOT NULL AUTO_INCREMENT,
												ProductId INT NOT NULL DEFAULT 0,
												PictureUrl VARCHAR(450) NOT NULL DEFAULT '',
												PRIMARY KEY (Id)
										);",
                                       @"CREATE TABLE IF NOT EXISTS settings.tbl_redirects (
												Id INT NOT NULL AUTO_INCREMENT,
												Name VARCHAR(256) NOT NULL DEFAULT '',
												Url VARCHAR(256) NOT NULL DEFAULT '',
												PRIMARY KEY (Id)
										);", 
                                       @"ALTER TABLE settings.tbl_discount ADD COLUMN OverrideMinimalPrice TINYINT NOT NULL DEFAULT 0;",
                                       @"ALTER TABLE log.events ADD COLUMN UserId INT(11) NOT NULL DEFAULT 0, ADD COLUMN UserName VARCHAR(500) NOT NULL DEFAULT '', ADD COLUMN OriginalValue VARCHAR(1240) NOT NULL DEFAULT '' , ADD COLUMN ChangedValue VARCHAR(1240) NULL DEFAULT '';",
                                       @"ALTER TABLE temp.tbl_temp CHANGE COLUMN `tpPLU` `tpPLU` VARCHAR(255) NOT NULL ;",
                                       @"CREATE TABLE IF NOT EXISTS settings.tbl_customers_to_images (
												Id int(11) NOT NULL AUTO_INCREMENT,
												ImageUrl varchar(255) NOT NULL default '',
												CustomerId  int(11) NOT NULL default '0',
												PRIMARY KEY  (Id)
										);",
                                       @"ALTER TABLE settings.tbl_personal ADD COLUMN UserSetting11 TINYINT(1) NOT NULL DEFAULT '1', ADD COLUMN UserSetting12 TINYINT(1) NOT NULL DEFAULT '1';",
                                       @"ALTER TABLE `temp`.`tbl_temp` CHANGE COLUMN `tpTableName` `tpTableName` VARCHAR(255) NOT NULL ;",

                                     })
                RawQuery(query);


            // MIGHT THROW A ERROR IF COLUMN ALREADY EXIST
            RawAlter("ALTER TABLE settings.tbl_products ADD COLUMN IsHoldingSet TINYINT NOT NULL DEFAULT '0'");
            // Returns false once temp.tbl_temp already has StaticTax, and the result is not
            // checked.
            RawAlter("ALTER TABLE temp.tbl_temp ADD COLUMN StaticTax TINYINT NOT NULL DEFAULT '0';");
            // Returns false when settings.tbl_products already has HasVariablePrice, and that
            // failure is ignored.
            RawAlter("ALTER TABLE settings.tbl_products ADD COLUMN HasVariablePrice TINYINT NOT NULL DEFAULT 0; ");

            // Written after every statement has run, whatever each one returned, so the version is
            // recorded even when some statements failed. Wait blocks until the save finishes. This
            // call sits outside any try, so an exception from it reaches the caller of
            // UpdateDatabase wrapped in an AggregateException.
            SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("DATABASE_VERSION", "2.1")).Wait();
        }        
    }
}
