using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using IxnoNo;
using IxnoNo.Wrappers;
using ExpressKasseHandelNet.HttpUtilities.Services;

namespace ExpressKasseHandelNet
{
    /// <summary>
    /// Bezahlen: Summe, gegebener Betrag, Rückgeld; bar oder mit Karte (ZVT über den Geräte-Listener).
    /// Ohne Positionen (null) wird der ganze Warenkorb bezahlt, sonst die übergebenen Positionen (Split)
    /// </summary>
    public class Billing : Form
    {
        private readonly List<CompositeOrderItem> _items;
        private Label SumLabel;
        private TextBox GivenText;
        private Label ChangeLabel;
        private Button CashButton;
        private Button CardButton;
        private Button CancelPayment;

        public Billing(List<CompositeOrderItem> items)
        {
            _items = items ?? Program.DataService.Orders.ToList();
            InitializeComponent();
            SumLabel.Text = Sum.ToString("N2");
        }

        // abzüglich des Rabatts des gewählten Kunden, wie der Beleg ihn bucht
        private float Sum => _items.Sum(x => x.FullPrice) * (1f - (Program.DataService.ActiveCustomer?.CustomerDiscount ?? 0f) / 100f);

        private void InitializeComponent()
        {
            SumLabel = new Label { Name = "SumLabel", Font = new Font("Segoe UI", 24F), Location = new Point(20, 20), Size = new Size(360, 50) };
            GivenText = new TextBox { Name = "GivenText", Font = new Font("Segoe UI", 20F), Location = new Point(20, 80), Size = new Size(360, 40) };
            ChangeLabel = new Label { Name = "ChangeLabel", Font = new Font("Segoe UI", 20F), Location = new Point(20, 130), Size = new Size(360, 40) };
            CashButton = new Button { Name = "CashButton", Text = "Bar", Location = new Point(20, 190), Size = new Size(110, 60) };
            CardButton = new Button { Name = "CardButton", Text = "Karte", Location = new Point(145, 190), Size = new Size(110, 60) };
            CancelPayment = new Button { Name = "CancelPayment", Text = "Abbrechen", DialogResult = DialogResult.Cancel, Location = new Point(270, 190), Size = new Size(110, 60) };
            GivenText.TextChanged += GivenText_TextChanged;
            CashButton.Click += CashButton_Click;
            CardButton.Click += CardButton_Click;
            CardButton.Visible = !Program.DataService.ExpressSettings.DisableCardPaymentButton;
            Controls.AddRange(new Control[] { SumLabel, GivenText, ChangeLabel, CashButton, CardButton, CancelPayment });
            CancelButton = CancelPayment;
            ClientSize = new Size(400, 270);
            Name = "Billing";
            Text = "Bezahlen";
            StartPosition = FormStartPosition.CenterParent;
        }

        private float Given => float.TryParse(GivenText.Text, NumberStyles.Any, CultureInfo.CurrentCulture, out var given) ? given : 0f;

        private void GivenText_TextChanged(object sender, EventArgs e)
        {
            ChangeLabel.Text = Given > Sum ? "Rückgeld: " + (Given - Sum).ToString("N2") : string.Empty;
        }

        private void CashButton_Click(object sender, EventArgs e)
        {
            Pay(PaidOrders.PaymentModeCasch);
        }

        private void CardButton_Click(object sender, EventArgs e)
        {
            // wie die Kasse (BillingViewModel): über 5 € nur mit freigeschalteter ZVT-Terminalanbindung
            if (Sum > 5f && !(Program.DataService.GetKeyWrappers() ?? new List<KeyWrapper>())
                    .Any(x => x.Key == "AKTIV" && x.Moniker == "ZVT - Terminalanbindung"))
            {
                MessageBox.Show(@"Kartenzahlung über 5 € nur mit freigeschalteter ZVT-Terminalanbindung");
                return;
            }

            var config = Program.DataService.CurrentConfig;
            var request = new EcContainer
            {
                BaudRate = int.TryParse(config.ZvtBaud, out var baud) ? baud : 9600,
                NetworkZvt = config.NetworkZvt,
                ZvtIpAddress = config.ZvtIpAddress,
                PaymentSum = (int)Math.Round(Sum * 100),
                Port = config.EcTerminalPort,
                ZvtNetworkPort = config.ZvtNetworkPort
            };

            var response = Program.DataService.SendEcPaymentRequest(request);
            if (response == null || !response.Success)
            {
                MessageBox.Show(@"Kartenzahlung fehlgeschlagen");
                return;
            }

            Program.DataService.SaveEcrWrapper(response);
            Pay(PaidOrders.PaymentModeEcCard);
        }

        private void Pay(string paymentMode)
        {
            var receipt = new ReceiptWrapper
            {
                OrderPrecursors = _items,
                OrderProducts = Payment.PreparePayment(_items),
                Order = new PaidOrders
                {
                    OrderMode = Program.DataService.ExpressSettings.SellInHouse ? 1 : 2,
                    PaymentMode = paymentMode,
                    Summ = Sum,
                    MoneyGiven = Given,
                    ReturnMoney = Given > Sum ? Given - Sum : 0f
                }
            };

            if (!Payment.AcceptPayment(receipt))
            {
                MessageBox.Show(@"Beleg konnte nicht erstellt werden");
                return;
            }

            foreach (var item in _items)
                Program.DataService.Orders.Remove(item);
            DialogResult = DialogResult.OK;
        }
    }
}
