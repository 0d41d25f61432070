/*
 * Holds the state of a dialog that applies a preset discount on the sales page, either to the
 * active order item or to every eligible item in the shopping cart. The constructor takes the
 * sales page view model and the data service, and loads the list of discounts from that service.
 * AcceptDiscount does the work. It checks the user's discount limit and, except at 100 percent,
 * the product's happy-hour price floor. It then rewrites the price, discount amount and name of
 * each affected CompositeOrderItem and saves each one through the data service. Finally it has the
 * sales page refresh its orders and sums, and sets DialogResult to true. Cancel only sets
 * DialogResult to false.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using CyriLix.Interfaces;
using IxnoNo;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace CyriLix.ViewModel
{
    public class RapidDiscountViewModel : ViewModelBase
    {
        #region fields

        private ObservableCollection<Discount> _availableDiscounts;
        /// <summary>
        /// Sales page whose ActiveOrderItem, ShoppingCartView and sums are read and changed by
        /// AcceptDiscount; the constructor sets it, and every accept relies on it.
        /// </summary>
        public SalesPageViewModel Sales { get; set; }

        public ObservableCollection<Discount> AvailableDiscounts
        {
            // Created on first read, so the view never binds to null, even after null was
            // assigned.
            get => _availableDiscounts ?? (_availableDiscounts = new ObservableCollection<Discount>());
            set
            {
                _availableDiscounts = value;
                RaisePropertyChanged();
            }
        }

        private bool _discountEntireReceipt;
        private bool? _dialogResult;
        private RelayCommand<object> _acceptDiscount;
        private RelayCommand _setDiscountType;
        private RelayCommand _cancel;
        private readonly IHttpDataService _httpDataService;

        #endregion

        /// <summary>
        /// Selects the branch in AcceptDiscount: true discounts all eligible cart items, false only
        /// Sales.ActiveOrderItem.
        /// </summary>
        public bool DiscountEntireReceipt
        {
            get => _discountEntireReceipt;
            set
            {
                _discountEntireReceipt = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Stays null while the dialog is open; AcceptDiscount sets true only when it reaches its
        /// end, and Cancel sets false.
        /// </summary>
        public bool? DialogResult
        {
            get => _dialogResult;
            set
            {
                _dialogResult = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// The command parameter must be the chosen Discount, because the cast below throws for any
        /// other type.
        /// </summary>
        public RelayCommand<object> AcceptDiscount => _acceptDiscount ?? (_acceptDiscount = new RelayCommand<object>(
                                                          async param =>
                                                          {
                                                              // In single-item mode, an active item whose Id is 0
                                                              // is ignored and the dialog stays open.
                                                              if (!DiscountEntireReceipt && Sales.ActiveOrderItem.Id == 0)
                                                                  return;

                                                              // An active item that already carries a discount
                                                              // stops the command in both modes, so no second
                                                              // discount is stacked on it.
                                                              if (Sales.ActiveOrderItem.IsDiscounted)
                                                                  return;

                                                              var chosenDiscount = (Discount) param;

                                                              // Only percentual discounts change prices; any other
                                                              // discount skips straight to the refresh below and
                                                              // still sets DialogResult to true.
                                                              if (chosenDiscount.IsPercentualDiscount)
                                                              {
                                                                  if (DiscountEntireReceipt)
                                                                  {
                                                                      // entire receipt is discounted
                                                                      if (_httpDataService.ActiveUser.Discount <
                                                                          chosenDiscount.DiscountValue)
                                                                      {
                                                                          // The active user's Discount is the highest
                                                                          // percentage they may grant; a larger chosen value
                                                                          // shows a message and returns before any item is
                                                                          // touched.
                                                                          MessageBox.Show(
                                                                              "Der gewählte Rabat übersteigt den maximalen Rabatwert für diesen Nutzer");
                                                                          return;
                                                                      }

                                                                      // At exactly 100 percent there is no happy-hour
                                                                      // check: the whole former price becomes the discount
                                                                      // amount and the price drops to zero.
                                                                      if (chosenDiscount.DiscountValue == 100)
                                                                      {
                                                                          // items cost 0
                                                                          foreach (var order in Sales.ShoppingCartView
                                                                              .Cast<CompositeOrderItem>().ToList())
                                                                          {
                                                                              // Items with a negative CategoryId and items already
                                                                              // discounted are left alone. ToList above takes a
                                                                              // snapshot, so the loop walks a fixed list while
                                                                              // each save is awaited.
                                                                              if (order.CategoryId >= 0
                                                                                  && order.IsDiscounted == false)
                                                                              {
                                                                                  order.ProductDiscount =
                                                                                      order.ProductPrice;

                                                                                  order.ProductPrice = default;

                                                                                  // The name gets a suffix such as " -100% " followed
                                                                                  // by the discount's name, so the discount shows on
                                                                                  // the receipt line.
                                                                                  order.ProductName = order.ProductName +
                                                                                                      " -" +
                                                                                                      chosenDiscount
                                                                                                          .DiscountValue
                                                                                                          .ToString() +
                                                                                                      "% " +
                                                                                                      chosenDiscount
                                                                                                          .DiscountName;
                                                                                  // The flag is set before saving so the stored order
                                                                                  // carries it; items are saved one after another,
                                                                                  // each call awaited in turn.
                                                                                  order.IsDiscounted = true;
                                                                                  await _httpDataService
                                                                                      .SaveChangesToCompositeOrder(
                                                                                          order);
                                                                              }
                                                                          }
                                                                      }
                                                                      else
                                                                      {
                                                                          // Share of the price that is kept. Dividing by a
                                                                          // float turns a value of 20 into 0.8, where integer
                                                                          // division would give a multiplier of 1.
                                                                          var discountMultiplier =
                                                                              1 - chosenDiscount.DiscountValue / (float)100;
                                                                          // items cost less
                                                                          foreach (var order in Sales.ShoppingCartView
                                                                              .Cast<CompositeOrderItem>().ToList())
                                                                          {
                                                                              if (order.CategoryId >= 0
                                                                                  && order.IsDiscounted == false)
                                                                              {
                                                                                  // Each eligible item costs one product lookup, which
                                                                                  // provides the HappyHourPrice used as the lowest
                                                                                  // price this discount may reach.
                                                                                  var product =
                                                                                      await _httpDataService
                                                                                          .GetProductById(
                                                                                              order.ProductId);

                                                                                  var happyHourPrice =
                                                                                      product.HappyHourPrice;

                                                                                  var priceAfterDiscount = order.ProductPrice * discountMultiplier;

                                                                                  // Below that floor the item is skipped unless the
                                                                                  // discount has OverrideMinimalPrice, and the
                                                                                  // remaining items are still processed. For example,
                                                                                  // 2.00 at 50 percent gives 1.00, so a happy-hour
                                                                                  // price of 1.20 leaves the item unchanged.
                                                                                  if (priceAfterDiscount < happyHourPrice
                                                                                      && !chosenDiscount.OverrideMinimalPrice)
                                                                                      continue;

                                                                                  // The discount amount comes from the unrounded new
                                                                                  // price: 4.50 at 20 percent gives 3.60 and a
                                                                                  // discount of 0.90.
                                                                                  order.ProductDiscount =
                                                                                      order.ProductPrice -
                                                                                      priceAfterDiscount;

                                                                                  // Formatting with N2 and parsing back rounds the
                                                                                  // price to two decimals in the current culture;
                                                                                  // float.Parse also accepts the group separators that
                                                                                  // N2 may insert.
                                                                                  var newPriceStr =
                                                                                      priceAfterDiscount.ToString("N2");

                                                                                  order.ProductPrice =
                                                                                      float.Parse(newPriceStr);

                                                                                  order.ProductName = order.ProductName +
                                                                                                      " -" +
                                                                                                      chosenDiscount
                                                                                                          .DiscountValue
                                                                                                          .ToString() +
                                                                                                      "%" +
                                                                                                      chosenDiscount
                                                                                                          .DiscountName;
                                                                                  order.IsDiscounted = true;
                                                                                  await _httpDataService
                                                                                      .SaveChangesToCompositeOrder(
                                                                                          order);
                                                                              }
                                                                          }
                                                                      }
                                                                  }
                                                                  else
                                                                  {
                                                                      // single item is discounted
                                                                      if (_httpDataService.ActiveUser.Discount <
                                                                          chosenDiscount.DiscountValue)
                                                                      {
                                                                          // Same per-user limit as in the entire-receipt
                                                                          // branch, checked before the active item is
                                                                          // inspected.
                                                                          MessageBox.Show(
                                                                              "Der gewählte Rabat übersteigt den maximalen Rabatwert für diesen Nutzer");
                                                                          return;
                                                                      }

                                                                      // An active item with a negative CategoryId cannot
                                                                      // be discounted; returning here leaves the dialog
                                                                      // open.
                                                                      if (Sales.ActiveOrderItem.CategoryId < 0)
                                                                          return;

                                                                      // Here both the multiplier and the new price are
                                                                      // rounded to two places: 15 percent gives 0.85, and
                                                                      // a price of 4.00 becomes 3.40.
                                                                      var discountMultiplier =
                                                                          (float) System.Math.Round(1 - chosenDiscount.DiscountValue / (float)100, 2);
                                                                      var discounted = (float)System.Math.Round(Sales.ActiveOrderItem.ProductPrice * discountMultiplier, 2);

                                                                      var product =
                                                                          await _httpDataService.GetProductById(
                                                                              Sales.ActiveOrderItem.ProductId);

                                                                      var happyHourPrice = product.HappyHourPrice;

                                                                      // Below the happy-hour floor without
                                                                      // OverrideMinimalPrice, the command returns before
                                                                      // the refresh, so nothing changes and the dialog
                                                                      // stays open.
                                                                      if (discounted < happyHourPrice
                                                                          && !chosenDiscount.OverrideMinimalPrice)
                                                                          return;

                                                                      var newPriceStr = discounted.ToString("N2");

                                                                      // Taken from the rounded price, so 4.00 reduced to
                                                                      // 3.40 records a discount of 0.60.
                                                                      Sales.ActiveOrderItem.ProductDiscount =
                                                                          Sales.ActiveOrderItem.ProductPrice - discounted;

                                                                      Sales.ActiveOrderItem.ProductPrice =
                                                                          float.Parse(newPriceStr);

                                                                      Sales.ActiveOrderItem.ProductName = Sales.ActiveOrderItem.ProductName +
                                                                                                          " -" +
                                                                                                          chosenDiscount
                                                                                                              .DiscountValue
                                                                                                              .ToString() +
                                                                                                          "% " +
                                                                                                          chosenDiscount.DiscountName;
                                                                      Sales.ActiveOrderItem.IsDiscounted = true;
                                                                      await _httpDataService
                                                                          .SaveChangesToCompositeOrder(
                                                                              Sales.ActiveOrderItem);
                                                                  }
                                                              }

                                                              // Reached by every path that did not return early.
                                                              // Orders are updated first so that CalcSum totals
                                                              // the changed prices, and DelayedSum then copies the
                                                              // fresh Sum.
                                                              Sales.UpdateOrders();
                                                              Sales.CalcSum();

                                                              Sales.DelayedSum = Sales.Sum;

                                                              DialogResult = true;
                                                          }));

        public RelayCommand SetDiscountType
        {
            get { return _setDiscountType ?? (_setDiscountType = new RelayCommand(() => { })); }
        }

        /// <summary>
        /// Closes the dialog without touching any order.
        /// </summary>
        public RelayCommand Cancel => _cancel ?? (_cancel = new RelayCommand(() => { DialogResult = false; }));

        public RapidDiscountViewModel(SalesPageViewModel sales, IHttpDataService httpDataService)
        {
            Sales = sales;
            _httpDataService = httpDataService;
            // Takes whatever collection the data service exposes as Discounts; if that is null,
            // the getter supplies an empty one.
            AvailableDiscounts = _httpDataService.Discounts;
        }
    }
}
