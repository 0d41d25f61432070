/*
 * Lets the user split an order by moving items one at a time from RemainingItemsView to
 * SplitPaymentProducts and back, while SplitSum keeps the FullPrice total of the moved items. The
 * constructor loads the remaining items from the data service, and SetRemainingItems can replace
 * them and clear the selection. SplitPayment turns the selected items into SoldProduct records,
 * hands both lists to the BillingViewModel from the service locator and raises ShowBilling.
 * CancelSplit clears the selection and the sum, then navigates to the sales page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CyriLix.Interfaces;
using CyriLix.Utility;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using IxnoNo;
using Microsoft.Practices.ServiceLocation;

namespace CyriLix.ViewModel
{
    public class SplitPaymentViewModel : ViewModelBase
    {
        private readonly IFrameNavigationService _navigationService;

        private bool _showBilling;
        public bool ShowBilling
        {
            get => _showBilling;
            set
            {
                if (_showBilling == value) return;
                _showBilling = value;
                RaisePropertyChanged("ShowBilling");
            }
        }

        private ObservableCollection<CompositeOrderItem> _splitPaymentProducts;

        public ObservableCollection<CompositeOrderItem> SplitPaymentProducts
        {
            // The collection is created empty on first read, so callers never get null. Setting
            // the same instance again raises no change notification.
            get => _splitPaymentProducts ?? (_splitPaymentProducts = new ObservableCollection<CompositeOrderItem>());
            set
            {
                if (_splitPaymentProducts == value) return;
                _splitPaymentProducts = value;
                RaisePropertyChanged("SplitPaymentProducts");
            }
        }

        private double _splitSum;

        public double SplitSum
        {
            get => _splitSum;
            set
            {
                if (_splitSum == value) return;
                _splitSum = value;
                RaisePropertyChanged("SplitSum");
            }
        }

        private ObservableCollection<CompositeOrderItem> _remainingItemsView;

        public ObservableCollection<CompositeOrderItem> RemainingItemsView
        {
            get => _remainingItemsView;
            set
            {
                _remainingItemsView = value;
                RaisePropertyChanged(nameof(RemainingItemsView));
            }
        }

        private bool RemainingItemsFilter(object item)
        {
            if (((CompositeOrderItem)item).TableId != _httpDataService.ActiveLevelDetail.Id) return false;
            return !SplitPaymentProducts.Any(x => x.Id == ((CompositeOrderItem)item).Id);
        }

        private RelayCommand<object> _transferSplit;
        public RelayCommand<object> TransferSplit
        {
            get
            {
                return _transferSplit ?? (_transferSplit = new RelayCommand<object>(param =>
               {
                   // An item is moved only if it is exactly a CompositeOrderItem whose name is not
                   // the empty string, so null and derived types are ignored.
                   if (param == null) return;
                   if (param.GetType() != typeof(CompositeOrderItem)) return;
                   if (((param as CompositeOrderItem)?.ProductName) == string.Empty) return;

                   SplitPaymentProducts.Add((CompositeOrderItem)param);

                   // Single needs exactly one remaining item with this Id, or it throws. For
                   // example, moving items priced 3.50 and 2.00 makes SplitSum 5.50.
                   RemainingItemsView.Remove(RemainingItemsView.Single(i => i.Id == ((CompositeOrderItem)param).Id));
                   SplitSum += ((CompositeOrderItem)param).FullPrice;
               }));
            }
        }

        private RelayCommand<object> _transferBack;
        public RelayCommand<object> TransferBack
        {
            get
            {
                return _transferBack ?? (_transferBack = new RelayCommand<object>(param =>
               {
                   if (param == null) return;
                   if (param.GetType() != typeof(CompositeOrderItem)) return;
                   if (((param as CompositeOrderItem)?.ProductName) == string.Empty) return;
                   // The item goes back to the end of the remaining list, not to its former place.
                   // It must still be in SplitPaymentProducts, because a missing item makes
                   // IndexOf return -1 and RemoveAt throws. Moving the 2.00 item back from a sum
                   // of 5.50 leaves 3.50.
                   RemainingItemsView.Add((CompositeOrderItem)param);
                   SplitPaymentProducts.RemoveAt(SplitPaymentProducts.IndexOf((CompositeOrderItem)param));
                   SplitSum -= ((CompositeOrderItem)param).FullPrice;
               }));
            }
        }



        private RelayCommand _splitPayment;

        public RelayCommand SplitPayment => _splitPayment ?? (_splitPayment = new RelayCommand(() =>
        {
            // With no selected items, nothing is built and billing is not shown.
            if (SplitPaymentProducts.Count == 0) return;
            BillingViewModel billingViewModel = ServiceLocator.Current.GetInstance<BillingViewModel>();
            var tmpSplitPaymentList = new List<SoldProduct>();
            foreach (CompositeOrderItem item in SplitPaymentProducts)
            {
                string additionsString = string.Empty;

                // A semicolon follows each addition's text, so additions A and B give "A;B;" and
                // an item with no additions gives an empty string.
                foreach (ProductAddition addition in item.ProductAdditionsList)
                {
                    additionsString += $"{addition};";
                }

                // The category name falls back to "Diverse" when no category has the item's
                // CategoryId. Date and PaymentOrderNumber read the clock separately for each item
                // and each field, so their values need not match.
                tmpSplitPaymentList.Add(new SoldProduct
                {
                    Additions = additionsString,
                    CategoryId = item.CategoryId,
                    CategoryName = (_httpDataService.Categories.FirstOrDefault(x => x.Id == item.CategoryId) == null
                   ? "Diverse"
                    : _httpDataService.Categories.FirstOrDefault(x => x.Id == item.CategoryId)?.Name),
                    Count = item.ProductCount,
                    Date = DateTime.Now.ToMillisecondEpoch(),
                    Discount = item.ProductDiscount,
                    Id = item.Id,
                    Mode = item.CategoryMode,
                    Name = item.ProductName,
                    PaymentOrderNumber = DateTime.Now.ToMillisecondEpoch().ToString(),
                    Plu = item.Plu,
                    Price = item.ProductPrice,
                    AdditionsPrice = item.ProductAdditionsPrice,
                    ProductId = item.ProductId,
                    SupplementName = item.ProductSupplementName,
                    Tax = item.ProductTax,
                    UserId = _httpDataService.ActiveUser.Id,
                    UserName = _httpDataService.ActiveUser.Name,
                    IsProcessed = item.IsProcessed
                });
            }

            // Billing gets the new records plus a separate list of the selected items, so later
            // changes to SplitPaymentProducts do not change that list.
            billingViewModel.SetSoldProducts(tmpSplitPaymentList, SplitPaymentProducts.ToList());
            ShowBilling = true;

        }));

        private RelayCommand _cancelSplit;
        public RelayCommand CancelSplit
        {
            get
            {
                return _cancelSplit ?? (_cancelSplit = new RelayCommand(() =>
                {
                    // A fresh empty collection and a zero sum are set before navigating away.
                    SplitPaymentProducts = new ObservableCollection<CompositeOrderItem>();
                    SplitSum = 0;
                    _navigationService.NavigateTo("SalesPage");
                }));
            }
        }

        private IHttpDataService _httpDataService;

        public void SetRemainingItems(System.Collections.Generic.List<CompositeOrderItem> items)
        {
            RemainingItemsView = new ObservableCollection<CompositeOrderItem>(items);
            // Replacing the remaining items also starts a new, empty selection.
            SplitPaymentProducts = new ObservableCollection<CompositeOrderItem>();
        }

        public SplitPaymentViewModel(IFrameNavigationService navigationService, IHttpDataService httpDataService)
        {
            _navigationService = navigationService;
            _httpDataService = httpDataService;
            // RunSync blocks the constructor until the data service returns the composite order
            // items.
            RemainingItemsView = new ObservableCollection<CompositeOrderItem>(AsyncHelpers.RunSync(_httpDataService.GetCompositeOrderItems));

        }
    }

}
