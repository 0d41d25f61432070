using System;
using System.Drawing;
using System.Windows.Forms;

namespace ExpressKasseHandelNet
{
    /// <summary>
    /// Eingabe einer TSE-PIN/PUK für TseSettings: 1 Admin-PIN, 2 Admin-PUK, 3 TimeAdmin-PIN, 4 TimeAdmin-PUK
    /// </summary>
    public class TsePinPopup : Form
    {
        private readonly int _kind;
        private TextBox PinText;
        private Button Accept;

        public TsePinPopup(int kind, bool swissbit)
        {
            _kind = kind;
            InitializeComponent();
            Text = (swissbit ? "Swissbit " : "TSE ") + new[] { "Admin-PIN", "Admin-PUK", "TimeAdmin-PIN", "TimeAdmin-PUK" }[kind - 1];
        }

        private void InitializeComponent()
        {
            PinText = new TextBox { Name = "PinText", PasswordChar = '*', Font = new Font("Segoe UI", 20F), Location = new Point(20, 20), Size = new Size(300, 40) };
            Accept = new Button { Name = "Accept", Text = "OK", Location = new Point(20, 80), Size = new Size(300, 60) };
            Accept.Click += Accept_Click;
            Controls.AddRange(new Control[] { PinText, Accept });
            AcceptButton = Accept;
            ClientSize = new Size(340, 160);
            Name = "TsePinPopup";
            StartPosition = FormStartPosition.CenterParent;
        }

        private void Accept_Click(object sender, EventArgs e)
        {
            switch (_kind)
            {
                case 1: TseSettings.AdminPin = PinText.Text; break;
                case 2: TseSettings.AdminPuk = PinText.Text; break;
                case 3: TseSettings.TimeAdminPin = PinText.Text; break;
                case 4: TseSettings.TimeAdminPuk = PinText.Text; break;
            }
            DialogResult = DialogResult.OK;
        }
    }
}
