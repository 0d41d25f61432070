using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using IxnoNo;

namespace ExpressKasseHandelNet
{
    /// <summary>
    /// Belegjournal: Beleg nach Nummer suchen, nachdrucken, stornieren
    /// </summary>
    public class Journal : Form
    {
        private TextBox LookupText;
        private DataGridView ReceiptGrid;
        private Button Reprint;
        private Button CancelSelectedReceipt;
        private Button CloseJournal;

        public Journal()
        {
            InitializeComponent();
            Shown += (s, e) => FillReceipts();
        }

        private void InitializeComponent()
        {
            LookupText = new TextBox { Name = "LookupText", Font = new Font("Segoe UI", 14F), Location = new Point(20, 20), Size = new Size(560, 35) };
            ReceiptGrid = new DataGridView
            {
                Name = "ReceiptGrid", Location = new Point(20, 65), Size = new Size(560, 300), ReadOnly = true, AllowUserToAddRows = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect, MultiSelect = false, AutoGenerateColumns = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill
            };
            ReceiptGrid.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = "ReceiptNumber", HeaderText = "Beleg" });
            ReceiptGrid.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = "PersonnelName", HeaderText = "Bediener" });
            ReceiptGrid.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = "PaymentMode", HeaderText = "Zahlart" });
            ReceiptGrid.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = "Summ", HeaderText = "Summe", DefaultCellStyle = new DataGridViewCellStyle { Format = "N2" } });
            Reprint = new Button { Name = "Reprint", Text = "Nachdruck", Location = new Point(20, 380), Size = new Size(180, 60) };
            CancelSelectedReceipt = new Button { Name = "CancelSelectedReceipt", Text = "Stornieren", Location = new Point(210, 380), Size = new Size(180, 60) };
            CloseJournal = new Button { Name = "CloseJournal", Text = "Schließen", DialogResult = DialogResult.Cancel, Location = new Point(400, 380), Size = new Size(180, 60) };
            LookupText.TextChanged += (s, e) => FillReceipts();
            Reprint.Click += Reprint_Click;
            CancelSelectedReceipt.Click += CancelSelectedReceipt_Click;
            Controls.AddRange(new Control[] { LookupText, ReceiptGrid, Reprint, CancelSelectedReceipt, CloseJournal });
            CancelButton = CloseJournal;
            ClientSize = new Size(600, 460);
            Name = "Journal";
            Text = "Journal";
            StartPosition = FormStartPosition.CenterParent;
        }

        private void FillReceipts()
        {
            var receipts = Program.DataService.GetPayments() ?? new System.Collections.Generic.List<PaidOrders>();
            ReceiptGrid.DataSource = receipts.Where(x => x.ReceiptNumber != null && x.ReceiptNumber.Contains(LookupText.Text))
                .OrderByDescending(x => x.Date).ToList();
        }

        private PaidOrders SelectedReceipt => ReceiptGrid.SelectedRows.Count == 0 ? null : (PaidOrders)ReceiptGrid.SelectedRows[0].DataBoundItem;

        private void Reprint_Click(object sender, EventArgs e)
        {
            if (SelectedReceipt == null || !int.TryParse(SelectedReceipt.ReceiptNumber, out var number)) return;

            Program.DataService.ReprintReceiptByReceiptNumber(number);
        }

        private void CancelSelectedReceipt_Click(object sender, EventArgs e)
        {
            if (!Program.DataService.ActiveUser.CanCancelOrders)
            {
                MessageBox.Show(@"Der Nutzer ist hierzu nicht berechtigt");
                return;
            }

            if (SelectedReceipt == null || !int.TryParse(SelectedReceipt.ReceiptNumber, out var number)) return;

            if (MessageBox.Show(@"Beleg " + number + @" stornieren?", @"Storno", MessageBoxButtons.YesNo) != DialogResult.Yes) return;

            Program.DataService.AcceptReturn(number);
            FillReceipts();
        }
    }
}
