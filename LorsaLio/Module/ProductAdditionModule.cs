/*
 * Maps product additions to their names and wraps ProductAdditionDbAdapter for reading, saving,
 * deleting and counting them, creating a new adapter on Constants.MySqlConnection for every call.
 * Both list readers replace a null adapter result with an empty list, while single-item readers
 * return whatever the adapter yields. Save picks insert or update by first looking up the Id.
 * Write and delete methods report true only for a positive adapter result.
 */
using System.Collections.Generic;
using LorsaLio.Data.DbAdapter;
using LorsaLio.Utility;
using IxnoNo;
using System.Threading.Tasks;

namespace LorsaLio.Module
{
    public class ProductAdditionModule
    {
        //##########################################################################################################################################
        public static string[] GetProductAdditionNamesArrayFromProductAdditions(List<ProductAddition> productAdditionsList)
        {
            // The output array is aligned index for index with the input. A null list yields an
            // empty array, and a null element leaves null in its slot. Example: [A, null, C] gives
            // a length-3 array [A.Name, null, C.Name].
            int elements = 0;
            if (productAdditionsList != null)
            {
                elements = productAdditionsList.Count;
            }
            string[] productAdditionNames = new string[elements];
            // The bound is elements, which is 0 for a null list, so the loop body never runs in
            // that case.
            for (int i = 0; i < elements; i++)
            {
                var addition = productAdditionsList?[i]; 
                if (addition != null)
                {
                    productAdditionNames[i] = addition.Name;
                }
            }

            return productAdditionNames;
        }
        //##########################################################################################################################################
        public static async Task<List<ProductAddition>> GetAllProductAdditions(int areaMode)
        {
            // areaMode is passed to the adapter unchanged. A null result is replaced with an empty
            // list, so callers can iterate without a null check.
            var result = await new ProductAdditionDbAdapter(Constants.MySqlConnection).GetAllProductAdditions(areaMode);
            return result ?? new List<ProductAddition>();
        }

        //##########################################################################################################################################
        public static async Task<List<ProductAddition>> GetAllProductAdditions()
        {
            // Same null-to-empty fallback as the areaMode overload, but the adapter is called
            // without an argument.
            var result = await new ProductAdditionDbAdapter(Constants.MySqlConnection).GetAllProductAdditions();
            return result ?? new List<ProductAddition>();
        }

        //##########################################################################################################################################
        public static async Task<ProductAddition> GetProductAdditionById(int productAdditionId)
        {
            // Returns the adapter's result directly, including null, which SaveProductAddition
            // relies on to detect an unknown Id.
            return await new ProductAdditionDbAdapter(Constants.MySqlConnection).GetProductAdditionById(productAdditionId);
        }

        //##########################################################################################################################################
        /// <summary>
        /// Methode die den zuletzt erstellten ProductAddition zurückliefert
        /// </summary>
        public static async Task<ProductAddition> GetLastCreatedProductAddition()
        {
            return await new ProductAdditionDbAdapter(Constants.MySqlConnection).GetLastCreated();
        }

        //##########################################################################################################################################
        public static async Task<ProductAddition> GetProductAdditionByName(string productAdditionName)
        {
            return await new ProductAdditionDbAdapter(Constants.MySqlConnection).GetProductAdditionByName(productAdditionName);
        }

        //##########################################################################################################################################
        public static async Task<ProductAddition> GetProductAdditionById(string productAdditionId)
        {
            // Parses the string with ParserUtility.GetIntFromString and delegates to the int
            // overload.
            return await GetProductAdditionById(ParserUtility.GetIntFromString(productAdditionId));
        }

        //##########################################################################################################################################
        public static async Task<bool> DeleteProductAddition(ProductAddition productAddition)
        {
            var result = await new ProductAdditionDbAdapter(Constants.MySqlConnection).DeleteProductAddition(productAddition);
            // True only when the adapter returns a positive value.
            return result > 0;
        }

        //##########################################################################################################################################
        public static async Task<bool> DeleteAllProductAdditions()
        {
            var result = await new ProductAdditionDbAdapter(Constants.MySqlConnection).DeleteAllProductAdditions();
            return result > 0;
        }

        //##########################################################################################################################################
        public static async Task<bool> SaveProductAddition(ProductAddition productAddition)
        {
            // Upsert keyed on Id: a null lookup leads to InsertProductAddition and a found record
            // to UpdateProductAddition. Each step uses its own adapter instance.
            var result = await new ProductAdditionDbAdapter(Constants.MySqlConnection).GetProductAdditionById(productAddition.Id) == null ? 
                         await new ProductAdditionDbAdapter(Constants.MySqlConnection).InsertProductAddition(productAddition) : 
                         await new ProductAdditionDbAdapter(Constants.MySqlConnection).UpdateProductAddition(productAddition);
            return result > 0;
        }

        //##########################################################################################################################################
        public static async Task<int> GetProductAdditionsCount()
        {
            // Returns the adapter's row count as-is.
            return await new ProductAdditionDbAdapter(Constants.MySqlConnection).GetRowCount();
        }
    }
}
