using System.ComponentModel;
using System.Windows.Data;
using CyriLix.Interfaces;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using IxnoNo;
using Microsoft.Practices.ServiceLocation;

namespace CyriLix.ViewModel
{
	/// <summary>
	/// Die Zusätze (Extras) zur Bestellposition, die die Verkaufsseite aufklappt.
	/// </summary>
	public class AdditionViewModel : ViewModelBase
	{
		private readonly IHttpDataService _httpDataService;

		public AdditionViewModel(IHttpDataService httpDataService)
		{
			_httpDataService = httpDataService;
			AdditionsView = CollectionViewSource.GetDefaultView(httpDataService.Additions);
		}

		public ICollectionView AdditionsView { get; }

		/// <summary>
		/// Das gewählte Extra kommt "mit" und zu seinem ersten Preis (wie am Bestellterminal) an die aktive Position, die
		/// gespeichert wird.
		/// </summary>
		public RelayCommand<object> SelectAddition => new RelayCommand<object>(async param =>
		{
			var sales = ServiceLocator.Current.GetInstance<SalesPageViewModel>();
			if (!(param is ProductAddition addition) || sales.ActiveOrderItem == null) return;

			sales.ActiveOrderItem.ProductAdditionsList.Add(new ProductAddition
			{
				Id = addition.Id, Name = addition.Name, KitchenName = addition.KitchenName, Mode = addition.Mode, Price = addition.Price1, With = true
			});
			await _httpDataService.SaveChangesToCompositeOrder(sales.ActiveOrderItem);

			sales.UpdateOrders();
			sales.CalcSum();
			sales.DelayedSum = sales.Sum;
		});
	}
}
