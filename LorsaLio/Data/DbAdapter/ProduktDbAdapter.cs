/*
 * Reads and writes rows of settings.tbl_products and finds products through
 * settings.tbl_barcode_to_product, turning each row into a Product and each Product back into
 * column values. Every query method opens its own MySqlConnection from Constants.MySqlConnection
 * and stores it in the inherited Connection member so RawQueryCommand can build the command. That
 * connection is disposed when the using block ends, so no connection outlives a single call. Rows
 * are mapped by GetProductFromResult, and writes go through GetContentValuesFromProduct into the
 * base InsertAsync, UpdateAsync and DeleteAsync helpers. The tax and stock updates instead send a
 * SQL string to ExecSqlAsync.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Threading.Tasks;
using IxnoNo;
using MySql.Data.MySqlClient;


namespace LorsaLio.Data.DbAdapter
{
    /// <summary>
    /// Adapter for the products table. The constructor passes connectionString and DbTableName to
    /// BaseDbAdapter, while the query methods below open their connections from
    /// Constants.MySqlConnection rather than from that argument.
    /// </summary>
    public class ProductDbAdapter : BaseDbAdapter
    {

        // Konstanten
        const string DbTableName = "settings.tbl_products";

        public ProductDbAdapter(string connectionString) : base(connectionString, DbTableName)
        {
        }

        /// <summary>
        /// Zuletzt erstellten Produkt aus der Datenbank holen
        /// </summary>
        /// <returns>Zuletzt erstellte Produkt</returns>
        public async Task<Product> GetLastCreated()
        {
            // The row with the highest ID counts as the newest. ORDER BY ID DESC with LIMIT 0, 1
            // returns at most one row, so an empty table gives null.
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == ConnectionState.Closed)
                    Connection.Open();

                using (var myCommand =
                    RawQueryCommand("SELECT * FROM settings.tbl_products ORDER BY ID DESC LIMIT 0, 1", null) as
                        MySqlCommand)
                {
                    var dataReader = await myCommand.ExecuteReaderAsync();
                    // ReadAsync has to advance to the first row before any column can be read;
                    // false means there is no row, and null is returned instead of a Product.
                    if (dataReader == null || !await dataReader.ReadAsync())
                    {
                        return null;
                    }

                    // GetProductFromResult returns null itself when a column cannot be converted,
                    // so a null result here covers both an empty table and an unreadable row.
                    return GetProductFromResult(dataReader);
                }
            }

        }

        /// <summary>
        /// Die letzte erstellte Produkt-ID im Programm holen
        /// </summary>
        /// <returns>Letzte Produkt-ID</returns>
        public async Task<int> GetLastId()
        {
            // Any exception, such as a failed connection, is returned as Constants.NoFindIndex,
            // while an empty table gives 0 through the early return below.
            try
            {
                using (Connection = new MySqlConnection(Constants.MySqlConnection))
                {
                    if (Connection.State == ConnectionState.Closed)
                        Connection.Open();

                    using (var myCommand =
                        RawQueryCommand("SELECT * FROM settings.tbl_products ORDER BY ID DESC LIMIT 1", null) as
                            MySqlCommand)
                    {
                        var dataReader = await myCommand.ExecuteReaderAsync();
                        if (dataReader == null || !await dataReader.ReadAsync())
                            return 0;

                        // The whole row is fetched, but only the ID column is read from it; no
                        // Product is built.
                        return GetIntValueByName(dataReader, "ID");
                    }
                }
            }
            catch (Exception)
            {
                return Constants.NoFindIndex;
            }
        }

        /// <summary>
        /// Returns the product whose ID equals productId, or null when none matches. The id is sent
        /// as text in selectionArgs for the single ? placeholder.
        /// </summary>
        public async Task<Product> GetProductById(int productId)
        {
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == ConnectionState.Closed)
                    Connection.Open();

                string[] selectionArgs = { productId.ToString() };
                using (var myCommand = RawQueryCommand("SELECT * FROM settings.tbl_products where ID=?", selectionArgs))
                {
                    var dataReader = await myCommand.ExecuteReaderAsync();
                    if (dataReader == null || !await dataReader.ReadAsync())
                    {
                        return null;
                    }
                    return GetProductFromResult(dataReader);
                }
            }
        }

        /// <summary>
        /// Berechne gesamte Anzahl der Produkte zur angegebenen Kategory-ID
        /// </summary>
        /// <param name="categorieId">Kategorie ID eingabe</param>
        /// <returns>Gesamte Anzahl der Produkte</returns>
        public async Task<int> GetProductsCountByCategoryId(int categorieId)
        {
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == ConnectionState.Closed)
                    Connection.Open();

                string[] selectionArgs = { categorieId.ToString() };
                // COUNT(*) always yields exactly one row, so a category without products gives 0
                // through the count itself. The 0 fallback below only applies when no reader comes
                // back.
                using (var myCommand = RawQueryCommand("SELECT COUNT(*) AS PRODUCTCOUNT FROM settings.tbl_products where CatID=?", selectionArgs))
                {
                    var dataReader = await myCommand.ExecuteReaderAsync();
                    if (dataReader == null || !await dataReader.ReadAsync())
                    {
                        return 0;
                    }
                    return GetIntValueByName(dataReader, "PRODUCTCOUNT");
                }
            }
        }

        /// <summary>
        /// Holt Produkt aus der Datenbank anhand des angegebenen kriteriums
        /// </summary>
        /// <param name="toSelect">Art des Produktes</param>
        /// <returns>Neues Produktobjekt mit bereits gefüllten Werten</returns>
        public async Task<Product> GetProductByCriteria(Product toSelect)
        {
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == ConnectionState.Closed)
                    Connection.Open();
                // All four values must match exactly. Price is formatted with the invariant
                // culture, so 2.5 is sent as "2.5" and not "2,5" under a German culture. A null
                // toSelect throws NullReferenceException here, after the connection is already
                // open, and this method does not catch it.
                string[] selectionArgs =
                {
                    toSelect.Plu,
                    toSelect.Name, 
                    toSelect.CategoryId.ToString(),
                    toSelect.Price.ToString(CultureInfo.InvariantCulture)
                };
                using (var myCommand =
                    RawQueryCommand("SELECT * FROM settings.tbl_products WHERE PLU = ? AND ProdName = ? AND CatID = ? AND Price = ?", selectionArgs) as
                        MySqlCommand)
                {
                    var dataReader = await myCommand.ExecuteReaderAsync();
                    if (dataReader == null || !await dataReader.ReadAsync())
                    {
                        return null;
                    }
                    // Even when several rows match, only the first row read is returned.
                    return GetProductFromResult(dataReader);
                }
            }
        }

        /// <summary>
        /// Holt Produkt anhand des angegebenen  Product-PLU
        /// </summary>
        /// <param name="productPlu">Product PLU eingabe</param>
        /// <returns>Neues Produktobjekt mit bereits gefüllten Werten</returns>
        public async Task<Product> GetProductByPlu(string productPlu)
        {
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == ConnectionState.Closed)
                    Connection.Open();

                // A null PLU is searched as an empty string rather than causing an exception. Only
                // the first matching row is returned; GetProductsByPlu returns all of them.
                string[] selectionArgs = { productPlu ?? "" };
                using (var myCommand = RawQueryCommand("SELECT * FROM settings.tbl_products where PLU=?", selectionArgs))
                {
                    var dataReader = await myCommand.ExecuteReaderAsync();
                    if (dataReader == null || !await dataReader.ReadAsync())
                    {
                        return null;
                    }
                    return GetProductFromResult(dataReader);
                }
            }
        }

        /// <summary>
        /// Runs the same query as GetProductByPlu but collects every matching row. Rows that
        /// GetProductFromResult cannot map are skipped, and when nothing matches the result is an
        /// empty list, never null.
        /// </summary>
        public async Task<List<Product>> GetProductsByPlu(string productPlu)
        {
            var productsFromDb = new List<Product>();

            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == ConnectionState.Closed)
                    Connection.Open();

                string[] selectionArgs = { productPlu ?? "" };
                using (var myCommand = RawQueryCommand("SELECT * FROM settings.tbl_products where PLU=?", selectionArgs))
                {
                    var dataReader = await myCommand.ExecuteReaderAsync();
                    if (dataReader == null)
                    {
                        return productsFromDb;
                    }
                    while (await dataReader.ReadAsync())
                    {
                        var product = GetProductFromResult(dataReader);
                        if (product != null)
                        {
                            productsFromDb.Add(product);
                        }
                    }
                }
            }
            return productsFromDb;
        }

        /// <summary>
        /// Hole alle Produkte die in der Datenbank sind
        /// </summary>
        /// <returns>Liste aller Produktobjekte</returns>
        public async Task<List<Product>> GetAllProducts()
        {
            var productList = new List<Product>();

            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == ConnectionState.Closed)
                    Connection.Open();

                // Rows are sorted by SortID, with ID breaking ties. For example, rows (SortID 1,
                // ID 9), (SortID 1, ID 4) and (SortID 0, ID 7) come back in the order 7, 4, 9.
                using (var myCommand =
                    RawQueryCommand("SELECT * FROM settings.tbl_products order by SortID asc, ID asc", null) as
                        MySqlCommand)
                {
                    var dataReader = await myCommand.ExecuteReaderAsync();
                    if (dataReader == null)
                    {
                        return productList;
                    }
                    while (await dataReader.ReadAsync())
                    {
                        // Rows that cannot be mapped are dropped silently, so the list can be
                        // shorter than the table.
                        var product = GetProductFromResult(dataReader);
                        if (product != null)
                        {
                            productList.Add(product);
                        }
                    }
                }
            }
            return productList;
        }


        /// <summary>
        /// Uses the same SortID-then-ID order as GetAllProducts, limited to one CatID; a category
        /// with no products gives an empty list.
        /// </summary>
        public async Task<List<Product>> GetAllProductsByCategoryId(int categoryId)
        {
            var productList = new List<Product>();

            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == ConnectionState.Closed)
                    Connection.Open();
                string[] selectionArgs = { categoryId.ToString() };
                using (var myCommand = RawQueryCommand("SELECT * FROM settings.tbl_products where CatID=? order by SortID asc, ID asc", selectionArgs))
                {
                    var dataReader = await myCommand.ExecuteReaderAsync();
                    if (dataReader == null)
                    {
                        return productList;
                    }
                    while (await dataReader.ReadAsync())
                    {
                        var product = GetProductFromResult(dataReader);
                        if (product != null)
                        {
                            productList.Add(product);
                        }
                    }
                }
            }
            return productList;
        }
        /// <summary>
        /// Holt Produkt aus der Datenbank anhand des angegebenen Barcodes
        /// </summary>
        /// <param name="barCode">Barcode Eingabe</param>
        /// <returns>Neues Produktobjekt mit bereits gefüllten Werten</returns>
        public async Task<List<Product>> GetProductsByBarcode(string barCode)
        {
            // plu holds the integer ProductId read from the barcode table, not a PLU string; the
            // value 0 means no barcode row was found.
            var plu = 0;
            var collectionFromDataBase = new List<Product>();
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == ConnectionState.Closed)
                    Connection.Open();
                string[] selectionArgs = { barCode ?? "" };
                using (var myCommand = RawQueryCommand("SELECT * FROM settings.tbl_barcode_to_product WHERE Barcode=?", selectionArgs))
                {
                    var dataReader = await myCommand.ExecuteReaderAsync();
                    if (dataReader == null)
                    {
                        return collectionFromDataBase;
                    }
                    // Every matching row is read, but each one overwrites plu. When several
                    // products share one barcode, only the ProductId of the last row read is used.
                    while (await dataReader.ReadAsync())
                    {
                        plu = GetIntValueByName(dataReader, "ProductId");
                    }
                    // The reader is closed before the using blocks dispose the command and
                    // connection.
                    dataReader.Close();
                }
            }
            // Skips the product lookup and its second connection when the barcode matched nothing.
            if (plu == 0)
            {
                return collectionFromDataBase;
            }
            // This runs after the first connection has been disposed; GetProductById opens its own
            // connection and stores it in Connection.
            var product = await GetProductById(plu);
            // The list holds at most one product. A missing product, or one whose Id is 0, gives
            // an empty list.
            return product != null && product.Id != 0 ? new List<Product> {product} : collectionFromDataBase;
        }

        /// <summary>
        /// Unlike GetProductsByBarcode, returns every ProductId linked to the barcode in read
        /// order, repeats included, and loads no products.
        /// </summary>
        public async Task<List<int>> GetProductIdsByBarcode(string barcode)
        {
            var collectionFromDataBase = new List<int>();
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == ConnectionState.Closed)
                    Connection.Open();

                string[] selectionArgs = { barcode };
                using (var myCommand =
                    RawQueryCommand("SELECT * FROM settings.tbl_barcode_to_product WHERE Barcode=?", selectionArgs) as
                        MySqlCommand)
                {
                    var dataReader = await myCommand.ExecuteReaderAsync();
                    if (dataReader == null)
                    {
                        return collectionFromDataBase;
                    }
                    while (await dataReader.ReadAsync())
                    {
                        var productId = GetIntValueByName(dataReader, "ProductId");
                        collectionFromDataBase.Add(productId);
                    }
                }
            }
            return collectionFromDataBase;
        }

        /// <summary>
        /// Only lookup.Id is used. The method returns the first barcode read for that product, or
        /// an empty string when there is none; a null lookup throws before the query runs.
        /// </summary>
        public async Task<string> GetBarcodeFromProduct( Product lookup)
        {
            var collectionFromDataBase = new List<string>();
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == ConnectionState.Closed)
                    Connection.Open();
                string[] selectionArgs = { lookup.Id.ToString() };
                using (var myCommand = RawQueryCommand("SELECT * FROM settings.tbl_barcode_to_product WHERE productId=?", selectionArgs))
                {
                    var dataReader = await myCommand.ExecuteReaderAsync();
                    // HasRows lets an empty result return string.Empty before the read loop
                    // starts.
                    if (dataReader == null || !dataReader.HasRows)
                    {
                        return string.Empty;
                    }
                    while (await dataReader.ReadAsync())
                    {
                        collectionFromDataBase.Add(GetStringValueByName(dataReader, "barcode"));
                    }
                }

            }
            return collectionFromDataBase.Count == 0 ? string.Empty : collectionFromDataBase[0];
        }

        /// <summary>
        /// Neues Produktobjekt in die Datenbank hinzufügen
        /// </summary>
        /// <param name="product">Neues Produktobjekt</param>
        /// <returns>Ergebnis der Eintragung, 0 bei Fehler</returns>
        public async Task<long> InsertProduct(Product product)
        {
            try
            {
                //den Content Werte holen
                var contentValues = GetContentValuesFromProduct(product);
                // ID is not among the content values, so the database sets the new row's ID. The
                // result of InsertAsync is passed through unchanged, and any exception, including
                // a null product, becomes 0.
                return await InsertAsync(DbTableName, contentValues);

            }
            catch (Exception)
            {
                return 0;
            }

        }

        /// <summary>
        /// Produkt aus der Datenbank löschen
        /// </summary>
        /// <param name="product">Zu löschendes Produktobjekt</param>
        /// <returns>Die Anzahl der veränderten Datensätze</returns>
        public async Task<long> DeleteProduct(Product product)
        {
            try
            {
                // Only product.Id is used. Returns the result of DeleteAsync, or 0 when anything
                // throws, a null product included.
                return await DeleteAsync(DbTableName, "ID=?", new[] { product.Id.ToString() });
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public async Task<int> UpdateTaxRates(int taxId, float taxValue)
        {
            // Rewrites the stored ProdTax of every product with the given ProdTaxID. For example,
            // taxId 2 and taxValue 7.5 give "UPDATE settings.tbl_products SET ProdTax = 7.5 WHERE
            // ProdTaxID=2". The invariant culture keeps the decimal point, and exceptions are not
            // caught here.
            var strSql = "UPDATE settings.tbl_products SET ProdTax = " + taxValue.ToString(CultureInfo.InvariantCulture) + " WHERE ProdTaxID=" + taxId.ToString(CultureInfo.InvariantCulture);

            return await ExecSqlAsync(strSql);
        }

        public async Task<long> DeleteProductsByCategoryId(int categoryId)
        {
            try
            {
                // Removes every product with this CatID in one call; 0 is returned when
                // DeleteAsync throws.
                return await DeleteAsync(DbTableName, "CatID=?", new[] { categoryId.ToString() });
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public async Task<long> DeleteAllProducts()
        {
            try
            {
                // Passes neither a where clause nor arguments to DeleteAsync, unlike the other two
                // deletes; any exception becomes 0.
                return await DeleteAsync(DbTableName, null, null);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Bearbeitetes Produkt erstellen und in die Datenbank eintragen/ändern 
        /// </summary>
        /// <param name="product">Neues/Bearbeitetes Produktobjekt</param>
        /// <returns>Die Anzahl der veränderten Datensätze</returns>
        public async Task<long> UpdateProduct(Product product)
        {
            try
            {
                var contentValues = GetContentValuesFromProduct(product);
                // Writes every mapped column of the row whose ID equals product.Id; the Id is used
                // only in the where clause and is never changed.
                return await UpdateAsync(DbTableName, contentValues, "ID=?", new[] { product.Id.ToString() });
            }
            catch (Exception e)
            {
                // The exception text is written to the console and not rethrown, so callers see
                // only the 0 result.
                Console.Write(e.ToString());
                return 0;
            }
        }

        public void DecrementProductConsistedByPlu(string productPlu, int decrement)
        {
            try
            {
            }
            catch (Exception)
            {
            }
        }

        public async Task<int> DecrementProductConsistedById(int productId, int decrement)
        {
            // The subtraction runs inside SQL on the stored value: ProdConsisted 10 with decrement
            // 3 becomes 7, and a negative decrement raises the count. Exceptions propagate to the
            // caller.
            var strSql = "update settings.tbl_products set ProdConsisted = ProdConsisted - " + decrement + " where ID=" + productId;

            return await ExecSqlAsync(strSql);
        }

        #region Hilfs Methoden
        /// <summary>
        /// Produkt Objekt Werte aus DatabaseValue-objekt holen
        /// </summary>
        /// <param name="currentDatabaseValue">Gefüllte Datenbank-values Objekt</param>
        /// <returns>Produkt Objekt mit gefüllten Daten</returns>
        private Product GetProductFromResult(IDataRecord currentDatabaseValue)
        {
            // Column names must match the SELECT * result. If any getter throws, for example
            // GetOrdinal on a missing column or a typed getter on a NULL value, the whole row
            // becomes null rather than a partly filled Product.
            try
            {
                // Columns are read with direct typed getters, so each column type must fit:
                // GetFloat for the price and tax columns, GetBoolean for the flag columns.
                return new Product
                {

                    //Id
                    Id = currentDatabaseValue.GetInt32(currentDatabaseValue.GetOrdinal("ID")),
                    //PLU
                    Plu = currentDatabaseValue.GetString(currentDatabaseValue.GetOrdinal("PLU")),
                    //Name
                    Name = currentDatabaseValue.GetString(currentDatabaseValue.GetOrdinal("ProdName")),
                    //Consisted
                    ProductConsisted = currentDatabaseValue.GetInt32(currentDatabaseValue.GetOrdinal("ProdConsisted")),
                    //Category id
                    CategoryId = currentDatabaseValue.GetInt32(currentDatabaseValue.GetOrdinal("CatID")),
                    //Price
                    Price = currentDatabaseValue.GetFloat(currentDatabaseValue.GetOrdinal("Price")),
                    //HappyHour value
                    HappyHourPrice = currentDatabaseValue.GetFloat(currentDatabaseValue.GetOrdinal("PriceHH")),
                    //MaxDiscount
                    MaxDiscount = currentDatabaseValue.GetFloat(currentDatabaseValue.GetOrdinal("ProdMaxDiscount")),
                    //TaxID
                    TaxId = currentDatabaseValue.GetInt32(currentDatabaseValue.GetOrdinal("ProdTaxID")),
                    //Tax
                    Tax = currentDatabaseValue.GetFloat(currentDatabaseValue.GetOrdinal("ProdTax")),

                    //StaticTax
                    StaticTax = currentDatabaseValue.GetBoolean(currentDatabaseValue.GetOrdinal("StaticTax")),
                    //Color
                    ProductColor = currentDatabaseValue.GetString(currentDatabaseValue.GetOrdinal("ProdColor")),
                    //WithSupplement
                    WithSupplement = currentDatabaseValue.GetBoolean(currentDatabaseValue.GetOrdinal("Supplement")),
                    //Sortid
                    SortId = currentDatabaseValue.GetInt32(currentDatabaseValue.GetOrdinal("SortID")),
                    //StorageAssumption
                    IsHoldingSet = currentDatabaseValue.GetBoolean(currentDatabaseValue.GetOrdinal("IsHoldingSet")),
                    // IsVariablePrice
                    HasVariablePrice= currentDatabaseValue.GetBoolean(currentDatabaseValue.GetOrdinal("HasVariablePrice")),

                    KitchenName = currentDatabaseValue.GetString(currentDatabaseValue.GetOrdinal("ProdKitchenName"))
                };
            }
            catch (Exception)
            {
                return null;
            }
        }

        #endregion


        #region Datenbank Hilfs Methoden

        /// <summary>
        ///  Produkt Values holen
        /// </summary>
        /// <returns>Gefüllltes Values Objekt</returns>
        private static ContentValues GetContentValuesFromProduct(Product product)
        {
            // The keys are the column names GetProductFromResult reads, minus ID. A new column has
            // to be added in both places, or it will not survive a write followed by a read.
            var contentValues = new ContentValues();
            contentValues.Put("PLU", product.Plu);
            contentValues.Put("ProdName", product.Name);
            contentValues.Put("CatID", product.CategoryId);
            contentValues.Put("Price", product.Price);
            contentValues.Put("PriceHH", product.HappyHourPrice);
            contentValues.Put("ProdConsisted", product.ProductConsisted);
            contentValues.Put("ProdMaxDiscount", product.MaxDiscount);
            contentValues.Put("ProdTaxID", product.TaxId);
            contentValues.Put("ProdTax", product.Tax);
            contentValues.Put("StaticTax", product.StaticTax);
            contentValues.Put("Supplement", product.WithSupplement);
            contentValues.Put("ProdColor", product.ProductColor);
            contentValues.Put("SortID", product.SortId);
            contentValues.Put("IsHoldingSet", product.IsHoldingSet);
            contentValues.Put("HasVariablePrice", product.HasVariablePrice);
            contentValues.Put("ProdKitchenName", product.KitchenName);
            return contentValues;
        }
        #endregion

    }


}
