/*
 * Handles the sales screen's keypad, function buttons and raw keyboard or scanner input, and turns
 * each into changes to the shared cart held in Program.DataService.Orders. Product codes typed
 * into PluText or captured from keystrokes are looked up through Program.DataService; matches are
 * added either through AddProduct or by sending an order with AddOrder and appending the result to
 * Orders, after which UpdateSumAndCount refreshes the totals. The key handler shares the _barcode
 * buffer, _lastKeystroke and Quantity fields across calls, and PluText doubles as the entry field
 * for both codes and quantities. Most handlers finish by moving focus back to the cart grid, and
 * the customer display is only written to when its configured handle does not contain "nicht
 * vorhanden".
 */
using System;
using System.Linq;
using IxnoNo;
using IxnoNo.Converters;
using IxnoNo.Wrappers;
using ExpressKasseHandelNet.HttpUtilities.Services;
using ExpressKasseHandelNet.Utilities;
using ExpressKasseHandelNet.Wrappers;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Task = System.Threading.Tasks.Task;

namespace ExpressKasseHandelNet
{
    public sealed partial class SalesPage
    {
        /// <summary>
        /// Adds one to the count of the first selected cart row; with no row selected nothing
        /// changes.
        /// </summary>
        private void NumPlus_Click(object sender, EventArgs e)
        {
            if (ShoppingCartDisplay.SelectedRows.Count == 0) return;

            var item = (CompositeOrderItem)ShoppingCartDisplay.SelectedRows[0].DataBoundItem;
            item.ProductCount++;

            // The count is changed on the bound object rather than through the grid, so Update and
            // Refresh repaint the grid before the totals are recalculated.
            ShoppingCartDisplay.Update();
            ShoppingCartDisplay.Refresh();
            UpdateSumAndCount();

            ShoppingCartDisplay.Focus();
        }

        /// <summary>
        /// Adds the product for the code in PluText: in EAN mode the text is looked up as a barcode
        /// on the server, otherwise it is matched against the PLU of the locally loaded products. A
        /// holding set brings its chained products into the cart with it.
        /// </summary>
        private void NumEnter_Click(object sender, EventArgs e)
        {
            if (EanEntry)
            {
                /* Get all products containing passed EAN */
                try
                {
                    // The lookup starts on a pool thread via Task.Run, so blocking the UI thread
                    // on .Result does not wait on continuations that need that thread. When no
                    // product matches, indexing the first id throws, and the empty catch below
                    // leaves the cart unchanged without any message.
                    var productIds = Task.Run(
                        () =>
                        {
                            return
                                Program.DataService.GetProductsByBarcodeAsync(
                                        PluText.Text)
                                    .ContinueWith(x => x.Result.Select(y =>
                                            y.Id)
                                        .ToList());
                        })
                        .Result;

                    /* Get first entry for now...  selection logic is magic witchcraft */

                    /* Get product */

                    var product = Program.DataService.Products.First(item => item.Id == productIds[0]);
                    // For a holding set the set product itself is added first, followed by every
                    // product returned by GetChainedProducts, each through AddProduct.
                    if (product.IsHoldingSet)
                    {
                        var contained = new List<Product> {product};
                        contained.AddRange(
                            ProductWrapper.UnwrapProductCollection(
                                Program.DataService.GetChainedProducts(ProductWrapper.WrapProduct(product, ""))));
                        foreach (var containedProduct in contained)
                        {
                            AddProduct(containedProduct);
                        }

                        ShoppingCartDisplay.Focus();

                        return;
                    }

                    AddProduct(product);
                }
                catch (Exception)
                {
                    // ignored
                }
            }
            else
            {
                /* Find Product by PLU */
                var hasProductWithPlu = Program.DataService.Products.Any(item => item.Plu.Equals(PluText.Text));
                // The PLU comparison uses string Equals, so it is exact and case-sensitive; when
                // several products share the PLU, the first in Products is used.
                if (hasProductWithPlu)
                {
                    var product = Program.DataService.Products.First(item => item.Plu.Equals(PluText.Text));
                    if (product.IsHoldingSet)
                    {
                        var containedProducts = new List<Product> {product};
                        containedProducts.AddRange(
                            ProductWrapper.UnwrapProductCollection(
                                Program.DataService.GetChainedProducts(ProductWrapper.WrapProduct(product, ""))));
                        foreach (var containedProduct in containedProducts)
                        {
                            AddProduct(containedProduct);
                        }

                        ShoppingCartDisplay.Focus();

                        return;
                    }

                    AddProduct(product);
                }
                else
                {
                    // Only the PLU branch reports a miss and clears the entry; a failed EAN lookup
                    // keeps the text.
                    MessageBox.Show(@"Kein Artikel mit dieser PLU");
                    PluText.Text = string.Empty;
                }
            }

            ShoppingCartDisplay.Focus();
        }

