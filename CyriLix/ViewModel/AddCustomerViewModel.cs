using System.Threading.Tasks;
using CyriLix.Interfaces;
using CyriLix.Utility;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using IxnoNo;

namespace CyriLix.ViewModel
{
	/// <summary>
	/// Neuen Kunden anlegen (Seite AddCustomerDialog): speichert ihn auf dem Server und wählt ihn für die Bestellung.
	/// </summary>
	public class AddCustomerViewModel : ViewModelBase
	{
		private readonly IHttpDataService _httpDataService;
		private readonly IFrameNavigationService _navigationService;
		private Customer _customer = new Customer();

		public AddCustomerViewModel(IHttpDataService httpDataService, IFrameNavigationService navigationService)
		{
			_httpDataService = httpDataService;
			_navigationService = navigationService;
		}

		public Customer Customer
		{
			get => _customer;
			set
			{
				_customer = value;
				RaisePropertyChanged();
			}
		}

		public IAsyncCommand SaveCustomer => new AsyncCommand(ExecuteSaveCustomer);

		public RelayCommand Cancel => new RelayCommand(() =>
		{
			Customer = new Customer();
			_navigationService.GoBack();
		});

		private async Task ExecuteSaveCustomer()
		{
			if (string.IsNullOrWhiteSpace(Customer.CustomerName) && string.IsNullOrWhiteSpace(Customer.CustomerCompany))
			{
				return;
			}
			var saved = await _httpDataService.SaveCustomer(Customer);
			if (saved == null)
			{
				return;
			}
			_httpDataService.ActiveCustomer = saved;
			Customer = new Customer();
			_navigationService.GoBack();
		}
	}
}
