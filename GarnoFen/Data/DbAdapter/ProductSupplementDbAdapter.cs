/*
 * Reads and writes supplement rows in settings.tbl_supplements and maps them to ProductSupplement
 * objects. Each query replaces the inherited Connection with a new MySqlConnection from
 * Constants.MySqlConnection, runs a ?-parameterised command, and disposes both when done.
 * Single-row lookups return null when nothing is found and list lookups return an empty list,
 * while insert, update and delete turn any exception into 0. Rows are read through the base
 * GetIntValueByName, GetStringValueByName and GetBooleanValueByName helpers, not through typed
 * reader getters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Threading.Tasks;
using IxnoNo;
using MySql.Data.MySqlClient;

namespace GarnoFen.Data.DbAdapter {
  public class ProductSupplementDbAdapter : BaseDbAdapter {
    /// <summary>
    /// Used by the base constructor and the write helpers; the SELECT strings name the same table
    /// separately.
    /// </summary>
    private const string DbTableName = @"settings.tbl_supplements";

    public ProductSupplementDbAdapter(string connectionString) : base(connectionString, DbTableName) { }

    /// <summary>
    /// Returns the supplement with the highest ID, or null when the table has no rows.
    /// </summary>
    public async Task<ProductSupplement> GetLastCreated() {
      const string productSupplementByIdQuery = @"SELECT * FROM settings.tbl_supplements ORDER BY ID DESC LIMIT 0, 1";
      using (Connection = new MySqlConnection(Constants.MySqlConnection)) {
        if (Connection.State == ConnectionState.Closed) {
          Connection.Open();
        }

        using (var command = RawQueryCommand(productSupplementByIdQuery, null)) {
          var resultSetCursor = await command.ExecuteReaderAsync();
          if (resultSetCursor == null || !await resultSetCursor.ReadAsync()) {
            return null;
          }

          return GetProductSupplementFromResult(resultSetCursor);
        }
      }
    }

    /// <summary>
    /// Looks up one supplement by ID, sent as its decimal string for the ? marker; returns null
    /// when no row matches.
    /// </summary>
    public async Task<ProductSupplement> GetProductSupplementById(int productSupplementId) {
      const string productSupplementByIdQuery = @"SELECT * FROM settings.tbl_supplements where ID=?";
      using (Connection = new MySqlConnection(Constants.MySqlConnection)) {
        if (Connection.State == ConnectionState.Closed) {
          Connection.Open();
        }
        
        using (var command = RawQueryCommand(productSupplementByIdQuery, new[] {productSupplementId.ToString()})) {
          var resultSetCursor = await command.ExecuteReaderAsync();
          if (resultSetCursor == null || !await resultSetCursor.ReadAsync()) {
            return null;
          }

          return GetProductSupplementFromResult(resultSetCursor);
        }
      }
    }
    
    /// <summary>
    /// Returns only supplements whose Consisted column is 1 and whose Mode equals the given id. The
    /// query has no ORDER BY, so rows come back in whatever order the database returns them.
    /// </summary>
    public async Task<List<ProductSupplement>> GetAllProductSupplementsByModeId(int productSupplementModeId) {
      // The three literals join to "... where Consisted=1  and  Mode=?"; SQL ignores the doubled
      // spaces.
      const string productSuppSupplementByModeIdQuery = @"SELECT * FROM settings.tbl_supplements where Consisted=1 " +
                                                         @" and " +
                                                         @" Mode=?";
      var productSupplementList = new List<ProductSupplement>();
      using (Connection = new MySqlConnection(Constants.MySqlConnection)) {
        if (Connection.State == ConnectionState.Closed) {
          Connection.Open();
        }
        
        using (var command = RawQueryCommand(productSuppSupplementByModeIdQuery, new[] {productSupplementModeId.ToString()})) {
          var resultSetCursor = await command.ExecuteReaderAsync();
          if (resultSetCursor == null) {
            return productSupplementList;
          }
          while (await resultSetCursor.ReadAsync()) {
            var productSupplementFromResult = GetProductSupplementFromResult(resultSetCursor);
            if (productSupplementFromResult != null) {
              productSupplementList.Add(productSupplementFromResult);
            }
          }
        }
      }

      return productSupplementList;
    }

    /// <summary>
    /// A null name is sent as the empty string. When several rows share the name, only the first
    /// one returned is mapped.
    /// </summary>
    public async Task<ProductSupplement> GetProductSupplementByName(string productSupplementName) {
      const string productSupplementByNameQuery = @"SELECT * FROM settings.tbl_supplements where SupplementName=?";
      using (Connection = new MySqlConnection(Constants.MySqlConnection)) {
        if (Connection.State == ConnectionState.Closed) {
          Connection.Open();
        }
        
        using (var command = RawQueryCommand(productSupplementByNameQuery, new[] {productSupplementName ?? ""})) {
          var resultSetCursor = await command.ExecuteReaderAsync();
          if (resultSetCursor == null || !await resultSetCursor.ReadAsync()) {
            return null;
          }

          return GetProductSupplementFromResult(resultSetCursor);
        }
      }
    }

    /// <summary>
    /// Returns every supplement ordered by SortID, including those whose Consisted is 0, unlike
    /// GetAllProductSupplementsByModeId.
    /// </summary>
    public async Task<List<ProductSupplement>> GetAllProductSupplements() {
      const string productSupplementAllQuery = @"SELECT * FROM settings.tbl_supplements order by SortID asc";
      var productSupplementList = new List<ProductSupplement>();
      using (Connection = new MySqlConnection(Constants.MySqlConnection)) {
        if (Connection.State == ConnectionState.Closed) {
          Connection.Open();
        }
        
        using (var command = RawQueryCommand(productSupplementAllQuery, null)) {
          var resultSetCursor = await command.ExecuteReaderAsync();
          if (resultSetCursor == null) {
            return productSupplementList;
          }
          while (await resultSetCursor.ReadAsync()) {
            var productSupplementFromResult = GetProductSupplementFromResult(resultSetCursor);
            if (productSupplementFromResult != null) {
              productSupplementList.Add(productSupplementFromResult);
            }
          }
        }
      }

      return productSupplementList;
    }

    /// <summary>
    /// Returns the base InsertAsync result; any exception yields 0.
    /// </summary>
    public async Task<long> InsertAsyncProductSupplement(ProductSupplement productSupplement) {
      try {
        var contentValues = GetContentValuesFromProductSupplement(productSupplement);
        return await InsertAsync(DbTableName, contentValues);
      }
      catch (Exception exception) {
        return 0;
      }
    }

    /// <summary>
    /// Writes the six mapped columns to the row whose ID equals productSupplement.Id, which is
    /// turned into text by concatenation with an empty string; any exception yields 0.
    /// </summary>
    public async Task<long> UpdateAsyncProductSupplement(ProductSupplement productSupplement) {
      try {
        var contentValues = GetContentValuesFromProductSupplement(productSupplement);
        return await UpdateAsync(DbTableName, contentValues, "ID=?", new[] {productSupplement.Id + ""});
      }
      catch (Exception exception) {
        return 0;
      }
    }

    /// <summary>
    /// Deletes the row whose ID matches; any exception yields 0.
    /// </summary>
    public async Task<long> DeleteAsyncProductSupplement(ProductSupplement productSupplement) {
      try {
        return await DeleteAsync(DbTableName, "ID=?", new[] {productSupplement.Id + ""});
      }
      catch (Exception exception) {
        return 0;
      }
    }

    /// <summary>
    /// Calls DeleteAsync with no where clause and no arguments; any exception yields 0.
    /// </summary>
    public async Task<long> DeleteAsyncAllProductSupplements() {
      try {
        return await DeleteAsync(DbTableName, null, null);
      }
      catch (Exception exception) {
        return 0;
      }
    }

    /// <summary>
    /// Builds a supplement from the current row by column name. Unlike the product mapper there is
    /// no try/catch, so any exception the helpers throw reaches the caller of the query method.
    /// </summary>
    private ProductSupplement GetProductSupplementFromResult(DbDataReader reader) {
      return new ProductSupplement {
        Id = GetIntValueByName(reader, "ID"),
        Name = GetStringValueByName(reader, "SupplementName"),
        Color = GetStringValueByName(reader, "SupplementColor"),
        SortId = GetIntValueByName(reader, "SortID"),
        Consisted = GetBooleanValueByName(reader, "Consisted"),
        ModeId = GetIntValueByName(reader, "Mode"),
        CategoryId = GetIntValueByName(reader, "CategorieID"),
        ProductId = GetIntValueByName(reader, "ProductID")
      };
    }

    /// <summary>
    /// Writes six columns. ID and ProductID, both read by GetProductSupplementFromResult, are not
    /// among them, so insert and update never set them.
    /// </summary>
    private static ContentValues GetContentValuesFromProductSupplement(ProductSupplement productSupplement) {
      var contentValues = new ContentValues();
      contentValues.Put("SupplementName", productSupplement.Name);
      contentValues.Put("SupplementColor", productSupplement.Color);
      contentValues.Put("SortID", productSupplement.SortId);
      contentValues.Put("Consisted", productSupplement.Consisted);
      contentValues.Put("CategorieID", productSupplement.CategoryId);
      contentValues.Put("Mode", productSupplement.ModeId);
  
      return contentValues;
    }
  }
}