        private void NumClear_Click(object sender, EventArgs e)
        {
            PluText.Text = string.Empty;

            ShoppingCartDisplay.Focus();
        }

        /// <summary>
        /// Handles two things for every key press: Ctrl+Shift+Up or Down resizes the sales screen
        /// fonts, and all keys are collected into a buffer that is read as a scanned barcode once
        /// Return arrives.
        /// </summary>
        private void SalesPage_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            try
            {
                if (e.Control && e.Shift && e.KeyCode == Keys.Up)
                {
                    ShoppingCartDisplay.Font = new Font(ShoppingCartDisplay.Font.FontFamily,
                        ShoppingCartDisplay.Font.Size + 1);

                    // Buttons are found by name, buttonProduct1 to buttonProduct40 and
                    // buttonCategory1 to buttonCategory40, and each grows by one point.
                    for (var i = 0; i < 40; i++)
                    {
                        TableLayoutProducts.Controls["buttonProduct" + (i + 1)].Font =
                            new Font(TableLayoutProducts.Controls["buttonProduct" + (i + 1)].Font.FontFamily,
                                TableLayoutProducts.Controls["buttonProduct" + (i + 1)].Font.Size + 1);
                        TableLayoutCategories.Controls["buttonCategory" + (i + 1)].Font =
                            new Font(TableLayoutCategories.Controls["buttonCategory" + (i + 1)].Font.FontFamily,
                                TableLayoutCategories.Controls["buttonCategory" + (i + 1)].Font.Size + 1);
                    }

                    // Only the first button of each panel is read back, since all buttons change
                    // by the same step; the sizes are then written as JSON to FontAdjustmentPath.
                    FontSettings.CategoryFontSize =
                        TableLayoutCategories.Controls["buttonCategory1"].Font.Size;
                    FontSettings.ProductsFontSize =
                        TableLayoutProducts.Controls["buttonProduct1"].Font.Size;
                    FontSettings.ShoppingCartFontSize = ShoppingCartDisplay.Font.Size;

                    File.WriteAllText(FontAdjustmentPath, JsonConvert.SerializeObject(FontSettings));
                }

                // Shrinking to a size of zero or less makes the Font constructor throw; the catch
                // swallows it, so controls already changed keep their new size and the settings
                // file is not written.
                if (e.Control && e.Shift && e.KeyCode == Keys.Down)
                {
                    ShoppingCartDisplay.Font = new Font(ShoppingCartDisplay.Font.FontFamily,
                        ShoppingCartDisplay.Font.Size - 1);

                    for (var i = 0; i < 40; i++)
                    {
                        TableLayoutProducts.Controls["buttonProduct" + (i + 1)].Font =
                            new Font(TableLayoutProducts.Controls["buttonProduct" + (i + 1)].Font.FontFamily,
                                TableLayoutProducts.Controls["buttonProduct" + (i + 1)].Font.Size - 1);
                        TableLayoutCategories.Controls["buttonCategory" + (i + 1)].Font =
                            new Font(TableLayoutCategories.Controls["buttonCategory" + (i + 1)].Font.FontFamily,
                                TableLayoutCategories.Controls["buttonCategory" + (i + 1)].Font.Size - 1);
                    }

                    FontSettings.CategoryFontSize =
                        TableLayoutCategories.Controls["buttonCategory1"].Font.Size;
                    FontSettings.ProductsFontSize =
                        TableLayoutProducts.Controls["buttonProduct1"].Font.Size;
                    FontSettings.ShoppingCartFontSize = ShoppingCartDisplay.Font.Size;

                    File.WriteAllText(FontAdjustmentPath, JsonConvert.SerializeObject(FontSettings));
                }
            }
            catch (Exception)
            {
                // ignored
            }

