using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using ExpressKasseHandelNet.HttpUtilities;

namespace ExpressKasseHandelNet
{
    /// <summary>
    /// Büro: Geräte, Bonvorlagen, TSE, Diverse Artikel; das übrige Büro im Browser (RemoteLogin des Servers)
    /// </summary>
    public class OfficeMenu : Form
    {
        public OfficeMenu()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            var panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, Padding = new Padding(20) };
            panel.Controls.Add(MenuButton("OpenDeviceManager", "Geräte", () => new DeviceManager().ShowDialog()));
            panel.Controls.Add(MenuButton("OpenReceiptSettings", "Bonvorlagen", () => new ReceiptSettings().ShowDialog()));
            panel.Controls.Add(MenuButton("OpenTseSettings", "TSE", () => new TseSettings().ShowDialog()));
            panel.Controls.Add(MenuButton("OpenMiscProducts", "Diverse Artikel", () => new MiscProducts().ShowDialog()));
            panel.Controls.Add(MenuButton("OpenBackOffice", "Büro (Browser)", OpenBackOffice));
            panel.Controls.Add(MenuButton("CloseOffice", "Schließen", Close));
            Controls.Add(panel);
            ClientSize = new Size(300, 460);
            Name = "OfficeMenu";
            Text = "Büro";
            StartPosition = FormStartPosition.CenterParent;
        }

        private static Button MenuButton(string name, string text, Action action)
        {
            var button = new Button { Name = name, Text = text, Size = new Size(250, 60) };
            button.Click += (s, e) => action();
            return button;
        }

        private static void OpenBackOffice()
        {
            try
            {
                Process.Start(new ProcessStartInfo("http://" + RestCommunication.ServerUrl + ":8001/RemoteLogin?me=" + Program.DataService.SessionId) { UseShellExecute = true });
            }
            catch (Exception)
            {
                MessageBox.Show(@"Kein Browser gefunden");
            }
        }
    }
}
