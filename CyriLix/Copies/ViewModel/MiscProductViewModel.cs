/*
 * Builds ad-hoc order lines from a touch price pad and a preset list, and sends them to the order
 * service. EditQuantity turns keypad presses into a decimal-looking Price string, and PlusQuantity
 * and MinusQuantity adjust Count. AcceptProduct parses Price and creates a Product under a
 * negative category tied to the selected printer. It registers a printer relation for that
 * category if none exists and adds the result of IHttpDataService.AddOrder to the service's
 * Orders. SelectMiscProduct does the same for a MiscProduct passed as the command parameter, and
 * Printers and Taxes are the service's own collections, assigned in the constructor.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using CyriLix.Interfaces;
using CyriLix.Utility;
using IxnoNo;
using IxnoNo.Wrappers;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;

namespace CyriLix.ViewModel
{
    public class MiscProductViewModel : ViewModelBase
    {
        /// <summary>
        /// Used as a position in Printers, not compared with printer Ids; AcceptProduct reads
        /// Printers[SelectedPrinterId], so the value must stay within the collection's range.
        /// </summary>
        private int _selectedPrinterId;

        private string _price;

        private ObservableCollection<Tax> _taxes;

        private Tax _activeTax;

        private ObservableCollection<MiscProduct> _miscProducts;

        private ObservableCollection<PrinterDriver> _printers;

        private RelayCommand _cancel;

        private RelayCommand _acceptProduct;

        private RelayCommand _deletePrice;

        private RelayCommand _plusQuantity;

        private RelayCommand _minusQuantity;

        private RelayCommand<object> _editQuantity;

        private RelayCommand<object> _selectMiscProduct;

        private readonly IHttpDataService _httpDataService;

        /// <summary>
        /// Quantity applied to every order that AcceptProduct and SelectMiscProduct create; it
        /// starts at 1 and is not reset after an order.
        /// </summary>
        private int _count = 1;

        public int Count
        {
            get
            {
                return _count;
            }
            set
            {
                _count = value;
                RaisePropertyChanged("Count");
            }
        }

        public int SelectedPrinterId
        {
            get
            {
                return _selectedPrinterId;
            }
            set
            {
                _selectedPrinterId = value;
                RaisePropertyChanged("SelectedPrinterId");
            }
        }

        /// <summary>
        /// Default name only; the constructor replaces it with the configured start text.
        /// </summary>
        private string _name = "Diverse Artikel";

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                RaisePropertyChanged("Name");
            }
        }

        public string Price
        {
            get
            {
                // Null is replaced lazily by an empty string, so the Contains, Length and Insert
                // calls in EditQuantity and the Replace calls in AcceptProduct never run on null,
                // even after Price has been set to null.
                return _price ?? (_price = string.Empty);
            }
            set
            {
                _price = value;
                RaisePropertyChanged("Price");
            }
        }

        public ObservableCollection<Tax> Taxes
        {
            get
            {
                return _taxes;
            }
            set
            {
                _taxes = value;
                RaisePropertyChanged("Taxes");
            }
        }

        public Tax ActiveTax
        {
            get
            {
                // Falls back to a new Tax when none is set, so AcceptProduct can read TaxValue and
                // Id without a null check.
                return _activeTax ?? (_activeTax = new Tax());
            }
            set
            {
                _activeTax = value;
                RaisePropertyChanged("ActiveTax");
            }
        }

        public ObservableCollection<MiscProduct> MiscProducts
        {
            get
            {
                return _miscProducts ?? (_miscProducts = new ObservableCollection<MiscProduct>());
            }
            set
            {
                _miscProducts = value;
                RaisePropertyChanged("MiscProducts");
            }
        }

        public ObservableCollection<PrinterDriver> Printers
        {
            get
            {
                return _printers ?? (_printers = new ObservableCollection<PrinterDriver>());
            }
            set
            {
                _printers = value;
                RaisePropertyChanged("Printers");
            }
        }

        public RelayCommand Cancel
        {
            get
            {
                // Runs an empty action, so executing it changes no state here.
                return _cancel ?? (_cancel = new RelayCommand(() => { }));
            }
        }

        public RelayCommand AcceptProduct
        {
            get
            {
                return _acceptProduct ?? (_acceptProduct = new RelayCommand(async () =>
                             {
                                 // A blank name ends the command without creating an order and
                                 // leaves Price untouched.
                                 if (string.IsNullOrWhiteSpace(Name))
                                 {
                                     return;
                                 }
                                 float floatPrice;
                                 try
                                 {
                                     // Every comma and dot is stripped and the digits are read as
                                     // cents: "12.50" becomes "1250" and then 12.5, while "12"
                                     // becomes 0.12. A string that does not parse ends the command
                                     // silently with no order.
                                     floatPrice = float.Parse(Price.Replace(",", "").Replace(".", "")) / 100;
                                 }
                                 catch (Exception)
                                 {
                                     return;
                                 }

                                 var epoch = DateUtility.ToMillisecondEpoch(DateTime.Now).ToString();
                                 // The product Id is the last eight characters of the string from
                                 // ToMillisecondEpoch, so it always fits in an int, because eight
                                 // digits are at most 99999999.
                                 var sub = epoch.Substring(epoch.Length - 8, 8);
                                 var miscId = int.Parse(sub);

                                 // Categories[0] is read here, so the service must hold at least
                                 // one category, even though CategoryId is replaced further down
                                 // by the printer category's Id.
                                 var miscProd = new Product
                                 {
                                     Id = miscId,
                                     CategoryId = _httpDataService.Categories[0].Id,
                                     KitchenName = "",
                                     Name = Name,
                                     Tax = ActiveTax.TaxValue,
                                     TaxId = ActiveTax.Id,
                                     SortId = 0,
                                     Price = floatPrice,
                                     Plu = "",
                                     StaticTax = true
                                 };


                                 // The category Id is the selected printer's Id with a minus sign
                                 // in front: printer Id 3 gives -3, so each printer maps to its
                                 // own negative category Id.
                                 var cataMaran = new Category
                                 {
                                     Name = "Diverse",
                                     Id = int.Parse("-" + Printers[SelectedPrinterId].Id)
                                 };
                                 var tempCatPrnts =
                                       _httpDataService.CategoryPrinters.Where(
                                             relation => relation.CategoryId == cataMaran.Id).ToList();

                                 // A relation for that negative category is added only when the
                                 // service has none yet, so repeated orders to one printer add no
                                 // duplicates. The new relation carries Id -1 and both the
                                 // category and printer objects.
                                 if (tempCatPrnts.Count == 0)
                                 {
                                     var relation = new PrintersInCategory
                                     {
                                         Id = -1,
                                         CategoryId = cataMaran.Id,
                                         PrinterId = Printers[SelectedPrinterId].Id,
                                         AssignedCategory = cataMaran,
                                         AssignedPrinterDriver = Printers[SelectedPrinterId]
                                     };
                                     _httpDataService.CategoryPrinters.Add(relation);
                                 }

                                 miscProd.CategoryId = cataMaran.Id;

                                 // Only a non-null result from AddOrder is added to Orders; a null
                                 // result still reaches the line that clears Price.
                                 var order =
                                  await
                                  _httpDataService.AddOrder(new ProductOrderWrapper
                                  {
                                      Payload = miscProd,
                                      Count = Count,
                                      Supplement = string.Empty

                                  });

                                 if (order != null)
                                 {
                                     _httpDataService.Orders.Add(order);
                                 }

                                 // Price is cleared for the next entry, while Name, ActiveTax and
                                 // Count keep their values.
                                 Price = string.Empty;
                             }));
            }
        }

        public RelayCommand DeletePrice
        {
            get
            {
                return _deletePrice ?? (_deletePrice = new RelayCommand(() =>
                         {
                             Price = string.Empty;
                         }));
            }
        }

        public RelayCommand PlusQuantity
        {
            get
            {
                return _plusQuantity ?? (_plusQuantity = new RelayCommand(() =>
                         {
                             Count++;
                         }));
            }
        }

        public RelayCommand MinusQuantity
        {
            get
            {
                return _minusQuantity ?? (_minusQuantity = new RelayCommand(() =>
                         {
                             // Stops at 1, so a Count that starts at 1 or more never drops below
                             // 1.
                             if (Count != 1)
                             {
                                 Count--;
                             }
                         }));
            }
        }

        public RelayCommand<object> EditQuantity
        {
            get
            {
                return _editQuantity ?? (_editQuantity = new RelayCommand<object>(
                             param =>
                             {
                                 // The "00" key appends ".00" to a whole-number entry, so "5"
                                 // becomes "5.00". On an empty Price, or one that already has a
                                 // dot, it falls through and is handled like any other digits.
                                 if (param.Equals("00") && !Price.Contains(".") && !Price.Equals(""))
                                 {
                                     Price += ".00";
                                     return;
                                 }

                                 // From the third digit on, the entry is kept with two decimals:
                                 // "12" plus "3" becomes "123" and then "1.23".
                                 if (Price.Length >= 2 && !Price.Contains("."))
                                 {
                                     Price = Price + param;
                                     Price = Price.Insert(1, ".");
                                     return;
                                 }

                                 // Once a dot exists, it is removed, the key is appended and the
                                 // dot is put back two places from the end: "1.23" plus "4" gives
                                 // "1234" and then "12.34".
                                 if (Price.Length >= 2 && Price.Contains("."))
                                 {
                                     Price = Price.Replace(".", "");
                                     Price = Price + param;
                                     Price = Price.Insert(Price.Length - 2, ".");
                                     return;
                                 }

                                 // With fewer than two characters the key is simply appended, so
                                 // "1" plus "2" gives "12".
                                 Price = Price + param;
                             }));
            }
        }

        public RelayCommand<object> SelectMiscProduct
        {
            get
            {
                return _selectMiscProduct ?? (_selectMiscProduct = new RelayCommand<object>(async parameter =>
                         {
                             // The parameter must be a MiscProduct; any other type makes the cast
                             // throw.
                             var product = (MiscProduct)parameter;

                             // Preset products get the fixed Id and CategoryId -29 rather than a
                             // generated one. They copy their own tax, price and PLU instead of
                             // using ActiveTax or Price.
                             var productToAdd = new Product
                             {
                                 Id = -29,
                                 CategoryId = -29,
                                 KitchenName = product.KitchenName,
                                 Name = product.Name,
                                 Tax = product.Tax,
                                 TaxId = product.TaxId,
                                 SortId = product.SortId,
                                 Price = product.Price,
                                 Plu = product.Plu
                             };
                             // Holds the service's Orders collection, so the order returned after
                             // the await is added to it; a null result adds nothing.
                             var textList = _httpDataService.Orders;


                             var order =
                                 await
                                 _httpDataService.AddOrder(new ProductOrderWrapper
                                 {
                                     Payload = productToAdd,
                                     Count = Count,
                                     Supplement = string.Empty

                                 });
                             if (order != null)
                             {
                                 textList.Add(order);
                             }
                         }));
            }
        }

        public RelayCommand StartOsk
        {
            get
            {
                // A new command is built on every read. It tries to start the on-screen keyboard
                // process, and any exception from Process.Start is swallowed, so a failed start
                // leaves the view as it was.
                return new RelayCommand(() =>
                        {
                            try
                            {
                                var xProc = new Process();
                                xProc.StartInfo.FileName = "osk.exe";
                                xProc.Start();
                            }
                            catch (Exception)
                            {
                            }
                        });
            }
        }

        /// <summary>
        /// Printers and Taxes share the service's collection instances, so changes made through the
        /// service show up here. Taxes[0] is read at once, so the service must provide at least one
        /// tax. Name takes the configured start text in place of the field's default.
        /// </summary>
        public MiscProductViewModel(IHttpDataService httpDataService)
        {
            _httpDataService = httpDataService;

            Printers = _httpDataService.Printers;

            Taxes = _httpDataService.Taxes;

            ActiveTax = Taxes[0];

            Name = _httpDataService.CurrentConfig.OtherProductsStartText;
        }
    }
}
