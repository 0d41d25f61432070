/*
 * Runs the checkout step of a sale: it holds the items being billed, their total, the money
 * tendered and the change, and a PaidOrders object that is filled in and sent as a receipt.
 * SetSoldProducts loads the items, computes the discounted total and resets the order. The
 * on-screen keypad commands edit text through InEdit, which ActiveEdit routes either to MoneyGiven
 * or to the order's tipping money. Toggle commands flip private flags and the matching check-mark
 * strings, and these flags go into the receipt. ExecuteAccept checks the input, completes the
 * order, sends it through IHttpDataService and, on success, resets this object and refreshes the
 * sales and split-payment view models. ExecuteTempReceipt fills the same order fields but prints
 * an interim receipt.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IxnoNo;
using IxnoNo.Messages;
using IxnoNo.Wrappers;
using CyriLix.Utility;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using Microsoft.Practices.ServiceLocation;
using CyriLix.Interfaces;

namespace CyriLix.ViewModel
{
    public class BillingViewModel : ViewModelBase
    {
		// Booleans

		private bool _shipmentReceipt;
		/// <summary>
		/// Toggled by PrintAllowanceReceipt and passed to ReceiptWrapper.AllowanceReceipt. It is
		/// cleared after a successful send and after an interim receipt.
		/// </summary>
		private bool _allowanceReceipt;
		/// <summary>
		/// Created only when the config enables the game. Its Created event triggers
		/// GameWatch_Created.
		/// </summary>
		private FileSystemWatcher _gameWatch;
		private bool _showEcDialog;
	    private Task<bool> _ecPayment;
	    private string _ecMessageCallback;
		private bool _showShipmentDialog;
	    private string _shipmentAddress;
	    private bool _noPrintReceipt;
        // Resources

        #region Resources

        // Data Objects
	    private Customer _activeCustomer;
		private string _paymentMode = PaidOrders.PaymentModeCasch;
		/// <summary>
		/// Kept as text because the keypad builds it one character at a time. Every comparison
		/// against Total parses it with float.Parse in the current culture.
		/// </summary>
		private string _moneyGiven;
		private float _change;
		private float _total;

		/// <summary>
		/// Created lazily by BillingItems, so Count checks never see null.
		/// </summary>
		private List<SoldProduct> _billingItems;

		private PaidOrders _order;	    
	    /// <summary>
	    /// Selects the value the keypad edits: 0 means MoneyGiven and 1 means Order.TippingMoney.
	    /// Any other value makes InEdit read as empty and ignore writes.
	    /// </summary>
	    private int _activeEdit;
	    /// <summary>
	    /// The Mark fields are UI strings. Each one is either empty or a check-mark glyph, kept in
	    /// step with a flag or mode.
	    /// </summary>
	    private string _inHouseMark = string.Empty;
	    private string _takeAwayMark = string.Empty;
	    private string _noReceiptMark = string.Empty;
	    private string _ecPaymentMark;
	    private string _printShipmentReceiptMark;
	    private string _printAllowanceReceiptMark;

		// Commands
		private RelayCommand _printShipmentReceipt;
		private RelayCommand _printAllowanceReceipt;
		private RelayCommand _cancel;
	    private IAsyncCommand _accept;
	    private IAsyncCommand _printInvoiceAsync;
		private RelayCommand _tempReceipt;

        #endregion 

        // Services
        #region Services
	    private readonly IFrameNavigationService _navigationService;
	    private readonly IHttpDataService _httpDataService;
		private readonly IDeviceService _deviceService;
        #endregion
        // View presentation
        #region ViewPresentation

	    public bool DisableEcPayment => _httpDataService.CurrentConfig.DisableEcPayment;
	    public bool DisableTakeAwayKey => _httpDataService.CurrentConfig.DisableTakeAwayKey;
	    public bool DisableNoReceiptKey => _httpDataService.CurrentConfig.DisableNoReceiptKey;
	    public bool DisableTempReceipt => _httpDataService.CurrentConfig.DisableTempReceipt;
	    public bool DisableDeliveryAddress => _httpDataService.CurrentConfig.DisableDeliveryAddress;
	    public bool DisableDeliveryNote => _httpDataService.CurrentConfig.DisableDeliveryNote;
	    public bool DisableBusinessReceiptInInvoice => _httpDataService.CurrentConfig.DisableBusinessReceiptInInvoice;
        /// <summary>
        /// Resolved from the service locator on every get. The constructor registers
        /// DiscountViewModel with SimpleIoc so that this lookup can succeed.
        /// </summary>
        public DiscountViewModel DiscountVm => ServiceLocator.Current.GetInstance<DiscountViewModel>();

	    public string EcMessageCallback
	    {
	        get => _ecMessageCallback;
	        set
	        {
	            _ecMessageCallback = value; RaisePropertyChanged();
	        }
	    }

	    public bool ShowEcDialog
		{
			get => _showEcDialog;
			set
			{
				_showEcDialog = value; RaisePropertyChanged();
			}
		}

        public bool ShowShipmentDialog
        {
	        get => _showShipmentDialog;
	        set
	        {
		        _showShipmentDialog = value;
				RaisePropertyChanged();
	        }
        }

        public string ShipmentAddress
        {
			get => _shipmentAddress;
			set
			{
				_shipmentAddress = value; RaisePropertyChanged();
			}
        }

        public bool NoPrintReceipt
        {
			get => _noPrintReceipt;
			set
			{
				_noPrintReceipt = value; RaisePropertyChanged();
			} 
        }

        public Customer ActiveCustomer
		{
			get => _activeCustomer;
			set
			{
				_activeCustomer = value;
				RaisePropertyChanged();
			}
		}

	    /// <summary>
	    /// The setter recomputes Change as given minus total, clamped at zero. For example, with a
	    /// total of 12.50, "20" gives 7.50 and "10" gives 0. Change is only recomputed here, so
	    /// code that changes Total must set MoneyGiven afterwards, as SetSoldProducts does. Text
	    /// that float.Parse cannot read throws before the notification is raised.
	    /// </summary>
	    public string MoneyGiven
	    {
	        get => _moneyGiven;
	        set
	        {
	            _moneyGiven = value;
	            if (float.Parse(_moneyGiven) <= _total) { Change = 0; } else
	            {
	                Change = float.Parse(_moneyGiven) - _total;
	            }
	            RaisePropertyChanged();
	        }
	    }

		public float Change
		{
			get => _change;
			set
			{
			    _change = value;
				RaisePropertyChanged();
			}
		}

		public float Total
		{
			get => _total;
			set
			{
				// Skips the notification when the value is unchanged. SetSoldProducts accumulates
				// through this setter, so each item addition raises a notification.
				if (_total == value)
				{
					return;
				}

				_total = value;
				RaisePropertyChanged();
			}
		}

		public List<SoldProduct> BillingItems
		{
			get
			{
				return _billingItems ?? (_billingItems = new List<SoldProduct>());
			}
			set
			{
				if (_billingItems == value)
				{
					return;
				}

				_billingItems = value;
				RaisePropertyChanged();
			}
		}

		public PaidOrders Order
		{
			get => _order;
			set
			{
				if (_order == value)
				{
					return;
				}

				_order = value;
				RaisePropertyChanged();
			}
		}

	    public int ActiveEdit
	    {
	        get => _activeEdit;
	        set
	        {
	            if (_activeEdit == value)
	            {
	                return;
	            }

	            _activeEdit = value;
	            RaisePropertyChanged();
	        }
	    }

	    /// <summary>
	    /// Reading returns the text of the selected field, and writing stores into it. In case 1
	    /// the value is parsed into a float and read back through ToString, so the text does not
	    /// survive the round trip as typed.
	    /// </summary>
	    public string InEdit
	    {
	        get
	        {
	            switch (ActiveEdit)
	            {
	                case 0:
	                    return MoneyGiven;
	                case 1:
	                    return Order.TippingMoney.ToString();
	                default:
	                    return "";
	            }
	        }
	        set
	        {
	            switch (ActiveEdit)
	            {
	                case 0:
	                    MoneyGiven = value;
	                    break;
	                case 1:
	                    Order.TippingMoney = float.Parse(value);
	                    break;
	            }
	        }
	    }

	    public string InHouseMark
	    {
		    get => _inHouseMark;
			    set
		    {
			    _inHouseMark = value;
				RaisePropertyChanged();
		    }
	    }

	    public string TakeAwayMark
	    {
		    get => _takeAwayMark;
			    set
		    {
			    _takeAwayMark = value;
				RaisePropertyChanged();
		    }
	    }

	    public string NoReceiptMark
	    {
		    get => _noReceiptMark;
			    set
		    {
			    _noReceiptMark = value;
				RaisePropertyChanged();
		    }
	    }

	    public string EcPaymentMark
	    {
		    get => _ecPaymentMark;
			    set
		    {
			    _ecPaymentMark = value;
				RaisePropertyChanged();
		    }
	    }

	    public string PrintShipmentReceiptMark
	    {
		    get => _printShipmentReceiptMark;
			    set
		    {
			    _printShipmentReceiptMark = value;
				RaisePropertyChanged();
		    }
	    }

	    public string PrintAllowanceReceiptMark
	    {
		    get => _printAllowanceReceiptMark;
			    set
		    {
			    _printAllowanceReceiptMark = value;
				RaisePropertyChanged();
		    }
	    }

	    /// <summary>
	    /// The two branches together flip _shipmentReceipt and set the mark to match. The command
	    /// is created once and cached.
	    /// </summary>
	    public RelayCommand PrintShipmentReceipt => _printShipmentReceipt ??
	                                                (_printShipmentReceipt = new RelayCommand(() =>
		                                                {
			                                                if (_shipmentReceipt)
			                                                {
				                                                _shipmentReceipt = !_shipmentReceipt;
				                                                PrintShipmentReceiptMark = "";
			                                                }
			                                                else if (!_shipmentReceipt)
			                                                {
				                                                _shipmentReceipt = !_shipmentReceipt;
				                                                PrintShipmentReceiptMark = "🗸";
			                                                }
		                                                }));
	    /// <summary>
	    /// Flips _allowanceReceipt and its mark in the same way as PrintShipmentReceipt.
	    /// </summary>
	    public RelayCommand PrintAllowanceReceipt => _printAllowanceReceipt ??
	                                                 (_printAllowanceReceipt = new RelayCommand(() =>
		                                                 {
			                                                 if (_allowanceReceipt)
			                                                 {
				                                                 _allowanceReceipt = !_allowanceReceipt;
				                                                 PrintAllowanceReceiptMark = "";

			                                                 }
			                                                 else if (!_allowanceReceipt)
			                                                 {
				                                                 _allowanceReceipt = !_allowanceReceipt;
				                                                 PrintAllowanceReceiptMark = "🗸";
			                                                 }
		                                                 }));

	    /// <summary>
	    /// Hides the billing overlay on both the sales page and the split-payment view model. No
	    /// order or tender state is reset.
	    /// </summary>
	    public RelayCommand Cancel => _cancel ?? (_cancel = new RelayCommand(() =>
		                              {
			                              ServiceLocator.Current.GetInstance<SalesPageViewModel>().ShowBilling = false;
			                              ServiceLocator.Current.GetInstance<SplitPaymentViewModel>().ShowBilling = false;
		                              }));

	    public IAsyncCommand Accept =>
		    _accept ?? (_accept = new AsyncCommand(ExecuteAccept, null));

	    public IAsyncCommand PrintInvoiceAsync =>
		    _printInvoiceAsync ?? (_printInvoiceAsync = new AsyncCommand(ExecuteInvoice, null));

	    /// <summary>
	    /// Creates the command once. It prints an interim receipt without finishing the sale.
	    /// </summary>
	    public RelayCommand TempReceipt => _tempReceipt ?? (_tempReceipt = new RelayCommand(ExecuteTempReceipt));

	    /// <summary>
	    /// A new command is built on every get. Mode 1 is the value this class uses when the order
	    /// is not take-away, and each press swaps between mode 1 and the take-away mode.
	    /// </summary>
	    public RelayCommand ToggleTakeAway => new RelayCommand(() =>
	    {
		    if (Order.OrderMode == 1)
		    {
			    Order.OrderMode = Receipt.OrderModeTakeAway;
			    TakeAwayMark = "🗸";
		    }
		    else
		    {
			    Order.OrderMode = 1;
			    TakeAwayMark = "";
		    }
        });
        #endregion 
        // Constructors
        #region Constructors

        public BillingViewModel(IFrameNavigationService navigationService, IHttpDataService httpDataService, IDeviceService deviceService)
	    {
		    // The three services are stored for use by every later method.
		    _navigationService = navigationService;
		    _httpDataService = httpDataService;
			_deviceService = deviceService;

		    // Starts with an empty order and "0" tendered, so later float.Parse calls get
		    // parseable text and Change starts at zero.
		    Order = new PaidOrders();
		    MoneyGiven = "0";
		    Change = 0;

		    var mainVm = ServiceLocator.Current.GetInstance<MainViewModel>();

		    ActiveCustomer = _httpDataService.ActiveCustomer;

		    // Registers DiscountViewModel so that DiscountVm and the "Discount" page can resolve
		    // it.
		    SimpleIoc.Default.Register<DiscountViewModel>();

		    // Any exception while the watcher is being set up, such as a missing directory, is
		    // swallowed, and the watcher is then not attached.
		    if (_httpDataService.CurrentConfig.EnableGame)
		    {
			    try
			    {
				    _gameWatch = new FileSystemWatcher()
				    {
					    Path = _httpDataService.CurrentConfig.GameDirectory,
					    EnableRaisingEvents = true
				    };
				    _gameWatch.Created += GameWatch_Created;
			    }
			    catch (Exception)
			    {
				    // ignored
			    }
		    }
			// DispatcherHelper must be initialised before GameWatch_Created can marshal work to
			// the UI thread with CheckBeginInvokeOnUI. A failure here is ignored.
			try
			{
				DispatcherHelper.Initialize();
			}
			catch (Exception)
			{
				// ignored
			}
		}

	    /// <summary>
	    /// Runs on the watcher's thread. The Created event can fire while the file is still being
	    /// written, so the handler waits 200 ms before it reads the first line and splits it on
	    /// ';'. Read errors are swallowed. It then queues ExecuteNonStatic on the UI thread and
	    /// deletes the file.
	    /// </summary>
	    private static void GameWatch_Created(object sender, FileSystemEventArgs e)
	    {
		    List<string> payment;
		    try
		    {
			    Thread.Sleep(200);
			    string firstLine;
			    using (StreamReader reader = new StreamReader(e.FullPath))
			    {
				    firstLine = reader.ReadLine();
			    }
			    payment = firstLine.Split(new[] { ';' }).ToList();
		    }
		    catch (Exception)
		    {
			    // ignored
		    }
		    DispatcherHelper.CheckBeginInvokeOnUI(ExecuteNonStatic);
		    File.Delete(e.FullPath);
	    }
	    /// <summary>
	    /// Connects the static event handler to the BillingViewModel instance held by the service
	    /// locator. Any exception is swallowed.
	    /// </summary>
	    public static void ExecuteNonStatic()
	    {
		    try
		    {
			    ServiceLocator.Current.GetInstance<BillingViewModel>().ExecuteAccept().RunSynchronously();
		    }
		    catch (Exception)
		    {
			    // ignored
		    }
	    }
        #endregion 
        // Methods
        #region Methods

        public void SetSoldProducts(List<SoldProduct> param, List<CompositeOrderItem> precursorList)
	    {

			// The total is the sum of (Price + AdditionsPrice) × Count, reduced by the customer's
			// percentage discount. For example, 2 × (3.00 + 0.50) plus 1 × 5.00 gives 12.00, and a
			// 10 % discount gives 12.00 − 1.20 = 10.80. With no active customer, the null access
			// is caught and the total stays undiscounted.
			BillingItems = param;
		    ActiveCustomer = _httpDataService.ActiveCustomer;

		    Total = 0;
		    foreach (SoldProduct i in BillingItems)
		    {
			    Total += (i.Price + i.AdditionsPrice) * i.Count;
		    }

		    try
		    {
			    Total = Total - (Total/100*_httpDataService.ActiveCustomer.CustomerDiscount);
			}
		    catch (Exception)
		    {
				// ignored
		    }

			// Raised explicitly because the setter skips notification when the same list instance
			// is passed in again.
			RaisePropertyChanged("BillingItems");

		    // A fresh order is created for each bill. MoneyGiven is reset after Total is final, so
		    // Change becomes 0.
		    Order = new PaidOrders();
		    MoneyGiven = "0";
		    Change = 0;
			Order.OrderMode = 1;
			TakeAwayMark = "";
			EcPaymentMark = "";

			// The call is not awaited, so the try/catch only catches exceptions thrown before the
			// task is returned.
			string line1 = "Zu zahlen: " + Total.ToString("F2");
			try
			{
				_deviceService.PrintToCustomerDisplayAsync(new List<string> { line1, "" });
			}
			catch (Exception)
			{
				// ignored
			}

			// The active level's take-out flag decides the order mode, replacing the default that
			// was set just above.
			if (_httpDataService.ActiveLevel.TakeoutOrder)
		    {
			    Order.OrderMode = Receipt.OrderModeTakeAway;
			    TakeAwayMark = "🗸";
		    }
		    else
		    {
			    Order.OrderMode = 1;
			    TakeAwayMark = "";
		    }
		    // A null list keeps the previous Precursors.
		    if (precursorList != null)
			{
				Precursors = precursorList;
			}
	    }

	    /// <summary>
	    /// A public entry point for the private ExecuteAccept.
	    /// </summary>
	    public async Task ExecuteAcceptExternal()
	    {
		    await ExecuteAccept();
	    }

		/// <summary>
		/// ExecuteAccept returns no outcome. The lookup message carries whatever receipt id the
		/// service reports as last.
		/// </summary>
		public async Task ExecuteInvoice()
	    {
		    await ExecuteAccept();

		    var msg = new InvoiceLookupMessage(await _httpDataService.GetLastReceiptId());
		    MessengerInstance.Send(msg);
	    }

	    /// <summary>
	    /// The checks run in this order: the user must be allowed to print receipts, there must be
	    /// items, and the tender must be either 0 (treated as the exact amount) or at least Total.
	    /// For example, with a total of 10.80, "5" returns early, while "0" continues and is later
	    /// raised to 10.80.
	    /// </summary>
	    private async Task ExecuteAccept()
        {
	        if (!_httpDataService.ActiveUser.CanPrintReceipt)
		        return;

			if (BillingItems.Count == 0) { return; }
		    if (float.Parse(MoneyGiven) != 0.0 && float.Parse(MoneyGiven) < Total) { return; }

            SalesPageViewModel sales = ServiceLocator.Current.GetInstance<SalesPageViewModel>();
            SplitPaymentViewModel split = ServiceLocator.Current.GetInstance<SplitPaymentViewModel>();
            MainViewModel main = ServiceLocator.Current.GetInstance<MainViewModel>();

		    // Captured before both overlays are hidden, because the navigation after a successful
		    // send depends on it.
		    bool isSplit = split.ShowBilling;
            sales.ShowBilling = false;
            split.ShowBilling = false;


		    // When configured, receipt snippets are executed before the order is built. Failures
		    // are ignored.
		    if (_httpDataService.CurrentConfig.PrintSingleBonItemsAfterBon)
		    {
			    try
			    {
				    await _httpDataService.ExecuteReceiptSnippets();
			    }
			    catch (Exception) { }
		    }

			// The order number is the current time in milliseconds since the epoch. It is stamped
			// on every item below.
			Order.PaymentOrdersNumber = DateUtility.ToMillisecondEpoch(DateTime.Now).ToString();
			double sum = 0;

		    // The customer is re-read from the service so that the discount, number and comment
		    // copied into the order are current.
		    ActiveCustomer = _httpDataService.ActiveCustomer;
			if (ActiveCustomer != null)
		    {
			    Order.CustomerDiscount = ActiveCustomer.CustomerDiscount;
			    Order.CustomerNumber = ActiveCustomer.CustomerId.ToString();
			    Order.CustomerText = ActiveCustomer.CustomerComment;
		    }

			Order.Date = DateUtility.ToMillisecondEpoch(DateTime.Now);

            if (float.Parse(MoneyGiven) < Total) // assume nobody gives you less money than he must pay
            {
                Order.MoneyGiven = Total;
            }

            User user = _httpDataService.ActiveUser;

			// Adds up the undiscounted gross and stamps the discount percentage on each item.
			// Total already holds the discounted amount from SetSoldProducts.
			if (Order.CustomerDiscount > 0)
		    {
			    foreach (SoldProduct i in BillingItems)
			    {
				    sum += (i.Price + i.AdditionsPrice)*i.Count;
				    i.Discount = Order.CustomerDiscount;
			    } 
		    }

			Order.Summ = Total;	    

		    if (Order.CustomerDiscount > 0)
		    {
			    try
			    {
					// With a gross of 12.00 and a Total of 10.80, DiscountSum is 1.20 and Summ is
					// 12.00 − 1.20 = 10.80. The discount line is appended to BillingItems itself,
					// so the list passed to SetSoldProducts grows as well.
					Order.DiscountSum = (float)(sum - Total);
				    Order.Summ = float.Parse((sum - Order.DiscountSum).ToString());
			        BillingItems.Add(new SoldProduct()
			        {
			            Name = "Kundenrabbat " + Order.CustomerDiscount + "% zu Knr. " + Order.CustomerNumber,
			            Price = float.Parse(Order.DiscountSum.ToString())
			        });

				} catch (Exception) {}
		    }

		    Order.PersonnelId = user.Id;
		    Order.PersonnelName = user.Name;
		    
			// This overwrites the earlier assignment with the parsed tender, and the next line
			// raises it to Total again. The net result is the larger of the tender and Total.
			Order.MoneyGiven = float.Parse(MoneyGiven);
		    Order.Paid = true;
		    Order.ReturnMoney = Change;
		    if (float.Parse(MoneyGiven) < Total) { Order.MoneyGiven = Total; }

		    if (string.IsNullOrWhiteSpace(Order.PaymentMode))
		    {
			    Order.PaymentMode = PaidOrders.PaymentModeCasch;
		    }

			Order.LevelDetailId = _httpDataService.ActiveLevelDetail.Id;
		    Order.LevelDetailText = _httpDataService.ActiveLevelDetail.Description;

		    // The order number is stamped on each item, and the unit counts are added up. Any
		    // discount line appended above is included in both.
		    int itemPoints = 0;
		    foreach (SoldProduct i in BillingItems)
		    {
			    i.PaymentOrderNumber = Order.PaymentOrdersNumber;
				itemPoints += i.Count;
			}
			Order.ProductCount = itemPoints;

			var receipt = new ReceiptWrapper
		    {
				Order = Order,
				OrderProducts = BillingItems,
				OrderPrecursors = Precursors,
				NoPrint = NoPrintReceipt,
				AllowanceReceipt = _allowanceReceipt,
				ShipmentReceipt = _shipmentReceipt,
				ShipmentAddress = ShipmentAddress,
				ActiveCustomer = _httpDataService.ActiveCustomer,
		    };

		    // On a failed send none of the reset below runs, but the overlays are already hidden
		    // and the order refresh at the end still happens.
		    if (await _httpDataService.SendReceipt(receipt))
		    {
				CleanupOrders();
				sales.CalcSum();
				ActiveCustomer = null;

				_httpDataService.ActiveCustomer = null;
			    MoneyGiven = "0";
			    _httpDataService.ActiveCustomer = null;
			    _allowanceReceipt = false;
			    PrintAllowanceReceiptMark = "";
			    _shipmentReceipt = false;
				ShipmentAddress = string.Empty;
				PrintShipmentReceiptMark = "";
			    split.SplitSum = 0;
			    split.SplitPaymentProducts = new ObservableCollection<CompositeOrderItem>();
			    // AsyncHelpers.RunSync blocks until the composite order items have been fetched.
			    _httpDataService.Orders =
				    new ObservableCollection<CompositeOrderItem>(
					    AsyncHelpers.RunSync(_httpDataService.GetCompositeOrderItems));

			    sales.UpdateOrders();
			    sales.CalcSum();

			    _httpDataService.Products =
				    new ObservableCollection<Product>(AsyncHelpers.RunSync(_httpDataService.GetProductsAsync));
			    // Copies ProductConsisted from the freshly loaded products into the view's items,
			    // matching them by Id. First throws if a view item has no match.
			    foreach (var product in sales.ProductsView)
			    {
				    ((Product) product).ProductConsisted = _httpDataService.Products.First(x => x.Id == ((Product) product).Id).ProductConsisted;
				}

			    sales.ProductsView.Refresh();

		        Order.PaymentMode = PaidOrders.PaymentModeCasch;
		        EcPaymentMark = "";
		        ShowEcDialog = false;

		        // Navigation applies only to non-split payments. Logout, back to levels and level
		        // details are checked in that order. The first two return early and skip the final
		        // refresh and greeting.
		        if (!isSplit)
			    {
				    if (_httpDataService.CurrentConfig.AfterReceiptLogout)
				    {
					    _httpDataService.Orders =
						    new ObservableCollection<CompositeOrderItem>(
							    AsyncHelpers.RunSync(_httpDataService.GetCompositeOrderItems));
					    sales.UpdateOrders();
					    sales.CalcSum();
					    main.ExecuteLogout();
						return;
					}

				    if (_httpDataService.CurrentConfig.AfterReceiptGotoLevels)
				    {
					    _httpDataService.Orders =
						    new ObservableCollection<CompositeOrderItem>(
							    AsyncHelpers.RunSync(_httpDataService.GetCompositeOrderItems));
					    sales.UpdateOrders();
					    sales.CalcSum();
					    main.ExecuteBackToLevel();
					    return;
				    }

				    if (_httpDataService.CurrentConfig.AfterReceiptGotoLevelDetails)
				    {
					    _httpDataService.Orders =
						    new ObservableCollection<CompositeOrderItem>(
							    AsyncHelpers.RunSync(_httpDataService.GetCompositeOrderItems));
					    sales.UpdateOrders();
					    sales.CalcSum();
					    MessengerInstance.Send(new List<LevelDetail>(_httpDataService.ActiveLevel.LevelDetails));
					}
			    }

				// Applies to any successful send, split or not. It sends a LevelDetail message
				// whose Name is built from the user id and GenerateRate.CashRegisterKey.
				if (_httpDataService.CurrentConfig.SoftwareEdition.ToLower().Contains("handel") &&
				    !_httpDataService.ActiveLevel.Name.ToLower().Contains("sofort"))
			    {
					if (_httpDataService.CurrentConfig.SoftwareEdition.ToLower().Contains("handel"))
				    {
					    MessengerInstance.Send(new LevelDetail()
					    {
						    Name = _httpDataService.ActiveUser.Id + GenerateRate.CashRegisterKey(),
						    Description = "Sofortverkauf",
						    Id = -125,
						    LevelId = _httpDataService.ActiveLevel.Id,
					    });
				    }
			    }
		    }

			// Runs after a failed send too, and after a successful one that did not navigate away.
			sales.QuantityVm.Quantity = 0;
			_httpDataService.Orders =
				new ObservableCollection<CompositeOrderItem>(
					AsyncHelpers.RunSync(_httpDataService.GetCompositeOrderItems));
			sales.UpdateOrders();
			sales.CalcSum();
			await _deviceService.PrintCustomerDisplayGreetingAsync();
	    }

	    /// <summary>
	    /// Follows ExecuteAccept's checks except for the print permission. It fills the same order
	    /// fields, but without a discount line item, and prints an interim receipt instead of
	    /// sending one. The Order and items are kept, and the ActiveCustomer property itself is not
	    /// cleared.
	    /// </summary>
	    public void ExecuteTempReceipt()
	    {
		    if (BillingItems.Count == 0) { return; }
		    if (float.Parse(MoneyGiven) != 0.0 && float.Parse(MoneyGiven) < Total) { return; }


		    SalesPageViewModel sales = ServiceLocator.Current.GetInstance<SalesPageViewModel>();
		    SplitPaymentViewModel split = ServiceLocator.Current.GetInstance<SplitPaymentViewModel>();
		    MainViewModel mainVm = ServiceLocator.Current.GetInstance<MainViewModel>();
			sales.ShowBilling = false;
		    split.ShowBilling = false;

		    float undiscountedSum = 0;
            Order.PaymentOrdersNumber = DateUtility.ToMillisecondEpoch(DateTime.Now).ToString();

		    ActiveCustomer = _httpDataService.ActiveCustomer;
		    if (ActiveCustomer != null)
		    {
			    Order.CustomerDiscount = ActiveCustomer.CustomerDiscount;
			    Order.CustomerNumber = ActiveCustomer.CustomerNumber;
			    Order.CustomerText = ActiveCustomer.CustomerComment;
		    }
		    Order.Date = DateUtility.ToMillisecondEpoch(DateTime.Now);

		    if (float.Parse(MoneyGiven) < Total) // assume nobody gives you less money than he must pay
		    {
			    Order.MoneyGiven = Total;
		    }

		    User user = _httpDataService.ActiveUser;

		    if (Order.CustomerDiscount != 0)
		    {
			    foreach (SoldProduct i in BillingItems)
			    {
				    undiscountedSum = undiscountedSum + ((i.Price + i.AdditionsPrice) * i.Count);
				    i.Discount = Order.CustomerDiscount;
			    }
		    }
		    Order.Summ = Total;
		    if (Order.CustomerDiscount != 0)
		    {
			    try
			    {
				    // With a gross of 12.00 and a Total of 10.80, this records 1.20.
				    Order.DiscountSum = undiscountedSum - Total;
			    }
			    catch (Exception) {}
		    }
		    Order.PersonnelId = user.Id;
		    Order.PersonnelName = user.Name;
		    
		    Order.MoneyGiven = float.Parse(MoneyGiven);
		    Order.Paid = true;
		    Order.ReturnMoney = Change;
		    if (string.IsNullOrWhiteSpace(Order.PaymentMode))
		    {
			    Order.PaymentMode = PaidOrders.PaymentModeCasch;
		    }

		    Order.LevelDetailId = _httpDataService.ActiveLevelDetail.Id;
		    Order.LevelDetailText = _httpDataService.ActiveLevelDetail.Description;

		    int itemPoints = 0;
		    foreach (SoldProduct i in BillingItems)
		    {
			    i.PaymentOrderNumber = Order.PaymentOrdersNumber;
			    itemPoints += i.Count;
			}
			Order.ProductCount = itemPoints;
		    // The literal receipt number marks this order as the interim kind for
		    // PrintTempReceipt.
		    Order.ReceiptNumber = "ZWISCHENRECHNUNG";
		    _httpDataService.PrintTempReceipt(new ReceiptWrapper {Order = Order, OrderProducts = BillingItems});
		    MoneyGiven = "0";
		    _httpDataService.ActiveCustomer = null;
		    _allowanceReceipt = false;
		    PrintAllowanceReceiptMark = "";
		    _shipmentReceipt = false;

		    PrintShipmentReceiptMark = "";
		    NoPrintReceipt = false;
		    sales.ShowBilling = false;
		    split.ShowBilling = false;


	    }

	    /// <summary>
	    /// Replaces the split-payment list with an empty collection only when it holds items.
	    /// </summary>
	    private void CleanupOrders()
	    {
		    SalesPageViewModel sales = ServiceLocator.Current.GetInstance<SalesPageViewModel>();
		    SplitPaymentViewModel split = ServiceLocator.Current.GetInstance<SplitPaymentViewModel>();

		    if (split.SplitPaymentProducts.Count != 0)
		    {
			    split.SplitPaymentProducts = new ObservableCollection<CompositeOrderItem>();
		    }
		}

        #endregion 
        // Commands
        #region Commands

        // button stuff

        public RelayCommand SetPrintNoReceipt => new RelayCommand(() =>
													  {
														  // A new command is built on every get. It toggles
														  // NoPrintReceipt, which goes into
														  // ReceiptWrapper.NoPrint, and keeps the mark in
														  // step.
														  if (NoPrintReceipt)
														  {
															  NoPrintReceipt = false;
															  NoReceiptMark = "";
															  return;
														  }
														  NoReceiptMark = "🗸";
														  NoPrintReceipt = true;
													  });

        /// <summary>
        /// Cash switches to EC card and any other mode switches to cash. The built-in EC dialog is
        /// closed either way.
        /// </summary>
        public RelayCommand SetEcPayment => new RelayCommand(() =>
		{
			if (Order.PaymentMode == PaidOrders.PaymentModeCasch)
			{
				Order.PaymentMode = PaidOrders.PaymentModeEcCard;
				EcPaymentMark = "🗸";
				ShowEcDialog = false;
			}
			else
			{
				Order.PaymentMode = PaidOrders.PaymentModeCasch;
				EcPaymentMark = "";
				ShowEcDialog = false;
			}
		});
		
		/// <summary>
		/// Resets the order to cash and closes the dialog.
		/// </summary>
		public RelayCommand CancelEcPayment => new RelayCommand(() =>
		{
				Order.PaymentMode = PaidOrders.PaymentModeCasch;
				EcPaymentMark = "";
				ShowEcDialog = false;
		});

		/// <summary>
		/// With a ZVT terminal, the payment goes ahead when GenerateRate.CheckZvtTerminal passes or
		/// the precursor total is at most 5. The EcPaymentMessage is sent and its State is read
		/// back after Send returns. When State is Ok, the order is marked as EC and accepted at
		/// once. Without a ZVT terminal, the built-in dialog is shown.
		/// </summary>
		public RelayCommand ShowEcPaymentDialog => new RelayCommand(async () =>
		{
			if (_httpDataService.CurrentConfig.UseZvtTerminal)
			{
				if (GenerateRate.CheckZvtTerminal() || Precursors.Sum(x => x.FullPrice) <= 5f)
				{
					EcPaymentMessage msg = new EcPaymentMessage {EcPort = _httpDataService.CurrentConfig.EcTerminalPort};
					MessengerInstance.Send(msg);
					if (msg.State == DialogState.Ok)
					{
						Order.PaymentMode = PaidOrders.PaymentModeEcCard;
						EcPaymentMark = "🗸";
						await ExecuteAccept();
					}
				}
			}
			else
			{
				ShowEcDialog = true;
			}
	    });

        /// <summary>
        /// Appends the current culture's decimal separator once, and only when some text already
        /// exists.
        /// </summary>
        public RelayCommand ComaButton => new RelayCommand(() =>
        {
			if (!string.IsNullOrWhiteSpace(InEdit))
			{
				if (!InEdit.Contains(Convert.ToChar(Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator)))
					InEdit += Convert.ToChar(Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator).ToString();
			}
		});

	    /// <summary>
	    /// Input of more than 8 characters is ignored, and a lone "0" is replaced rather than
	    /// extended. Once two digits follow a '.', no more digits are added: "12.3" becomes
	    /// "12.31", but "12.34" stays as it is. Button02 to Button09 repeat this with their own
	    /// digits.
	    /// </summary>
	    public RelayCommand Button01 => new RelayCommand(() =>
	    {
			if (InEdit.Length > 8) { return; }
		    if (InEdit.Equals("0"))
		    {
			    InEdit = "1";
		    }
			else if (InEdit.Contains("."))
			{
				string[] parts = InEdit.Split('.');
				if (parts.Length == 2 && parts[1].Length == 2)
				{
					return;
				}
				InEdit = InEdit + "1";
			}
			else
			{
				InEdit = InEdit + "1";
			}
		});

	    public RelayCommand Button02 => new RelayCommand(() =>
	    {
			if (InEdit.Length > 8) { return; }
		    if (InEdit.Equals("0"))
		    {
			    InEdit = "2";
		    }
			else if (InEdit.Contains("."))
			{
				string[] parts = InEdit.Split('.');
				if (parts.Length == 2 && parts[1].Length == 2)
				{
					return;
				}
				InEdit = InEdit + "2";
			}
			else
			{
				InEdit = InEdit + "2";
			}
		});

	    public RelayCommand Button03 => new RelayCommand(() =>
	    {
			if (InEdit.Length > 8) { return; }
		    if (InEdit.Equals("0"))
		    {
			    InEdit = "3";
		    }
			else if (InEdit.Contains("."))
			{
				string[] parts = InEdit.Split('.');
				if (parts.Length == 2 && parts[1].Length == 2)
				{
					return;
				}
				InEdit = InEdit + "3";
			}
			else
			{
				InEdit = InEdit + "3";
			}
		});

	    public RelayCommand Button04 => new RelayCommand(() =>
	    {
			if (InEdit.Length > 8) { return; }
		    if (InEdit.Equals("0"))
		    {
			    InEdit = "4";
		    }
			else if (InEdit.Contains("."))
			{
				string[] parts = InEdit.Split('.');
				if (parts.Length == 2 && parts[1].Length == 2)
				{
					return;
				}
				InEdit = InEdit + "4";
			}
			else
			{
				InEdit = InEdit + "4";
			}
		});

	    public RelayCommand Button05 => new RelayCommand(() =>
	    {
			if (InEdit.Length > 8) { return; }
		    if (InEdit.Equals("0"))
		    {
			    InEdit = "5";
		    }
			else if (InEdit.Contains("."))
			{
				string[] parts = InEdit.Split('.');
				if (parts.Length == 2 && parts[1].Length == 2)
				{
					return;
				}
				InEdit = InEdit + "5";
			}
			else
			{
				InEdit = InEdit + "5";
			}
		});

	    public RelayCommand Button06 => new RelayCommand(() =>
	    {
			if (InEdit.Length > 8) { return; }
		    if (InEdit.Equals("0"))
		    {
			    InEdit = "6";
		    }
			else if (InEdit.Contains("."))
			{
				string[] parts = InEdit.Split('.');
				if (parts.Length == 2 && parts[1].Length == 2)
				{
					return;
				}
				InEdit = InEdit + "6";
			}
			else
			{
				InEdit = InEdit + "6";
			}
		});

	    public RelayCommand Button07 => new RelayCommand(() =>
	    {
			if (InEdit.Length > 8) { return; }
		    if (InEdit.Equals("0"))
		    {
			    InEdit = "7";
		    }
			else if (InEdit.Contains("."))
			{
				string[] parts = InEdit.Split('.');
				if (parts.Length == 2 && parts[1].Length == 2)
				{
					return;
				}
				InEdit = InEdit + "7";
			}
			else
			{
				InEdit = InEdit + "7";
			}
		});

	    public RelayCommand Button08 => new RelayCommand(() =>
	    {
			if (InEdit.Length > 8) { return; }
		    if (InEdit.Equals("0"))
		    {
			    InEdit = "8";
		    }
			else if (InEdit.Contains("."))
			{
				string[] parts = InEdit.Split('.');
				if (parts.Length == 2 && parts[1].Length == 2)
				{
					return;
				}
				InEdit = InEdit + "8";
			}
			else
			{
				InEdit = InEdit + "8";
			}
		});

	    public RelayCommand Button09 => new RelayCommand(() =>
	    {
			if (InEdit.Length > 8) { return; }
		    if (InEdit.Equals("0"))
		    {
			    InEdit = "9";
		    }
			else if (InEdit.Contains("."))
			{
				string[] parts = InEdit.Split('.');
				if (parts.Length == 2 && parts[1].Length == 2)
				{
					return;
				}
				InEdit = InEdit + "9";
			}
			else
			{
				InEdit = InEdit + "9";
			}
		});

	    public RelayCommand Button10 => new RelayCommand(() =>
	    {
		    // Does nothing on empty text, so a zero is never the first character typed. A lone "0"
		    // stays "0".
		    if (!string.IsNullOrWhiteSpace(InEdit))
		    {
			    if (InEdit.Length > 8) { return; }
				if (InEdit.Equals("0"))
			    {
				    InEdit = "0";
				}
				else if (InEdit.Contains("."))
				{
					string[] parts = InEdit.Split('.');
					if (parts.Length == 2 && parts[1].Length == 2)
					{
						return;
					}
					InEdit = InEdit + "0";
				}
				else
				{
					InEdit = InEdit + "0";
				}
			}
		});

	    /// <summary>
	    /// Resets whichever field ActiveEdit selects to "0".
	    /// </summary>
	    public RelayCommand ButtonCc => new RelayCommand(() =>
	    {
		    InEdit = "0";
		});

	    /// <summary>
	    /// Adds 5 to the parsed value and formats it in the current culture. A lone "0" becomes
	    /// "5".
	    /// </summary>
	    public RelayCommand ButtonAdd5 => new RelayCommand(() =>
		{
			if (InEdit.Length > 8) { return; }
		    if (InEdit.Equals("0"))
		    {
			    InEdit = "5";
		    }
		    else
		    {
			    InEdit = (double.Parse(InEdit) + 5.0).ToString(CultureInfo.CurrentCulture);
		    }
		});

	    /// <summary>
	    /// The limit here is 7 characters. Adds 10, or sets "10" when the field reads "0".
	    /// </summary>
	    public RelayCommand ButtonAdd10 => new RelayCommand(() =>
	    {
			if (InEdit.Length > 7) { return; }
		    if (InEdit.Equals("0"))
		    {
			    InEdit = "10";
		    }
		    else
		    {
			    InEdit = (double.Parse(InEdit) + 10.0).ToString(CultureInfo.CurrentCulture);
		    }
		});

	    /// <summary>
	    /// Adds 20, or sets "20" when the field reads "0".
	    /// </summary>
	    public RelayCommand ButtonAdd15 => new RelayCommand(() =>
	    {
			if (InEdit.Length > 7) { return; }
		    if (InEdit.Equals("0"))
		    {
			    InEdit = "20";
		    }
		    else
		    {
			    InEdit = (double.Parse(InEdit) + 20.0).ToString(CultureInfo.CurrentCulture);
		    }
		});

	    /// <summary>
	    /// Adds 50, or sets "50" when the field reads "0".
	    /// </summary>
	    public RelayCommand ButtonAdd20 => new RelayCommand(() =>
	    {
			if (InEdit.Length > 7) { return; }
		    if (InEdit.Equals("0"))
		    {
			    InEdit = "50";
		    }
		    else
		    {
			    InEdit = (double.Parse(InEdit) + 50.0).ToString(CultureInfo.CurrentCulture);
		    }
		});
        #endregion Commands

        // Shipping commands

        #region Shipment commands

        public RelayCommand ShowShipping => new RelayCommand(() =>
	    {
			// Each press opens or closes the shipment address dialog.
			ShowShipmentDialog = !ShowShipmentDialog;
		});

	    public RelayCommand SetShipmentAddress => new RelayCommand(() =>
	    {
            // Copies the typed address into the order and turns the shipment receipt flag and mark
            // on.
            Order.ShippingAdress = ShipmentAddress;
		    _shipmentReceipt = true;
			PrintShipmentReceiptMark = "🗸";
		    ShowShipmentDialog = false;
	    });

        public RelayCommand ChancelShipping => new RelayCommand(() =>
        {
            // Clears the address in both the order and the bound property, and turns the shipment
            // receipt off.
            Order.ShippingAdress = string.Empty;
	        ShipmentAddress = string.Empty;
	        _shipmentReceipt = false;
	        PrintShipmentReceiptMark = "";
	        ShowShipmentDialog = false;
		});

	    public RelayCommand ShowDiscount => new RelayCommand(() =>
		{
			_navigationService.NavigateTo("Discount");
		});
		#endregion Commands

		/// <summary>
		/// Set by SetSoldProducts when it is given a list. It is sent as
		/// ReceiptWrapper.OrderPrecursors and summed by ShowEcPaymentDialog.
		/// </summary>
		public List<CompositeOrderItem> Precursors { get; set; }
	}
}
