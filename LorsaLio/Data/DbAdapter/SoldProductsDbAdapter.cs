/*
 * Reads and writes sold-product rows in the storage.tbl_paymentproducts MySQL table, turning each
 * row into a SoldProduct and each SoldProduct back into column values. Every query method follows
 * the same path. It opens a fresh MySqlConnection from Constants.MySqlConnection and stores it in
 * the inherited Connection member. It then builds a command through RawQueryCommand, with '?'
 * placeholders filled from a string array, and maps each row with GetSoldProductFromResult. The
 * write methods convert a SoldProduct with GetContentValuesFromSoldProduct and pass the values to
 * the base InsertAsync or UpdateAsync, or call DeleteAsync with the table name alone. Because
 * every call reassigns Connection, concurrent calls on one instance all write that same member.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading.Tasks;
using IxnoNo;
using MySql.Data.MySqlClient;

namespace LorsaLio.Data.DbAdapter
{
    /// <summary>
    /// RawQueryCommand, InsertAsync, UpdateAsync, DeleteAsync and Connection are used here
    /// unqualified and come from BaseDbAdapter; the constructor only forwards its arguments there.
    /// </summary>
    public class SoldProductsDbAdapter : BaseDbAdapter
    {
        /// <summary>
        /// Used for inserts, updates and deletes; the SELECT strings below spell out the same table
        /// literally, so renaming the table means changing both.
        /// </summary>
        private const string DbTableName = "storage.tbl_paymentproducts";

        /// <summary>
        /// connectionString is handed only to the base constructor; the query methods in this class
        /// build their connections from Constants.MySqlConnection instead.
        /// </summary>
        public SoldProductsDbAdapter(string connectionString) : base(connectionString, DbTableName)
        {
        }

        /// <summary>
        /// Any exception is written to the console, and the list built so far is returned. A
        /// failure part-way through the rows therefore yields a partial or empty list rather than
        /// an error.
        /// </summary>
        public async Task<List<SoldProduct>> GetAllSoldProducts()
        {
            var soldProductsList = new List<SoldProduct>();
            try
            {
                // The using block disposes the connection when the method leaves, including
                // through the early return below.
                using (Connection = new MySqlConnection(Constants.MySqlConnection))
                {
                    // A newly constructed connection starts closed, so this always opens it; Open
                    // is the synchronous call even though the method is async.
                    if (Connection.State == System.Data.ConnectionState.Closed)
                    {
                        Connection.Open();
                    }

                    using (var command = RawQueryCommand("SELECT * FROM storage.tbl_paymentproducts order by ID")
                    )
                    {

                        var reader = await command.ExecuteReaderAsync();
                        if (reader == null)
                        {
                            return soldProductsList;
                        }

                        // An empty table does not give a null reader; ReadAsync simply returns
                        // false on its first call and the empty list is returned.
                        while (await reader.ReadAsync())
                        {
                            var soldProduct = GetSoldProductFromResult(reader);
                            if (soldProduct != null)
                            {
                                soldProductsList.Add(soldProduct);
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception.ToString());
            }

            return soldProductsList;
        }

        /// <summary>
        /// Runs the same query and mapping as GetAllSoldProducts but has no try/catch, so
        /// connection, query and mapping exceptions all reach the caller.
        /// </summary>
        public async Task<List<SoldProduct>> GetAllSoldProductsUnguarded()
        {
            var soldProductsList = new List<SoldProduct>();

            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }

                using (var command = RawQueryCommand("SELECT * FROM storage.tbl_paymentproducts order by ID"))
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null)
                    {
                        return soldProductsList;
                    }

                    while (await reader.ReadAsync())
                    {
                        var soldProduct = GetSoldProductFromResult(reader);
                        if (soldProduct != null)
                        {
                            soldProductsList.Add(soldProduct);
                        }
                    }
                }
            }

            return soldProductsList;
        }

        /// <summary>
        /// Unprocessed means IsProcessed = 0. The pattern 'Input//Output' contains no % or _
        /// wildcards, so NOT LIKE here excludes only rows whose productPLU equals that text under
        /// the column's collation.
        /// </summary>
        public async Task<List<SoldProduct>> GetAllNotProcessedSoldProducts()
        {
            var soldProductsList = new List<SoldProduct>();

            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }

                using (var command =
                    RawQueryCommand(
                        "SELECT * FROM storage.tbl_paymentproducts WHERE IsProcessed = 0 AND productPLU NOT LIKE 'Input//Output' ORDER BY ID")
                )
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null)
                    {
                        return soldProductsList;
                    }

                    while (await reader.ReadAsync())
                    {
                        // The mapping call sits before the try, so an exception while reading a
                        // row's columns still ends the whole call.
                        var soldProduct = GetSoldProductFromResult(reader);
                        try
                        {
                            if (soldProduct != null)
                            {
                                soldProductsList.Add(soldProduct);
                            }
                        }
                        catch (Exception e)
                        {
                        }
                    }
                }
            }

            return soldProductsList;
        }

        public async Task<List<SoldProduct>> TakeNotProcessedSoldProducts(int limit)
        {
            // limit is an int, so formatting it into the text adds only digits and possibly a
            // minus sign. For example, limit 50 gives '... ORDER BY ID LIMIT 50', which returns
            // the 50 lowest-ID unprocessed rows.
            var query = "SELECT * FROM storage.tbl_paymentproducts WHERE IsProcessed = 0 AND productPLU NOT LIKE 'Input//Output' ORDER BY ID LIMIT " + limit;

            var soldProductsList = new List<SoldProduct>();

            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }

                using (var command =
                    RawQueryCommand(query)
                )
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null)
                    {
                        return soldProductsList;
                    }

                    while (await reader.ReadAsync())
                    {
                        var soldProduct = GetSoldProductFromResult(reader);
                        try
                        {
                            if (soldProduct != null)
                            {
                                soldProductsList.Add(soldProduct);
                            }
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

            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }

                // "0" is bound as the parameter value, so this returns the rows that
                // GetSoldProductFromResult maps to ServerReadSuccessful = false.
                using (var command =
                    RawQueryCommand(
                        "SELECT * FROM  storage.tbl_paymentproducts  where ServerReadSuccesfull=? order by ID",
                        new[] {"0"})
                )
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null)
                    {
                        return soldProductsList;
                    }

                    while (await reader.ReadAsync())
                    {
                        var soldProduct = GetSoldProductFromResult(reader);
                        if (soldProduct != null)
                        {
                            soldProductsList.Add(soldProduct);
                        }
                    }
                }
            }

            return soldProductsList;
        }

        public async Task<List<SoldProduct>> GetSalesProductsByCategoryId(int categoryId)
        {
            var soldProductsList = new List<SoldProduct>();

            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }

                // There is no ORDER BY, so rows come back in whatever order MySQL returns them.
                using (var command =
                    RawQueryCommand("SELECT * FROM  storage.tbl_paymentproducts  where productCategorieId=? ",
                        new string[] {categoryId.ToString()})
                )
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null)
                    {
                        return soldProductsList;
                    }

                    while (await reader.ReadAsync())
                    {
                        var soldProduct = GetSoldProductFromResult(reader);
                        if (soldProduct != null)
                        {
                            soldProductsList.Add(soldProduct);
                        }
                    }
                }
            }

            return soldProductsList;
        }

        /// <summary>
        /// Filters on the PayOrderNumber column, which is a different column from the
        /// PaymentOrdersNumber used by GetSoldProductsByPaymentOrderNumber and by the row mapping.
        /// </summary>
        public async Task<List<SoldProduct>> GetSoldProductsByPayOrderNumber(int payOrderNumber)
        {
            var soldProductsList = new List<SoldProduct>();

            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }

                using (var command =
                    RawQueryCommand("SELECT * FROM  storage.tbl_paymentproducts  where PayOrderNumber=? ",
                        new[] {payOrderNumber.ToString()})
                )
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null)
                    {
                        return soldProductsList;
                    }

                    while (await reader.ReadAsync())
                    {
                        var soldProduct = GetSoldProductFromResult(reader);
                        if (soldProduct != null)
                        {
                            soldProductsList.Add(soldProduct);
                        }
                    }
                }
            }

            return soldProductsList;
        }

        public async Task<List<SoldProduct>> GetSoldProductsByPaymentOrderNumber(string paymentOrdersNumber)
        {
            var soldProductsList = new List<SoldProduct>();

            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }

                using (var command =
                    RawQueryCommand("SELECT * FROM storage.tbl_paymentproducts where PaymentOrdersNumber=? ",
                        new[] {paymentOrdersNumber ?? ""})
                )
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null)
                    {
                        return soldProductsList;
                    }

                    while (await reader.ReadAsync())
                    {
                        var soldProduct = GetSoldProductFromResult(reader);
                        if (soldProduct != null)
                        {
                            soldProductsList.Add(soldProduct);
                        }
                    }
                }
            }

            return soldProductsList;
        }

        /// <summary>
        /// Returns null when no row has this ID; otherwise only the first row read is mapped.
        /// </summary>
        public async Task<SoldProduct> GetSoldProductById(int id)
        {
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }

                using (var command =
                    RawQueryCommand("SELECT * FROM storage.tbl_paymentproducts WHERE id = ?",
                        new[] {id.ToString()})
                )
                {
                    var reader = await command.ExecuteReaderAsync();

                    if (reader == null || !await reader.ReadAsync())
                    {
                        return null;
                    }

                    return GetSoldProductFromResult(reader);
                }
            }
        }

        public async Task<List<SoldProduct>> GetSoldProductsByBonNumber(string bonNumber)
        {
            var soldProductsList = new List<SoldProduct>();

            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }

                using (var command =
                    RawQueryCommand("SELECT * FROM storage.tbl_paymentproducts where BonNumber=? ",
                        new[] {bonNumber ?? ""})
                )
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null)
                    {
                        return soldProductsList;
                    }

                    while (await reader.ReadAsync())
                    {
                        var soldProduct = GetSoldProductFromResult(reader);
                        if (soldProduct != null)
                        {
                            soldProductsList.Add(soldProduct);
                        }
                    }
                }
            }

            return soldProductsList;
        }

        public async Task<List<SoldProduct>> GetSoldProductsBetweenBonNumber(string startBonNumber,
            string endBonNumber)
        {
            var soldProductsList = new List<SoldProduct>();

            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }

                using (var command =
                    RawQueryCommand(
                        "SELECT * FROM storage.tbl_paymentproducts where BonNumber BETWEEN ? AND ? ORDER by bonNumber ",
                        new[] {startBonNumber ?? "", endBonNumber ?? ""})
                )
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null)
                    {
                        return soldProductsList;
                    }

                    while (await reader.ReadAsync())
                    {
                        var soldProduct = GetSoldProductFromResult(reader);
                        if (soldProduct != null)
                        {
                            soldProductsList.Add(soldProduct);
                        }
                    }
                }
            }

            return soldProductsList;
        }

        public async Task<List<SoldProduct>> GetAllSoldProductsFromDate(long startDate)
        {
            var soldProductsList = new List<SoldProduct>();

            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }

                using (var command =
                    RawQueryCommand(
                        "SELECT * FROM storage.tbl_paymentproducts where dateb > ? order by ID",
                        new[] {startDate.ToString()})
                )
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null)
                    {
                        return soldProductsList;
                    }

                    while (await reader.ReadAsync())
                    {
                        var soldProduct = GetSoldProductFromResult(reader);
                        if (soldProduct != null)
                        {
                            soldProductsList.Add(soldProduct);
                        }
                    }
                }
            }

            return soldProductsList;
        }

        public async Task<List<SoldProduct>> GetAllSoldProductsFromDates(long startDate, long endDate)
        {
            var soldProductsList = new List<SoldProduct>();

            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }

                using (var command =
                    RawQueryCommand(
                        "SELECT * FROM storage.tbl_paymentproducts where dateb > ? AND dateb < ? order by ID",
                        new[] {startDate.ToString(), endDate.ToString()})
                )
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null)
                    {
                        return soldProductsList;
                    }

                    while (await reader.ReadAsync())
                    {
                        var soldProduct = GetSoldProductFromResult(reader);
                        if (soldProduct != null)
                        {
                            soldProductsList.Add(soldProduct);
                        }
                    }
                }
            }

            return soldProductsList;
        }

        /// <summary>
        /// Any exception, including one raised while building the values, becomes a return value of
        /// 0, so the caller gets no error detail.
        /// </summary>
        public async Task<long> InsertAsyncSoldProduct(SoldProduct soldProduct)
        {
            try
            {
                var contentValues = GetContentValuesFromSoldProduct(soldProduct);
                return await InsertAsync(DbTableName, contentValues);
            }
            catch (Exception exception)
            {
                return 0;
            }
        }

        public async Task<long> UpdateAsyncSoldProduct(SoldProduct soldProduct)
        {
            try
            {
                var contentValues = GetContentValuesFromSoldProduct(soldProduct);
                // The row is matched by soldProduct.Id. Id is not among the written values, so the
                // row keeps its key while every other mapped column is overwritten.
                return await UpdateAsync(DbTableName, contentValues, "ID=?", new[] {soldProduct.Id.ToString()});
            }
            catch (Exception exception)
            {
                return 0;
            }
        }

        public async Task<long> DeleteAsyncAllSoldProducts()
        {
            try
            {
                // Only the table name is passed, with no condition to narrow which rows
                // DeleteAsync touches.
                return await DeleteAsync(DbTableName);
            }
            catch (Exception exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Looks up each column by name, so the column order of SELECT * does not matter, but every
        /// named column must exist. Only orderIdName is checked for DBNull; a NULL in any other
        /// mapped column makes its typed getter throw. The method either returns an object or
        /// throws, never null.
        /// </summary>
        private SoldProduct GetSoldProductFromResult(DbDataReader reader)
        {
            // StaticTax, Storno and ServerReadSuccesfull are read as strings, and any value other
            // than "0" becomes true, so "1" and "2" both map to true.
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
                ServerReadSuccessful = !reader.GetString(reader.GetOrdinal("ServerReadSuccesfull")).Equals("0"),
                ProductId = reader.GetInt32(reader.GetOrdinal("ProductId"))
            };
            // When orderIdName is NULL, OrderIdName is left with whatever value SoldProduct gives
            // it on construction.
            if (!reader.IsDBNull(reader.GetOrdinal("orderIdName")))
            {
                soldProduct.OrderIdName = reader.GetString(reader.GetOrdinal("orderIdName"));
            }

            // If reading either IsProcessed or ProcessedTime throws, for example because a column
            // is missing, both are set to 0. This holds even when IsProcessed had already been
            // read successfully.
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
        /// Public and static, so it needs no adapter instance. It alone decides which columns
        /// InsertAsyncSoldProduct and UpdateAsyncSoldProduct write.
        /// </summary>
        public static ContentValues GetContentValuesFromSoldProduct(SoldProduct soldProduct)
        {
            var contentValues = new ContentValues();
            // ID is never put. The key is left to the table on insert and stays untouched on
            // update.
            contentValues.Put("PaymentOrdersNumber", soldProduct.PaymentOrderNumber);
            contentValues.Put("BonNumber", soldProduct.ReceiptNumber);
            contentValues.Put("productPLU", soldProduct.Plu); // This is product number
            contentValues.Put("userId", soldProduct.UserId);
            contentValues.Put("userName", soldProduct.UserName); //Name of user
            contentValues.Put("productName", soldProduct.Name);
            // The stored price already includes the additions: Price 4.50 with AdditionsPrice 1.00
            // writes 5.50, and reading that row back puts 5.50 into Price.
            contentValues.Put("productPrice", soldProduct.Price + soldProduct.AdditionsPrice);
            contentValues.Put("productTaxID", soldProduct.TaxId);
            contentValues.Put("productTax", soldProduct.Tax);
            contentValues.Put("productcount", soldProduct.Count);
            contentValues.Put("productID", soldProduct.ProductId);
            contentValues.Put("dateb", soldProduct.Date);
            // Storno is written as 1 or 0, which fits the read side's comparison against "0";
            // ServerReadSuccesfull and staticTax below are passed as bool values.
            contentValues.Put("Storno", soldProduct.Reversal ? 1 : 0);
            contentValues.Put("productCategorieId", soldProduct.CategoryId);
            contentValues.Put("productCategorieName", soldProduct.CategoryName);
            contentValues.Put("Mode", soldProduct.Mode);
            contentValues.Put("CustomerDiscount", soldProduct.CustomerDiscount);
            contentValues.Put("productAdditions", soldProduct.Additions);
            contentValues.Put("productSupplementName", soldProduct.SupplementName);
            contentValues.Put("DeviceID", soldProduct.DeviceId);
            contentValues.Put("ServerReadSuccesfull", soldProduct.ServerReadSuccessful);
            contentValues.Put("staticTax",
                soldProduct.StaticTax);
            // OrderIdName is written even when null; the read side accepts NULL for this column.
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
    }
}
