/*
 * Shows the products whose stock has fallen to a configured threshold. The constructor loads all
 * products synchronously, wraps them in the default WPF collection view and narrows that view with
 * CriticalStockFilter. Two commands print the critical list through the HTTP data service and send
 * a close message.
 */
namespace CyriLix.ViewModel
{
    using IxnoNo;
    using IxnoNo.Messages;
    using CyriLix.Model;
    using CyriLix.Utility;
    using Interfaces;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Windows.Data;

    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;

    public class CriticalStockWarningVm : ViewModelBase
    {
        private readonly IHttpDataService _httpDataService;

        public ICollectionView CriticalStockCollectionView { get; set; }

        /// <summary>
        /// Keeps a product when ProductConsisted is at or below MessageByProductConsistedLittleAs;
        /// with a threshold of 5, a product at 5 is shown and one at 6 is hidden.
        /// </summary>
        public bool CriticalStockFilter(object item)
        {
            var product = (Product) item;
            return product.ProductConsisted <= this._httpDataService.CurrentConfig.MessageByProductConsistedLittleAs;
        }

        public RelayCommand PrintCriticalConsistency
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        _httpDataService.PrintCriticalConsistencyAsync();
                    });
            }
        }

        public RelayCommand Close
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        MessengerInstance.Send(
                            new CloseWindowMessage("CriticalStock")
                            );
                    });
            }
        }


        public CriticalStockWarningVm(IHttpDataService httpDataService)
        {
            _httpDataService = httpDataService;

            // RunSync blocks the calling thread until GetProductsAsync completes, so construction
            // waits on the request.
            var products = new ObservableCollection<Product>(AsyncHelpers.RunSync(_httpDataService.GetProductsAsync));
            CriticalStockCollectionView = CollectionViewSource.GetDefaultView(products);
            // The threshold is read from CurrentConfig on every evaluation, so a changed setting
            // applies at the next Refresh.
            CriticalStockCollectionView.Filter = CriticalStockFilter;
            CriticalStockCollectionView.Refresh();
        }
    }
}
