/*
 * Maps rows of settings.tbl_categories to Category objects and back. Each read method assigns a
 * fresh connection to the inherited Connection property and opens it, then builds its command with
 * RawQueryCommand so the command binds to that open connection. Rows become Category objects
 * through GetCategoryFromResult. Writes go through the base InsertAsync, UpdateAsync and
 * DeleteAsync helpers with a map built by GetContentValuesFromCategory, and each write method
 * catches any exception and returns 0.
 */
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Threading.Tasks;
using IxnoNo;
using Constants = IxnoNo.Constants;

namespace LorsaLio.Data.DbAdapter
{
    /// <summary>
    /// Adapter for the category table. The constant table name is passed to the base, so
    /// GetRowCount counts categories.
    /// </summary>
    public class CategoryDbAdapter : BaseDbAdapter
    {
        private const string DbTableName = "settings.tbl_categories";

        /// <summary>
        /// Kept here because the base class's connection string is private and the read methods
        /// create their own connections.
        /// </summary>
        private readonly string _connectionString;

        public CategoryDbAdapter(string connectionString) : base(
            connectionString, DbTableName)
        {
            _connectionString = connectionString;
        }

        /// <summary>
        /// Returns the row with the highest ID, or null when the table is empty.
        /// </summary>
        public async Task<Category> GetLastCreated()
        {
            // Connection is assigned before RawQueryCommand runs because the command captures
            // Connection when it is created. Reversing the order would bind the command to
            // whatever Connection held before.
            using (Connection = new MySqlConnection(_connectionString))
            {
                if (Connection.State == ConnectionState.Closed)
                {
                    Connection.Open();
                }

                using (MySqlCommand command =
                    RawQueryCommand("SELECT * FROM settings.tbl_categories ORDER BY ID DESC LIMIT 0, 1"))
                {
                    DbDataReader? sqlQuery =
                        await command.ExecuteReaderAsync();

                    if (sqlQuery == null || !await sqlQuery.ReadAsync())
                    {
                        return null;
                    }

                    return GetCategoryFromResult(sqlQuery);
                }
            }
        }

        public async Task<Category> GetCategoryById(int categoryId)
        {
            using (Connection = new MySqlConnection(_connectionString))
            {
                if (Connection.State == ConnectionState.Closed)
                {
                    Connection.Open();
                }

                // The ID is sent as a string in the ? placeholder. Null comes back when no row
                // matches.
                using (MySqlCommand command =
                    RawQueryCommand("SELECT * FROM settings.tbl_categories where ID=?",
                        new[] {categoryId.ToString()}))
                {
                    DbDataReader? sqlQuery =
                        await command.ExecuteReaderAsync();

                    if (sqlQuery == null || !await sqlQuery.ReadAsync())
                    {
                        return null;
                    }

                    return GetCategoryFromResult(sqlQuery);
                }
            }
        }

        /// <summary>
        /// Returns the first row whose Catname equals categoryName, or null when none does.
        /// </summary>
        public async Task<Category> GetCategoryByName(string categoryName)
        {
            string sqlstmt = "SELECT * FROM settings.tbl_categories where Catname=?";
            using (Connection = new MySqlConnection(_connectionString))
            {
                if (Connection.State == ConnectionState.Closed)
                {
                    Connection.Open();
                }

                using (MySqlCommand command = RawQueryCommand(sqlstmt, new[] {categoryName}))
                {
                    DbDataReader? sqlQuery =
                        await command.ExecuteReaderAsync();

                    if (sqlQuery == null || !await sqlQuery.ReadAsync())
                    {
                        return null;
                    }

                    return GetCategoryFromResult(sqlQuery);
                }
            }
        }

        /// <summary>
        /// Returns the categories of the given mode sorted by SortID ascending, or an empty list
        /// when none match.
        /// </summary>
        public async Task<List<Category>> GetAllCategoriesByMode(int mode)
        {
            List<Category> categoryList = new List<Category>();

            using (Connection = new MySqlConnection(_connectionString))
            {
                if (Connection.State == ConnectionState.Closed)
                {
                    Connection.Open();
                }

                using (MySqlCommand command =
                    RawQueryCommand("SELECT * FROM settings.tbl_categories where Mode=? order by SortID asc", new[] {mode.ToString()}))
                {
                    DbDataReader? sqlQuery =
                        await command.ExecuteReaderAsync();

                    if (sqlQuery == null)
                    {
                        return categoryList;
                    }

                    while ((await sqlQuery.ReadAsync()))
                    {
                        Category? tmp = GetCategoryFromResult(sqlQuery);
                        if (tmp != null)
                            categoryList.Add(tmp);
                    }

                    return categoryList;
                }
            }
        }

