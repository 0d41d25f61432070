/*
 * Backs the receipt lookup screen, listing paid orders and filtering them by receipt number or
 * date range. RefreshReceipts fetches all paid orders and stores them in both Receipts and
 * _orders. The filter commands then show subsets of _orders, so the full list stays available
 * until the next refresh. Choosing SelectedReceipt blocks while ApplySelection loads the receipt's
 * customer and sold products. Print and return commands parse the selected receipt number as an
 * int, and AcceptReturn reloads the list afterwards.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using CyriLix.Interfaces;
using CyriLix.Utility;
using IxnoNo;
using IxnoNo.Messages;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using Microsoft.Practices.ServiceLocation;

namespace CyriLix.ViewModel
{
    /// <summary>
    /// This class contains properties that the main View can data bind to.
    /// <para>
    /// Use the <strong>mvvminpc</strong> snippet to add bindable properties to this ViewModelBase.
    /// </para>
    /// <para>
    /// You can also use Blend to data bind with the tool's support.
    /// </para>
    /// See http://www.galasoft.ch/mvvm
    /// </summary>
    public class LookupReceiptViewModel : ViewModelBase
    {
        private readonly IFrameNavigationService _navigationService;

        /// <summary>
        /// Full list from the last refresh; the lookup commands filter this list and never change
        /// it.
        /// </summary>
        private ObservableCollection<PaidOrders> _orders;

        private ObservableCollection<PaidOrders> _receipts;
        private PaidOrders _selectedReceipt;
        private Customer _receiptCustomer;

        /// <summary>
        /// Set only in the constructor from the config, without a change notification.
        /// </summary>
        public Visibility ShowRksvButton { get; set; }

        /// <summary>
        /// Resolves the RKSV view model that the constructor registers with SimpleIoc.
        /// </summary>
        public RksvViewModel RksvVm => ServiceLocator.Current.GetInstance<RksvViewModel>();

        public ObservableCollection<PaidOrders> Receipts
        {
            // Created empty on first read, so bindings never see null.
            get => _receipts ?? (_receipts = new ObservableCollection<PaidOrders>());
            set
            {
                if (_receipts == value)
                {
                    return;
                }

                _receipts = value;
                RaisePropertyChanged("Receipts");
            }
        }

        /// <summary>
        /// The getter creates an empty PaidOrders when none is selected.
        /// </summary>
        public PaidOrders SelectedReceipt
        {
            get => _selectedReceipt ?? (_selectedReceipt = new PaidOrders());

            set
            {
                if (_selectedReceipt == value)
                {
                    return;
                }

                _selectedReceipt = value;

                // Clearing the selection stores null and skips loading.
                if(value == null) return;

                // Receipts whose LevelDetailId is -20 or 0 skip the level detail name lookup. In
                // other editions, First throws when no level detail has the matching Id.
                if (_selectedReceipt.LevelDetailId != -20 && _selectedReceipt.LevelDetailId != 0)
                {
                    if (_httpDataService.CurrentConfig.SoftwareEdition.ToLower().Contains("handel"))
                    {
                        _selectedReceipt.LevelDetailText = _selectedReceipt.LevelDetailText;
                    }
                    else
                    {
                        // ReSharper disable once SimplifyLinqExpression
                        _selectedReceipt.LevelDetailText =
                            _httpDataService.LevelDetails.First(
                                x => x.Id == _selectedReceipt.LevelDetailId).Name;
                    }

                    // The change notification is raised only inside this branch, so selecting a
                    // receipt with Id -20 or 0 does not notify.
                    RaisePropertyChanged("SelectedReceipt");
                }
                // Runs ApplySelection to completion and blocks the setter until the customer and
                // product list are loaded.
                AsyncHelpers.RunSync(ApplySelection);
            }
        }
        public Customer ReceiptCustomer
        {
            get => _receiptCustomer;
            set
            {
                _receiptCustomer = value;
                RaisePropertyChanged("ReceiptCustomer");
            }
        }

        private List<SoldProduct> _activeProducts;

        public List<SoldProduct> ActiveProducts
        {
            get => _activeProducts ?? (_activeProducts = new List<SoldProduct>());
            set
            {
                _activeProducts = value;
                RaisePropertyChanged("ActiveProducts");
            }
        }


        private string _lookupNumber;

        /// <summary>
        /// Setting an empty string reloads every receipt and ignores any error. The comparison
        /// comes before the empty check, so repeating the same value does nothing.
        /// </summary>
        public string LookupNumber
        {
            get => _lookupNumber;

            set
            {
                if (_lookupNumber == value)
                {
                    return;
                }

                if (value.Equals(""))
                {
                    try
                    {
                        AsyncHelpers.RunSync(RefreshReceipts);
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
                }

                _lookupNumber = value;
                RaisePropertyChanged("LookupNumber");
            }
        }

        private DateTime _startDate;

        public DateTime StartDate
        {
            get => _startDate;

            set
            {
                if (_startDate == value)
                {
                    return;
                }

                _startDate = value;
                RaisePropertyChanged("StartDate");
            }
        }

        private DateTime _endDate;

        public DateTime EndDate
        {
            get => _endDate;

            set
            {
                if (_endDate == value)
                {
                    return;
                }

                _endDate = value;
                RaisePropertyChanged("EndDate");
            }
        }

        private RelayCommand _runOsk;

        /// <summary>
        /// Singleton-Shortcut
        /// </summary>
        public RelayCommand RunOsk
        {
            get
            {
                // Toggles the on-screen keyboard.
                return _runOsk ?? (_runOsk = new RelayCommand(WinApiHelpers.ToggleOnScreenKeyboard));
            }
        }

        private RelayCommand _lookupReceipt;

        /// <summary>
        /// Singleton-Shortcut
        /// </summary>
        public RelayCommand LookupReceipt
        {
            get
            {
                return _lookupReceipt ?? (_lookupReceipt = new RelayCommand(() =>
                {
                    try
                    {
                        // Keeps receipts whose number contains the typed text, newest Id first.
                        // Errors such as a null LookupNumber are swallowed and leave Receipts
                        // unchanged.
                        var listFilteredAndOrdered = _orders.Where(x => x.ReceiptNumber.Contains(LookupNumber)).OrderByDescending(x => x.Id).ToList();
                        Receipts = new ObservableCollection<PaidOrders>(listFilteredAndOrdered);

                    }
                    catch (Exception)
                    {
                       // ignored
                    }
                }));
            }
        }


        private RelayCommand _cancel;

        /// <summary>
        /// Singleton-Shortcut
        /// </summary>
        public RelayCommand Cancel
        {
            // Returns to the previous page.
            get { return _cancel ?? (_cancel = new RelayCommand(() => { _navigationService.GoBack(); })); }
        }

        private RelayCommand _lookupTime;

        /// <summary>
        /// Singleton-Shortcut
        /// </summary>
        public RelayCommand LookupTime
        {
            get
            {
                return _lookupTime ?? (_lookupTime = new RelayCommand(() =>
                {
                    // Both bounds are exclusive: an order is shown only if its Date is strictly
                    // after the converted StartDate and strictly before the converted EndDate.
                    // Results are sorted by Id, newest first.
                    var listFilteredAndOrdered =
                        _orders.Where(x => x.Date > StartDate.ToMillisecondEpoch())
                            .Where(x => x.Date < EndDate.ToMillisecondEpoch())
                            .OrderByDescending(x => x.Id).ToList();
                    Receipts = new ObservableCollection<PaidOrders>(listFilteredAndOrdered);
                }));
            }
        }

        private RelayCommand _printBusinessReceipt;

        /// <summary>
        /// Singleton-Shortcut
        /// </summary>
        public RelayCommand PrintBusinessReceipt
        {
            get
            {
                return _printBusinessReceipt ?? (_printBusinessReceipt = new RelayCommand(
                    () =>
                    {
                        try
                        {
                            // A non-numeric receipt number makes int.Parse throw, and the error is
                            // ignored, so nothing is printed.
                            _httpDataService.PrintBusinessReceiptByReceiptNumber(int.Parse(SelectedReceipt.ReceiptNumber));
                        }
                        catch (Exception)
                        {
                            // ignored
                        }
                    }));
            }
        }

        private RelayCommand _printReceipt;

        /// <summary>
        /// Singleton-Shortcut
        /// </summary>
        public RelayCommand PrintReceipt
        {
            get
            {
                return _printReceipt ?? (_printReceipt = new RelayCommand(() =>
                {
                    try
                    {
                        // Reprints the selected receipt; parse and service errors are ignored the
                        // same way.
                        _httpDataService.ReprintReceiptByReceiptNumber(int.Parse(SelectedReceipt.ReceiptNumber));
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
                }));
            }
        }


        private readonly IHttpDataService _httpDataService;
        private RelayCommand _acceptReturn;

        /// <summary>
        /// Blocks a second AcceptReturn while one is still being awaited.
        /// </summary>
        private bool Busy { get; set; }
        /// <summary>
        /// Singleton-Shortcut
        /// </summary>
        public RelayCommand AcceptReturn
        {
            get
            {
                return _acceptReturn ?? (_acceptReturn = new RelayCommand(async () =>
                {
                    if (Busy)
                    {
                        return;
                    }
                    try
                    {
                        Busy = true;
                        // Errors from the return are ignored, and the list below is still
                        // refreshed.
                        await _httpDataService.AcceptReturn(int.Parse(SelectedReceipt.ReceiptNumber));
                    }
                    catch (Exception)
                    {
                        // ignored
                    }

                    try
                    {
                        // Busy is cleared only after the refresh, so the command stays blocked
                        // until the list reloads.
                        await RefreshReceipts();
                    }
                    finally
                    {
                        Busy = false;
                    }
                }));
            }
        }


        private RelayCommand _goToRksvCommand;

        /// <summary>
        /// RKSV UI
        /// </summary>
        public RelayCommand GoToRksCommand
        {
            get
            {
                return _goToRksvCommand ?? (_goToRksvCommand = new RelayCommand(() =>
                {
                    // Asks the RKSV popup to open through the messenger.
                    MessengerInstance.Send(new RksvReceiptPopupMessage());
                }));
            }
        }

      
        /// <summary>
        /// Loads the customer and the sold products for SelectedReceipt. A missing customer number
        /// leaves ReceiptCustomer unchanged, while an unknown one sets it to null.
        /// </summary>
        private async Task ApplySelection()
        {

            if (!string.IsNullOrWhiteSpace(SelectedReceipt.CustomerNumber))
            {
                ReceiptCustomer = null;
                try
                {
                    ReceiptCustomer = _httpDataService.Customers.First(x => x.CustomerNumber == SelectedReceipt.CustomerNumber);
                }
                catch (Exception)
                {
                    ReceiptCustomer = null;
                }
               
            }
           
            // Throws FormatException for a non-numeric receipt number, and ActiveProducts keeps
            // its old contents.
            var id = int.Parse(SelectedReceipt.ReceiptNumber);
            var listSale = await _httpDataService.GetPaidOrdersByIdAsync(id);

            // A reversal receipt shows only the reversed lines; a normal one shows only the lines
            // that are not reversed.
            ActiveProducts = (SelectedReceipt.IsReversal) ? listSale.Where(element => element.Reversal).ToList() : listSale.Where(element => !element.Reversal).ToList();
        }

        public async Task RefreshReceipts()
        {
            var listPaidOrder = await _httpDataService.GetAllPaidOrders();
            Receipts = new ObservableCollection<PaidOrders>(listPaidOrder);
            // Both fields point to the same collection until a filter command replaces Receipts
            // with a new one.
            _orders = Receipts;
        }

        public LookupReceiptViewModel(IFrameNavigationService navigationService, IHttpDataService httpDataService)
        {
            _navigationService = navigationService;
            _httpDataService = httpDataService;
            // Fetches the config synchronously, blocking construction until it arrives, to decide
            // whether the RKSV button is shown.
            if (AsyncHelpers.RunSync<Config>(httpDataService.GetConfigAsync).UseRksvModule)
            {
                ShowRksvButton = Visibility.Visible;
            }
            else
            {
                ShowRksvButton = Visibility.Collapsed;
            }

            // Registration must happen before RksvVm is read, since that property resolves the
            // view model through the service locator.
            SimpleIoc.Default.Register<RksvViewModel>();
            // Both dates start at the current time, so a date lookup before either date is changed
            // finds nothing.
            StartDate = DateTime.Now;
            EndDate = DateTime.Now;

            // Loads all receipts before the screen is shown, blocking until they arrive.
            AsyncHelpers.RunSync(RefreshReceipts);
        }
    }
}
