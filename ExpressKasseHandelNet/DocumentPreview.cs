using System;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ExpressKasseHandelNet.HttpUtilities;

namespace ExpressKasseHandelNet
{
    /// <summary>
    /// Vorschau eines Druckauftrags (z. B. Z-Abschlag); Drucken schickt ihn an /print des Geräte-Listeners
    /// </summary>
    public class DocumentPreview : Form
    {
        private readonly PrintRequest _request;
        private TextBox PreviewText;
        private Button PrintDocument;
        private Button ClosePreview;

        public DocumentPreview(PrintRequest request, bool printable)
        {
            _request = request;
            InitializeComponent();
            PrintDocument.Visible = printable;
            var text = request?.Payload == null ? string.Empty : Encoding.GetEncoding(850).GetString(request.Payload);
            // Steuerzeichen des Bondruckers (ESC/GS-Folgen) nicht anzeigen
            PreviewText.Text = new string(text.Where(c => c == '\n' || !char.IsControl(c)).ToArray()).Replace("\n", Environment.NewLine);
        }

        private void InitializeComponent()
        {
            PreviewText = new TextBox { Name = "PreviewText", Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Font = new Font(FontFamily.GenericMonospace, 11F), Location = new Point(20, 20), Size = new Size(460, 500) };
            PrintDocument = new Button { Name = "PrintDocument", Text = "Drucken", Location = new Point(20, 535), Size = new Size(220, 60) };
            ClosePreview = new Button { Name = "ClosePreview", Text = "Schließen", DialogResult = DialogResult.Cancel, Location = new Point(260, 535), Size = new Size(220, 60) };
            PrintDocument.Click += PrintDocument_Click;
            Controls.AddRange(new Control[] { PreviewText, PrintDocument, ClosePreview });
            CancelButton = ClosePreview;
            ClientSize = new Size(500, 610);
            Name = "DocumentPreview";
            Text = "Vorschau";
            StartPosition = FormStartPosition.CenterParent;
        }

        private void PrintDocument_Click(object sender, EventArgs e)
        {
            if (_request?.Payload == null) return;

            try
            {
                RestCommunication.PostToListener(_request, "print");
                Close();
            }
            catch (Exception)
            {
                MessageBox.Show(@"Drucken fehlgeschlagen");
            }
        }
    }
}
