using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace ExpressKasseHandelNet
{
    /// <summary>
    /// Einlage- bzw. Entnahmebeleg (InputOutputReceipt)
    /// </summary>
    public class CashInputOutput : Form
    {
        private TextBox SumText;
        private TextBox CommentText;
        private Button Input;
        private Button Output;
        private Button CloseInputOutput;

        public CashInputOutput()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            SumText = new TextBox { Name = "SumText", Font = new Font("Segoe UI", 20F), Location = new Point(20, 20), Size = new Size(360, 40) };
            CommentText = new TextBox { Name = "CommentText", Font = new Font("Segoe UI", 14F), Location = new Point(20, 75), Size = new Size(360, 35) };
            Input = new Button { Name = "Input", Text = "Einlage", Location = new Point(20, 130), Size = new Size(110, 60) };
            Output = new Button { Name = "Output", Text = "Entnahme", Location = new Point(145, 130), Size = new Size(110, 60) };
            CloseInputOutput = new Button { Name = "CloseInputOutput", Text = "Abbrechen", DialogResult = DialogResult.Cancel, Location = new Point(270, 130), Size = new Size(110, 60) };
            Input.Click += (s, e) => Book(true);
            Output.Click += (s, e) => Book(false);
            Controls.AddRange(new Control[] { SumText, CommentText, Input, Output, CloseInputOutput });
            CancelButton = CloseInputOutput;
            ClientSize = new Size(400, 210);
            Name = "CashInputOutput";
            Text = "Einlage / Entnahme";
            StartPosition = FormStartPosition.CenterParent;
        }

        private void Book(bool input)
        {
            if (!float.TryParse(SumText.Text, NumberStyles.Any, CultureInfo.CurrentCulture, out var sum))
            {
                MessageBox.Show(@"Betrag eingeben");
                return;
            }

            if (Program.DataService.InsertInputOutput(sum, CommentText.Text, input, !input))
                DialogResult = DialogResult.OK;
            else
                MessageBox.Show(@"Beleg konnte nicht erstellt werden");
        }
    }
}
