using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using IxnoNo;


namespace ExpressKasseHandelNet
{
    public partial class SalesPage : Form
    {
        private TabControl tabControlSelector;
        private TabPage tabPageCategories;
        private TabPage tabPageProducts;
        private TabPage Deposit;
        private TabPage Empties;





        private System.Windows.Forms.Button Office;
        private System.Windows.Forms.Button CancelReceipt;
        private System.Windows.Forms.Button ReprintReceipt;
        private System.Windows.Forms.Button UserReport;
        private System.Windows.Forms.Button OpenCashDrawer;
        private System.Windows.Forms.Button DrawerPull;
        private System.Windows.Forms.Button InputOutput;
        private System.Windows.Forms.Button Logout;
        private System.Windows.Forms.Button buttonExit;
        private System.Windows.Forms.DataGridView ShoppingCartDisplay;
        private System.Windows.Forms.Button ClearOrders;
        private System.Windows.Forms.Button DeleteOrderItem;
        private System.Windows.Forms.Button SelectCustomer;
        private System.Windows.Forms.Button Num7;
        private System.Windows.Forms.Button Num8;
        private System.Windows.Forms.Button Num9;
        private System.Windows.Forms.Button Num6;
        private System.Windows.Forms.Button Num5;
        private System.Windows.Forms.Button Num4;
        private System.Windows.Forms.Button Num3;
        private System.Windows.Forms.Button Num2;
        private System.Windows.Forms.Button Num1;
        private System.Windows.Forms.Button NumDelimiter;
        private System.Windows.Forms.Button Num00;
        private System.Windows.Forms.Button Num0;
        private System.Windows.Forms.Button NumEnter;
        private System.Windows.Forms.Button NumPlus;
        private System.Windows.Forms.Button NumMinus;
        private System.Windows.Forms.Button NumClear;
        private System.Windows.Forms.Button Billing;
        private System.Windows.Forms.Button InstantPayment;
        private System.Windows.Forms.Button MiscItems;
        private System.Windows.Forms.Button SwitchEanPlu;
        private System.Windows.Forms.TextBox PluText;
        private System.Windows.Forms.Label ClockLabel;
        private System.Windows.Forms.Button SelectorForward;
        private System.Windows.Forms.Button SelectorBack;
        private System.Windows.Forms.Button buttonToCategories;
        private System.Windows.Forms.Button ButtonEmpties;
        private System.Windows.Forms.Button ButtonDeposit;
        private System.Windows.Forms.Button Split;
        private TableLayoutPanel TableLayoutCategories;
        private Button buttonCategory1;
        private Button buttonCategory2;
        private Button buttonCategory3;
        private Button buttonCategory4;
        private Button buttonCategory5;
        private Button buttonCategory6;
        private Button buttonCategory7;
        private Button buttonCategory8;
        private Button buttonCategory9;
        private Button buttonCategory10;
        private Button buttonCategory11;
        private Button buttonCategory12;
        private Button buttonCategory13;
        private Button buttonCategory14;
        private Button buttonCategory15;
        private Button buttonCategory16;
        private Button buttonCategory17;
        private Button buttonCategory18;
        private Button buttonCategory19;
        private Button buttonCategory20;
        private Button buttonCategory40;
        private Button buttonCategory39;
        private Button buttonCategory38;
        private Button buttonCategory37;
        private Button buttonCategory36;
        private Button buttonCategory35;
        private Button buttonCategory34;
        private Button buttonCategory33;
        private Button buttonCategory32;
        private Button buttonCategory31;
        private Button buttonCategory30;
        private Button buttonCategory29;
        private Button buttonCategory28;
        private Button buttonCategory27;
        private Button buttonCategory26;
        private Button buttonCategory25;
        private Button buttonCategory24;
        private Button buttonCategory23;
        private Button buttonCategory22;
        private Button buttonCategory21;
        private TableLayoutPanel TableLayoutMain;
        private TableLayoutPanel tableLayoutPanel2;
        private TableLayoutPanel tableLayoutPanel3;
        private TableLayoutPanel tableLayoutPanel4;
        private TableLayoutPanel tableLayoutPanel6;
        private TableLayoutPanel tableLayoutPanel10;
        private Label label1;
        private Label LabelUserName;
        private Label LabelClientName;
        private TableLayoutPanel tableLayoutPanel7;
        private TableLayoutPanel tableLayoutPanel8;
        private TableLayoutPanel TableLayoutLowerLeft;
        private TableLayoutPanel TableLayoutLowerFunctions;
        private TableLayoutPanel tableLayoutPanel9;
        private TableLayoutPanel tableLayoutPanel5;
        private SplitContainer splitContainer1;
        private Label labelSum;
        private Label labelCount;
        private SplitContainer ShoppingCartContainer;
        private TableLayoutPanel tableLayoutPanel1;
        private Button button3;
        private Button ButtonUp;
        private Button ButtonDown;
        private TableLayoutPanel TableLayoutProducts;
        private Button buttonProduct40;
        private Button buttonProduct1;
        private Button buttonProduct39;
        private Button buttonProduct2;
        private Button buttonProduct38;
        private Button buttonProduct3;
        private Button buttonProduct37;
        private Button buttonProduct4;
        private Button buttonProduct36;
        private Button buttonProduct5;
        private Button buttonProduct35;
        private Button buttonProduct6;
        private Button buttonProduct34;
        private Button buttonProduct7;
        private Button buttonProduct33;
        private Button buttonProduct8;
        private Button buttonProduct32;
        private Button buttonProduct9;
        private Button buttonProduct31;
        private Button buttonProduct10;
        private Button buttonProduct30;
        private Button buttonProduct11;
        private Button buttonProduct29;
        private Button buttonProduct12;
        private Button buttonProduct28;
        private Button buttonProduct13;
        private Button buttonProduct27;
        private Button buttonProduct14;
        private Button buttonProduct26;
        private Button buttonProduct15;
        private Button buttonProduct25;
        private Button buttonProduct16;
        private Button buttonProduct24;
        private Button buttonProduct17;
        private Button buttonProduct23;
        private Button buttonProduct18;
        private Button buttonProduct22;
        private Button buttonProduct19;
        private Button buttonProduct21;
        private Button buttonProduct20;
        private TableLayoutPanel TableLayoutEmpties;
        private TableLayoutPanel TableLayoutDeposit;

