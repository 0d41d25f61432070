/*
 * Lets the user pick a customer from a list that the HTTP data service filters, and hands the
 * choice back to that service. Typing into Filter reloads Customers from GetCustomers with the new
 * term. MarkCustomer only highlights a row, while CustomerSelect stores the customer as
 * ActiveCustomer and navigates back. The scroll commands move ScrollOffset in steps of 100 for the
 * view to bind to.
 */
namespace CyriLix.ViewModel
{
    using IxnoNo;
    using Interfaces;
    using Utility;
    using System;
    using System.Collections.ObjectModel;
    using System.Threading.Tasks;

    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Ioc;
    using GalaSoft.MvvmLight.Command;

    using Model;

    public class CustomerSelectViewModel : ViewModelBase
    {
        private readonly IFrameNavigationService _navigationService;
        private double _scrollOffset;

        public double ScrollOffset
        {
            get { return _scrollOffset; }
            set
            {
                _scrollOffset = value;
                RaisePropertyChanged("ScrollOffset");
            }
        }
        private ObservableCollection<Customer> _customers;

        public ObservableCollection<Customer> Customers
        {
            // When nothing has been loaded, each read returns a fresh empty collection that is not
            // stored, so items added to it are lost.
            get {return _customers ?? (new ObservableCollection<Customer>());}
            set
            {
                _customers = value;
                RaisePropertyChanged("Customers");
            }
        }

        private Customer _selectedCustomer;

        public Customer SelectedCustomer
        {
            // Never returns null: a blank Customer is created and kept on first read.
            get { return _selectedCustomer ?? (_selectedCustomer = new Customer()); }
            set
            {
                _selectedCustomer = value;
                RaisePropertyChanged("SelectedCustomer");
            }
        }

        private string _filter;

        public string Filter
        {
            get { return _filter ?? (_filter = string.Empty); }
            set
            {
                _filter = value;
                RaisePropertyChanged("Filter");
                // Every assignment reloads the list at once, one GetCustomers call per change.
                UpdateCustomers(_filter);
            }
        }

        private RelayCommand _runOsk;

        public RelayCommand RunOsk
        {
            get
            {
                return _runOsk ?? (_runOsk = new RelayCommand(WinApiHelpers.ToggleOnScreenKeyboard));
            }
        }

        private readonly IHttpDataService _httpDataService;

        public void RefreshCustomers()
        {
            // Passes the current Filter, so a refresh keeps the user's search term.
            Customers = new ObservableCollection<Customer>(_httpDataService.GetCustomers(Filter));
        }

        private RelayCommand<object> _markCustomer;

        public RelayCommand<object> CustomerSelect
        {
            get
            {
                // A new command object is built on every read of this property, unlike the cached
                // MarkCustomer.
                return new RelayCommand<object>(
                    param => { 

                        // get Type of param
                        if (param.GetType() == typeof(Customer))
                        {
                            SelectedCustomer = (Customer)param;
                        }
                        else
                        {
                            return;
                        }

                        // ActiveCustomer is set before GoBack, so it is already in place when
                        // navigation returns.
                        _httpDataService.ActiveCustomer = SelectedCustomer;
                        
                        _navigationService.GoBack();
                    });
            }
        }

        public RelayCommand Cancel
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        _navigationService.GoBack();
                    });
            }
        }

        public RelayCommand<object> MarkCustomer
        {
            get
            {
                return _markCustomer ?? (_markCustomer = new RelayCommand<object>(param =>
                {
                    // Same exact-type test as CustomerSelect, but it only updates SelectedCustomer
                    // and stays on the page.
                    if (param.GetType() == typeof(Customer))
                    {
                        SelectedCustomer = (Customer)param;
                    }
                }));
            }
        }

        public CustomerSelectViewModel(IFrameNavigationService navigationService, IHttpDataService httpDataService)
        {
            _navigationService = navigationService;
            _httpDataService = httpDataService;

            // Loads the unfiltered list, with an empty search term, when the view model is
            // created.
            UpdateCustomers(string.Empty);
        }

        private RelayCommand _scrollUp;

        public RelayCommand ScrollUp
        {
            get
            {
                return _scrollUp ?? (_scrollUp = new RelayCommand(() =>
                {
                    // The guard only checks that the offset is positive, so 50 becomes -50 and
                    // later presses then do nothing.
                    if (ScrollOffset > 0)
                    {
                        ScrollOffset -= 100;
                    }
                }));
            }
        }

        private RelayCommand _scrollDown;

        public RelayCommand ScrollDown
        {
            get
            {
                return _scrollDown ?? (_scrollDown = new RelayCommand(() =>
                {
                    // No upper bound is applied here.
                    ScrollOffset += 100;
                }));
            }
        }

        /// <summary>
        /// Contains no await, so the body runs synchronously and the list is replaced before the
        /// call returns; searchTerms goes unchanged to GetCustomers.
        /// </summary>
        private async Task UpdateCustomers(string searchTerms = null)
        {
            Customers = new ObservableCollection<Customer>(_httpDataService.GetCustomers(searchTerms));
        }
    }
}
