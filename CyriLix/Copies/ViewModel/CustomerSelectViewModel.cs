/*
 * Backs a customer picker. The customer list is copied from the data service's Customers at
 * construction, or reloaded through RefreshCustomers, and is shown through a filtered default
 * collection view. Each change to Filter re-runs the filter on that view. MarkCustomer only
 * highlights a customer, while CustomerSelect stores the choice as the service's ActiveCustomer
 * and navigates back. CustomersView must exist before Filter is assigned, because the Filter
 * setter refreshes it.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;
using CyriLix.Interfaces;
using CyriLix.Utility;
using IxnoNo;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace CyriLix.ViewModel
{
    public class CustomerSelectViewModel : ViewModelBase
    {

        private readonly IFrameNavigationService _navigationService;

        private ObservableCollection<Customer> _customers;
        private Customer _selectedCustomer;
        private string _filter;
        private RelayCommand _runOsk;

        public System.Collections.ObjectModel.ObservableCollection<Customer> Customers
        {
            // While the field is null, the getter returns a fresh empty collection without storing
            // it, so bindings never receive null.
            get => _customers ?? new System.Collections.ObjectModel.ObservableCollection<Customer>();
            set
            {
                _customers = value;
                RaisePropertyChanged(nameof(Customers));
            }
        }
        public ICollectionView CustomersView { get; set; }
      
        /// <summary>
        /// Matches by case-sensitive substring on name, card or number, and an empty or whitespace
        /// filter shows every customer. For example, Filter "12" keeps a customer whose number is
        /// "0123".
        /// </summary>
        private bool CustomersFilter(object item)
        {
            var cast = (Customer)item;
            if (string.IsNullOrWhiteSpace(Filter))
            {
                return true;
            }
            return cast.CustomerName.Contains(Filter) || cast.CustomerCard.Contains(Filter) ||
                          cast.CustomerNumber.Contains(Filter);            
        }
        public Customer SelectedCustomer
        {
            // Lazily creates and stores an empty Customer, so bindings to the selection never see
            // null.
            get => _selectedCustomer ?? (_selectedCustomer = new Customer());
            set
            {
                _selectedCustomer = value;
                RaisePropertyChanged(nameof(SelectedCustomer));
            }
        }
        public string Filter
        {
            get => _filter ?? (_filter = string.Empty);
            set
            {
                _filter = value;
                RaisePropertyChanged(nameof(Filter));
                // Re-applies CustomersFilter immediately, so the list narrows with each typed
                // character.
                CustomersView.Refresh();
            }
        }
        public RelayCommand RunOsk => _runOsk ?? (_runOsk = new RelayCommand(WinApiHelpers.ToggleOnScreenKeyboard));
        private readonly IHttpDataService _httpDataService;
        private RelayCommand<object> _markCustomer;

        /// <summary>
        /// Only a parameter whose runtime type is exactly Customer is accepted; a subclass fails
        /// the GetType check. Anything else returns before ActiveCustomer or navigation is touched.
        /// </summary>
        public RelayCommand<object> CustomerSelect => new RelayCommand<object>(param =>
        {
            if (param.GetType() == typeof(Customer))
            {
                SelectedCustomer = (Customer)param;
            }
            else
            {
                return;
            }
            _httpDataService.ActiveCustomer = SelectedCustomer;
            _navigationService.GoBack();
        });

        public RelayCommand Cancel => new RelayCommand(() =>
        {
            _navigationService.GoBack();
        });

        /// <summary>
        /// Cached command that only updates SelectedCustomer, without setting ActiveCustomer or
        /// leaving the page.
        /// </summary>
        public RelayCommand<object> MarkCustomer => _markCustomer ?? (_markCustomer = new RelayCommand<object>(param =>
                                                        {
                                                            if (param.GetType() == typeof(Customer))
                                                            {
                                                                SelectedCustomer = (Customer)param;
                                                            }
                                                        }));

        /// <summary>
        /// Builds a new collection and a new default view, so the filter has to be attached again.
        /// CustomersView is announced so bindings switch to the new view.
        /// </summary>
        public async Task RefreshCustomers()
        {
            var result = await _httpDataService.GetCustomersAsync();
            Customers = new ObservableCollection<Customer>(result);
            CustomersView = CollectionViewSource.GetDefaultView(Customers);
            CustomersView.Filter = CustomersFilter;
            RaisePropertyChanged(nameof(CustomersView));
            CustomersView.Refresh();
        }
        public CustomerSelectViewModel(IFrameNavigationService navigationService, IHttpDataService httpDataService)
        {
            _navigationService = navigationService;
            _httpDataService = httpDataService;
            // Copies the service's already held Customers into a new collection.
            var cusomerBuffer = _httpDataService.Customers;
            Customers = new ObservableCollection<Customer>(cusomerBuffer.ToList());
            CustomersView = CollectionViewSource.GetDefaultView(Customers);
            CustomersView.Filter = CustomersFilter;
        }
    }
}
