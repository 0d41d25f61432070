using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace ExpressKasseHandelNet.Tests
{
    /// <summary>
    /// The dialogs the sales page opens and the office forms, clicked through against the server, the device listener
    /// and the ZVT terminal stand-in.
    /// </summary>
    [Collection("Till")]
    public class OfficeDialogTests
    {
        private readonly Till _till;

        public OfficeDialogTests(Till till)
        {
            _till = till;
            _till.CloseDialogs();
            if (_till.Page == null || !_till.On(() => _till.Page.Visible))
                _till.LogIn(Till.Pin);
            _till.On(() => Program.DataService.Orders.Clear());
        }

        private long Count(string table, string where = "1") => Convert.ToInt64(_till.Sql($"SELECT COUNT(*) FROM {table} WHERE {where}"));

        private string LastReceipt(string column) => Convert.ToString(_till.Sql($"SELECT {column} FROM storage.tbl_paymentreceipts ORDER BY id DESC LIMIT 1"));

        private static string Money(string amount) => amount.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);

        private void WaitClosed(Form dialog) => _till.WaitClosed(dialog);

        [Fact]
        public void Billing_Cash_ShowsTheChangeAndStoresTheReceipt()
        {
            _till.Sell("Cola");
            var billing = _till.ClickToDialog(_till.Page, "Billing");
            _till.On(() => Till.Control<TextBox>(billing, "GivenText").Text = Money("10.00"));
            Assert.Equal("Rückgeld: " + 7.5f.ToString("N2"), _till.On(() => Till.Control<Label>(billing, "ChangeLabel").Text));

            var printed = _till.Printed().Length;
            _till.Click(billing, "CashButton");
            WaitClosed(billing);

            Assert.Empty(_till.Cart());
            Assert.Equal("Cash", LastReceipt("paymentMode"));
            Assert.Contains("Cola", _till.Printed("Cola"));
            Assert.Equal(7.5f.ToString(), LastReceipt("backMoney"));
            // the printer gets code page 437: "ü" is 0x81
            Assert.Matches("R\u0081ckgeld +7\\.50", _till.Printed("R\u0081ckgeld", printed));
        }

        [Fact]
        public void Billing_Card_PaysOnTheTerminal_RefusedByTheTerminalOrAboveFiveEurosWithoutLicence()
        {
            _till.Sell("Wasser");
            var billing = _till.ClickToDialog(_till.Page, "Billing");
            _till.Click(billing, "CardButton");
            WaitClosed(billing);
            Assert.Empty(_till.Cart());
            Assert.Equal("EC CARD", LastReceipt("paymentMode"));
            Assert.True(Count("storage.ecrpayments") > 0);

            // the terminal stand-in approves up to 2 EUR
            _till.Sell("Cola");
            billing = _till.ClickToDialog(_till.Page, "Billing");
            var refusal = _till.ClickToDialog(billing, "CardButton");
            Assert.Equal("Kartenzahlung fehlgeschlagen", _till.MessageText(refusal));
            _till.Answer(refusal, DialogResult.OK);
            _till.Answer(billing, DialogResult.Cancel);

            _till.NumKeys("3");
            _till.Sell("Cola");
            billing = _till.ClickToDialog(_till.Page, "Billing");
            refusal = _till.ClickToDialog(billing, "CardButton");
            Assert.Equal("Kartenzahlung über 5 € nur mit freigeschalteter ZVT-Terminalanbindung", _till.MessageText(refusal));
            _till.Answer(refusal, DialogResult.OK);
            _till.Answer(billing, DialogResult.Cancel);
            Assert.Equal(2, _till.Cart().Count);
        }

        [Fact]
        public void Split_PaysTheChosenLinesAndKeepsTheRest()
        {
            _till.Sell("Cola");
            _till.Sell("Wasser");
            var split = _till.ClickToDialog(_till.Page, "Split");
            _till.On(() => Till.Control<CheckedListBox>(split, "OrderList").SetItemChecked(1, true));
            var billing = _till.ClickToDialog(split, "PaySelected");
            _till.Click(billing, "CashButton");
            WaitClosed(billing);

            Assert.Equal(1, _till.On(() => Till.Control<CheckedListBox>(split, "OrderList").Items.Count));
            _till.Answer(split, DialogResult.Cancel);
            Assert.Equal(new[] { "1 Cola 2.50" }, _till.Cart().Select(x => x.Replace(",", ".")));
            Assert.Equal("1.8", LastReceipt("summ").Replace(",", "."));
        }

        [Fact]
        public void Customers_AddAndChoose_ShowsTheCustomerOnThePage()
        {
            var customers = _till.ClickToDialog(_till.Page, "SelectCustomer");
            _till.On(() => Till.Control<TextBox>(customers, "NewCustomerName").Text = "Meier");
            _till.Click(customers, "AddCustomer");
            _till.Click(customers, "SelectCustomer");
            WaitClosed(customers);

            Assert.Equal("Kunde: Meier", _till.On(() => Till.Control<Label>(_till.Page, "LabelClientName").Text));
            Assert.Equal(1L, Count("settings.tbl_customers", "CustomerName = 'Meier'"));
        }

        [Fact]
        public void CashInput_StoresTheReceipt_EmptyAmountIsRefused()
        {
            var dialog = _till.ClickToDialog(_till.Page, "InputOutput");
            var refusal = _till.ClickToDialog(dialog, "Input");
            Assert.Equal("Betrag eingeben", _till.MessageText(refusal));
            _till.Answer(refusal, DialogResult.OK);

            var receipts = Count("storage.tbl_paymentreceipts");
            _till.On(() => Till.Control<TextBox>(dialog, "SumText").Text = "50");
            _till.On(() => Till.Control<TextBox>(dialog, "CommentText").Text = "Wechselgeld");
            _till.Click(dialog, "Input");
            WaitClosed(dialog);

            Assert.Equal(receipts + 1, Count("storage.tbl_paymentreceipts"));
        }

        [Fact]
        public void Journal_FindsAReceiptByNumberAndReprintsIt()
        {
            _till.Sell("Wasser");
            _till.Click(_till.Page, "InstantPayment");
            var number = LastReceipt("bonNumber");

            var journal = _till.ClickToDialog(_till.Page, "CancelReceipt");
            _till.On(() => Till.Control<TextBox>(journal, "LookupText").Text = number);
            Assert.Equal(number, _till.On(() => Till.Control<DataGridView>(journal, "ReceiptGrid").Rows[0].Cells[0].FormattedValue.ToString()));
            var printed = _till.Printed().Length;
            _till.On(() => Till.Control<DataGridView>(journal, "ReceiptGrid").Rows[0].Selected = true);
            _till.Click(journal, "Reprint");
            _till.Answer(journal, DialogResult.Cancel);

            Assert.Contains("Wasser", _till.Printed("Wasser", printed));
        }

        [Fact]
        public void DrawerPull_ShowsTheZReportAndPrintsIt()
        {
            _till.Sell("Cola");
            _till.Click(_till.Page, "InstantPayment");
            var question = _till.ClickToDialog(_till.Page, "DrawerPull");
            Assert.Equal("Sind Sie sicher ?", _till.MessageText(question));
            var before = _till.On(() => Application.OpenForms.Cast<Form>().ToList());
            _till.Answer(question, DialogResult.Yes);
            var preview = _till.WaitForDialog(before);
            Assert.IsType<DocumentPreview>(preview);
            Assert.Contains("Z-BERICHT", _till.On(() => Till.Control<TextBox>(preview, "PreviewText").Text));

            var printed = _till.Printed().Length;
            _till.Click(preview, "PrintDocument");
            WaitClosed(preview);
            Assert.Contains("Z-BERICHT", _till.Printed("Z-BERICHT", printed));
        }

        [Fact]
        public void DeviceManager_SavesTheDeviceSettings()
        {
            var office = _till.ClickToDialog(_till.Page, "Office");
            var devices = _till.ClickToDialog(office, "OpenDeviceManager");
            _till.On(() => Till.Control<CheckBox>(devices, "PrintTseQr").Checked = true);
            _till.Click(devices, "SaveDeviceSettings");
            _till.Answer(devices, DialogResult.Cancel);
            _till.Answer(office, DialogResult.Cancel);

            Assert.Equal("True", Convert.ToString(_till.Sql("SELECT Value FROM settings.tbl_config WHERE Setting = 'PRINT_TSE_QR'")));
        }

        [Fact]
        public void DeviceManager_OpensWhenTheConfiguredPrinterIsNotInstalled()
        {
            var printer = _till.On(() => Program.DataService.CurrentConfig.DefaultPrinterId);
            _till.On(() => Program.DataService.CurrentConfig.DefaultPrinterId = printer + 100);
            try
            {
                var office = _till.ClickToDialog(_till.Page, "Office");
                var devices = _till.ClickToDialog(office, "OpenDeviceManager");
                Assert.IsType<DeviceManager>(devices);
                _till.Answer(devices, DialogResult.Cancel);
                _till.Answer(office, DialogResult.Cancel);
            }
            finally
            {
                _till.On(() => Program.DataService.CurrentConfig.DefaultPrinterId = printer);
            }
        }

        [Fact]
        public void TseSettings_InitialiseWithThePinsOfThePopups_RefusedWithoutThem()
        {
            Assert.Equal("Pins und/oder Puks nicht vergeben", _till.TseMessages[0]);
            Assert.Equal("PrisaLor.Containers.TseStatus", _till.TseMessages[1]);
            Assert.Equal("True", Convert.ToString(_till.Sql("SELECT Value FROM settings.tbl_config WHERE Setting = 'TSE_INITIALIZED'")));
            Assert.Equal("KASSE1", Convert.ToString(_till.Sql("SELECT Value FROM settings.tbl_config WHERE Setting = 'TSE_CLIENT_ID'")));
        }

        [Fact]
        public void MiscProduct_IsSold_MissingPriceIsRefused()
        {
            var misc = _till.ClickToDialog(_till.Page, "MiscItems");
            _till.On(() => Till.Control<TextBox>(misc, "NameField").Text = "Geschenkpapier");
            _till.On(() => Till.Control<Control>(misc, "TaxesBox").Focus());
            var refusal = _till.ClickToDialog(misc, "EnterButton");
            Assert.Equal("Angaben pruefen", _till.MessageText(refusal));
            _till.Answer(refusal, DialogResult.OK);

            _till.On(() =>
            {
                Till.Control<TextBox>(misc, "Price").Text = Money("1.25");
                Till.Control<TextBox>(misc, "Quantity").Text = "2";
                Till.Control<Control>(misc, "TaxesBox").Focus();
            });
            _till.Click(misc, "EnterButton");
            WaitClosed(misc);

            Assert.Equal(new[] { "2 Geschenkpapier 2.50" }, _till.Cart().Select(x => x.Replace(",", ".")));
        }
    }
}
