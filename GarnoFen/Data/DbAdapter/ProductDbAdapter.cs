/*
 * Reads and writes product rows in settings.tbl_products and finds products through
 * settings.tbl_barcode_to_product, mapping rows to Product objects and back. Each query method
 * replaces the inherited Connection with a new MySqlConnection built from
 * Constants.MySqlConnection, opens it, runs a ?-parameterised command from RawQueryCommand, and
 * disposes both at the end of its using blocks, so no connection carries over from one call to the
 * next. Reads pass each row through GetProductFromResult. Inserts and updates build their column
 * set with GetContentValuesFromProduct and hand it to the base InsertAsync, UpdateAsync or
 * DeleteAsync helpers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Threading.Tasks;
using IxnoNo;
using MySql.Data.MySqlClient;

namespace GarnoFen.Data.DbAdapter {
  public class ProductDbAdapter : BaseDbAdapter {
    /// <summary>
    /// Passed to the base constructor and to the insert, update and delete helpers, but the SELECT
    /// strings spell the table out themselves, so a rename must change both.
    /// </summary>
    private const string DbTableName = @"settings.tbl_products";

    public ProductDbAdapter(string connectionString) : base(connectionString, DbTableName) {}

    /// <summary>
    /// Returns the product with the highest ID, or null when the table is empty or
    /// GetProductFromResult cannot map the row.
    /// </summary>
    public async Task<Product> GetLastCreated() {
      const string lastCreatedProductQuery = @"SELECT * FROM settings.tbl_products ORDER BY ID DESC LIMIT 0, 1";
      using (Connection = new MySqlConnection(Constants.MySqlConnection)) {
        // A newly created MySqlConnection starts closed, so this check always opens it here; every
        // query method in the file repeats this pattern.
        if (Connection.State == ConnectionState.Closed) {
          Connection.Open();
        }

        // The argument list is null because the query has no ? marker.
        using (var command = RawQueryCommand(lastCreatedProductQuery, null)) {
          var resultSetCursor = await command.ExecuteReaderAsync();
          if (resultSetCursor == null || !await resultSetCursor.ReadAsync()) {
            return null;
          }

          // After the successful ReadAsync the reader is on the first row, and that row is the one
          // mapped.
          return GetProductFromResult(resultSetCursor);
        }
      }
    }

    /// <summary>
    /// Returns the highest ID, 0 when the table has no rows, and Constants.NoFindIndex when opening
    /// the connection or running the query throws. The query selects every column, but only ID is
    /// read.
    /// </summary>
    public async Task<int> GetLastId() {
      const string lastIdProductQuery = @"SELECT * FROM settings.tbl_products ORDER BY ID DESC LIMIT 1";

      try {
        using (Connection = new MySqlConnection(Constants.MySqlConnection)) {
          if (Connection.State == ConnectionState.Closed) {
            Connection.Open();
          }
          
          using (var command = RawQueryCommand(lastIdProductQuery, null)) {
            var resultSetCursor = await command.ExecuteReaderAsync();
            if (resultSetCursor == null || !await resultSetCursor.ReadAsync()) {
              return 0;
            }

            return GetIntValueByName(resultSetCursor, "ID");
          }
        }
      }
      catch (Exception exception) {
        return Constants.NoFindIndex;
      }
    }

    /// <summary>
    /// productId is sent as its decimal string for the single ? marker, and the method returns null
    /// when no row matches.
    /// </summary>
    public async Task<Product> GetProductById(int productId) {
      const string productByIdQuery = @"SELECT * FROM settings.tbl_products where ID=?";
      using (Connection = new MySqlConnection(Constants.MySqlConnection)) {
        if (Connection.State == ConnectionState.Closed) {
          Connection.Open();
        }

        using (var command = RawQueryCommand(productByIdQuery, new[] {productId.ToString()})) {
          var resultSetCursor = await command.ExecuteReaderAsync();
          if (resultSetCursor == null || !await resultSetCursor.ReadAsync()) {
            return null;
          }

          return GetProductFromResult(resultSetCursor);
        }
      }
    }

    /// <summary>
    /// Counts the products whose CatID equals categorieId. COUNT(*) returns one row, so the 0
    /// branch is taken only if the reader yields none, and the alias ASPRODUCTCOUNT is the name
    /// read back.
    /// </summary>
    public async Task<int> GetProductsCountByCategoryId(int categorieId) {
      const string productCountQuery = @"SELECT COUNT(*) AS ASPRODUCTCOUNT FROM settings.tbl_products where CatID=?";
      using (Connection = new MySqlConnection(Constants.MySqlConnection)) {
        if (Connection.State == ConnectionState.Closed) {
          Connection.Open();
        }
        
        using (var command = RawQueryCommand(productCountQuery, new[] {categorieId.ToString()})) {
          var resultSetCursor = await command.ExecuteReaderAsync();
          if (resultSetCursor == null || !await resultSetCursor.ReadAsync()) {
            return 0;
          }

          return GetIntValueByName(resultSetCursor, "ASPRODUCTCOUNT");
        }
      }
    }
    
    /// <summary>
    /// Finds the first product whose PLU, name, category and price all equal those of toSelect. The
    /// argument array must follow the order of the four ? markers, and toSelect must not be null
    /// because its members are read directly.
    /// </summary>
    public async Task<Product> GetProductByCriteria(Product toSelect) {
      const string productByCriteriaQuery = @"SELECT * FROM settings.tbl_products WHERE PLU = ? AND ProdName = ? AND CatID = ? AND Price = ?";
      using (Connection = new MySqlConnection(Constants.MySqlConnection)) {
        if (Connection.State == ConnectionState.Closed) {
          Connection.Open();
        }
        
        // Price is formatted with the invariant culture, so a value like 2.5 is sent as "2.5" and
        // never as "2,5" under a comma-decimal culture.
        using (var command =
          RawQueryCommand(productByCriteriaQuery, new[] {toSelect.Plu, toSelect.Name, toSelect.CategoryId.ToString(), toSelect.Price.ToString(CultureInfo.InvariantCulture)})) {
          var resultSetCursor = await command.ExecuteReaderAsync();

          if (resultSetCursor == null || !await resultSetCursor.ReadAsync()) {
            return null;
          }
      
          return GetProductFromResult(resultSetCursor);
        }
      }
    }
    
    /// <summary>
    /// A null PLU is sent as the empty string, so it matches rows with an empty PLU. When several
    /// rows share the PLU, only the first one returned is mapped.
    /// </summary>
    public async Task<Product> GetProductByPlu(string productPlu) {
      const string productByPluQuery = @"SELECT * FROM settings.tbl_products where PLU=?";
      using (Connection = new MySqlConnection(Constants.MySqlConnection)) {
        if (Connection.State == ConnectionState.Closed) {
          Connection.Open();
        }
        
        using (var command = RawQueryCommand(productByPluQuery, new[] {productPlu ?? ""})) {
          var resultSetCursor = await command.ExecuteReaderAsync();

          if (resultSetCursor == null || !await resultSetCursor.ReadAsync()) {
            return null;
          }
      
          return GetProductFromResult(resultSetCursor);
        }
      }
    }
    
    /// <summary>
    /// Runs the same lookup as GetProductByPlu but collects every matching row. Rows that
    /// GetProductFromResult cannot map come back as null and are skipped, so the list can be
    /// shorter than the row count. When nothing matches, the result is an empty list, not null.
    /// </summary>
    public async Task<List<Product>> GetProductsByPlu(string productPlu) {
      var productsFromDb = new List<Product>();
      const string productsByPluQuery = @"SELECT * FROM settings.tbl_products where PLU=?";
      using (Connection = new MySqlConnection(Constants.MySqlConnection)) {
        if (Connection.State == ConnectionState.Closed) {
          Connection.Open();
        }
        
        using (var command = RawQueryCommand(productsByPluQuery, new[] {productPlu ?? ""})) {
          var resultSetCursor = await command.ExecuteReaderAsync();

          if (resultSetCursor == null) {        
            return productsFromDb;
          }
        
          while (await resultSetCursor.ReadAsync()) {
            var productFromResult = GetProductFromResult(resultSetCursor);
            if (productFromResult != null) {
              productsFromDb.Add(productFromResult);
            }
          }
        }
      }

      return productsFromDb;
    }

    /// <summary>
    /// Returns every product ordered by SortID, with ID breaking ties; for example, SortID 1 with
    /// ID 9 comes before SortID 2 with ID 3.
    /// </summary>
    public async Task<List<Product>> GetAllProducts() {
      const string productsAllByPluQuery = @"SELECT * FROM settings.tbl_products order by SortID asc, ID asc";
      var productList = new List<Product>();
      using (Connection = new MySqlConnection(Constants.MySqlConnection)) {
        if (Connection.State == ConnectionState.Closed) {
          Connection.Open();
        }
        
        using (var command = RawQueryCommand(productsAllByPluQuery, null)) {
          var resultSetCursor = await command.ExecuteReaderAsync();

          if (resultSetCursor == null) {        
            return productList;
          }
        
          while (await resultSetCursor.ReadAsync()) {
            var productFromResult = GetProductFromResult(resultSetCursor);
            if (productFromResult != null) {
              productList.Add(productFromResult);
            }
          }
        }
      }

      return productList;
    }
    
    /// <summary>
    /// Works like GetAllProducts but keeps only one CatID, in the same SortID-then-ID order.
    /// </summary>
    public async Task<List<Product>> GetAllProductsByCategoryId(int categoryId) {
      const string productsAllByCategoryIdQuery = @"SELECT * FROM settings.tbl_products where CatID=? order by SortID asc, ID asc";
      var productList = new List<Product>();
      using (Connection = new MySqlConnection(Constants.MySqlConnection)) {
        if (Connection.State == ConnectionState.Closed) {
          Connection.Open();
        }
        
        using (var command = RawQueryCommand(productsAllByCategoryIdQuery, new[] {categoryId.ToString()})) {
          var resultSetCursor = await command.ExecuteReaderAsync();

          if (resultSetCursor == null) {        
            return productList;
          }
        
          while (await resultSetCursor.ReadAsync()) {
            var productFromResult = GetProductFromResult(resultSetCursor);
            if (productFromResult != null) {
              productList.Add(productFromResult);
            }
          }
        }
      }

      return productList;
    }

    /// <summary>
    /// Resolves a barcode to at most one product: it reads the mapping table first, then loads the
    /// product by ID in a separate call with its own connection.
    /// </summary>
    public async Task<List<Product>> GetProductsByBarcode(string barCode) {
      // Holds a ProductId from the mapping table despite its name; 0 means no mapping row was
      // read.
      var plu = 0;
      const string barcodeToProductQuery = @"SELECT * FROM settings.tbl_barcode_to_product WHERE Barcode=?";
      var collectionFromDataBase = new List<Product>();
      using (Connection = new MySqlConnection(Constants.MySqlConnection)) {
        if (Connection.State == ConnectionState.Closed) {
          Connection.Open();
        }
        
        using (var productByBarcodeCommand = RawQueryCommand(barcodeToProductQuery, new[] {barCode ?? ""})) {
          var productByBarcodeResultSet = await productByBarcodeCommand.ExecuteReaderAsync();

          if (productByBarcodeResultSet == null) {        
            return collectionFromDataBase;
          }
        
          // Each row overwrites plu, so when a barcode maps to several products the last row
          // returned wins.
          while (await productByBarcodeResultSet.ReadAsync()) {
            plu = GetIntValueByName(productByBarcodeResultSet, "ProductId");
          }
          // The reader is closed inside the using block, before the connection is disposed and
          // before GetProductById replaces Connection with its own.
          productByBarcodeResultSet.Close();
        }
      }

      // This branch is also taken when a mapping row holds ProductId 0, so such a mapping yields
      // an empty list.
      if (plu == 0) {
        return collectionFromDataBase;
      }

      var product = await GetProductById(plu);

      // A product with Id 0 counts as not found and gives an empty list instead of a one-element
      // list.
      return product != null && product.Id != 0 ? new List<Product> {product} : collectionFromDataBase;
    }
    
    /// <summary>
    /// Returns the ProductId of every mapping row for the barcode, in reader order and keeping any
    /// duplicates. Unlike GetProductsByBarcode, it passes the barcode through without replacing
    /// null.
    /// </summary>
    public async Task<List<int>> GetProductIdsByBarcode(string barcode) {
      const string productIdsForBarcodeQuery =  @"SELECT * FROM settings.tbl_barcode_to_product WHERE Barcode=?";
      var collectionFromDataBase = new List<int>();
      using (Connection = new MySqlConnection(Constants.MySqlConnection)) {
        if (Connection.State == ConnectionState.Closed) {
          Connection.Open();
        }
        
        using (var command = RawQueryCommand(productIdsForBarcodeQuery, new[] {barcode})) {
          var resultSetCursor = await command.ExecuteReaderAsync();

          if (resultSetCursor == null) {
            return collectionFromDataBase;
          }

          while (await resultSetCursor.ReadAsync()) {
            var id = GetIntValueByName(resultSetCursor, "ProductId");
            collectionFromDataBase.Add(id);
          }
        }
      }

      return collectionFromDataBase;
    }

    /// <summary>
    /// Returns the first barcode mapped to lookup.Id, or the empty string when there is none;
    /// lookup must not be null. Every barcode is read into the list, though only element 0 is used.
    /// </summary>
    public async Task<string> GetBarcodeFromProduct(Product lookup) {
      const string barcodesForProductQuery = @"SELECT * FROM settings.tbl_barcode_to_product WHERE productId=?";
      var collectionFromDataBase = new List<string>();
      using (Connection = new MySqlConnection(Constants.MySqlConnection)) {
        if (Connection.State == ConnectionState.Closed) {
          Connection.Open();
        }
        
        using (var command = RawQueryCommand(barcodesForProductQuery, new[] {lookup.Id.ToString()})) {
          var resultSetCursor = await command.ExecuteReaderAsync();

          // HasRows lets an empty result return before any ReadAsync call.
          if (resultSetCursor == null || !resultSetCursor.HasRows) {
            return string.Empty;
          }

          while (await resultSetCursor.ReadAsync()) {
            collectionFromDataBase.Add(GetStringValueByName(resultSetCursor, "barcode"));
          }
        }
      }

      return collectionFromDataBase.Count == 0 ? string.Empty : collectionFromDataBase[0];
    }

    /// <summary>
    /// Returns the value from the base InsertAsync; any exception from mapping or inserting becomes
    /// 0. The ID column is not written, because GetContentValuesFromProduct leaves it out.
    /// </summary>
    public async Task<long> InsertProduct(Product product) {
      try {
        var contentValues = GetContentValuesFromProduct(product);
        return await InsertAsync(DbTableName, contentValues);
      }
      catch (Exception exception) {
        return 0;
      }
    }

    /// <summary>
    /// Deletes the row whose ID equals product.Id; any exception, including one from a null
    /// product, yields 0.
    /// </summary>
    public async Task<long> DeleteProduct(Product product) {
      try {
        return await DeleteAsync(DbTableName, "ID=?", new[] {product.Id.ToString()});
      }
      catch (Exception exception) {
        return 0;
      }
    }

    /// <summary>
    /// Deletes every product whose CatID matches; any exception yields 0.
    /// </summary>
    public async Task<long> DeleteProductsByCategoryId(int categoryId) {
      try {
        return await DeleteAsync(DbTableName, "CatID=?", new[] {categoryId.ToString()});
      }
      catch (Exception exception) {
        return 0;
      }
    }
    
    /// <summary>
    /// Passes no where clause and no arguments to DeleteAsync; any exception yields 0.
    /// </summary>
    public async Task<long> DeleteAllProducts() {
      try {
        return await DeleteAsync(DbTableName, null, null);
      }
      catch (Exception exception) {
        return 0;
      }
    }

    /// <summary>
    /// Writes the same fifteen columns as an insert to the row whose ID equals product.Id; any
    /// exception yields 0.
    /// </summary>
    public async Task<long> UpdateProduct(Product product) {
      try {
        var contentValues = GetContentValuesFromProduct(product);
        return await UpdateAsync(DbTableName, contentValues, "ID=?", new[] {product.Id.ToString()});
      }
      catch (Exception exception) {
        return 0;
      }
    }

    public void DecrementProductConsistedByPlu(string productPlu, int decrement) {
      try {
      }
      catch (Exception exception) {
        // ignored
      }
    }

    /// <summary>
    /// Subtracts decrement from the ProdConsisted of one product in a single UPDATE; with decrement
    /// 3 and productId 7 the text ends "ProdConsisted = ProdConsisted - 3 where ID=7". It returns
    /// whatever ExecSqlAsync returns, and unlike the insert, update and delete methods it catches
    /// no exceptions.
    /// </summary>
    public async Task<int> DecrementProductConsistedById(int productId, int decrement) {
      var decrementProdQuery =
        "update settings.tbl_products set ProdConsisted = ProdConsisted - " + decrement + " where ID=" + productId;

      return await ExecSqlAsync(decrementProdQuery);
    }

    /// <summary>
    /// Maps the current row by column name with typed getters. A renamed column, a NULL value or a
    /// type that cannot be read as requested (for example Price not readable as float) throws
    /// inside the try, and the method then returns null instead of a partly filled product.
    /// Single-product callers pass that null on, and list callers drop it.
    /// </summary>
    private Product GetProductFromResult(DbDataReader reader) {
      try {
        var product = new Product {
          Id = reader.GetInt32(reader.GetOrdinal("ID")),
          Plu = reader.GetString(reader.GetOrdinal("PLU")),
          Name = reader.GetString(reader.GetOrdinal("ProdName")),
          ProductConsisted = reader.GetInt32(reader.GetOrdinal("ProdConsisted")),
          CategoryId = reader.GetInt32(reader.GetOrdinal("CatID")),
          Price = reader.GetFloat(reader.GetOrdinal("Price")),
          HappyHourPrice = reader.GetFloat(reader.GetOrdinal("PriceHH")),
          MaxDiscount = reader.GetFloat(reader.GetOrdinal("ProdMaxDiscount")),
          TaxId = reader.GetInt32(reader.GetOrdinal("ProdTaxID")),
          Tax = reader.GetFloat(reader.GetOrdinal("ProdTax")),
          StaticTax = reader.GetBoolean(reader.GetOrdinal("StaticTax")),
          ProductColor = reader.GetString(reader.GetOrdinal("ProdColor")),
          WithSupplement = reader.GetBoolean(reader.GetOrdinal("Supplement")),
          SortId = reader.GetInt32(reader.GetOrdinal("SortID")),
          IsHoldingSet = reader.GetBoolean(reader.GetOrdinal("IsHoldingSet")),
          HasVariablePrice = reader.GetBoolean(reader.GetOrdinal("HasVariablePrice"))
        };

        return product;
      }
      catch (Exception exception) {
        return null;
      }
    }

    /// <summary>
    /// Builds the column/value set for both insert and update from fifteen Product members. ID is
    /// not included, so it is never written, and update uses it only in its where clause.
    /// </summary>
    private static ContentValues GetContentValuesFromProduct(Product product) {
      var contentValues = new ContentValues();
      contentValues.Put("PLU", product.Plu);
      var productName = product.Name;
      contentValues.Put("ProdName", productName);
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

      return contentValues;
    }
  }
}
