/*
 * Static entry points that save, add, delete, count and read printer-to-category assignment
 * records, each call building a new PrinterInCategoriesDbAdapter on Constants.MySqlConnection.
 * Write and delete results become true only when the adapter returns a positive number. Reads
 * fetch bare records and then attach the category from CategoriesModule and the printer driver
 * from PrinterDriversModule, matched by the record's CategoryId and PrinterId. List reads use a
 * private async helper that enriches items one at a time. A public synchronous list overload
 * blocks on each item instead.
 */
using IxnoNo;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LorsaLio.Data.DbAdapter;
using LorsaLio.Utility;

namespace LorsaLio.Module
{
    public class PrintersInCategoryModule
    {
        //##########################################################################################################################################
        public static async Task<bool> SavePrintersInCategory(PrintersInCategory printersInCategory)
        {
            // Upsert: an Id with no stored record goes to InsertPrintersInCategory and any other
            // Id to UpdatePrintersInCategory. The existence check and the write are two separate
            // adapter calls.
            var result = await new PrinterInCategoriesDbAdapter(Constants.MySqlConnection).GetPrinterInCategoriesById(printersInCategory.Id) == null ? 
                         await new PrinterInCategoriesDbAdapter(Constants.MySqlConnection).InsertPrintersInCategory(printersInCategory) : 
                         await new PrinterInCategoriesDbAdapter(Constants.MySqlConnection).UpdatePrintersInCategory(printersInCategory);
            // A positive adapter result means success; zero or a negative value gives false.
            return result > 0;
        }

        //################################################################################
        /// <summary>
        /// Fügt einen Drucker zu einer Kategorie hinzu
        /// </summary>
        /// <param name="toAdd">Der PrinterInCategory, welcher hinzugefügt werden soll.</param>
        /// <returns>True wenn der Drucker erfolgreich hinzugefügt wurde, sonst false.</returns>
        public static async Task<bool> AddPrinterInCategory(PrintersInCategory toAdd)
        {
            // Inserts directly without first looking up the Id, so unlike SavePrintersInCategory
            // it never switches to an update.
            var printerInCategory = await new PrinterInCategoriesDbAdapter(Constants.MySqlConnection).InsertPrintersInCategory(toAdd);
            return printerInCategory > 0;
        }

        //##########################################################################################################################################
        public static async Task<bool> DeletePrintersInCategory(PrintersInCategory printersInCategory)
        {
            var result = await new PrinterInCategoriesDbAdapter(Constants.MySqlConnection).DeletePrintersInCategory(printersInCategory);
            return result > 0;
        }

        //##########################################################################################################################################
        public static async Task<bool> DeleteAllPrintersInCategories()
        {
            var result = await new PrinterInCategoriesDbAdapter(Constants.MySqlConnection).DeleteAllPrintersInCategory();
            return result > 0;
        }

        //##########################################################################################################################################
        public static async Task<bool> DeleteAllPrintersInCategoriesByCategoryId(int categoryId)
        {
            // Removes only the rows for the given category Id. The result is false whenever the
            // adapter's return value is not positive.
            var result = await new PrinterInCategoriesDbAdapter(Constants.MySqlConnection).DeleteAllPrintersInCategoryByCategoryId(categoryId);
            return result > 0;
        }

        //##########################################################################################################################################
        public static async Task<List<PrintersInCategory>> GetAllPrintersInCategories()
        {
            var result = await new PrinterInCategoriesDbAdapter(Constants.MySqlConnection).GetAllPrinterInCategories();
            // Uses the private async helper, so the list is enriched without blocking a thread on
            // .Result.
            return await SetCategoryAndPrinterDriverListAsync(result);
        }

        //##########################################################################################################################################
        public static async Task<List<PrintersInCategory>> GetAllPrintersInCategoriesByCategoryId(int categoryId)
        {
            var result = await new PrinterInCategoriesDbAdapter(Constants.MySqlConnection).GetAllPrinterInCategoriesByCategoryId(categoryId);
            return await SetCategoryAndPrinterDriverListAsync(result);
        }

