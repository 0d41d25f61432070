/*
 * Reads and writes product additions in settings.tbl_additions, each with a name, a color, four
 * prices, a sort position, a Mode and a Consisted flag. Read methods open their own
 * MySqlConnection from Constants.MySqlConnection, run a SELECT via the inherited RawQueryCommand
 * and map rows with GetProductAdditionFromResult. List results are ordered by SortID. Insert,
 * update and delete go through the inherited InsertAsync, UpdateAsync and DeleteAsync with columns
 * from GetContentValuesFromProductAddition, and any exception in them is returned as 0.
 * GetLastCreated fetches the row with the highest ID.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading.Tasks;
using IxnoNo;
using MySql.Data.MySqlClient;

namespace LorsaLio.Data.DbAdapter
{
    public class ProductAdditionDbAdapter : BaseDbAdapter
    {
        private const string DbTableName = "settings.tbl_additions";

        public ProductAdditionDbAdapter(string connectionString) : base(connectionString, DbTableName)
        {

        }

        /// <summary>
        /// Returns the addition with the given ID, or null when no row is read.
        /// </summary>
        public async Task<ProductAddition> GetProductAdditionById(int productAdditionId)
        {
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                // 0 is ConnectionState.Closed; the new connection is opened synchronously before
                // the command runs.
                if(Connection.State == 0)Connection.Open();
                using (var command = RawQueryCommand("SELECT * FROM settings.tbl_additions where ID=?", new[] { productAdditionId + "" }))
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null || !await reader.ReadAsync())
                    {
                        return null;
                    }
                    return GetProductAdditionFromResult(reader);
                }
            }
        }

        /// <summary>
        /// Sorts by id descending and takes one row, so the result is the addition with the largest
        /// ID: with IDs 3, 8 and 12 in the table, it returns 12. An empty table gives null. MySQL
        /// column names are case-insensitive, so id matches the ID column.
        /// </summary>
        public async Task<ProductAddition> GetLastCreated()
        {
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if(Connection.State == 0)Connection.Open();
                using (var command = RawQueryCommand("SELECT * FROM settings.tbl_additions ORDER BY id DESC LIMIT 0, 1", null))
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null || !await reader.ReadAsync())
                    {
                        return null;
                    }
                    return GetProductAdditionFromResult(reader);
                }
            }
        }

        /// <summary>
        /// Matches AdditionsName exactly and maps only the first row; a null name is sent as an
        /// empty string through the concatenation.
        /// </summary>
        public async Task<ProductAddition> GetProductAdditionByName(string productAdditionName)
        {
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if(Connection.State == 0)Connection.Open();
                using (var command = RawQueryCommand("SELECT * FROM settings.tbl_additions where AdditionsName=?", new[] { productAdditionName + "" }))
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null || !await reader.ReadAsync())
                    {
                        return null;
                    }
                    return GetProductAdditionFromResult(reader);
                }
            }
        }

        /// <summary>
        /// Keeps only rows whose Consisted is 1 and whose Mode equals areaMode, sorted by SortID;
        /// areaMode 2, for example, returns only consisted additions of mode 2. Rows with equal
        /// SortID have no defined relative order.
        /// </summary>
        public async Task<List<ProductAddition>> GetAllProductAdditions(int areaMode)
        {
            var productAdditionList = new List<ProductAddition>();
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if(Connection.State == 0)Connection.Open();
                using (var command = RawQueryCommand("SELECT * FROM settings.tbl_additions where Consisted=1 and Mode=? order by SortID asc",
                    new[] {areaMode.ToString()}))
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null)
                    {
                        return productAdditionList;
                    }
                    while (await reader.ReadAsync())
                    {
                        var productAdditionItem = GetProductAdditionFromResult(reader);
                        if (productAdditionItem != null)
                        {
                            productAdditionList.Add(productAdditionItem);
                        }
                    }
                }
            }
            return productAdditionList;
        }

        /// <summary>
        /// Unlike the overload above, returns every row regardless of Consisted and Mode, still
        /// sorted by SortID.
        /// </summary>
        public async Task<List<ProductAddition>> GetAllProductAdditions()
        {
            var productAdditionList = new List<ProductAddition>();
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if(Connection.State == 0)Connection.Open();
                using (var command = RawQueryCommand("SELECT * FROM settings.tbl_additions order by SortID asc", null))
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null)
                    {
                        return productAdditionList;
                    }
                    while (await reader.ReadAsync())
                    {
                        var productAdditionItem = GetProductAdditionFromResult(reader);
                        if (productAdditionItem != null)
                        {
                            productAdditionList.Add(productAdditionItem);
                        }
                    }
                }
            }
            return productAdditionList;
        }

        /// <summary>
        /// Writes every mapped column except ID, which is therefore not set here. A null argument
        /// or any other failure yields 0.
        /// </summary>
        public async Task<long> InsertProductAddition(ProductAddition productAddition)
        {
            try
            {
                ContentValues values = GetContentValuesFromProductAddition(productAddition);
                return await InsertAsync(DbTableName, values);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Overwrites all mapped columns of the row with productAddition.Id, so any field left at
        /// its default on the object replaces the stored value.
        /// </summary>
        public async Task<long> UpdateProductAddition(ProductAddition productAddition)
        {
            try
            {
                ContentValues values = GetContentValuesFromProductAddition(productAddition);
                return await UpdateAsync(DbTableName, values, "ID=?", new[] { "" + productAddition.Id });
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Deletes by ID only; the object's other fields are ignored.
        /// </summary>
        public async Task<long> DeleteProductAddition(ProductAddition productAddition)
        {
            try
            {
                return await DeleteAsync(DbTableName, "ID=?", new[] { "" + productAddition.Id });
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public async Task<long> DeleteAllProductAdditions()
        {
            try
            {
                // No condition and no arguments reach DeleteAsync, so no row filter is given.
                return await DeleteAsync(DbTableName, null, null);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Maps the current row with the reader's typed getters, so a NULL in any of these columns
        /// makes the getter throw, and the read methods don't catch it. Prices come back as float
        /// through GetFloat.
        /// </summary>
        private static ProductAddition GetProductAdditionFromResult(DbDataReader reader)
        {
            var productAddition = new ProductAddition()
            {
                Id = reader.GetInt32(reader.GetOrdinal("ID")),
                Name = reader.GetString(reader.GetOrdinal("AdditionsName")),
                Color = reader.GetString(reader.GetOrdinal("AdditionsColor")),
                SortId = reader.GetInt32(reader.GetOrdinal("SortID")),
                Price1 = reader.GetFloat(reader.GetOrdinal("Price1")),
                Price2 = reader.GetFloat(reader.GetOrdinal("Price2")),
                Price3 = reader.GetFloat(reader.GetOrdinal("Price3")),
                Price4 = reader.GetFloat(reader.GetOrdinal("Price4")),
                Mode = reader.GetInt32(reader.GetOrdinal("Mode")),
                Consisted = reader.GetBoolean(reader.GetOrdinal("Consisted"))
            };
            return productAddition;
        }

        /// <summary>
        /// Builds the column set for insert and update without ID; Consisted and Mode are included,
        /// so a change to them decides whether the filtered GetAllProductAdditions overload returns
        /// the row.
        /// </summary>
        private static ContentValues GetContentValuesFromProductAddition(ProductAddition productAddition)
        {
            var values = new ContentValues();
            values.Put("AdditionsName", productAddition.Name);
            values.Put("Price1", productAddition.Price1);
            values.Put("Price2", productAddition.Price2);
            values.Put("Price3", productAddition.Price3);
            values.Put("Price4", productAddition.Price4);
            values.Put("AdditionsColor", productAddition.Color);
            values.Put("Mode", productAddition.Mode);
            values.Put("SortID", productAddition.SortId);
            values.Put("Consisted", productAddition.Consisted);
            return values;
        }
    }
}
