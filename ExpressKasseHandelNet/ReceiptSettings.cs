/*
 * Lets the user edit three receipt text templates (header, footer and the Bewirtungsbeleg receipt)
 * and print test receipts. The constructor loads each .tpl file from
 * Personal\BlitzKasseSettings\Templates into its own rich text box. ButtonClose_Click writes all
 * three boxes back and then closes the form. The form has no border or control box, so the close
 * button is the visible way out. The test-print and keyboard buttons hand off to
 * Program.DataService and UiHelpers.
 */
using ExpressKasseHandelNet.Utilities;
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace ExpressKasseHandelNet
{
    public class ReceiptSettings : Form
    {
        public ReceiptSettings()
        {
            InitializeComponent();

            // ReadAllLines throws if the folder or a file is missing, so the form is then never
            // constructed; each path is Personal + BlitzKasseSettings + Templates + file name,
            // joined with the platform separator.
            ReceiptHeader.Lines = File.ReadAllLines(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar + "BlitzKasseSettings" + Path.DirectorySeparatorChar + "Templates" + Path.DirectorySeparatorChar + "Bon_header.tpl");
            ReceiptFooter.Lines = File.ReadAllLines(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar + "BlitzKasseSettings" + Path.DirectorySeparatorChar + "Templates" + Path.DirectorySeparatorChar + "Bon_footer.tpl");
            AllowanceReceipt.Lines = File.ReadAllLines(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar + "BlitzKasseSettings" + Path.DirectorySeparatorChar + "Templates" + Path.DirectorySeparatorChar + "Bewirtungsbeleg.tpl");
        }

        /// <summary>
        /// Handles close event
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">the event args</param>
        private void ButtonClose_Click(object sender, EventArgs e)
        {
            // WriteAllLines replaces the whole file in UTF-8, and an empty box yields an empty
            // template. If one write throws, the later files stay unwritten and the form stays
            // open.
            File.WriteAllLines(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar + "BlitzKasseSettings" + Path.DirectorySeparatorChar + "Templates" + Path.DirectorySeparatorChar + "Bon_header.tpl", ReceiptHeader.Lines, System.Text.Encoding.UTF8);
            File.WriteAllLines(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar + "BlitzKasseSettings" + Path.DirectorySeparatorChar + "Templates" + Path.DirectorySeparatorChar + "Bon_footer.tpl", ReceiptFooter.Lines, System.Text.Encoding.UTF8);
            File.WriteAllLines(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar + "BlitzKasseSettings" + Path.DirectorySeparatorChar + "Templates" + Path.DirectorySeparatorChar + "Bewirtungsbeleg.tpl", AllowanceReceipt.Lines, System.Text.Encoding.UTF8);
            // Close runs only after all three writes have succeeded, so leaving through this
            // button always saves first.
            Close();
        }

        /// <summary>
        /// Handles test print event
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">the event args</param>
        private void PrintTest_Click(object sender, EventArgs e)
        {
            // Nothing from the text boxes is passed here, so unsaved edits are not handed to the
            // test print.
            Program.DataService.PrintTestReceipt();
        }

        /// <summary>
        /// Handles print allowance receipt test event
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">the event args</param>
        private void PrintTestWithAllowance_Click(object sender, EventArgs e)
        {
            Program.DataService.PrintTestAllowanceReceipt();
        }

        /// <summary>
        /// Tastatur aufrufen
        /// </summary>
        private void ShowKeyboard_Click(object sender, EventArgs e)
        {
            try
            {
                // Any exception from ShowKeyboard is caught and reported with a message box rather
                // than ending the form.
                UiHelpers.ShowKeyboard();
            }
            catch (Exception)
            {
                MessageBox.Show("Virtuelle Tastatur nicht gefunden");
            }
        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components, so it stays null unless set elsewhere,
            // and only base.Dispose runs.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout. tableLayoutPanel1 splits the form 75/25 between the editors and a
        /// button column, and SuspendLayout/ResumeLayout wrap the setup. Several controls are
        /// created with Visible = false: the logo button, groupBox4 with its picture and buttons,
        /// ReceiptHeader2 and richTextBox2.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ReceiptSettings));
            PrintTest = new Button();
            PrintTestWithAllowance = new Button();
            PrintTestWithLogo = new Button();
            groupBox2 = new GroupBox();
            tableLayoutPanel2 = new TableLayoutPanel();
            richTextBox2 = new RichTextBox();
            ButtonClose = new Button();
            ReceiptHeader2 = new ListBox();
            button7 = new Button();
            button6 = new Button();
            button5 = new Button();
            button4 = new Button();
            groupBox1 = new GroupBox();
            tableLayoutPanel3 = new TableLayoutPanel();
            groupBox4 = new GroupBox();
            pictureBox1 = new PictureBox();
            label4 = new Label();
            AllowanceReceipt = new RichTextBox();
            ReceiptHeader = new RichTextBox();
            ReceiptFooter = new RichTextBox();
            button14 = new Button();
            groupBox3 = new GroupBox();
            label3 = new Label();
            label2 = new Label();
            label1 = new Label();
            tableLayoutPanel1 = new TableLayoutPanel();
            groupBox2.SuspendLayout();
            tableLayoutPanel2.SuspendLayout();
            groupBox1.SuspendLayout();
            tableLayoutPanel3.SuspendLayout();
            groupBox4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)pictureBox1).BeginInit();
            groupBox3.SuspendLayout();
            tableLayoutPanel1.SuspendLayout();
            SuspendLayout();
            // 
            // PrintTest
            // 
            PrintTest.BackColor = Color.FromArgb(128, 64, 64);
            PrintTest.Dock = DockStyle.Fill;
            PrintTest.FlatStyle = FlatStyle.Flat;
            PrintTest.Font = new Font("Segoe UI", 14.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            PrintTest.ForeColor = Color.White;
            PrintTest.Location = new Point(7, 179);
            PrintTest.Margin = new Padding(7, 6, 7, 6);
            PrintTest.Name = "PrintTest";
            PrintTest.Size = new Size(411, 161);
            PrintTest.TabIndex = 5;
            PrintTest.Text = "Bon-&Testdruck";
            PrintTest.UseVisualStyleBackColor = false;
            PrintTest.Click += new EventHandler(PrintTest_Click);
            // 
            // PrintTestWithAllowance
            // 
            PrintTestWithAllowance.BackColor = Color.FromArgb(255, 128, 0);
            PrintTestWithAllowance.Dock = DockStyle.Fill;
            PrintTestWithAllowance.FlatStyle = FlatStyle.Flat;
            PrintTestWithAllowance.Font = new Font("Segoe UI", 14.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            PrintTestWithAllowance.ForeColor = Color.White;
            PrintTestWithAllowance.Location = new Point(7, 352);
            PrintTestWithAllowance.Margin = new Padding(7, 6, 7, 6);
            PrintTestWithAllowance.Name = "PrintTestWithAllowance";
            PrintTestWithAllowance.Size = new Size(411, 161);
            PrintTestWithAllowance.TabIndex = 3;
            PrintTestWithAllowance.Text = "Testdruck mit &Bewirungsbeleg";
            PrintTestWithAllowance.UseVisualStyleBackColor = false;
            PrintTestWithAllowance.Click += new EventHandler(PrintTestWithAllowance_Click);
            // 
            // PrintTestWithLogo
            // 
            PrintTestWithLogo.BackColor = Color.FromArgb(128, 64, 0);
            PrintTestWithLogo.Dock = DockStyle.Fill;
            PrintTestWithLogo.FlatStyle = FlatStyle.Flat;
            PrintTestWithLogo.Font = new Font("Segoe UI", 14.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            PrintTestWithLogo.ForeColor = Color.White;
            PrintTestWithLogo.Location = new Point(7, 566);
            PrintTestWithLogo.Margin = new Padding(7, 6, 7, 6);
            PrintTestWithLogo.Name = "PrintTestWithLogo";
            PrintTestWithLogo.Size = new Size(411, 161);
            PrintTestWithLogo.TabIndex = 2;
            PrintTestWithLogo.Text = "Test&druck mit Logo";
            PrintTestWithLogo.UseVisualStyleBackColor = false;
            PrintTestWithLogo.Visible = false;
            // 
            // groupBox2
            // 
            groupBox2.Controls.Add(tableLayoutPanel2);
            groupBox2.Dock = DockStyle.Fill;
            groupBox2.Location = new Point(1369, 6);
            groupBox2.Margin = new Padding(7, 6, 7, 6);
            groupBox2.Name = "groupBox2";
            groupBox2.Padding = new Padding(7, 6, 7, 6);
            groupBox2.Size = new Size(439, 1168);
            groupBox2.TabIndex = 7;
            groupBox2.TabStop = false;
            // 
            // tableLayoutPanel2
            // 
            tableLayoutPanel2.ColumnCount = 1;
            tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel2.Controls.Add(PrintTestWithLogo, 0, 4);
            tableLayoutPanel2.Controls.Add(richTextBox2, 0, 3);
            tableLayoutPanel2.Controls.Add(ButtonClose, 0, 0);
            tableLayoutPanel2.Controls.Add(PrintTestWithAllowance, 0, 2);
            tableLayoutPanel2.Controls.Add(PrintTest, 0, 1);
            tableLayoutPanel2.Dock = DockStyle.Fill;
            tableLayoutPanel2.Location = new Point(7, 37);
            tableLayoutPanel2.Margin = new Padding(7, 6, 7, 6);
            tableLayoutPanel2.Name = "tableLayoutPanel2";
            tableLayoutPanel2.RowCount = 6;
            tableLayoutPanel2.RowStyles.Add(new RowStyle());
            tableLayoutPanel2.RowStyles.Add(new RowStyle());
            tableLayoutPanel2.RowStyles.Add(new RowStyle());
            tableLayoutPanel2.RowStyles.Add(new RowStyle());
            tableLayoutPanel2.RowStyles.Add(new RowStyle());
            tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Absolute, 41F));
            tableLayoutPanel2.Size = new Size(425, 1125);
            tableLayoutPanel2.TabIndex = 35;
            // 
            // richTextBox2
            // 
            richTextBox2.BackColor = SystemColors.Control;
            richTextBox2.BorderStyle = BorderStyle.None;
            richTextBox2.Location = new Point(7, 525);
            richTextBox2.Margin = new Padding(7, 6, 7, 6);
            richTextBox2.Name = "richTextBox2";
            richTextBox2.Size = new Size(405, 29);
            richTextBox2.TabIndex = 7;
            richTextBox2.Text = "um die hier ausgewälte Logo zu drucken bitte erst Funktion  Bonlogo über EXPRESSKASSE im Gerätenstellungen AKTIVIEREN";
            richTextBox2.Visible = false;
            // 
            // ButtonClose
            // 
            ButtonClose.BackColor = Color.Red;
            ButtonClose.Dock = DockStyle.Fill;
            ButtonClose.FlatStyle = FlatStyle.Flat;
            ButtonClose.Font = new Font("Segoe UI", 14.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonClose.ForeColor = Color.White;
            ButtonClose.Location = new Point(7, 6);
            ButtonClose.Margin = new Padding(7, 6, 7, 6);
            ButtonClose.Name = "ButtonClose";
            ButtonClose.Size = new Size(411, 161);
            ButtonClose.TabIndex = 0;
            ButtonClose.Text = "&ZURÜCK";
            ButtonClose.UseVisualStyleBackColor = false;
            ButtonClose.Click += new EventHandler(ButtonClose_Click);
            // 
            // ReceiptHeader2
            // 
            ReceiptHeader2.FormattingEnabled = true;
            ReceiptHeader2.ItemHeight = 37;
            ReceiptHeader2.Location = new Point(7, 466);
            ReceiptHeader2.Margin = new Padding(7, 6, 7, 6);
            ReceiptHeader2.Name = "ReceiptHeader2";
            ReceiptHeader2.Size = new Size(324, 41);
            ReceiptHeader2.TabIndex = 36;
            ReceiptHeader2.Visible = false;
            // 
            // button7
            // 
            button7.FlatStyle = FlatStyle.Flat;
            button7.Location = new Point(375, 281);
            button7.Margin = new Padding(7, 6, 7, 6);
            button7.Name = "button7";
            button7.Size = new Size(144, 64);
            button7.TabIndex = 33;
            button7.Text = "--->";
            button7.UseVisualStyleBackColor = true;
            button7.Visible = false;
            // 
            // button6
            // 
            button6.FlatStyle = FlatStyle.Flat;
            button6.Location = new Point(375, 215);
            button6.Margin = new Padding(7, 6, 7, 6);
            button6.Name = "button6";
            button6.Size = new Size(144, 64);
            button6.TabIndex = 32;
            button6.Text = "<---";
            button6.UseVisualStyleBackColor = true;
            button6.Visible = false;
            // 
            // button5
            // 
            button5.BackColor = Color.Red;
            button5.FlatStyle = FlatStyle.Flat;
            button5.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            button5.Location = new Point(389, 138);
            button5.Margin = new Padding(7, 6, 7, 6);
            button5.Name = "button5";
            button5.Size = new Size(144, 64);
            button5.TabIndex = 31;
            button5.Text = "Löschen";
            button5.UseVisualStyleBackColor = false;
            button5.Visible = false;
            // 
            // button4
            // 
            button4.BackColor = Color.Aqua;
            button4.FlatStyle = FlatStyle.Flat;
            button4.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            button4.Location = new Point(327, 45);
            button4.Margin = new Padding(7, 6, 7, 6);
            button4.Name = "button4";
            button4.Size = new Size(144, 64);
            button4.TabIndex = 30;
            button4.Text = "Suchen";
            button4.UseVisualStyleBackColor = false;
            button4.Visible = false;
            // 
            // groupBox1
            // 
            groupBox1.Controls.Add(tableLayoutPanel3);
            groupBox1.Dock = DockStyle.Fill;
            groupBox1.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            groupBox1.Location = new Point(7, 6);
            groupBox1.Margin = new Padding(7, 6, 7, 6);
            groupBox1.Name = "groupBox1";
            groupBox1.Padding = new Padding(7, 6, 7, 6);
            groupBox1.Size = new Size(1348, 1168);
            groupBox1.TabIndex = 6;
            groupBox1.TabStop = false;
            groupBox1.Text = "Bon-Einstellungen";
            // 
            // tableLayoutPanel3
            // 
            tableLayoutPanel3.ColumnCount = 2;
            tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutPanel3.Controls.Add(groupBox4, 1, 1);
            tableLayoutPanel3.Controls.Add(AllowanceReceipt, 1, 2);
            tableLayoutPanel3.Controls.Add(ReceiptHeader, 0, 0);
            tableLayoutPanel3.Controls.Add(ReceiptFooter, 0, 3);
            tableLayoutPanel3.Controls.Add(button14, 1, 0);
            tableLayoutPanel3.Controls.Add(groupBox3, 0, 2);
            tableLayoutPanel3.Controls.Add(ReceiptHeader2, 0, 1);
            tableLayoutPanel3.Dock = DockStyle.Fill;
            tableLayoutPanel3.Location = new Point(7, 43);
            tableLayoutPanel3.Margin = new Padding(7, 6, 7, 6);
            tableLayoutPanel3.Name = "tableLayoutPanel3";
            tableLayoutPanel3.RowCount = 4;
            tableLayoutPanel3.RowStyles.Add(new RowStyle());
            tableLayoutPanel3.RowStyles.Add(new RowStyle());
            tableLayoutPanel3.RowStyles.Add(new RowStyle());
            tableLayoutPanel3.RowStyles.Add(new RowStyle());
            tableLayoutPanel3.Size = new Size(1334, 1119);
            tableLayoutPanel3.TabIndex = 36;
            // 
            // groupBox4
            // 
            groupBox4.Controls.Add(pictureBox1);
            groupBox4.Controls.Add(label4);
            groupBox4.Controls.Add(button5);
            groupBox4.Controls.Add(button7);
            groupBox4.Controls.Add(button6);
            groupBox4.Controls.Add(button4);
            groupBox4.Location = new Point(674, 466);
            groupBox4.Margin = new Padding(7, 6, 7, 6);
            groupBox4.Name = "groupBox4";
            groupBox4.Padding = new Padding(7, 6, 7, 6);
            groupBox4.Size = new Size(98, 35);
            groupBox4.TabIndex = 44;
            groupBox4.TabStop = false;
            groupBox4.Text = "groupBox4";
            groupBox4.Visible = false;
            // 
            // pictureBox1
            // 
            pictureBox1.Location = new Point(14, 58);
            pictureBox1.Margin = new Padding(7, 6, 7, 6);
            pictureBox1.Name = "pictureBox1";
            pictureBox1.Size = new Size(384, 347);
            pictureBox1.TabIndex = 29;
            pictureBox1.TabStop = false;
            pictureBox1.Visible = false;
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Font = new Font("Segoe UI", 10.25F);
            label4.Location = new Point(-39, 68);
            label4.Margin = new Padding(7, 0, 7, 0);
            label4.Name = "label4";
            label4.Size = new Size(524, 47);
            label4.TabIndex = 43;
            label4.Text = "Aktive  BonLogo                       1";
            label4.Visible = false;
            // 
            // AllowanceReceipt
            // 
            AllowanceReceipt.Dock = DockStyle.Fill;
            AllowanceReceipt.Location = new Point(674, 519);
            AllowanceReceipt.Margin = new Padding(7, 6, 7, 6);
            AllowanceReceipt.Name = "AllowanceReceipt";
            tableLayoutPanel3.SetRowSpan(AllowanceReceipt, 2);
            AllowanceReceipt.Size = new Size(653, 607);
            AllowanceReceipt.TabIndex = 42;
            AllowanceReceipt.Text = "";
            // 
            // ReceiptHeader
            // 
            ReceiptHeader.Dock = DockStyle.Fill;
            ReceiptHeader.Location = new Point(7, 6);
            ReceiptHeader.Margin = new Padding(7, 6, 7, 6);
            ReceiptHeader.Name = "ReceiptHeader";
            ReceiptHeader.Size = new Size(653, 448);
            ReceiptHeader.TabIndex = 38;
            ReceiptHeader.Text = "";
            // 
            // ReceiptFooter
            // 
            ReceiptFooter.Dock = DockStyle.Fill;
            ReceiptFooter.Location = new Point(7, 769);
            ReceiptFooter.Margin = new Padding(7, 6, 7, 6);
            ReceiptFooter.Name = "ReceiptFooter";
            ReceiptFooter.Size = new Size(653, 357);
            ReceiptFooter.TabIndex = 39;
            ReceiptFooter.Text = "";
            // 
            // button14
            // 
            button14.BackColor = Color.White;
            button14.Dock = DockStyle.Top;
            button14.FlatAppearance.BorderColor = Color.FromArgb(64, 64, 64);
            button14.Image = (Image)resources.GetObject("button14.Image");
            button14.ImageAlign = ContentAlignment.TopCenter;
            button14.Location = new Point(674, 6);
            button14.Margin = new Padding(7, 6, 7, 6);
            button14.Name = "button14";
            button14.Size = new Size(653, 110);
            button14.TabIndex = 15;
            button14.UseVisualStyleBackColor = false;
            button14.Click += new EventHandler(ShowKeyboard_Click);
            // 
            // groupBox3
            // 
            groupBox3.Controls.Add(label3);
            groupBox3.Controls.Add(label2);
            groupBox3.Controls.Add(label1);
            groupBox3.Dock = DockStyle.Fill;
            groupBox3.Location = new Point(7, 519);
            groupBox3.Margin = new Padding(7, 6, 7, 6);
            groupBox3.Name = "groupBox3";
            groupBox3.Padding = new Padding(7, 6, 7, 6);
            groupBox3.Size = new Size(653, 238);
            groupBox3.TabIndex = 41;
            groupBox3.TabStop = false;
            groupBox3.Text = "BONTEXT über TEMPLATE Änderbar";
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Font = new Font("Segoe UI", 10.25F);
            label3.Location = new Point(16, 151);
            label3.Margin = new Padding(7, 0, 7, 0);
            label3.Name = "label3";
            label3.Size = new Size(497, 47);
            label3.TabIndex = 2;
            label3.Text = "TESTWARE                             1";
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Font = new Font("Segoe UI", 10.25F);
            label2.Location = new Point(16, 99);
            label2.Margin = new Padding(7, 0, 7, 0);
            label2.Name = "label2";
            label2.Size = new Size(468, 47);
            label2.TabIndex = 1;
            label2.Text = "--------------------------------";
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Font = new Font("Segoe UI", 10.25F);
            label1.Location = new Point(16, 43);
            label1.Margin = new Padding(7, 0, 7, 0);
            label1.Name = "label1";
            label1.Size = new Size(516, 47);
            label1.TabIndex = 0;
            label1.Text = "Artikel                             Menge";
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.ColumnCount = 2;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 75.06297F));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 24.93703F));
            tableLayoutPanel1.Controls.Add(groupBox1, 0, 0);
            tableLayoutPanel1.Controls.Add(groupBox2, 1, 0);
            tableLayoutPanel1.Dock = DockStyle.Fill;
            tableLayoutPanel1.Location = new Point(0, 0);
            tableLayoutPanel1.Margin = new Padding(7, 6, 7, 6);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 1;
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.Size = new Size(1815, 1180);
            tableLayoutPanel1.TabIndex = 8;
            // 
            // ReceiptSettings
            // 
            AutoScaleDimensions = new SizeF(16F, 31F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(1815, 1180);
            ControlBox = false;
            Controls.Add(tableLayoutPanel1);
            FormBorderStyle = FormBorderStyle.None;
            Margin = new Padding(7, 6, 7, 6);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ReceiptSettings";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Boneinstellungen";
            WindowState = FormWindowState.Maximized;
            groupBox2.ResumeLayout(false);
            tableLayoutPanel2.ResumeLayout(false);
            groupBox1.ResumeLayout(false);
            tableLayoutPanel3.ResumeLayout(false);
            groupBox4.ResumeLayout(false);
            groupBox4.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)pictureBox1).EndInit();
            groupBox3.ResumeLayout(false);
            groupBox3.PerformLayout();
            tableLayoutPanel1.ResumeLayout(false);
            ResumeLayout(false);
        }

        private System.ComponentModel.IContainer components;
        private Button PrintTestWithAllowance;
        private Button PrintTestWithLogo;
        private Button PrintTest;
        private GroupBox groupBox1;
        private Label label4;
        private Button button5;
        private Button button4;
        private Button button6;
        private Button button7;
        private Button ButtonClose;
        private TableLayoutPanel tableLayoutPanel1;
        private TableLayoutPanel tableLayoutPanel2;
        private RichTextBox richTextBox2;
        private ListBox ReceiptHeader2;
        /// <summary>
        /// Spans rows 2 and 3 of tableLayoutPanel3, beside groupBox3 and ReceiptFooter.
        /// </summary>
        private RichTextBox AllowanceReceipt;
        private RichTextBox ReceiptFooter;
        /// <summary>
        /// Image-only button wired to ShowKeyboard_Click.
        /// </summary>
        private Button button14;
        private TableLayoutPanel tableLayoutPanel3;
        private GroupBox groupBox2;
        private GroupBox groupBox4;
        private GroupBox groupBox3;
        private Label label2;
        private Label label1;
        private PictureBox pictureBox1;
        private RichTextBox ReceiptHeader;
        private Label label3;
    }
}
