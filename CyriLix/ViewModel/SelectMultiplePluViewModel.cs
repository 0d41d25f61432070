/*
 * Backs a dialog for choosing one product out of several. A caller builds it around a
 * SalesPageViewModel, fills the list with SetProducts, and the view binds to SelectableProducts.
 * Picking a product writes it back to the sales page and sets DialogResult to true. Cancel sets
 * DialogResult to false and leaves the sales page alone.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using IxnoNo;

namespace CyriLix.ViewModel
{
    public class SelectMultiplePluViewModel : ViewModelBase
    {

        public SalesPageViewModel Sales { get; set; }

        private bool? _dialogResult;

        public bool? DialogResult
        {
            get => _dialogResult;
            set
            {
                _dialogResult = value;
                RaisePropertyChanged(nameof(DialogResult));
            }
        }


        private ObservableCollection<Product> _selectableProducts;
        public ObservableCollection<Product> SelectableProducts
        {
            get => _selectableProducts ?? (_selectableProducts = new ObservableCollection<Product>());
            set
            {
                _selectableProducts = value;
                RaisePropertyChanged(nameof(SelectableProducts));
            }
        }

        private RelayCommand<object> _selectProduct;
        public RelayCommand<object> SelectProduct
        {
            get
            {
                // The parameter must be a Product or null, because any other type throws on the
                // cast. The choice is stored before DialogResult changes, so anything that reacts
                // to the result already sees it.
                return _selectProduct ?? (_selectProduct = new RelayCommand<object>(param =>
                {
                    Sales.MultipleSelectProduct = (Product)param;
                    DialogResult = true;
                }));
            }
        }



        private RelayCommand _cancel;

        public RelayCommand Cancel
        {
            get
            {
                return _cancel ?? (_cancel = new RelayCommand(() =>
                {
                    DialogResult = false;
                }));
            }
        }


        public SelectMultiplePluViewModel(SalesPageViewModel sales)
        {
            Sales = sales;
        }


        public void SetProducts(List<Product> toSet)
        {

            // The list is copied into a new collection, so later edits to toSet do not show in the
            // dialog.
            SelectableProducts =
                new ObservableCollection<Product>(toSet);
        }


    }
}
