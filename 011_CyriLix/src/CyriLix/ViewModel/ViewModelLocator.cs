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
			navigationService.Configure("LoginPage", Page("src/view/pages/LoginPage.xaml"));
			navigationService.Configure("LevelGimped", Page("src/Pages/Gimped/LevelGimped.xaml"));
			navigationService.Configure("LevelsAndDetails", Page("src/view/pages/LevelsAndDetails.xaml"));
			navigationService.Configure("Level", Page("src/view/pages/Level.xaml"));
			navigationService.Configure("LevelDetails", Page("src/view/pages/LevelDetailsSelect.xaml"));
			navigationService.Configure("SalesPage", Page("src/FenvizaRKSV/view/pages/SalesMask.xaml"));
			navigationService.Configure("SalesPageAlternate", Page("src/view/pages/SalesPageAlternate.xaml"));
			navigationService.Configure("CustomerSelectDialog", Page("src/view/pages/CustomerSelectDialog.xaml"));
			navigationService.Configure("AddCustomerDialog", Page("src/view/pages/AddCustomerdialog.xaml"));
			navigationService.Configure("LookupReceipt", Page("src/view/pages/LookupReceipt.xaml"));
			navigationService.Configure("OfficeBrowser", Page("src/FenvizaRKSV/view/pages/OfficeBrowser.xaml"));
			navigationService.Configure("DrawerPullSingle", Page("src/view/pages/DrawerPullSingle.xaml"));
			navigationService.Configure("Split", Page("src/view/pages/Split.xaml"));
			navigationService.Configure("TransferSelectLevel", Page("src/view/pages/TransferSelectLevel.xaml"));
			navigationService.Configure("TransferDetailSelect", Page("src/view/pages/TransferDetailSelect.xaml"));
			navigationService.Configure("Transfer", Page("src/view/pages/TransferOrders.xaml"));
			navigationService.Configure("Discount", Page("src/view/pages/Discount.xaml"));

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
