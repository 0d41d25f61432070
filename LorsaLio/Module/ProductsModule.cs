using LorsaLio.Data.DbAdapter;
using LorsaLio.Utility;
using IxnoNo;
using MoreLinq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace LorsaLio.Module
{
	/// <summary>
	/// Provides methods for managing products
	/// </summary>
	public static class ProductsModule
	{
		public static bool IsNowProductHappyHour(Product product, IEnumerable<HappyHour> happyHours)
		{
			var value = false;
			var gregorianCalendar = new GregorianCalendar();

			int weekDayNumber;
			var dayOfWeek = gregorianCalendar.GetDayOfWeek(DateTime.Now);
			switch (dayOfWeek)
			{
				case DayOfWeek.Monday:
					weekDayNumber = 1;
					break;
				case DayOfWeek.Tuesday:
					weekDayNumber = 2;
					break;
				case DayOfWeek.Wednesday:
					weekDayNumber = 3;
					break;
				case DayOfWeek.Thursday:
					weekDayNumber = 4;
					break;
				case DayOfWeek.Friday:
					weekDayNumber = 5;
					break;
				case DayOfWeek.Saturday:
					weekDayNumber = 6;
					break;
				case DayOfWeek.Sunday:
					weekDayNumber = 7;
					break;
				default:
					return false;
			}

			var hour = gregorianCalendar.GetHour(DateTime.Now);
			var minute = gregorianCalendar.GetMinute(DateTime.Now);

			if (GetProductHappyHourByProductAndTime(product,weekDayNumber,hour,minute, happyHours) != null)
			{
				value = true;
			}

			return value;
		}

		public static async Task<Product> GetLastCreatedProduct()
		{
			return await new ProductDbAdapter(Constants.MySqlConnection).GetLastCreated();
		}

		/// <summary>
		/// Gets the kitchen name of the product with the given plu
		/// </summary>
		/// <param name="plu">The plu.</param>
		/// <returns></returns>
		public static async Task<string> GetProductKitchenNameByPlu(string plu)
		{
			var productKitchenName = "";

			var result = await GetProductByPlu(plu);
			if (result != null)
				productKitchenName =  result.KitchenName;

			return productKitchenName;
		}

		/// <summary>
		/// Calculates price if happy hour is happening now
		/// </summary>
		/// <param name="product">Product to calculate the price for</param>
		/// <param name="happyHours"></param>
		public static float CalculateHappyHourPrice(Product product, IEnumerable<HappyHour> happyHours)
		{
			if (product == null) return 0;

			var price = product.Price;

			int weekDay;
			var dayOfWeek = new GregorianCalendar().GetDayOfWeek(DateTime.Now);
			switch (dayOfWeek)
			{
				case DayOfWeek.Monday:
					weekDay = 1;
					break;
				case DayOfWeek.Tuesday:
					weekDay = 2;
					break;
				case DayOfWeek.Wednesday:
					weekDay = 3;
					break;
				case DayOfWeek.Thursday:
					weekDay = 4;
					break;
				case DayOfWeek.Friday:
					weekDay = 5;
					break;
				case DayOfWeek.Saturday:
					weekDay = 6;
					break;
				case DayOfWeek.Sunday:
					weekDay = 7;
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}

			var happyHour = happyHours.FirstOrDefault(x => x.CategoryId == product.CategoryId && x.WeekDayNumber == weekDay);

			if (happyHour == null) return price;

			if (happyHour.EndHour * 60 + happyHour.EndMinute < DateTime.Now.Hour * 60 + DateTime.Now.Minute || happyHour.StartHour * 60 + happyHour.StartMinute > DateTime.Now.Hour * 60 + DateTime.Now.Minute)
			{
				return price;
			}

			var discountedPrice = product.Price / 100f * (100 - happyHour.Discount);
			var happyHourPrice = (product.HappyHourPrice >= 0) ? product.HappyHourPrice : discountedPrice;
			price = (happyHourPrice > discountedPrice) ? happyHourPrice : discountedPrice;

			return price;
		}

		/// <summary>
		/// Gets the product happy hour by product and day. Returns null if there is no happy hour in given day
		/// </summary>
		/// <param name="product">The product.</param>
		/// <param name="weekDay">the day of the week</param>
		/// <returns></returns>
		public static async Task<HappyHour> GetProductHappyHourByProductAndDay(Product product, int weekDay)
		{
			if (product == null) return null;

			var happyHourDbAdapter = new HappyHourDbAdapter(Constants.MySqlConnection);
			var allHappyHours = await happyHourDbAdapter.GetHappyHoursByCategoryIdAndWeekDayNumber(product.CategoryId, weekDay);

			return allHappyHours?.FirstOrDefault(happyHour => happyHour != null);
		}

		/// <summary>
		/// Gets the product happy hour by product and time. Returns null if there is no happy hour at the given time
		/// </summary>
		/// <param name="product">The product.</param>
		/// <param name="weekDay">the day of the week</param>
		/// <param name="hour"></param>
		/// <param name="minute"></param>
		/// <param name="happyHours"></param>
		/// <returns></returns>
		private static HappyHour GetProductHappyHourByProductAndTime(Product product, int weekDay, int hour, int minute, IEnumerable<HappyHour> happyHours)
		{
			if (product == null) return null;

			var minutes = hour * 60 + minute;

			var allHappyHours = happyHours
				.Where(x => x.CategoryId == product.CategoryId && x.WeekDayNumber == weekDay)
				.ToList();

			if (!allHappyHours.Any())
			{
				return null;
			}

			return allHappyHours
				.Where(happyHour => happyHour != null)
				.Select(happyHour => new {happyHour, startMinutes = (happyHour.StartHour * 60) + happyHour.StartMinute })
				.Select(happyHour => new { happyHour, endMinutes = happyHour.happyHour.EndHour * 60 + happyHour.happyHour.EndMinute })
				.Where(a => minutes > a.happyHour.startMinutes && minutes < a.endMinutes)
				.Select(a => a.happyHour.happyHour)
				.FirstOrDefault();
		}

		/// <summary>
		/// Gets the product by criteria. Products are selected when they equal all filled data fields
		/// </summary>
		/// <param name="toSelect">The lookup for the database. The fields filled are used to filter the result</param>
		/// <returns>Product matching the given criteria</returns>
		public static async Task<Product> GetProductByCriteria(Product toSelect)
		{
			return await new ProductDbAdapter(Constants.MySqlConnection).GetProductByCriteria(toSelect);
		}

		/// <summary>
		/// Gets the product with given articlenumber
		/// </summary>
		/// <param name="productPlu">The product articlenumber.</param>
		/// <returns>Product with given articlenumber</returns>
		public static async Task<Product> GetProductByPlu(string productPlu)
		{
			return await new ProductDbAdapter(Constants.MySqlConnection).GetProductByPlu(productPlu);
		}

		/// <summary>
		/// Gets the product with given id.
		/// </summary>
		/// <param name="productId">The product id.</param>
		/// <returns>Product with given id</returns>
		public static async Task<Product> GetProductById(int productId)
		{
			return await new ProductDbAdapter(Constants.MySqlConnection).GetProductById(productId);
		}

		/// <summary>
		/// Gets the products with given articlenumber.
		/// </summary>
		/// <param name="productPlu">The product articlenumber.</param>
		/// <returns>Product with given articlenumber</returns>
		public static async Task<List<Product>> GetProductsByPlu(string productPlu)
		{
			return await new ProductDbAdapter(Constants.MySqlConnection).GetProductsByPlu(productPlu);
		}

		/// <summary>
		/// Decrements the available products counter with given product id by decrement param.
		/// </summary>
		/// <param name="id">The product uid.</param>
		/// <param name="decrement">The decrement.</param>
		/// <returns></returns>
		public static async Task<int> DecrementProductConsistedById(int id, int decrement)
		{
			return await new ProductDbAdapter(Constants.MySqlConnection).DecrementProductConsistedById(id, decrement);
		}

		/// <summary>
		/// Gets all products of current store.
		/// </summary>
		/// <returns>List of current products</returns>
		public static async Task<List<Product>> GetAllProducts()
		{
			return await new ProductDbAdapter(Constants.MySqlConnection).GetAllProducts();
		}

		/// <summary>
		/// Gets all products of current store and the given category id
		/// </summary>
		/// <param name="categoryId">The category id.</param>
		/// <returns>List of current products</returns>
		private static async Task<List<Product>> GetAllProductsByCategoryId(int categoryId)
		{
			return await new ProductDbAdapter(Constants.MySqlConnection).GetAllProductsByCategoryId(categoryId);
		}

		public static async Task<List<Product>> GetProductsByBarcode(string barCode)
		{
			return await new ProductDbAdapter(Constants.MySqlConnection).GetProductsByBarcode(barCode);
		}

		public static async Task<List<int>> GetProductIdsByBarcode(string barCode)
		{
			return await new ProductDbAdapter(Constants.MySqlConnection).GetProductIdsByBarcode(barCode);
		}

		public static async Task<string> GetBarcodeByProduct(Product lookup)
		{
			return await new ProductDbAdapter(Constants.MySqlConnection).GetBarcodeFromProduct(lookup);
		}

		/// <summary>
		/// Gets the products by category pages count. Calculates how many pages will be needed to display the products
		/// </summary>
		/// <param name="categoryId">The category id.</param>
		/// <param name="categoryButtonsCount">The category buttons count.</param>
		/// <returns></returns>
		public static async Task<int> GetProductsByCategoryPagesCount(int categoryId, int categoryButtonsCount)
		{
			var pages = (double)(await GetAllProductsByCategoryId(categoryId)).Count / categoryButtonsCount;
			var fullPages = (int)Math.Floor(pages);
			return pages > Math.Floor(pages) ? fullPages + 1 : fullPages;
		}

		/// <summary>
		/// Inserts the product.
		/// </summary>
		/// <param name="product">The product.</param>
		/// <returns></returns>
		private static async Task<long> InsertProduct(Product product)
		{
			return await new ProductDbAdapter(Constants.MySqlConnection).InsertProduct(product);
		}

		/// <summary>
		/// Updates the product.
		/// </summary>
		/// <param name="product">The product.</param>
		/// <returns></returns>
		private static async Task<long> UpdateProduct(Product product)
		{
			return await new ProductDbAdapter(Constants.MySqlConnection).UpdateProduct(product);
		}

		/// <summary>
		/// Saves the given product. Updates if already existing in db or inserts if not. Checks for existing of product with product id.
		/// </summary>
		/// <param name="product">The product.</param>
		/// <returns>True if saving was successful</returns>
		public static async Task<bool> SaveProduct(Product product)
		{
			long result;
			if (await new ProductDbAdapter(Constants.MySqlConnection).GetProductById(product.Id) == null)
			{
				result = await InsertProduct(product);
			}
			else
			{
				result = await UpdateProduct(product);
			}


			return 0 < result;
		}

		/// <summary>
		/// Deletes the given product.
		/// </summary>
		/// <param name="product">The product.</param>
		/// <returns>True if deleting was successful</returns>
		public static async Task<bool> DeleteProduct(Product product)
		{
			var result = await new ProductDbAdapter(Constants.MySqlConnection).DeleteProduct(product);

			return 0 < result;
		}

		/// <summary>
		/// Deletes all products.
		/// </summary>
		/// <returns>True if deleting was successful</returns>
		public static async Task<bool> DeleteAllProducts()
		{
			var result = await new ProductDbAdapter(Constants.MySqlConnection).DeleteAllProducts();

			return 0 < result;
		}

		/// <summary>
		/// Deletes all products which are referencing the given category id.
		/// </summary>
		/// <returns>True if deleting was successful</returns>
		public static async Task<bool> DeleteProductsByCategoryId(int categoryId)
		{
			var result = await new ProductDbAdapter(Constants.MySqlConnection).DeleteProductsByCategoryId(categoryId);

			return 0 < result;
		}

		/// <summary>
		/// Gets the CSV string from list of products.
		/// </summary>
		/// <param name="productsList">The products list.</param>
		/// <returns></returns>
		public static string GetCsvFromProductsList(List<Product> productsList)
		{
			if (productsList == null) return "";
			return productsList.Where(product => product != null).Aggregate("", (current, product) => current + product.ToCsv() + Constants.LineEnd);
		}

		public static async Task<int> GetProductsCount() => await new ProductDbAdapter(Constants.MySqlConnection).GetRowCount();

		public static async Task<int> GetLastProductId() => await new ProductDbAdapter(Constants.MySqlConnection).GetLastId();

		public static async Task<int> UpdateTaxRates(int taxId, float taxValue) => await new ProductDbAdapter(Constants.MySqlConnection).UpdateTaxRates(taxId, taxValue);

		public static async Task<Dictionary<int, string>> GetBarCodes() => await new BarcodeDbAdapter(Constants.MySqlConnection).GetAllBarCodes();
	}
}
