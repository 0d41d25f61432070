/*
 * Turns a typed price, a name, a tax and a chosen printer into an ad-hoc Product, sends it as an
 * order through the data service, and shows it on the customer display. EditQuantity builds the
 * Price text digit by digit, and AcceptProduct reads that text back as hundredths, so both must
 * keep the same two-decimal layout. Count is shared by AcceptProduct and SelectMiscProduct, which
 * orders a stored MiscProduct instead. After an order is added, the sales page reached through
 * ViewModelLocator is refreshed and its totals are recalculated.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using CyriLix.Interfaces;
using CyriLix.Utility;
using IxnoNo;
using IxnoNo.Wrappers;
using Microsoft.Practices.ServiceLocation;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;

namespace CyriLix.ViewModel
{
    public class MiscProductViewModel : ViewModelBase
    {
        private readonly IDeviceService _deviceService;
        /// <summary>
        /// Used as an index into Printers, not compared with a printer's Id. AcceptProduct reads
        /// Printers[SelectedPrinterId], so the value must stay within 0 to Printers.Count - 1.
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

        private readonly SalesPageViewModel _sales;
        private readonly IHttpDataService _httpDataService;

        /// <summary>
        /// Number of units for the next order. It starts at 1, and MinusQuantity never lowers it
        /// below 1.
        /// </summary>
        private int _count = 1;

        public int Count
        {
            get => _count;
            set
            {
                _count = value;
                RaisePropertyChanged();
            }
        }

        public int SelectedPrinterId
        {
            get => _selectedPrinterId;
            set
            {
                _selectedPrinterId = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Built-in default name. The constructor replaces it with the configured start text, and
        /// AcceptProduct refuses a blank name.
        /// </summary>
        private string _name = "Diverse Artikel";

        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                RaisePropertyChanged();
            }
        }

        public string Price
        {
            // Never returns null, so the keypad logic can call Contains, Length and Insert without
            // checks.
            get => _price ?? (_price = string.Empty);
            set
            {
                _price = value;
                RaisePropertyChanged();
            }
        }

        public ObservableCollection<Tax> Taxes
        {
            get => _taxes;
            set
            {
                _taxes = value;
                RaisePropertyChanged();
            }
        }

        public Tax ActiveTax
        {
            // Falls back to an empty Tax when none is set, although the constructor already picks
            // Taxes[0].
            get => _activeTax ?? (_activeTax = new Tax());
            set
            {
                _activeTax = value;
                RaisePropertyChanged();
            }
        }

        public ObservableCollection<MiscProduct> MiscProducts
        {
            get => _miscProducts ?? (_miscProducts = new ObservableCollection<MiscProduct>());
            set
            {
                _miscProducts = value;
                RaisePropertyChanged();
            }
        }

        public ObservableCollection<PrinterDriver> Printers
        {
            get => _printers ?? (_printers = new ObservableCollection<PrinterDriver>());
            set
            {
                _printers = value;
                RaisePropertyChanged();
            }
        }

        public RelayCommand Cancel => _cancel ?? (_cancel = new RelayCommand(() => { }));

        /// <summary>
        /// Ends quietly without an order when the name is blank or the price text cannot be parsed.
        /// </summary>
        public RelayCommand AcceptProduct => _acceptProduct ?? (_acceptProduct = new RelayCommand(async () =>
        {
            if (string.IsNullOrWhiteSpace(Name))
            {
                return;
            }

            float price;
            try
            {
                // Both separators are stripped and the digits are read as hundredths. "12.50"
                // becomes 1250 / 100 = 12.5, and the keypad text "56" becomes 0.56. An empty Price
                // makes Parse throw, which leaves the command.
                price = (float.Parse((Price.Replace(",", "").Replace(".", "")))) / 100;
            }
            catch (Exception)
            {
                return;
            }

            // The id is the last eight digits of the current Unix time in milliseconds. For
            // example, a value ending in 12345678 gives id 12345678. The result is always below
            // 100000000, so int.Parse cannot overflow.
            string miliseconds = DateUtility.ToMillisecondEpoch(DateTime.Now).ToString();
            int id = int.Parse(miliseconds.Substring(miliseconds.Length - 8, 8));
            // Taking CategoryId from the first category requires Categories to be non-empty. The
            // value is overwritten further down with the printer's pseudo-category id.
            Product product = new Product
            {
                Id = id,
                CategoryId = _httpDataService.Categories[0].Id,
                KitchenName = "",
                Name = Name,
                Tax = ActiveTax.TaxValue,
                TaxId = ActiveTax.Id,
                SortId = 0,
                Price = price,
                Plu = "",
                StaticTax = true
            };

            // Each printer maps to a negative pseudo-category id: a printer with Id 3 yields -3,
            // and that id is then linked to the printer in CategoryPrinters.
            Category tempCategory = new Category
            {
                Name = "Diverse",
                Id = int.Parse("-" + Printers[SelectedPrinterId].Id)
            };

            List<PrintersInCategory> relations =
                _httpDataService.CategoryPrinters.Where(relation => relation.CategoryId == tempCategory.Id).ToList();
            // The link is added only once per pseudo-category. Later items for the same printer
            // find the existing relation, so no duplicate is added.
            if (relations.Count == 0)
            {
                _httpDataService.CategoryPrinters.Add(new PrintersInCategory
                {
                    Id = -1,
                    CategoryId = tempCategory.Id,
                    PrinterId = Printers[SelectedPrinterId].Id,
                    AssignedCategory = tempCategory,
                    AssignedPrinterDriver = Printers[SelectedPrinterId]
                });
            }

            product.CategoryId = tempCategory.Id;

            // A null result skips the display and cart updates, but the price is still cleared
            // further down either way.
            var addedOrder = await _httpDataService.AddOrderAsync(new ProductOrderWrapper
            {
                Payload = product,
                Count = Count,
                Supplement = string.Empty
            });

            if (addedOrder != null)
            {

                _httpDataService.Orders.Add(addedOrder);

                // The display gets two lines: the name, then the count times the full price plus a
                // running total. Sum has not been recalculated yet, so the new line's value is
                // added by hand. For example, Sum 10.00 with 2 x 2.50 prints Total:15.00.
                List<string> text = new List<string> { addedOrder.ProductName, addedOrder.ProductCount + "x" + addedOrder.FullPrice.ToString("F2") + " Total:" + (new ViewModelLocator().Main.SalesPage.Sum + addedOrder.ProductPrice * addedOrder.ProductCount).ToString("F2") };
                await _deviceService.PrintToCustomerDisplayAsync(text);

                new ViewModelLocator().Main.SalesPage.UpdateOrders();
                // After UpdateOrders, makes the last row of the refreshed cart view the active
                // item.
                new ViewModelLocator().Main.SalesPage.ActiveOrderItem = new ViewModelLocator().Main.SalesPage.ShoppingCartView.Cast<CompositeOrderItem>().ToList().Last();
            }

            Price = string.Empty;
            // Recalculates the sum and copies it into DelayedSum. Any exception here is swallowed,
            // so the command still completes.
            try
            {
                new ViewModelLocator().Main.SalesPage.CalcSum();
                new ViewModelLocator().Main.SalesPage.DelayedSum = new ViewModelLocator().Main.SalesPage.Sum;

            }
            catch (Exception)
            {

            }
        }));

        public RelayCommand DeletePrice => _deletePrice ?? (_deletePrice = new RelayCommand(() =>
        {
            Price = string.Empty;
        }));

        public RelayCommand PlusQuantity => _plusQuantity ?? (_plusQuantity = new RelayCommand(() =>
        {
            Count++;
        }));

        public RelayCommand MinusQuantity => _minusQuantity ?? (_minusQuantity = new RelayCommand(() =>
        {
            if (Count != 1)
            {
                Count--;
            }
        }));

        /// <summary>
        /// Appends keypad input to Price. Once there are three or more digits, it moves the point
        /// so that exactly two decimals remain.
        /// </summary>
        public RelayCommand<object> EditQuantity => _editQuantity ?? (_editQuantity = new RelayCommand<object>(
            param =>
            {
                // "00" on a whole number adds the decimals, so "12" becomes "12.00".
                if (param.Equals("00") && !Price.Contains(".") && !Price.Equals(""))
                {
                    Price += ".00";
                    return;
                }

                // A third digit places the point after the first digit: "12" plus "3" gives "123",
                // then "1.23".
                if (Price.Length >= 2 && !Price.Contains("."))
                {
                    Price += param.ToString();
                    Price = Price.Insert(1, ".");
                    return;
                }

                // Each later digit shifts the point one place: "1.23" plus "4" gives "1234", then
                // "12.34".
                if (Price.Length >= 2 && Price.Contains("."))
                {
                    Price = Price.Replace(".", "");
                    Price += param.ToString();
                    Price = Price.Insert(Price.Length - 2, ".");
                    return;
                }

                // Short input simply grows: "" becomes "5", then "56".
                Price += param.ToString();
            }));

        /// <summary>
        /// Orders a stored MiscProduct with the shared Count. The parameter must be a MiscProduct,
        /// or the cast throws. Unlike AcceptProduct, this command neither updates the customer
        /// display nor recalculates the sums.
        /// </summary>
        public RelayCommand<object> SelectMiscProduct => _selectMiscProduct ?? (_selectMiscProduct = new RelayCommand<object>(async parameter =>
                                                          {
                                                              MiscProduct miscProduct = (MiscProduct)parameter;

                                                              // Every product sent this way gets the fixed Id and
                                                              // CategoryId -29, whatever the chosen MiscProduct.
                                                              Product selectedProduct = new Product
                                                              {
                                                                  Id = -29,
                                                                  CategoryId = -29,
                                                                  KitchenName = miscProduct.KitchenName,
                                                                  Name = miscProduct.Name,
                                                                  Tax = miscProduct.Tax,
                                                                  TaxId = miscProduct.TaxId,
                                                                  SortId = miscProduct.SortId,
                                                                  Price = miscProduct.Price,
                                                                  Plu = miscProduct.Plu
                                                              };

                                                              var order = await _httpDataService.AddOrderAsync(new
                                                                  ProductOrderWrapper
                                                              {
                                                                  Payload = selectedProduct,
                                                                  Count = Count,
                                                                  Supplement = string.Empty
                                                              });
                                                              if (order != null)
                                                              {
                                                                  _httpDataService.Orders.Add(order);
                                                              }
                                                          }));

        /// <summary>
        /// Printers and Taxes take the data service's own collection objects, so changes made there
        /// show here. Taxes must hold at least one entry, because ActiveTax is set to Taxes[0].
        /// </summary>
        public MiscProductViewModel(IHttpDataService httpDataService, IDeviceService deviceService)
        {
            _sales = ServiceLocator.Current.GetInstance<SalesPageViewModel>();
            _httpDataService = httpDataService;
            _deviceService = deviceService;

            Printers = _httpDataService.Printers;
            Taxes = _httpDataService.Taxes;
            ActiveTax = Taxes[0];

            // Overrides the built-in default name with the configured start text.
            Name = _httpDataService.CurrentConfig.OtherProductsStartText;
        }

        /// <summary>
        /// Launches the Windows on-screen keyboard and ignores any failure to start it. A new
        /// command object is built on each read.
        /// </summary>
        public RelayCommand StartOsk => new RelayCommand(() =>
        {
            try
            {
                Process.Start("osk.exe");
            }
            catch (Exception)
            {
            }
        });
    }
}
