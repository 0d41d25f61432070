/*
 * Applies a chosen discount to the items of the parent billing view model, either as a percentage
 * per item or as a flat amount spread over the whole order. ChoseDiscount runs
 * ExecuteChosenDiscount and shows any exception in a message box. When a discount is applied, the
 * items' prices and names are rewritten in place, the parent's SetSoldProducts is called with its
 * own BillingItems and Precursors, and navigation goes back. A discount above the active user's
 * limit, or a flat amount larger than the total, returns with no change and no navigation.
 */
using CyriLix.Interfaces;
using CyriLix.Utility;
using IxnoNo;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;


using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace CyriLix.ViewModel
{
    public class DiscountViewModel : ViewModelBase
    {
        private ObservableCollection<Discount> _availableDiscounts;
        private double _verticalScrollOffset;
        /// <summary>
        /// Replaced in the constructor by the service's ActiveUser.
        /// </summary>
        private User _activeUser = new User();

        /// <summary>
        /// The billing view model whose BillingItems are modified directly by
        /// ExecuteChosenDiscount.
        /// </summary>
        private readonly BillingViewModel _parent;
        private readonly IFrameNavigationService _navigationService;
        private readonly IHttpDataService _httpDataService;

        public User ActiveUser
        {
            get
            {
                return _activeUser;
            }

            set
            {
                _activeUser = value;
                RaisePropertyChanged("ActiveUser");
            }
        }

        public ObservableCollection<Discount> AvailableDiscounts
        {
            get
            {
                return _availableDiscounts;
            }

            set
            {
                _availableDiscounts = value;
                RaisePropertyChanged("AvailableDiscounts");
            }
        }

        public double VerticalScrollOffset
        {
            get
            {
                return _verticalScrollOffset;
            }
            set
            {
                _verticalScrollOffset = value;
                RaisePropertyChanged("VerticalScrollOffset");
            }
        }


        public RelayCommand Cancel
        {
            get { return new RelayCommand(() =>
            {
                _navigationService.GoBack();
            });
            }
        }

        /// <summary>
        /// Neither scroll command applies a bound, so the offset can go below zero.
        /// </summary>
        public RelayCommand ScrollUp
        {
            get { return new RelayCommand(() =>
            {
                VerticalScrollOffset -= 100;
            });
            }
        }

        public RelayCommand ScrollDown
        {
            get { return new RelayCommand(() =>
            {
                VerticalScrollOffset += 100;
            });
            }
                

        }

        public RelayCommand<object> ChoseDiscount
        {
            get
            {
                // The async lambda awaits the work, so its exceptions are caught here and shown
                // instead of escaping the command.
                return new RelayCommand<object>(async o =>
                {
                    try
                    {
                        await ExecuteChosenDiscount(o);
                    }
                    catch (Exception ex)
                    {
                        System.Windows.MessageBox.Show(ex.Message);
                    }
                });
            }
        }

        public async Task ExecuteChosenDiscount(object param)
        {
            // The cast throws for an argument that is not a Discount; ChoseDiscount then shows
            // that exception's message.
            var chosenDiscount = (Discount)param;

            if (chosenDiscount.IsPercentualDiscount)
            {
                // Here ActiveUser.Discount acts as a percentage ceiling: with a user limit of 15,
                // a discount of 20 returns with nothing changed.
                if (ActiveUser.Discount < chosenDiscount.DiscountValue)
                {
                    return;
                }
                //check if discount is 100%
                //*****************************************************************************************
                if (chosenDiscount.DiscountValue == 100.00F && chosenDiscount.OverrideMinimalPrice)
                {
                    /*** A 100% discount has to be handled differently from normal discounts, since no price is allowed to be negative
                    ***/
                    foreach (var item in _parent.BillingItems)
                    {
                        item.AdditionsPrice = 0;
                        item.Price = 0;                        
                        item.Name = item.Name + " -" + chosenDiscount.DiscountValue + "% rabatt";
                    }
                }

                //something else than 100% discount
                //*****************************************************************************************
                else
                {

                    // A value of 20 gives 1 − 0.2 = 0.8. A value of 100 without the override also
                    // lands here, with multiplier 0, so items fall to their floor price.
                    float discountMultiplier = 1.0F - (chosenDiscount.DiscountValue / 100);

                    foreach (var item in _parent.BillingItems)
                    {
                        // Without the override, each product is fetched from the service, one
                        // awaited request per item, and its HappyHourPrice serves as the floor.
                        if (!chosenDiscount.OverrideMinimalPrice)
                        {
                            var product = await _httpDataService.GetProductById(item.ProductId);
                            var minPrice = product.HappyHourPrice;

                            // Example: Price 10 at 20% gives 8. With a HappyHourPrice of 9 the
                            // price becomes 9 and the name gets the capped marker, followed by the
                            // percentage label.
                            if (item.Price * discountMultiplier < minPrice)
                            {
                                item.Price = minPrice;
                                item.Name = (item.Name + " -Maximal rabattiert");
                            }
                            else
                            {
                                item.Price = item.Price * discountMultiplier;
                            }
                            item.Name = item.Name + " -" + chosenDiscount.DiscountValue + "% rabatt";

                        }
                        else
                        {
                            // With the override no floor applies, so 10 at 20% simply becomes 8.
                            item.Price = item.Price * discountMultiplier;
                            item.Name = item.Name + " -" + chosenDiscount.DiscountValue + "% rabatt";

                        }

                    }

                    
                }

                

                //update Billing
                _parent.SetSoldProducts(_parent.BillingItems, _parent.Precursors);

                //Get back to billing page
                _navigationService.GoBack();
            }

            // This is a separate test rather than an else; after the percentage path the condition
            // is false, so only one path runs.
            if (!chosenDiscount.IsPercentualDiscount)
            {
                float totalOrderPrice = 0.0F;
                foreach (var item in _parent.BillingItems)
                {
                    // Additions are added per unit before multiplying by Count: a Count of 2 at
                    // Price 4 with AdditionsPrice 1 contributes 10.
                    totalOrderPrice += (item.Price + item.AdditionsPrice) * item.Count;
                }

                // Example: a total of 50 and a value of 10 leave 40, which must not fall below 50
                // × (1 − ActiveUser.Discount) or below zero; otherwise the order is left
                // unchanged.
                if ((totalOrderPrice - chosenDiscount.DiscountValue < totalOrderPrice * (1 - ActiveUser.Discount))
                    || (totalOrderPrice - chosenDiscount.DiscountValue) < 0)
                {
                    // order can not get a flat discount that high
                    return;
                }

                // Turns the flat amount into a percentage of the total. Taking 10 off 50 gives
                // onePercent 0.5, a rate of 20 percent and a multiplier of 0.8, so scaling every
                // price and addition lowers the total by exactly 10.
                float onePercent = totalOrderPrice / 100;
                float discountPercentToApply = chosenDiscount.DiscountValue / onePercent;

                float discountMultiplier = 1.0F - (discountPercentToApply / 100);

                foreach (var item in _parent.BillingItems)
                {
                    item.Price = item.Price * discountMultiplier;

                    if (item.AdditionsPrice != 0)
                    {
                        item.AdditionsPrice = item.AdditionsPrice * discountMultiplier;
                    }

                    item.Name = item.Name + " !rabattiert!";

                }

                // Appends a marker line with price and tax 0 that carries the discount's value, so
                // the total is unchanged by it. Reading BillingItems[0] needs at least one item,
                // and an empty list throws into ChoseDiscount's message box. The line's
                // PaymentOrderNumber and ReceiptNumber both come from the first item's
                // PaymentOrderNumber.
                _parent.BillingItems.Add(new SoldProduct
                    {
                        CategoryId = 0,
                        Count = 1,
                        Date = DateUtility.ToMillisecondEpoch(DateTime.Now),
                        Id = -125,
                        Mode = 0,
                        Name = chosenDiscount + " " +chosenDiscount.DiscountValue,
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

                _parent.SetSoldProducts(_parent.BillingItems, _parent.Precursors);

                _navigationService.GoBack();
            }
            
        }

        public DiscountViewModel(BillingViewModel billing, IFrameNavigationService navigationService, IHttpDataService httpDataService)
        {
            _httpDataService = httpDataService;
            // ActiveUser and Discounts are taken at construction, so replacing them on the service
            // later does not reach this instance.
            ActiveUser = _httpDataService.ActiveUser;
            _navigationService = navigationService;
            AvailableDiscounts = _httpDataService.Discounts;
            _parent = billing;
        }
    }
}
