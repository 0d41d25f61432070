using System.Collections.Generic;
using System.Threading.Tasks;
using LorsaLio.Data.DbAdapter;
using LorsaLio.Utility;
using IxnoNo;

namespace LorsaLio.Module
{
    public class ProductSupplementModule
	{
		public static async Task<List<ProductSupplement>> GetAllProductSupplementsByModeId(int productSupplementModeId)
		{
			return await new ProductSupplementDbAdapter(Constants.MySqlConnection).GetAllProductSupplementsByModeId(productSupplementModeId);
		}

		public static async Task<ProductSupplement> GetProductSupplementByStringId(string productSupplementId)
		{
			int.TryParse(productSupplementId, out var productSupplementIdInt);
			return await GetProductSupplementById(productSupplementIdInt);
		}

		public static string[] GetProductSupplementNamesArrayFromProductSupplements(List<ProductSupplement> productSupplementsList)
		{
			var productSupplementsListSize = 0;
			if (productSupplementsList != null)
			{
				productSupplementsListSize = productSupplementsList.Count;
			}
			var resultArray = new string[productSupplementsListSize];
			for (var i = 0; i < productSupplementsListSize; i++)
			{
				var currentProductSupplement = productSupplementsList?[i];
				if (currentProductSupplement != null)
				{
					resultArray[i] = currentProductSupplement.Name;
				}
			}
			return resultArray;
		}

		/// <summary>
		/// Gets all productSupplements of current store.
		/// </summary>
		/// <returns>List of current available productSupplements</returns>
		public static async Task<List<ProductSupplement>> GetAllProductSupplements()
		{
			return await new ProductSupplementDbAdapter(Constants.MySqlConnection).GetAllProductSupplements();
		}

		/// <summary>
		/// Gets the ProductSupplement with the given Id.
		/// </summary>
		/// <param name="productSupplementId">The ProductSupplement Id.</param>
		/// <returns>ProductSupplement with the given Id</returns>
		public static async Task<ProductSupplement> GetProductSupplementById(int productSupplementId)
		{
			return await new ProductSupplementDbAdapter(Constants.MySqlConnection).GetProductSupplementById(productSupplementId);
		}

		/// <summary>
		/// Gets the productSupplement by name.
		/// </summary>
		/// <param name="productSupplementName">The product supplement name.</param>
		/// <returns></returns>
		public static async Task<ProductSupplement> GetProductSupplementByName(string productSupplementName)
		{
			return await new ProductSupplementDbAdapter(Constants.MySqlConnection).GetProductSupplementByName(productSupplementName);
		}

		/// <summary>
		/// Gets the productSupplement with the given Id.
		/// </summary>
		/// <param name="productSupplementId">The productSupplement Id.</param>
		/// <returns>ProductSupplement with the given id</returns>
		public static async Task<ProductSupplement> GetProductSupplementById(string productSupplementId)
		{
			return await GetProductSupplementById(ParserUtility.GetIntFromString(productSupplementId));
		}

		/// <summary>
		/// Deletes the given productSupplement.
		/// </summary>
		/// <param name="productSupplement">The ProductSupplement.</param>
		/// <returns>True if deleting was successful</returns>
		public static async Task<bool> DeleteProductSupplement(ProductSupplement productSupplement)
		{
			return await new ProductSupplementDbAdapter(Constants.MySqlConnection).DeleteAsyncProductSupplement(productSupplement) > 0;
		}

		/// <summary>
		/// Deletes all productSupplements.
		/// </summary>
		/// <returns>True if deleting was successful</returns>
		public static async Task<bool> DeleteAllProductSupplements()
		{
			return await new ProductSupplementDbAdapter(Constants.MySqlConnection).DeleteAsyncAllProductSupplements() > 0;
		}

		/// <summary>
		/// Saves the given productSupplement. Updates if already existing in db or inserts if not. Checks for existing of productSupplement with productSupplement id.
		/// </summary>
		/// <param name="productSupplement">The ProductSupplement.</param>
		/// <returns>True if saving was successful</returns>
		public static async Task<bool> SaveProductSupplement(ProductSupplement productSupplement)
		{
			var result = await new ProductSupplementDbAdapter(Constants.MySqlConnection).GetProductSupplementById(productSupplement.Id) == null ? await new ProductSupplementDbAdapter(Constants.MySqlConnection).InsertAsyncProductSupplement(productSupplement) : await new ProductSupplementDbAdapter(Constants.MySqlConnection).UpdateAsyncProductSupplement(productSupplement);

			return 0 < result;
		}

		public static async Task<int> GetProductSupplementsCount() => await new ProductSupplementDbAdapter(Constants.MySqlConnection).GetRowCount();
		public static async Task<ProductSupplement> GetLastCreatedSupplement() => await new ProductSupplementDbAdapter(Constants.MySqlConnection).GetLastCreated();
	}
}
