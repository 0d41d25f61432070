/*
 * Manages the quantity of the sales page's active order item through a popup flag, a typed-in
 * quantity, and commands that edit the number, step the item's count or commit it. Typed digits
 * change only the local Quantity. Plus, Minus and Confirm write the item's ProductCount, save it
 * through the data service, refresh the cart view and recompute the sum. Each command that changes
 * the item skips items flagged IsSaldo, and the popup flag changes only for users with
 * CanUseNumericKeys.
 */
using System;
using CyriLix.Interfaces;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using IxnoNo;

namespace CyriLix.ViewModel
{
    public class QuantitySelectMvvmViewModel : ViewModelBase
    {
        private readonly SalesPageViewModel _sales;
        /// <summary>
        /// Typed quantity, where 0 means nothing entered; Confirm does nothing while it is 0.
        /// </summary>
        private int _quantity;
        private bool _quantityIsOpen;
        private RelayCommand<object> _editQuantity;
        private RelayCommand _showQuantity;
        private RelayCommand _delete;
        private RelayCommand _plus;
        private RelayCommand _minus;
        private RelayCommand _confirm;
        private readonly IHttpDataService _httpDataService;

        public QuantitySelectMvvmViewModel(SalesPageViewModel sales, IHttpDataService httpDataService)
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
                // Unlike the flag setter, there is no equality check, so every assignment raises
                // PropertyChanged even when the value is unchanged.
                _quantity = value;
                RaisePropertyChanged(nameof(Quantity));
            }
        }

        public bool QuantityIsOpen
        {
            get
            {
                return _quantityIsOpen;
            }
            set
            {
                // For users without CanUseNumericKeys the set is silently ignored, so neither
                // ShowQuantity nor Confirm can open or close the popup for them.
                if (!_httpDataService.ActiveUser.CanUseNumericKeys) return;
                if (_quantityIsOpen == value) return;
                _quantityIsOpen = value;
                RaisePropertyChanged(nameof(QuantityIsOpen));
                // Closing clears the typed quantity; CalcSum runs after every real open or close.
                if (!_quantityIsOpen)
                {
                    if (Quantity != 0)
                        Quantity = 0;
                }
                _sales.CalcSum();
            }
        }

        public RelayCommand<object> EditQuantity
        {
            get
            {
                return _editQuantity ?? (_editQuantity = new RelayCommand<object>(
                    param =>
                    {
                        if (_sales.ActiveOrderItem != null)
                        {
                            if (!_sales.ActiveOrderItem.IsSaldo)
                            {
                                // Key values of 10 or more are added, so 5 then "10" gives 15;
                                // smaller ones are appended as a digit, so 2 then "3" gives
                                // int.Parse("23") = 23.
                                if (int.Parse(param.ToString()) >= 10)
                                    Quantity += int.Parse(param.ToString());
                                else
                                    Quantity = Quantity == 0
                                        ? int.Parse(param.ToString())
                                        : int.Parse(Quantity + param.ToString());
                            }
                        }
                    }));
            }
        }

        public RelayCommand ShowQuantity
        {
            get
            {
                return _showQuantity ?? (_showQuantity = new RelayCommand(
                    () =>
                    {
                        try
                        {
                            // A null ActiveOrderItem throws here, and the empty catch swallows it
                            // before the popup is opened. When the popup is already open it is
                            // closed and cleared, then reopened below, so the net effect is a
                            // cleared quantity.
                            if (!_sales.ShowBilling && !_sales.ActiveOrderItem.IsSaldo)
                            {
                                if (QuantityIsOpen)
                                {
                                    QuantityIsOpen = false;
                                    Quantity = 0;
                                }
                                else if (!QuantityIsOpen)
                                {
                                    _sales.ShowAdditions = false;
                                }
                            }
                            // Also runs when billing is shown or the item is IsSaldo, so the popup
                            // opens in those cases too.
                            QuantityIsOpen = true;
                        }
                        catch (Exception)
                        {
                        }
                    }));
            }
        }

        public RelayCommand Delete
        {
            get
            {
                return _delete ?? (_delete = new RelayCommand(
                    () =>
                    {
                        if (_sales.ActiveOrderItem.IsSaldo) return;
                        // Works like backspace on the decimal text: 123 becomes 12, and a single
                        // digit becomes 0.
                        string quantityStr = Quantity.ToString();
                        if (quantityStr.Length > 1)
                        {
                            quantityStr = quantityStr.Substring(0, quantityStr.Length - 1);
                            Quantity = int.Parse(quantityStr);
                        }
                        else
                        {
                            Quantity = 0;
                        }
                    }));
            }
        }

        public void ResetQuantity()
        {
            Quantity = 0;
        }

        public RelayCommand Plus
        {
            get
            {
                return _plus ?? (_plus = new RelayCommand(
                    () =>
                    {
                        if (_sales.ActiveOrderItem.IsSaldo) return;
                        // Quantity follows the new count so the popup shows it, and the change is
                        // saved at once.
                        _sales.ActiveOrderItem.ProductCount++;
                        Quantity = _sales.ActiveOrderItem.ProductCount;
                        _httpDataService.SaveChangesToCompositeOrder(_sales.ActiveOrderItem);
                        _sales.ShoppingCartView.Refresh();
                        _sales.CalcSum();
                    }));
            }
        }

        public RelayCommand Minus
        {
            get
            {
                return _minus ?? (_minus = new RelayCommand(
                    () =>
                    {
                        if (_sales.ActiveOrderItem.IsSaldo) return;
                        // The count never drops below 1 through this command; at 1 nothing
                        // happens.
                        if (_sales.ActiveOrderItem.ProductCount > 1)
                        {
                            _sales.ActiveOrderItem.ProductCount--;
                            _quantity = _sales.ActiveOrderItem.ProductCount;
                            _httpDataService.SaveChangesToCompositeOrder(_sales.ActiveOrderItem);
                            _sales.ShoppingCartView.Refresh();
                            _sales.CalcSum();
                        }
                    }));
            }
        }

        public RelayCommand Confirm
        {
            get
            {
                return _confirm ?? (_confirm = new RelayCommand(
                    () =>
                    {
                        // Zero, the cleared state, commits nothing and leaves the popup open.
                        if (Quantity == 0) return;
                        if (_sales.ActiveOrderItem.IsSaldo) return;
                        try
                        {
                            _sales.ActiveOrderItem.ProductCount = Quantity;
                            _httpDataService.SaveChangesToCompositeOrder(_sales.ActiveOrderItem);
                            _sales.ShoppingCartView.Refresh();
                            _sales.CalcSum();
                            // Closing after the save also resets Quantity to 0 and recomputes the
                            // sum; any exception in these steps is swallowed, leaving the popup
                            // open.
                            QuantityIsOpen = false;
                        }
                        catch (Exception)
                        {
                        }
                    }));
            }
        }
    }
}