            try
            {
                // Keys more than 200 ms apart start a new buffer, which separates fast scanner
                // input from manual typing.
                if ((DateTime.Now - _lastKeystroke).TotalMilliseconds > 200)
                {
                    _barcode.Clear();
                }

                // Numpad keys are turned into the digits '0' to '9'; any other key code is cast
                // straight to a char, so top-row digits become '0' to '9', letters become upper
                // case and Return becomes '\r'.
                _barcode.Add(e.KeyCode >= Keys.NumPad0 && e.KeyCode <= Keys.NumPad9 ? (char)('0' + (e.KeyCode - Keys.NumPad0)) : (char)e.KeyCode);
                _lastKeystroke = DateTime.Now;
                // Nothing more happens until Return; the return here also skips the final
                // UpdateSumAndCount.
                if (e.KeyCode != Keys.Return || _barcode.Count <= 0) return;

                var scannedCode = new string(_barcode.ToArray());
                // The buffer always ends with the Return char, so the first char only equals the
                // last when the code also began with Return. For example, "\r4711\r" loses its
                // first char here and its last one below, giving "4711".
                if (scannedCode[0].Equals(scannedCode.Last()))
                {
                    scannedCode = scannedCode.Substring(1);
                }

                scannedCode = scannedCode.Remove(scannedCode.Length - 1, 1);

                // This control sequence is removed from anywhere in the code before the lookup.
                scannedCode = scannedCode.Replace("\u0011B", "");
                var http = Program.DataService;
                /* Check if scan is a pack */
                if (scannedCode.Contains("_"))
                {
                    // A code containing underscores is treated as a pack: each part is looked up
                    // by barcode and added once with count 1. For example, "111_222" adds the
                    // first product found for "111" and then the one found for "222".
                    foreach (var code in scannedCode.Split('_'))
                    {
                        int productId;
                        try
                        {
                            // A part that throws during lookup, including one with no match
                            // because indexing the first id fails, is skipped and the loop moves
                            // on to the next part.
                            productId = Task.Run(
                                    () =>
                                    {
                                        return
                                            http.GetProductsByBarcodeAsync(
                                                    code)
                                                .ContinueWith(x => x.Result.Select(y =>
                                                        y.Id)
                                                    .ToList());
                                    })
                                .ContinueWith(z => z.Result).GetAwaiter().GetResult().ToList()[0];
                        }
                        catch (Exception)
                        {
                            continue;
                        }

                        var res = Task.Run(
                                () =>
                                {
                                    return
                                        http.AddOrder(new ProductOrderWrapper
                                        {
                                            Payload = http.Products.FirstOrDefault(x => x.Id == productId),
                                            Count = 1,
                                            Supplement = string.Empty
                                        });
                                })
                            .ContinueWith(z => z.Result).GetAwaiter().GetResult();

                        /* Check if Result is null */
                        if (res == null) return;
                        // A null result from AddOrder ends the whole handler, so any remaining
                        // parts of the pack are not added. A non-null order is appended to the
                        // local Orders list.
                        http.Orders.Add(res);
                        try
                        {
                            UpdateSumAndCount();
                        }
                        catch (Exception e1)
                        {
                            // ignored
                        }

                        // The display handle is lower-cased before the check, so "Nicht vorhanden"
                        // in any casing turns off customer display output.
                        if (!Program.DataService.CurrentConfig.CustomerDisplayHandle.ToLower().Contains("nicht vorhanden"))
                            PrintToCustomerDisplay(http.Products.FirstOrDefault(x => x.Id == productId));
                    }

                    return;
                }

                // A lookup that throws is treated the same as one that finds nothing, so both fall
                // through to the barcode-format path.
                List<int> productIdsByBarcode;
                try
                {
                    /* Check if article is known, add it manually if unknown */
                    productIdsByBarcode = Task.Run(
                            () =>
                            {
                                return
                                    http.GetProductsByBarcodeAsync(
                                            scannedCode)
                                        .ContinueWith(x => x.Result.Select(y =>
                                                y.Id)
                                            .ToList());
                            })
                        .ContinueWith(z => z.Result).GetAwaiter().GetResult();
                }
                catch (Exception)
                {
                    productIdsByBarcode = null;
                }
                // For an unknown code the server is asked for a barcode format that matches it,
                // and a product is built from that format on the fly.
                if (productIdsByBarcode == null || productIdsByBarcode.Count == 0)
                {

                    /* Get Barcode Format */
                    var barcodeFormat = Task.Run(
                            () =>
                            {
                                return
                                    http.GetBarcodeFormatByBarcodeAsync(
                                        scannedCode);
                            })
                        .ContinueWith(z => z.Result).GetAwaiter().GetResult();
                    // No matching format means the code is rejected with a message and the cart
                    // stays unchanged.
                    if (barcodeFormat == null)
                    {
                        MessageBox.Show(@"Unter dieser Nummer konnte kein Artikel gefunden werden");
                        return;
                    }


                    // The ad-hoc product takes its name and tax from the format, its price from
                    // GetBarcodeFormatPrice applied to the scanned code, the scanned code as its
                    // PLU, a fixed tax, no discount and category id -97.
                    var newTax = Program.DataService.Taxes.FirstOrDefault(x => x.Id == barcodeFormat.BarcodeFormatTaxId);
                    Product toAdd = new Product
                    {
                        Name = barcodeFormat.BarcodeFormatName,
                        Price = barcodeFormat.GetBarcodeFormatPrice(scannedCode),
                        Tax = newTax.TaxValue,
                        TaxId = newTax.Id,
                        StaticTax = true,
                        MaxDiscount = 0f,
                        Plu = scannedCode,
                        CategoryId = -97
                    };

                    // The ad-hoc product is sent with count 1; the quantity in PluText is not used
                    // on this path.
                    var addResult = Task.Run(
                            () =>
                            {
                                return
                                    http.AddOrder(new ProductOrderWrapper
                                    {
                                        Payload = toAdd,
                                        Count = 1,
                                        Supplement = string.Empty
                                    });
                            })
                        .ContinueWith(z => z.Result).GetAwaiter().GetResult();

                    /* Check if Result is null */
                    if (addResult == null) return;
                    http.Orders.Add(addResult);
                    try
                    {
                        UpdateSumAndCount();
                    }
                    catch (Exception e1)
                    {
                        // ignored
                    }

                    if (!Program.DataService.CurrentConfig.CustomerDisplayHandle.ToLower().Contains("nicht vorhanden"))
                        PrintToCustomerDisplay(toAdd);
                }
                else
                {
                    // The quantity comes from PluText, and an empty field means 1; text that does
                    // not parse throws, and the outer catch drops the scan.
                    Quantity = string.IsNullOrEmpty(PluText.Text) ? 1 : int.Parse(PluText.Text);
                    var tmpQuantity = Quantity;
                    var product = http.Products.FirstOrDefault(x => x.Id == productIdsByBarcode[0]);
                    // Every product of a holding set goes through AddProduct, with Quantity reset
                    // to the saved value before the next one, so any change AddProduct makes to
                    // Quantity does not carry over to the following product.
                    if (product.IsHoldingSet)
                    {
                        var cps = new List<Product> {product};
                        cps.AddRange(
                            ProductWrapper.UnwrapProductCollection(
                                Program.DataService.GetChainedProducts(ProductWrapper.WrapProduct(product, ""))));
                        foreach (var cp in cps)
                        {
                            AddProduct(cp);
                            Quantity = tmpQuantity;
                        }

                        ShoppingCartDisplay.Focus();

                        return;
                    }

                    // A known single product is sent with Count set to the current Quantity. For
                    // example, typing 3 and then scanning adds one order line with count 3.
                    var res = Task.Run(
                            () =>
                            {
                                return
                                    http.AddOrder(
                                        new ProductOrderWrapper
                                        {
                                            Payload = http.Products.FirstOrDefault(x => x.Id == productIdsByBarcode[0]),
                                            Count = Quantity,
                                            Supplement = string.Empty
                                        });
                            })
                        .ContinueWith(z => z.Result).GetAwaiter().GetResult();

                    /* Check if Result is null */
                    if (res == null) return;
                    http.Orders.Add(res);
                    try
                    {
                        UpdateSumAndCount();
                    }
                    catch (Exception e1)
                    {
                        // ignored
                    }

                    if (!Program.DataService.CurrentConfig.CustomerDisplayHandle.ToLower().Contains("nicht vorhanden"))
                        PrintToCustomerDisplay(
                            http.Products.FirstOrDefault(x => x.Id == productIdsByBarcode[0]));

                    // After a successful add, both the quantity and the entry field are reset so
                    // the next scan starts at 1.
                    Quantity = 0;
                    PluText.Text = string.Empty;
                }
            }
            catch (Exception)
            {
                // ignored
            }

