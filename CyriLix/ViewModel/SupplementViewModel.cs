/*
 * Backs a dialog for choosing a supplement. The constructor filters the data service's supplements
 * to those matching the sales page's active area and category. Choosing one writes its text to
 * ActiveSupplementName on the sales page and sets DialogResult to true, while Cancel only sets it
 * to false.
 */
using CyriLix.Interfaces;
using System.ComponentModel;
using System.Windows.Data;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using IxnoNo;

namespace CyriLix.ViewModel
{
    public class SupplementViewModel : ViewModelBase
    {
        private bool? _dialogResult;
        public bool? DialogResult
        {
            get => _dialogResult;
            set
            {
                _dialogResult = value;
                RaisePropertyChanged("DialogResult");
            }
        }

        private readonly IHttpDataService _httpDataService;

        /// <summary>
        /// Each read builds a new ViewModelLocator and returns its Main.SalesPage.
        /// </summary>
        private SalesPageViewModel Sales => new ViewModelLocator().Main.SalesPage;

        public ICollectionView SupplementsView { get; set; }

        private bool SupplementsFilter(object item)
        {
            var tmpProductSupplement = (ProductSupplement)item;
            // A ModeId or CategoryId of 0 matches any area or category, and a match is shown only
            // when Consisted is true. For example, a supplement with ModeId 0 and CategoryId 5
            // appears only while the active category is 5.
            if (Sales.ActiveArea.AreaId == tmpProductSupplement.ModeId || tmpProductSupplement.ModeId == 0)
            {
                if (Sales.ActiveCategory.Id == tmpProductSupplement.CategoryId ||
                    tmpProductSupplement.CategoryId == 0)
                {
                    return tmpProductSupplement.Consisted;
                }
            }

            return false;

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



        private RelayCommand<object> _selectSupplement;

        public RelayCommand<object> SelectSupplement
        {
            get
            {
                return _selectSupplement ?? (_selectSupplement = new RelayCommand<object>(ExecuteSelectSupplement));
            }
        }

        private void ExecuteSelectSupplement(object parameter)
        {
            Sales.ActiveSupplementName = parameter.ToString();
            DialogResult = true;
        }

        public SupplementViewModel(IHttpDataService httpDataService)
        {
            _httpDataService = httpDataService;
            // The default view is shared by every binding to the same Supplements collection, so
            // this filter applies to all of them.
            SupplementsView = CollectionViewSource.GetDefaultView(_httpDataService.Supplements);
            SupplementsView.Filter = SupplementsFilter;
        }

    }
}
