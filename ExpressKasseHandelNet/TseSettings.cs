/*
 * Lets an operator choose a TSE drive, enter a client name and PINs/PUKs, then query status,
 * initialize the device or save the settings, all through Program.DataService. On load the
 * controls are filled from the current config, and the initialize and PIN/PUK buttons are disabled
 * once that config marks the TSE as initialized. Initialize and Save both build the same InitTse
 * payload from the controls and the four static PIN/PUK properties.
 */
using ExpressKasseHandelNet.Wrappers;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace ExpressKasseHandelNet {
    public partial class TseSettings : Form {
        /// <summary>
        /// Static, so the four values are shared by every instance of this form and persist for the
        /// life of the process; an empty string is what InitButton_Click treats as not set.
        /// </summary>
        public static string AdminPin { get; set; } = string.Empty;
        public static string AdminPuk { get; set; } = string.Empty;
        public static string TimeAdminPin { get; set; } = string.Empty;
        public static string TimeAdminPuk { get; set; } = string.Empty;
        public TseSettings() {
            InitializeComponent();
        }

        private void TseSettings_Load(object sender, EventArgs e) {
            DriveLetterBox.DisplayMember = "Name";
            // Lists drive root names and drops any whose name contains an uppercase C, so "C:\" is
            // excluded and "D:\" is kept.
            DriveLetterBox.DataSource = DriveInfo.GetDrives().Where(x => !x.Name.Contains("C")).Select(x => x.Name).ToList();
            // Only a non-blank stored path is applied, so a missing value leaves the list's
            // default selection.
            if (!string.IsNullOrWhiteSpace(Program.DataService.CurrentConfig.TsePath)) {
                DriveLetterBox.Text = Program.DataService.CurrentConfig.TsePath;
            }
            ClientIdText.Text = Program.DataService.CurrentConfig.TseClientId;
            UseSwissbit.Checked = Program.DataService.CurrentConfig.SwissbitTse;
            // Status, save and close stay enabled after initialization; only the one-time setup
            // actions are locked.
            if (Program.DataService.CurrentConfig.TseInitialized) {
                InitButton.Enabled = false;
                AdminPinButton.Enabled = false;
                AdminPukButton.Enabled = false;
                TimeAdminPinButton.Enabled = false;
                TimeAdminPukButton.Enabled = false;
            }
        }

        private void CheckStatus_Click(object sender, EventArgs e) {
            try {
                // The checkbox chooses between the Swissbit WORM status and the generic TSE
                // status, and the early return makes sure only one is shown.
                if (UseSwissbit.Checked) {
                    WormStatus status = Program.DataService.GetWormStatus();
                    RichStatusBox.Text = status.ToString();
                    return;
                }
                TseStatus tse = Program.DataService.GetTseStatus();
                RichStatusBox.Text = tse.ToString();
            } catch (Exception ) {
                RichStatusBox.Text = "TSE UNERREICHBAR!";
            }
        }

        private void AdminPinButton_Click(object sender, EventArgs e) {
            // The number tells the popup which secret to edit: 1 admin PIN, 2 admin PUK, 3
            // time-admin PIN, 4 time-admin PUK, matching the four buttons.
            TsePinPopup popup = new TsePinPopup(1, UseSwissbit.Checked);
            popup.ShowDialog();
        }

        private void AdminPukButton_Click(object sender, EventArgs e) {
            TsePinPopup popup = new TsePinPopup(2, UseSwissbit.Checked);
            popup.ShowDialog();
        }

        private void TimeAdminPinButton_Click(object sender, EventArgs e) {
            TsePinPopup popup = new TsePinPopup(3, UseSwissbit.Checked);
            popup.ShowDialog();
        }

        private void TimeAdminPukButton_Click(object sender, EventArgs e) {
            TsePinPopup popup = new TsePinPopup(4, UseSwissbit.Checked);
            popup.ShowDialog();
        }

        private void InitButton_Click(object sender, EventArgs e) {
            if (string.IsNullOrWhiteSpace(DriveLetterBox.Text)) {
                MessageBox.Show("Pfad nicht angegeben");
                return;
            }
            if (string.IsNullOrWhiteSpace(ClientIdText.Text)) {
                MessageBox.Show("Kassenname nicht vergeben");
                return;
            }
            // Unlike the path and name checks, this tests length only, so a PIN of a single space
            // counts as set.
            if (TimeAdminPin.Length == 0 || TimeAdminPuk.Length == 0 || AdminPin.Length == 0 || AdminPuk.Length == 0) {
                MessageBox.Show("Pins und/oder Puks nicht vergeben");
                return;
            }

            // Secrets are sent as UTF-8 bytes, and the current local time goes through
            // DateUtility.ToMillisecondEpoch.
            InitTse init = new InitTse() {
                AdminPin = Encoding.UTF8.GetBytes(AdminPin),
                AdminPuk = Encoding.UTF8.GetBytes(AdminPuk),
                TimeAdminPin = Encoding.UTF8.GetBytes(TimeAdminPin),
                TimeAdminPuk = Encoding.UTF8.GetBytes(TimeAdminPuk),
                DevicePath = DriveLetterBox.Text,
                ClientId = ClientIdText.Text,
                Date = IxnoNo.Utility.DateUtility.ToMillisecondEpoch(DateTime.Now),
                SwissbitTse = UseSwissbit.Checked
            };
            try {
                var result = Program.DataService.FirstRunTse(init);
                RichStatusBox.Text = result.ToString();
            }catch (Exception) {
                RichStatusBox.Text = "Initialisierung fehlgeschlagen, TSE nicht erreichbar";
            }
        }

        private void CancelButton_Click(object sender, EventArgs e) => Close();

        private void SaveButton_Click(object sender, EventArgs e) {
            // Builds the same payload as InitButton_Click but without its checks, so empty PINs
            // reach SaveTseSettings as empty byte arrays.
            InitTse init = new InitTse() {
                AdminPin = Encoding.UTF8.GetBytes(AdminPin),
                AdminPuk = Encoding.UTF8.GetBytes(AdminPuk),
                TimeAdminPin = Encoding.UTF8.GetBytes(TimeAdminPin),
                TimeAdminPuk = Encoding.UTF8.GetBytes(TimeAdminPuk),
                DevicePath = DriveLetterBox.Text,
                ClientId = ClientIdText.Text,
                Date = IxnoNo.Utility.DateUtility.ToMillisecondEpoch(DateTime.Now),
                SwissbitTse = UseSwissbit.Checked
            };
            // A false result shows a message naming an uninitialized or new TSE or wrong
            // credentials as possible causes.
            bool result = Program.DataService.SaveTseSettings(init);
            if (result) {
                MessageBox.Show("Einstellungen gespeichert");
                return;
            }
            MessageBox.Show("Speichern fehlgeschlagen, TSE nicht initialisiert/NEU oder die Anmeldedaten sind fehlerhaft.");
        }
    }
}