        //##########################################################################################################################################
        public static async Task<List<PrintersInCategory>> GetAllPrintersInCategoriesByPrintersId(int printersId)
        {
            var result = await new PrinterInCategoriesDbAdapter(Constants.MySqlConnection).GetAllPrinterInCategoriesByPrinterId(printersId);
            return await SetCategoryAndPrinterDriverListAsync(result);
        }

        //##########################################################################################################################################
        public static async Task<PrintersInCategory> GetPrintersInCategoryById(int printersInCategoryId)
        {
            var result = await new PrinterInCategoriesDbAdapter(Constants.MySqlConnection).GetPrinterInCategoriesById(printersInCategoryId);
            // A single record uses the async single-item overload, and a null lookup result comes
            // back as null.
            return await SetCategoryAndPrinterDriver(result);
        }
        
        //##########################################################################################################################################
        public static List<PrintersInCategory> SetCategoryAndPrinterDriver(List<PrintersInCategory> printersInCategoryList)
        {
            // Synchronous bulk enrichment: ?. returns null for a null list and null entries are
            // skipped. Each remaining record is enriched on the thread pool through Task.Run while
            // the caller waits on .Result. Records are therefore processed one after another, and
            // the calling thread is held until the last one finishes. An exception from a lookup
            // surfaces wrapped in an AggregateException.
            return printersInCategoryList?.Where(x => x != null).
                         Select(y => Task.Run(() => SetCategoryAndPrinterDriver(y)).Result).ToList();
        }

        /// <summary>
        /// A null list returns null and null entries are dropped. The records are then awaited
        /// strictly in sequence, so the output order matches the input and only one record's
        /// lookups are pending at a time. Example: [a, null, b] gives a new two-element list [a,
        /// b].
        /// </summary>
        private static async Task<List<PrintersInCategory>> SetCategoryAndPrinterDriverListAsync(List<PrintersInCategory> printersInCategoryList)
        {
            if (printersInCategoryList == null) { return null; }
            var list = new List<PrintersInCategory>();
            foreach (var item in printersInCategoryList.Where(x => x != null))
            {
                // Awaiting inside the loop finishes one record's category and driver lookups
                // before the next record starts.
                list.Add(await SetCategoryAndPrinterDriver(item));
            }
            return list;
        }

        //##########################################################################################################################################
        public static async Task<PrintersInCategory> SetCategoryAndPrinterDriver(PrintersInCategory printersInCategory)
        {
            // Mutates and returns the same instance. A lookup that returns null leaves the
            // matching Assigned property as it was rather than clearing it.
            if (printersInCategory == null){ return null; }
            var modelCategory = await CategoriesModule.GetCategoryById(printersInCategory.CategoryId);
            if (modelCategory != null)
            {
                printersInCategory.AssignedCategory = modelCategory;
            }

            // The driver is looked up by PrinterId, and only after the category lookup has
            // completed.
            var modelPrinterDriver = await PrinterDriversModule.GetPrinterDriverById(printersInCategory.PrinterId);
            if (modelPrinterDriver != null)
            {
                printersInCategory.AssignedPrinterDriver = modelPrinterDriver;
            }

            return printersInCategory;
        }

        //##########################################################################################################################################
        public static async Task<PrintersInCategory> GetPrintersInCategoryById(string printersInCategoryId)
        {
            // Parses with ParserUtility.GetIntFromString and reuses the int overload, so
            // enrichment is identical for both inputs.
            return await GetPrintersInCategoryById(ParserUtility.GetIntFromString(printersInCategoryId));
        }

        //##########################################################################################################################################
        public static async Task<int> GetPrintersInCategoryCount()
        {
            // Row count from the adapter, returned unchanged.
            return await new PrinterInCategoriesDbAdapter(Constants.MySqlConnection).GetRowCount();
        }
    }
}