        /// <summary>
        /// Sorts by SortID and breaks ties by ID, so categories with equal SortID come back in a
        /// fixed order.
        /// </summary>
        public async Task<List<Category>> GetAllCategories()
        {
            List<Category> categoryList = new List<Category>();

            using (Connection = new MySqlConnection(_connectionString))
            {
                if (Connection.State == ConnectionState.Closed)
                {
                    Connection.Open();
                }

                using (MySqlCommand command =
                    RawQueryCommand("SELECT * FROM settings.tbl_categories order by SortID asc, ID asc"))
                {
                    DbDataReader? sqlQuery =
                        await command.ExecuteReaderAsync();

                    if (sqlQuery == null)
                    {
                        return categoryList;
                    }

                    while ((await sqlQuery.ReadAsync()))
                    {
                        Category? tmp = GetCategoryFromResult(sqlQuery);
                        if (tmp != null)
                            categoryList.Add(tmp);
                    }

                    return categoryList;
                }
            }
        }

        /// <summary>
        /// Returns the new row's ID from InsertAsync, or 0 when nothing was inserted or any
        /// exception occurred.
        /// </summary>
        public async Task<long> InsertCategory(Category category)
        {
            try
            {
                ContentValues contentValues = GetContentValuesFromCategory(category);
                return await InsertAsync(DbTableName, contentValues);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Deletes by the category's ID and returns the deleted-row count, or 0 on error.
        /// </summary>
        public async Task<long> DeleteCategory(Category category)
        {
            try
            {
                return await DeleteAsync(DbTableName, "ID=?", new string[] {category.Id + ""});
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public async Task<long> DeleteAllCategories()
        {
            try
            {
                // A null condition and null parameters leave only WHERE 1=1, so every category row
                // is deleted.
                return await DeleteAsync(DbTableName, null, null);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Writes every mapped column back to the row whose ID equals category.Id. Returns the
        /// affected rows, or 0 on error, so a missing row and a failure both read as 0.
        /// </summary>
        public async Task<long> UpdateCategory(Category category)
        {
            try
            {
                ContentValues contentValues = GetContentValuesFromCategory(category);
                return await UpdateAsync(DbTableName, contentValues, "ID=?", new[] {category.Id + ""});
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Reads columns by name through GetOrdinal, so the column order of SELECT * does not
        /// matter. NotPrintSaldo is read as a boolean into NoOrderPrint.
        /// </summary>
        private static Category GetCategoryFromResult(DbDataReader reader)
        {
            return new Category()
            {
                Id = reader.GetInt32(reader.GetOrdinal("ID")),
                Name = reader.GetString(reader.GetOrdinal("Catname")),
                Color = reader.GetString(reader.GetOrdinal("Catcolor")),
                SortId = reader.GetInt32(reader.GetOrdinal("SortID")),
                Mode = reader.GetInt32(reader.GetOrdinal("Mode")),
                NoOrderPrint = reader.GetBoolean(reader.GetOrdinal("NotPrintSaldo")),
            };
        }

        /// <summary>
        /// ID is left out, so inserts leave it to the table and updates never change it. The keys
        /// here become the column names in the generated SQL.
        /// </summary>
        private static ContentValues GetContentValuesFromCategory(Category category)
        {
            ContentValues values = new ContentValues();
            values.Put("Catname", category.Name);
            values.Put("Catcolor", category.Color);
            values.Put("SortID", category.SortId);
            values.Put("Mode", category.Mode);
            values.Put("NotPrintSaldo", category.NoOrderPrint);
            return values;
        }

        /// <summary>
        /// Probes the table layout. The SELECT names the columns this adapter maps plus DeviceID,
        /// so if any is missing the server rejects the query, the exception is caught and false is
        /// returned. The rows themselves are discarded, since ExecuteRawAsync only reports a count.
        /// </summary>
        public async Task<bool> CheckTableStructureFromCategories()
        {
            try
            {
                await ExecuteRawAsync(
                    " SELECT Catname, Catcolor, SortID, NotPrintSaldo, DeviceID  FROM settings.tbl_categories order by ID asc",
                    null);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }
    }
}
