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
	/// Die Seiten der Navigation liegen in der Anwendung (Fenviza), ihre Adressen sind relativ zu ihr.
	/// </summary>
	public class ViewModelLocator
	{
		static ViewModelLocator()
		{
			ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

			var navigationService = new FrameNavigationService();
			navigationService.Configure("LoginPage", new Uri("view/pages/LoginPage.xaml", UriKind.Relative));
			navigationService.Configure("LevelGimped", new Uri("view/pages/Gimped/LevelGimped.xaml", UriKind.Relative));
			navigationService.Configure("LevelsAndDetails", new Uri("view/pages/LevelsAndDetails.xaml", UriKind.Relative));
			navigationService.Configure("Level", new Uri("view/pages/Level.xaml", UriKind.Relative));
			navigationService.Configure("LevelDetails", new Uri("view/pages/LevelDetailsSelect.xaml", UriKind.Relative));
			navigationService.Configure("SalesPage", new Uri("view/pages/SalesMask.xaml", UriKind.Relative));
			navigationService.Configure("SalesPageAlternate", new Uri("view/pages/SalesPageAlternate.xaml", UriKind.Relative));
			navigationService.Configure("CustomerSelectDialog", new Uri("view/pages/CustomerSelectDialog.xaml", UriKind.Relative));
			navigationService.Configure("AddCustomerDialog", new Uri("view/pages/AddCustomerdialog.xaml", UriKind.Relative));
			navigationService.Configure("LookupReceipt", new Uri("view/pages/LookupReceipt.xaml", UriKind.Relative));
			navigationService.Configure("OfficeBrowser", new Uri("view/pages/OfficeBrowser.xaml", UriKind.Relative));
			navigationService.Configure("DrawerPullSingle", new Uri("view/pages/DrawerPullSingle.xaml", UriKind.Relative));
			navigationService.Configure("Split", new Uri("view/pages/Split.xaml", UriKind.Relative));
			navigationService.Configure("TransferSelectLevel", new Uri("view/pages/TransferSelectLevel.xaml", UriKind.Relative));
			navigationService.Configure("TransferDetailSelect", new Uri("view/pages/TransferDetailSelect.xaml", UriKind.Relative));
			navigationService.Configure("Transfer", new Uri("view/pages/TransferOrders.xaml", UriKind.Relative));
			navigationService.Configure("Discount", new Uri("view/pages/Discount.xaml", UriKind.Relative));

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
	}
}
