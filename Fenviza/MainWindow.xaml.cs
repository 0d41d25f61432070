/*
 * Turns scanned barcodes into sales orders for the main POS window, and also handles frame
 * navigation, the unpaid-tables dialog and shutdown. Keystrokes on a sales page are buffered by
 * timing into a code string. That code, or one passed to BarcodeInput, is resolved through the
 * HTTP data service: to a stored product (plus any chained products), or to a barcode format that
 * prices an ad-hoc product. Each resulting order goes into the shared Orders collection and the
 * sales page is refreshed. Both paths read and reset the sales page's quantity, so the quantity
 * chosen before a scan applies to that scan only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CyriLix.ViewModel;
using CyriLix.View.Controls;
using System.Windows.Navigation;
using CyriLix;
using CyriLix.Utility;
using Microsoft.Practices.ServiceLocation;
using Fenviza.View.Controls;
using CyriLix.Interfaces;
using IxnoNo;
using IxnoNo.Wrappers;
using MahApps.Metro.Controls;

namespace Fenviza
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow
    {
        #region Barcode
        /// <summary>
        /// Characters collected from rapid keystrokes; cleared whenever more than 100 ms pass
        /// between keys.
        /// </summary>
        private readonly List<char> _barcode = new List<char>();
        /// <summary>
        /// Time of the previous key press. It starts at DateTime.MinValue, so the first key after
        /// startup always clears the buffer.
        /// </summary>
        private DateTime _lastKeystroke;
        #endregion

        /// <summary>
        /// Maps a key to one character: digit keys from either row give their digit, and any other
        /// key gives the second character of its enum name, or the only one if the name has a
        /// single letter (Key.A gives 'A', Key.Return gives 'e').
        /// </summary>
        private static char KeyToChar(Key key)
        {
            // The offset from D0 is added to '0', so Key.D7 gives '7'; the numpad branch below
            // works the same way.
            if (key >= Key.D0 && key <= Key.D9) return (char)('0' + (key - Key.D0));
            if (key >= Key.NumPad0 && key <= Key.NumPad9) return (char)('0' + (key - Key.NumPad0));
            var name = key.ToString();
            return name.Length > 1 ? name[1] : name[0];
        }

        /// <summary>
        /// After loading the XAML, the retail edition merges an extra resource dictionary so that
        /// its styles take precedence over the window's defaults.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();

            if (ServiceLocator.Current.GetInstance<MainViewModel>().HttpDataService.CurrentConfig.SoftwareEdition.Equals("HandelM"))
            {
                Resources.MergedDictionaries.Add(
               new ResourceDictionary
               {
                   Source = new Uri("pack://application:,,,/Data/Dictionaries/MainWindowRetailDict.xaml")
               });
            }
        }

        /// <summary>
        /// Cancels refresh and back navigation in the frame, so the user cannot return to or reload
        /// a page that way; forward and new navigations pass through.
        /// </summary>
        private void MainWindowFrame_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            if (e.NavigationMode == NavigationMode.Refresh || e.NavigationMode == NavigationMode.Back)
                e.Cancel = true;

        }

        /// <summary>
        /// Reloads the unpaid tables synchronously and then shows them in a modal, borderless
        /// window sized to its content.
        /// </summary>
        private void TablesInUse_Click(object sender, RoutedEventArgs e)
        {
            var viewModelLocator = new ViewModelLocator();
            var mainViewModel = viewModelLocator.Main;
            // The refresh completes before the window is created, so the dialog opens with current
            // data.
            AsyncHelpers.RunSync(mainViewModel.Unpaid.Refresh);
            var unpaidWindow = new Window
            {
                Name = "Unpaid",
                WindowStyle = WindowStyle.None,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Content = new UnpaidTables(),
                SizeToContent = SizeToContent.WidthAndHeight
            };
            // Blocks until the dialog is closed.
            unpaidWindow.ShowDialog();
        }

        private void NavigationWindow_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Shuts down the whole application when the main window closes, even if other windows are
        /// still open.
        /// </summary>
        private void NavigationWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Processes a barcode string the same way as a keyboard scan in
        /// NavigationWindow_PreviewKeyDown. Any exception not handled inside ends processing
        /// silently, without a message.
        /// </summary>
        public static void BarcodeInput(string scannedCode)
        {
            IHttpDataService http;
            MainViewModel vmHook;
            try
            {
                vmHook = ServiceLocator.Current.GetInstance<MainViewModel>();
                http = vmHook.HttpDataService;

                // An underscore joins several codes; each part is looked up as a stored product
                // and added as its own order.
                if (scannedCode.Contains('_'))
                {

                    var seperateCodes = scannedCode.Split('_');
                    foreach (var code in seperateCodes)
                    {
                        // A quantity below 1 is raised to 1, so a scan without a chosen quantity
                        // adds one item.
                        if (vmHook.SalesPage.QuantityVm.Quantity < 1)
                            vmHook.SalesPage.QuantityVm.Quantity = 1;

                        var productId = 0;
                        try
                        {
                            // Takes the first product id found. An empty result throws on index 0
                            // and, like a failed lookup, shows the not-found message and moves on
                            // to the next part.
                            productId = Task.Run(() => http.GetProductsByBarcode(code)).GetAwaiter().GetResult().Select(x => x.Id).ToList()[0];
                        }
                        catch (Exception e)
                        {
                            MessageBox.Show("Es befindet sich KEIN Artikel mit diesem Barcode in der Datenbank");
                            continue;
                        }

                        // Task.Run runs the async call on the thread pool while this thread blocks
                        // for its result, so its continuations do not try to resume on the blocked
                        // UI thread.
                        var addedOrder = Task.Run(() => http.AddOrderAsync(new ProductOrderWrapper
                        {
                            Payload = http.Products.FirstOrDefault(x => x.Id == productId),
                            Count = vmHook.SalesPage.QuantityVm.Quantity,
                            Supplement = string.Empty
                        })).GetAwaiter().GetResult();
                        // A null order ends the whole scan, so parts after a failed add are not
                        // processed.
                        if (addedOrder == null)
                            return;
                        http.Orders.Add(addedOrder);
                        vmHook.SalesPage.UpdateOrders();
                        // Resetting to 0 means the next part is forced back to quantity 1 by the
                        // check at the loop's start.
                        vmHook.SalesPage.QuantityVm.Quantity = 0;
                    }
                    return;
                }

                if (vmHook.SalesPage.QuantityVm.Quantity < 1)
                    vmHook.SalesPage.QuantityVm.Quantity = 1;

                try
                {
                    List<int> res;
                    try
                    {
                        // A failed lookup is turned into null so that it takes the same
                        // barcode-format path as an empty result.
                        res = Task.Run(() => http.GetProductsByBarcode(scannedCode)).GetAwaiter().GetResult().Select(x => x.Id).ToList();
                    }
                    catch (Exception e)
                    {
                        res = null;
                    }

                    // No stored product matches, so the code is tried as a price-bearing barcode
                    // format.
                    if(res == null || res.Count == 0)
                    {
                        // A missing format or an unknown tax id ends the scan without adding
                        // anything.
                        var barcodeFormat = Task.Run(() => http.GetBarcodeFormatByBarcodeAsync(scannedCode)).GetAwaiter().GetResult();
                        if (barcodeFormat == null)
                            return;

                        var tax = http.Taxes.FirstOrDefault(x => x.Id == barcodeFormat.BarcodeFormatTaxId);
                        if (tax == null)
                            return;

                        // Builds a product that exists only in this order: its price is read from
                        // the scanned code, its PLU is the code itself, its tax is fixed, and it
                        // gets no discount and category -97.
                        var toAdd = new Product
                        {
                            Name = barcodeFormat.BarcodeFormatName,
                            Price = barcodeFormat.GetBarcodeFormatPrice(scannedCode),
                            Tax = tax.TaxValue,
                            TaxId = tax.Id,
                            StaticTax = true,
                            MaxDiscount = 0,
                            Plu = scannedCode,
                            CategoryId = -97
                        };

                        var addedOrder = Task.Run(() => http.AddOrderAsync(new ProductOrderWrapper
                        {
                            Payload = toAdd,
                            Count = vmHook.SalesPage.QuantityVm.Quantity,
                            Supplement = string.Empty
                        })).GetAwaiter().GetResult();
                        if (addedOrder == null)
                            return;
                        http.Orders.Add(addedOrder);
                        vmHook.SalesPage.UpdateOrders();
                        vmHook.SalesPage.QuantityVm.Quantity = 0;
                        // Only this branch shows the ad-hoc product on the customer display,
                        // because the display call at the end needs a non-empty lookup result.
                        vmHook.SalesPage.PrintToCustomerDisplay(toAdd);
                    }
                    else
                    {
                        // Uses the first matching id and takes the product from the locally held
                        // Products list; if that list lacks it, the scan ends.
                        var product = http.Products.FirstOrDefault(x => x.Id == res[0]);
                        if (product == null)
                            return;
                        var newItem = Task.Run(() => http.AddOrderAsync(new ProductOrderWrapper
                        {
                            Payload = product,
                            Count = vmHook.SalesPage.QuantityVm.Quantity,
                            Supplement = string.Empty
                        })).GetAwaiter().GetResult();

                        if (newItem == null)
                            return;

                        http.Orders.Add(newItem);
                        vmHook.SalesPage.UpdateOrders();

                        // A set product also adds every product chained to it as master; each
                        // chained product is prepared by ExecuteSelectProduct and added as a
                        // separate order.
                        if (product.IsHoldingSet && vmHook.SalesPage.ProductChains.Count(x => x.MasterId == newItem.ProductId) != 0)
                        {
                            var productListIds =
                                vmHook.SalesPage.ProductChains.Where(
                                    chainedProduct => newItem.ProductId == chainedProduct.MasterId)
                                          .Select(chainedProduct => chainedProduct.ChainId)
                                          .ToList();

                            var childList = new List<CompositeOrderItem>();
                            foreach (var chainId in productListIds)
                            {
                                // First throws if a chained id is not in Products. The outer catch
                                // then ends the scan, leaving the master order already added.
                                childList.Add(Task.Run(() => http.AddOrderAsync(vmHook.SalesPage.ExecuteSelectProduct(http.Products.First(x => x.Id == chainId)))).GetAwaiter().GetResult());
                            }
                            // Null results from AddOrderAsync are skipped, so the rest of the set
                            // is still added.
                            foreach (var item in childList.Where(item => item != null))
                            {
                                http.Orders.Add(item);
                                vmHook.SalesPage.UpdateOrders();
                            }
                        }

                        // Quantity is reset only after the master and all chained items have used
                        // it.
                        vmHook.SalesPage.QuantityVm.Quantity = 0;
                    }

                    // Refreshes the orders once more if the cart view is still empty after the
                    // add.
                    if(!vmHook.SalesPage.ShoppingCartView.Any())
                        vmHook.SalesPage.UpdateOrders();
                    // Shows the scanned stored product on the customer display; this is skipped on
                    // the barcode-format path, where res is null or empty.
                    if (res != null && res.Count > 0)
                        vmHook.SalesPage.PrintToCustomerDisplay(http.Products.FirstOrDefault(x => x.Id == res[0]));

                }
                catch (Exception e)
                {
                }

            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Collects keystrokes into a barcode while a sales page is shown. Keys arriving within 100
        /// ms of each other form one code, and Return ends it. The code is then processed like
        /// BarcodeInput.
        /// </summary>
        private void NavigationWindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var currentPage = (Page)MainWindowFrame.Content;

            // Pages whose Name does not contain "sales", in any case, ignore keystrokes entirely.
            if (!currentPage.Name.ToLower().Contains("sales"))
                return;

            try
            {
                // A pause longer than 100 ms means normal typing rather than scanner input, so
                // earlier characters are dropped.
                if ((DateTime.Now - _lastKeystroke).TotalMilliseconds > 100)
                    _barcode.Clear();

                // Every key is buffered, Return included. Non-digit keys map through KeyToChar
                // (Return becomes 'e').
                _barcode.Add(KeyToChar(e.Key));

                _lastKeystroke = DateTime.Now;

                //If return is received typically we are done receiving characters.
                if (e.Key != Key.Return || _barcode.Count <= 0) return;
                // Example: D4, D0, D1 and Return in quick succession give "401e". The first
                // character is kept because '4' differs from 'e', and the trim below removes the
                // trailing 'e' to leave "401".
                var scannedCode = new string(_barcode.ToArray());

                // When the first character equals the last, the first is dropped. The Remove that
                // follows always cuts off the last character, which is the one produced by Return.
                if (scannedCode[0].Equals(scannedCode.Last()))
                    scannedCode = scannedCode.Substring(1);

                //Trim
                scannedCode = scannedCode.Remove(scannedCode.Length - 1, 1);

                // From here the code follows the same steps as BarcodeInput, with the same
                // quantity and order-handling rules.
                var vmHook = ServiceLocator.Current.GetInstance<MainViewModel>();
                var http = vmHook.HttpDataService;

                // Split codes are each added as a stored product. A part that cannot be found
                // shows a message, and a null order ends the loop.
                if (scannedCode.Contains('_'))
                {

                    var seperateCodes = scannedCode.Split('_');
                    foreach (var code in seperateCodes)
                    {
                        if (vmHook.SalesPage.QuantityVm.Quantity < 1)
                            vmHook.SalesPage.QuantityVm.Quantity = 1;

                        var productId = 0;
                        try
                        {
                            productId = Task.Run(() => http.GetProductsByBarcode(code)).GetAwaiter().GetResult().Select(x => x.Id).ToList()[0];
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show("Es befindet sich KEIN Artikel mit diesem Barcode in der Datenbank");
                            continue;
                        }

                        var addedOrder = Task.Run(() => http.AddOrderAsync(new ProductOrderWrapper
                        {
                            Payload = http.Products.FirstOrDefault(x => x.Id == productId),
                            Count = vmHook.SalesPage.QuantityVm.Quantity,
                            Supplement = string.Empty
                        })).GetAwaiter().GetResult();
                        if (addedOrder == null)
                            return;
                        http.Orders.Add(addedOrder);
                        vmHook.SalesPage.UpdateOrders();
                        vmHook.SalesPage.QuantityVm.Quantity = 0;
                    }
                    return;
                }

                // Quantities below 1 become 1 before the single-code lookup.
                if (vmHook.SalesPage.QuantityVm.Quantity < 1)
                    vmHook.SalesPage.QuantityVm.Quantity = 1;

                try
                {
                    List<int> res;
                    try
                    {
                        // A failed lookup becomes null so that the barcode-format branch below
                        // handles it.
                        res = Task.Run(() => http.GetProductsByBarcode(scannedCode)).GetAwaiter().GetResult().Select(x => x.Id).ToList();
                    }
                    catch (Exception ex)
                    {
                        res = null;
                    }

                    // An unknown code is priced through its barcode format and tax; if either is
                    // missing, nothing is added.
                    if (res == null || res.Count == 0)
                    {
                        var barcodeFormat = Task.Run(() => http.GetBarcodeFormatByBarcodeAsync(scannedCode)).GetAwaiter().GetResult();
                        if (barcodeFormat == null)
                            return;

                        var tax = http.Taxes.FirstOrDefault(x => x.Id == barcodeFormat.BarcodeFormatTaxId);
                        if (tax == null)
                            return;

                        var toAdd = new Product
                        {
                            Name = barcodeFormat.BarcodeFormatName,
                            Price = barcodeFormat.GetBarcodeFormatPrice(scannedCode),
                            Tax = tax.TaxValue,
                            TaxId = tax.Id,
                            StaticTax = true,
                            MaxDiscount = 0,
                            Plu = scannedCode,
                            CategoryId = -97
                        };

                        var addedOrder = Task.Run(() => http.AddOrderAsync(new ProductOrderWrapper
                        {
                            Payload = toAdd,
                            Count = vmHook.SalesPage.QuantityVm.Quantity,
                            Supplement = string.Empty
                        })).GetAwaiter().GetResult();
                        if (addedOrder == null)
                            return;
                        http.Orders.Add(addedOrder);
                        vmHook.SalesPage.UpdateOrders();
                        vmHook.SalesPage.QuantityVm.Quantity = 0;
                        vmHook.SalesPage.PrintToCustomerDisplay(toAdd);
                    }
                    else
                    {
                        var product = http.Products.FirstOrDefault(x => x.Id == res[0]);
                        if (product == null)
                            return;
                        var newItem = Task.Run(() => http.AddOrderAsync(new ProductOrderWrapper
                        {
                            Payload = product,
                            Count = vmHook.SalesPage.QuantityVm.Quantity,
                            Supplement = string.Empty
                        })).GetAwaiter().GetResult();

                        if (newItem == null)
                            return;

                        http.Orders.Add(newItem);
                        vmHook.SalesPage.UpdateOrders();

                        // For a set product, each chained product is added after the master.
                        // Chained items with a null result are left out.
                        if (product.IsHoldingSet && vmHook.SalesPage.ProductChains.Count(x => x.MasterId == newItem.ProductId) != 0)
                        {
                            var productListIds =
                                vmHook.SalesPage.ProductChains.Where(
                                    chainedProduct => newItem.ProductId == chainedProduct.MasterId)
                                          .Select(chainedProduct => chainedProduct.ChainId)
                                          .ToList();

                            var childList = new List<CompositeOrderItem>();
                            foreach (var chainId in productListIds)
                            {
                                childList.Add(Task.Run(() => http.AddOrderAsync(vmHook.SalesPage.ExecuteSelectProduct(http.Products.First(x => x.Id == chainId)))).GetAwaiter().GetResult());
                            }
                            foreach (var item in childList.Where(item => item != null))
                            {
                                http.Orders.Add(item);
                                vmHook.SalesPage.UpdateOrders();
                            }
                        }

                        // Reset so that the next scan defaults to quantity 1 again.
                        vmHook.SalesPage.QuantityVm.Quantity = 0;
                    }

                    if (!vmHook.SalesPage.ShoppingCartView.Any())
                        vmHook.SalesPage.UpdateOrders();

                    // Stored products are echoed to the customer display here; ad-hoc products
                    // were already shown in their own branch.
                    if (res != null && res.Count > 0)
                        vmHook.SalesPage.PrintToCustomerDisplay(http.Products.FirstOrDefault(x => x.Id == res[0]));
                }
                catch (Exception ex)
                {

                }
            }
            catch (Exception ex)
            {
            }
        }
    }
}
