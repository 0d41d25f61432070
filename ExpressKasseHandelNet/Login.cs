using System;
using System.Drawing;
using System.Windows.Forms;
using IxnoNo;
using ExpressKasseHandelNet.Utilities;

namespace ExpressKasseHandelNet
{
    /// <summary>
    /// Anmeldung mit der Benutzer-PIN am Server; bleibt verborgen offen, solange die Verkaufsseite läuft
    /// </summary>
    public class Login : Form
    {
        private TextBox PinText;
        private Button LoginButton;

        public Login()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.PinText = new TextBox();
            this.LoginButton = new Button();
            this.SuspendLayout();
            this.PinText.Name = "PinText";
            this.PinText.PasswordChar = '*';
            this.PinText.Font = new Font("Segoe UI", 20F);
            this.PinText.Location = new Point(20, 20);
            this.PinText.Size = new Size(300, 40);
            this.LoginButton.Name = "LoginButton";
            this.LoginButton.Text = "Anmelden";
            this.LoginButton.Font = new Font("Segoe UI", 16F);
            this.LoginButton.Location = new Point(20, 80);
            this.LoginButton.Size = new Size(300, 60);
            this.LoginButton.Click += new EventHandler(this.LoginButton_Click);
            this.AcceptButton = this.LoginButton;
            this.ClientSize = new Size(340, 160);
            this.Controls.Add(this.PinText);
            this.Controls.Add(this.LoginButton);
            this.Name = "Login";
            this.Text = "Express Kasse Handel - Anmeldung";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void LoginButton_Click(object sender, EventArgs e)
        {
            string sessionId;
            try
            {
                sessionId = Program.DataService.LoginSession(PinText.Text);
            }
            catch (Exception)
            {
                sessionId = null;
            }

            PinText.Text = string.Empty;
            if (string.IsNullOrEmpty(sessionId) || sessionId == "0")
            {
                MessageBox.Show(@"Anmeldung fehlgeschlagen");
                return;
            }

            // Sofortverkauf: Stornos der Verkaufsseite buchen auf LevelDetailId -120 "SofortVerkauf"
            AsyncHelpers.RunSync(() => Program.DataService.SelectLevelAsync(new Level { Id = -120, Name = "SofortVerkauf" }));
            AsyncHelpers.RunSync(() => Program.DataService.SelectLevelDetailAsync(new LevelDetail { Id = -120, LevelId = -120, Name = "SofortVerkauf" }));
            this.Hide();
            new SalesPage().Show();
        }

        public void SetVisible()
        {
            PinText.Text = string.Empty;
            this.Show();
            PinText.Focus();
        }
    }
}
