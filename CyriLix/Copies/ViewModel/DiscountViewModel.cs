/*
 * Applies a chosen discount to the line items of a parent billing view model and then navigates
 * back. A percentage discount rewrites each item's price, limited by the user's own Discount value
 * and, unless OverrideMinimalPrice is set, by each product's happy-hour price as a floor. A fixed
 * amount is spread proportionally over all items and recorded as an extra zero-priced line. On
 * success the items are handed back through SetSoldProducts before GoBack; when a check fails, the
 * method returns without changing anything and stays on the page.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using CyriLix.Interfaces;
using CyriLix.Utility;
using IxnoNo;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace CyriLix.ViewModel
{
    public class DiscountViewModel : ViewModelBase
    {
        private ObservableCollection<Discount> _availableDiscounts;
        private double _verticalScrollOffset;
        private readonly BillingViewModel _parent;
        private readonly IFrameNavigationService _navigationService;
        private readonly IHttpDataService _httpDataService;
        private User _activeUser=new User();
        public User ActiveUser
        {
            get => _activeUser;
            set
            {
                _activeUser = value;
                RaisePropertyChanged(nameof(ActiveUser));
            }
        }
        public ObservableCollection<Discount> AvailableDiscounts
        {
            get => _availableDiscounts;
            set
            {
                _availableDiscounts = value;
                RaisePropertyChanged(nameof(AvailableDiscounts));
            }
        }
        public double VerticalScrollOffset
        {
            get => _verticalScrollOffset;
            set
            {
                _verticalScrollOffset = value;
                RaisePropertyChanged(nameof(VerticalScrollOffset));
            }
        }
        public RelayCommand Cancel => new RelayCommand(() =>
        {
            _navigationService.GoBack();
        });
        /// <summary>
        /// Each press moves the bound scroll offset by 100, and nothing here clamps the value.
        /// </summary>
        public RelayCommand ScrollUp => new RelayCommand(() => { VerticalScrollOffset -= 100; });
        public RelayCommand ScrollDown => new RelayCommand(() => { VerticalScrollOffset += 100; });
        /// <summary>
        /// The Task returned by ExecuteChosenDiscount is not awaited by the command.
        /// </summary>
        public RelayCommand<object> ChoseDiscount => new RelayCommand<object>(o => ExecuteChosenDiscount(o));

        public async Task ExecuteChosenDiscount(object param)
        {
            var chosenDiscount = (Discount)param;
            if (chosenDiscount.IsPercentualDiscount)
            {
                // A percentage above the user's own Discount limit is refused silently. For
                // example, a user with 10 cannot apply a 20 percent discount.
                if (ActiveUser.Discount < chosenDiscount.DiscountValue)
                {
                    return;
                }
                // A full 100 percent discount that may override minimal prices sets both Price and
                // AdditionsPrice of every item to 0. Only the name records the discount.
                if (chosenDiscount.DiscountValue == 100 && chosenDiscount.OverrideMinimalPrice)
                {
                    foreach (var soldProduct in _parent.BillingItems)
                    {
                        soldProduct.AdditionsPrice = 0;
                        soldProduct.Price = 0;
                        soldProduct.Name = soldProduct.Name + " -" + chosenDiscount.DiscountValue + "% rabatt";
                    }
                }
                else
                {
                    var discountMultiplier = 1 - (chosenDiscount.DiscountValue / 100);
                    foreach (var product in _parent.BillingItems)
                    {
                        // Without the override, each billing line costs one awaited product lookup
                        // to fetch its happy-hour price.
                        if (!chosenDiscount.OverrideMinimalPrice)
                        {
                            var productPriceById = await _httpDataService.GetProductById(product.ProductId);
                            var happyHourPrice = productPriceById.HappyHourPrice;
                            // The happy-hour price acts as a floor. For example, price 10 with
                            // multiplier 0.5 and happy-hour price 6 gives 6 and the "Maximal
                            // rabattiert" suffix instead of 5. Only Price is scaled in this
                            // branch, and AdditionsPrice stays as it was.
                            if ((product.Price * discountMultiplier) < happyHourPrice)
                            {
                                product.Price = happyHourPrice;
                                product.Name = product.Name + " -Maximal rabattiert";
                            }
                            else
                            {
                                product.Price = product.Price * discountMultiplier;
                                product.Name = product.Name + " -" + chosenDiscount.DiscountValue + "% rabatt";
                            }
                        }
                        else
                        {
                            product.Price = product.Price * discountMultiplier;
                            product.Name = product.Name + " -" + chosenDiscount.DiscountValue + "% rabatt";
                        }
                    }
                }
               
                // Passes the modified items back to the parent before leaving the page.
                _parent.SetSoldProducts(_parent.BillingItems);
                _navigationService.GoBack();
                return;
            }
            else if (chosenDiscount.IsPercentualDiscount == false)
            {
                // Totals price plus additions price over all items; this total is what the fixed
                // amount is checked against.
                float amount = 0;
                foreach (var soldProduct in _parent.BillingItems)
                {
                    amount += soldProduct.Price + soldProduct.AdditionsPrice;
                }

                // The fixed amount is applied only if the reduced total is not negative and not
                // below amount × (1 − ActiveUser.Discount); otherwise nothing changes and the page
                // stays open.
                if (!((amount - chosenDiscount.DiscountValue) < amount * (1 - ActiveUser.Discount)) &&
                    (amount - chosenDiscount.DiscountValue >= 0))
                {
                    // Turns the fixed amount into a share of the total. For example, total 50 and
                    // discount 10 give onePercent 0.5, percentOfDiscount 20 and multiplier 0.8, so
                    // every price and every non-zero additions price is scaled by 0.8.
                    var onePercent = amount / 100; //1%
                    var percentOfDiscount = chosenDiscount.DiscountValue / onePercent;
                    var discountMultiplier = 1 - (percentOfDiscount / 100);
                    foreach (var product in _parent.BillingItems)
                    {
                        product.Price = product.Price * discountMultiplier;
                        if (product.AdditionsPrice != 0)
                        {
                            product.AdditionsPrice = product.AdditionsPrice * discountMultiplier;
                        }
                        product.Name = product.Name + " !rabattiert!";
                    }
                    // Appends a zero-priced, zero-tax marker line with Id and ProductId -125 in
                    // category "Rabatte". It copies the first item's PaymentOrderNumber into both
                    // its PaymentOrderNumber and its ReceiptNumber.
                    _parent.BillingItems.Add(new SoldProduct
                    {
                        CategoryId = 0,
                        Count = 1,
                        Date = DateUtility.ToMillisecondEpoch(DateTime.Now),
                        Id = -125,
                        Mode = 0,
                        Name = chosenDiscount + " " + chosenDiscount.DiscountValue,
                        CategoryName = "Rabatte",
                        PaymentOrderNumber = _parent.BillingItems[0].PaymentOrderNumber,
                        Price = 0,
                        ProductId = -125,
                        ReceiptNumber = _parent.BillingItems[0].PaymentOrderNumber,
                        StaticTax = true,
                        Tax = 0,
                        UserId = ActiveUser.Id,
                        UserName = ActiveUser.Name,
                        IsProcessed = 1

                    });
                    _parent.SetSoldProducts(_parent.BillingItems);
                    _navigationService.GoBack();
                }
                
            }
        }
        /// <summary>
        /// ActiveUser and Discounts are taken from the service once, here, so later replacement of
        /// those service properties is not picked up.
        /// </summary>
        public DiscountViewModel(BillingViewModel billing, IFrameNavigationService navigationService, IHttpDataService httpDataService)
        {
            _httpDataService = httpDataService;
            ActiveUser = _httpDataService.ActiveUser;
            _navigationService = navigationService;
            AvailableDiscounts = _httpDataService.Discounts;
            _parent = billing;
        }
    }
}
