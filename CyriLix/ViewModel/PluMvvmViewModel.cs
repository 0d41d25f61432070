/*
 * Drives a keypad-style product lookup. Letter and digit keys build up a PLU string or, after the
 * quantity toggle, a quantity number. The add command then matches that PLU against the loaded
 * product list. A single match goes straight to the sales page to build an order item, which is
 * posted through the data service and appended to its local order collection; several matches go
 * to a selection dialog through the messenger first. After each completed attempt the input
 * returns to an empty PLU, quantity 1 and PLU mode, and the cart view is rebuilt over the order
 * collection if it shows no items.
 */
using System;
using System.Linq;
using System.Windows.Data;
using IxnoNo;
using IxnoNo.Messages;
using IxnoNo.Wrappers;
using CyriLix.Interfaces;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;

namespace CyriLix.ViewModel
{
    public class PluMvvmViewModel : ViewModelBase
    {
        private readonly SalesPageViewModel _sales;
        private readonly IHttpDataService _httpDataService;
        /// <summary>
        /// Starts at 1 so that an add without any quantity keys orders a single item; GoToQuantity
        /// sets it to 0.
        /// </summary>
        private int _quantity = 1;
        /// <summary>
        /// Chooses whether digit and clear keys act on Quantity (true) or on Plu (false); only
        /// GoToQuantity flips it, and a finished add resets it to false.
        /// </summary>
        private bool _editQuantity;
        private string _plu;
        private bool _pluIsOpen;
        private RelayCommand<string> _getAlpha;
        private RelayCommand<string> _getNumeric;
        private RelayCommand _clear;
        private RelayCommand _goToQuantity;
        private RelayCommand _addProduct;

        public PluMvvmViewModel(SalesPageViewModel sales, IHttpDataService httpDataService)
        {
            _sales = sales;
            _httpDataService = httpDataService;
        }

        public int Quantity
        {
            get
            {
                return _quantity;
            }
            set
            {
                if (_quantity == value) return;
                _quantity = value;
                RaisePropertyChanged(nameof(Quantity));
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
                if (_plu == value) return;
                _plu = value;
                RaisePropertyChanged(nameof(Plu));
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
                if (_pluIsOpen == value) return;
                _pluIsOpen = value;
                RaisePropertyChanged(nameof(PluIsOpen));
            }
        }

        public RelayCommand<string> GetAlpha
        {
            get
            {
                return _getAlpha ?? (_getAlpha = new RelayCommand<string>(
                    param =>
                    {
                        // String concatenation treats a null Plu as empty, so the first key press
                        // yields just that character.
                        Plu += param;
                    }));
            }
        }

        public RelayCommand<string> GetNumeric
        {
            get
            {
                return _getNumeric ?? (_getNumeric = new RelayCommand<string>(
                    param =>
                    {
                        // In quantity mode digits are appended in decimal: Quantity 0 then "3"
                        // gives 3, then "5" gives int.Parse("35") = 35; a value past the int range
                        // makes int.Parse throw OverflowException.
                        if (!_editQuantity)
                            Plu += param;
                        else
                            Quantity = Quantity == 0 ? int.Parse(param) : int.Parse(Quantity.ToString() + param);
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
                        // Clears only the field being edited; a Quantity of 0 makes AddProduct
                        // return at once until a digit is entered.
                        if (!_editQuantity)
                            Plu = string.Empty;
                        else Quantity = 0;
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
                        // Zeroing on every toggle gives quantity mode a blank start, but toggling
                        // back to PLU mode also leaves Quantity at 0, so AddProduct returns early
                        // until quantity mode is used again.
                        Quantity = 0;
                        _editQuantity = !_editQuantity;
                    }));
            }
        }


        public RelayCommand AddProduct
        {
            get
            {
                return _addProduct ?? (_addProduct = new RelayCommand(
                    async () =>
                    {
                        try
                        {
                            // Returning here skips the reset at the end, so Plu, Quantity and the
                            // edit mode stay as they were.
                            if (Quantity == 0) return;

                            // Hands the entered quantity to the sales page's quantity view model
                            // before an order item is built.
                            _sales.QuantityVm.Quantity = Quantity;
                            // Exact string match on Plu; the match count picks the path: 1 adds
                            // directly, more than 1 opens the chooser, 0 goes straight to the
                            // reset.
                            var products = _httpDataService.Products.Where(x => x.Plu == Plu).ToList();
                            if (products.Count == 1)
                            {
                                ProductOrderWrapper productOrderWrapper = _sales.ExecuteSelectProduct(products[0]);
                                // A null wrapper skips the service call, and a null from either
                                // step returns early; this also skips the final reset, so the PLU
                                // and quantity remain for another try.
                                var newOrderItem = productOrderWrapper == null ? null : await _httpDataService.AddOrderAsync(productOrderWrapper);
                                if (newOrderItem == null)
                                {
                                    return;
                                }
                                _httpDataService.Orders.Add(newOrderItem);
                                Plu = string.Empty;
                                _sales.ShoppingCartView.Refresh();
                                _sales.CalcSum();
                            }
                            else if (products.Count != 0)
                            {
                                // State is read right after Send returns, so only a State set by a
                                // message handler during Send leads to the add.
                                _sales.MultiplePlu.SetProducts(products);
                                var message = new MultiplePluDialogMessage();
                                MessengerInstance.Send(message);
                                if (message.State == DialogMessage.DialogState.Positive)
                                {
                                    Product selectProduct = _sales.MultipleSelectProduct;

                                    ProductOrderWrapper productOrderWrapper = _sales.ExecuteSelectProduct(selectProduct);
                                    var newOrderItem = productOrderWrapper == null ? null : await _httpDataService.AddOrderAsync(productOrderWrapper);
                                    if (newOrderItem == null)
                                    {
                                        return;
                                    }
                                    _httpDataService.Orders.Add(newOrderItem);
                                    Plu = string.Empty;
                                    _sales.ShoppingCartView.Refresh();
                                    _sales.CalcSum();
                                }
                                // Replacing the SimpleIoc registration drops the old chooser
                                // instance so the next lookup gets a fresh one; this runs whether
                                // or not the dialog was confirmed, unless the add returned early.
                                SimpleIoc.Default.Unregister<SelectMultiplePluViewModel>();
                                SimpleIoc.Default.Register<SelectMultiplePluViewModel>();
                            }
                            Plu = string.Empty;
                            Quantity = 1;
                            _editQuantity = false;
                            // When the current cart view yields no items, it is replaced with the
                            // default view over the order collection, and the sales page filter is
                            // reapplied.
                            if (_sales.ShoppingCartView.Cast<CompositeOrderItem>().Count() == 0)
                            {
                                _sales.ShoppingCartView = CollectionViewSource.GetDefaultView(_httpDataService.Orders);
                                _sales.ShoppingCartView.Filter = _sales.ShoppingCartFilter;
                                _sales.ShoppingCartView.Refresh();
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any exception, including one from the awaited service call, resets
                            // the input as the normal path does and shows its message; this also
                            // keeps it from escaping the async lambda.
                            Plu = string.Empty;
                            Quantity = 1;
                            _editQuantity = false;
                            System.Windows.MessageBox.Show(ex.Message);
                        }
                    }));
            }
        }
    }
}
