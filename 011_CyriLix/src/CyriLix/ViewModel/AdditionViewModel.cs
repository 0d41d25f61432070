using System.ComponentModel;
using System.Windows.Data;
using CyriLix.Interfaces;
using GalaSoft.MvvmLight;

namespace CyriLix.ViewModel
{
	/// <summary>
	/// Die Zusätze (Extras) zur Bestellposition, die die Verkaufsseite aufklappt.
	/// </summary>
	public class AdditionViewModel : ViewModelBase
	{
		public AdditionViewModel(IHttpDataService httpDataService)
		{
			AdditionsView = CollectionViewSource.GetDefaultView(httpDataService.Additions);
		}

		public ICollectionView AdditionsView { get; }
	}
}
