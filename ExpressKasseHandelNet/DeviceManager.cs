/*
 * Windows Forms screen for editing device settings: printers, customer display, cash drawer,
 * camera and TCP display endpoints, the Zvt serial terminal and the TSE QR print flag. The
 * constructor fetches a DeviceManagerModel from Program.DataService and copies it into the
 * controls with LoadSettingsFromModel. Saving copies the controls back with LoadSettingsIntoModel,
 * passes the model to SaveDeviceSettings, then reloads the controls from the returned model. Both
 * loading paths are skipped when the model has no installed printers. The test buttons send a test
 * page for the selected name, or for the terminal a one-cent payment built from the stored config.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO.Ports;
using System.Linq;
using System.Windows.Forms;
using ExpressKasseHandelNet.HttpUtilities.Services;
using ExpressKasseHandelNet.Properties;
using ExpressKasseHandelNet.Utilities;
using ExpressKasseHandelNet.Wrappers;

namespace ExpressKasseHandelNet
{
    public class DeviceManager : Form
    {
        private System.ComponentModel.IContainer components;
        private Label label5;
        private Label label6;
        private Label label7;
        private Label label8;
        private Label label9;
        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;
        private Button button8;
        private Button button9;
        private GroupBox groupBox1;
        private GroupBox groupBox2;
        private Button button11;
        private Button button10;
        private Button button14;
        private TextBox CameraPort;
        private TextBox CameraIp;
        private Button TestCashDrawer;
        private Button TestCustomerDisplay;
        private Button TestSecondaryPrinter;
        private Button TestMainPrinter;
        private ComboBox CashDrawer;
        private ComboBox CustomerDisplay;
        private ComboBox SecondPrinter;
        private ComboBox MainPrinter;
        private CheckBox UseTcpCustomerDisplay;
        private TextBox TcpCustomerDisplayHost;
        private CheckBox EnableZvt;
        private CheckBox UseTcpOrderStatusMonitor;
        private TextBox TcpOrderStatusMonitorPort;
        private ComboBox ZvtPort;
        private TextBox TcpCustomerDisplayPort;
        private Button SaveDeviceSettings;
        private TextBox TcpOrderStatusMonitorHost;
        private Button ButtonClose;
        private TableLayoutPanel SettingsLayoutPanel;
        private CheckBox EnableCamera;
        private TableLayoutPanel ControlButtonLayoutPanel;
        private TableLayoutPanel StructureLayoutPanel;
        private CheckBox PrintTseQr;
        private ComboBox ZvtBaud;
        private ComboBox ZvtStopBits;
        private Label label10;
        private Label label11;
        private Label label12;
        private Label label13;

        /// <summary>
        /// Read by both copy methods; after each save it is replaced by whatever model the data
        /// service returns.
        /// </summary>
        private DeviceManagerModel Model { get; set; }

        /// <summary>
        /// Each combo box is bound first and then given its Text, so a stored name can be matched
        /// against the bound entries; all other controls are copied directly from the model.
        /// </summary>
        private void LoadSettingsFromModel()
        {
            MainPrinter.DataSource = Model.AvailablePrinters;
            MainPrinter.DisplayMember = "PrinterName";
            // The null-conditional yields null when no installed printer carries the configured
            // default printer id, so no stored handle is applied.
            MainPrinter.Text = Model.InstalledPrinters.FirstOrDefault(x => x.PrinterId == Program.DataService.CurrentConfig.DefaultPrinterId)?.PrinterHandle;

            // A separate list copy is bound here because two controls bound to the same list
            // object in one BindingContext share a CurrencyManager, and picking a printer in one
            // box would move the other.
            SecondPrinter.DataSource = new List<WrapedPrinterName>(Model.AvailablePrinters);
            SecondPrinter.DisplayMember = "PrinterName";
            SecondPrinter.Text = Model.InstalledPrinters.FirstOrDefault(x => x.PrinterId == Program.DataService.CurrentConfig.SecondaryPrinterId)?.PrinterHandle;
            
            CustomerDisplay.DataSource = Model.CustomerDisplays;
            CustomerDisplay.DisplayMember = "PrinterName";
            CustomerDisplay.Text = Model.CustomerDisplayName;

            CashDrawer.DataSource = Model.CashDrawerPorts;
            CashDrawer.DisplayMember = "PrinterName";
            CashDrawer.Text = Model.CashDrawerPort;

            // The baud choices are fixed strings, and the model value is matched against them as
            // text.
            ZvtBaud.DataSource = new[] { "9600", "14400", "19200", "38400", "57600", "115200" };
            ZvtBaud.Text = Model.ZvtBaud;

            ZvtStopBits.DataSource = new[] { "1", "1.5", "2", "0" };
            ZvtStopBits.Text = Model.ZvtStopBits;

            // The port list is read again on every load from the serial ports present on this
            // machine.
            ZvtPort.DataSource = SerialPort.GetPortNames();
            ZvtPort.Text = Model.ZvtPort;

            EnableCamera.Checked = Model.UseTcpCammeraController;
            CameraIp.Text = Model.TcpCameraControllerHost;
            CameraPort.Text = Model.TcpCameraControllerPort;

            UseTcpCustomerDisplay.Checked = Model.UseTcpCustomerDisplay;
            TcpCustomerDisplayHost.Text = Model.TcpCustomerDisplayHost;
            TcpCustomerDisplayPort.Text = Model.TcpCustomerDisplayPort;

            UseTcpOrderStatusMonitor.Checked = Model.UseTcpOrderStatusDisplay;
            TcpOrderStatusMonitorHost.Text = Model.TcpOrderStatusDisplayHost;
            TcpOrderStatusMonitorPort.Text = Model.TcpOrderStatusDisplayPort;

            EnableZvt.Checked = Model.EnableZvt;

            PrintTseQr.Checked = Model.PrintTseQr;
        }

        /// <summary>
        /// Reverse of LoadSettingsFromModel: it writes the control values into Model but does not
        /// persist them; SaveDeviceSettings_Click does that afterwards.
        /// </summary>
        private void LoadSettingsIntoModel()
        {
            try
            {
                // First throws when no installed printer has the configured id. Because both
                // assignments share one try, a failed default-printer lookup also skips the
                // secondary printer.
                Model.InstalledPrinters.First(x => x.PrinterId == Program.DataService.CurrentConfig.DefaultPrinterId).PrinterHandle = MainPrinter.Text;
                Model.InstalledPrinters.First(x => x.PrinterId == Program.DataService.CurrentConfig.SecondaryPrinterId).PrinterHandle = SecondPrinter.Text;
            }
            catch (Exception)
            {
                //Continue, but leave SettingsAlone
            }            
            // These assignments run whether or not the printer block threw.
            Model.CustomerDisplayName = CustomerDisplay.Text;
            Model.CashDrawerPort = CashDrawer.Text;
            Model.UseTcpCammeraController = EnableCamera.Checked;
            Model.TcpCameraControllerHost = CameraIp.Text;
            Model.TcpCameraControllerPort = CameraPort.Text;
            Model.UseTcpCustomerDisplay = UseTcpCustomerDisplay.Checked;
            Model.TcpCustomerDisplayHost = TcpCustomerDisplayHost.Text;
            Model.TcpCustomerDisplayPort = TcpCustomerDisplayPort.Text;
            Model.UseTcpOrderStatusDisplay = UseTcpOrderStatusMonitor.Checked;
            Model.TcpOrderStatusDisplayHost = TcpOrderStatusMonitorHost.Text;
            Model.TcpOrderStatusDisplayPort = TcpOrderStatusMonitorPort.Text;
            Model.EnableZvt = EnableZvt.Checked;
            Model.ZvtPort = ZvtPort.Text;
            Model.PrintTseQr = PrintTseQr.Checked;
            Model.ZvtBaud = ZvtBaud.Text;
            Model.ZvtStopBits = ZvtStopBits.Text;
        }

        /// <summary>
        /// InitializeComponent must come first, since LoadSettingsFromModel writes into controls
        /// created there.
        /// </summary>
        public DeviceManager()
        {
            InitializeComponent();
            Model = Program.DataService.GetDeviceManger();
            // With no installed printers, the controls stay unbound and empty.
            if (Model.InstalledPrinters.Length != 0)
            {
                LoadSettingsFromModel();
            }
        }

        /// <summary>
        /// Uses the same guard as the constructor, so with no installed printers nothing is copied
        /// or saved.
        /// </summary>
        private void SaveDeviceSettings_Click(object sender, EventArgs e)
        {
            if (Model.InstalledPrinters.Length == 0)
            {
                return;
            }

            LoadSettingsIntoModel();            
            // The returned model replaces the current one, so the reload below shows what the
            // service produced rather than what was typed.
            Model = Program.DataService.SaveDeviceSettings(Model);
            if (Model.InstalledPrinters.Length != 0)
            {
                LoadSettingsFromModel();
            }
        }

        private void ButtonClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void DeviceManager_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Any exception from opening the on-screen keyboard is turned into a message box rather
        /// than propagated.
        /// </summary>
        private void ShowKeyboard_Click(object sender, EventArgs e)
        {
            try
            {
                UiHelpers.ShowKeyboard();
            }
            catch (Exception)
            {
                MessageBox.Show("Virtuelle Tastatur nicht gefunden");                
            }            
        }
        /// <summary>
        /// Only PrinterName is set, taken from the combo text; an empty selection passes an empty
        /// name.
        /// </summary>
        private void TestMainPrinter_Click(object sender, EventArgs e)
        {
            Program.DataService.PrintTestPage(new WrapedPrinterName(){PrinterName = MainPrinter.Text});
        }

        private void TestSecondaryPrinter_Click(object sender, EventArgs e)
        {
            Program.DataService.PrintTestPage(new WrapedPrinterName() { PrinterName = SecondPrinter.Text });
        }

        private void TestCustomerDisplay_Click(object sender, EventArgs e)
        {
            Program.DataService.PrintTestPage(new WrapedPrinterName() { PrinterName = CustomerDisplay.Text });
        }

        private void TestCashDrawer_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The request reads CurrentConfig, not the form, so unsaved edits are not tested.
        /// int.Parse throws FormatException if the stored ZvtBaud is not numeric, and nothing here
        /// catches it. PaymentSum 1 matches the one-cent amount announced in the prompt.
        /// </summary>
        private void TestTerminal_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Es wird eine Testzahlung von einem Cent an das Terminal gesended, \r\nBitte die Zahlung auf dem Terminal abbrechen und warten", @"Terminal Test", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                var request = new EcContainer()
                {
                    BaudRate = int.Parse(Program.DataService.CurrentConfig.ZvtBaud),
                    NetworkZvt = Program.DataService.CurrentConfig.NetworkZvt,
                    ZvtIpAddress = Program.DataService.CurrentConfig.ZvtIpAddress,
                    PaymentSum = 1,
                    Port = Program.DataService.CurrentConfig.EcTerminalPort,
                    ZvtNetworkPort = Program.DataService.CurrentConfig.ZvtNetworkPort
                };

                Program.DataService.SendEcPaymentRequest(request);
            }
        }

        /// <summary>
        /// Disposes the designer container only on an explicit dispose, then lets the base Form
        /// release its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout: a two-column outer table holds the 4-column, 18-row settings table
        /// and the close/save button column. Layout is suspended while controls are added and
        /// resumed at the end.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeviceManager));
            this.MainPrinter = new ComboBox();
            this.SecondPrinter = new ComboBox();
            this.CustomerDisplay = new ComboBox();
            this.CashDrawer = new ComboBox();
            this.TestMainPrinter = new Button();
            this.TestSecondaryPrinter = new Button();
            this.TestCustomerDisplay = new Button();
            this.TestCashDrawer = new Button();
            this.label1 = new Label();
            this.label2 = new Label();
            this.label3 = new Label();
            this.label4 = new Label();
            this.CameraIp = new TextBox();
            this.TcpCustomerDisplayHost = new TextBox();
            this.UseTcpCustomerDisplay = new CheckBox();
            this.button8 = new Button();
            this.button9 = new Button();
            this.groupBox1 = new GroupBox();
            this.SettingsLayoutPanel = new TableLayoutPanel();
            this.label9 = new Label();
            this.label8 = new Label();
            this.label7 = new Label();
            this.label6 = new Label();
            this.EnableCamera = new CheckBox();
            this.button10 = new Button();
            this.ZvtPort = new ComboBox();
            this.button11 = new Button();
            this.TcpOrderStatusMonitorPort = new TextBox();
            this.EnableZvt = new CheckBox();
            this.TcpOrderStatusMonitorHost = new TextBox();
            this.button14 = new Button();
            this.TcpCustomerDisplayPort = new TextBox();
            this.UseTcpOrderStatusMonitor = new CheckBox();
            this.CameraPort = new TextBox();
            this.PrintTseQr = new CheckBox();
            this.ZvtBaud = new ComboBox();
            this.ZvtStopBits = new ComboBox();
            this.label5 = new Label();
            this.groupBox2 = new GroupBox();
            this.ControlButtonLayoutPanel = new TableLayoutPanel();
            this.SaveDeviceSettings = new Button();
            this.ButtonClose = new Button();
            this.StructureLayoutPanel = new TableLayoutPanel();
            this.label12 = new Label();
            this.label13 = new Label();
            this.groupBox1.SuspendLayout();
            this.SettingsLayoutPanel.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.ControlButtonLayoutPanel.SuspendLayout();
            this.StructureLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // MainPrinter
            // 
            this.SettingsLayoutPanel.SetColumnSpan(this.MainPrinter, 3);
            this.MainPrinter.Dock = DockStyle.Fill;
            this.MainPrinter.DropDownStyle = ComboBoxStyle.DropDownList;
            this.MainPrinter.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.MainPrinter.FormattingEnabled = true;
            this.MainPrinter.Location = new Point(3, 44);
            this.MainPrinter.Name = "MainPrinter";
            this.MainPrinter.Size = new Size(443, 29);
            this.MainPrinter.TabIndex = 0;
            // 
            // SecondPrinter
            // 
            this.SettingsLayoutPanel.SetColumnSpan(this.SecondPrinter, 3);
            this.SecondPrinter.Dock = DockStyle.Fill;
            this.SecondPrinter.DropDownStyle = ComboBoxStyle.DropDownList;
            this.SecondPrinter.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.SecondPrinter.FormattingEnabled = true;
            this.SecondPrinter.Location = new Point(3, 101);
            this.SecondPrinter.Name = "SecondPrinter";
            this.SecondPrinter.Size = new Size(443, 29);
            this.SecondPrinter.TabIndex = 1;
            // 
            // CustomerDisplay
            // 
            this.SettingsLayoutPanel.SetColumnSpan(this.CustomerDisplay, 3);
            this.CustomerDisplay.Dock = DockStyle.Fill;
            this.CustomerDisplay.DropDownStyle = ComboBoxStyle.DropDownList;
            this.CustomerDisplay.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.CustomerDisplay.FormattingEnabled = true;
            this.CustomerDisplay.Location = new Point(3, 157);
            this.CustomerDisplay.Name = "CustomerDisplay";
            this.CustomerDisplay.Size = new Size(443, 29);
            this.CustomerDisplay.TabIndex = 2;
            // 
            // CashDrawer
            // 
            this.SettingsLayoutPanel.SetColumnSpan(this.CashDrawer, 3);
            this.CashDrawer.Dock = DockStyle.Fill;
            this.CashDrawer.DropDownStyle = ComboBoxStyle.DropDownList;
            this.CashDrawer.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.CashDrawer.FormattingEnabled = true;
            this.CashDrawer.Location = new Point(3, 213);
            this.CashDrawer.Name = "CashDrawer";
            this.CashDrawer.Size = new Size(443, 29);
            this.CashDrawer.TabIndex = 3;
            // 
            // TestMainPrinter
            // 
            this.TestMainPrinter.BackColor = Color.Gray;
            this.TestMainPrinter.Dock = DockStyle.Fill;
            this.TestMainPrinter.FlatStyle = FlatStyle.Flat;
            this.TestMainPrinter.Font = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.TestMainPrinter.ForeColor = Color.White;
            this.TestMainPrinter.Location = new Point(449, 41);
            this.TestMainPrinter.Margin = new Padding(0);
            this.TestMainPrinter.Name = "TestMainPrinter";
            this.TestMainPrinter.Size = new Size(115, 35);
            this.TestMainPrinter.TabIndex = 4;
            this.TestMainPrinter.Text = "&TEST";
            this.TestMainPrinter.UseVisualStyleBackColor = false;
            this.TestMainPrinter.Click += new EventHandler(this.TestMainPrinter_Click);
            // 
            // TestSecondaryPrinter
            // 
            this.TestSecondaryPrinter.BackColor = Color.Gray;
            this.TestSecondaryPrinter.Dock = DockStyle.Fill;
            this.TestSecondaryPrinter.FlatStyle = FlatStyle.Flat;
            this.TestSecondaryPrinter.Font = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.TestSecondaryPrinter.ForeColor = Color.White;
            this.TestSecondaryPrinter.Location = new Point(449, 98);
            this.TestSecondaryPrinter.Margin = new Padding(0);
            this.TestSecondaryPrinter.Name = "TestSecondaryPrinter";
            this.TestSecondaryPrinter.Size = new Size(115, 35);
            this.TestSecondaryPrinter.TabIndex = 5;
            this.TestSecondaryPrinter.Text = "&TEST";
            this.TestSecondaryPrinter.UseVisualStyleBackColor = false;
            this.TestSecondaryPrinter.Click += new EventHandler(this.TestSecondaryPrinter_Click);
            // 
            // TestCustomerDisplay
            // 
            this.TestCustomerDisplay.BackColor = Color.Gray;
            this.TestCustomerDisplay.Dock = DockStyle.Fill;
            this.TestCustomerDisplay.FlatStyle = FlatStyle.Flat;
            this.TestCustomerDisplay.Font = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.TestCustomerDisplay.ForeColor = Color.White;
            this.TestCustomerDisplay.Location = new Point(449, 154);
            this.TestCustomerDisplay.Margin = new Padding(0);
            this.TestCustomerDisplay.Name = "TestCustomerDisplay";
            this.TestCustomerDisplay.Size = new Size(115, 35);
            this.TestCustomerDisplay.TabIndex = 6;
            this.TestCustomerDisplay.Text = "&TEST";
            this.TestCustomerDisplay.UseVisualStyleBackColor = false;
            this.TestCustomerDisplay.Click += new EventHandler(this.TestCustomerDisplay_Click);
            // 
            // TestCashDrawer
            // 
            this.TestCashDrawer.BackColor = Color.Gray;
            this.TestCashDrawer.Dock = DockStyle.Fill;
            this.TestCashDrawer.FlatStyle = FlatStyle.Flat;
            this.TestCashDrawer.Font = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.TestCashDrawer.ForeColor = Color.White;
            this.TestCashDrawer.Location = new Point(449, 210);
            this.TestCashDrawer.Margin = new Padding(0);
            this.TestCashDrawer.Name = "TestCashDrawer";
            this.TestCashDrawer.Size = new Size(115, 35);
            this.TestCashDrawer.TabIndex = 7;
            this.TestCashDrawer.Text = "&TEST";
            this.TestCashDrawer.UseVisualStyleBackColor = false;
            this.TestCashDrawer.Click += new EventHandler(this.TestCashDrawer_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Dock = DockStyle.Bottom;
            this.label1.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new Point(3, 20);
            this.label1.Name = "label1";
            this.label1.Size = new Size(219, 21);
            this.label1.TabIndex = 9;
            this.label1.Text = "Bondrucker";
            // 
            // label2
            // 
            this.label2.Anchor = AnchorStyles.Left;
            this.label2.AutoSize = true;
            this.label2.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new Point(3, 76);
            this.label2.Name = "label2";
            this.label2.Size = new Size(146, 21);
            this.label2.TabIndex = 10;
            this.label2.Text = "Lieferscheindrucker";
            // 
            // label3
            // 
            this.label3.Anchor = AnchorStyles.Left;
            this.label3.AutoSize = true;
            this.label3.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new Point(3, 133);
            this.label3.Name = "label3";
            this.label3.Size = new Size(112, 21);
            this.label3.TabIndex = 11;
            this.label3.Text = "Kundendisplay";
            // 
            // label4
            // 
            this.label4.Anchor = AnchorStyles.Left;
            this.label4.AutoSize = true;
            this.label4.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new Point(3, 189);
            this.label4.Name = "label4";
            this.label4.Size = new Size(71, 21);
            this.label4.TabIndex = 12;
            this.label4.Text = "Geldlade";
            // 
            // CameraIp
            // 
            this.SettingsLayoutPanel.SetColumnSpan(this.CameraIp, 2);
            this.CameraIp.Dock = DockStyle.Fill;
            this.CameraIp.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.CameraIp.Location = new Point(3, 279);
            this.CameraIp.Name = "CameraIp";
            this.CameraIp.Size = new Size(331, 29);
            this.CameraIp.TabIndex = 20;
            // 
            // TcpCustomerDisplayHost
            // 
            this.SettingsLayoutPanel.SetColumnSpan(this.TcpCustomerDisplayHost, 2);
            this.TcpCustomerDisplayHost.Dock = DockStyle.Fill;
            this.TcpCustomerDisplayHost.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.TcpCustomerDisplayHost.Location = new Point(3, 345);
            this.TcpCustomerDisplayHost.Name = "TcpCustomerDisplayHost";
            this.TcpCustomerDisplayHost.Size = new Size(331, 29);
            this.TcpCustomerDisplayHost.TabIndex = 21;
            // 
            // UseTcpCustomerDisplay
            // 
            this.UseTcpCustomerDisplay.Anchor = AnchorStyles.Left;
            this.UseTcpCustomerDisplay.AutoSize = true;
            this.SettingsLayoutPanel.SetColumnSpan(this.UseTcpCustomerDisplay, 2);
            this.UseTcpCustomerDisplay.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.UseTcpCustomerDisplay.Location = new Point(3, 314);
            this.UseTcpCustomerDisplay.Name = "UseTcpCustomerDisplay";
            this.UseTcpCustomerDisplay.Size = new Size(159, 25);
            this.UseTcpCustomerDisplay.TabIndex = 23;
            this.UseTcpCustomerDisplay.Text = "MultimediaDisplay";
            this.UseTcpCustomerDisplay.UseVisualStyleBackColor = true;
            // 
            // button8
            // 
            this.button8.BackColor = Color.Gray;
            this.button8.Dock = DockStyle.Fill;
            this.button8.FlatStyle = FlatStyle.Flat;
            this.button8.Font = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.button8.ForeColor = Color.White;
            this.button8.Location = new Point(449, 342);
            this.button8.Margin = new Padding(0);
            this.button8.Name = "button8";
            this.button8.Size = new Size(115, 35);
            this.button8.TabIndex = 25;
            this.button8.Text = "&TEST";
            this.button8.UseVisualStyleBackColor = false;
            // 
            // button9
            // 
            this.button9.BackColor = Color.Gray;
            this.button9.Dock = DockStyle.Fill;
            this.button9.FlatStyle = FlatStyle.Flat;
            this.button9.Font = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.button9.ForeColor = Color.White;
            this.button9.Location = new Point(449, 276);
            this.button9.Margin = new Padding(0);
            this.button9.Name = "button9";
            this.button9.Size = new Size(115, 35);
            this.button9.TabIndex = 24;
            this.button9.Text = "&TEST";
            this.button9.UseVisualStyleBackColor = false;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.SettingsLayoutPanel);
            this.groupBox1.Dock = DockStyle.Fill;
            this.groupBox1.Location = new Point(3, 3);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(570, 625);
            this.groupBox1.TabIndex = 26;
            this.groupBox1.TabStop = false;
            // 
            // SettingsLayoutPanel
            // 
            this.SettingsLayoutPanel.ColumnCount = 4;
            this.SettingsLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 40F));
            this.SettingsLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 20F));
            this.SettingsLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 20F));
            this.SettingsLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 20F));
            this.SettingsLayoutPanel.Controls.Add(this.label9, 2, 2);
            this.SettingsLayoutPanel.Controls.Add(this.label8, 1, 2);
            this.SettingsLayoutPanel.Controls.Add(this.label7, 2, 0);
            this.SettingsLayoutPanel.Controls.Add(this.label6, 1, 0);
            this.SettingsLayoutPanel.Controls.Add(this.EnableCamera, 0, 8);
            this.SettingsLayoutPanel.Controls.Add(this.button10, 3, 16);
            this.SettingsLayoutPanel.Controls.Add(this.ZvtPort, 0, 16);
            this.SettingsLayoutPanel.Controls.Add(this.button11, 3, 13);
            this.SettingsLayoutPanel.Controls.Add(this.TcpOrderStatusMonitorPort, 2, 13);
            this.SettingsLayoutPanel.Controls.Add(this.EnableZvt, 0, 14);
            this.SettingsLayoutPanel.Controls.Add(this.TcpOrderStatusMonitorHost, 0, 13);
            this.SettingsLayoutPanel.Controls.Add(this.button14, 3, 0);
            this.SettingsLayoutPanel.Controls.Add(this.label1, 0, 0);
            this.SettingsLayoutPanel.Controls.Add(this.TcpCustomerDisplayPort, 2, 11);
            this.SettingsLayoutPanel.Controls.Add(this.UseTcpOrderStatusMonitor, 0, 12);
            this.SettingsLayoutPanel.Controls.Add(this.MainPrinter, 0, 1);
            this.SettingsLayoutPanel.Controls.Add(this.CameraPort, 2, 9);
            this.SettingsLayoutPanel.Controls.Add(this.TestMainPrinter, 3, 1);
            this.SettingsLayoutPanel.Controls.Add(this.SecondPrinter, 0, 3);
            this.SettingsLayoutPanel.Controls.Add(this.button8, 3, 11);
            this.SettingsLayoutPanel.Controls.Add(this.label2, 0, 2);
            this.SettingsLayoutPanel.Controls.Add(this.TestSecondaryPrinter, 3, 3);
            this.SettingsLayoutPanel.Controls.Add(this.label3, 0, 4);
            this.SettingsLayoutPanel.Controls.Add(this.TcpCustomerDisplayHost, 0, 11);
            this.SettingsLayoutPanel.Controls.Add(this.UseTcpCustomerDisplay, 0, 10);
            this.SettingsLayoutPanel.Controls.Add(this.button9, 3, 9);
            this.SettingsLayoutPanel.Controls.Add(this.CustomerDisplay, 0, 5);
            this.SettingsLayoutPanel.Controls.Add(this.TestCustomerDisplay, 3, 5);
            this.SettingsLayoutPanel.Controls.Add(this.label4, 0, 6);
            this.SettingsLayoutPanel.Controls.Add(this.CashDrawer, 0, 7);
            this.SettingsLayoutPanel.Controls.Add(this.CameraIp, 0, 9);
            this.SettingsLayoutPanel.Controls.Add(this.TestCashDrawer, 3, 7);
            this.SettingsLayoutPanel.Controls.Add(this.PrintTseQr, 0, 17);
            this.SettingsLayoutPanel.Controls.Add(this.ZvtBaud, 1, 16);
            this.SettingsLayoutPanel.Controls.Add(this.ZvtStopBits, 2, 16);
            this.SettingsLayoutPanel.Controls.Add(this.label5, 1, 15);
            this.SettingsLayoutPanel.Controls.Add(this.label12, 0, 15);
            this.SettingsLayoutPanel.Controls.Add(this.label13, 2, 15);
            this.SettingsLayoutPanel.Dock = DockStyle.Fill;
            this.SettingsLayoutPanel.Location = new Point(3, 16);
            this.SettingsLayoutPanel.Name = "SettingsLayoutPanel";
            this.SettingsLayoutPanel.RowCount = 18;
            this.SettingsLayoutPanel.RowStyles.Add(new RowStyle());
            this.SettingsLayoutPanel.RowStyles.Add(new RowStyle());
            this.SettingsLayoutPanel.RowStyles.Add(new RowStyle());
            this.SettingsLayoutPanel.RowStyles.Add(new RowStyle());
            this.SettingsLayoutPanel.RowStyles.Add(new RowStyle());
            this.SettingsLayoutPanel.RowStyles.Add(new RowStyle());
            this.SettingsLayoutPanel.RowStyles.Add(new RowStyle());
            this.SettingsLayoutPanel.RowStyles.Add(new RowStyle());
            this.SettingsLayoutPanel.RowStyles.Add(new RowStyle());
            this.SettingsLayoutPanel.RowStyles.Add(new RowStyle());
            this.SettingsLayoutPanel.RowStyles.Add(new RowStyle());
            this.SettingsLayoutPanel.RowStyles.Add(new RowStyle());
            this.SettingsLayoutPanel.RowStyles.Add(new RowStyle());
            this.SettingsLayoutPanel.RowStyles.Add(new RowStyle());
            this.SettingsLayoutPanel.RowStyles.Add(new RowStyle());
            this.SettingsLayoutPanel.RowStyles.Add(new RowStyle());
            this.SettingsLayoutPanel.RowStyles.Add(new RowStyle());
            this.SettingsLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.SettingsLayoutPanel.Size = new Size(564, 606);
            this.SettingsLayoutPanel.TabIndex = 28;
            // 
            // label9
            // 
            this.label9.Location = new Point(340, 76);
            this.label9.Name = "label9";
            this.label9.Size = new Size(106, 22);
            this.label9.TabIndex = 46;
            this.label9.Text = "label9";
            // 
            // label8
            // 
            this.label8.Location = new Point(228, 76);
            this.label8.Name = "label8";
            this.label8.Size = new Size(106, 22);
            this.label8.TabIndex = 45;
            this.label8.Text = "label8";
            // 
            // label7
            // 
            this.label7.Location = new Point(340, 0);
            this.label7.Name = "label7";
            this.label7.Size = new Size(106, 22);
            this.label7.TabIndex = 44;
            this.label7.Text = "label7";
            // 
            // label6
            // 
            this.label6.Location = new Point(228, 0);
            this.label6.Name = "label6";
            this.label6.Size = new Size(106, 22);
            this.label6.TabIndex = 43;
            this.label6.Text = "label6";
            // 
            // EnableCamera
            // 
            this.EnableCamera.Anchor = AnchorStyles.Left;
            this.EnableCamera.AutoSize = true;
            this.SettingsLayoutPanel.SetColumnSpan(this.EnableCamera, 2);
            this.EnableCamera.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.EnableCamera.Location = new Point(3, 248);
            this.EnableCamera.Name = "EnableCamera";
            this.EnableCamera.Size = new Size(139, 25);
            this.EnableCamera.TabIndex = 28;
            this.EnableCamera.Text = "Videoaufnahme";
            this.EnableCamera.UseVisualStyleBackColor = true;
            // 
            // button10
            // 
            this.button10.BackColor = Color.Gray;
            this.button10.Dock = DockStyle.Fill;
            this.button10.FlatStyle = FlatStyle.Flat;
            this.button10.Font = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.button10.ForeColor = Color.White;
            this.button10.Location = new Point(449, 496);
            this.button10.Margin = new Padding(0);
            this.button10.Name = "button10";
            this.button10.Size = new Size(115, 35);
            this.button10.TabIndex = 28;
            this.button10.Text = "&TEST";
            this.button10.UseVisualStyleBackColor = false;
            this.button10.Click += new EventHandler(this.TestTerminal_Click);
            // 
            // ZvtPort
            // 
            this.ZvtPort.Dock = DockStyle.Fill;
            this.ZvtPort.DropDownStyle = ComboBoxStyle.DropDownList;
            this.ZvtPort.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.ZvtPort.FormattingEnabled = true;
            this.ZvtPort.Location = new Point(3, 499);
            this.ZvtPort.Name = "ZvtPort";
            this.ZvtPort.Size = new Size(219, 29);
            this.ZvtPort.TabIndex = 29;
            // 
            // button11
            // 
            this.button11.BackColor = Color.Gray;
            this.button11.Dock = DockStyle.Fill;
            this.button11.FlatStyle = FlatStyle.Flat;
            this.button11.Font = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.button11.ForeColor = Color.White;
            this.button11.Location = new Point(449, 408);
            this.button11.Margin = new Padding(0);
            this.button11.Name = "button11";
            this.button11.Size = new Size(115, 35);
            this.button11.TabIndex = 31;
            this.button11.Text = "&TEST";
            this.button11.UseVisualStyleBackColor = false;
            this.button11.Visible = false;
            // 
            // TcpOrderStatusMonitorPort
            // 
            this.TcpOrderStatusMonitorPort.Dock = DockStyle.Fill;
            this.TcpOrderStatusMonitorPort.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.TcpOrderStatusMonitorPort.Location = new Point(340, 411);
            this.TcpOrderStatusMonitorPort.Name = "TcpOrderStatusMonitorPort";
            this.TcpOrderStatusMonitorPort.Size = new Size(106, 29);
            this.TcpOrderStatusMonitorPort.TabIndex = 35;
            // 
            // EnableZvt
            // 
            this.EnableZvt.Anchor = AnchorStyles.Left;
            this.EnableZvt.AutoSize = true;
            this.SettingsLayoutPanel.SetColumnSpan(this.EnableZvt, 2);
            this.EnableZvt.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.EnableZvt.Location = new Point(3, 446);
            this.EnableZvt.Name = "EnableZvt";
            this.EnableZvt.Size = new Size(91, 25);
            this.EnableZvt.TabIndex = 27;
            this.EnableZvt.Text = "EC CASH";
            this.EnableZvt.UseVisualStyleBackColor = true;
            // 
            // TcpOrderStatusMonitorHost
            // 
            this.SettingsLayoutPanel.SetColumnSpan(this.TcpOrderStatusMonitorHost, 2);
            this.TcpOrderStatusMonitorHost.Dock = DockStyle.Fill;
            this.TcpOrderStatusMonitorHost.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.TcpOrderStatusMonitorHost.Location = new Point(3, 411);
            this.TcpOrderStatusMonitorHost.Name = "TcpOrderStatusMonitorHost";
            this.TcpOrderStatusMonitorHost.Size = new Size(331, 29);
            this.TcpOrderStatusMonitorHost.TabIndex = 38;
            // 
            // button14
            // 
            this.button14.BackColor = Color.White;
            this.button14.Dock = DockStyle.Right;
            this.button14.FlatAppearance.BorderColor = Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.button14.Image = ((Image)(resources.GetObject("button14.Image")));
            this.button14.ImageAlign = ContentAlignment.TopCenter;
            this.button14.Location = new Point(527, 3);
            this.button14.Name = "button14";
            this.button14.Size = new Size(34, 35);
            this.button14.TabIndex = 37;
            this.button14.UseVisualStyleBackColor = false;
            this.button14.Click += new EventHandler(this.ShowKeyboard_Click);
            // 
            // TcpCustomerDisplayPort
            // 
            this.TcpCustomerDisplayPort.Dock = DockStyle.Fill;
            this.TcpCustomerDisplayPort.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.TcpCustomerDisplayPort.Location = new Point(340, 345);
            this.TcpCustomerDisplayPort.Name = "TcpCustomerDisplayPort";
            this.TcpCustomerDisplayPort.Size = new Size(106, 29);
            this.TcpCustomerDisplayPort.TabIndex = 34;
            // 
            // UseTcpOrderStatusMonitor
            // 
            this.UseTcpOrderStatusMonitor.Anchor = AnchorStyles.Left;
            this.UseTcpOrderStatusMonitor.AutoSize = true;
            this.SettingsLayoutPanel.SetColumnSpan(this.UseTcpOrderStatusMonitor, 12);
            this.UseTcpOrderStatusMonitor.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.UseTcpOrderStatusMonitor.Location = new Point(3, 380);
            this.UseTcpOrderStatusMonitor.Name = "UseTcpOrderStatusMonitor";
            this.UseTcpOrderStatusMonitor.Size = new Size(126, 25);
            this.UseTcpOrderStatusMonitor.TabIndex = 30;
            this.UseTcpOrderStatusMonitor.Text = "Abholmonitor";
            this.UseTcpOrderStatusMonitor.UseVisualStyleBackColor = true;
            // 
            // CameraPort
            // 
            this.CameraPort.Dock = DockStyle.Fill;
            this.CameraPort.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.CameraPort.Location = new Point(340, 279);
            this.CameraPort.Name = "CameraPort";
            this.CameraPort.Size = new Size(106, 29);
            this.CameraPort.TabIndex = 33;
            // 
            // PrintTseQr
            // 
            this.PrintTseQr.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.PrintTseQr.Location = new Point(3, 534);
            this.PrintTseQr.Name = "PrintTseQr";
            this.PrintTseQr.Size = new Size(219, 21);
            this.PrintTseQr.TabIndex = 39;
            this.PrintTseQr.Text = "TSE - QR Code drucken";
            this.PrintTseQr.UseVisualStyleBackColor = true;
            // 
            // ZvtBaud
            // 
            this.ZvtBaud.Dock = DockStyle.Fill;
            this.ZvtBaud.DropDownStyle = ComboBoxStyle.DropDownList;
            this.ZvtBaud.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.ZvtBaud.FormattingEnabled = true;
            this.ZvtBaud.Location = new Point(228, 499);
            this.ZvtBaud.Name = "ZvtBaud";
            this.ZvtBaud.Size = new Size(106, 29);
            this.ZvtBaud.TabIndex = 40;
            // 
            // ZvtStopBits
            // 
            this.ZvtStopBits.Dock = DockStyle.Fill;
            this.ZvtStopBits.DropDownStyle = ComboBoxStyle.DropDownList;
            this.ZvtStopBits.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.ZvtStopBits.FormattingEnabled = true;
            this.ZvtStopBits.Location = new Point(340, 499);
            this.ZvtStopBits.Name = "ZvtStopBits";
            this.ZvtStopBits.Size = new Size(106, 29);
            this.ZvtStopBits.TabIndex = 41;
            // 
            // label5
            // 
            this.label5.Dock = DockStyle.Fill;
            this.label5.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label5.Location = new Point(228, 474);
            this.label5.Name = "label5";
            this.label5.Size = new Size(106, 22);
            this.label5.TabIndex = 42;
            this.label5.Text = "Baudrate";
            this.label5.TextAlign = ContentAlignment.BottomCenter;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.ControlButtonLayoutPanel);
            this.groupBox2.Dock = DockStyle.Fill;
            this.groupBox2.Location = new Point(579, 3);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new Size(139, 625);
            this.groupBox2.TabIndex = 27;
            this.groupBox2.TabStop = false;
            // 
            // ControlButtonLayoutPanel
            // 
            this.ControlButtonLayoutPanel.ColumnCount = 1;
            this.ControlButtonLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.ControlButtonLayoutPanel.Controls.Add(this.SaveDeviceSettings, 0, 1);
            this.ControlButtonLayoutPanel.Controls.Add(this.ButtonClose, 0, 0);
            this.ControlButtonLayoutPanel.Dock = DockStyle.Fill;
            this.ControlButtonLayoutPanel.Location = new Point(3, 16);
            this.ControlButtonLayoutPanel.Name = "ControlButtonLayoutPanel";
            this.ControlButtonLayoutPanel.RowCount = 3;
            this.ControlButtonLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 12.5F));
            this.ControlButtonLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 12.5F));
            this.ControlButtonLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 75F));
            this.ControlButtonLayoutPanel.Size = new Size(133, 606);
            this.ControlButtonLayoutPanel.TabIndex = 28;
            // 
            // SaveDeviceSettings
            // 
            this.SaveDeviceSettings.BackColor = Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.SaveDeviceSettings.Dock = DockStyle.Fill;
            this.SaveDeviceSettings.FlatStyle = FlatStyle.Flat;
            this.SaveDeviceSettings.Font = new Font("Segoe UI", 14.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.SaveDeviceSettings.ForeColor = Color.White;
            this.SaveDeviceSettings.Location = new Point(3, 78);
            this.SaveDeviceSettings.Name = "SaveDeviceSettings";
            this.SaveDeviceSettings.Size = new Size(127, 69);
            this.SaveDeviceSettings.TabIndex = 20;
            this.SaveDeviceSettings.Text = "&SPEICHERN";
            this.SaveDeviceSettings.UseVisualStyleBackColor = false;
            this.SaveDeviceSettings.Click += new EventHandler(this.SaveDeviceSettings_Click);
            // 
            // ButtonClose
            // 
            this.ButtonClose.BackColor = Color.Red;
            this.ButtonClose.Dock = DockStyle.Fill;
            this.ButtonClose.FlatStyle = FlatStyle.Flat;
            this.ButtonClose.Font = new Font("Segoe UI", 14.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.ButtonClose.ForeColor = Color.White;
            this.ButtonClose.Location = new Point(3, 3);
            this.ButtonClose.Name = "ButtonClose";
            this.ButtonClose.Size = new Size(127, 69);
            this.ButtonClose.TabIndex = 21;
            this.ButtonClose.Text = "&ZURÜCK";
            this.ButtonClose.UseVisualStyleBackColor = false;
            this.ButtonClose.Click += new EventHandler(this.ButtonClose_Click);
            // 
            // StructureLayoutPanel
            // 
            this.StructureLayoutPanel.ColumnCount = 2;
            this.StructureLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 80F));
            this.StructureLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 20F));
            this.StructureLayoutPanel.Controls.Add(this.groupBox2, 1, 0);
            this.StructureLayoutPanel.Controls.Add(this.groupBox1, 0, 0);
            this.StructureLayoutPanel.Dock = DockStyle.Fill;
            this.StructureLayoutPanel.Location = new Point(0, 0);
            this.StructureLayoutPanel.Name = "StructureLayoutPanel";
            this.StructureLayoutPanel.RowCount = 1;
            this.StructureLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.StructureLayoutPanel.Size = new Size(721, 631);
            this.StructureLayoutPanel.TabIndex = 28;
            // 
            // label12
            // 
            this.label12.Dock = DockStyle.Fill;
            this.label12.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label12.Location = new Point(3, 474);
            this.label12.Name = "label12";
            this.label12.Size = new Size(219, 22);
            this.label12.TabIndex = 47;
            this.label12.Text = "Port";
            this.label12.TextAlign = ContentAlignment.BottomCenter;
            // 
            // label13
            // 
            this.label13.Dock = DockStyle.Fill;
            this.label13.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label13.Location = new Point(340, 474);
            this.label13.Name = "label13";
            this.label13.Size = new Size(106, 22);
            this.label13.TabIndex = 48;
            this.label13.Text = "Stopbits";
            this.label13.TextAlign = ContentAlignment.BottomCenter;
            // 
            // DeviceManager
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(721, 631);
            this.ControlBox = false;
            this.Controls.Add(this.StructureLayoutPanel);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "DeviceManager";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Geräteeinstellungen";
            this.WindowState = FormWindowState.Maximized;
            this.Load += new EventHandler(this.DeviceManager_Load);
            this.groupBox1.ResumeLayout(false);
            this.SettingsLayoutPanel.ResumeLayout(false);
            this.SettingsLayoutPanel.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.ControlButtonLayoutPanel.ResumeLayout(false);
            this.StructureLayoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }

}
