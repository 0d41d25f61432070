/*
 * Keeps the links between printers and categories in settings.tbl_printers_in_categories, each row
 * pairing one tpCategoriesId with one tpPrintersId under its own ID. Read methods open a fresh
 * MySqlConnection from Constants.MySqlConnection, run a SELECT through the inherited
 * RawQueryCommand and map rows with GetPrintersInCategoryFromResult. List results come back sorted
 * by ascending ID. Writes go through the inherited InsertAsync, UpdateAsync and DeleteAsync with
 * the two link columns from GetContentValuesFromPrintersInCategorie, and any exception in them
 * becomes a result of 0. Lookups by category and by printer find all printers of one category or
 * all categories of one printer.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading.Tasks;
using IxnoNo;
using MySql.Data.MySqlClient;

namespace LorsaLio.Data.DbAdapter
{
    public class PrinterInCategoriesDbAdapter : BaseDbAdapter
    {
        private const string DbTableName = "settings.tbl_printers_in_categories";

        public PrinterInCategoriesDbAdapter(string connectionString) : base(connectionString, DbTableName)
        {

        }

        /// <summary>
        /// Returns the link with the given ID, or null if no row is read; the connection is
        /// disposed when the using block exits, including on the null return.
        /// </summary>
        public async Task<PrintersInCategory> GetPrinterInCategoriesById(int id)
        {
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                // 0 is ConnectionState.Closed, so Open runs only for a connection that isn't open
                // yet, which is always true for a new one.
                if(Connection.State == 0)Connection.Open();
                using (var command = RawQueryCommand("SELECT * FROM settings.tbl_printers_in_categories where ID=?", new[] { id+"" }))
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null || !await reader.ReadAsync())
                    {
                        return null;
                    }
                    return GetPrintersInCategoryFromResult(reader);
                }
            }
        }

        /// <summary>
        /// Returns all links ordered by ID, or an empty list when the reader is null or finds no
        /// rows.
        /// </summary>
        public async Task<List<PrintersInCategory>> GetAllPrinterInCategories()
        {
            var printersInCategoryList = new List<PrintersInCategory>();
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if(Connection.State == 0)Connection.Open();
                using (var command = RawQueryCommand("SELECT * FROM settings.tbl_printers_in_categories order by ID asc", null))
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null)
                    {
                        return printersInCategoryList;
                    }
                    while (await reader.ReadAsync())
                    {
                        var printersInCategoryItem = GetPrintersInCategoryFromResult(reader);
                        if (printersInCategoryItem != null)
                        {
                            printersInCategoryList.Add(printersInCategoryItem);
                        }
                    }
                }
            }
            return printersInCategoryList;
        }

        /// <summary>
        /// Collects every link for one category, ordered by ID; a category without printers gives
        /// an empty list rather than null.
        /// </summary>
        public async Task<List<PrintersInCategory>> GetAllPrinterInCategoriesByCategoryId(int categoryId)
        {
            var printersInCategoryList = new List<PrintersInCategory>();
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if(Connection.State == 0)Connection.Open();
                using (var command = RawQueryCommand("SELECT * FROM settings.tbl_printers_in_categories where tpCategoriesId=?  order by ID asc", new[] { categoryId + "" }))
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null)
                    {
                        return printersInCategoryList;
                    }
                    while (await reader.ReadAsync())
                    {
                        var printersInCategoryItem = GetPrintersInCategoryFromResult(reader);
                        if (printersInCategoryItem != null)
                        {
                            printersInCategoryList.Add(printersInCategoryItem);
                        }
                    }
                }
            }
            return printersInCategoryList;
        }

        /// <summary>
        /// Same as the category lookup but filtered on tpPrintersId; ToString yields the same text
        /// as the empty-string concatenation used by the other methods.
        /// </summary>
        public async Task<List<PrintersInCategory>> GetAllPrinterInCategoriesByPrinterId(int printerId)
        {
            var printersInCategoryList = new List<PrintersInCategory>();
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if(Connection.State == 0)Connection.Open();
                using (var command = RawQueryCommand("SELECT * FROM settings.tbl_printers_in_categories where tpPrintersId=?  order by ID asc", new[] { printerId.ToString() }))
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null)
                    {
                        return printersInCategoryList;
                    }
                    while (await reader.ReadAsync())
                    {
                        var printersInCategoryItem = GetPrintersInCategoryFromResult(reader);
                        if (printersInCategoryItem != null)
                        {
                            printersInCategoryList.Add(printersInCategoryItem);
                        }
                    }
                }
            }
            return printersInCategoryList;
        }

        /// <summary>
        /// Inserts only the two link columns, leaving ID out. A duplicate category-printer pair is
        /// passed to InsertAsync like any other, since this code does no check. Exceptions yield 0.
        /// </summary>
        public async Task<long> InsertPrintersInCategory(PrintersInCategory printersInCategory)
        {
            try
            {
                ContentValues values = GetContentValuesFromPrintersInCategorie(printersInCategory);
                return await InsertAsync(DbTableName, values);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Removes one link by its ID; the category and printer ids on the object play no part.
        /// </summary>
        public async Task<long> DeletePrintersInCategory(PrintersInCategory printersInCategory)
        {
            try
            {
                return await DeleteAsync(DbTableName, "ID=?", new[] { "" + printersInCategory.Id });
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public async Task<long> DeleteAllPrintersInCategory()
        {
            try
            {
                // Passes no condition or arguments, so DeleteAsync gets no row filter.
                return await DeleteAsync(DbTableName, null, null);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Removes every link whose tpCategoriesId equals categoryId: with categoryId 5, all
        /// printer links of category 5 go at once. Any exception returns 0.
        /// </summary>
        public async Task<long> DeleteAllPrintersInCategoryByCategoryId(int categoryId)
        {
            try
            {
                return await DeleteAsync(DbTableName, " tpCategoriesId=?", new[] { "" + categoryId });
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Rewrites the category and printer ids of the row identified by printersInCategory.Id.
        /// </summary>
        public async Task<long> UpdatePrintersInCategory(PrintersInCategory printersInCategory)
        {
            try
            {
                ContentValues values = GetContentValuesFromPrintersInCategorie(printersInCategory);
                return await UpdateAsync(DbTableName, values, "ID=?", new[] { "" + printersInCategory.Id });
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Reads the three integer columns straight from the reader; a NULL in any of them makes
        /// GetInt32 throw, and the read methods don't catch that exception.
        /// </summary>
        private PrintersInCategory GetPrintersInCategoryFromResult(DbDataReader reader)
        {
            var printersInCategory = new PrintersInCategory()
            {
                Id = reader.GetInt32(reader.GetOrdinal("ID")),
                CategoryId = reader.GetInt32(reader.GetOrdinal("tpCategoriesId")),
                PrinterId = reader.GetInt32(reader.GetOrdinal("tpPrintersId"))
            };
            return printersInCategory;
        }

        /// <summary>
        /// Only the link columns are included, so an update never changes the row's ID.
        /// </summary>
        private ContentValues GetContentValuesFromPrintersInCategorie(
            PrintersInCategory printersInCategory)
        {
            var values = new ContentValues();
            values.Put("tpCategoriesId", printersInCategory.CategoryId);
            values.Put("tpPrintersId", printersInCategory.PrinterId);
            return values;
        }
    }
}