            // Reached only after a single-code add finishes or after an exception in the scan
            // handling, since every other path returns earlier.
            UpdateSumAndCount();
        }

        /// <summary>
        /// Opens category id -10 as a synthetic category named after the button, but only if at
        /// least one loaded product belongs to it; otherwise it shows an empty-group message and
        /// goes back to the category tab.
        /// </summary>
        private void Deposit_Click(object sender, EventArgs e)
        {
            if (Program.DataService.Products.Where(x => x.CategoryId == -10).Count() > 0)
            {
                ActiveCategory = new Category
                {
                    Id = -10,
                    Name = ButtonDeposit.Text
                };

                // PopulateProducts reads ActiveCategory, so the category must be set before the
                // product tab is shown.
                PopulateProducts();
                tabControlSelector.SelectTab(1);
            }
            else
            {
                MessageBox.Show(@"Warengruppe is leer!");
                tabControlSelector.SelectTab(0);
            }

            ShoppingCartDisplay.Focus();
        }

        /// <summary>
        /// Works the same way as the deposit button, but for category id -20.
        /// </summary>
        private void Empties_Click(object sender, EventArgs e)
        {
            if (Program.DataService.Products.Where(x => x.CategoryId == -20).Count() > 0)
            {
                ActiveCategory = new Category
                {
                    Id = -20,
                    Name = ButtonEmpties.Text
                };

                PopulateProducts();
                tabControlSelector.SelectTab(1);
            }
            else
            {
                MessageBox.Show(@"Warengruppe is leer!");
                tabControlSelector.SelectTab(0);
            }

            ShoppingCartDisplay.Focus();
        }

