/*
 * Handles keypad entry of a Plu string and a quantity, then adds the matching product as an order.
 * A mode flag decides whether numeric keys and Clear act on the Plu or on the quantity, and
 * GoToQuantity toggles that flag. AddProduct searches the data service's products by Plu and acts
 * on the number of matches. One match is ordered directly through the sales page; several go to a
 * selection dialog through the messenger; none adds nothing. Afterwards the entry is reset for the
 * next lookup.
 */
using System.Linq;
using CyriLix.Interfaces;
using IxnoNo.Messages;
using IxnoNo.Wrappers;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;

namespace CyriLix.ViewModel
{
    public class PluViewModel : ViewModelBase
    {
        private readonly SalesPageViewModel _sales;
        /// <summary>
        /// Starts at 1. GoToQuantity and Clear set it to 0, which AddProduct treats as nothing to
        /// add.
        /// </summary>
        private int _quantity = 1;
        /// <summary>
        /// When true, numeric keys and Clear act on Quantity instead of Plu. AddProduct sets it
        /// back to false after a lookup.
        /// </summary>
        private bool _editQuantity;
        private string _plu;
        private bool _pluIsOpen;
        private RelayCommand<string> _getAlpha;
        private RelayCommand<string> _getNumeric;
        private RelayCommand _clear;
        private RelayCommand _goToQuantity;
        private RelayCommand _addProduct;

        private readonly IHttpDataService _httpDataService;

        public int Quantity
        {
            get => _quantity;
            set
            {
                // Equal values are ignored, so no redundant change notification fires. The Plu and
                // PluIsOpen setters follow the same rule.
                if (_quantity == value)
                {
                    return;
                }

                _quantity = value;
                RaisePropertyChanged();
            }
        }

        public string Plu
        {
            get => _plu;
            set
            {
                if (_plu == value)
                {
                    return;
                }

                _plu = value;
                RaisePropertyChanged();
            }
        }

        public bool PluIsOpen
        {
            get => _pluIsOpen;
            set
            {
                if (_pluIsOpen == value)
                {
                    return;
                }

                _pluIsOpen = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Letter keys always extend Plu, whatever the current mode.
        /// </summary>
        public RelayCommand<string> GetAlpha => _getAlpha ?? (_getAlpha = new RelayCommand<string>(param =>
                                                    {
                                                        Plu += param;
                                                    }));

        public RelayCommand<string> GetNumeric => _getNumeric ?? (_getNumeric = new RelayCommand<string>(param =>
                                                   {
                                                       if (!_editQuantity)
                                                       {
                                                           Plu += param;
                                                           return;
                                                       }
                                                       // Digits are appended as text: 0 then "3" gives 3,
                                                       // then "5" gives 35. Too many digits overflow
                                                       // int.Parse and throw.
                                                       Quantity = Quantity == 0 ? int.Parse(param) : int.Parse(Quantity + param);
                                                   }));

        public RelayCommand Clear => _clear ?? (_clear = new RelayCommand(() =>
        {
            if (!_editQuantity)
            {
                Plu = string.Empty;
                return;
            }
            Quantity = 0;
        }));

        public RelayCommand GoToQuantity => _goToQuantity ?? (_goToQuantity = new RelayCommand(() =>
        {
            // Entering or leaving quantity mode always restarts the quantity from 0.
            Quantity = 0;
            _editQuantity = !_editQuantity;
        }));

        public RelayCommand AddProduct => _addProduct ?? (_addProduct = new RelayCommand(async () =>
                                              {
                                                  // Any exception, such as First finding no matching
                                                  // category or area, ends the command silently.
                                                  try
                                                  {
                                                      // A zero quantity means nothing was entered. The
                                                      // command returns before the reset, so the typed Plu
                                                      // is kept.
                                                      if (Quantity == 0)
                                                      {
                                                          return;
                                                      }

                                                      // The quantity is handed to the sales page's
                                                      // quantity view model before any payload is built.
                                                      _sales.QuantityVm.Quantity = Quantity;

                                                      var tempProducts = _httpDataService.Products.Where(x => x.Plu == Plu).ToList();
                                                      if (tempProducts.Count == 1)
                                                      {
                                                          // While the payload is built, the sales page is
                                                          // pointed at the product's category and at the area
                                                          // whose mode matches it; both are restored
                                                          // afterwards. First throws when no category or area
                                                          // matches.
                                                          var oldArea = _sales.ActiveArea;
                                                          var oldCategory = _sales.ActiveCategory;
                                                          var newCategory = _httpDataService.Categories
                                                              .First(x => x.Id == tempProducts[0].CategoryId);
                                                          _sales.ActiveArea =
                                                              _httpDataService.Areas.First(x => x.AreaMode == newCategory.Mode);

                                                          _sales.ActiveCategory = newCategory;

                                                          ProductOrderWrapper payLoad = _sales.ExecuteSelectProduct(tempProducts[0]);

                                                          var order = await _httpDataService.AddOrderAsync(payLoad);
                                                          // A null order returns here, before the area, the
                                                          // category and the entry are restored or reset.
                                                          if (order == null)
                                                          {
                                                              return;
                                                          }
                                                          _httpDataService.Orders.Add(order);

                                                          Plu = string.Empty;

                                                          _sales.ActiveArea = oldArea;
                                                          _sales.ActiveCategory = oldCategory;

                                                          _sales.UpdateOrders();
                                                          _sales.CalcSum();
                                                          _sales.DelayedSum = _sales.Sum;
                                                      }
                                                      else if (tempProducts.Count != 0)
                                                      {

                                                          // Several products share this Plu. The dialog
                                                          // receives the candidates, and the messenger
                                                          // delivers the message synchronously, so State is
                                                          // read only after every registered handler has run.
                                                          _sales.MultiplePlu.SetProducts(tempProducts);

                                                          MultiplePluMessage message = new MultiplePluMessage();

                                                          MessengerInstance.Send(message);

                                                          if (message.State == DialogState.Yes)
                                                          {
                                                              // Only a Yes answer orders the product held in
                                                              // MultipleSelectProduct.
                                                              var payLoad = _sales.ExecuteSelectProduct(_sales.MultipleSelectProduct);

                                                              var order = await _httpDataService.AddOrderAsync(payLoad);
                                                              if (order == null)
                                                              {
                                                                  return;
                                                              }
                                                              _httpDataService.Orders.Add(order);
                                                              Plu = string.Empty;

                                                              _sales.UpdateOrders();
                                                              _sales.CalcSum();
                                                              _sales.DelayedSum = _sales.Sum;
                                                          }

                                                          // Re-registering drops the cached
                                                          // SelectMultiplePluViewModel, so the next request
                                                          // for it builds a new instance.
                                                          SimpleIoc.Default.Unregister<SelectMultiplePluViewModel>();
                                                          SimpleIoc.Default.Register<SelectMultiplePluViewModel>();
                                                      }

                                                      // Resets the entry for the next lookup. An empty
                                                      // cart view also triggers an order refresh.
                                                      Plu = string.Empty;
                                                      Quantity = 1;
                                                      _editQuantity = false;
                                                      if (!_sales.ShoppingCartView.Any())
                                                      {
                                                          _sales.UpdateOrders();
                                                      }
                                                  }
                                                  catch (System.Exception)
                                                  {

                                                  }
                                              }));

        public PluViewModel(SalesPageViewModel sales, IHttpDataService httpDataService)
        {
            _sales = sales;
            _httpDataService = httpDataService;
        }
    }
}
