/*
 * Drives a PLU entry pad that adds products to the sales page by PLU code. Digit keys go either
 * into the Plu text or into Quantity, depending on the private _editQuantity flag that
 * GoToQuantity toggles. AddProduct looks up products whose Plu matches exactly. It adds a single
 * match directly, or lets the user pick among several through a MultiplePluDialogMessage. It then
 * sends the chosen wrapper to AddOrder and updates the cart and sum on the SalesPageViewModel
 * passed to the constructor.
 */
using System;
using System.Linq;
using CyriLix.Interfaces;
using IxnoNo.Messages;
using IxnoNo.Wrappers;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;

namespace CyriLix.ViewModel
{
    public class PluMvvmViewModel : ViewModelBase
    {
        private int _quantity = 1;

        private readonly SalesPageViewModel _sales;

        /// <summary>
        /// When true, numeric keys and Clear act on Quantity instead of Plu; GetAlpha ignores this
        /// flag.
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
            get
            {
                return _quantity;
            }
            set
            {
                // The setters of Quantity, Plu and PluIsOpen raise PropertyChanged only when the
                // value actually changes.
                if (_quantity == value)
                {
                    return;
                }
                _quantity = value;
                RaisePropertyChanged("Quantity");
            }
        }

        public string Plu
        {
            get
            {
                return _plu;
            }
            set
            {
                if (_plu == value)
                {
                    return;
                }
                _plu = value;
                RaisePropertyChanged("Plu");
            }
        }

        public bool PluIsOpen
        {
            get
            {
                return _pluIsOpen;
            }
            set
            {
                if (_pluIsOpen == value)
                {
                    return;
                }
                _pluIsOpen = value;
                RaisePropertyChanged("PluIsOpen");
            }
        }

        public RelayCommand<string> GetAlpha
        {
            get
            {
                return _getAlpha ?? (_getAlpha = new RelayCommand<string>(param =>
                         {
                             Plu += param;
                         }));
            }
        }

   
        public RelayCommand<string> GetNumeric
        {
            get
            {
                return _getNumeric ?? (_getNumeric = new RelayCommand<string>(param =>
                             {

                                     if (!_editQuantity)
                                     {
                                         Plu += param;
                                     }
                                     else
                                     {
                                         // In quantity mode digits are appended: from 0 the key
                                         // replaces the value, and 4 followed by "2" gives 42.
                                         // int.Parse throws once the joined digits exceed the int
                                         // range.
                                         Quantity = Quantity == 0
                                                ? int.Parse(param)
                                                     : int.Parse(Quantity + param);
                                     }
                                 }));
            }
        }

        public RelayCommand Clear
        {
            get
            {
                return _clear ?? (_clear = new RelayCommand(
                             () =>
                             {
                                     if (!_editQuantity)
                                     {
                                         Plu = string.Empty;
                                     }
                                     else
                                     {
                                         // Clearing in quantity mode sets 0, which AddProduct
                                         // treats as nothing to add.
                                         Quantity = 0;
                                     }
                             }));
            }
        }

        public RelayCommand GoToQuantity
        {
            get
            {
                return _goToQuantity ?? (_goToQuantity = new RelayCommand(
                             () =>
                             {
                                 // Each press zeroes Quantity and flips the mode. Quantity stays 0
                                 // after switching back to PLU entry, and AddProduct adds nothing
                                 // while it is 0.
                                 Quantity = 0;
                                 _editQuantity = !_editQuantity;
                             }));
            }
        }

        public RelayCommand AddProduct
        {
            get
            {
                return _addProduct ?? (_addProduct = new RelayCommand(async () =>
                                  {
                                      try
                                      {
                                          // A zero quantity returns before any lookup and skips
                                          // the reset at the end, so Plu and the mode are kept.
                                          if (Quantity == 0)
                                          {
                                              return;
                                          }

                                          // The typed quantity is handed to the sales page's
                                          // quantity view model before ExecuteSelectProduct builds
                                          // the wrapper.
                                          _sales.QuantityVm.Quantity = Quantity;
                                          // Matching uses exact string equality on Plu. No match
                                          // skips both branches and only resets the pad.
                                          var products = _httpDataService.Products.Where(x => x.Plu == Plu).ToList();

                                          if (products.Count == 1)
                                          {
                                              var product = products[0];
                                              ProductOrderWrapper wrapper = _sales.ExecuteSelectProduct(product);

                                              var order = await _httpDataService.AddOrder(wrapper);

                                              // A null order returns early, so Plu, Quantity and
                                              // the mode keep their values for another try.
                                              if (order == null)
                                              {
                                                  return;
                                              }

                                              _httpDataService.Orders.Add(order);
                                              Plu = string.Empty;
                                              _sales.ShoppingCartView.Refresh();
                                              _sales.CalcSum();

                                          }

                                          else if (products.Count != 0)
                                          {
                                              // Several matches are handed to the selection list,
                                              // and a dialog message is sent. Its State is read
                                              // right after Send returns, so the recipient must
                                              // set it before returning.
                                              _sales.MultiplePlu.SetProducts(products);

                                              var mpdm = new MultiplePluDialogMessage();
                                              MessengerInstance.Send(mpdm);

                                              if (mpdm.State == DialogMessage.DialogState.Success)
                                              {
                                                  var multiProduct = _sales.MultipleSelectProduct;

                                                  ProductOrderWrapper wrapper = _sales.ExecuteSelectProduct(multiProduct);
                                                  var order = await _httpDataService.AddOrder(wrapper);

                                                  if (order == null)
                                                  {
                                                      return;
                                                  }

                                                  _httpDataService.Orders.Add(order);
                                                  Plu = string.Empty;
                                                  _sales.ShoppingCartView.Refresh();
                                                  _sales.CalcSum();
                                              }

                                              // Unregistering and registering
                                              // SelectMultiplePluViewModel again in SimpleIoc
                                              // drops the cached instance, so the next resolve
                                              // yields a new one. This runs whether or not a
                                              // product was chosen.
                                              SimpleIoc.Default.Unregister<SelectMultiplePluViewModel>();
                                              SimpleIoc.Default.Register<SelectMultiplePluViewModel>();
                                          }

                                          // Restores the pad to its start state: empty PLU,
                                          // quantity 1 and PLU mode.
                                          Plu = string.Empty;
                                          Quantity = 1;
                                          _editQuantity = false;
                                      }
                                      catch (Exception)
                                      {
                                          // Any exception ends the command without the reset
                                          // above.
                                          return;
                                      }
                                  }));
            }
        }

        public PluMvvmViewModel(SalesPageViewModel sales, IHttpDataService httpDataService)
        {
            _sales = sales;
            _httpDataService = httpDataService;
        }
    }
}