        /// <summary>
        /// Only users with CanManageCash may open the modal cash in and out dialog.
        /// </summary>
        private void InputOutput_Click(object sender, EventArgs e)
        {
            if (!Program.DataService.ActiveUser.CanManageCash)
            {
                MessageBox.Show(@"Der Nutzer ist hierzu nicht berechtigt");
                return;
            }

            new CashInputOutput().ShowDialog();

            ShoppingCartDisplay.Focus();
        }

        /// <summary>
        /// Appends the current culture's decimal separator, for example "," under a German culture
        /// or "." under en-US, so that decimal values can be typed into PluText.
        /// </summary>
        private void NumDelimiter_Click(object sender, EventArgs e)
        {
            PluText.Text += Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            ShoppingCartDisplay.Focus();
        }

        /// <summary>
        /// Runs the Z closing (Z-Abschlag) after a permission check and a yes/no confirmation. The
        /// closing and the building of its print request run on a BackgroundWorker so the UI thread
        /// stays free.
        /// </summary>
        private void DrawerPull_Click(object sender, EventArgs e)
        {
            if (!Program.DataService.ActiveUser.CanUseOffice)
            {
                MessageBox.Show(@"Der Nutzer ist hierzu nicht berechtigt");
                return;
            }

            if (MessageBox.Show(@"Sind Sie sicher ?", @"Z-Abschlag", MessageBoxButtons.YesNo) == DialogResult.Yes)
                try
                {
                    var task = new BackgroundWorker();
                    var printRequest = new PrintRequest();
                    Cursor.Current = Cursors.WaitCursor;
                    // Runs off the UI thread. It assigns the captured printRequest, which the
                    // completion handler then reads.
                    task.DoWork += (o, args) =>
                    {
                        var drawerPullModel = Program.DataService.ExecuteDrawerPullWithoutPrint();
                        printRequest = Program.DataService.GetDrawerPullPrintRequest(drawerPullModel);
                    };
                    // Runs after DoWork finishes. Any exception from DoWork arrives here as
                    // args.Error, is reported as there being no receipts since the last closing,
                    // and no preview is shown.
                    task.RunWorkerCompleted += (o, args) =>
                    {
                        if (args.Error != null)
                        {
                            Cursor.Current = Cursors.Default;
                            MessageBox.Show(@"Keine Belege seit dem letzten Abschlag");
                            return;
                        }
                        new DocumentPreview(printRequest, true).ShowDialog();
                        Cursor.Current = Cursors.Default;
                    };
                    task.RunWorkerAsync();
                }
                catch (Exception)
                {
                    MessageBox.Show(@"Keine Belege seit dem letzten Abschlag");
                }

            // Focus returns right after the worker starts, before the closing has finished.
            ShoppingCartDisplay.Focus();
        }

