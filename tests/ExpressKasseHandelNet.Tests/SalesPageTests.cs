using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ExpressKasseHandelNet;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ExpressKasseHandelNet.Tests
{
    [CollectionDefinition("Till")]
    public class TillCollection : ICollectionFixture<Till>
    {
    }

    /// <summary>
    /// The cashier's jobs on the sales page, clicked and typed through the real forms against the started server.
    /// </summary>
    [Collection("Till")]
    public class SalesPageTests
    {
        private readonly Till _till;

        public SalesPageTests(Till till)
        {
            _till = till;
            _till.CloseDialogs();
            if (_till.Page == null || !_till.On(() => _till.Page.Visible))
                LogIn(Till.Pin);
            _till.On(() => Program.DataService.Orders.Clear());
        }

        private void LogIn(string pin) => _till.LogIn(pin);

        private void Sell(string product) => _till.Sell(product);

        private long Count(string table, string where = "1") => Convert.ToInt64(_till.Sql($"SELECT COUNT(*) FROM {table} WHERE {where}"));

        [Fact]
        public void LogIn_WrongPinIsRefused_RightPinOpensTheSalesPageForTheUser()
        {
            _till.Click(_till.Page, "Logout");
            Assert.Null(_till.Page);
            Assert.True(_till.On(() => _till.Login.Visible));

            _till.On(() => Till.Control<TextBox>(_till.Login, "PinText").Text = "0000");
            var refusal = _till.ClickToDialog(_till.Login, "LoginButton");
            Assert.Equal("Anmeldung fehlgeschlagen", _till.MessageText(refusal));
            _till.Answer(refusal, DialogResult.OK);
            Assert.Null(_till.Page);

            LogIn(Till.Pin);
            Assert.Equal("Anna", _till.On(() => Till.Control<Label>(_till.Page, "LabelUserName").Text));
            Assert.False(_till.On(() => _till.Login.Visible));
        }

        [Fact]
        public void Sell_ByTileByPluAndByEan_UnknownPluIsAnswered()
        {
            Sell("Cola");
            _till.NumKeys("101");
            _till.Click(_till.Page, "NumEnter");
            _till.Click(_till.Page, "SwitchEanPlu");
            _till.NumKeys(Till.ColaEan);
            _till.Click(_till.Page, "NumEnter");
            _till.Click(_till.Page, "SwitchEanPlu");

            Assert.Equal(new[] { "1 Cola 2.50", "1 Wasser 1.80", "1 Cola 2.50" }, _till.Cart().Select(Invariant));
            Assert.Equal(6.80f, float.Parse(_till.Sum(), CultureInfo.CurrentCulture), 2);

            _till.NumKeys("999");
            var answer = _till.ClickToDialog(_till.Page, "NumEnter");
            Assert.Equal("Kein Artikel mit dieser PLU", _till.MessageText(answer));
            _till.Answer(answer, DialogResult.OK);
            Assert.Equal(3, _till.Cart().Count);
            Assert.Equal(string.Empty, _till.On(() => Till.Control<TextBox>(_till.Page, "PluText").Text));
        }

        [Fact]
        public void VariablePriceArticle_AsksForThePrice()
        {
            _till.Click(_till.Page, "buttonCategory1");
            var button = _till.On(() => _till.Page.Controls.Find("TableLayoutProducts", true)[0].Controls.Cast<Control>().First(c => c.Text == "Freipreis").Name);
            var dialog = _till.ClickToDialog(_till.Page, button);
            Assert.IsType<VariablePriceSelect>(dialog);
            _till.On(() => Till.Control<TextBox>(dialog, "PriceText").Text = "4" + CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + "20");
            _till.On(() => Till.Control<Button>(dialog, "Accept").PerformClick());
            _till.WaitClosed(dialog);

            Assert.Equal(new[] { "1 Freipreis 4.20" }, _till.Cart().Select(Invariant));
        }

        [Fact]
        public void Quantity_DeleteLine_ClearOrder_StoreTheCancellations()
        {
            Sell("Cola");
            Sell("Wasser");
            _till.On(() => Till.Control<DataGridView>(_till.Page, "ShoppingCartDisplay").Rows[0].Selected = true);
            _till.Click(_till.Page, "NumPlus");
            _till.Click(_till.Page, "NumPlus");
            _till.Click(_till.Page, "NumMinus");
            Assert.Equal("2 Cola 5.00", Invariant(_till.Cart()[0]));

            var cancelled = Count("storage.tbl_returned_order_items");
            _till.On(() => Till.Control<DataGridView>(_till.Page, "ShoppingCartDisplay").Rows[1].Selected = true);
            _till.Click(_till.Page, "DeleteOrderItem");
            Assert.Equal(new[] { "2 Cola 5.00" }, _till.Cart().Select(Invariant));
            Assert.Equal(cancelled + 1, Count("storage.tbl_returned_order_items"));

            Sell("Wasser");
            _till.Click(_till.Page, "ClearOrders");
            Assert.Empty(_till.Cart());
            Assert.Equal(cancelled + 3, Count("storage.tbl_returned_order_items"));
            Assert.Equal(3L, Count("storage.tbl_returned_order_items", "tpReversalComment = 'SofortStorno' AND tpLevelDetailId = -120 AND tpIsInstantReversal = 1"));
        }

        [Fact]
        public void FontKeys_CtrlShiftUpAndDown_SaveFontAdjustment()
        {
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "BlitzKasseSettings", "fontAdjustment.json");
            var saved = File.Exists(path) ? File.ReadAllText(path) : null;
            try
            {
                var size = _till.On(() => Till.Control<DataGridView>(_till.Page, "ShoppingCartDisplay").Font.Size);
                _till.Key(Keys.Up | Keys.Control | Keys.Shift);
                _till.Key(Keys.Up | Keys.Control | Keys.Shift);
                _till.Key(Keys.Down | Keys.Control | Keys.Shift);

                var settings = JObject.Parse(File.ReadAllText(path));
                Assert.Equal(size + 1, (float)settings["ShoppingCartFontSize"]);
                Assert.Equal(size + 1, _till.On(() => Till.Control<DataGridView>(_till.Page, "ShoppingCartDisplay").Font.Size));
            }
            finally
            {
                _till.Key(Keys.Down | Keys.Control | Keys.Shift);
                if (saved != null) File.WriteAllText(path, saved); else File.Delete(path);
            }
        }

        [Fact]
        public void ScannerWedge_Ean_Pack_PriceEmbedded_TimingAndUnknownCode()
        {
            _till.Scan(Till.ColaEan + "\r");
            _till.Scan("99");
            Thread.Sleep(300);
            _till.Scan(Till.WaterEan + "\r");
            _till.Scan(Till.ColaEan + "_" + Till.WaterEan + "\r");
            _till.Scan("2200000003495\r");
            Assert.Equal(new[] { "1 Cola 2.50", "1 Wasser 1.80", "1 Cola 2.50", "1 Wasser 1.80", "1 Waage 3.49" }, _till.Cart().Select(Invariant));

            var answer = _till.ScanToDialog("1234567\r");
            Assert.Equal("Unter dieser Nummer konnte kein Artikel gefunden werden", _till.MessageText(answer));
            _till.Answer(answer, DialogResult.OK);
            Assert.Equal(5, _till.Cart().Count);
        }

        [Fact]
        public void InstantPayment_StoresSignsAndPrintsTheReceipt()
        {
            var receipts = Count("storage.tbl_paymentreceipts");
            var printed = _till.Printed().Length;
            Sell("Cola");
            Sell("Wasser");
            _till.Click(_till.Page, "InstantPayment");

            Assert.Empty(_till.Cart());
            Assert.Equal(receipts + 1, Count("storage.tbl_paymentreceipts"));
            Assert.Equal(1L, Count("storage.tbl_paymentreceipts", "id = (SELECT MAX(id) FROM storage.tbl_paymentreceipts) AND paymentMode = 'Cash' " +
                                                                  "AND receiptSignature LIKE '%^4.30_0.00_0.00_0.00_0.00^4.30:Bar;%'"));
            Assert.Contains("Cola", _till.Printed("Cola", printed));
        }

        [Fact]
        public void InstantPayment_ForACustomerWithDiscount_StoresTheDiscountedSum()
        {
            Sell("Cola");
            Sell("Wasser");
            _till.On(() => Program.DataService.ActiveCustomer = new IxnoNo.Customer { CustomerName = "Meier", CustomerComment = string.Empty, CustomerDiscount = 10 });
            _till.Click(_till.Page, "InstantPayment");

            // 4.30 less 10 %
            Assert.Equal(1L, Count("storage.tbl_paymentreceipts", "id = (SELECT MAX(id) FROM storage.tbl_paymentreceipts) " +
                                                                  "AND ABS(summ - 3.87) < 0.001 AND ABS(totalDiscount - 0.43) < 0.001"));
        }

        [Fact]
        public void ReprintLastReceipt_PrintsItAgain()
        {
            Sell("Wasser");
            _till.Click(_till.Page, "InstantPayment");
            var printed = _till.Printed().Length;

            _till.Click(_till.Page, "ReprintReceipt");

            Assert.Contains("Wasser", _till.Printed("Wasser", printed));
        }

        [Fact]
        public void UserReport_IsPrinted()
        {
            var printed = _till.Printed().Length;
            _till.Click(_till.Page, "UserReport");
            Assert.Contains("Anna", _till.Printed("Anna", printed));
        }

        [Fact]
        public void OpenCashDrawer_SendsTheDrawerCommandToTheReceiptPrinter()
        {
            var printed = _till.Printed().Length;
            _till.Click(_till.Page, "OpenCashDrawer");
            Assert.EndsWith("\u001bp\0xx", _till.Printed("\u001bp\0xx", printed));
        }

        private static string Invariant(string line) => line.Replace(",", ".");
    }
}
