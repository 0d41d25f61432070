using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using IxnoNo;

namespace ExpressKasseHandelNet
{
    /// <summary>
    /// Getrennt zahlen: Positionen des Warenkorbs wählen und über Billing bezahlen
    /// </summary>
    public class Split : Form
    {
        private CheckedListBox OrderList;
        private Button PaySelected;
        private Button CloseSplit;

        public Split()
        {
            InitializeComponent();
            FillOrders();
        }

        private void InitializeComponent()
        {
            OrderList = new CheckedListBox { Name = "OrderList", CheckOnClick = true, Font = new Font("Segoe UI", 14F), Location = new Point(20, 20), Size = new Size(460, 300) };
            PaySelected = new Button { Name = "PaySelected", Text = "Auswahl bezahlen", Location = new Point(20, 335), Size = new Size(220, 60) };
            CloseSplit = new Button { Name = "CloseSplit", Text = "Schließen", DialogResult = DialogResult.Cancel, Location = new Point(260, 335), Size = new Size(220, 60) };
            PaySelected.Click += PaySelected_Click;
            Controls.AddRange(new Control[] { OrderList, PaySelected, CloseSplit });
            CancelButton = CloseSplit;
            ClientSize = new Size(500, 410);
            Name = "Split";
            Text = "Getrennt zahlen";
            StartPosition = FormStartPosition.CenterParent;
        }

        private void FillOrders()
        {
            OrderList.Items.Clear();
            foreach (var item in Program.DataService.Orders)
                OrderList.Items.Add(new SplitEntry(item));
        }

        private void PaySelected_Click(object sender, EventArgs e)
        {
            var selected = OrderList.CheckedItems.Cast<SplitEntry>().Select(x => x.Item).ToList();
            if (selected.Count == 0) return;

            new Billing(selected).ShowDialog();
            FillOrders();
            if (OrderList.Items.Count == 0) Close();
        }

        private sealed class SplitEntry
        {
            public SplitEntry(CompositeOrderItem item) => Item = item;

            public CompositeOrderItem Item { get; }

            public override string ToString() => $"{Item.ProductCount} x {Item.ProductName}  {Item.FullPrice:N2}";
        }
    }
}
