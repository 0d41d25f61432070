/*
 * Partial of the sales form that sets up the shopping cart grid and handles the cart's navigation
 * and till buttons. On first show it binds the grid to the shared order list, refreshes totals,
 * categories and buttons, and starts a one-second clock. It then loads an optional background
 * image from the server and optional font sizes from a JSON file in the user's documents folder.
 * The up and down buttons move a single selected row and scroll with it. The customer display
 * overloads build two text lines from the current orders before passing them on.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Newtonsoft.Json;

using System.IO;


using ExpressKasseHandelNet.Utilities;
using ExpressKasseHandelNet.Wrappers;

namespace ExpressKasseHandelNet
{
    public partial class SalesPage
    {
        private void SalesPage_Shown(Object sender, EventArgs e)
        {
            ShoppingCartDisplay.AllowUserToAddRows = false;
            ShoppingCartDisplay.ReadOnly = true;
            ShoppingCartDisplay.AutoGenerateColumns = false;

            // The grid reads the shared order list directly, and because AutoGenerateColumns is
            // off only the three columns added below are shown.
            ShoppingCartDisplay.DataSource = Program.DataService.Orders;
            ShoppingCartDisplay.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;

            ShoppingCartDisplay.Columns.Add(new DataGridViewColumn
            {
                CellTemplate = new DataGridViewTextBoxCell(),
                DataPropertyName = "ProductCount",
                HeaderText = "Anzahl",
                ReadOnly = true
            });
            ShoppingCartDisplay.Columns.Add(new DataGridViewColumn
            {
                CellTemplate = new DataGridViewTextBoxCell(),
                DataPropertyName = "ProductName",
                HeaderText = "Name",
                ReadOnly = true
            });
            ShoppingCartDisplay.Columns.Add(new DataGridViewColumn
            {
                CellTemplate = new DataGridViewTextBoxCell(),
                DataPropertyName = "FullPrice",
                HeaderText = "Preis",
                ReadOnly = true,
                DefaultCellStyle = new DataGridViewCellStyle { Format = "N2" }
            });

            // Totals, categories and product buttons are filled before the clock and the optional
            // styling below, so the form is usable even if those later steps fail.
            UpdateSumAndCount();
            SetCategories();
            SetButtons();

            UpdateClockTimer = new System.Windows.Forms.Timer();
            UpdateClockTimer.Interval = 1000;
            UpdateClockTimer.Tick += ClockTimer_Tick;
            UpdateClockTimer.Start();
            try
            {
                // The image comes from the REST server host on port 8001. Any failure is
                // swallowed, leaving both panels without a background.
                Image image = Extensions.FromWebSource(@"http://"
                                     + HttpUtilities.RestCommunication.ServerUrl + ":8001"
                                     + "/" + Program.DataService.ExpressSettings.BackgroundImagePath);
                TableLayoutCategories.BackgroundImage = image;
                TableLayoutProducts.BackgroundImage = image;
            }
            catch (Exception) { }

            try
            {
                FontAdjustmentPath =
                    Environment.GetFolderPath(Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar
                    + "BlitzKasseSettings" + Path.DirectorySeparatorChar + "fontAdjustment.json";

                // If the file is missing, FontSettings keeps whatever value it already had.
                if (File.Exists(FontAdjustmentPath))
                {
                    FontSettings =
                        JsonConvert.DeserializeObject<FontAdjustmentWrapper>(File.ReadAllText(FontAdjustmentPath));
                }

                // Sizes are applied only when all three are positive. Otherwise every control
                // keeps its designer font.
                if (FontSettings.CategoryFontSize > 0 && 
                    FontSettings.ProductsFontSize > 0 && 
                    FontSettings.ShoppingCartFontSize > 0)
                {
                    ShoppingCartDisplay.Font = new System.Drawing.Font(ShoppingCartDisplay.Font.FontFamily, FontSettings.ShoppingCartFontSize);

                    // This expects buttons named buttonProduct1 to buttonProduct40 and
                    // buttonCategory1 to buttonCategory40. A missing name throws into the empty
                    // catch, which ends the loop, and fonts already set stay set.
                    for (var i = 0; i < 40; i++)
                    {
                        TableLayoutProducts.Controls["buttonProduct" + (i + 1)].Font =
                            new System.Drawing.Font(TableLayoutProducts.Controls["buttonProduct" + (i + 1)].Font.FontFamily, FontSettings.ProductsFontSize);
                        TableLayoutCategories.Controls["buttonCategory" + (i + 1)].Font =
                            new System.Drawing.Font(TableLayoutCategories.Controls["buttonCategory" + (i + 1)].Font.FontFamily, FontSettings.CategoryFontSize);
                    }
                }
            }
            catch (Exception) { }


            // Integer division gives one percent of the grid width. For example, a width of 850
            // gives 8, so the count and price columns get 80 and the name column 320. Indices
            // follow the order in which the columns were added.
            int widthUnit = ShoppingCartDisplay.Width / 100;
            ShoppingCartDisplay.Columns[2].Width = widthUnit * 10;
            ShoppingCartDisplay.Columns[1].Width = widthUnit * 40;
            ShoppingCartDisplay.Columns[0].Width = widthUnit * 10;

            LabelUserName.Text = Program.DataService.ActiveUser.Name;

            ShoppingCartDisplay.Focus();
        }

        private void ButtonUp_Click(Object sender, EventArgs e)
        {
            if (ShoppingCartDisplay.Rows.Count == 0)
            {
                return;
            }

            // With nothing selected, the top visible row becomes the starting point.
            if (ShoppingCartDisplay.SelectedRows.Count == 0)
            {
                ShoppingCartDisplay.Rows[ShoppingCartDisplay.FirstDisplayedScrollingRowIndex].Selected = true;
            }

            // Example: row 3 is selected and row 2 is at the top. The top becomes row 1 and the
            // selection moves to row 2. Row 0 stays put.
            if (ShoppingCartDisplay.SelectedRows[0].Index > 0)
            {
                Int32 currentIndex = ShoppingCartDisplay.SelectedRows[0].Index;
                if (ShoppingCartDisplay.FirstDisplayedScrollingRowIndex != 0)
                {
                    ShoppingCartDisplay.FirstDisplayedScrollingRowIndex--;
                }
                ShoppingCartDisplay.SelectedRows[0].Selected = false;
                ShoppingCartDisplay.Rows[currentIndex - 1].Selected = true;
            }
            ShoppingCartDisplay.Focus();
        }

        private void ButtonDown_Click(Object sender, EventArgs e)
        {
            if (ShoppingCartDisplay.Rows.Count == 0)
            {
                return;
            }

            if (ShoppingCartDisplay.SelectedRows.Count == 0)
            {
                ShoppingCartDisplay.Rows[ShoppingCartDisplay.FirstDisplayedScrollingRowIndex].Selected = true;
            }

            // Row 4 of 5 can still move to row 4. The last row cannot move further down.
            if (ShoppingCartDisplay.SelectedRows[0].Index + 1 < ShoppingCartDisplay.RowCount)
            {
                Int32 currentIndex = ShoppingCartDisplay.SelectedRows[0].Index;
                // The grid scrolls by one row on every step down, whether or not the selected row
                // is near the bottom edge.
                ShoppingCartDisplay.FirstDisplayedScrollingRowIndex++;
                ShoppingCartDisplay.SelectedRows[0].Selected = false;
                ShoppingCartDisplay.Rows[currentIndex + 1].Selected = true;
            }
            ShoppingCartDisplay.Focus();

        }

        private void ReprintReceipt_Click(Object sender, EventArgs e)
        {
            Program.DataService.ReprintLastReceipt();
        }

        private void UserReport_Click(Object sender, EventArgs e)
        {
            Program.DataService.PrintUserPull();
        }

        public void PrintToCustomerDisplay(IxnoNo.Product param)
        {
            // The second line uses the count of the last order entry and the total of count times
            // ProductPrice over all orders. For example, orders 2 × 1.50 and 1 × 4.00, with the
            // last at count 2, give "2x1.50 Total:7.00". Last() throws when Orders is empty.
            var output = new[] { param.Name,
                $"{Program.DataService.Orders.ToList().Last().ProductCount}x{param.Price:F2}"
                     + $" Total:{Program.DataService.Orders.ToList().Sum(x=>x.ProductCount* x.ProductPrice):N2}"
            }.ToList();

            Program.DataService.PrintToCustomerDisplay(output);
        }

        public void PrintToCustomerDisplay(string param)
        {
            // The caller's text goes on the first line, and only the running total, computed as
            // above, goes on the second.
            var output = new[] { param,
                $"Total:{Program.DataService.Orders.ToList().Sum(x=>x.ProductCount* x.ProductPrice):N2}"
            }.ToList();

            Program.DataService.PrintToCustomerDisplay(output);
        }

        private void OpenCashDrawer_Click(Object sender, EventArgs e)
        {
            Program.DataService.OpenCashDrawer();
        }

        protected override void Dispose(Boolean disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            // Mono löst die Bindung an die gemeinsame Bestellliste beim Schließen nicht selbst
            ShoppingCartDisplay.DataSource = null;
            // The grid is detached from the order list before the base form disposes its controls.
            base.Dispose(disposing);
        }
    }
}