        /// <summary>
        /// If the miscellaneous products dialog is confirmed, the grid scrolls so the last row is
        /// shown and the totals are recalculated.
        /// </summary>
        private void MiscItems_Click(object sender, EventArgs e)
        {
            if (new MiscProducts().ShowDialog() != DialogResult.OK) return;

            ShoppingCartDisplay.FirstDisplayedScrollingRowIndex = ShoppingCartDisplay.RowCount - 1;
            UpdateSumAndCount();

            ShoppingCartDisplay.Focus();
        }

        /// <summary>
        /// Pays the whole cart at once. OrderPrecursors gets a copy of the current orders,
        /// OrderProducts gets what PreparePayment builds from a second copy, and OrderMode is 1
        /// when SellInHouse is set and 2 otherwise.
        /// </summary>
        private void InstantPayment_Click(object sender, EventArgs e)
        {
            var receipt = new ReceiptWrapper
            {
                OrderPrecursors = Program.DataService.Orders.ToList(),
                OrderProducts = Payment.PreparePayment(Program.DataService.Orders.ToList()),
                Order = new PaidOrders { OrderMode = (Program.DataService.ExpressSettings.SellInHouse ? 1 : 2) }
            };

            // A failed payment leads to one offer to reconnect. If the user accepts, CheckTse must
            // pass and AcceptPayment is tried exactly once more; declining or a second failure
            // returns with the cart unchanged.
            if (!Payment.AcceptPayment(receipt))
            {
                if (MessageBox.Show(@"TSE Verbindung fehlgeschlagen, Verbindung neu aufbauen und erneut versuchen?",
                        @"Verbindung Unterbrochen", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    if (!HttpDataService.CheckTse())
                    {
                        MessageBox.Show(@"TSE Status hat einen fehler zurückgegeben, Zahlvorgang unterbrochen");
                        return;
                    }

                    if (!Payment.AcceptPayment(receipt)) return;
                }
                else
                {
                    return;
                }
            }

            // The cart and the customer label are cleared only after a payment has been accepted.
            Program.DataService.Orders.Clear();
            LabelClientName.Text = string.Empty;

            UpdateSumAndCount();
            if (!Program.DataService.CurrentConfig.CustomerDisplayHandle.ToLower().Contains("nicht vorhanden"))
                Program.DataService.PrintCustomerDisplayGreeting();
            ShoppingCartDisplay.Focus();
        }

        private void Split_Click(object sender, EventArgs e)
        {
            new Split().ShowDialog();

            ShoppingCartDisplay.Focus();
        }

        /// <summary>
        /// Opens billing without a preset argument. Totals and the customer label are reset only on
        /// OK, while the greeting on the customer display is shown whatever the dialog returns.
        /// </summary>
        private void Billing_Click(object sender, EventArgs e)
        {
            if (new Billing(null).ShowDialog() == DialogResult.OK)
            {
                UpdateSumAndCount();
                LabelClientName.Text = string.Empty;
            }

            if (!Program.DataService.CurrentConfig.CustomerDisplayHandle.ToLower().Contains("nicht vorhanden"))
                Program.DataService.PrintCustomerDisplayGreeting();
            ShoppingCartDisplay.Focus();

            // With LogoutAfterReceipt set, the open form named "Login" is made visible again if it
            // exists, the display gets its closed message and the sales page closes; this also
            // happens when billing was cancelled.
            if (!Program.DataService.ExpressSettings.LogoutAfterReceipt) return;
            ((Login) Application.OpenForms.Cast<Form>().FirstOrDefault(form => form.Name.Equals("Login")))
                ?.SetVisible();
            if (!Program.DataService.CurrentConfig.CustomerDisplayHandle.ToLower().Contains("nicht vorhanden"))
                Program.DataService.PrintToCustomerDisplayClosed();
            this.Close();
        }

        /// <summary>
        /// After the customer dialog closes, the label shows the active customer's name, or is
        /// blanked when no customer is active.
        /// </summary>
        private void SelectCustomer_Click(object sender, EventArgs e)
        {
            new Customers().ShowDialog();
            if (Program.DataService.ActiveCustomer != null)
            {
                LabelClientName.Text = @"Kunde: " + Program.DataService.ActiveCustomer.CustomerName;
            }
            else
            {
                LabelClientName.Text = string.Empty;
            }

            ShoppingCartDisplay.Focus();
        }

        /// <summary>
        /// Opens the office menu for users with CanUseOffice. The product buttons and category
        /// buttons are then rebuilt from current data and the category tab is selected again.
        /// </summary>
        private void Office_Click(object sender, EventArgs e)
        {
            if (!Program.DataService.ActiveUser.CanUseOffice)
            {
                MessageBox.Show(@"Benutzer nicht zugelassen!");
                return;
            }
            new OfficeMenu().ShowDialog();
            SetButtons();
            SetCategories();
            tabControlSelector.SelectTab(0);

            ShoppingCartDisplay.Focus();
        }

        /// <summary>
        /// Opens the journal as a modal dialog.
        /// </summary>
        private void CancelReceipt_Click(object sender, EventArgs e)
        {
            new Journal().ShowDialog();
        }

        private void ShoppingCartDisplay_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
        }

