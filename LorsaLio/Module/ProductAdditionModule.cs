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
            int elements = 0;
            if (productAdditionsList != null)
            {
                elements = productAdditionsList.Count;
            }
            string[] productAdditionNames = new string[elements];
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
            var result = await new ProductAdditionDbAdapter(Constants.MySqlConnection).GetAllProductAdditions(areaMode);
            return result ?? new List<ProductAddition>();
        }

        //##########################################################################################################################################
        public static async Task<List<ProductAddition>> GetAllProductAdditions()
        {
            var result = await new ProductAdditionDbAdapter(Constants.MySqlConnection).GetAllProductAdditions();
            return result ?? new List<ProductAddition>();
        }

        //##########################################################################################################################################
        public static async Task<ProductAddition> GetProductAdditionById(int productAdditionId)
        {
            var result = await new ProductAdditionDbAdapter(Constants.MySqlConnection).GetProductAdditionById(productAdditionId);
            return result;
        }

        //##########################################################################################################################################
        /// <summary>
        /// Methode die den zuletzt erstellten ProductAddition zurückliefert
        /// </summary>
        public static async Task<ProductAddition> GetLastCreatedProductAddition()
        {
            var result = await new ProductAdditionDbAdapter(Constants.MySqlConnection).GetLastCreated();
            return result;
        }

        //##########################################################################################################################################
        public static async Task<ProductAddition> GetProductAdditionByName(string productAdditionName)
        {
            var result = await new ProductAdditionDbAdapter(Constants.MySqlConnection).GetProductAdditionByName(productAdditionName);
            return result;
        }

        //##########################################################################################################################################
        public static async Task<ProductAddition> GetProductAdditionById(string productAdditionId)
        {
            var result = await GetProductAdditionById(ParserUtility.GetIntFromString(productAdditionId));
            return result;
        }

        //##########################################################################################################################################
        public static async Task<bool> DeleteProductAddition(ProductAddition productAddition)
        {
            var result = await new ProductAdditionDbAdapter(Constants.MySqlConnection).DeleteProductAddition(productAddition);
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
            var result = await new ProductAdditionDbAdapter(Constants.MySqlConnection).GetProductAdditionById(productAddition.Id) == null ? 
                         await new ProductAdditionDbAdapter(Constants.MySqlConnection).InsertProductAddition(productAddition) : 
                         await new ProductAdditionDbAdapter(Constants.MySqlConnection).UpdateProductAddition(productAddition);
            return result > 0;
        }

        //##########################################################################################################################################
        public static async Task<int> GetProductAdditionsCount()
        {
            var result = await new ProductAdditionDbAdapter(Constants.MySqlConnection).GetRowCount();
            return result;
        }
    }
}
