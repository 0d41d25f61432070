/*
 * Categories are read, saved, deleted, counted and exported through static methods, each creating
 * its own CategoryDbAdapter on Constants.MySqlConnection. The paging count and the by-mode list go
 * through RemoveCategoriesWithoutProducts, which asks ProductDbAdapter for each category's product
 * count and drops categories with none. Helpers turn category lists into name arrays or CSV text.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LorsaLio.Data.DbAdapter;
using LorsaLio.Utility;
using IxnoNo;

namespace LorsaLio.Module
{
    public class CategoriesModule
    {
        public static async Task<Category> GetLastCreatedCategory()
        {
            CategoryDbAdapter dba = new CategoryDbAdapter(Constants.MySqlConnection);
            return await dba.GetLastCreated();
        }

        public static async Task<List<Category>> GetAllCategories()
        {
            CategoryDbAdapter dba = new CategoryDbAdapter(Constants.MySqlConnection);
            return await dba.GetAllCategories();
        }

        public static async Task<Category> GetCategoryById(int categoryId)
        {
            CategoryDbAdapter dba = new CategoryDbAdapter(Constants.MySqlConnection);
            return await dba.GetCategoryById(categoryId);
        }

        public static async Task<Category> GetCategoryByName(string categoryName)
        {
            CategoryDbAdapter dba = new CategoryDbAdapter(Constants.MySqlConnection);
            return await dba.GetCategoryByName(categoryName);
        }

        /// <summary>
        /// Uses int.Parse, so a non-numeric string throws FormatException and null throws
        /// ArgumentNullException before the adapter is reached.
        /// </summary>
        public static async Task<Category> GetCategoryById(string categoryId)
        {
            return await GetCategoryById(int.Parse(categoryId));
        }

        public static async Task<int> GetCategoriesCountWithProducts()
        {
            return (await RemoveCategoriesWithoutProducts(await GetAllCategories())).Count;
        }

        /// <summary>
        /// Rounds the quotient up. Seven categories with products and 3 buttons give 2.33, which is
        /// above its floor of 2, so the result is 3 pages; 6 and 3 give exactly 2. A positive
        /// categoryButtonsCount is expected.
        /// </summary>
        public static async Task<int> GetProductCategoriesPagesCount(int categoryButtonsCount)
        {
            double pagesCountDouble = (double) await GetCategoriesCountWithProducts()/categoryButtonsCount;
            return pagesCountDouble > Math.Floor(pagesCountDouble)
                ? (int) Math.Floor(pagesCountDouble) + 1
                : (int) Math.Floor(pagesCountDouble);
        }

        /// <summary>
        /// removes categories which has no linked products, because they can't be used, we need a continous list of categories without empty index's
        /// </summary>
        private static async Task<List<Category>> RemoveCategoriesWithoutProducts(List<Category> categoryList)
        {
            ProductDbAdapter dba = new ProductDbAdapter(Constants.MySqlConnection);
            // The list is changed in place and returned. After RemoveAt, the next category shifts
            // into index i, so i is decremented to check it on the next pass. For [A(0 products),
            // B(0), C(5)], A and B are both removed and C stays.
            for (int i = 0; i < categoryList.Count; i++)
            {
                // Any exception, such as a failing count query, leaves that category in the list
                // and moves on to the next one.
                try
                {
                    Category iterationCategory = categoryList[i];
                    if (await dba.GetProductsCountByCategoryId(iterationCategory.Id) == 0)
                    {
                        categoryList.RemoveAt(i);
                        i--;
                    }
                }
                catch (Exception)
                {
                }
            }

            return categoryList;
        }

        /// <summary>
        /// Returns only the categories of the given mode that have at least one product.
        /// </summary>
        public static async Task<List<Category>> CategoriesByMode(int mode)
        {
            return await RemoveCategoriesWithoutProducts(await GetAllCategoriesByMode(mode));
        }

        public static async Task<List<Category>> GetAllCategoriesByMode(int mode)
        {
            CategoryDbAdapter dba = new CategoryDbAdapter(Constants.MySqlConnection);
            return await dba.GetAllCategoriesByMode(mode);
        }

        public static async Task<string[]> GetAllCategoriesNamesArray()
        {
            List<Category> allCategories = await GetAllCategories();
            return GetCategoriesNamesArrayFromCategories(allCategories);
        }

        /// <summary>
        /// A null list gives an empty array. Otherwise the indices match the list, and a null
        /// category leaves a null name at its slot.
        /// </summary>
        public static string[] GetCategoriesNamesArrayFromCategories(List<Category> categoriesList)
        {
            if (categoriesList == null)
            {
                return new string[0];
            }

            string[] toReturn = new string[categoriesList.Count];

            for (int i = 0; i < categoriesList.Count; i++)
            {
                if (categoriesList[i] != null)
                {
                    toReturn[i] = categoriesList[i].Name;
                }
            }

            return toReturn;
        }

        /// <summary>
        /// One adapter checks whether the id exists, and the other performs the insert or update.
        /// Any result of zero or more counts as saved, so only a negative return value reports
        /// failure.
        /// </summary>
        public static async Task<bool> SaveCategory(Category category)
        {
            CategoryDbAdapter exists = new CategoryDbAdapter(Constants.MySqlConnection);
            CategoryDbAdapter dba = new CategoryDbAdapter(Constants.MySqlConnection);
            long saveId = await (await exists.GetCategoryById(category.Id) == null
                ? dba.InsertCategory(category)
                : dba.UpdateCategory(category));
            return saveId >= 0;
        }

        public static async Task<bool> DeleteCategory(Category toDelete)
        {
            CategoryDbAdapter dba = new CategoryDbAdapter(Constants.MySqlConnection);
            // Any non-zero return value is reported as success.
            return await dba.DeleteCategory(toDelete) != 0;
        }

        public static async Task<bool> DeleteAllCategories()
        {
            CategoryDbAdapter dba = new CategoryDbAdapter(Constants.MySqlConnection);
            long deleteCount = await dba.DeleteAllCategories();
            return deleteCount > 0;
        }

        /// <summary>
        /// Each non-null category contributes its ToCsv() text followed by Constants.LineEnd, so
        /// non-empty output ends with a line end. Null input, or a list holding only nulls, gives
        /// an empty string.
        /// </summary>
        public static string GetCsvFromCategoriesList(List<Category> categoriesList)
        {
            string csv = "";

            if (categoriesList == null)
            {
                return csv;
            }

            foreach (Category category in categoriesList)
            {
                if (category != null)
                {
                    csv = csv + category.ToCsv() + Constants.LineEnd;
                }
            }

            return csv;
        }

        public static async Task<int> GetCategoriesCount()
        {
            CategoryDbAdapter dba = new CategoryDbAdapter(Constants.MySqlConnection);
            return await dba.GetRowCount();
        }

        /// <summary>
        /// Checks the categories table through CheckTableStructureFromCategories and returns that
        /// result.
        /// </summary>
        public static async Task<bool> CheckAreasTableStructure()
        {
            return await new CategoryDbAdapter(Constants.MySqlConnection).CheckTableStructureFromCategories();
        }
    }
}
