/*
 * Shows the products whose stock is at or below the configured warning level. The constructor
 * blocks until every product is loaded from the HTTP data service, then wraps the products in the
 * default collection view and attaches the stock filter. The commands print the critical list or
 * ask the window to close.
 */
using System.ComponentModel;
using System.Windows.Data;
using CyriLix.Interfaces;
using CyriLix.Utility;
using IxnoNo;
using IxnoNo.Messages;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace CyriLix.ViewModel
{
    public class CriticalStockWarningVm : ViewModelBase
    {
        private readonly IHttpDataService _httpDataService;

        public ICollectionView CriticalStockCollectionView { get; set; }
        /// <summary>
        /// Keeps a product when its ProductConsisted is at or below the configured threshold. For
        /// example, with a threshold of 5, a product at 5 is shown and one at 6 is hidden. The
        /// threshold is read from CurrentConfig on every call.
        /// </summary>
        public bool CriticalStockFilter(object item)
        {
            var cast = (Product)item;
            if (cast.ProductConsisted <= _httpDataService.CurrentConfig.MessageByProductConsistedLittleAs)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        public RelayCommand PrintCriticalConsistency => new RelayCommand(() =>
        {
            _httpDataService.PrintCriticalConsistencyAsync();
        });
        public RelayCommand Close => new RelayCommand(() =>
        {
                MessengerInstance.Send(new CloseWindowMessage("CriticalStock"));
        });
        public CriticalStockWarningVm(IHttpDataService httpDataService)
        {
            _httpDataService = httpDataService;

            var results =
                new System.Collections.ObjectModel.ObservableCollection<Product>(AsyncHelpers
                    .RunSync(_httpDataService.GetProductsAsync));

            CriticalStockCollectionView = CollectionViewSource.GetDefaultView(results);
            CriticalStockCollectionView.Filter = CriticalStockFilter;
            CriticalStockCollectionView.Refresh();
        }
      
    }
}
