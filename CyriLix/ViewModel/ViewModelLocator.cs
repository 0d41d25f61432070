using System;
using CyriLix.HttpUtilities;
using CyriLix.Interfaces;
using CyriLix.Model;
using CyriLix.Services;
using GalaSoft.MvvmLight.Ioc;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Practices.ServiceLocation;

namespace CyriLix.ViewModel
{
	/// <summary>
	/// Meldet die Dienste und View-Models beim Container an (einmal, beim ersten Aufruf) und gibt das Haupt-View-Model.
	/// Die Seiten der Navigation liegen in der Anwendung (Fenviza).
	/// </summary>
	public class ViewModelLocator
	{
		static ViewModelLocator()
		{
			ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

			var navigationService = new FrameNavigationService();
			navigationService.Configure("LoginPage", Page("View/Pages/LoginPage.xaml"));
			navigationService.Configure("LevelGimped", Page("View/Pages/Gimped/LevelGimped.xaml"));
			navigationService.Configure("LevelsAndDetails", Page("View/Pages/LevelsAndDetails.xaml"));
			navigationService.Configure("Level", Page("View/Pages/Level.xaml"));
			navigationService.Configure("LevelDetails", Page("View/Pages/LevelDetailsSelect.xaml"));
			navigationService.Configure("SalesPage", Page("View/Pages/SalesMask.xaml"));
			navigationService.Configure("SalesPageAlternate", Page("View/Pages/SalesPageAlternate.xaml"));
			navigationService.Configure("CustomerSelectDialog", Page("View/CustomerSelectDialog.xaml"));
			navigationService.Configure("AddCustomerDialog", Page("View/AddCustomerdialog.xaml"));
			navigationService.Configure("LookupReceipt", Page("View/Controls/LookupReceipt.xaml"));
			navigationService.Configure("OfficeBrowser", Page("View/Pages/OfficeBrowser.xaml"));
			navigationService.Configure("DrawerPullSingle", Page("View/Pages/DrawerPullSingle.xaml"));
			navigationService.Configure("Split", Page("View/Pages/Split.xaml"));
			navigationService.Configure("TransferSelectLevel", Page("View/Pages/TransferSelectLevel.xaml"));
			navigationService.Configure("TransferDetailSelect", Page("View/Pages/TransferDetailSelect.xaml"));
			navigationService.Configure("Transfer", Page("View/Pages/TransferOrders.xaml"));
			navigationService.Configure("Discount", Page("View/Pages/Discount.xaml"));

			SimpleIoc.Default.Register<IFrameNavigationService>(() => navigationService);
			SimpleIoc.Default.Register<IDialogCoordinator>(() => DialogCoordinator.Instance);
			SimpleIoc.Default.Register<IHttpDataService, HttpDataService>();
			SimpleIoc.Default.Register<IDataService, DataService>();
			SimpleIoc.Default.Register<IDeviceService, DeviceService>();

			SimpleIoc.Default.Register<MainViewModel>();
			SimpleIoc.Default.Register<HeaderViewModel>();
			SimpleIoc.Default.Register<BillingViewModel>();
			SimpleIoc.Default.Register<QuantitySelectMvvmViewModel>();
			SimpleIoc.Default.Register<PluMvvmViewModel>();
			SimpleIoc.Default.Register<AdditionViewModel>();
			SimpleIoc.Default.Register<MiscProductViewModel>();
			SimpleIoc.Default.Register<VariablePriceViewModel>();
			SimpleIoc.Default.Register<OrderPropertiesViewModel>();
			SimpleIoc.Default.Register<SelectMultiplePluViewModel>();
			SimpleIoc.Default.Register<RapidDiscountViewModel>();
			SimpleIoc.Default.Register<ReversalViewModel>();
			SimpleIoc.Default.Register<SplitPaymentViewModel>();
			SimpleIoc.Default.Register<TransferViewModel>();
			SimpleIoc.Default.Register<SupplementViewModel>();
		}

		public MainViewModel Main => ServiceLocator.Current.GetInstance<MainViewModel>();

		private static Uri Page(string path) => new Uri("/Fenviza;component/" + path, UriKind.Relative);
	}
}
