using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using CyriLix.Interfaces;
using ExpressKasseHandelNet.Utilities;
using IxnoNo;
using IxnoNo.Wrappers;
using Newtonsoft.Json;

namespace CyriLix.HttpUtilities
{
	/// <summary>
	/// Der REST-Client der WPF-Kasse: der Client der WinForms-Kasse (ExpressKasseHandelNet), unter IHttpDataService. Wo die Schnittstelle
	/// eine andere Form verlangt (ObservableCollection statt BindingList, async statt sync), steht hier die Brücke.
	/// </summary>
	public class HttpDataService : ExpressKasseHandelNet.HttpUtilities.Services.HttpDataService, IHttpDataService
	{
		private static ObservableCollection<Product> _products;
		private static ObservableCollection<Category> _categories;
		private static ObservableCollection<CompositeOrderItem> _orders;
		private static ObservableCollection<Tax> _taxes;
		private static ObservableCollection<Customer> _customers;

		#region Listen der WPF-Ansichten

		ObservableCollection<Product> IHttpDataService.Products
		{
			get => _products ?? (_products = new ObservableCollection<Product>(Products));
			set => _products = value;
		}

		ObservableCollection<Category> IHttpDataService.Categories
		{
			get => _categories ?? (_categories = new ObservableCollection<Category>(Categories));
			set => _categories = value;
		}

		ObservableCollection<CompositeOrderItem> IHttpDataService.Orders
		{
			get => _orders ?? (_orders = new ObservableCollection<CompositeOrderItem>(Orders));
			set => _orders = value;
		}

		ObservableCollection<Tax> IHttpDataService.Taxes
		{
			get => _taxes ?? (_taxes = new ObservableCollection<Tax>(Taxes));
			set => _taxes = value;
		}

		ObservableCollection<Customer> IHttpDataService.Customers
		{
			get => _customers ?? (_customers = new ObservableCollection<Customer>(Customers));
			set => _customers = value;
		}

		#endregion

		#region Abfragen

		/// <summary>
		/// Die Konfiguration des Servers; null, solange er nicht erreichbar ist (der Start fragt bis zu zehnmal).
		/// </summary>
		public new static Config GetConfig()
		{
			try
			{
				return ExpressKasseHandelNet.HttpUtilities.Services.HttpDataService.GetConfig();
			}
			catch (Exception)
			{
				return null;
			}
		}

		Task<List<Product>> IHttpDataService.GetProductsByBarcode(string barcode) => GetProductsByBarcodeAsync(barcode);

		Task<List<CompositeOrderItem>> IHttpDataService.GetCompositeOrderItems() => GetCompositeOrderItemsAsync();

		Task<User> IHttpDataService.GetActiveUser() => GetActiveUserAsync();

		Task<string> IHttpDataService.GetLastReceiptId() => Task.Run(() => GetLastReceiptId());

		/// <summary>Kunden, deren Daten den Suchtext enthalten (leer: alle).</summary>
		public List<Customer> GetCustomers(string param) => AsyncHelpers.RunSync(() => GetCustomersAsync(param));

		public async Task<List<Customer>> GetCustomersAsync(string searchParam)
		{
			var route = string.IsNullOrEmpty(searchParam) ? "GetCustomers" : "GetCustomers?search=" + Uri.EscapeDataString(searchParam);
			var content = await RestCommunication.DownloadObjectAsync(route);
			return JsonConvert.DeserializeObject<List<Customer>>(content) ?? new List<Customer>();
		}

		public async Task<List<LevelDetail>> GetLevelDetailsByLevelAsync(Level selectedLevel) =>
			(await GetLevelDetailsAsync()).Where(x => x.LevelId == selectedLevel.Id).ToList();

		public async Task<List<Level>> GetLevelsByUserAsync(User selectedUser) =>
			(await GetLevelsAndDetailsAsync()).Where(x => x.Users == null || x.Users.Contains(selectedUser.Id)).ToList();

		public async Task<List<CompositeOrderItem>> GetCompositeOrderItemsByLevelDetailName(string levelDetailName) =>
			(await GetCompositeOrderItemsAsync()).Where(x => x.TableName == levelDetailName).ToList();

		public async Task<List<CompositeOrderItem>> GetCompositeOrderItemsByLevelDetailId(int id) =>
			(await GetCompositeOrderItemsAsync()).Where(x => x.TableId == id).ToList();

		public async Task<List<ProductSupplement>> GetSupplementByCategoryId(int categoryId) =>
			(await GetProductSupplementsAsync()).Where(x => x.CategoryId == categoryId).ToList();

