/*
 * Backs a dialog that sets a price for a product before it is added to an order. The keypad
 * command EditQuantity builds the Price text one key at a time with an implied two-decimal point,
 * and each Price assignment parses that text into ToAdd.Price. AcceptProduct and CancelSeletion
 * end the dialog through DialogResult. IncrementCount and DecrementCount change the quantity held
 * by the SalesPageViewModel passed to the constructor.
 */
using System.Globalization;
using GalaSoft.MvvmLight;
using IxnoNo;
using GalaSoft.MvvmLight.Command;

namespace CyriLix.ViewModel
{
    public class VariablePriceViewModel : ViewModelBase
    {
        private bool? _dialogResult;

        private Product _toAdd;

        private string _price;

        private RelayCommand _incrementCount;

        private RelayCommand _decrementCount;

        private RelayCommand<object> _editQuantity;

        public bool? DialogResult
        {
            get { return _dialogResult; }
            set
            {
                _dialogResult = value;
                RaisePropertyChanged("DialogResult");
            }
        }

        private SalesPageViewModel Sales { get; set; }

        public Product ToAdd
        {
            // Never returns null, because a blank Product is created on the first read.
            get { return _toAdd ?? (_toAdd = new Product()); }
            set
            {
                _toAdd = value;
                RaisePropertyChanged("ToAdd");
            }
        }

        public string Price
        {
            get
            {
                // Defaults to 0f formatted with the current culture, so the keypad starts from 0
                // rather than from empty text.
                return _price ?? (_price = 0f.ToString());
            }
            set
            {
                // Blank text sets the price to 0 while keeping the text as entered.
                if (string.IsNullOrWhiteSpace(value))
                {
                    ToAdd.Price = 0f;
                    _price = value;
                }
                else
                {
                    // Commas become dots and the text is parsed with en-US rules, so 3,50 and 3.50
                    // both give 3.5. Text that still fails to parse throws before _price is
                    // assigned, leaving the old text in place.
                    ToAdd.Price = float.Parse(value.Replace(",", "."), CultureInfo.GetCultureInfo("en-US"));
                    _price = value;
                }
                RaisePropertyChanged("Price");
            }
        }

        //Increment Quantity
        public RelayCommand IncrementCount
        {
            get
            {
                return _incrementCount
                    ?? (_incrementCount = new RelayCommand(() =>
                    {
                        if (ToAdd == null) return;

                        // The quantity lives on the sales page's QuantityVm, not on this dialog.
                        Sales.QuantityVm.Quantity++;
                    }));
            }
        }

        //Decrement Quantity
        public RelayCommand DecrementCount
        {
            get
            {
                return _decrementCount
                       ?? (_decrementCount = new RelayCommand(() =>
                       {
                           if (ToAdd == null) return;

                           Sales.QuantityVm.Quantity--;
                       }));
            }
        }

        //Final Add of item to Order
        public RelayCommand AcceptProduct
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // A blank price ends the dialog as cancelled instead of adding the product.
                    if (string.IsNullOrWhiteSpace(Price))
                    {
                        DialogResult = false;
                        return;
                    }

                    // The text is parsed again so ToAdd.Price follows the final text even when the
                    // setter never ran, as when the default 0 is accepted unchanged.
                    ToAdd.Price = float.Parse(Price.Replace(",", "."), CultureInfo.GetCultureInfo("en-US"));
                    DialogResult = true;
                });
            }
        }

        public RelayCommand CancelSeletion
        {
            get
            {
                return new RelayCommand(() =>
                {
                    DialogResult = false;
                });
            }
        }

        //Clear Price
        public RelayCommand ClearPrice
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Goes through the setter, so ToAdd.Price drops to 0 along with the text.
                    Price = string.Empty;
                });
            }
        }

        public RelayCommand<object> EditQuantity
        {
            get
            {
                return _editQuantity
                    ?? (_editQuantity = new RelayCommand<object>(delegate (object param)
                    {
                        // 00 appends .00 to a whole number, turning 12 into 12.00. Once a dot
                        // exists, 00 falls through and is entered as two digits: 12.34 becomes
                        // 1234.00.
                        if (param.Equals("00") && !Price.Contains(".") && !Price.Equals(""))
                        {
                            Price += ".00";
                            return;
                        }

                        // The minus sign is prefixed at most once and only to non-empty text.
                        if (param.Equals("-"))
                        {
                            if (Price.Contains("-") || Price.Length == 0) return;
                                Price = "-" + Price;
                            return;
                        }

                        // Digits keep two decimals once there are enough of them. From empty, keys
                        // 1, 2, 3, 4 give 1, 12, 1.23 and then 12.34: the third digit places a dot
                        // after the first one, and each later digit removes the dot, appends
                        // itself and puts the dot back two places from the end.
                        if (!Price.Contains("-"))
                        {
                            if (Price.Length >= 2 && !Price.Contains("."))
                            {
                                Price += param;
                                Price = Price.Insert(1, ".");
                            }
                            else if (Price.Length >= 2 && Price.Contains("."))
                            {
                                Price = Price.Replace(".", "");
                                Price += param;
                                Price = Price.Insert(Price.Length - 2, ".");
                            }
                            else
                            {
                                Price += param;
                            }                                
                        }
                        else
                        {
                            // Negative text uses thresholds and insert positions one higher to
                            // step over the leading minus, so -12 followed by 3 gives -1.23.
                            if (Price.Length >= 3 && !Price.Contains("."))
                            {
                                Price += param;
                                Price = Price.Insert(2, ".");
                            }
                            else if (Price.Length >= 3 && Price.Contains("."))
                            {
                                Price = Price.Replace(".", "");
                                Price += param;
                                Price = Price.Insert(Price.Length - 2, ".");
                            }
                            else
                            {
                                Price += param;
                            }
                        }

                    }));
            }
        }

        /// <summary>
        /// The sales page view model is kept only for its QuantityVm.
        /// </summary>
        public VariablePriceViewModel(SalesPageViewModel sales)
        {
            Sales = sales;
        }
    }
}
