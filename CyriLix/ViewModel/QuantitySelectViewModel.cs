/*
 * Drives a quantity keypad panel for the sales page's active order item. Keys build Quantity,
 * Confirm writes it to the item's ProductCount, and Plus and Minus change ProductCount by one.
 * After each of these changes the item is saved through the data service, the orders are
 * refreshed, and the recalculated Sum is copied into DelayedSum. EditQuantity, Delete, Plus, Minus
 * and Confirm leave items marked IsSaldo untouched. Opening or closing the panel requires the
 * active user's CanUseNumericKeys permission, and closing it clears Quantity.
 */
using System;
using CyriLix.Interfaces;
using IxnoNo;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Microsoft.Practices.ServiceLocation;

namespace CyriLix.ViewModel
{
    public class QuantitySelectViewModel : ViewModelBase
    {
        private readonly SalesPageViewModel _sales;
        /// <summary>
        /// 0 means nothing has been entered yet, and Confirm ignores it.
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

        public int Quantity
        {
            get => _quantity;
            set
            {
                _quantity = value;
                RaisePropertyChanged();
            }
        }

        public bool QuantityIsOpen
        {
            get => _quantityIsOpen;
            set
            {
                // For users without CanUseNumericKeys the panel state cannot change in either
                // direction, and the set is dropped silently.
                if (!_httpDataService.ActiveUser.CanUseNumericKeys)
                {
                    return;
                }

                if (_quantityIsOpen == value)
                {
                    return;
                }

                _quantityIsOpen = value;
                RaisePropertyChanged();

                // Closing clears the entry. Every real change of the panel state also recalculates
                // the sums.
                if (!_quantityIsOpen && Quantity != 0)
                {
                    Quantity = 0;
                }

                _sales.CalcSum();
                _sales.DelayedSum = _sales.Sum;
            }
        }

        public RelayCommand<object> EditQuantity => _editQuantity ?? (_editQuantity = new RelayCommand<object>(
                                                        param =>
                                                        {
                                                            // Does nothing when there is no active item or when
                                                            // the item is a saldo.
                                                            if (_sales.ActiveOrderItem != null && !_sales.ActiveOrderItem.IsSaldo)
                                                            {
                                                                // Keys worth 10 or more are added rather than
                                                                // appended: 3 plus the "10" key becomes 13.
                                                                if (int.Parse(param.ToString()) >= 10)
                                                                {
                                                                    Quantity += int.Parse(param.ToString());
                                                                    return;
                                                                }

                                                                // Single digits are appended as text: 0 then "3"
                                                                // gives 3, then "5" gives 35.
                                                                Quantity = Quantity == 0 ? int.Parse(param.ToString()) : int.Parse(Quantity + param.ToString());
                                                            }
                                                        }));

        public RelayCommand ShowQuantity => _showQuantity ?? (_showQuantity = new RelayCommand(() =>
                                                  {
                                                      try
                                                      {
                                                          // When billing is shown the item checks are skipped.
                                                          // Otherwise a null active item throws here, and the
                                                          // catch absorbs it.
                                                          if (!_sales.ShowBilling && !_sales.ActiveOrderItem.IsSaldo)
                                                          {
                                                              // An open panel is closed, which clears the entry,
                                                              // and is then reopened by the assignment further
                                                              // down. A closed panel first hides the additions.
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

                                                          // Every path that reaches this line leaves the panel
                                                          // open, subject to the permission check in the
                                                          // setter.
                                                          QuantityIsOpen = true;
                                                      }
                                                      catch (Exception)
                                                      {
                                                      }
                                                  }));

        public RelayCommand Delete => _delete ?? (_delete = new RelayCommand(() =>
                                           {
                                               if (_sales.ActiveOrderItem.IsSaldo)
                                               {
                                                   return;
                                               }

                                               // Acts as a backspace on the decimal text: 35
                                               // becomes 3, and a single digit becomes 0. "-5"
                                               // leaves "-", which fails TryParse and gives 0.
                                               string tempString = Quantity.ToString();
                                               if (tempString.Length > 1)
                                               {
                                                   tempString = tempString.Substring(0, tempString.Length - 1);
                                                   Quantity = int.TryParse(tempString, out int newQuantity) ? newQuantity : 0;
                                               }
                                               else
                                               {
                                                   Quantity = 0;
                                               }
                                           }));

        /// <summary>
        /// Clears the entry without touching the panel state or the sums.
        /// </summary>
        public void ResetQuantity()
        {
            Quantity = 0;
        }

        public RelayCommand Plus => _plus ?? (_plus = new RelayCommand(() =>
                                          {
                                              if (_sales.ActiveOrderItem.IsSaldo)
                                              {
                                                  return;
                                              }

                                              // Changes the item's own count rather than the
                                              // entry, and Quantity then mirrors the new count.
                                              _sales.ActiveOrderItem.ProductCount++;
                                              Quantity = _sales.ActiveOrderItem.ProductCount;

                                              _httpDataService.SaveChangesToCompositeOrder(_sales.ActiveOrderItem);
                                              _sales.UpdateOrders();

                                              _sales.CalcSum();
                                              _sales.DelayedSum = _sales.Sum;
                                          }));

        public RelayCommand Minus => _minus ?? (_minus = new RelayCommand(() =>
                                           {
                                               if (_sales.ActiveOrderItem.IsSaldo)
                                               {
                                                   return;
                                               }

                                               // This command never lowers a count below 1.
                                               if (_sales.ActiveOrderItem.ProductCount > 1)
                                               {
                                                   _sales.ActiveOrderItem.ProductCount--;
                                                   // Writes the backing field directly, so no change
                                                   // notification for Quantity is raised here.
                                                   _quantity = _sales.ActiveOrderItem.ProductCount;

                                                   _httpDataService.SaveChangesToCompositeOrder(_sales.ActiveOrderItem);
                                                   _sales.UpdateOrders();

                                                   _sales.CalcSum();
                                                   _sales.DelayedSum = _sales.Sum;
                                               }
                                           }));

        public RelayCommand Confirm => _confirm ?? (_confirm = new RelayCommand(() =>
                                            {
                                                if (Quantity == 0)
                                                {
                                                    return;
                                                }

                                                if (_sales.ActiveOrderItem.IsSaldo)
                                                {
                                                    return;
                                                }
                                                // Failures while saving or refreshing are swallowed.
                                                // In that case the count may already be changed
                                                // while the panel stays open.
                                                try
                                                {
                                                    // Overwrites the count with the entry. Closing the
                                                    // panel afterwards also resets Quantity to 0 through
                                                    // the setter.
                                                    _sales.ActiveOrderItem.ProductCount = Quantity;
                                                    _httpDataService.SaveChangesToCompositeOrder(_sales.ActiveOrderItem);
                                                    _sales.UpdateOrders();

                                                    _sales.CalcSum();
                                                    _sales.DelayedSum = _sales.Sum;
                                                    QuantityIsOpen = false;
                                                }
                                                catch (Exception)
                                                {
                                                }
                                            }));

        public QuantitySelectViewModel(SalesPageViewModel sales, IHttpDataService httpDataService)
        {
            _sales = sales;
            _httpDataService = httpDataService;
        }
    }
}