        void InitializeComponent()
        {
            this.Office = new System.Windows.Forms.Button();
            this.CancelReceipt = new System.Windows.Forms.Button();
            this.ReprintReceipt = new System.Windows.Forms.Button();
            this.UserReport = new System.Windows.Forms.Button();
            this.OpenCashDrawer = new System.Windows.Forms.Button();
            this.DrawerPull = new System.Windows.Forms.Button();
            this.InputOutput = new System.Windows.Forms.Button();
            this.Logout = new System.Windows.Forms.Button();
            this.buttonExit = new System.Windows.Forms.Button();
            this.ShoppingCartDisplay = new System.Windows.Forms.DataGridView();
            this.ClearOrders = new System.Windows.Forms.Button();
            this.DeleteOrderItem = new System.Windows.Forms.Button();
            this.SelectCustomer = new System.Windows.Forms.Button();
            this.Num7 = new System.Windows.Forms.Button();
            this.Num8 = new System.Windows.Forms.Button();
            this.Num9 = new System.Windows.Forms.Button();
            this.Num6 = new System.Windows.Forms.Button();
            this.Num5 = new System.Windows.Forms.Button();
            this.Num4 = new System.Windows.Forms.Button();
            this.Num3 = new System.Windows.Forms.Button();
            this.Num2 = new System.Windows.Forms.Button();
            this.Num1 = new System.Windows.Forms.Button();
            this.NumDelimiter = new System.Windows.Forms.Button();
            this.Num00 = new System.Windows.Forms.Button();
            this.Num0 = new System.Windows.Forms.Button();
            this.NumEnter = new System.Windows.Forms.Button();
            this.NumPlus = new System.Windows.Forms.Button();
            this.NumMinus = new System.Windows.Forms.Button();
            this.NumClear = new System.Windows.Forms.Button();
            this.Billing = new System.Windows.Forms.Button();
            this.InstantPayment = new System.Windows.Forms.Button();
            this.MiscItems = new System.Windows.Forms.Button();
            this.SwitchEanPlu = new System.Windows.Forms.Button();
            this.PluText = new System.Windows.Forms.TextBox();
            this.ClockLabel = new System.Windows.Forms.Label();
            this.SelectorForward = new System.Windows.Forms.Button();
            this.SelectorBack = new System.Windows.Forms.Button();
            this.buttonToCategories = new System.Windows.Forms.Button();
            this.ButtonEmpties = new System.Windows.Forms.Button();
            this.ButtonDeposit = new System.Windows.Forms.Button();
            this.Split = new System.Windows.Forms.Button();
            this.tabControlSelector = new System.Windows.Forms.TabControl();
            this.tabPageCategories = new System.Windows.Forms.TabPage();
            this.TableLayoutCategories = new System.Windows.Forms.TableLayoutPanel();
            this.buttonCategory40 = new System.Windows.Forms.Button();
            this.buttonCategory1 = new System.Windows.Forms.Button();
            this.buttonCategory39 = new System.Windows.Forms.Button();
            this.buttonCategory2 = new System.Windows.Forms.Button();
            this.buttonCategory38 = new System.Windows.Forms.Button();
            this.buttonCategory3 = new System.Windows.Forms.Button();
            this.buttonCategory37 = new System.Windows.Forms.Button();
            this.buttonCategory4 = new System.Windows.Forms.Button();
            this.buttonCategory36 = new System.Windows.Forms.Button();
            this.buttonCategory5 = new System.Windows.Forms.Button();
            this.buttonCategory35 = new System.Windows.Forms.Button();
            this.buttonCategory6 = new System.Windows.Forms.Button();
            this.buttonCategory34 = new System.Windows.Forms.Button();
            this.buttonCategory7 = new System.Windows.Forms.Button();
            this.buttonCategory33 = new System.Windows.Forms.Button();
            this.buttonCategory8 = new System.Windows.Forms.Button();
            this.buttonCategory32 = new System.Windows.Forms.Button();
            this.buttonCategory9 = new System.Windows.Forms.Button();
            this.buttonCategory31 = new System.Windows.Forms.Button();
            this.buttonCategory10 = new System.Windows.Forms.Button();
            this.buttonCategory30 = new System.Windows.Forms.Button();
            this.buttonCategory11 = new System.Windows.Forms.Button();
            this.buttonCategory29 = new System.Windows.Forms.Button();
            this.buttonCategory12 = new System.Windows.Forms.Button();
            this.buttonCategory28 = new System.Windows.Forms.Button();
            this.buttonCategory13 = new System.Windows.Forms.Button();
            this.buttonCategory27 = new System.Windows.Forms.Button();
            this.buttonCategory14 = new System.Windows.Forms.Button();
            this.buttonCategory26 = new System.Windows.Forms.Button();
            this.buttonCategory15 = new System.Windows.Forms.Button();
            this.buttonCategory25 = new System.Windows.Forms.Button();
            this.buttonCategory16 = new System.Windows.Forms.Button();
            this.buttonCategory24 = new System.Windows.Forms.Button();
            this.buttonCategory17 = new System.Windows.Forms.Button();
            this.buttonCategory23 = new System.Windows.Forms.Button();
            this.buttonCategory18 = new System.Windows.Forms.Button();
            this.buttonCategory22 = new System.Windows.Forms.Button();
            this.buttonCategory19 = new System.Windows.Forms.Button();
            this.buttonCategory21 = new System.Windows.Forms.Button();
            this.buttonCategory20 = new System.Windows.Forms.Button();
            this.tabPageProducts = new System.Windows.Forms.TabPage();
            this.TableLayoutProducts = new System.Windows.Forms.TableLayoutPanel();
            this.buttonProduct40 = new System.Windows.Forms.Button();
            this.buttonProduct1 = new System.Windows.Forms.Button();
            this.buttonProduct39 = new System.Windows.Forms.Button();
            this.buttonProduct2 = new System.Windows.Forms.Button();
            this.buttonProduct38 = new System.Windows.Forms.Button();
            this.buttonProduct3 = new System.Windows.Forms.Button();
            this.buttonProduct37 = new System.Windows.Forms.Button();
            this.buttonProduct4 = new System.Windows.Forms.Button();
            this.buttonProduct36 = new System.Windows.Forms.Button();
            this.buttonProduct5 = new System.Windows.Forms.Button();
            this.buttonProduct35 = new System.Windows.Forms.Button();
            this.buttonProduct6 = new System.Windows.Forms.Button();
            this.buttonProduct34 = new System.Windows.Forms.Button();
            this.buttonProduct7 = new System.Windows.Forms.Button();
            this.buttonProduct33 = new System.Windows.Forms.Button();
            this.buttonProduct8 = new System.Windows.Forms.Button();
            this.buttonProduct32 = new System.Windows.Forms.Button();
            this.buttonProduct9 = new System.Windows.Forms.Button();
            this.buttonProduct31 = new System.Windows.Forms.Button();
            this.buttonProduct10 = new System.Windows.Forms.Button();
            this.buttonProduct30 = new System.Windows.Forms.Button();
            this.buttonProduct11 = new System.Windows.Forms.Button();
            this.buttonProduct29 = new System.Windows.Forms.Button();
            this.buttonProduct12 = new System.Windows.Forms.Button();
            this.buttonProduct28 = new System.Windows.Forms.Button();
            this.buttonProduct13 = new System.Windows.Forms.Button();
            this.buttonProduct27 = new System.Windows.Forms.Button();
            this.buttonProduct14 = new System.Windows.Forms.Button();
            this.buttonProduct26 = new System.Windows.Forms.Button();
            this.buttonProduct15 = new System.Windows.Forms.Button();
            this.buttonProduct25 = new System.Windows.Forms.Button();
            this.buttonProduct16 = new System.Windows.Forms.Button();
            this.buttonProduct24 = new System.Windows.Forms.Button();
            this.buttonProduct17 = new System.Windows.Forms.Button();
            this.buttonProduct23 = new System.Windows.Forms.Button();
            this.buttonProduct18 = new System.Windows.Forms.Button();
            this.buttonProduct22 = new System.Windows.Forms.Button();
            this.buttonProduct19 = new System.Windows.Forms.Button();
            this.buttonProduct21 = new System.Windows.Forms.Button();
            this.buttonProduct20 = new System.Windows.Forms.Button();
            this.Deposit = new System.Windows.Forms.TabPage();
            this.TableLayoutDeposit = new System.Windows.Forms.TableLayoutPanel();
            this.Empties = new System.Windows.Forms.TabPage();
            this.TableLayoutEmpties = new System.Windows.Forms.TableLayoutPanel();
            this.TableLayoutMain = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel7 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel8 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel6 = new System.Windows.Forms.TableLayoutPanel();
            this.TableLayoutLowerLeft = new System.Windows.Forms.TableLayoutPanel();
            this.TableLayoutLowerFunctions = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel9 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel5 = new System.Windows.Forms.TableLayoutPanel();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.labelSum = new System.Windows.Forms.Label();
            this.labelCount = new System.Windows.Forms.Label();
            this.ShoppingCartContainer = new System.Windows.Forms.SplitContainer();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.button3 = new System.Windows.Forms.Button();
            this.ButtonUp = new System.Windows.Forms.Button();
            this.ButtonDown = new System.Windows.Forms.Button();
            this.tableLayoutPanel10 = new System.Windows.Forms.TableLayoutPanel();
            this.label1 = new System.Windows.Forms.Label();
            this.LabelUserName = new System.Windows.Forms.Label();
            this.LabelClientName = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.ShoppingCartDisplay)).BeginInit();
            this.tabControlSelector.SuspendLayout();
            this.tabPageCategories.SuspendLayout();
            this.TableLayoutCategories.SuspendLayout();
            this.tabPageProducts.SuspendLayout();
            this.TableLayoutProducts.SuspendLayout();
            this.Deposit.SuspendLayout();
            this.Empties.SuspendLayout();
            this.TableLayoutMain.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.tableLayoutPanel4.SuspendLayout();
            this.tableLayoutPanel7.SuspendLayout();
            this.tableLayoutPanel8.SuspendLayout();
            this.tableLayoutPanel6.SuspendLayout();
            this.TableLayoutLowerLeft.SuspendLayout();
            this.TableLayoutLowerFunctions.SuspendLayout();
            this.tableLayoutPanel9.SuspendLayout();
            this.tableLayoutPanel5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ShoppingCartContainer)).BeginInit();
            this.ShoppingCartContainer.Panel1.SuspendLayout();
            this.ShoppingCartContainer.Panel2.SuspendLayout();
            this.ShoppingCartContainer.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel10.SuspendLayout();
            this.SuspendLayout();
            // 
            // Office
            // 
            this.Office.BackColor = System.Drawing.Color.DimGray;
            this.Office.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Office.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.Office.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.Office.ForeColor = System.Drawing.Color.White;
            this.Office.Location = new System.Drawing.Point(0, 0);
            this.Office.Margin = new System.Windows.Forms.Padding(0);
            this.Office.Name = "Office";
            this.Office.Size = new System.Drawing.Size(232, 130);
            this.Office.TabIndex = 0;
            this.Office.Text = "&OFFICE";
            this.Office.UseVisualStyleBackColor = false;
            this.Office.Click += new System.EventHandler(this.Office_Click);
            // 
            // CancelReceipt
            // 
            this.CancelReceipt.BackColor = System.Drawing.Color.DimGray;
            this.CancelReceipt.Dock = System.Windows.Forms.DockStyle.Fill;
            this.CancelReceipt.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.CancelReceipt.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.CancelReceipt.ForeColor = System.Drawing.Color.White;
            this.CancelReceipt.Location = new System.Drawing.Point(232, 0);
            this.CancelReceipt.Margin = new System.Windows.Forms.Padding(0);
            this.CancelReceipt.Name = "CancelReceipt";
            this.CancelReceipt.Size = new System.Drawing.Size(232, 130);
            this.CancelReceipt.TabIndex = 1;
            this.CancelReceipt.Text = "&Bon-  Storno";
            this.CancelReceipt.UseVisualStyleBackColor = false;
            this.CancelReceipt.Click += new System.EventHandler(this.CancelReceipt_Click);
            // 
            // ReprintReceipt
            // 
            this.ReprintReceipt.BackColor = System.Drawing.Color.DimGray;
            this.ReprintReceipt.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ReprintReceipt.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.ReprintReceipt.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.ReprintReceipt.ForeColor = System.Drawing.Color.White;
            this.ReprintReceipt.Location = new System.Drawing.Point(464, 0);
            this.ReprintReceipt.Margin = new System.Windows.Forms.Padding(0);
            this.ReprintReceipt.Name = "ReprintReceipt";
            this.ReprintReceipt.Size = new System.Drawing.Size(232, 130);
            this.ReprintReceipt.TabIndex = 2;
            this.ReprintReceipt.Text = "&Letzter Bon";
            this.ReprintReceipt.UseVisualStyleBackColor = false;
            this.ReprintReceipt.Click += new System.EventHandler(this.ReprintReceipt_Click);
            // 
            // UserReport
            // 
            this.UserReport.BackColor = System.Drawing.Color.DimGray;
            this.UserReport.Dock = System.Windows.Forms.DockStyle.Fill;
            this.UserReport.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.UserReport.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.UserReport.ForeColor = System.Drawing.Color.White;
            this.UserReport.Location = new System.Drawing.Point(696, 0);
            this.UserReport.Margin = new System.Windows.Forms.Padding(0);
            this.UserReport.Name = "UserReport";
            this.UserReport.Size = new System.Drawing.Size(232, 130);
            this.UserReport.TabIndex = 3;
            this.UserReport.Text = "&X- Abschlag";
            this.UserReport.UseVisualStyleBackColor = false;
            this.UserReport.Click += new System.EventHandler(this.UserReport_Click);
            // 
            // OpenCashDrawer
            // 
            this.OpenCashDrawer.BackColor = System.Drawing.Color.DimGray;
            this.OpenCashDrawer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.OpenCashDrawer.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.OpenCashDrawer.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.OpenCashDrawer.ForeColor = System.Drawing.Color.White;
            this.OpenCashDrawer.Location = new System.Drawing.Point(928, 0);
            this.OpenCashDrawer.Margin = new System.Windows.Forms.Padding(0);
            this.OpenCashDrawer.Name = "OpenCashDrawer";
            this.OpenCashDrawer.Size = new System.Drawing.Size(232, 130);
            this.OpenCashDrawer.TabIndex = 4;
            this.OpenCashDrawer.Text = "&Geldlade";
            this.OpenCashDrawer.UseVisualStyleBackColor = false;
            this.OpenCashDrawer.Click += new System.EventHandler(this.OpenCashDrawer_Click);
            // 
            // DrawerPull
            // 
            this.DrawerPull.BackColor = System.Drawing.Color.Red;
            this.DrawerPull.Dock = System.Windows.Forms.DockStyle.Fill;
            this.DrawerPull.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.DrawerPull.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.DrawerPull.ForeColor = System.Drawing.Color.White;
            this.DrawerPull.Location = new System.Drawing.Point(1160, 0);
            this.DrawerPull.Margin = new System.Windows.Forms.Padding(0);
            this.DrawerPull.Name = "DrawerPull";
            this.DrawerPull.Size = new System.Drawing.Size(232, 130);
            this.DrawerPull.TabIndex = 5;
            this.DrawerPull.Text = "&Z- Abschlag";
            this.DrawerPull.UseVisualStyleBackColor = false;
            this.DrawerPull.Click += new System.EventHandler(this.DrawerPull_Click);
            // 
            // InputOutput
            // 
            this.InputOutput.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(255)))));
            this.InputOutput.Dock = System.Windows.Forms.DockStyle.Fill;
            this.InputOutput.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.InputOutput.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.InputOutput.ForeColor = System.Drawing.Color.White;
            this.InputOutput.Location = new System.Drawing.Point(1392, 0);
            this.InputOutput.Margin = new System.Windows.Forms.Padding(0);
            this.InputOutput.Name = "InputOutput";
            this.InputOutput.Size = new System.Drawing.Size(232, 130);
            this.InputOutput.TabIndex = 6;
            this.InputOutput.Text = "Ein/&Aus Zahlung";
            this.InputOutput.UseVisualStyleBackColor = false;
            this.InputOutput.Click += new System.EventHandler(this.InputOutput_Click);
            // 
            // Logout
            // 
            this.Logout.BackColor = System.Drawing.Color.DimGray;
            this.Logout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Logout.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.Logout.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.Logout.ForeColor = System.Drawing.Color.White;
            this.Logout.Location = new System.Drawing.Point(1624, 0);
            this.Logout.Margin = new System.Windows.Forms.Padding(0);
            this.Logout.Name = "Logout";
            this.Logout.Size = new System.Drawing.Size(232, 130);
            this.Logout.TabIndex = 7;
            this.Logout.Text = "Ab&melden";
            this.Logout.UseVisualStyleBackColor = false;
            this.Logout.Click += new System.EventHandler(this.Logout_Click);
            // 
            // buttonExit
            // 
            this.buttonExit.BackColor = System.Drawing.Color.Olive;
            this.buttonExit.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonExit.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonExit.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.buttonExit.ForeColor = System.Drawing.Color.White;
            this.buttonExit.Location = new System.Drawing.Point(1856, 0);
            this.buttonExit.Margin = new System.Windows.Forms.Padding(0);
            this.buttonExit.Name = "buttonExit";
            this.buttonExit.Size = new System.Drawing.Size(235, 130);
            this.buttonExit.TabIndex = 8;
            this.buttonExit.Text = "Beende&n";
            this.buttonExit.UseVisualStyleBackColor = false;
            this.buttonExit.Click += new System.EventHandler(this.Exit_Click);
            // 
            // ShoppingCartDisplay
            // 
            this.ShoppingCartDisplay.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.ShoppingCartDisplay.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ShoppingCartDisplay.Location = new System.Drawing.Point(0, 0);
            this.ShoppingCartDisplay.Margin = new System.Windows.Forms.Padding(0);
            this.ShoppingCartDisplay.MultiSelect = false;
            this.ShoppingCartDisplay.Name = "ShoppingCartDisplay";
            this.ShoppingCartDisplay.ReadOnly = true;
            this.ShoppingCartDisplay.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders;
            this.ShoppingCartDisplay.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.ShoppingCartDisplay.Size = new System.Drawing.Size(1018, 628);
            this.ShoppingCartDisplay.TabIndex = 49;
            this.ShoppingCartDisplay.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.ShoppingCartDisplay_CellContentClick);
            this.ShoppingCartDisplay.PreviewKeyDown += new PreviewKeyDownEventHandler(this.SalesPage_PreviewKeyDown);
            // 
            // ClearOrders
            // 
            this.ClearOrders.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.ClearOrders.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ClearOrders.FlatAppearance.BorderSize = 0;
            this.ClearOrders.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.ClearOrders.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ClearOrders.ForeColor = System.Drawing.SystemColors.ButtonFace;
            this.ClearOrders.Location = new System.Drawing.Point(0, 0);
            this.ClearOrders.Margin = new System.Windows.Forms.Padding(0);
            this.ClearOrders.Name = "ClearOrders";
            this.ClearOrders.Size = new System.Drawing.Size(261, 122);
            this.ClearOrders.TabIndex = 50;
            this.ClearOrders.Text = "X";
            this.ClearOrders.UseVisualStyleBackColor = false;
            this.ClearOrders.Click += new System.EventHandler(this.ClearOrders_Click);
            // 
            // DeleteOrderItem
            // 
            this.DeleteOrderItem.BackColor = System.Drawing.Color.Red;
            this.DeleteOrderItem.Dock = System.Windows.Forms.DockStyle.Fill;
            this.DeleteOrderItem.FlatAppearance.BorderSize = 0;
            this.DeleteOrderItem.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.DeleteOrderItem.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F);
            this.DeleteOrderItem.ForeColor = System.Drawing.Color.White;
            this.DeleteOrderItem.Location = new System.Drawing.Point(261, 0);
            this.DeleteOrderItem.Margin = new System.Windows.Forms.Padding(0);
            this.DeleteOrderItem.Name = "DeleteOrderItem";
            this.DeleteOrderItem.Size = new System.Drawing.Size(261, 122);
            this.DeleteOrderItem.TabIndex = 51;
            this.DeleteOrderItem.Text = "POS - &STORNO";
            this.DeleteOrderItem.UseVisualStyleBackColor = false;
            this.DeleteOrderItem.Click += new System.EventHandler(this.DeleteOrderItem_Click);
            // 
            // SelectCustomer
            // 
            this.SelectCustomer.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.SelectCustomer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.SelectCustomer.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.SelectCustomer.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.SelectCustomer.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.SelectCustomer.ForeColor = System.Drawing.Color.White;
            this.SelectCustomer.Location = new System.Drawing.Point(0, 0);
            this.SelectCustomer.Margin = new System.Windows.Forms.Padding(0);
            this.SelectCustomer.Name = "SelectCustomer";
            this.SelectCustomer.Size = new System.Drawing.Size(261, 122);
            this.SelectCustomer.TabIndex = 52;
            this.SelectCustomer.Text = "&KUNDEN";
            this.SelectCustomer.UseVisualStyleBackColor = false;
            this.SelectCustomer.Click += new System.EventHandler(this.SelectCustomer_Click);
            // 
            // Num7
            // 
            this.Num7.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.Num7.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Num7.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.Num7.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Num7.ForeColor = System.Drawing.Color.White;
            this.Num7.Location = new System.Drawing.Point(0, 94);
            this.Num7.Margin = new System.Windows.Forms.Padding(0);
            this.Num7.Name = "Num7";
            this.Num7.Size = new System.Drawing.Size(130, 94);
            this.Num7.TabIndex = 53;
            this.Num7.Tag = "7";
            this.Num7.Text = "7";
            this.Num7.UseVisualStyleBackColor = false;
            this.Num7.Click += new System.EventHandler(this.NumKey_Click);
            // 
            // Num8
            // 
            this.Num8.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.Num8.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Num8.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.Num8.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Num8.ForeColor = System.Drawing.Color.White;
            this.Num8.Location = new System.Drawing.Point(130, 94);
            this.Num8.Margin = new System.Windows.Forms.Padding(0);
            this.Num8.Name = "Num8";
            this.Num8.Size = new System.Drawing.Size(130, 94);
            this.Num8.TabIndex = 54;
            this.Num8.Tag = "8";
            this.Num8.Text = "8";
            this.Num8.UseVisualStyleBackColor = false;
            this.Num8.Click += new System.EventHandler(this.NumKey_Click);
            // 
            // Num9
            // 
            this.Num9.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.Num9.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Num9.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.Num9.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Num9.ForeColor = System.Drawing.Color.White;
            this.Num9.Location = new System.Drawing.Point(260, 94);
            this.Num9.Margin = new System.Windows.Forms.Padding(0);
            this.Num9.Name = "Num9";
            this.Num9.Size = new System.Drawing.Size(130, 94);
            this.Num9.TabIndex = 55;
            this.Num9.Tag = "9";
            this.Num9.Text = "9";
            this.Num9.UseVisualStyleBackColor = false;
            this.Num9.Click += new System.EventHandler(this.NumKey_Click);
            // 
            // Num6
            // 
            this.Num6.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.Num6.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Num6.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.Num6.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Num6.ForeColor = System.Drawing.Color.White;
            this.Num6.Location = new System.Drawing.Point(260, 188);
            this.Num6.Margin = new System.Windows.Forms.Padding(0);
            this.Num6.Name = "Num6";
            this.Num6.Size = new System.Drawing.Size(130, 94);
            this.Num6.TabIndex = 58;
            this.Num6.Tag = "6";
            this.Num6.Text = "6";
            this.Num6.UseVisualStyleBackColor = false;
            this.Num6.Click += new System.EventHandler(this.NumKey_Click);
            // 
            // Num5
            // 
            this.Num5.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.Num5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Num5.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.Num5.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Num5.ForeColor = System.Drawing.Color.White;
            this.Num5.Location = new System.Drawing.Point(130, 188);
            this.Num5.Margin = new System.Windows.Forms.Padding(0);
            this.Num5.Name = "Num5";
            this.Num5.Size = new System.Drawing.Size(130, 94);
            this.Num5.TabIndex = 57;
            this.Num5.Tag = "5";
            this.Num5.Text = "5";
            this.Num5.UseVisualStyleBackColor = false;
            this.Num5.Click += new System.EventHandler(this.NumKey_Click);
            // 
            // Num4
            // 
            this.Num4.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.Num4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Num4.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.Num4.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Num4.ForeColor = System.Drawing.Color.White;
            this.Num4.Location = new System.Drawing.Point(0, 188);
            this.Num4.Margin = new System.Windows.Forms.Padding(0);
            this.Num4.Name = "Num4";
            this.Num4.Size = new System.Drawing.Size(130, 94);
            this.Num4.TabIndex = 56;
            this.Num4.Tag = "4";
            this.Num4.Text = "4";
            this.Num4.UseVisualStyleBackColor = false;
            this.Num4.Click += new System.EventHandler(this.NumKey_Click);
            // 
            // Num3
            // 
            this.Num3.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.Num3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Num3.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.Num3.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Num3.ForeColor = System.Drawing.Color.White;
            this.Num3.Location = new System.Drawing.Point(260, 282);
            this.Num3.Margin = new System.Windows.Forms.Padding(0);
            this.Num3.Name = "Num3";
            this.Num3.Size = new System.Drawing.Size(130, 94);
            this.Num3.TabIndex = 61;
            this.Num3.Tag = "3";
            this.Num3.Text = "3";
            this.Num3.UseVisualStyleBackColor = false;
            this.Num3.Click += new System.EventHandler(this.NumKey_Click);
            // 
            // Num2
            // 
            this.Num2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.Num2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Num2.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.Num2.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Num2.ForeColor = System.Drawing.Color.White;
            this.Num2.Location = new System.Drawing.Point(130, 282);
            this.Num2.Margin = new System.Windows.Forms.Padding(0);
            this.Num2.Name = "Num2";
            this.Num2.Size = new System.Drawing.Size(130, 94);
            this.Num2.TabIndex = 60;
            this.Num2.Tag = "2";
            this.Num2.Text = "2";
            this.Num2.UseVisualStyleBackColor = false;
            this.Num2.Click += new System.EventHandler(this.NumKey_Click);
            // 
            // Num1
            // 
            this.Num1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.Num1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Num1.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.Num1.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Num1.ForeColor = System.Drawing.Color.White;
            this.Num1.Location = new System.Drawing.Point(0, 282);
            this.Num1.Margin = new System.Windows.Forms.Padding(0);
            this.Num1.Name = "Num1";
            this.Num1.Size = new System.Drawing.Size(130, 94);
            this.Num1.TabIndex = 59;
            this.Num1.Tag = "1";
            this.Num1.Text = "1";
            this.Num1.UseVisualStyleBackColor = false;
            this.Num1.Click += new System.EventHandler(this.NumKey_Click);
            // 
            // NumDelimiter
            // 
            this.NumDelimiter.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.NumDelimiter.Dock = System.Windows.Forms.DockStyle.Fill;
            this.NumDelimiter.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.NumDelimiter.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.NumDelimiter.ForeColor = System.Drawing.Color.White;
            this.NumDelimiter.Location = new System.Drawing.Point(260, 376);
            this.NumDelimiter.Margin = new System.Windows.Forms.Padding(0);
            this.NumDelimiter.Name = "NumDelimiter";
            this.NumDelimiter.Size = new System.Drawing.Size(130, 96);
            this.NumDelimiter.TabIndex = 64;
            this.NumDelimiter.Text = ",";
            this.NumDelimiter.UseVisualStyleBackColor = false;
            this.NumDelimiter.Click += new System.EventHandler(this.NumDelimiter_Click);
            // 
            // Num00
            // 
            this.Num00.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.Num00.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Num00.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.Num00.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Num00.ForeColor = System.Drawing.Color.White;
            this.Num00.Location = new System.Drawing.Point(130, 376);
            this.Num00.Margin = new System.Windows.Forms.Padding(0);
            this.Num00.Name = "Num00";
            this.Num00.Size = new System.Drawing.Size(130, 96);
            this.Num00.TabIndex = 63;
            this.Num00.Tag = "00";
            this.Num00.Text = "00";
            this.Num00.UseVisualStyleBackColor = false;
            this.Num00.Click += new System.EventHandler(this.NumKey_Click);
            // 
            // Num0
            // 
            this.Num0.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.Num0.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Num0.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.Num0.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Num0.ForeColor = System.Drawing.Color.White;
            this.Num0.Location = new System.Drawing.Point(0, 376);
            this.Num0.Margin = new System.Windows.Forms.Padding(0);
            this.Num0.Name = "Num0";
            this.Num0.Size = new System.Drawing.Size(130, 96);
            this.Num0.TabIndex = 62;
            this.Num0.Tag = "0";
            this.Num0.Text = "0";
            this.Num0.UseVisualStyleBackColor = false;
            this.Num0.Click += new System.EventHandler(this.NumKey_Click);
            // 
            // NumEnter
            // 
            this.NumEnter.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(64)))), ((int)(((byte)(0)))));
            this.NumEnter.Dock = System.Windows.Forms.DockStyle.Fill;
            this.NumEnter.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.NumEnter.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.NumEnter.ForeColor = System.Drawing.Color.White;
            this.NumEnter.Location = new System.Drawing.Point(390, 282);
            this.NumEnter.Margin = new System.Windows.Forms.Padding(0);
            this.NumEnter.Name = "NumEnter";
            this.tableLayoutPanel9.SetRowSpan(this.NumEnter, 2);
            this.NumEnter.Size = new System.Drawing.Size(132, 190);
            this.NumEnter.TabIndex = 67;
            this.NumEnter.Text = "<˩";
            this.NumEnter.UseVisualStyleBackColor = false;
            this.NumEnter.Click += new System.EventHandler(this.NumEnter_Click);
            // 
            // NumPlus
            // 
            this.NumPlus.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(192)))), ((int)(((byte)(0)))));
            this.NumPlus.Dock = System.Windows.Forms.DockStyle.Fill;
            this.NumPlus.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.NumPlus.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.NumPlus.ForeColor = System.Drawing.Color.White;
            this.NumPlus.Location = new System.Drawing.Point(390, 188);
            this.NumPlus.Margin = new System.Windows.Forms.Padding(0);
            this.NumPlus.Name = "NumPlus";
            this.NumPlus.Size = new System.Drawing.Size(132, 94);
            this.NumPlus.TabIndex = 66;
            this.NumPlus.Text = "+";
            this.NumPlus.UseVisualStyleBackColor = false;
            this.NumPlus.Click += new System.EventHandler(this.NumPlus_Click);
            // 
            // NumMinus
            // 
            this.NumMinus.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(192)))), ((int)(((byte)(0)))));
            this.NumMinus.Dock = System.Windows.Forms.DockStyle.Fill;
            this.NumMinus.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.NumMinus.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.NumMinus.ForeColor = System.Drawing.Color.White;
            this.NumMinus.Location = new System.Drawing.Point(390, 94);
            this.NumMinus.Margin = new System.Windows.Forms.Padding(0);
            this.NumMinus.Name = "NumMinus";
            this.NumMinus.Size = new System.Drawing.Size(132, 94);
            this.NumMinus.TabIndex = 65;
            this.NumMinus.Text = "-";
            this.NumMinus.UseVisualStyleBackColor = false;
            this.NumMinus.Click += new System.EventHandler(this.NumMinus_Click);
            // 
            // NumClear
            // 
            this.NumClear.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(64)))), ((int)(((byte)(0)))));
            this.NumClear.Dock = System.Windows.Forms.DockStyle.Fill;
            this.NumClear.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.NumClear.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.NumClear.ForeColor = System.Drawing.Color.White;
            this.NumClear.Location = new System.Drawing.Point(390, 0);
            this.NumClear.Margin = new System.Windows.Forms.Padding(0);
            this.NumClear.Name = "NumClear";
            this.NumClear.Size = new System.Drawing.Size(132, 94);
            this.NumClear.TabIndex = 68;
            this.NumClear.Text = "C";
            this.NumClear.UseVisualStyleBackColor = false;
            this.NumClear.Click += new System.EventHandler(this.NumClear_Click);
            // 
            // Billing
            // 
            this.Billing.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(192)))), ((int)(((byte)(0)))));
            this.Billing.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Billing.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.Billing.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Billing.ForeColor = System.Drawing.Color.White;
            this.Billing.Location = new System.Drawing.Point(0, 268);
            this.Billing.Margin = new System.Windows.Forms.Padding(0);
            this.Billing.Name = "Billing";
            this.TableLayoutLowerFunctions.SetRowSpan(this.Billing, 2);
            this.Billing.Size = new System.Drawing.Size(261, 204);
            this.Billing.TabIndex = 69;
            this.Billing.Text = "&KASSE";
            this.Billing.UseVisualStyleBackColor = false;
            this.Billing.Click += new System.EventHandler(this.Billing_Click);
            // 
            // InstantPayment
            // 
            this.InstantPayment.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.InstantPayment.Dock = System.Windows.Forms.DockStyle.Fill;
            this.InstantPayment.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.InstantPayment.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.InstantPayment.ForeColor = System.Drawing.Color.White;
            this.InstantPayment.Location = new System.Drawing.Point(261, 268);
            this.InstantPayment.Margin = new System.Windows.Forms.Padding(0);
            this.InstantPayment.Name = "InstantPayment";
            this.InstantPayment.Size = new System.Drawing.Size(262, 134);
            this.InstantPayment.TabIndex = 70;
            this.InstantPayment.Text = "SOFO&RT BON";
            this.InstantPayment.UseVisualStyleBackColor = false;
            this.InstantPayment.Click += new System.EventHandler(this.InstantPayment_Click);
            // 
            // MiscItems
            // 
            this.MiscItems.BackColor = System.Drawing.Color.Red;
            this.MiscItems.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MiscItems.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.MiscItems.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MiscItems.ForeColor = System.Drawing.Color.White;
            this.MiscItems.Location = new System.Drawing.Point(261, 0);
            this.MiscItems.Margin = new System.Windows.Forms.Padding(0);
            this.MiscItems.Name = "MiscItems";
            this.MiscItems.Size = new System.Drawing.Size(262, 134);
            this.MiscItems.TabIndex = 74;
            this.MiscItems.Text = "D&IVERSE";
            this.MiscItems.UseVisualStyleBackColor = false;
            this.MiscItems.Click += new System.EventHandler(this.MiscItems_Click);
            // 
            // SwitchEanPlu
            // 
            this.SwitchEanPlu.BackColor = System.Drawing.Color.White;
            this.SwitchEanPlu.Dock = System.Windows.Forms.DockStyle.Fill;
            this.SwitchEanPlu.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.SwitchEanPlu.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.SwitchEanPlu.ForeColor = System.Drawing.Color.Black;
            this.SwitchEanPlu.Location = new System.Drawing.Point(0, 0);
            this.SwitchEanPlu.Margin = new System.Windows.Forms.Padding(0);
            this.SwitchEanPlu.Name = "SwitchEanPlu";
            this.SwitchEanPlu.Size = new System.Drawing.Size(261, 134);
            this.SwitchEanPlu.TabIndex = 73;
            this.SwitchEanPlu.Text = "&EAN";
            this.SwitchEanPlu.UseVisualStyleBackColor = false;
            this.SwitchEanPlu.Click += new System.EventHandler(this.SwitchEanPlu_Click);
            // 
            // PluText
            // 
            this.tableLayoutPanel9.SetColumnSpan(this.PluText, 3);
            this.PluText.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PluText.Font = new System.Drawing.Font("Microsoft Sans Serif", 20.25F);
            this.PluText.Location = new System.Drawing.Point(0, 0);
            this.PluText.Margin = new System.Windows.Forms.Padding(0);
            this.PluText.Name = "PluText";
            this.PluText.Size = new System.Drawing.Size(390, 84);
            this.PluText.TabIndex = 75;
            // 
            // ClockLabel
            // 
            this.ClockLabel.AutoSize = true;
            this.ClockLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ClockLabel.ForeColor = System.Drawing.Color.Yellow;
            this.ClockLabel.Location = new System.Drawing.Point(1964, 0);
            this.ClockLabel.Margin = new System.Windows.Forms.Padding(7, 0, 7, 0);
            this.ClockLabel.Name = "ClockLabel";
            this.ClockLabel.Size = new System.Drawing.Size(103, 38);
            this.ClockLabel.TabIndex = 76;
            this.ClockLabel.Text = "00:00";
            // 
            // SelectorForward
            // 
            this.SelectorForward.BackColor = System.Drawing.Color.DarkViolet;
            this.SelectorForward.Dock = System.Windows.Forms.DockStyle.Fill;
            this.SelectorForward.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.SelectorForward.Location = new System.Drawing.Point(522, 0);
            this.SelectorForward.Margin = new System.Windows.Forms.Padding(0);
            this.SelectorForward.Name = "SelectorForward";
            this.SelectorForward.Size = new System.Drawing.Size(261, 122);
            this.SelectorForward.TabIndex = 78;
            this.SelectorForward.Text = "-->";
            this.SelectorForward.UseVisualStyleBackColor = false;
            this.SelectorForward.Click += new System.EventHandler(this.SelectorForward_Click);
            // 
            // SelectorBack
            // 
            this.SelectorBack.BackColor = System.Drawing.Color.DarkViolet;
            this.SelectorBack.Dock = System.Windows.Forms.DockStyle.Fill;
            this.SelectorBack.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.SelectorBack.Location = new System.Drawing.Point(261, 0);
            this.SelectorBack.Margin = new System.Windows.Forms.Padding(0);
            this.SelectorBack.Name = "SelectorBack";
            this.SelectorBack.Size = new System.Drawing.Size(261, 122);
            this.SelectorBack.TabIndex = 79;
            this.SelectorBack.Text = "<--";
            this.SelectorBack.UseVisualStyleBackColor = false;
            this.SelectorBack.Click += new System.EventHandler(this.SelectorBack_Click);
            // 
            // buttonToCategories
            // 
            this.buttonToCategories.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonToCategories.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonToCategories.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonToCategories.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonToCategories.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonToCategories.ForeColor = System.Drawing.Color.White;
            this.buttonToCategories.Location = new System.Drawing.Point(783, 0);
            this.buttonToCategories.Margin = new System.Windows.Forms.Padding(0);
            this.buttonToCategories.Name = "buttonToCategories";
            this.buttonToCategories.Size = new System.Drawing.Size(263, 122);
            this.buttonToCategories.TabIndex = 80;
            this.buttonToCategories.Text = "&WAREN GRUPPE";
            this.buttonToCategories.UseVisualStyleBackColor = false;
            this.buttonToCategories.Click += new System.EventHandler(this.buttonToCategories_Click);
            // 
            // ButtonEmpties
            // 
            this.ButtonEmpties.BackColor = System.Drawing.Color.Gray;
            this.ButtonEmpties.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ButtonEmpties.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.ButtonEmpties.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonEmpties.ForeColor = System.Drawing.Color.White;
            this.ButtonEmpties.Location = new System.Drawing.Point(261, 134);
            this.ButtonEmpties.Margin = new System.Windows.Forms.Padding(0);
            this.ButtonEmpties.Name = "ButtonEmpties";
            this.ButtonEmpties.Size = new System.Drawing.Size(262, 134);
            this.ButtonEmpties.TabIndex = 72;
            this.ButtonEmpties.Text = "LEER GUT";
            this.ButtonEmpties.UseVisualStyleBackColor = false;
            this.ButtonEmpties.Click += new System.EventHandler(this.Empties_Click);
            // 
            // ButtonDeposit
            // 
            this.ButtonDeposit.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.ButtonDeposit.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ButtonDeposit.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.ButtonDeposit.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonDeposit.ForeColor = System.Drawing.Color.White;
            this.ButtonDeposit.Location = new System.Drawing.Point(0, 134);
            this.ButtonDeposit.Margin = new System.Windows.Forms.Padding(0);
            this.ButtonDeposit.Name = "ButtonDeposit";
            this.ButtonDeposit.Size = new System.Drawing.Size(261, 134);
            this.ButtonDeposit.TabIndex = 71;
            this.ButtonDeposit.Text = "PFAND";
            this.ButtonDeposit.UseVisualStyleBackColor = false;
            this.ButtonDeposit.Click += new System.EventHandler(this.Deposit_Click);
            // 
            // Split
            // 
            this.Split.BackColor = System.Drawing.Color.Teal;
            this.Split.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Split.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.Split.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Bold);
            this.Split.ForeColor = System.Drawing.Color.White;
            this.Split.Location = new System.Drawing.Point(261, 402);
            this.Split.Margin = new System.Windows.Forms.Padding(0);
            this.Split.Name = "Split";
            this.Split.Size = new System.Drawing.Size(262, 70);
            this.Split.TabIndex = 81;
            this.Split.Text = "SPLIT&T";
            this.Split.UseVisualStyleBackColor = false;
            this.Split.Click += new System.EventHandler(this.Split_Click);
            // 
            // tabControlSelector
            // 
            this.tabControlSelector.Appearance = System.Windows.Forms.TabAppearance.FlatButtons;
            this.tabControlSelector.Controls.Add(this.tabPageCategories);
            this.tabControlSelector.Controls.Add(this.tabPageProducts);
            this.tabControlSelector.Controls.Add(this.Deposit);
            this.tabControlSelector.Controls.Add(this.Empties);
            this.tabControlSelector.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControlSelector.ItemSize = new System.Drawing.Size(0, 1);
            this.tabControlSelector.Location = new System.Drawing.Point(0, 122);
            this.tabControlSelector.Margin = new System.Windows.Forms.Padding(0);
            this.tabControlSelector.Name = "tabControlSelector";
            this.tabControlSelector.Padding = new System.Drawing.Point(0, 0);
            this.tabControlSelector.SelectedIndex = 0;
            this.tabControlSelector.Size = new System.Drawing.Size(1046, 1100);
            this.tabControlSelector.SizeMode = System.Windows.Forms.TabSizeMode.Fixed;
            this.tabControlSelector.TabIndex = 82;
            // 
            // tabPageCategories
            // 
            this.tabPageCategories.BackColor = System.Drawing.Color.DimGray;
            this.tabPageCategories.Controls.Add(this.TableLayoutCategories);
            this.tabPageCategories.Location = new System.Drawing.Point(4, 5);
            this.tabPageCategories.Margin = new System.Windows.Forms.Padding(0);
            this.tabPageCategories.Name = "tabPageCategories";
            this.tabPageCategories.Size = new System.Drawing.Size(1038, 1091);
            this.tabPageCategories.TabIndex = 0;
            this.tabPageCategories.Text = "tabPageCategories";
            // 
            // TableLayoutCategories
            // 
            this.TableLayoutCategories.ColumnCount = 4;
            this.TableLayoutCategories.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.TableLayoutCategories.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.TableLayoutCategories.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.TableLayoutCategories.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.TableLayoutCategories.Controls.Add(this.buttonCategory40, 3, 9);
            this.TableLayoutCategories.Controls.Add(this.buttonCategory1, 0, 0);
            this.TableLayoutCategories.Controls.Add(this.buttonCategory39, 2, 9);
            this.TableLayoutCategories.Controls.Add(this.buttonCategory2, 1, 0);
            this.TableLayoutCategories.Controls.Add(this.buttonCategory38, 1, 9);
            this.TableLayoutCategories.Controls.Add(this.buttonCategory3, 2, 0);
            this.TableLayoutCategories.Controls.Add(this.buttonCategory37, 0, 9);
            this.TableLayoutCategories.Controls.Add(this.buttonCategory4, 3, 0);
            this.TableLayoutCategories.Controls.Add(this.buttonCategory36, 3, 8);
            this.TableLayoutCategories.Controls.Add(this.buttonCategory5, 0, 1);
            this.TableLayoutCategories.Controls.Add(this.buttonCategory35, 2, 8);
            this.TableLayoutCategories.Controls.Add(this.buttonCategory6, 1, 1);
            this.TableLayoutCategories.Controls.Add(this.buttonCategory34, 1, 8);
            this.TableLayoutCategories.Controls.Add(this.buttonCategory7, 2, 1);
            this.TableLayoutCategories.Controls.Add(this.buttonCategory33, 0, 8);
            this.TableLayoutCategories.Controls.Add(this.buttonCategory8, 3, 1);
            this.TableLayoutCategories.Controls.Add(this.buttonCategory32, 3, 7);
            this.TableLayoutCategories.Controls.Add(this.buttonCategory9, 0, 2);
            this.TableLayoutCategories.Controls.Add(this.buttonCategory31, 2, 7);
            this.TableLayoutCategories.Controls.Add(this.buttonCategory10, 1, 2);
            this.TableLayoutCategories.Controls.Add(this.buttonCategory30, 1, 7);
            this.TableLayoutCategories.Controls.Add(this.buttonCategory11, 2, 2);
            this.TableLayoutCategories.Controls.Add(this.buttonCategory29, 0, 7);
            this.TableLayoutCategories.Controls.Add(this.buttonCategory12, 3, 2);
            this.TableLayoutCategories.Controls.Add(this.buttonCategory28, 3, 6);
            this.TableLayoutCategories.Controls.Add(this.buttonCategory13, 0, 3);
            this.TableLayoutCategories.Controls.Add(this.buttonCategory27, 2, 6);
            this.TableLayoutCategories.Controls.Add(this.buttonCategory14, 1, 3);
            this.TableLayoutCategories.Controls.Add(this.buttonCategory26, 1, 6);
            this.TableLayoutCategories.Controls.Add(this.buttonCategory15, 2, 3);
            this.TableLayoutCategories.Controls.Add(this.buttonCategory25, 0, 6);
            this.TableLayoutCategories.Controls.Add(this.buttonCategory16, 3, 3);
            this.TableLayoutCategories.Controls.Add(this.buttonCategory24, 3, 5);
            this.TableLayoutCategories.Controls.Add(this.buttonCategory17, 0, 4);
            this.TableLayoutCategories.Controls.Add(this.buttonCategory23, 2, 5);
            this.TableLayoutCategories.Controls.Add(this.buttonCategory18, 1, 4);
            this.TableLayoutCategories.Controls.Add(this.buttonCategory22, 1, 5);
            this.TableLayoutCategories.Controls.Add(this.buttonCategory19, 2, 4);
            this.TableLayoutCategories.Controls.Add(this.buttonCategory21, 0, 5);
            this.TableLayoutCategories.Controls.Add(this.buttonCategory20, 3, 4);
            this.TableLayoutCategories.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TableLayoutCategories.Location = new System.Drawing.Point(0, 0);
            this.TableLayoutCategories.Margin = new System.Windows.Forms.Padding(0);
            this.TableLayoutCategories.Name = "TableLayoutCategories";
            this.TableLayoutCategories.RowCount = 10;
            this.TableLayoutCategories.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 10F));
            this.TableLayoutCategories.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 10F));
            this.TableLayoutCategories.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 10F));
            this.TableLayoutCategories.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 10F));
            this.TableLayoutCategories.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 10F));
            this.TableLayoutCategories.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 10F));
            this.TableLayoutCategories.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 10F));
            this.TableLayoutCategories.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 10F));
            this.TableLayoutCategories.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 10F));
            this.TableLayoutCategories.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 10F));
            this.TableLayoutCategories.Size = new System.Drawing.Size(1038, 1091);
            this.TableLayoutCategories.TabIndex = 84;
            // 
            // buttonCategory40
            // 
            this.buttonCategory40.BackColor = System.Drawing.Color.Gray;
            this.buttonCategory40.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonCategory40.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonCategory40.FlatAppearance.BorderSize = 0;
            this.buttonCategory40.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonCategory40.Location = new System.Drawing.Point(777, 981);
            this.buttonCategory40.Margin = new System.Windows.Forms.Padding(0);
            this.buttonCategory40.Name = "buttonCategory40";
            this.buttonCategory40.Size = new System.Drawing.Size(261, 110);
            this.buttonCategory40.TabIndex = 88;
            this.buttonCategory40.Text = "buttonCategory40";
            this.buttonCategory40.UseVisualStyleBackColor = false;
            this.buttonCategory40.Click += new System.EventHandler(this.SelectCategory_Click);
            // 
            // buttonCategory1
            // 
            this.buttonCategory1.BackColor = System.Drawing.Color.Gray;
            this.buttonCategory1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonCategory1.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonCategory1.FlatAppearance.BorderSize = 0;
            this.buttonCategory1.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonCategory1.Location = new System.Drawing.Point(0, 0);
            this.buttonCategory1.Margin = new System.Windows.Forms.Padding(0);
            this.buttonCategory1.Name = "buttonCategory1";
            this.buttonCategory1.Size = new System.Drawing.Size(259, 109);
            this.buttonCategory1.TabIndex = 49;
            this.buttonCategory1.Text = "buttonCategory1";
            this.buttonCategory1.UseVisualStyleBackColor = false;
            this.buttonCategory1.Click += new System.EventHandler(this.SelectCategory_Click);
            // 
            // buttonCategory39
            // 
            this.buttonCategory39.BackColor = System.Drawing.Color.Gray;
            this.buttonCategory39.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonCategory39.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonCategory39.FlatAppearance.BorderSize = 0;
            this.buttonCategory39.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonCategory39.Location = new System.Drawing.Point(518, 981);
            this.buttonCategory39.Margin = new System.Windows.Forms.Padding(0);
            this.buttonCategory39.Name = "buttonCategory39";
            this.buttonCategory39.Size = new System.Drawing.Size(259, 110);
            this.buttonCategory39.TabIndex = 87;
            this.buttonCategory39.Text = "buttonCategory39";
            this.buttonCategory39.UseVisualStyleBackColor = false;
            this.buttonCategory39.Click += new System.EventHandler(this.SelectCategory_Click);
            // 
            // buttonCategory2
            // 
            this.buttonCategory2.BackColor = System.Drawing.Color.Gray;
            this.buttonCategory2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonCategory2.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonCategory2.FlatAppearance.BorderSize = 0;
            this.buttonCategory2.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonCategory2.Location = new System.Drawing.Point(259, 0);
            this.buttonCategory2.Margin = new System.Windows.Forms.Padding(0);
            this.buttonCategory2.Name = "buttonCategory2";
            this.buttonCategory2.Size = new System.Drawing.Size(259, 109);
            this.buttonCategory2.TabIndex = 50;
            this.buttonCategory2.Text = "buttonCategory2";
            this.buttonCategory2.UseVisualStyleBackColor = false;
            this.buttonCategory2.Click += new System.EventHandler(this.SelectCategory_Click);
            // 
            // buttonCategory38
            // 
            this.buttonCategory38.BackColor = System.Drawing.Color.Gray;
            this.buttonCategory38.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonCategory38.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonCategory38.FlatAppearance.BorderSize = 0;
            this.buttonCategory38.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonCategory38.Location = new System.Drawing.Point(259, 981);
            this.buttonCategory38.Margin = new System.Windows.Forms.Padding(0);
            this.buttonCategory38.Name = "buttonCategory38";
            this.buttonCategory38.Size = new System.Drawing.Size(259, 110);
            this.buttonCategory38.TabIndex = 86;
            this.buttonCategory38.Text = "buttonCategory38";
            this.buttonCategory38.UseVisualStyleBackColor = false;
            this.buttonCategory38.Click += new System.EventHandler(this.SelectCategory_Click);
            // 
            // buttonCategory3
            // 
            this.buttonCategory3.BackColor = System.Drawing.Color.Gray;
            this.buttonCategory3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonCategory3.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonCategory3.FlatAppearance.BorderSize = 0;
            this.buttonCategory3.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonCategory3.Location = new System.Drawing.Point(518, 0);
            this.buttonCategory3.Margin = new System.Windows.Forms.Padding(0);
            this.buttonCategory3.Name = "buttonCategory3";
            this.buttonCategory3.Size = new System.Drawing.Size(259, 109);
            this.buttonCategory3.TabIndex = 51;
            this.buttonCategory3.Text = "buttonCategory3";
            this.buttonCategory3.UseVisualStyleBackColor = false;
            this.buttonCategory3.Click += new System.EventHandler(this.SelectCategory_Click);
            // 
            // buttonCategory37
            // 
            this.buttonCategory37.BackColor = System.Drawing.Color.Gray;
            this.buttonCategory37.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonCategory37.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonCategory37.FlatAppearance.BorderSize = 0;
            this.buttonCategory37.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonCategory37.Location = new System.Drawing.Point(0, 981);
            this.buttonCategory37.Margin = new System.Windows.Forms.Padding(0);
            this.buttonCategory37.Name = "buttonCategory37";
            this.buttonCategory37.Size = new System.Drawing.Size(259, 110);
            this.buttonCategory37.TabIndex = 85;
            this.buttonCategory37.Text = "buttonCategory37";
            this.buttonCategory37.UseVisualStyleBackColor = false;
            this.buttonCategory37.Click += new System.EventHandler(this.SelectCategory_Click);
            // 
            // buttonCategory4
            // 
            this.buttonCategory4.BackColor = System.Drawing.Color.Gray;
            this.buttonCategory4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonCategory4.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonCategory4.FlatAppearance.BorderSize = 0;
            this.buttonCategory4.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonCategory4.Location = new System.Drawing.Point(777, 0);
            this.buttonCategory4.Margin = new System.Windows.Forms.Padding(0);
            this.buttonCategory4.Name = "buttonCategory4";
            this.buttonCategory4.Size = new System.Drawing.Size(261, 109);
            this.buttonCategory4.TabIndex = 52;
            this.buttonCategory4.Text = "buttonCategory4";
            this.buttonCategory4.UseVisualStyleBackColor = false;
            this.buttonCategory4.Click += new System.EventHandler(this.SelectCategory_Click);
            // 
            // buttonCategory36
            // 
            this.buttonCategory36.BackColor = System.Drawing.Color.Gray;
            this.buttonCategory36.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonCategory36.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonCategory36.FlatAppearance.BorderSize = 0;
            this.buttonCategory36.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonCategory36.Location = new System.Drawing.Point(777, 872);
            this.buttonCategory36.Margin = new System.Windows.Forms.Padding(0);
            this.buttonCategory36.Name = "buttonCategory36";
            this.buttonCategory36.Size = new System.Drawing.Size(261, 109);
            this.buttonCategory36.TabIndex = 84;
            this.buttonCategory36.Text = "buttonCategory36";
            this.buttonCategory36.UseVisualStyleBackColor = false;
            this.buttonCategory36.Click += new System.EventHandler(this.SelectCategory_Click);
            // 
            // buttonCategory5
            // 
            this.buttonCategory5.BackColor = System.Drawing.Color.Gray;
            this.buttonCategory5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonCategory5.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonCategory5.FlatAppearance.BorderSize = 0;
            this.buttonCategory5.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonCategory5.Location = new System.Drawing.Point(0, 109);
            this.buttonCategory5.Margin = new System.Windows.Forms.Padding(0);
            this.buttonCategory5.Name = "buttonCategory5";
            this.buttonCategory5.Size = new System.Drawing.Size(259, 109);
            this.buttonCategory5.TabIndex = 53;
            this.buttonCategory5.Text = "buttonCategory5";
            this.buttonCategory5.UseVisualStyleBackColor = false;
            this.buttonCategory5.Click += new System.EventHandler(this.SelectCategory_Click);
            // 
            // buttonCategory35
            // 
            this.buttonCategory35.BackColor = System.Drawing.Color.Gray;
            this.buttonCategory35.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonCategory35.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonCategory35.FlatAppearance.BorderSize = 0;
            this.buttonCategory35.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonCategory35.Location = new System.Drawing.Point(518, 872);
            this.buttonCategory35.Margin = new System.Windows.Forms.Padding(0);
            this.buttonCategory35.Name = "buttonCategory35";
            this.buttonCategory35.Size = new System.Drawing.Size(259, 109);
            this.buttonCategory35.TabIndex = 83;
            this.buttonCategory35.Text = "buttonCategory35";
            this.buttonCategory35.UseVisualStyleBackColor = false;
            this.buttonCategory35.Click += new System.EventHandler(this.SelectCategory_Click);
            // 
            // buttonCategory6
            // 
            this.buttonCategory6.BackColor = System.Drawing.Color.Gray;
            this.buttonCategory6.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonCategory6.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonCategory6.FlatAppearance.BorderSize = 0;
            this.buttonCategory6.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonCategory6.Location = new System.Drawing.Point(259, 109);
            this.buttonCategory6.Margin = new System.Windows.Forms.Padding(0);
            this.buttonCategory6.Name = "buttonCategory6";
            this.buttonCategory6.Size = new System.Drawing.Size(259, 109);
            this.buttonCategory6.TabIndex = 54;
            this.buttonCategory6.Text = "buttonCategory6";
            this.buttonCategory6.UseVisualStyleBackColor = false;
            this.buttonCategory6.Click += new System.EventHandler(this.SelectCategory_Click);
            // 
            // buttonCategory34
            // 
            this.buttonCategory34.BackColor = System.Drawing.Color.Gray;
            this.buttonCategory34.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonCategory34.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonCategory34.FlatAppearance.BorderSize = 0;
            this.buttonCategory34.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonCategory34.Location = new System.Drawing.Point(259, 872);
            this.buttonCategory34.Margin = new System.Windows.Forms.Padding(0);
            this.buttonCategory34.Name = "buttonCategory34";
            this.buttonCategory34.Size = new System.Drawing.Size(259, 109);
            this.buttonCategory34.TabIndex = 82;
            this.buttonCategory34.Text = "buttonCategory34";
            this.buttonCategory34.UseVisualStyleBackColor = false;
            this.buttonCategory34.Click += new System.EventHandler(this.SelectCategory_Click);
            // 
            // buttonCategory7
            // 
            this.buttonCategory7.BackColor = System.Drawing.Color.Gray;
            this.buttonCategory7.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonCategory7.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonCategory7.FlatAppearance.BorderSize = 0;
            this.buttonCategory7.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonCategory7.Location = new System.Drawing.Point(518, 109);
            this.buttonCategory7.Margin = new System.Windows.Forms.Padding(0);
            this.buttonCategory7.Name = "buttonCategory7";
            this.buttonCategory7.Size = new System.Drawing.Size(259, 109);
            this.buttonCategory7.TabIndex = 55;
            this.buttonCategory7.Text = "buttonCategory7";
            this.buttonCategory7.UseVisualStyleBackColor = false;
            this.buttonCategory7.Click += new System.EventHandler(this.SelectCategory_Click);
            // 
            // buttonCategory33
            // 
            this.buttonCategory33.BackColor = System.Drawing.Color.Gray;
            this.buttonCategory33.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonCategory33.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonCategory33.FlatAppearance.BorderSize = 0;
            this.buttonCategory33.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonCategory33.Location = new System.Drawing.Point(0, 872);
            this.buttonCategory33.Margin = new System.Windows.Forms.Padding(0);
            this.buttonCategory33.Name = "buttonCategory33";
            this.buttonCategory33.Size = new System.Drawing.Size(259, 109);
            this.buttonCategory33.TabIndex = 81;
            this.buttonCategory33.Text = "buttonCategory33";
            this.buttonCategory33.UseVisualStyleBackColor = false;
            this.buttonCategory33.Click += new System.EventHandler(this.SelectCategory_Click);
            // 
            // buttonCategory8
            // 
            this.buttonCategory8.BackColor = System.Drawing.Color.Gray;
            this.buttonCategory8.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonCategory8.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonCategory8.FlatAppearance.BorderSize = 0;
            this.buttonCategory8.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonCategory8.Location = new System.Drawing.Point(777, 109);
            this.buttonCategory8.Margin = new System.Windows.Forms.Padding(0);
            this.buttonCategory8.Name = "buttonCategory8";
            this.buttonCategory8.Size = new System.Drawing.Size(261, 109);
            this.buttonCategory8.TabIndex = 56;
            this.buttonCategory8.Text = "buttonCategory8";
            this.buttonCategory8.UseVisualStyleBackColor = false;
            this.buttonCategory8.Click += new System.EventHandler(this.SelectCategory_Click);
            // 
            // buttonCategory32
            // 
            this.buttonCategory32.BackColor = System.Drawing.Color.Gray;
            this.buttonCategory32.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonCategory32.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonCategory32.FlatAppearance.BorderSize = 0;
            this.buttonCategory32.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonCategory32.Location = new System.Drawing.Point(777, 763);
            this.buttonCategory32.Margin = new System.Windows.Forms.Padding(0);
            this.buttonCategory32.Name = "buttonCategory32";
            this.buttonCategory32.Size = new System.Drawing.Size(261, 109);
            this.buttonCategory32.TabIndex = 80;
            this.buttonCategory32.Text = "buttonCategory32";
            this.buttonCategory32.UseVisualStyleBackColor = false;
            this.buttonCategory32.Click += new System.EventHandler(this.SelectCategory_Click);
            // 
            // buttonCategory9
            // 
            this.buttonCategory9.BackColor = System.Drawing.Color.Gray;
            this.buttonCategory9.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonCategory9.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonCategory9.FlatAppearance.BorderSize = 0;
            this.buttonCategory9.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonCategory9.Location = new System.Drawing.Point(0, 218);
            this.buttonCategory9.Margin = new System.Windows.Forms.Padding(0);
            this.buttonCategory9.Name = "buttonCategory9";
            this.buttonCategory9.Size = new System.Drawing.Size(259, 109);
            this.buttonCategory9.TabIndex = 57;
            this.buttonCategory9.Text = "buttonCategory9";
            this.buttonCategory9.UseVisualStyleBackColor = false;
            this.buttonCategory9.Click += new System.EventHandler(this.SelectCategory_Click);
            // 
            // buttonCategory31
            // 
            this.buttonCategory31.BackColor = System.Drawing.Color.Gray;
            this.buttonCategory31.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonCategory31.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonCategory31.FlatAppearance.BorderSize = 0;
            this.buttonCategory31.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonCategory31.Location = new System.Drawing.Point(518, 763);
            this.buttonCategory31.Margin = new System.Windows.Forms.Padding(0);
            this.buttonCategory31.Name = "buttonCategory31";
            this.buttonCategory31.Size = new System.Drawing.Size(259, 109);
            this.buttonCategory31.TabIndex = 79;
            this.buttonCategory31.Text = "buttonCategory31";
            this.buttonCategory31.UseVisualStyleBackColor = false;
            this.buttonCategory31.Click += new System.EventHandler(this.SelectCategory_Click);
            // 
            // buttonCategory10
            // 
            this.buttonCategory10.BackColor = System.Drawing.Color.Gray;
            this.buttonCategory10.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonCategory10.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonCategory10.FlatAppearance.BorderSize = 0;
            this.buttonCategory10.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonCategory10.Location = new System.Drawing.Point(259, 218);
            this.buttonCategory10.Margin = new System.Windows.Forms.Padding(0);
            this.buttonCategory10.Name = "buttonCategory10";
            this.buttonCategory10.Size = new System.Drawing.Size(259, 109);
            this.buttonCategory10.TabIndex = 58;
            this.buttonCategory10.Text = "buttonCategory10";
            this.buttonCategory10.UseVisualStyleBackColor = false;
            this.buttonCategory10.Click += new System.EventHandler(this.SelectCategory_Click);
            // 
            // buttonCategory30
            // 
            this.buttonCategory30.BackColor = System.Drawing.Color.Gray;
            this.buttonCategory30.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonCategory30.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonCategory30.FlatAppearance.BorderSize = 0;
            this.buttonCategory30.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonCategory30.Location = new System.Drawing.Point(259, 763);
            this.buttonCategory30.Margin = new System.Windows.Forms.Padding(0);
            this.buttonCategory30.Name = "buttonCategory30";
            this.buttonCategory30.Size = new System.Drawing.Size(259, 109);
            this.buttonCategory30.TabIndex = 78;
            this.buttonCategory30.Text = "buttonCategory30";
            this.buttonCategory30.UseVisualStyleBackColor = false;
            this.buttonCategory30.Click += new System.EventHandler(this.SelectCategory_Click);
            // 
            // buttonCategory11
            // 
            this.buttonCategory11.BackColor = System.Drawing.Color.Gray;
            this.buttonCategory11.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonCategory11.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonCategory11.FlatAppearance.BorderSize = 0;
            this.buttonCategory11.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonCategory11.Location = new System.Drawing.Point(518, 218);
            this.buttonCategory11.Margin = new System.Windows.Forms.Padding(0);
            this.buttonCategory11.Name = "buttonCategory11";
            this.buttonCategory11.Size = new System.Drawing.Size(259, 109);
            this.buttonCategory11.TabIndex = 59;
            this.buttonCategory11.Text = "buttonCategory11";
            this.buttonCategory11.UseVisualStyleBackColor = false;
            this.buttonCategory11.Click += new System.EventHandler(this.SelectCategory_Click);
            // 
            // buttonCategory29
            // 
            this.buttonCategory29.BackColor = System.Drawing.Color.Gray;
            this.buttonCategory29.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonCategory29.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonCategory29.FlatAppearance.BorderSize = 0;
            this.buttonCategory29.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonCategory29.Location = new System.Drawing.Point(0, 763);
            this.buttonCategory29.Margin = new System.Windows.Forms.Padding(0);
            this.buttonCategory29.Name = "buttonCategory29";
            this.buttonCategory29.Size = new System.Drawing.Size(259, 109);
            this.buttonCategory29.TabIndex = 77;
            this.buttonCategory29.Text = "buttonCategory29";
            this.buttonCategory29.UseVisualStyleBackColor = false;
            this.buttonCategory29.Click += new System.EventHandler(this.SelectCategory_Click);
            // 
            // buttonCategory12
            // 
            this.buttonCategory12.BackColor = System.Drawing.Color.Gray;
            this.buttonCategory12.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonCategory12.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonCategory12.FlatAppearance.BorderSize = 0;
            this.buttonCategory12.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonCategory12.Location = new System.Drawing.Point(777, 218);
            this.buttonCategory12.Margin = new System.Windows.Forms.Padding(0);
            this.buttonCategory12.Name = "buttonCategory12";
            this.buttonCategory12.Size = new System.Drawing.Size(261, 109);
            this.buttonCategory12.TabIndex = 60;
            this.buttonCategory12.Text = "buttonCategory12";
            this.buttonCategory12.UseVisualStyleBackColor = false;
            this.buttonCategory12.Click += new System.EventHandler(this.SelectCategory_Click);
            // 
            // buttonCategory28
            // 
            this.buttonCategory28.BackColor = System.Drawing.Color.Gray;
            this.buttonCategory28.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonCategory28.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonCategory28.FlatAppearance.BorderSize = 0;
            this.buttonCategory28.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonCategory28.Location = new System.Drawing.Point(777, 654);
            this.buttonCategory28.Margin = new System.Windows.Forms.Padding(0);
            this.buttonCategory28.Name = "buttonCategory28";
            this.buttonCategory28.Size = new System.Drawing.Size(261, 109);
            this.buttonCategory28.TabIndex = 76;
            this.buttonCategory28.Text = "buttonCategory28";
            this.buttonCategory28.UseVisualStyleBackColor = false;
            this.buttonCategory28.Click += new System.EventHandler(this.SelectCategory_Click);
            // 
            // buttonCategory13
            // 
            this.buttonCategory13.BackColor = System.Drawing.Color.Gray;
            this.buttonCategory13.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonCategory13.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonCategory13.FlatAppearance.BorderSize = 0;
            this.buttonCategory13.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonCategory13.Location = new System.Drawing.Point(0, 327);
            this.buttonCategory13.Margin = new System.Windows.Forms.Padding(0);
            this.buttonCategory13.Name = "buttonCategory13";
            this.buttonCategory13.Size = new System.Drawing.Size(259, 109);
            this.buttonCategory13.TabIndex = 61;
            this.buttonCategory13.Text = "buttonCategory13";
            this.buttonCategory13.UseVisualStyleBackColor = false;
            this.buttonCategory13.Click += new System.EventHandler(this.SelectCategory_Click);
            // 
            // buttonCategory27
            // 
            this.buttonCategory27.BackColor = System.Drawing.Color.Gray;
            this.buttonCategory27.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonCategory27.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonCategory27.FlatAppearance.BorderSize = 0;
            this.buttonCategory27.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonCategory27.Location = new System.Drawing.Point(518, 654);
            this.buttonCategory27.Margin = new System.Windows.Forms.Padding(0);
            this.buttonCategory27.Name = "buttonCategory27";
            this.buttonCategory27.Size = new System.Drawing.Size(259, 109);
            this.buttonCategory27.TabIndex = 75;
            this.buttonCategory27.Text = "buttonCategory27";
            this.buttonCategory27.UseVisualStyleBackColor = false;
            this.buttonCategory27.Click += new System.EventHandler(this.SelectCategory_Click);
            // 
            // buttonCategory14
            // 
            this.buttonCategory14.BackColor = System.Drawing.Color.Gray;
            this.buttonCategory14.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonCategory14.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonCategory14.FlatAppearance.BorderSize = 0;
            this.buttonCategory14.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonCategory14.Location = new System.Drawing.Point(259, 327);
            this.buttonCategory14.Margin = new System.Windows.Forms.Padding(0);
            this.buttonCategory14.Name = "buttonCategory14";
            this.buttonCategory14.Size = new System.Drawing.Size(259, 109);
            this.buttonCategory14.TabIndex = 62;
            this.buttonCategory14.Text = "buttonCategory14";
            this.buttonCategory14.UseVisualStyleBackColor = false;
            this.buttonCategory14.Click += new System.EventHandler(this.SelectCategory_Click);
            // 
            // buttonCategory26
            // 
            this.buttonCategory26.BackColor = System.Drawing.Color.Gray;
            this.buttonCategory26.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonCategory26.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonCategory26.FlatAppearance.BorderSize = 0;
            this.buttonCategory26.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonCategory26.Location = new System.Drawing.Point(259, 654);
            this.buttonCategory26.Margin = new System.Windows.Forms.Padding(0);
            this.buttonCategory26.Name = "buttonCategory26";
            this.buttonCategory26.Size = new System.Drawing.Size(259, 109);
            this.buttonCategory26.TabIndex = 74;
            this.buttonCategory26.Text = "buttonCategory26";
            this.buttonCategory26.UseVisualStyleBackColor = false;
            this.buttonCategory26.Click += new System.EventHandler(this.SelectCategory_Click);
            // 
            // buttonCategory15
            // 
            this.buttonCategory15.BackColor = System.Drawing.Color.Gray;
            this.buttonCategory15.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonCategory15.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonCategory15.FlatAppearance.BorderSize = 0;
            this.buttonCategory15.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonCategory15.Location = new System.Drawing.Point(518, 327);
            this.buttonCategory15.Margin = new System.Windows.Forms.Padding(0);
            this.buttonCategory15.Name = "buttonCategory15";
            this.buttonCategory15.Size = new System.Drawing.Size(259, 109);
            this.buttonCategory15.TabIndex = 63;
            this.buttonCategory15.Text = "buttonCategory15";
            this.buttonCategory15.UseVisualStyleBackColor = false;
            this.buttonCategory15.Click += new System.EventHandler(this.SelectCategory_Click);
            // 
            // buttonCategory25
            // 
            this.buttonCategory25.BackColor = System.Drawing.Color.Gray;
            this.buttonCategory25.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonCategory25.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonCategory25.FlatAppearance.BorderSize = 0;
            this.buttonCategory25.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonCategory25.Location = new System.Drawing.Point(0, 654);
            this.buttonCategory25.Margin = new System.Windows.Forms.Padding(0);
            this.buttonCategory25.Name = "buttonCategory25";
            this.buttonCategory25.Size = new System.Drawing.Size(259, 109);
            this.buttonCategory25.TabIndex = 73;
            this.buttonCategory25.Text = "buttonCategory25";
            this.buttonCategory25.UseVisualStyleBackColor = false;
            this.buttonCategory25.Click += new System.EventHandler(this.SelectCategory_Click);
            // 
            // buttonCategory16
            // 
            this.buttonCategory16.BackColor = System.Drawing.Color.Gray;
            this.buttonCategory16.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonCategory16.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonCategory16.FlatAppearance.BorderSize = 0;
            this.buttonCategory16.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonCategory16.Location = new System.Drawing.Point(777, 327);
            this.buttonCategory16.Margin = new System.Windows.Forms.Padding(0);
            this.buttonCategory16.Name = "buttonCategory16";
            this.buttonCategory16.Size = new System.Drawing.Size(261, 109);
            this.buttonCategory16.TabIndex = 64;
            this.buttonCategory16.Text = "buttonCategory16";
            this.buttonCategory16.UseVisualStyleBackColor = false;
            this.buttonCategory16.Click += new System.EventHandler(this.SelectCategory_Click);
            // 
            // buttonCategory24
            // 
            this.buttonCategory24.BackColor = System.Drawing.Color.Gray;
            this.buttonCategory24.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonCategory24.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonCategory24.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonCategory24.Location = new System.Drawing.Point(777, 545);
            this.buttonCategory24.Margin = new System.Windows.Forms.Padding(0);
            this.buttonCategory24.Name = "buttonCategory24";
            this.buttonCategory24.Size = new System.Drawing.Size(261, 109);
            this.buttonCategory24.TabIndex = 72;
            this.buttonCategory24.Text = "buttonCategory24";
            this.buttonCategory24.UseVisualStyleBackColor = false;
            this.buttonCategory24.Click += new System.EventHandler(this.SelectCategory_Click);
            // 
            // buttonCategory17
            // 
            this.buttonCategory17.BackColor = System.Drawing.Color.Gray;
            this.buttonCategory17.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonCategory17.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonCategory17.FlatAppearance.BorderSize = 0;
            this.buttonCategory17.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonCategory17.Location = new System.Drawing.Point(0, 436);
            this.buttonCategory17.Margin = new System.Windows.Forms.Padding(0);
            this.buttonCategory17.Name = "buttonCategory17";
            this.buttonCategory17.Size = new System.Drawing.Size(259, 109);
            this.buttonCategory17.TabIndex = 65;
            this.buttonCategory17.Text = "buttonCategory17";
            this.buttonCategory17.UseVisualStyleBackColor = false;
            this.buttonCategory17.Click += new System.EventHandler(this.SelectCategory_Click);
            // 
            // buttonCategory23
            // 
            this.buttonCategory23.BackColor = System.Drawing.Color.Gray;
            this.buttonCategory23.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonCategory23.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonCategory23.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonCategory23.Location = new System.Drawing.Point(518, 545);
            this.buttonCategory23.Margin = new System.Windows.Forms.Padding(0);
            this.buttonCategory23.Name = "buttonCategory23";
            this.buttonCategory23.Size = new System.Drawing.Size(259, 109);
            this.buttonCategory23.TabIndex = 71;
            this.buttonCategory23.Text = "buttonCategory23";
            this.buttonCategory23.UseVisualStyleBackColor = false;
            this.buttonCategory23.Click += new System.EventHandler(this.SelectCategory_Click);
            // 
            // buttonCategory18
            // 
            this.buttonCategory18.BackColor = System.Drawing.Color.Gray;
            this.buttonCategory18.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonCategory18.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonCategory18.FlatAppearance.BorderSize = 0;
            this.buttonCategory18.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonCategory18.Location = new System.Drawing.Point(259, 436);
            this.buttonCategory18.Margin = new System.Windows.Forms.Padding(0);
            this.buttonCategory18.Name = "buttonCategory18";
            this.buttonCategory18.Size = new System.Drawing.Size(259, 109);
            this.buttonCategory18.TabIndex = 66;
            this.buttonCategory18.Text = "buttonCategory18";
            this.buttonCategory18.UseVisualStyleBackColor = false;
            this.buttonCategory18.Click += new System.EventHandler(this.SelectCategory_Click);
            // 
            // buttonCategory22
            // 
            this.buttonCategory22.BackColor = System.Drawing.Color.Gray;
            this.buttonCategory22.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonCategory22.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonCategory22.FlatAppearance.BorderSize = 0;
            this.buttonCategory22.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonCategory22.Location = new System.Drawing.Point(259, 545);
            this.buttonCategory22.Margin = new System.Windows.Forms.Padding(0);
            this.buttonCategory22.Name = "buttonCategory22";
            this.buttonCategory22.Size = new System.Drawing.Size(259, 109);
            this.buttonCategory22.TabIndex = 70;
            this.buttonCategory22.Text = "buttonCategory22";
            this.buttonCategory22.UseVisualStyleBackColor = false;
            this.buttonCategory22.Click += new System.EventHandler(this.SelectCategory_Click);
            // 
            // buttonCategory19
            // 
            this.buttonCategory19.BackColor = System.Drawing.Color.Gray;
            this.buttonCategory19.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonCategory19.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonCategory19.FlatAppearance.BorderSize = 0;
            this.buttonCategory19.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonCategory19.Location = new System.Drawing.Point(518, 436);
            this.buttonCategory19.Margin = new System.Windows.Forms.Padding(0);
            this.buttonCategory19.Name = "buttonCategory19";
            this.buttonCategory19.Size = new System.Drawing.Size(259, 109);
            this.buttonCategory19.TabIndex = 67;
            this.buttonCategory19.Text = "buttonCategory19";
            this.buttonCategory19.UseVisualStyleBackColor = false;
            this.buttonCategory19.Click += new System.EventHandler(this.SelectCategory_Click);
            // 
            // buttonCategory21
            // 
            this.buttonCategory21.BackColor = System.Drawing.Color.Gray;
            this.buttonCategory21.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonCategory21.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonCategory21.FlatAppearance.BorderSize = 0;
            this.buttonCategory21.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonCategory21.Location = new System.Drawing.Point(0, 545);
            this.buttonCategory21.Margin = new System.Windows.Forms.Padding(0);
            this.buttonCategory21.Name = "buttonCategory21";
            this.buttonCategory21.Size = new System.Drawing.Size(259, 109);
            this.buttonCategory21.TabIndex = 69;
            this.buttonCategory21.Text = "buttonCategory21";
            this.buttonCategory21.UseVisualStyleBackColor = false;
            this.buttonCategory21.Click += new System.EventHandler(this.SelectCategory_Click);
            // 
            // buttonCategory20
            // 
            this.buttonCategory20.BackColor = System.Drawing.Color.Gray;
            this.buttonCategory20.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonCategory20.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonCategory20.FlatAppearance.BorderSize = 0;
            this.buttonCategory20.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonCategory20.Location = new System.Drawing.Point(777, 436);
            this.buttonCategory20.Margin = new System.Windows.Forms.Padding(0);
            this.buttonCategory20.Name = "buttonCategory20";
            this.buttonCategory20.Size = new System.Drawing.Size(261, 109);
            this.buttonCategory20.TabIndex = 68;
            this.buttonCategory20.Text = "buttonCategory20";
            this.buttonCategory20.UseVisualStyleBackColor = false;
            this.buttonCategory20.Click += new System.EventHandler(this.SelectCategory_Click);
            // 
            // tabPageProducts
            // 
            this.tabPageProducts.BackColor = System.Drawing.Color.DimGray;
            this.tabPageProducts.Controls.Add(this.TableLayoutProducts);
            this.tabPageProducts.Location = new System.Drawing.Point(4, 5);
            this.tabPageProducts.Margin = new System.Windows.Forms.Padding(0);
            this.tabPageProducts.Name = "tabPageProducts";
            this.tabPageProducts.Size = new System.Drawing.Size(1038, 1091);
            this.tabPageProducts.TabIndex = 1;
            this.tabPageProducts.Text = "tabPageProducts";
            // 
            // TableLayoutProducts
            // 
            this.TableLayoutProducts.ColumnCount = 4;
            this.TableLayoutProducts.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.TableLayoutProducts.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.TableLayoutProducts.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.TableLayoutProducts.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.TableLayoutProducts.Controls.Add(this.buttonProduct40, 3, 9);
            this.TableLayoutProducts.Controls.Add(this.buttonProduct1, 0, 0);
            this.TableLayoutProducts.Controls.Add(this.buttonProduct39, 2, 9);
            this.TableLayoutProducts.Controls.Add(this.buttonProduct2, 1, 0);
            this.TableLayoutProducts.Controls.Add(this.buttonProduct38, 1, 9);
            this.TableLayoutProducts.Controls.Add(this.buttonProduct3, 2, 0);
            this.TableLayoutProducts.Controls.Add(this.buttonProduct37, 0, 9);
            this.TableLayoutProducts.Controls.Add(this.buttonProduct4, 3, 0);
            this.TableLayoutProducts.Controls.Add(this.buttonProduct36, 3, 8);
            this.TableLayoutProducts.Controls.Add(this.buttonProduct5, 0, 1);
            this.TableLayoutProducts.Controls.Add(this.buttonProduct35, 2, 8);
            this.TableLayoutProducts.Controls.Add(this.buttonProduct6, 1, 1);
            this.TableLayoutProducts.Controls.Add(this.buttonProduct34, 1, 8);
            this.TableLayoutProducts.Controls.Add(this.buttonProduct7, 2, 1);
            this.TableLayoutProducts.Controls.Add(this.buttonProduct33, 0, 8);
            this.TableLayoutProducts.Controls.Add(this.buttonProduct8, 3, 1);
            this.TableLayoutProducts.Controls.Add(this.buttonProduct32, 3, 7);
            this.TableLayoutProducts.Controls.Add(this.buttonProduct9, 0, 2);
            this.TableLayoutProducts.Controls.Add(this.buttonProduct31, 2, 7);
            this.TableLayoutProducts.Controls.Add(this.buttonProduct10, 1, 2);
            this.TableLayoutProducts.Controls.Add(this.buttonProduct30, 1, 7);
            this.TableLayoutProducts.Controls.Add(this.buttonProduct11, 2, 2);
            this.TableLayoutProducts.Controls.Add(this.buttonProduct29, 0, 7);
            this.TableLayoutProducts.Controls.Add(this.buttonProduct12, 3, 2);
            this.TableLayoutProducts.Controls.Add(this.buttonProduct28, 3, 6);
            this.TableLayoutProducts.Controls.Add(this.buttonProduct13, 0, 3);
            this.TableLayoutProducts.Controls.Add(this.buttonProduct27, 2, 6);
            this.TableLayoutProducts.Controls.Add(this.buttonProduct14, 1, 3);
            this.TableLayoutProducts.Controls.Add(this.buttonProduct26, 1, 6);
            this.TableLayoutProducts.Controls.Add(this.buttonProduct15, 2, 3);
            this.TableLayoutProducts.Controls.Add(this.buttonProduct25, 0, 6);
            this.TableLayoutProducts.Controls.Add(this.buttonProduct16, 3, 3);
            this.TableLayoutProducts.Controls.Add(this.buttonProduct24, 3, 5);
            this.TableLayoutProducts.Controls.Add(this.buttonProduct17, 0, 4);
            this.TableLayoutProducts.Controls.Add(this.buttonProduct23, 2, 5);
            this.TableLayoutProducts.Controls.Add(this.buttonProduct18, 1, 4);
            this.TableLayoutProducts.Controls.Add(this.buttonProduct22, 1, 5);
            this.TableLayoutProducts.Controls.Add(this.buttonProduct19, 2, 4);
            this.TableLayoutProducts.Controls.Add(this.buttonProduct21, 0, 5);
            this.TableLayoutProducts.Controls.Add(this.buttonProduct20, 3, 4);
            this.TableLayoutProducts.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TableLayoutProducts.Location = new System.Drawing.Point(0, 0);
            this.TableLayoutProducts.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.TableLayoutProducts.Name = "TableLayoutProducts";
            this.TableLayoutProducts.RowCount = 10;
            this.TableLayoutProducts.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 10F));
            this.TableLayoutProducts.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 10F));
            this.TableLayoutProducts.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 10F));
            this.TableLayoutProducts.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 10F));
            this.TableLayoutProducts.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 10F));
            this.TableLayoutProducts.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 10F));
            this.TableLayoutProducts.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 10F));
            this.TableLayoutProducts.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 10F));
            this.TableLayoutProducts.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 10F));
            this.TableLayoutProducts.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 10F));
            this.TableLayoutProducts.Size = new System.Drawing.Size(1038, 1091);
            this.TableLayoutProducts.TabIndex = 85;
            // 
            // buttonProduct40
            // 
            this.buttonProduct40.BackColor = System.Drawing.Color.Gray;
            this.buttonProduct40.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonProduct40.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonProduct40.FlatAppearance.BorderSize = 0;
            this.buttonProduct40.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonProduct40.Location = new System.Drawing.Point(777, 981);
            this.buttonProduct40.Margin = new System.Windows.Forms.Padding(0);
            this.buttonProduct40.Name = "buttonProduct40";
            this.buttonProduct40.Size = new System.Drawing.Size(261, 110);
            this.buttonProduct40.TabIndex = 88;
            this.buttonProduct40.Text = "buttonProduct40";
            this.buttonProduct40.UseVisualStyleBackColor = false;
            this.buttonProduct40.Click += new System.EventHandler(this.SelectProduct_Click);
            // 
            // buttonProduct1
            // 
            this.buttonProduct1.BackColor = System.Drawing.Color.Gray;
            this.buttonProduct1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonProduct1.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonProduct1.FlatAppearance.BorderSize = 0;
            this.buttonProduct1.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonProduct1.Location = new System.Drawing.Point(0, 0);
            this.buttonProduct1.Margin = new System.Windows.Forms.Padding(0);
            this.buttonProduct1.Name = "buttonProduct1";
            this.buttonProduct1.Size = new System.Drawing.Size(259, 109);
            this.buttonProduct1.TabIndex = 49;
            this.buttonProduct1.Text = "buttonProduct1";
            this.buttonProduct1.UseVisualStyleBackColor = false;
            this.buttonProduct1.Click += new System.EventHandler(this.SelectProduct_Click);
            // 
            // buttonProduct39
            // 
            this.buttonProduct39.BackColor = System.Drawing.Color.Gray;
            this.buttonProduct39.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonProduct39.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonProduct39.FlatAppearance.BorderSize = 0;
            this.buttonProduct39.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonProduct39.Location = new System.Drawing.Point(518, 981);
            this.buttonProduct39.Margin = new System.Windows.Forms.Padding(0);
            this.buttonProduct39.Name = "buttonProduct39";
            this.buttonProduct39.Size = new System.Drawing.Size(259, 110);
            this.buttonProduct39.TabIndex = 87;
            this.buttonProduct39.Text = "buttonProduct39";
            this.buttonProduct39.UseVisualStyleBackColor = false;
            this.buttonProduct39.Click += new System.EventHandler(this.SelectProduct_Click);
            // 
            // buttonProduct2
            // 
            this.buttonProduct2.BackColor = System.Drawing.Color.Gray;
            this.buttonProduct2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonProduct2.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonProduct2.FlatAppearance.BorderSize = 0;
            this.buttonProduct2.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonProduct2.Location = new System.Drawing.Point(259, 0);
            this.buttonProduct2.Margin = new System.Windows.Forms.Padding(0);
            this.buttonProduct2.Name = "buttonProduct2";
            this.buttonProduct2.Size = new System.Drawing.Size(259, 109);
            this.buttonProduct2.TabIndex = 50;
            this.buttonProduct2.Text = "buttonProduct2";
            this.buttonProduct2.UseVisualStyleBackColor = false;
            this.buttonProduct2.Click += new System.EventHandler(this.SelectProduct_Click);
            // 
            // buttonProduct38
            // 
            this.buttonProduct38.BackColor = System.Drawing.Color.Gray;
            this.buttonProduct38.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonProduct38.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonProduct38.FlatAppearance.BorderSize = 0;
            this.buttonProduct38.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonProduct38.Location = new System.Drawing.Point(259, 981);
            this.buttonProduct38.Margin = new System.Windows.Forms.Padding(0);
            this.buttonProduct38.Name = "buttonProduct38";
            this.buttonProduct38.Size = new System.Drawing.Size(259, 110);
            this.buttonProduct38.TabIndex = 86;
            this.buttonProduct38.Text = "buttonProduct38";
            this.buttonProduct38.UseVisualStyleBackColor = false;
            this.buttonProduct38.Click += new System.EventHandler(this.SelectProduct_Click);
            // 
            // buttonProduct3
            // 
            this.buttonProduct3.BackColor = System.Drawing.Color.Gray;
            this.buttonProduct3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonProduct3.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonProduct3.FlatAppearance.BorderSize = 0;
            this.buttonProduct3.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonProduct3.Location = new System.Drawing.Point(518, 0);
            this.buttonProduct3.Margin = new System.Windows.Forms.Padding(0);
            this.buttonProduct3.Name = "buttonProduct3";
            this.buttonProduct3.Size = new System.Drawing.Size(259, 109);
            this.buttonProduct3.TabIndex = 51;
            this.buttonProduct3.Text = "buttonProduct3";
            this.buttonProduct3.UseVisualStyleBackColor = false;
            this.buttonProduct3.Click += new System.EventHandler(this.SelectProduct_Click);
            // 
            // buttonProduct37
            // 
            this.buttonProduct37.BackColor = System.Drawing.Color.Gray;
            this.buttonProduct37.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonProduct37.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonProduct37.FlatAppearance.BorderSize = 0;
            this.buttonProduct37.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonProduct37.Location = new System.Drawing.Point(0, 981);
            this.buttonProduct37.Margin = new System.Windows.Forms.Padding(0);
            this.buttonProduct37.Name = "buttonProduct37";
            this.buttonProduct37.Size = new System.Drawing.Size(259, 110);
            this.buttonProduct37.TabIndex = 85;
            this.buttonProduct37.Text = "buttonProduct37";
            this.buttonProduct37.UseVisualStyleBackColor = false;
            this.buttonProduct37.Click += new System.EventHandler(this.SelectProduct_Click);
            // 
            // buttonProduct4
            // 
            this.buttonProduct4.BackColor = System.Drawing.Color.Gray;
            this.buttonProduct4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonProduct4.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonProduct4.FlatAppearance.BorderSize = 0;
            this.buttonProduct4.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonProduct4.Location = new System.Drawing.Point(777, 0);
            this.buttonProduct4.Margin = new System.Windows.Forms.Padding(0);
            this.buttonProduct4.Name = "buttonProduct4";
            this.buttonProduct4.Size = new System.Drawing.Size(261, 109);
            this.buttonProduct4.TabIndex = 52;
            this.buttonProduct4.Text = "buttonProduct4";
            this.buttonProduct4.UseVisualStyleBackColor = false;
            this.buttonProduct4.Click += new System.EventHandler(this.SelectProduct_Click);
            // 
            // buttonProduct36
            // 
            this.buttonProduct36.BackColor = System.Drawing.Color.Gray;
            this.buttonProduct36.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonProduct36.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonProduct36.FlatAppearance.BorderSize = 0;
            this.buttonProduct36.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonProduct36.Location = new System.Drawing.Point(777, 872);
            this.buttonProduct36.Margin = new System.Windows.Forms.Padding(0);
            this.buttonProduct36.Name = "buttonProduct36";
            this.buttonProduct36.Size = new System.Drawing.Size(261, 109);
            this.buttonProduct36.TabIndex = 84;
            this.buttonProduct36.Text = "buttonProduct36";
            this.buttonProduct36.UseVisualStyleBackColor = false;
            this.buttonProduct36.Click += new System.EventHandler(this.SelectProduct_Click);
            // 
            // buttonProduct5
            // 
            this.buttonProduct5.BackColor = System.Drawing.Color.Gray;
            this.buttonProduct5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonProduct5.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonProduct5.FlatAppearance.BorderSize = 0;
            this.buttonProduct5.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonProduct5.Location = new System.Drawing.Point(0, 109);
            this.buttonProduct5.Margin = new System.Windows.Forms.Padding(0);
            this.buttonProduct5.Name = "buttonProduct5";
            this.buttonProduct5.Size = new System.Drawing.Size(259, 109);
            this.buttonProduct5.TabIndex = 53;
            this.buttonProduct5.Text = "buttonProduct5";
            this.buttonProduct5.UseVisualStyleBackColor = false;
            this.buttonProduct5.Click += new System.EventHandler(this.SelectProduct_Click);
            // 
            // buttonProduct35
            // 
            this.buttonProduct35.BackColor = System.Drawing.Color.Gray;
            this.buttonProduct35.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonProduct35.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonProduct35.FlatAppearance.BorderSize = 0;
            this.buttonProduct35.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonProduct35.Location = new System.Drawing.Point(518, 872);
            this.buttonProduct35.Margin = new System.Windows.Forms.Padding(0);
            this.buttonProduct35.Name = "buttonProduct35";
            this.buttonProduct35.Size = new System.Drawing.Size(259, 109);
            this.buttonProduct35.TabIndex = 83;
            this.buttonProduct35.Text = "buttonProduct35";
            this.buttonProduct35.UseVisualStyleBackColor = false;
            this.buttonProduct35.Click += new System.EventHandler(this.SelectProduct_Click);
            // 
            // buttonProduct6
            // 
            this.buttonProduct6.BackColor = System.Drawing.Color.Gray;
            this.buttonProduct6.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonProduct6.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonProduct6.FlatAppearance.BorderSize = 0;
            this.buttonProduct6.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonProduct6.Location = new System.Drawing.Point(259, 109);
            this.buttonProduct6.Margin = new System.Windows.Forms.Padding(0);
            this.buttonProduct6.Name = "buttonProduct6";
            this.buttonProduct6.Size = new System.Drawing.Size(259, 109);
            this.buttonProduct6.TabIndex = 54;
            this.buttonProduct6.Text = "buttonProduct6";
            this.buttonProduct6.UseVisualStyleBackColor = false;
            this.buttonProduct6.Click += new System.EventHandler(this.SelectProduct_Click);
            // 
            // buttonProduct34
            // 
            this.buttonProduct34.BackColor = System.Drawing.Color.Gray;
            this.buttonProduct34.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonProduct34.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonProduct34.FlatAppearance.BorderSize = 0;
            this.buttonProduct34.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonProduct34.Location = new System.Drawing.Point(259, 872);
            this.buttonProduct34.Margin = new System.Windows.Forms.Padding(0);
            this.buttonProduct34.Name = "buttonProduct34";
            this.buttonProduct34.Size = new System.Drawing.Size(259, 109);
            this.buttonProduct34.TabIndex = 82;
            this.buttonProduct34.Text = "buttonProduct34";
            this.buttonProduct34.UseVisualStyleBackColor = false;
            this.buttonProduct34.Click += new System.EventHandler(this.SelectProduct_Click);
            // 
            // buttonProduct7
            // 
            this.buttonProduct7.BackColor = System.Drawing.Color.Gray;
            this.buttonProduct7.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonProduct7.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonProduct7.FlatAppearance.BorderSize = 0;
            this.buttonProduct7.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonProduct7.Location = new System.Drawing.Point(518, 109);
            this.buttonProduct7.Margin = new System.Windows.Forms.Padding(0);
            this.buttonProduct7.Name = "buttonProduct7";
            this.buttonProduct7.Size = new System.Drawing.Size(259, 109);
            this.buttonProduct7.TabIndex = 55;
            this.buttonProduct7.Text = "buttonProduct7";
            this.buttonProduct7.UseVisualStyleBackColor = false;
            this.buttonProduct7.Click += new System.EventHandler(this.SelectProduct_Click);
            // 
            // buttonProduct33
            // 
            this.buttonProduct33.BackColor = System.Drawing.Color.Gray;
            this.buttonProduct33.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonProduct33.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonProduct33.FlatAppearance.BorderSize = 0;
            this.buttonProduct33.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonProduct33.Location = new System.Drawing.Point(0, 872);
            this.buttonProduct33.Margin = new System.Windows.Forms.Padding(0);
            this.buttonProduct33.Name = "buttonProduct33";
            this.buttonProduct33.Size = new System.Drawing.Size(259, 109);
            this.buttonProduct33.TabIndex = 81;
            this.buttonProduct33.Text = "buttonProduct33";
            this.buttonProduct33.UseVisualStyleBackColor = false;
            this.buttonProduct33.Click += new System.EventHandler(this.SelectProduct_Click);
            // 
            // buttonProduct8
            // 
            this.buttonProduct8.BackColor = System.Drawing.Color.Gray;
            this.buttonProduct8.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonProduct8.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonProduct8.FlatAppearance.BorderSize = 0;
            this.buttonProduct8.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonProduct8.Location = new System.Drawing.Point(777, 109);
            this.buttonProduct8.Margin = new System.Windows.Forms.Padding(0);
            this.buttonProduct8.Name = "buttonProduct8";
            this.buttonProduct8.Size = new System.Drawing.Size(261, 109);
            this.buttonProduct8.TabIndex = 56;
            this.buttonProduct8.Text = "buttonProduct8";
            this.buttonProduct8.UseVisualStyleBackColor = false;
            this.buttonProduct8.Click += new System.EventHandler(this.SelectProduct_Click);
            // 
            // buttonProduct32
            // 
            this.buttonProduct32.BackColor = System.Drawing.Color.Gray;
            this.buttonProduct32.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonProduct32.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonProduct32.FlatAppearance.BorderSize = 0;
            this.buttonProduct32.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonProduct32.Location = new System.Drawing.Point(777, 763);
            this.buttonProduct32.Margin = new System.Windows.Forms.Padding(0);
            this.buttonProduct32.Name = "buttonProduct32";
            this.buttonProduct32.Size = new System.Drawing.Size(261, 109);
            this.buttonProduct32.TabIndex = 80;
            this.buttonProduct32.Text = "buttonProduct32";
            this.buttonProduct32.UseVisualStyleBackColor = false;
            this.buttonProduct32.Click += new System.EventHandler(this.SelectProduct_Click);
            // 
            // buttonProduct9
            // 
            this.buttonProduct9.BackColor = System.Drawing.Color.Gray;
            this.buttonProduct9.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonProduct9.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonProduct9.FlatAppearance.BorderSize = 0;
            this.buttonProduct9.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonProduct9.Location = new System.Drawing.Point(0, 218);
            this.buttonProduct9.Margin = new System.Windows.Forms.Padding(0);
            this.buttonProduct9.Name = "buttonProduct9";
            this.buttonProduct9.Size = new System.Drawing.Size(259, 109);
            this.buttonProduct9.TabIndex = 57;
            this.buttonProduct9.Text = "buttonProduct9";
            this.buttonProduct9.UseVisualStyleBackColor = false;
            this.buttonProduct9.Click += new System.EventHandler(this.SelectProduct_Click);
            // 
            // buttonProduct31
            // 
            this.buttonProduct31.BackColor = System.Drawing.Color.Gray;
            this.buttonProduct31.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonProduct31.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonProduct31.FlatAppearance.BorderSize = 0;
            this.buttonProduct31.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonProduct31.Location = new System.Drawing.Point(518, 763);
            this.buttonProduct31.Margin = new System.Windows.Forms.Padding(0);
            this.buttonProduct31.Name = "buttonProduct31";
            this.buttonProduct31.Size = new System.Drawing.Size(259, 109);
            this.buttonProduct31.TabIndex = 79;
            this.buttonProduct31.Text = "buttonProduct31";
            this.buttonProduct31.UseVisualStyleBackColor = false;
            this.buttonProduct31.Click += new System.EventHandler(this.SelectProduct_Click);
            // 
            // buttonProduct10
            // 
            this.buttonProduct10.BackColor = System.Drawing.Color.Gray;
            this.buttonProduct10.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonProduct10.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonProduct10.FlatAppearance.BorderSize = 0;
            this.buttonProduct10.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonProduct10.Location = new System.Drawing.Point(259, 218);
            this.buttonProduct10.Margin = new System.Windows.Forms.Padding(0);
            this.buttonProduct10.Name = "buttonProduct10";
            this.buttonProduct10.Size = new System.Drawing.Size(259, 109);
            this.buttonProduct10.TabIndex = 58;
            this.buttonProduct10.Text = "buttonProduct10";
            this.buttonProduct10.UseVisualStyleBackColor = false;
            this.buttonProduct10.Click += new System.EventHandler(this.SelectProduct_Click);
            // 
            // buttonProduct30
            // 
            this.buttonProduct30.BackColor = System.Drawing.Color.Gray;
            this.buttonProduct30.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonProduct30.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonProduct30.FlatAppearance.BorderSize = 0;
            this.buttonProduct30.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonProduct30.Location = new System.Drawing.Point(259, 763);
            this.buttonProduct30.Margin = new System.Windows.Forms.Padding(0);
            this.buttonProduct30.Name = "buttonProduct30";
            this.buttonProduct30.Size = new System.Drawing.Size(259, 109);
            this.buttonProduct30.TabIndex = 78;
            this.buttonProduct30.Text = "buttonProduct30";
            this.buttonProduct30.UseVisualStyleBackColor = false;
            this.buttonProduct30.Click += new System.EventHandler(this.SelectProduct_Click);
            // 
            // buttonProduct11
            // 
            this.buttonProduct11.BackColor = System.Drawing.Color.Gray;
            this.buttonProduct11.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonProduct11.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonProduct11.FlatAppearance.BorderSize = 0;
            this.buttonProduct11.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonProduct11.Location = new System.Drawing.Point(518, 218);
            this.buttonProduct11.Margin = new System.Windows.Forms.Padding(0);
            this.buttonProduct11.Name = "buttonProduct11";
            this.buttonProduct11.Size = new System.Drawing.Size(259, 109);
            this.buttonProduct11.TabIndex = 59;
            this.buttonProduct11.Text = "buttonProduct11";
            this.buttonProduct11.UseVisualStyleBackColor = false;
            this.buttonProduct11.Click += new System.EventHandler(this.SelectProduct_Click);
            // 
            // buttonProduct29
            // 
            this.buttonProduct29.BackColor = System.Drawing.Color.Gray;
            this.buttonProduct29.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonProduct29.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonProduct29.FlatAppearance.BorderSize = 0;
            this.buttonProduct29.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonProduct29.Location = new System.Drawing.Point(0, 763);
            this.buttonProduct29.Margin = new System.Windows.Forms.Padding(0);
            this.buttonProduct29.Name = "buttonProduct29";
            this.buttonProduct29.Size = new System.Drawing.Size(259, 109);
            this.buttonProduct29.TabIndex = 77;
            this.buttonProduct29.Text = "buttonProduct29";
            this.buttonProduct29.UseVisualStyleBackColor = false;
            this.buttonProduct29.Click += new System.EventHandler(this.SelectProduct_Click);
            // 
            // buttonProduct12
            // 
            this.buttonProduct12.BackColor = System.Drawing.Color.Gray;
            this.buttonProduct12.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonProduct12.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonProduct12.FlatAppearance.BorderSize = 0;
            this.buttonProduct12.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonProduct12.Location = new System.Drawing.Point(777, 218);
            this.buttonProduct12.Margin = new System.Windows.Forms.Padding(0);
            this.buttonProduct12.Name = "buttonProduct12";
            this.buttonProduct12.Size = new System.Drawing.Size(261, 109);
            this.buttonProduct12.TabIndex = 60;
            this.buttonProduct12.Text = "buttonProduct12";
            this.buttonProduct12.UseVisualStyleBackColor = false;
            this.buttonProduct12.Click += new System.EventHandler(this.SelectProduct_Click);
            // 
            // buttonProduct28
            // 
            this.buttonProduct28.BackColor = System.Drawing.Color.Gray;
            this.buttonProduct28.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonProduct28.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonProduct28.FlatAppearance.BorderSize = 0;
            this.buttonProduct28.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonProduct28.Location = new System.Drawing.Point(777, 654);
            this.buttonProduct28.Margin = new System.Windows.Forms.Padding(0);
            this.buttonProduct28.Name = "buttonProduct28";
            this.buttonProduct28.Size = new System.Drawing.Size(261, 109);
            this.buttonProduct28.TabIndex = 76;
            this.buttonProduct28.Text = "buttonProduct28";
            this.buttonProduct28.UseVisualStyleBackColor = false;
            this.buttonProduct28.Click += new System.EventHandler(this.SelectProduct_Click);
            // 
            // buttonProduct13
            // 
            this.buttonProduct13.BackColor = System.Drawing.Color.Gray;
            this.buttonProduct13.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonProduct13.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonProduct13.FlatAppearance.BorderSize = 0;
            this.buttonProduct13.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonProduct13.Location = new System.Drawing.Point(0, 327);
            this.buttonProduct13.Margin = new System.Windows.Forms.Padding(0);
            this.buttonProduct13.Name = "buttonProduct13";
            this.buttonProduct13.Size = new System.Drawing.Size(259, 109);
            this.buttonProduct13.TabIndex = 61;
            this.buttonProduct13.Text = "buttonProduct13";
            this.buttonProduct13.UseVisualStyleBackColor = false;
            this.buttonProduct13.Click += new System.EventHandler(this.SelectProduct_Click);
            // 
            // buttonProduct27
            // 
            this.buttonProduct27.BackColor = System.Drawing.Color.Gray;
            this.buttonProduct27.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonProduct27.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonProduct27.FlatAppearance.BorderSize = 0;
            this.buttonProduct27.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonProduct27.Location = new System.Drawing.Point(518, 654);
            this.buttonProduct27.Margin = new System.Windows.Forms.Padding(0);
            this.buttonProduct27.Name = "buttonProduct27";
            this.buttonProduct27.Size = new System.Drawing.Size(259, 109);
            this.buttonProduct27.TabIndex = 75;
            this.buttonProduct27.Text = "buttonProduct27";
            this.buttonProduct27.UseVisualStyleBackColor = false;
            this.buttonProduct27.Click += new System.EventHandler(this.SelectProduct_Click);
            // 
            // buttonProduct14
            // 
            this.buttonProduct14.BackColor = System.Drawing.Color.Gray;
            this.buttonProduct14.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonProduct14.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonProduct14.FlatAppearance.BorderSize = 0;
            this.buttonProduct14.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonProduct14.Location = new System.Drawing.Point(259, 327);
            this.buttonProduct14.Margin = new System.Windows.Forms.Padding(0);
            this.buttonProduct14.Name = "buttonProduct14";
            this.buttonProduct14.Size = new System.Drawing.Size(259, 109);
            this.buttonProduct14.TabIndex = 62;
            this.buttonProduct14.Text = "buttonProduct14";
            this.buttonProduct14.UseVisualStyleBackColor = false;
            this.buttonProduct14.Click += new System.EventHandler(this.SelectProduct_Click);
            // 
            // buttonProduct26
            // 
            this.buttonProduct26.BackColor = System.Drawing.Color.Gray;
            this.buttonProduct26.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonProduct26.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonProduct26.FlatAppearance.BorderSize = 0;
            this.buttonProduct26.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonProduct26.Location = new System.Drawing.Point(259, 654);
            this.buttonProduct26.Margin = new System.Windows.Forms.Padding(0);
            this.buttonProduct26.Name = "buttonProduct26";
            this.buttonProduct26.Size = new System.Drawing.Size(259, 109);
            this.buttonProduct26.TabIndex = 74;
            this.buttonProduct26.Text = "buttonProduct26";
            this.buttonProduct26.UseVisualStyleBackColor = false;
            this.buttonProduct26.Click += new System.EventHandler(this.SelectProduct_Click);
            // 
            // buttonProduct15
            // 
            this.buttonProduct15.BackColor = System.Drawing.Color.Gray;
            this.buttonProduct15.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonProduct15.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonProduct15.FlatAppearance.BorderSize = 0;
            this.buttonProduct15.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonProduct15.Location = new System.Drawing.Point(518, 327);
            this.buttonProduct15.Margin = new System.Windows.Forms.Padding(0);
            this.buttonProduct15.Name = "buttonProduct15";
            this.buttonProduct15.Size = new System.Drawing.Size(259, 109);
            this.buttonProduct15.TabIndex = 63;
            this.buttonProduct15.Text = "buttonProduct15";
            this.buttonProduct15.UseVisualStyleBackColor = false;
            this.buttonProduct15.Click += new System.EventHandler(this.SelectProduct_Click);
            // 
            // buttonProduct25
            // 
            this.buttonProduct25.BackColor = System.Drawing.Color.Gray;
            this.buttonProduct25.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonProduct25.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonProduct25.FlatAppearance.BorderSize = 0;
            this.buttonProduct25.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonProduct25.Location = new System.Drawing.Point(0, 654);
            this.buttonProduct25.Margin = new System.Windows.Forms.Padding(0);
            this.buttonProduct25.Name = "buttonProduct25";
            this.buttonProduct25.Size = new System.Drawing.Size(259, 109);
            this.buttonProduct25.TabIndex = 73;
            this.buttonProduct25.Text = "buttonProduct25";
            this.buttonProduct25.UseVisualStyleBackColor = false;
            this.buttonProduct25.Click += new System.EventHandler(this.SelectProduct_Click);
            // 
            // buttonProduct16
            // 
            this.buttonProduct16.BackColor = System.Drawing.Color.Gray;
            this.buttonProduct16.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonProduct16.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonProduct16.FlatAppearance.BorderSize = 0;
            this.buttonProduct16.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonProduct16.Location = new System.Drawing.Point(777, 327);
            this.buttonProduct16.Margin = new System.Windows.Forms.Padding(0);
            this.buttonProduct16.Name = "buttonProduct16";
            this.buttonProduct16.Size = new System.Drawing.Size(261, 109);
            this.buttonProduct16.TabIndex = 64;
            this.buttonProduct16.Text = "buttonProduct16";
            this.buttonProduct16.UseVisualStyleBackColor = false;
            this.buttonProduct16.Click += new System.EventHandler(this.SelectProduct_Click);
            // 
            // buttonProduct24
            // 
            this.buttonProduct24.BackColor = System.Drawing.Color.Gray;
            this.buttonProduct24.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonProduct24.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonProduct24.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonProduct24.Location = new System.Drawing.Point(777, 545);
            this.buttonProduct24.Margin = new System.Windows.Forms.Padding(0);
            this.buttonProduct24.Name = "buttonProduct24";
            this.buttonProduct24.Size = new System.Drawing.Size(261, 109);
            this.buttonProduct24.TabIndex = 72;
            this.buttonProduct24.Text = "buttonProduct24";
            this.buttonProduct24.UseVisualStyleBackColor = false;
            this.buttonProduct24.Click += new System.EventHandler(this.SelectProduct_Click);
            // 
            // buttonProduct17
            // 
            this.buttonProduct17.BackColor = System.Drawing.Color.Gray;
            this.buttonProduct17.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonProduct17.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonProduct17.FlatAppearance.BorderSize = 0;
            this.buttonProduct17.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonProduct17.Location = new System.Drawing.Point(0, 436);
            this.buttonProduct17.Margin = new System.Windows.Forms.Padding(0);
            this.buttonProduct17.Name = "buttonProduct17";
            this.buttonProduct17.Size = new System.Drawing.Size(259, 109);
            this.buttonProduct17.TabIndex = 65;
            this.buttonProduct17.Text = "buttonProduct17";
            this.buttonProduct17.UseVisualStyleBackColor = false;
            this.buttonProduct17.Click += new System.EventHandler(this.SelectProduct_Click);
            // 
            // buttonProduct23
            // 
            this.buttonProduct23.BackColor = System.Drawing.Color.Gray;
            this.buttonProduct23.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonProduct23.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonProduct23.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonProduct23.Location = new System.Drawing.Point(518, 545);
            this.buttonProduct23.Margin = new System.Windows.Forms.Padding(0);
            this.buttonProduct23.Name = "buttonProduct23";
            this.buttonProduct23.Size = new System.Drawing.Size(259, 109);
            this.buttonProduct23.TabIndex = 71;
            this.buttonProduct23.Text = "buttonProduct23";
            this.buttonProduct23.UseVisualStyleBackColor = false;
            this.buttonProduct23.Click += new System.EventHandler(this.SelectProduct_Click);
            // 
            // buttonProduct18
            // 
            this.buttonProduct18.BackColor = System.Drawing.Color.Gray;
            this.buttonProduct18.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonProduct18.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonProduct18.FlatAppearance.BorderSize = 0;
            this.buttonProduct18.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonProduct18.Location = new System.Drawing.Point(259, 436);
            this.buttonProduct18.Margin = new System.Windows.Forms.Padding(0);
            this.buttonProduct18.Name = "buttonProduct18";
            this.buttonProduct18.Size = new System.Drawing.Size(259, 109);
            this.buttonProduct18.TabIndex = 66;
            this.buttonProduct18.Text = "buttonProduct18";
            this.buttonProduct18.UseVisualStyleBackColor = false;
            this.buttonProduct18.Click += new System.EventHandler(this.SelectProduct_Click);
            // 
            // buttonProduct22
            // 
            this.buttonProduct22.BackColor = System.Drawing.Color.Gray;
            this.buttonProduct22.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonProduct22.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonProduct22.FlatAppearance.BorderSize = 0;
            this.buttonProduct22.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonProduct22.Location = new System.Drawing.Point(259, 545);
            this.buttonProduct22.Margin = new System.Windows.Forms.Padding(0);
            this.buttonProduct22.Name = "buttonProduct22";
            this.buttonProduct22.Size = new System.Drawing.Size(259, 109);
            this.buttonProduct22.TabIndex = 70;
            this.buttonProduct22.Text = "buttonProduct22";
            this.buttonProduct22.UseVisualStyleBackColor = false;
            this.buttonProduct22.Click += new System.EventHandler(this.SelectProduct_Click);
            // 
            // buttonProduct19
            // 
            this.buttonProduct19.BackColor = System.Drawing.Color.Gray;
            this.buttonProduct19.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonProduct19.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonProduct19.FlatAppearance.BorderSize = 0;
            this.buttonProduct19.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonProduct19.Location = new System.Drawing.Point(518, 436);
            this.buttonProduct19.Margin = new System.Windows.Forms.Padding(0);
            this.buttonProduct19.Name = "buttonProduct19";
            this.buttonProduct19.Size = new System.Drawing.Size(259, 109);
            this.buttonProduct19.TabIndex = 67;
            this.buttonProduct19.Text = "buttonProduct19";
            this.buttonProduct19.UseVisualStyleBackColor = false;
            this.buttonProduct19.Click += new System.EventHandler(this.SelectProduct_Click);
            // 
            // buttonProduct21
            // 
            this.buttonProduct21.BackColor = System.Drawing.Color.Gray;
            this.buttonProduct21.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonProduct21.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonProduct21.FlatAppearance.BorderSize = 0;
            this.buttonProduct21.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonProduct21.Location = new System.Drawing.Point(0, 545);
            this.buttonProduct21.Margin = new System.Windows.Forms.Padding(0);
            this.buttonProduct21.Name = "buttonProduct21";
            this.buttonProduct21.Size = new System.Drawing.Size(259, 109);
            this.buttonProduct21.TabIndex = 69;
            this.buttonProduct21.Text = "buttonProduct21";
            this.buttonProduct21.UseVisualStyleBackColor = false;
            this.buttonProduct21.Click += new System.EventHandler(this.SelectProduct_Click);
            // 
            // buttonProduct20
            // 
            this.buttonProduct20.BackColor = System.Drawing.Color.Gray;
            this.buttonProduct20.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonProduct20.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonProduct20.FlatAppearance.BorderSize = 0;
            this.buttonProduct20.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonProduct20.Location = new System.Drawing.Point(777, 436);
            this.buttonProduct20.Margin = new System.Windows.Forms.Padding(0);
            this.buttonProduct20.Name = "buttonProduct20";
            this.buttonProduct20.Size = new System.Drawing.Size(261, 109);
            this.buttonProduct20.TabIndex = 68;
            this.buttonProduct20.Text = "buttonProduct20";
            this.buttonProduct20.UseVisualStyleBackColor = false;
            this.buttonProduct20.Click += new System.EventHandler(this.SelectProduct_Click);
            // 
            // Deposit
            // 
            this.Deposit.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.Deposit.Controls.Add(this.TableLayoutDeposit);
            this.Deposit.Location = new System.Drawing.Point(4, 5);
            this.Deposit.Margin = new System.Windows.Forms.Padding(0);
            this.Deposit.Name = "Deposit";
            this.Deposit.Size = new System.Drawing.Size(1038, 1091);
            this.Deposit.TabIndex = 2;
            this.Deposit.Text = "Deposit";
            // 
            // TableLayoutDeposit
            // 
            this.TableLayoutDeposit.ColumnCount = 4;
            this.TableLayoutDeposit.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.TableLayoutDeposit.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.TableLayoutDeposit.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.TableLayoutDeposit.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.TableLayoutDeposit.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TableLayoutDeposit.Location = new System.Drawing.Point(0, 0);
            this.TableLayoutDeposit.Margin = new System.Windows.Forms.Padding(0);
            this.TableLayoutDeposit.Name = "TableLayoutDeposit";
            this.TableLayoutDeposit.RowCount = 10;
            this.TableLayoutDeposit.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 10F));
            this.TableLayoutDeposit.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 10F));
            this.TableLayoutDeposit.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 10F));
            this.TableLayoutDeposit.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 10F));
            this.TableLayoutDeposit.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 10F));
            this.TableLayoutDeposit.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 10F));
            this.TableLayoutDeposit.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 10F));
            this.TableLayoutDeposit.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 10F));
            this.TableLayoutDeposit.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 10F));
            this.TableLayoutDeposit.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 10F));
            this.TableLayoutDeposit.Size = new System.Drawing.Size(1038, 1091);
            this.TableLayoutDeposit.TabIndex = 85;
            // 
            // Empties
            // 
            this.Empties.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.Empties.Controls.Add(this.TableLayoutEmpties);
            this.Empties.Location = new System.Drawing.Point(4, 5);
            this.Empties.Margin = new System.Windows.Forms.Padding(0);
            this.Empties.Name = "Empties";
            this.Empties.Size = new System.Drawing.Size(1038, 1091);
            this.Empties.TabIndex = 3;
            this.Empties.Text = "Empties";
            // 
            // TableLayoutEmpties
            // 
            this.TableLayoutEmpties.ColumnCount = 4;
            this.TableLayoutEmpties.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.TableLayoutEmpties.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.TableLayoutEmpties.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.TableLayoutEmpties.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.TableLayoutEmpties.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TableLayoutEmpties.Location = new System.Drawing.Point(0, 0);
            this.TableLayoutEmpties.Margin = new System.Windows.Forms.Padding(0);
            this.TableLayoutEmpties.Name = "TableLayoutEmpties";
            this.TableLayoutEmpties.RowCount = 10;
            this.TableLayoutEmpties.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 10F));
            this.TableLayoutEmpties.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 10F));
            this.TableLayoutEmpties.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 10F));
            this.TableLayoutEmpties.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 10F));
            this.TableLayoutEmpties.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 10F));
            this.TableLayoutEmpties.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 10F));
            this.TableLayoutEmpties.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 10F));
            this.TableLayoutEmpties.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 10F));
            this.TableLayoutEmpties.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 10F));
            this.TableLayoutEmpties.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 10F));
            this.TableLayoutEmpties.Size = new System.Drawing.Size(1038, 1091);
            this.TableLayoutEmpties.TabIndex = 85;
            // 
            // TableLayoutMain
            // 
            this.TableLayoutMain.ColumnCount = 1;
            this.TableLayoutMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.TableLayoutMain.Controls.Add(this.tableLayoutPanel2, 0, 0);
            this.TableLayoutMain.Controls.Add(this.tableLayoutPanel3, 0, 2);
            this.TableLayoutMain.Controls.Add(this.tableLayoutPanel10, 0, 1);
            this.TableLayoutMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TableLayoutMain.Location = new System.Drawing.Point(0, 0);
            this.TableLayoutMain.Margin = new System.Windows.Forms.Padding(0);
            this.TableLayoutMain.Name = "TableLayoutMain";
            this.TableLayoutMain.RowCount = 3;
            this.TableLayoutMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 130F));
            this.TableLayoutMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 41F));
            this.TableLayoutMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.TableLayoutMain.Size = new System.Drawing.Size(2091, 1393);
            this.TableLayoutMain.TabIndex = 83;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 9;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 11.11111F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 11.11111F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 11.11111F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 11.11111F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 11.11111F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 11.11111F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 11.11111F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 11.11111F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 11.11111F));
            this.tableLayoutPanel2.Controls.Add(this.Office, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.CancelReceipt, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this.ReprintReceipt, 2, 0);
            this.tableLayoutPanel2.Controls.Add(this.UserReport, 3, 0);
            this.tableLayoutPanel2.Controls.Add(this.OpenCashDrawer, 4, 0);
            this.tableLayoutPanel2.Controls.Add(this.DrawerPull, 5, 0);
            this.tableLayoutPanel2.Controls.Add(this.InputOutput, 6, 0);
            this.tableLayoutPanel2.Controls.Add(this.Logout, 7, 0);
            this.tableLayoutPanel2.Controls.Add(this.buttonExit, 8, 0);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel2.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(2091, 130);
            this.tableLayoutPanel2.TabIndex = 0;
            // 
            // tableLayoutPanel3
            // 
            this.tableLayoutPanel3.ColumnCount = 1;
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel3.Controls.Add(this.tableLayoutPanel4, 0, 0);
            this.tableLayoutPanel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel3.Location = new System.Drawing.Point(0, 171);
            this.tableLayoutPanel3.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.RowCount = 1;
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 1222F));
            this.tableLayoutPanel3.Size = new System.Drawing.Size(2091, 1222);
            this.tableLayoutPanel3.TabIndex = 77;
            // 
            // tableLayoutPanel4
            // 
            this.tableLayoutPanel4.ColumnCount = 2;
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel4.Controls.Add(this.tableLayoutPanel7, 1, 0);
            this.tableLayoutPanel4.Controls.Add(this.tableLayoutPanel6, 0, 0);
            this.tableLayoutPanel4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel4.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel4.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel4.Name = "tableLayoutPanel4";
            this.tableLayoutPanel4.RowCount = 1;
            this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel4.Size = new System.Drawing.Size(2091, 1222);
            this.tableLayoutPanel4.TabIndex = 0;
            // 
            // tableLayoutPanel7
            // 
            this.tableLayoutPanel7.ColumnCount = 1;
            this.tableLayoutPanel7.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel7.Controls.Add(this.tableLayoutPanel8, 0, 0);
            this.tableLayoutPanel7.Controls.Add(this.tabControlSelector, 0, 1);
            this.tableLayoutPanel7.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel7.Location = new System.Drawing.Point(1045, 0);
            this.tableLayoutPanel7.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel7.Name = "tableLayoutPanel7";
            this.tableLayoutPanel7.RowCount = 2;
            this.tableLayoutPanel7.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 122F));
            this.tableLayoutPanel7.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel7.Size = new System.Drawing.Size(1046, 1222);
            this.tableLayoutPanel7.TabIndex = 85;
            // 
            // tableLayoutPanel8
            // 
            this.tableLayoutPanel8.ColumnCount = 4;
            this.tableLayoutPanel8.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanel8.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanel8.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanel8.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanel8.Controls.Add(this.SelectCustomer, 0, 0);
            this.tableLayoutPanel8.Controls.Add(this.SelectorBack, 1, 0);
            this.tableLayoutPanel8.Controls.Add(this.SelectorForward, 2, 0);
            this.tableLayoutPanel8.Controls.Add(this.buttonToCategories, 3, 0);
            this.tableLayoutPanel8.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel8.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel8.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel8.Name = "tableLayoutPanel8";
            this.tableLayoutPanel8.RowCount = 1;
            this.tableLayoutPanel8.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel8.Size = new System.Drawing.Size(1046, 122);
            this.tableLayoutPanel8.TabIndex = 1;
            // 
            // tableLayoutPanel6
            // 
            this.tableLayoutPanel6.ColumnCount = 1;
            this.tableLayoutPanel6.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel6.Controls.Add(this.TableLayoutLowerLeft, 0, 2);
            this.tableLayoutPanel6.Controls.Add(this.tableLayoutPanel5, 0, 0);
            this.tableLayoutPanel6.Controls.Add(this.ShoppingCartContainer, 0, 1);
            this.tableLayoutPanel6.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel6.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel6.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel6.Name = "tableLayoutPanel6";
            this.tableLayoutPanel6.RowCount = 3;
            this.tableLayoutPanel6.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 122F));
            this.tableLayoutPanel6.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 57.1116F));
            this.tableLayoutPanel6.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 42.8884F));
            this.tableLayoutPanel6.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 48F));
            this.tableLayoutPanel6.Size = new System.Drawing.Size(1045, 1222);
            this.tableLayoutPanel6.TabIndex = 84;
            // 
            // TableLayoutLowerLeft
            // 
            this.TableLayoutLowerLeft.ColumnCount = 2;
            this.TableLayoutLowerLeft.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.TableLayoutLowerLeft.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.TableLayoutLowerLeft.Controls.Add(this.TableLayoutLowerFunctions, 1, 0);
            this.TableLayoutLowerLeft.Controls.Add(this.tableLayoutPanel9, 0, 0);
            this.TableLayoutLowerLeft.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TableLayoutLowerLeft.Location = new System.Drawing.Point(0, 750);
            this.TableLayoutLowerLeft.Margin = new System.Windows.Forms.Padding(0);
            this.TableLayoutLowerLeft.Name = "TableLayoutLowerLeft";
            this.TableLayoutLowerLeft.RowCount = 1;
            this.TableLayoutLowerLeft.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.TableLayoutLowerLeft.Size = new System.Drawing.Size(1045, 472);
            this.TableLayoutLowerLeft.TabIndex = 86;
            // 
            // TableLayoutLowerFunctions
            // 
            this.TableLayoutLowerFunctions.ColumnCount = 2;
            this.TableLayoutLowerFunctions.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.TableLayoutLowerFunctions.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.TableLayoutLowerFunctions.Controls.Add(this.SwitchEanPlu, 0, 0);
            this.TableLayoutLowerFunctions.Controls.Add(this.MiscItems, 1, 0);
            this.TableLayoutLowerFunctions.Controls.Add(this.ButtonDeposit, 0, 1);
            this.TableLayoutLowerFunctions.Controls.Add(this.Billing, 0, 2);
            this.TableLayoutLowerFunctions.Controls.Add(this.Split, 1, 3);
            this.TableLayoutLowerFunctions.Controls.Add(this.ButtonEmpties, 1, 1);
            this.TableLayoutLowerFunctions.Controls.Add(this.InstantPayment, 1, 2);
            this.TableLayoutLowerFunctions.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TableLayoutLowerFunctions.Location = new System.Drawing.Point(522, 0);
            this.TableLayoutLowerFunctions.Margin = new System.Windows.Forms.Padding(0);
            this.TableLayoutLowerFunctions.Name = "TableLayoutLowerFunctions";
            this.TableLayoutLowerFunctions.RowCount = 4;
            this.TableLayoutLowerFunctions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 28.57143F));
            this.TableLayoutLowerFunctions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 28.57143F));
            this.TableLayoutLowerFunctions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 28.57143F));
            this.TableLayoutLowerFunctions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 14.28571F));
            this.TableLayoutLowerFunctions.Size = new System.Drawing.Size(523, 472);
            this.TableLayoutLowerFunctions.TabIndex = 85;
            // 
            // tableLayoutPanel9
            // 
            this.tableLayoutPanel9.ColumnCount = 4;
            this.tableLayoutPanel9.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanel9.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanel9.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanel9.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanel9.Controls.Add(this.Num7, 0, 1);
            this.tableLayoutPanel9.Controls.Add(this.Num8, 1, 1);
            this.tableLayoutPanel9.Controls.Add(this.Num9, 2, 1);
            this.tableLayoutPanel9.Controls.Add(this.PluText, 0, 0);
            this.tableLayoutPanel9.Controls.Add(this.NumMinus, 3, 1);
            this.tableLayoutPanel9.Controls.Add(this.NumPlus, 3, 2);
            this.tableLayoutPanel9.Controls.Add(this.Num6, 2, 2);
            this.tableLayoutPanel9.Controls.Add(this.Num5, 1, 2);
            this.tableLayoutPanel9.Controls.Add(this.NumClear, 3, 0);
            this.tableLayoutPanel9.Controls.Add(this.Num4, 0, 2);
            this.tableLayoutPanel9.Controls.Add(this.Num1, 0, 3);
            this.tableLayoutPanel9.Controls.Add(this.NumEnter, 3, 3);
            this.tableLayoutPanel9.Controls.Add(this.Num2, 1, 3);
            this.tableLayoutPanel9.Controls.Add(this.NumDelimiter, 2, 4);
            this.tableLayoutPanel9.Controls.Add(this.Num3, 2, 3);
            this.tableLayoutPanel9.Controls.Add(this.Num00, 1, 4);
            this.tableLayoutPanel9.Controls.Add(this.Num0, 0, 4);
            this.tableLayoutPanel9.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel9.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel9.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel9.Name = "tableLayoutPanel9";
            this.tableLayoutPanel9.RowCount = 5;
            this.tableLayoutPanel9.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this.tableLayoutPanel9.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this.tableLayoutPanel9.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this.tableLayoutPanel9.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this.tableLayoutPanel9.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this.tableLayoutPanel9.Size = new System.Drawing.Size(522, 472);
            this.tableLayoutPanel9.TabIndex = 84;
            // 
            // tableLayoutPanel5
            // 
            this.tableLayoutPanel5.ColumnCount = 3;
            this.tableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel5.Controls.Add(this.DeleteOrderItem, 1, 0);
            this.tableLayoutPanel5.Controls.Add(this.ClearOrders, 0, 0);
            this.tableLayoutPanel5.Controls.Add(this.splitContainer1, 2, 0);
            this.tableLayoutPanel5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel5.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel5.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel5.Name = "tableLayoutPanel5";
            this.tableLayoutPanel5.RowCount = 1;
            this.tableLayoutPanel5.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel5.Size = new System.Drawing.Size(1045, 122);
            this.tableLayoutPanel5.TabIndex = 1;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(529, 6);
            this.splitContainer1.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.labelSum);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.labelCount);
            this.splitContainer1.Size = new System.Drawing.Size(509, 110);
            this.splitContainer1.SplitterDistance = 241;
            this.splitContainer1.SplitterWidth = 7;
            this.splitContainer1.TabIndex = 52;
            // 
            // labelSum
            // 
            this.labelSum.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelSum.Font = new System.Drawing.Font("Microsoft Sans Serif", 24F);
            this.labelSum.ForeColor = System.Drawing.Color.White;
            this.labelSum.Location = new System.Drawing.Point(0, 0);
            this.labelSum.Margin = new System.Windows.Forms.Padding(7, 0, 7, 0);
            this.labelSum.Name = "labelSum";
            this.labelSum.Size = new System.Drawing.Size(241, 110);
            this.labelSum.TabIndex = 79;
            this.labelSum.Text = "PREIS/ME";
            this.labelSum.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelCount
            // 
            this.labelCount.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelCount.Font = new System.Drawing.Font("Microsoft Sans Serif", 24F);
            this.labelCount.ForeColor = System.Drawing.Color.Red;
            this.labelCount.Location = new System.Drawing.Point(0, 0);
            this.labelCount.Margin = new System.Windows.Forms.Padding(7, 0, 7, 0);
            this.labelCount.Name = "labelCount";
            this.labelCount.Size = new System.Drawing.Size(261, 110);
            this.labelCount.TabIndex = 79;
            this.labelCount.Text = "PREIS/ME";
            this.labelCount.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // ShoppingCartContainer
            // 
            this.ShoppingCartContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ShoppingCartContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.ShoppingCartContainer.IsSplitterFixed = true;
            this.ShoppingCartContainer.Location = new System.Drawing.Point(0, 122);
            this.ShoppingCartContainer.Margin = new System.Windows.Forms.Padding(0);
            this.ShoppingCartContainer.Name = "ShoppingCartContainer";
            // 
            // ShoppingCartContainer.Panel1
            // 
            this.ShoppingCartContainer.Panel1.Controls.Add(this.ShoppingCartDisplay);
            // 
            // ShoppingCartContainer.Panel2
            // 
            this.ShoppingCartContainer.Panel2.Controls.Add(this.tableLayoutPanel1);
            this.ShoppingCartContainer.Size = new System.Drawing.Size(1045, 628);
            this.ShoppingCartContainer.SplitterDistance = 1018;
            this.ShoppingCartContainer.SplitterWidth = 2;
            this.ShoppingCartContainer.TabIndex = 87;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 53F));
            this.tableLayoutPanel1.Controls.Add(this.button3, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.ButtonUp, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.ButtonDown, 0, 2);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(25, 628);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // button3
            // 
            this.button3.Location = new System.Drawing.Point(7, 163);
            this.button3.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(11, 56);
            this.button3.TabIndex = 2;
            this.button3.Text = "button3";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Visible = false;
            // 
            // ButtonUp
            // 
            this.ButtonUp.BackColor = System.Drawing.Color.Chocolate;
            this.ButtonUp.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ButtonUp.FlatAppearance.BorderSize = 0;
            this.ButtonUp.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonUp.Font = new System.Drawing.Font("Microsoft Sans Serif", 24F);
            this.ButtonUp.ForeColor = System.Drawing.Color.White;
            this.ButtonUp.Location = new System.Drawing.Point(0, 2);
            this.ButtonUp.Margin = new System.Windows.Forms.Padding(0, 2, 2, 2);
            this.ButtonUp.Name = "ButtonUp";
            this.ButtonUp.Size = new System.Drawing.Size(23, 153);
            this.ButtonUp.TabIndex = 0;
            this.ButtonUp.Text = "˄";
            this.ButtonUp.UseVisualStyleBackColor = false;
            this.ButtonUp.Click += new System.EventHandler(this.ButtonUp_Click);
            // 
            // ButtonDown
            // 
            this.ButtonDown.BackColor = System.Drawing.Color.Chocolate;
            this.ButtonDown.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ButtonDown.FlatAppearance.BorderSize = 0;
            this.ButtonDown.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonDown.Font = new System.Drawing.Font("Microsoft Sans Serif", 24F);
            this.ButtonDown.ForeColor = System.Drawing.Color.White;
            this.ButtonDown.Location = new System.Drawing.Point(0, 473);
            this.ButtonDown.Margin = new System.Windows.Forms.Padding(0, 2, 2, 2);
            this.ButtonDown.Name = "ButtonDown";
            this.ButtonDown.Size = new System.Drawing.Size(23, 153);
            this.ButtonDown.TabIndex = 1;
            this.ButtonDown.Text = "˅";
            this.ButtonDown.UseVisualStyleBackColor = false;
            this.ButtonDown.Click += new System.EventHandler(this.ButtonDown_Click);
            // 
            // tableLayoutPanel10
            // 
            this.tableLayoutPanel10.ColumnCount = 5;
            this.tableLayoutPanel10.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this.tableLayoutPanel10.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 29.94859F));
            this.tableLayoutPanel10.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 12.85347F));
            this.tableLayoutPanel10.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 31.23393F));
            this.tableLayoutPanel10.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 6.298201F));
            this.tableLayoutPanel10.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel10.Controls.Add(this.LabelUserName, 0, 0);
            this.tableLayoutPanel10.Controls.Add(this.ClockLabel, 4, 0);
            this.tableLayoutPanel10.Controls.Add(this.LabelClientName, 2, 0);
            this.tableLayoutPanel10.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel10.Location = new System.Drawing.Point(0, 130);
            this.tableLayoutPanel10.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel10.Name = "tableLayoutPanel10";
            this.tableLayoutPanel10.RowCount = 1;
            this.tableLayoutPanel10.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel10.Size = new System.Drawing.Size(2091, 41);
            this.tableLayoutPanel10.TabIndex = 76;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.Color.Yellow;
            this.label1.Location = new System.Drawing.Point(423, 0);
            this.label1.Margin = new System.Windows.Forms.Padding(7, 0, 7, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(590, 38);
            this.label1.TabIndex = 79;
            this.label1.Text = "Schriftgroesse CTRL + SHIFT + (↑/↓)";
            // 
            // LabelUserName
            // 
            this.LabelUserName.AutoSize = true;
            this.LabelUserName.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LabelUserName.ForeColor = System.Drawing.Color.Yellow;
            this.LabelUserName.Location = new System.Drawing.Point(7, 0);
            this.LabelUserName.Margin = new System.Windows.Forms.Padding(7, 0, 7, 0);
            this.LabelUserName.Name = "LabelUserName";
            this.LabelUserName.Size = new System.Drawing.Size(91, 38);
            this.LabelUserName.TabIndex = 78;
            this.LabelUserName.Text = "User";
            // 
            // LabelClientName
            // 
            this.LabelClientName.AutoSize = true;
            this.LabelClientName.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LabelClientName.ForeColor = System.Drawing.Color.Yellow;
            this.LabelClientName.Location = new System.Drawing.Point(1047, 0);
            this.LabelClientName.Margin = new System.Windows.Forms.Padding(7, 0, 7, 0);
            this.LabelClientName.Name = "LabelClientName";
            this.LabelClientName.Size = new System.Drawing.Size(0, 38);
            this.LabelClientName.TabIndex = 77;
            // 
            // SalesPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(16F, 31F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.DimGray;
            this.ClientSize = new System.Drawing.Size(2091, 1393);
            this.ControlBox = false;
            this.Controls.Add(this.TableLayoutMain);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SalesPage";
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Shown += new System.EventHandler(this.SalesPage_Shown);
            this.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.SalesPage_PreviewKeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.ShoppingCartDisplay)).EndInit();
            this.tabControlSelector.ResumeLayout(false);
            this.tabPageCategories.ResumeLayout(false);
            this.TableLayoutCategories.ResumeLayout(false);
            this.tabPageProducts.ResumeLayout(false);
            this.TableLayoutProducts.ResumeLayout(false);
            this.Deposit.ResumeLayout(false);
            this.Empties.ResumeLayout(false);
            this.TableLayoutMain.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel4.ResumeLayout(false);
            this.tableLayoutPanel7.ResumeLayout(false);
            this.tableLayoutPanel8.ResumeLayout(false);
            this.tableLayoutPanel6.ResumeLayout(false);
            this.TableLayoutLowerLeft.ResumeLayout(false);
            this.TableLayoutLowerFunctions.ResumeLayout(false);
            this.tableLayoutPanel9.ResumeLayout(false);
            this.tableLayoutPanel9.PerformLayout();
            this.tableLayoutPanel5.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.ShoppingCartContainer.Panel1.ResumeLayout(false);
            this.ShoppingCartContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ShoppingCartContainer)).EndInit();
            this.ShoppingCartContainer.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel10.ResumeLayout(false);
            this.tableLayoutPanel10.PerformLayout();
            this.ResumeLayout(false);

        }
    }




}
