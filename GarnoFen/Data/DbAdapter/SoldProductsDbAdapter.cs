/*
 * Reads, writes and clears sold-product rows in the storage.tbl_paymentproducts table of a MySQL
 * database. Each query method opens its own connection from Constants.MySqlConnection and assigns
 * it to the inherited Connection member. It then builds a parameterised statement with
 * RawQueryCommand and maps each result row to a SoldProduct through GetSoldProductFromResult.
 * Writes go the other way: GetContentValuesFromSoldProduct flattens a SoldProduct into
 * column/value pairs for the inherited InsertAsync and UpdateAsync. Query methods return an empty
 * list, or null for a single-row lookup, when nothing matches, while write methods turn any
 * exception into a result of 0.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IxnoNo;

namespace GarnoFen.Data.DbAdapter
{
    public class SoldProductsDbAdapter : BaseDbAdapter
    {
        /// <summary>
        /// Used by most queries and by every write; the constructor and two queries spell the table
        /// name out instead, so a rename must touch those places too.
        /// </summary>
        private const string DbTableName = "storage.tbl_paymentproducts";

        public SoldProductsDbAdapter(string connectionString) : base(connectionString, "storage.tbl_paymentproducts") { }
        
        #region Public methods

        /// <summary>
        /// Read all SoldProducts from database
        /// </summary>
        /// <returns>SoldProductsList; If no Products are in database, returns empty list</returns>
        public async Task<List<SoldProduct>> GetAllSoldProducts()
        {
            var soldProductsList = new List<SoldProduct>();

            // Assigning the inherited Connection member makes it refer to this call's connection,
            // and the using block disposes it when the method leaves, including on the early
            // return below.
            using (Connection = new MySql.Data.MySqlClient.MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                    Connection.Open();

                using (var command = RawQueryCommand($"SELECT * FROM {DbTableName} order by ID", null))
                {
                    var reader = await command.ExecuteReaderAsync();

                    // A null reader ends the call with the empty list; otherwise every row is
                    // mapped in ascending ID order.
                    if (reader == null)
                        return soldProductsList;

                    while (await reader.ReadAsync())
                    {
                        // GetSoldProductFromResult never returns null, so a row that cannot be
                        // mapped, for example one with NULL in a column read without an IsDBNull
                        // check, throws out of this method instead of being skipped.
                        var soldProduct = GetSoldProductFromResult(reader);
                        if (soldProduct != null)
                            soldProductsList.Add(soldProduct);
                    }
                }
            }
            return soldProductsList;
        }

        /// <summary>
        /// Returns the same rows as GetAllSoldProducts, but the table name is written inline, so a
        /// change to DbTableName does not reach this query.
        /// </summary>
        public async Task<List<SoldProduct>> GetAllSoldProductsUnguarded()
        {
            var soldProductsList = new List<SoldProduct>();

            using (Connection = new MySql.Data.MySqlClient.MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                    Connection.Open();

                using (var command = RawQueryCommand($"SELECT * FROM storage.tbl_paymentproducts order by ID", null))
                {
                    var reader = await command.ExecuteReaderAsync();

                    if (reader == null)
                        return soldProductsList;

                    while (await reader.ReadAsync())
                    {
                        var soldProduct = GetSoldProductFromResult(reader);
                        if (soldProduct != null)
                            soldProductsList.Add(soldProduct);
                    }
                }
            }
            return soldProductsList;
        }


        /// <summary>
        /// Read all not processed SoldProducts from database
        /// </summary>
        /// <returns>SoldProductsList; If no Products are in database, returns empty list</returns>
        public async Task<List<SoldProduct>> GetAllNotProcessedSoldProducts()
        {
            var soldProductsList = new List<SoldProduct>();

            using (Connection = new MySql.Data.MySqlClient.MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                    Connection.Open();

                // Keeps only rows with IsProcessed 0 whose productPLU differs from the given
                // literal; with no wildcard in the pattern, NOT LIKE acts as a plain inequality
                // under the column's collation.
                using (var command = RawQueryCommand($"SELECT * FROM storage.tbl_paymentproducts WHERE IsProcessed = 0 AND productPLU NOT LIKE 'Input//Output' ORDER BY ID", null))
                {
                    var reader = await command.ExecuteReaderAsync();

                    if (reader == null)
                        return soldProductsList;

                    while (await reader.ReadAsync())
                    {
                        var soldProduct = GetSoldProductFromResult(reader);
                        try
                        {
                            if (soldProduct != null)
                                soldProductsList.Add(soldProduct);
                        }
                        catch (Exception e)
                        {
                        }
                    }
                }
            }
            return soldProductsList;
        }

        public async Task<List<SoldProduct>> GetAllNotReceivedSoldProducts()
        {
            var soldProductsList = new List<SoldProduct>();

            using (Connection = new MySql.Data.MySqlClient.MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                    Connection.Open();

                // The flag is bound as "0", selecting exactly the rows that
                // GetSoldProductFromResult maps to ServerReadSuccessful = false, in ID order.
                using (var command =
                    RawQueryCommand($"SELECT * FROM  {DbTableName}  where ServerReadSuccesfull=? order by ID", new[] { "0" }))
                {
                    var reader = await command.ExecuteReaderAsync();

                    if (reader == null)
                        return soldProductsList;

                    while (await reader.ReadAsync())
                    {
                        var soldProduct = GetSoldProductFromResult(reader);
                        if (soldProduct != null)
                            soldProductsList.Add(soldProduct);
                    }
                }
            }

            return soldProductsList;
        }


        public async Task<List<SoldProduct>> GetSoldProductsByPayOrderNumber(int payOrderNumber)
        {
            var soldProductsList = new List<SoldProduct>();

            using (Connection = new MySql.Data.MySqlClient.MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                    Connection.Open();

                // Filters on the PayOrderNumber column, which the mapper does not read; the int is
                // bound as text, e.g. 42 becomes "42", and with no ORDER BY the row order is
                // whatever the server returns.
                using (var command = RawQueryCommand($"SELECT * FROM  {DbTableName}  where PayOrderNumber=? ",
                    new[] { payOrderNumber + "" }))
                {
                    var reader = await command.ExecuteReaderAsync();

                    if (reader == null)
                        return soldProductsList;

                    while (await reader.ReadAsync())
                    {
                        var soldProduct = GetSoldProductFromResult(reader);
                        if (soldProduct != null)
                            soldProductsList.Add(soldProduct);
                    }
                }
            }

            return soldProductsList;
        }

        public async Task<List<SoldProduct>> GetSoldProductsByPaymentOrderNumber(string paymentOrdersNumber)
        {
            var soldProductsList = new List<SoldProduct>();

            using (Connection = new MySql.Data.MySqlClient.MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                    Connection.Open();

                // A null argument is bound as an empty string, so it matches rows whose
                // PaymentOrdersNumber is empty, not rows where it is NULL.
                using (var command = RawQueryCommand($"SELECT * FROM {DbTableName} where PaymentOrdersNumber=? ",
                    new[] {paymentOrdersNumber ?? ""}))
                {
                    var reader = await command.ExecuteReaderAsync();

                    if (reader == null)
                        return soldProductsList;

                    while (await reader.ReadAsync())
                    {
                        var soldProduct = GetSoldProductFromResult(reader);
                        if (soldProduct != null)
                            soldProductsList.Add(soldProduct);
                    }
                }
            }

            return soldProductsList;
        }

        public async Task<SoldProduct> GetSoldProductById(int id)
        {
            using (Connection = new MySql.Data.MySqlClient.MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                    Connection.Open();

                using (var command = RawQueryCommand($"SELECT * FROM {DbTableName} WHERE id = ?", new[] { id + "" }))
                {
                    var reader = await command.ExecuteReaderAsync();

                    // Only the first returned row is mapped; a null reader or no row gives null.
                    if (reader == null || !await reader.ReadAsync())
                        return null;
      
                    return GetSoldProductFromResult(reader);
                }
            }
        }

        public async Task<List<SoldProduct>> GetSoldProductsByBonNumber(string bonNumber)
        {
            var soldProductsList = new List<SoldProduct>();

            using (Connection = new MySql.Data.MySqlClient.MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                    Connection.Open();

                // As with the payment order lookup, a null receipt number becomes "" and so
                // matches empty values only.
                using (var command = RawQueryCommand($"SELECT * FROM {DbTableName} where BonNumber=? ",
                    new[] { bonNumber ?? "" }))
                {
                    var reader = await command.ExecuteReaderAsync();

                    if (reader == null)
                        return soldProductsList;

                    while (await reader.ReadAsync())
                    {
                        var soldProduct = GetSoldProductFromResult(reader);
                        if (soldProduct != null)
                            soldProductsList.Add(soldProduct);
                    }
                }
            }

            return soldProductsList;
        }

        public async Task<List<SoldProduct>> GetSoldProductsBetweenBonNumber(string startBonNumber, string endBonNumber)
        {
            var soldProductsList = new List<SoldProduct>();

            using (Connection = new MySql.Data.MySqlClient.MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                    Connection.Open();

                // BETWEEN includes both bounds, so bounds "100" and "105" return rows for 100 and
                // 105 as well as those between; null bounds become "".
                using (var command = RawQueryCommand($"SELECT * FROM {DbTableName} where BonNumber BETWEEN ? AND ? ",
                    new[] { startBonNumber ?? "", endBonNumber ?? "" }))
                {
                    var reader = await command.ExecuteReaderAsync();

                    if (reader == null)
                        return soldProductsList;

                    while (await reader.ReadAsync())
                    {
                        var soldProduct = GetSoldProductFromResult(reader);
                        if (soldProduct != null)
                            soldProductsList.Add(soldProduct);
                    }
                }
            }

            return soldProductsList;
        }

        public async Task<List<SoldProduct>> GetAllSoldProductsFromDate(long startDate)
        {
            var soldProductsList = new List<SoldProduct>();

            using (Connection = new MySql.Data.MySqlClient.MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                    Connection.Open();

                // The comparison is strict, so with startDate 1000 a row whose dateb is exactly
                // 1000 is left out.
                using (var command = RawQueryCommand($"SELECT * FROM {DbTableName} where dateb > ? order by ID",
                    new[] { startDate + "" }))
                {
                    var reader = await command.ExecuteReaderAsync();

                    if (reader == null)
                        return soldProductsList;

                    while (await reader.ReadAsync())
                    {
                        var soldProduct = GetSoldProductFromResult(reader);
                        if (soldProduct != null)
                            soldProductsList.Add(soldProduct);
                    }
                }
            }

            return soldProductsList;
        }

        public async Task<List<SoldProduct>> GetAllSoldProductsFromDates(long startDate, long endDate)
        {
            var soldProductsList = new List<SoldProduct>();

            using (Connection = new MySql.Data.MySqlClient.MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                    Connection.Open();

                // Both ends are exclusive: with 1000 and 2000 only rows strictly between are
                // returned, and a startDate at or above endDate returns none.
                using (var command = RawQueryCommand($"SELECT * FROM {DbTableName} where dateb > ? AND dateb < ? order by ID",
                    new[] { startDate + "", endDate + "" }))
                {
                    var reader = await command.ExecuteReaderAsync();

                    if (reader == null)
                        return soldProductsList;

                    while (await reader.ReadAsync())
                    {
                        var soldProduct = GetSoldProductFromResult(reader);
                        if (soldProduct != null)
                            soldProductsList.Add(soldProduct);
                    }
                }
            }

            return soldProductsList;
        }

        /// <summary>
        /// Any exception while mapping or inserting, including a null soldProduct dereferenced in
        /// GetContentValuesFromSoldProduct, returns 0, so 0 covers both failure and a 0 from
        /// InsertAsync.
        /// </summary>
        public async Task<long> InsertAsyncSoldProduct(SoldProduct soldProduct)
        {
            try
            {
                var contentValues = GetContentValuesFromSoldProduct(soldProduct);
                var result = await InsertAsync(DbTableName, contentValues);
                return result;
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        public async Task<long> UpdateAsyncSoldProduct(SoldProduct soldProduct)
        {
            try
            {
                var contentValues = GetContentValuesFromSoldProduct(soldProduct);
                // The row is chosen by soldProduct.Id, which is bound separately because the
                // column/value pairs never contain ID.
                var result = await UpdateAsync(DbTableName, contentValues, "ID=?", new[] { soldProduct.Id + "" });
                return result;
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        public async Task<long> DeleteAsyncAllSoldProducts()
        {
            try
            {
                // Null where-clause and arguments are passed to DeleteAsync for the whole table;
                // its result is returned, or 0 if anything throws.
                return await DeleteAsync(DbTableName, null, null);
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Read SoldProduct from Results when executing queries
        /// </summary>
        /// <param name="reader">Results which should parsed in Object Model</param>
        /// <returns>SoldProduct object</returns>
        private SoldProduct GetSoldProductFromResult(System.Data.Common.DbDataReader reader)
        {
            // Columns are found by name with GetOrdinal, so column order does not matter, but
            // every name must exist. The three flags are read as strings, and any value other than
            // "0", such as "1", becomes true. A NULL in any column read here makes the typed
            // getter throw.
            var soldProduct = new SoldProduct
            {
                Id = reader.GetInt32(reader.GetOrdinal("ID")),
                PaymentOrderNumber = reader.GetString(reader.GetOrdinal("PaymentOrdersNumber")),
                ReceiptNumber = reader.GetString(reader.GetOrdinal("BonNumber")),
                Plu = reader.GetString(reader.GetOrdinal("productPLU")),
                UserId = reader.GetInt32(reader.GetOrdinal("USERID")),
                UserName = reader.GetString(reader.GetOrdinal("USERNAME")),

                Name = reader.GetString(reader.GetOrdinal("PRODUCTNAME")),
                Price = reader.GetFloat(reader.GetOrdinal("PRODUCTPRICE")),
                TaxId = reader.GetInt32(reader.GetOrdinal("PRODUCTTAXID")),
                Tax = reader.GetFloat(reader.GetOrdinal("PRODUCTTAX")),
                StaticTax = !reader.GetString(reader.GetOrdinal("StaticTax")).Equals("0"),
                Count = reader.GetInt32(reader.GetOrdinal("PRODUCTCOUNT")),
                Date = reader.GetInt64(reader.GetOrdinal("DATEB")),
                Reversal = !reader.GetString(reader.GetOrdinal("Storno")).Equals("0"),
                CategoryId = reader.GetInt32(reader.GetOrdinal("PRODUCTCATEGORIEID")),
                CategoryName = reader.GetString(reader.GetOrdinal("PRODUCTCATEGORIENAME")),
                Mode = reader.GetInt32(reader.GetOrdinal("Mode")),
                CustomerDiscount = reader.GetFloat(reader.GetOrdinal("CustomerDiscount")),
                Additions = reader.GetString(reader.GetOrdinal("PRODUCTADDITIONS")),
                SupplementName = reader.GetString(reader.GetOrdinal("PRODUCTSUPPLEMENTNAME")),
                DeviceId = reader.GetString(reader.GetOrdinal("DeviceID")),
                ServerReadSuccessful = !reader.GetString(reader.GetOrdinal("ServerReadSuccesfull")).Equals("0")
            };


            // orderIdName is the only column checked for NULL before reading; when NULL,
            // OrderIdName keeps its default.
            if (!reader.IsDBNull(reader.GetOrdinal("orderIdName")))
                soldProduct.OrderIdName = reader.GetString(reader.GetOrdinal("orderIdName"));

            // Both values are reset together: if IsProcessed reads as 1 but ProcessedTime is NULL
            // or missing, both end up 0.
            try
            {
                soldProduct.IsProcessed = reader.GetInt32(reader.GetOrdinal("IsProcessed"));
                soldProduct.ProcessedTime = reader.GetInt64(reader.GetOrdinal("ProcessedTime"));
            }
            catch (Exception e)
            {
                soldProduct.IsProcessed = 0;
                soldProduct.ProcessedTime = 0;
            }

            return soldProduct;
        }

        /// <summary>
        /// Builds the pairs for insert and update without ID, so the database assigns the key on
        /// insert. productID is written here but not read back by GetSoldProductFromResult.
        /// </summary>
        public static ContentValues GetContentValuesFromSoldProduct(SoldProduct soldProduct)
        {
            ContentValues contentValues = new ContentValues();
            contentValues.Put("PaymentOrdersNumber", soldProduct.PaymentOrderNumber);
            contentValues.Put("BonNumber", soldProduct.ReceiptNumber);
            contentValues.Put("productPLU", soldProduct.Plu);
            contentValues.Put("userId", soldProduct.UserId);
            var userName = soldProduct.UserName;
            contentValues.Put("userName", userName);
            var productName = soldProduct.Name;
            contentValues.Put("productName", productName);
            // The stored price includes the additions: Price 4.50 with AdditionsPrice 1.00 stores
            // 5.50, and reading the row back yields Price 5.50.
            contentValues.Put("productPrice", soldProduct.Price + soldProduct.AdditionsPrice);
            contentValues.Put("productTaxID", soldProduct.TaxId);
            contentValues.Put("productTax", soldProduct.Tax);
            contentValues.Put("productcount", soldProduct.Count);
            contentValues.Put("productID", soldProduct.ProductId);
            var dateb = soldProduct.Date;
            contentValues.Put("dateb", dateb);
            // The flags are stored as bool values, while the reader treats any stored value except
            // "0" as true.
            contentValues.Put("Storno", soldProduct.Reversal);
            contentValues.Put("productCategorieId", soldProduct.CategoryId);
            contentValues.Put("productCategorieName", soldProduct.CategoryName);
            contentValues.Put("Mode", soldProduct.Mode);
            contentValues.Put("CustomerDiscount", soldProduct.CustomerDiscount);
            var productAdditions = soldProduct.Additions;
            contentValues.Put("productAdditions", productAdditions);
            var productSupplementName = soldProduct.SupplementName;
            contentValues.Put("productSupplementName", productSupplementName);
            contentValues.Put("DeviceID", soldProduct.DeviceId);
            contentValues.Put("ServerReadSuccesfull", soldProduct.ServerReadSuccessful);
            contentValues.Put("staticTax", soldProduct.StaticTax);
            contentValues.Put("orderIdName", soldProduct.OrderIdName);
            try
            {
                contentValues.Put("IsProcessed", soldProduct.IsProcessed);
                contentValues.Put("ProcessedTime", soldProduct.ProcessedTime);
            }
            catch (Exception e)
            {
            }

            return contentValues;
        }
        #endregion
    }



}