        /// <summary>
        /// Fills the 40 category buttons in order from Program.DataService.Categories, storing each
        /// category in the button's Tag. Buttons beyond the number of categories are hidden, and
        /// categories beyond 40 get no button; for example, 3 categories show buttons 1 to 3 and
        /// hide 4 to 40.
        /// </summary>
        private void SetCategories()
        {
            for (var i = 0; i < 40; i++)
            {
                if (Program.DataService.Categories.Count > i)
                {
                    TableLayoutCategories.Controls["buttonCategory" + (i + 1)].Visible = true;
                    TableLayoutCategories.Controls["buttonCategory" + (i + 1)].Tag = Program.DataService.Categories[i];
                    TableLayoutCategories.Controls["buttonCategory" + (i + 1)].Text =
                        Program.DataService.Categories[i].Name;
                    // A colour is set only when the category has a non-blank HTML colour string,
                    // so a button whose category has none keeps whatever BackColor it already had.
                    if (!string.IsNullOrWhiteSpace(Program.DataService.Categories[i].Color))
                    {
                        TableLayoutCategories.Controls["buttonCategory" + (i + 1)].BackColor =
                            ColorTranslator.FromHtml(Program.DataService.Categories[i].Color);
                    }
                }
                else
                {
                    TableLayoutCategories.Controls["buttonCategory" + (i + 1)].Visible = false;
                }
            }
        }
    }
}
