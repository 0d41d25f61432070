/*
 * Edits the quantity of the sales page's active order item through a numeric pad. Digits build up
 * Quantity, Delete removes the last one, and Confirm writes a positive Quantity to the item's
 * ProductCount and saves it. Plus and Minus change ProductCount directly by one. QuantityIsOpen
 * controls the pad: it depends on the active user's CanUseNumericKeys, resets Quantity to 0 when
 * closed and recalculates the sales sum on each change.
 */
using System;
using CyriLix.Interfaces;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace CyriLix.ViewModel
{
    public class QuantitySelectMvvmViewModel : ViewModelBase
    {
        private int _quantity;

        private bool _quantityIsOpen;

        private readonly SalesPageViewModel _sales;

        private RelayCommand<object> _editQuantity;

        private RelayCommand _showQuantity;

        private RelayCommand _delete;

        private RelayCommand _plus;

        private RelayCommand _minus;

        private RelayCommand _confirm;

        private IHttpDataService _httpDataService;


        public int Quantity
        {
            get
            {
                return _quantity;
            }
            set
            {
                _quantity = value;
                RaisePropertyChanged("Quantity");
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

  
    // A user without numeric-key rights can neither open nor close the pad, so the flag, Quantity
    // and the sum stay as they are.
    if (!_httpDataService.ActiveUser.CanUseNumericKeys)
        {
            return;
        }

                if (_quantityIsOpen == value)
                {
                    return;
                }
        
                _quantityIsOpen = value;
                RaisePropertyChanged("QuantityIsOpen");
                
                // Closing discards any typed quantity, and the sum is recalculated on every real
                // change of the flag.
                if (!_quantityIsOpen && Quantity != 0)
                {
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
                                 // Digits are ignored when there is no active item or when that
                                 // item has IsSaldo set.
                                 if (_sales.ActiveOrderItem != null && !_sales.ActiveOrderItem.IsSaldo)
                                 {
                                     // Values of 10 or more are added, so 3 and "10" give 13.
                                     // Smaller keys are appended as digits, so 3 then "5" gives
                                     // 35, and from 0 the key replaces the value.
                                     if (int.Parse(param.ToString()) >= 10)
                                     {
                                         Quantity += int.Parse(param.ToString());
                                     }
                                     else
                                     {
                                         Quantity = Quantity == 0
                                               ? int.Parse(param.ToString())
                                               : int.Parse(Quantity.ToString() + param.ToString());
                                     }
                                 }

                             }));
            }
        }

        public RelayCommand ShowQuantity
        {
            get
            {
                return _showQuantity ?? (_showQuantity = new RelayCommand(() =>
                             {
                                 try
                                 {
                                     // Outside billing, an open pad is closed and its quantity
                                     // cleared, while a closed pad sets ShowAdditions to false. In
                                     // every case the flag is then set to true, so a permitted
                                     // user always ends with the pad open. Exceptions are
                                     // swallowed.
                                     if (!_sales.ShowBilling)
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
                return _delete ?? (_delete = new RelayCommand(() =>
                        {
                            var toText = Quantity.ToString();
                            // Drops the last digit: 123 becomes 12, and a single digit, zero or a
                            // negative value becomes 0.
                            if (toText.Length > 1 && Quantity > 0)
                            {
                                toText = toText.Substring(0, toText.Length - 1);
                                Quantity = int.Parse(toText);
                            }
                            else
                            {
                                Quantity = 0;
                            }
                        }));
            }
        }

        /// <summary>
        /// Sets Quantity to 0 without touching the pad's open state or the sum.
        /// </summary>
        public void ResetQuantity()
        {
            Quantity = 0;
        }

        public RelayCommand Plus
        {
            get
            {
                return _plus ?? (_plus = new RelayCommand(() =>
                        {
                            // Plus, Minus and Confirm save the change through
                            // SaveChangesToCompositeOrder and refresh the cart view; Plus and
                            // Minus also recalculate the sum.
                            if (_sales.ActiveOrderItem == null)
                            {
                                return;
                            }
                            _sales.ActiveOrderItem.ProductCount++;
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
                return _minus ?? (_minus = new RelayCommand(() =>
                       {
                           // ProductCount is never lowered below 1 here.
                           if (_sales.ActiveOrderItem.ProductCount > 1)
                           {
                               _sales.ActiveOrderItem.ProductCount--;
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
                return _confirm ?? (_confirm = new RelayCommand(() =>
                        {
                            try
                            {
                                // A Quantity of 0 leaves ProductCount unchanged. Closing the pad
                                // afterwards also resets Quantity to 0 and recalculates the sum,
                                // provided the user may use numeric keys.
                                if (Quantity > 0)
                                {
                                    _sales.ActiveOrderItem.ProductCount = Quantity;
                                    _httpDataService.SaveChangesToCompositeOrder(_sales.ActiveOrderItem);
                                }
                                _sales.ShoppingCartView.Refresh();
                                QuantityIsOpen = false;
                            }
                            catch (Exception)
                            {
                            }
                        }));
            }
        }

        public QuantitySelectMvvmViewModel(SalesPageViewModel sales,
            IHttpDataService httpDataService)
        {
            _sales = sales;
            _httpDataService = httpDataService;
        }
    }            
}
