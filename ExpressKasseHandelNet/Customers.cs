using System;
using System.Drawing;
using System.Windows.Forms;
using IxnoNo;

namespace ExpressKasseHandelNet
{
    /// <summary>
    /// Kunde für den nächsten Beleg wählen oder neu anlegen
    /// </summary>
    public class Customers : Form
    {
        private ListBox CustomerList;
        private TextBox NewCustomerName;
        private Button AddCustomer;
        private Button SelectCustomer;
        private Button CloseCustomers;

        public Customers()
        {
            InitializeComponent();
            CustomerList.DataSource = Program.DataService.Customers;
        }

        private void InitializeComponent()
        {
            CustomerList = new ListBox { Name = "CustomerList", DisplayMember = "CustomerName", Font = new Font("Segoe UI", 14F), Location = new Point(20, 20), Size = new Size(460, 260) };
            NewCustomerName = new TextBox { Name = "NewCustomerName", Font = new Font("Segoe UI", 14F), Location = new Point(20, 290), Size = new Size(300, 35) };
            AddCustomer = new Button { Name = "AddCustomer", Text = "Neu", Location = new Point(330, 288), Size = new Size(150, 40) };
            SelectCustomer = new Button { Name = "SelectCustomer", Text = "Auswählen", Location = new Point(20, 345), Size = new Size(220, 60) };
            CloseCustomers = new Button { Name = "CloseCustomers", Text = "Schließen", DialogResult = DialogResult.Cancel, Location = new Point(260, 345), Size = new Size(220, 60) };
            AddCustomer.Click += AddCustomer_Click;
            SelectCustomer.Click += SelectCustomer_Click;
            Controls.AddRange(new Control[] { CustomerList, NewCustomerName, AddCustomer, SelectCustomer, CloseCustomers });
            CancelButton = CloseCustomers;
            ClientSize = new Size(500, 420);
            Name = "Customers";
            Text = "Kunden";
            StartPosition = FormStartPosition.CenterParent;
        }

        private void AddCustomer_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(NewCustomerName.Text)) return;

            if (Program.DataService.SaveCustomer(new Customer { CustomerName = NewCustomerName.Text }))
            {
                NewCustomerName.Text = string.Empty;
                CustomerList.DataSource = Program.DataService.Customers;
                CustomerList.SelectedIndex = CustomerList.Items.Count - 1;
            }
        }

        private void SelectCustomer_Click(object sender, EventArgs e)
        {
            if (CustomerList.SelectedItem == null) return;

            Program.DataService.ActiveCustomer = (Customer)CustomerList.SelectedItem;
            DialogResult = DialogResult.OK;
        }
    }
}