		public async Task<List<ProductSupplement>> GetSupplementByAreaMode(int areaMode) =>
			(await GetProductSupplementsAsync()).Where(x => x.ModeId == areaMode).ToList();

		public async Task<Category> GetCategoryByIdAsync(int id) => (await GetCategoriesAsync()).FirstOrDefault(x => x.Id == id);

		public async Task<Area> GetAreaByModeAsync(int modeId) => (await GetAreasAsync()).FirstOrDefault(x => x.AreaMode == modeId);

		public async Task<Area> GetAreaByIdAsync(int id) => (await GetAreasAsync()).FirstOrDefault(x => x.AreaId == id);

		public async Task<LevelDetail> GetLevelDetailByIdAsync(int id) => (await GetLevelDetailsAsync()).FirstOrDefault(x => x.Id == id);

		public async Task<Level> GetLevelByIdAsync(int id) => (await GetLevelsAsync()).FirstOrDefault(x => x.Id == id);

		public async Task<User> GetUserByIdAsync(int id) => (await GetUsers()).FirstOrDefault(x => x.Id == id);

		public Task<User> GetUserBySessionIdAsync() => GetActiveUserAsync();

		public async Task<HappyHour> GetHappyHourById(int id) => (await GetHappyHoursAsync()).FirstOrDefault(x => x.Id == id);

		public async Task<Customer> GetCustomerByIdAsync(int id) => (await GetCustomersAsync(string.Empty)).FirstOrDefault(x => x.CustomerId == id);

		public async Task<Discount> GetDiscountByIdAsync(int id) => (await GetDiscountsAsync()).FirstOrDefault(x => x.DiscountId == id);

		#endregion

		#region Anmeldung

		public Task<string> LoginUserViaPasswordAsync(string password) => LoginSessionAsync(password);

		public Task<string> LoginUserViaMagneticKeyAsync(string magneticKey) => LoginSessionByMagneticKeyAsync(magneticKey);

		/// <summary>Meldet mit dem Passwort an und gibt den angemeldeten Benutzer.</summary>
		public async Task<User> GetUserByPasswordAsync(string password)
		{
			await LoginSessionAsync(password);
			return ActiveUser;
		}

		bool IHttpDataService.LoginSession(string loginPass) => !string.IsNullOrEmpty(LoginSession(loginPass)) && ActiveUser != null;

		#endregion

		#region Bestellungen und Belege

		Task<Customer> IHttpDataService.SaveCustomer(Customer toSave) => SaveCustomerSingle(toSave);

		Task<bool> IHttpDataService.InsertCancellation(ReturnedOrderItem toInsert) => InsertCancellationAsync(toInsert);

		Task<bool> IHttpDataService.ExecuteBalanceReceipt() => Task.Run(() => ExecuteBalanceReceipt());

		Task<bool> IHttpDataService.ExecuteReceiptSnippets() => Task.Run(() => ExecuteReceiptSnippets());

		public Task<CompositeOrderItem> AddOrderAsync(ProductOrderWrapper toAdd) => AddOrder(toAdd);

		CompositeOrderItem IHttpDataService.AddOrder(ProductOrderWrapper toAdd) => AddOrderSync(toAdd);

		public async Task<List<CompositeOrderItem>> AddOrders(ProductOrderWrapper toAdd) =>
			new List<CompositeOrderItem> { await AddOrder(toAdd) };

		/// <summary>
		/// true, wenn der Server den Beleg gespeichert hat: er antwortet mit dem Beleg und seiner Nummer (ohne Nummer, wenn
		/// die TSE nicht erreichbar oder die Rechnung leer war; ohne Inhalt oder mit einem Fehlertext bei einem Fehlerstatus).
		/// </summary>
		async Task<bool> IHttpDataService.SendReceipt(ReceiptWrapper toSend)
		{
			try
			{
				return !string.IsNullOrEmpty((await Task.Run(() => SendReceipt(toSend)))?.ReceiptNumber);
			}
			catch (JsonException)
			{
				return false;
			}
		}

		Task<bool> IHttpDataService.AcceptReturn(int receiptNumber) => AcceptReturnAsync(receiptNumber);

		Task<bool> IHttpDataService.ReprintReceiptByReceiptNumber(int receiptNumber) => ReprintReceiptByReceiptNumberAsync(receiptNumber);

		Task<bool> IHttpDataService.PrintTempReceipt(ReceiptWrapper toSend) => PrintTempReceiptAsync(toSend);

		Task<bool> IHttpDataService.CheckDemo() => CheckDemoAsync();

		#endregion
	}
}
