using System;
using System.Drawing;
using System.Windows.Forms;

namespace ExpressKasseHandelNet
{
    /// <summary>
    /// Preiseingabe für Artikel mit freiem Preis; AddProduct liest Price nach DialogResult.OK
    /// </summary>
    public class VariablePriceSelect : Form
    {
        public static string Price { get; set; } = string.Empty;

        private TextBox PriceText;
        private Button Accept;
        private Button Cancel;

        public VariablePriceSelect()
        {
            Price = string.Empty;
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.PriceText = new TextBox();
            this.Accept = new Button();
            this.Cancel = new Button();
            this.SuspendLayout();
            this.PriceText.Name = "PriceText";
            this.PriceText.Font = new Font("Segoe UI", 20F);
            this.PriceText.Location = new Point(20, 20);
            this.PriceText.Size = new Size(300, 40);
            this.Accept.Name = "Accept";
            this.Accept.Text = "OK";
            this.Accept.Location = new Point(20, 80);
            this.Accept.Size = new Size(140, 60);
            this.Accept.Click += new EventHandler(this.Accept_Click);
            this.Cancel.Name = "Cancel";
            this.Cancel.Text = "Abbrechen";
            this.Cancel.DialogResult = DialogResult.Cancel;
            this.Cancel.Location = new Point(180, 80);
            this.Cancel.Size = new Size(140, 60);
            this.AcceptButton = this.Accept;
            this.CancelButton = this.Cancel;
            this.ClientSize = new Size(340, 160);
            this.Controls.Add(this.PriceText);
            this.Controls.Add(this.Accept);
            this.Controls.Add(this.Cancel);
            this.Name = "VariablePriceSelect";
            this.Text = "Preis";
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void Accept_Click(object sender, EventArgs e)
        {
            Price = PriceText.Text;
            this.DialogResult = DialogResult.OK;
        }
    }
}
