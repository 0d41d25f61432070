/*
 * A touch-screen dialog for booking a one-off item: the user fills in name, price and quantity
 * with on-screen key buttons, picks a tax rate and confirms. Key buttons send their character to
 * whichever of the three text boxes has focus, and the Enter button moves focus from name to price
 * to quantity to the tax box. When none of those three boxes holds focus, Enter builds a product
 * order, hands it to the data service and closes with OK. The Leave handlers pull focus back
 * unless OverrideFocus is set, so every focus move made in code is wrapped in that flag.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using IxnoNo;
using IxnoNo.Wrappers;
using ExpressKasseHandelNet.Utilities;

namespace ExpressKasseHandelNet
{
    public class MiscProducts : Form
    {
        private IContainer components;
        private Button Num1;
        private Button Num2;
        private Button Num4;
        private Button Num5;
        private Button Num6;
        private Button Num7;
        private Button Num8;
        private Button Num9;
        private Button Num0;
        private Button Backspace;
        private Button EnterButton;
        private Button Minus;
        private RadioButton radioButton2;
        private RadioButton radioButton1;
        private ComboBox TaxesBox;
        private TextBox Price;
        private TextBox Quantity;
        private TextBox NameField;
        private Button Underscore;
        private Button Delimiter;
        private Button E;
        private Button W;
        private Button Q;
        private Button P;
        private Button O;
        private Button I;
        private Button U;
        private Button Z;
        private Button T;
        private Button R;
        private Button A;
        private Button S;
        private Button D;
        private Button F;
        private Button G;
        private Button H;
        private Button J;
        private Button K;
        private Button L;
        private Button Ö;
        private Button Ü;
        private Button Ä;
        private Button Y;
        private Button X;
        private Button C;
        private Button V;
        private Button B;
        private Button N;
        private Button M;
        private Button Space;
        private Button Dot;
        private Button Comma;
        private Button Num3;
        private Button Cancel;
        private PictureBox pictureBoxOSK;

        /// <summary>
        /// True only while code moves focus on purpose; the three Leave handlers return early so
        /// they do not take focus back.
        /// </summary>
        private bool OverrideFocus { get; set; }

        public MiscProducts()
        {
            InitializeComponent();

            // SelectedItem is later cast to Tax, so this list must hold Tax objects.
            TaxesBox.DataSource = Program.DataService.Taxes;
            // LetterInput_Click clears this caption on the first key press, but only while the
            // field still holds exactly this text.
            NameField.Text = Program.DataService.ExpressSettings.MiscProductsCaption;
        }

        #region button handling

        private void Quantity_TextChanged(object sender, EventArgs e)
        {

        }

        private void LetterInput_Click(object sender, EventArgs e)
        {
            // A Tag of "Space" gives a blank; any other tag gives its first character, so "Ö"
            // gives 'Ö' and "1" gives '1'.
            var c = ((Button)sender).Tag.ToString().Equals("Space")
                ? ' '
                : ((string)((Button)sender).Tag)[0];

            // Price and Quantity take digits only, so letters and the Dot, Comma and Minus keys
            // are dropped there; the decimal separator comes from Delimiter_Click.
            if (Price.Focused && char.IsDigit(c))
            {
                Price.Text += c;
            }
            if (NameField.Focused)
            {
                if (NameField.Text.Equals(Program.DataService.ExpressSettings.MiscProductsCaption))
                {
                    NameField.Text = "";
                }

                NameField.Text += c;

            }
            if (Quantity.Focused && char.IsDigit(c))
            {
                Quantity.Text += c;
            }
        }

        private void Cancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        private void Delimiter_Click(object sender, EventArgs e)
        {
            if (Price.Focused)
            {
                // Uses the current culture's separator, which is the one float.Parse expects in
                // EnterButton_Click.
                Price.Text += Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            }

            // A second separator is removed again: "12,5" plus "," gives "12,5,", which has two,
            // so it is cut back to "12,5".
            if (Price.Text.Count(x => x.ToString() == Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator) > 1)
            {
                Price.Text = Price.Text.Substring(0, Price.TextLength - 1);
            }
        }

        private void NameField_Leave(object sender, EventArgs e)
        {
            if (OverrideFocus)
            {
                return;
            }
            // If focus goes anywhere but the other two text boxes, it is put back here, so this
            // field stays the target of the key buttons.
            if (!Quantity.Focused && !Price.Focused)
            {
                NameField.Focus();
            }
        }

        private void Price_Leave(object sender, EventArgs e)
        {
            if (OverrideFocus)
            {
                return;
            }
            if (!Quantity.Focused && !NameField.Focused)
            {
                Price.Focus();
            }
        }

        private void Quantity_Leave(object sender, EventArgs e)
        {
            if (OverrideFocus)
            {
                return;
            }
            if (!Price.Focused && !NameField.Focused)
            {
                Quantity.Focus();
            }
        }

        private void EnterButton_Click(object sender, EventArgs e)
        {
            if (NameField.ContainsFocus)
            {
                OverrideFocus = true;
                // Clears the "Preis" placeholder so typed digits are not appended to it.
                Price.Text = string.Empty;
                Price.Focus();
                OverrideFocus = false;
                return;
            }

            if (Price.ContainsFocus)
            {
                OverrideFocus = true;
                // Quantity starts at 1, so the user can confirm a single item without typing.
                Quantity.Text = "1";
                Quantity.Focus();
                OverrideFocus = false;
                return;
            }

            if (Quantity.ContainsFocus)
            {
                OverrideFocus = true;
                // From here the next Enter press finds no text box focused and falls through to
                // the submit step.
                TaxesBox.Focus();
                OverrideFocus = false;
                return;
            }

            try
            {
                // A text that does not parse, or a tax box with nothing selected, throws here and
                // ends in the catch block below.
                var pow = new ProductOrderWrapper
                {
                    Payload = new Product
                    {
                        ProductConsisted = 999,
                        Price =  float.Parse(Price.Text),
                        Name = NameField.Text,
                        Tax = ((Tax) TaxesBox.SelectedItem).TaxValue,
                        TaxId = ((Tax)TaxesBox.SelectedItem).Id,
                        StaticTax = true
                    },
                    Supplement = string.Empty,
                    Count = int.Parse(Quantity.Text)
                };

                var orderItem = Program.DataService.AddOrderSync(pow);
                // A null result leaves the dialog open with no message.
                if (orderItem == null)
                {
                    return;
                }

                // The item is added to the local Orders list before the dialog closes with OK.
                Program.DataService.Orders.Add(orderItem);
                DialogResult = DialogResult.OK;

            }
            catch (Exception)
            {
                // Any failure returns focus to the name field so the user can check all entries
                // again.
                MessageBox.Show("Angaben pruefen");
                OverrideFocus = true;
                NameField.Focus();
                OverrideFocus = false;
            }
        }

        private void pictureBoxOSK_Click(object sender, EventArgs e)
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

        private void Backspace_Click(object sender, EventArgs e)
        {
            // Each field loses only its last character, and an empty field is left unchanged.
            if (Price.Focused)
            {
                if (Price.Text.Length != 0)
                {
                    Price.Text = Price.Text.Substring(0, (Price.Text.Length - 1));
                }
            }
            if (NameField.Focused)
            {
                if (NameField.Text.Length != 0)
                {
                    NameField.Text = NameField.Text.Substring(0, (NameField.Text.Length - 1));
                }
            }
            if (Quantity.Focused)
            {
                if (Quantity.Text.Length != 0)
                {
                    Quantity.Text = Quantity.Text.Substring(0, (Quantity.Text.Length - 1));
                }
            }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Key buttons have TabStop off and keep their character in Tag, which LetterInput_Click
        /// reads; Backspace and Delimiter have no Tag and use their own handlers.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(MiscProducts));
            this.Q = new Button();
            this.W = new Button();
            this.E = new Button();
            this.R = new Button();
            this.T = new Button();
            this.Z = new Button();
            this.U = new Button();
            this.I = new Button();
            this.O = new Button();
            this.P = new Button();
            this.Ö = new Button();
            this.Space = new Button();
            this.Num1 = new Button();
            this.Num2 = new Button();
            this.Backspace = new Button();
            this.EnterButton = new Button();
            this.Num6 = new Button();
            this.Num5 = new Button();
            this.Num4 = new Button();
            this.Num9 = new Button();
            this.Num8 = new Button();
            this.Num7 = new Button();
            this.Cancel = new Button();
            this.Delimiter = new Button();
            this.Num0 = new Button();
            this.radioButton2 = new RadioButton();
            this.radioButton1 = new RadioButton();
            this.TaxesBox = new ComboBox();
            this.NameField = new TextBox();
            this.Price = new TextBox();
            this.Quantity = new TextBox();
            this.pictureBoxOSK = new PictureBox();
            this.Ä = new Button();
            this.Ü = new Button();
            this.L = new Button();
            this.K = new Button();
            this.J = new Button();
            this.H = new Button();
            this.G = new Button();
            this.F = new Button();
            this.D = new Button();
            this.S = new Button();
            this.A = new Button();
            this.Underscore = new Button();
            this.Minus = new Button();
            this.Comma = new Button();
            this.Dot = new Button();
            this.M = new Button();
            this.N = new Button();
            this.B = new Button();
            this.V = new Button();
            this.C = new Button();
            this.X = new Button();
            this.Y = new Button();
            this.Num3 = new Button();
            ((ISupportInitialize)(this.pictureBoxOSK)).BeginInit();
            this.SuspendLayout();
            // 
            // Q
            // 
            this.Q.BackColor = SystemColors.ActiveCaption;
            this.Q.FlatStyle = FlatStyle.Flat;
            this.Q.Font = new Font("Segoe UI", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.Q.ForeColor = Color.White;
            this.Q.Location = new Point(14, 88);
            this.Q.Name = "Q";
            this.Q.Size = new Size(80, 68);
            this.Q.TabIndex = 0;
            this.Q.TabStop = false;
            this.Q.Tag = "Q";
            this.Q.Text = "Q";
            this.Q.UseVisualStyleBackColor = false;
            this.Q.Click += new EventHandler(this.LetterInput_Click);
            // 
            // W
            // 
            this.W.BackColor = SystemColors.ActiveCaption;
            this.W.FlatStyle = FlatStyle.Flat;
            this.W.Font = new Font("Segoe UI", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.W.ForeColor = Color.White;
            this.W.Location = new Point(94, 88);
            this.W.Name = "W";
            this.W.Size = new Size(57, 68);
            this.W.TabIndex = 1;
            this.W.TabStop = false;
            this.W.Tag = "W";
            this.W.Text = "W";
            this.W.UseVisualStyleBackColor = false;
            this.W.Click += new EventHandler(this.LetterInput_Click);
            // 
            // E
            // 
            this.E.BackColor = SystemColors.ActiveCaption;
            this.E.FlatStyle = FlatStyle.Flat;
            this.E.Font = new Font("Segoe UI", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.E.ForeColor = Color.White;
            this.E.Location = new Point(152, 88);
            this.E.Name = "E";
            this.E.Size = new Size(57, 68);
            this.E.TabIndex = 2;
            this.E.TabStop = false;
            this.E.Tag = "E";
            this.E.Text = "E";
            this.E.UseVisualStyleBackColor = false;
            this.E.Click += new EventHandler(this.LetterInput_Click);
            // 
            // R
            // 
            this.R.BackColor = SystemColors.ActiveCaption;
            this.R.FlatStyle = FlatStyle.Flat;
            this.R.Font = new Font("Segoe UI", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.R.ForeColor = Color.White;
            this.R.Location = new Point(209, 88);
            this.R.Name = "R";
            this.R.Size = new Size(57, 68);
            this.R.TabIndex = 3;
            this.R.TabStop = false;
            this.R.Tag = "R";
            this.R.Text = "R";
            this.R.UseVisualStyleBackColor = false;
            this.R.Click += new EventHandler(this.LetterInput_Click);
            // 
            // T
            // 
            this.T.BackColor = SystemColors.ActiveCaption;
            this.T.FlatStyle = FlatStyle.Flat;
            this.T.Font = new Font("Segoe UI", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.T.ForeColor = Color.White;
            this.T.Location = new Point(266, 88);
            this.T.Name = "T";
            this.T.Size = new Size(57, 68);
            this.T.TabIndex = 4;
            this.T.TabStop = false;
            this.T.Tag = "T";
            this.T.Text = "T";
            this.T.UseVisualStyleBackColor = false;
            this.T.Click += new EventHandler(this.LetterInput_Click);
            // 
            // Z
            // 
            this.Z.BackColor = SystemColors.ActiveCaption;
            this.Z.FlatStyle = FlatStyle.Flat;
            this.Z.Font = new Font("Segoe UI", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.Z.ForeColor = Color.White;
            this.Z.Location = new Point(323, 88);
            this.Z.Name = "Z";
            this.Z.Size = new Size(57, 68);
            this.Z.TabIndex = 5;
            this.Z.TabStop = false;
            this.Z.Tag = "Z";
            this.Z.Text = "Z";
            this.Z.UseVisualStyleBackColor = false;
            this.Z.Click += new EventHandler(this.LetterInput_Click);
            // 
            // U
            // 
            this.U.BackColor = SystemColors.ActiveCaption;
            this.U.FlatStyle = FlatStyle.Flat;
            this.U.Font = new Font("Segoe UI", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.U.ForeColor = Color.White;
            this.U.Location = new Point(380, 88);
            this.U.Name = "U";
            this.U.Size = new Size(57, 68);
            this.U.TabIndex = 6;
            this.U.Tag = "U";
            this.U.Text = "U";
            this.U.UseVisualStyleBackColor = false;
            this.U.Click += new EventHandler(this.LetterInput_Click);
            // 
            // I
            // 
            this.I.BackColor = SystemColors.ActiveCaption;
            this.I.FlatStyle = FlatStyle.Flat;
            this.I.Font = new Font("Segoe UI", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.I.ForeColor = Color.White;
            this.I.Location = new Point(437, 88);
            this.I.Name = "I";
            this.I.Size = new Size(57, 68);
            this.I.TabIndex = 7;
            this.I.TabStop = false;
            this.I.Tag = "I";
            this.I.Text = "I";
            this.I.UseVisualStyleBackColor = false;
            this.I.Click += new EventHandler(this.LetterInput_Click);
            // 
            // O
            // 
            this.O.BackColor = SystemColors.ActiveCaption;
            this.O.FlatStyle = FlatStyle.Flat;
            this.O.Font = new Font("Segoe UI", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.O.ForeColor = Color.White;
            this.O.Location = new Point(495, 88);
            this.O.Name = "O";
            this.O.Size = new Size(57, 68);
            this.O.TabIndex = 8;
            this.O.TabStop = false;
            this.O.Tag = "O";
            this.O.Text = "O";
            this.O.UseVisualStyleBackColor = false;
            this.O.Click += new EventHandler(this.LetterInput_Click);
            // 
            // P
            // 
            this.P.BackColor = SystemColors.ActiveCaption;
            this.P.FlatStyle = FlatStyle.Flat;
            this.P.Font = new Font("Segoe UI", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.P.ForeColor = Color.White;
            this.P.Location = new Point(552, 88);
            this.P.Name = "P";
            this.P.Size = new Size(57, 68);
            this.P.TabIndex = 9;
            this.P.TabStop = false;
            this.P.Tag = "P";
            this.P.Text = "P";
            this.P.UseVisualStyleBackColor = false;
            this.P.Click += new EventHandler(this.LetterInput_Click);
            // 
            // Ö
            // 
            this.Ö.BackColor = SystemColors.ActiveCaption;
            this.Ö.FlatStyle = FlatStyle.Flat;
            this.Ö.Font = new Font("Segoe UI", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.Ö.ForeColor = Color.White;
            this.Ö.Location = new Point(609, 88);
            this.Ö.Name = "Ö";
            this.Ö.Size = new Size(57, 68);
            this.Ö.TabIndex = 10;
            this.Ö.TabStop = false;
            this.Ö.Tag = "Ö";
            this.Ö.Text = "Ö";
            this.Ö.UseVisualStyleBackColor = false;
            this.Ö.Click += new EventHandler(this.LetterInput_Click);
            // 
            // Space
            // 
            this.Space.BackColor = SystemColors.ActiveCaption;
            this.Space.FlatStyle = FlatStyle.Flat;
            this.Space.Font = new Font("Segoe UI", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.Space.ForeColor = Color.White;
            this.Space.Location = new Point(14, 293);
            this.Space.Name = "Space";
            this.Space.Size = new Size(650, 68);
            this.Space.TabIndex = 33;
            this.Space.TabStop = false;
            this.Space.Tag = "Space";
            this.Space.UseVisualStyleBackColor = false;
            this.Space.Click += new EventHandler(this.LetterInput_Click);
            // 
            // Num1
            // 
            this.Num1.BackColor = Color.FromArgb(128, 128, 255);
            this.Num1.FlatStyle = FlatStyle.Flat;
            this.Num1.Font = new Font("Segoe UI", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.Num1.ForeColor = Color.White;
            this.Num1.Location = new Point(670, 87);
            this.Num1.Name = "Num1";
            this.Num1.Size = new Size(57, 68);
            this.Num1.TabIndex = 34;
            this.Num1.TabStop = false;
            this.Num1.Tag = "1";
            this.Num1.Text = "1";
            this.Num1.UseVisualStyleBackColor = false;
            this.Num1.Click += new EventHandler(this.LetterInput_Click);
            // 
            // Num2
            // 
            this.Num2.BackColor = Color.FromArgb(128, 128, 255);
            this.Num2.FlatStyle = FlatStyle.Flat;
            this.Num2.Font = new Font("Segoe UI", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.Num2.ForeColor = Color.White;
            this.Num2.Location = new Point(727, 87);
            this.Num2.Name = "Num2";
            this.Num2.Size = new Size(57, 68);
            this.Num2.TabIndex = 35;
            this.Num2.TabStop = false;
            this.Num2.Tag = "2";
            this.Num2.Text = "2";
            this.Num2.UseVisualStyleBackColor = false;
            this.Num2.Click += new EventHandler(this.LetterInput_Click);
            // 
            // Backspace
            // 
            this.Backspace.BackColor = Color.Red;
            this.Backspace.FlatStyle = FlatStyle.Flat;
            this.Backspace.Font = new Font("Segoe UI", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.Backspace.ForeColor = Color.White;
            this.Backspace.Location = new Point(841, 88);
            this.Backspace.Name = "Backspace";
            this.Backspace.Size = new Size(57, 68);
            this.Backspace.TabIndex = 37;
            this.Backspace.TabStop = false;
            this.Backspace.Text = "<--";
            this.Backspace.UseVisualStyleBackColor = false;
            this.Backspace.Click += new EventHandler(this.Backspace_Click);
            // 
            // EnterButton
            // 
            this.EnterButton.BackColor = Color.FromArgb(0, 192, 0);
            this.EnterButton.FlatStyle = FlatStyle.Flat;
            this.EnterButton.Font = new Font("Segoe UI", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.EnterButton.ForeColor = Color.White;
            this.EnterButton.Location = new Point(842, 155);
            this.EnterButton.Name = "EnterButton";
            this.EnterButton.Size = new Size(56, 205);
            this.EnterButton.TabIndex = 41;
            this.EnterButton.TabStop = false;
            this.EnterButton.Tag = "";
            this.EnterButton.Text = "<-/";
            this.EnterButton.UseVisualStyleBackColor = false;
            this.EnterButton.Click += new EventHandler(this.EnterButton_Click);
            // 
            // Num6
            // 
            this.Num6.BackColor = Color.FromArgb(128, 128, 255);
            this.Num6.FlatStyle = FlatStyle.Flat;
            this.Num6.Font = new Font("Segoe UI", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.Num6.ForeColor = Color.White;
            this.Num6.Location = new Point(784, 155);
            this.Num6.Name = "Num6";
            this.Num6.Size = new Size(57, 68);
            this.Num6.TabIndex = 40;
            this.Num6.TabStop = false;
            this.Num6.Tag = "6";
            this.Num6.Text = "6";
            this.Num6.UseVisualStyleBackColor = false;
            this.Num6.Click += new EventHandler(this.LetterInput_Click);
            // 
            // Num5
            // 
            this.Num5.BackColor = Color.FromArgb(128, 128, 255);
            this.Num5.FlatStyle = FlatStyle.Flat;
            this.Num5.Font = new Font("Segoe UI", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.Num5.ForeColor = Color.White;
            this.Num5.Location = new Point(727, 155);
            this.Num5.Name = "Num5";
            this.Num5.Size = new Size(57, 68);
            this.Num5.TabIndex = 39;
            this.Num5.TabStop = false;
            this.Num5.Tag = "5";
            this.Num5.Text = "5";
            this.Num5.UseVisualStyleBackColor = false;
            this.Num5.Click += new EventHandler(this.LetterInput_Click);
            // 
            // Num4
            // 
            this.Num4.BackColor = Color.FromArgb(128, 128, 255);
            this.Num4.FlatStyle = FlatStyle.Flat;
            this.Num4.Font = new Font("Segoe UI", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.Num4.ForeColor = Color.White;
            this.Num4.Location = new Point(670, 155);
            this.Num4.Name = "Num4";
            this.Num4.Size = new Size(57, 68);
            this.Num4.TabIndex = 38;
            this.Num4.TabStop = false;
            this.Num4.Tag = "4";
            this.Num4.Text = "4";
            this.Num4.UseVisualStyleBackColor = false;
            this.Num4.Click += new EventHandler(this.LetterInput_Click);
            // 
            // Num9
            // 
            this.Num9.BackColor = Color.FromArgb(128, 128, 255);
            this.Num9.FlatStyle = FlatStyle.Flat;
            this.Num9.Font = new Font("Segoe UI", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.Num9.ForeColor = Color.White;
            this.Num9.Location = new Point(784, 224);
            this.Num9.Name = "Num9";
            this.Num9.Size = new Size(57, 68);
            this.Num9.TabIndex = 44;
            this.Num9.TabStop = false;
            this.Num9.Tag = "9";
            this.Num9.Text = "9";
            this.Num9.UseVisualStyleBackColor = false;
            this.Num9.Click += new EventHandler(this.LetterInput_Click);
            // 
            // Num8
            // 
            this.Num8.BackColor = Color.FromArgb(128, 128, 255);
            this.Num8.FlatStyle = FlatStyle.Flat;
            this.Num8.Font = new Font("Segoe UI", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.Num8.ForeColor = Color.White;
            this.Num8.Location = new Point(727, 224);
            this.Num8.Name = "Num8";
            this.Num8.Size = new Size(57, 68);
            this.Num8.TabIndex = 43;
            this.Num8.TabStop = false;
            this.Num8.Tag = "8";
            this.Num8.Text = "8";
            this.Num8.UseVisualStyleBackColor = false;
            this.Num8.Click += new EventHandler(this.LetterInput_Click);
            // 
            // Num7
            // 
            this.Num7.BackColor = Color.FromArgb(128, 128, 255);
            this.Num7.FlatStyle = FlatStyle.Flat;
            this.Num7.Font = new Font("Segoe UI", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.Num7.ForeColor = Color.White;
            this.Num7.Location = new Point(670, 224);
            this.Num7.Name = "Num7";
            this.Num7.Size = new Size(57, 68);
            this.Num7.TabIndex = 42;
            this.Num7.TabStop = false;
            this.Num7.Tag = "7";
            this.Num7.Text = "7";
            this.Num7.UseVisualStyleBackColor = false;
            this.Num7.Click += new EventHandler(this.LetterInput_Click);
            // 
            // Cancel
            // 
            this.Cancel.BackColor = Color.FromArgb(192, 0, 0);
            this.Cancel.FlatStyle = FlatStyle.Flat;
            this.Cancel.Font = new Font("Segoe UI", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.Cancel.ForeColor = Color.White;
            this.Cancel.Location = new Point(757, 14);
            this.Cancel.Name = "Cancel";
            this.Cancel.Size = new Size(140, 66);
            this.Cancel.TabIndex = 49;
            this.Cancel.TabStop = false;
            this.Cancel.Text = "&ZURÜCK";
            this.Cancel.UseVisualStyleBackColor = false;
            this.Cancel.Click += new EventHandler(this.Cancel_Click);
            // 
            // Delimiter
            // 
            this.Delimiter.BackColor = Color.FromArgb(128, 128, 255);
            this.Delimiter.FlatStyle = FlatStyle.Flat;
            this.Delimiter.Font = new Font("Segoe UI", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.Delimiter.ForeColor = Color.White;
            this.Delimiter.Location = new Point(757, 292);
            this.Delimiter.Name = "Delimiter";
            this.Delimiter.Size = new Size(84, 68);
            this.Delimiter.TabIndex = 48;
            this.Delimiter.TabStop = false;
            this.Delimiter.Text = ",";
            this.Delimiter.UseVisualStyleBackColor = false;
            this.Delimiter.Click += new EventHandler(this.Delimiter_Click);
            // 
            // Num0
            // 
            this.Num0.BackColor = Color.FromArgb(128, 128, 255);
            this.Num0.FlatStyle = FlatStyle.Flat;
            this.Num0.Font = new Font("Segoe UI", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.Num0.ForeColor = Color.White;
            this.Num0.Location = new Point(670, 292);
            this.Num0.Name = "Num0";
            this.Num0.Size = new Size(87, 68);
            this.Num0.TabIndex = 46;
            this.Num0.TabStop = false;
            this.Num0.Tag = "0";
            this.Num0.Text = "0";
            this.Num0.UseVisualStyleBackColor = false;
            this.Num0.Click += new EventHandler(this.LetterInput_Click);
            // 
            // radioButton2
            // 
            this.radioButton2.AutoSize = true;
            this.radioButton2.Font = new Font("Segoe UI", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.radioButton2.Location = new Point(386, 10);
            this.radioButton2.Name = "radioButton2";
            this.radioButton2.Size = new Size(94, 29);
            this.radioButton2.TabIndex = 51;
            this.radioButton2.TabStop = true;
            this.radioButton2.Text = "Kueche";
            this.radioButton2.UseVisualStyleBackColor = true;
            this.radioButton2.Visible = false;
            // 
            // radioButton1
            // 
            this.radioButton1.AutoSize = true;
            this.radioButton1.Font = new Font("Segoe UI", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.radioButton1.Location = new Point(553, 10);
            this.radioButton1.Name = "radioButton1";
            this.radioButton1.Size = new Size(83, 29);
            this.radioButton1.TabIndex = 52;
            this.radioButton1.TabStop = true;
            this.radioButton1.Text = "Theke";
            this.radioButton1.UseVisualStyleBackColor = true;
            this.radioButton1.Visible = false;
            // 
            // TaxesBox
            // 
            this.TaxesBox.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.TaxesBox.FormattingEnabled = true;
            this.TaxesBox.Location = new Point(517, 51);
            this.TaxesBox.Name = "TaxesBox";
            this.TaxesBox.Size = new Size(149, 29);
            this.TaxesBox.TabIndex = 4;
            this.TaxesBox.Text = "MWST SATZ";
            // 
            // NameField
            // 
            this.NameField.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.NameField.Location = new Point(14, 51);
            this.NameField.Name = "NameField";
            this.NameField.Size = new Size(251, 29);
            this.NameField.TabIndex = 1;
            this.NameField.Text = "Diverse Artikel";
            this.NameField.Leave += new EventHandler(this.NameField_Leave);
            // 
            // Price
            // 
            this.Price.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.Price.Location = new Point(269, 51);
            this.Price.Name = "Price";
            this.Price.Size = new Size(110, 29);
            this.Price.TabIndex = 2;
            this.Price.Text = "Preis";
            this.Price.Leave += new EventHandler(this.Price_Leave);
            // 
            // Quantity
            // 
            this.Quantity.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.Quantity.Location = new Point(381, 51);
            this.Quantity.Name = "Quantity";
            this.Quantity.Size = new Size(132, 29);
            this.Quantity.TabIndex = 3;
            this.Quantity.Text = "Menge";
            this.Quantity.TextChanged += new EventHandler(this.Quantity_TextChanged);
            this.Quantity.Leave += new EventHandler(this.Quantity_Leave);
            // 
            // pictureBoxOSK
            // 
            this.pictureBoxOSK.Image = ((Image)(resources.GetObject("pictureBoxOSK.Image")));
            this.pictureBoxOSK.Location = new Point(692, 14);
            this.pictureBoxOSK.Name = "pictureBoxOSK";
            this.pictureBoxOSK.Size = new Size(58, 48);
            this.pictureBoxOSK.TabIndex = 57;
            this.pictureBoxOSK.TabStop = false;
            this.pictureBoxOSK.Click += new EventHandler(this.pictureBoxOSK_Click);
            // 
            // Ä
            // 
            this.Ä.BackColor = SystemColors.ActiveCaption;
            this.Ä.FlatStyle = FlatStyle.Flat;
            this.Ä.Font = new Font("Segoe UI", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.Ä.ForeColor = Color.White;
            this.Ä.Location = new Point(586, 156);
            this.Ä.Name = "Ä";
            this.Ä.Size = new Size(80, 68);
            this.Ä.TabIndex = 68;
            this.Ä.TabStop = false;
            this.Ä.Tag = "Ä";
            this.Ä.Text = "Ä";
            this.Ä.UseVisualStyleBackColor = false;
            this.Ä.Click += new EventHandler(this.LetterInput_Click);
            // 
            // Ü
            // 
            this.Ü.BackColor = SystemColors.ActiveCaption;
            this.Ü.FlatStyle = FlatStyle.Flat;
            this.Ü.Font = new Font("Segoe UI", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.Ü.ForeColor = Color.White;
            this.Ü.Location = new Point(528, 156);
            this.Ü.Name = "Ü";
            this.Ü.Size = new Size(57, 68);
            this.Ü.TabIndex = 67;
            this.Ü.TabStop = false;
            this.Ü.Tag = "Ü";
            this.Ü.Text = "Ü";
            this.Ü.UseVisualStyleBackColor = false;
            this.Ü.Click += new EventHandler(this.LetterInput_Click);
            // 
            // L
            // 
            this.L.BackColor = SystemColors.ActiveCaption;
            this.L.FlatStyle = FlatStyle.Flat;
            this.L.Font = new Font("Segoe UI", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.L.ForeColor = Color.White;
            this.L.Location = new Point(471, 156);
            this.L.Name = "L";
            this.L.Size = new Size(57, 68);
            this.L.TabIndex = 66;
            this.L.TabStop = false;
            this.L.Tag = "L";
            this.L.Text = "L";
            this.L.UseVisualStyleBackColor = false;
            this.L.Click += new EventHandler(this.LetterInput_Click);
            // 
            // K
            // 
            this.K.BackColor = SystemColors.ActiveCaption;
            this.K.FlatStyle = FlatStyle.Flat;
            this.K.Font = new Font("Segoe UI", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.K.ForeColor = Color.White;
            this.K.Location = new Point(414, 156);
            this.K.Name = "K";
            this.K.Size = new Size(57, 68);
            this.K.TabIndex = 65;
            this.K.TabStop = false;
            this.K.Tag = "K";
            this.K.Text = "K";
            this.K.UseVisualStyleBackColor = false;
            this.K.Click += new EventHandler(this.LetterInput_Click);
            // 
            // J
            // 
            this.J.BackColor = SystemColors.ActiveCaption;
            this.J.FlatStyle = FlatStyle.Flat;
            this.J.Font = new Font("Segoe UI", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.J.ForeColor = Color.White;
            this.J.Location = new Point(357, 156);
            this.J.Name = "J";
            this.J.Size = new Size(57, 68);
            this.J.TabIndex = 64;
            this.J.TabStop = false;
            this.J.Tag = "J";
            this.J.Text = "J";
            this.J.UseVisualStyleBackColor = false;
            this.J.Click += new EventHandler(this.LetterInput_Click);
            // 
            // H
            // 
            this.H.BackColor = SystemColors.ActiveCaption;
            this.H.FlatStyle = FlatStyle.Flat;
            this.H.Font = new Font("Segoe UI", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.H.ForeColor = Color.White;
            this.H.Location = new Point(300, 156);
            this.H.Name = "H";
            this.H.Size = new Size(57, 68);
            this.H.TabIndex = 63;
            this.H.TabStop = false;
            this.H.Tag = "H";
            this.H.Text = "H";
            this.H.UseVisualStyleBackColor = false;
            this.H.Click += new EventHandler(this.LetterInput_Click);
            // 
            // G
            // 
            this.G.BackColor = SystemColors.ActiveCaption;
            this.G.FlatStyle = FlatStyle.Flat;
            this.G.Font = new Font("Segoe UI", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.G.ForeColor = Color.White;
            this.G.Location = new Point(243, 156);
            this.G.Name = "G";
            this.G.Size = new Size(57, 68);
            this.G.TabIndex = 62;
            this.G.TabStop = false;
            this.G.Tag = "G";
            this.G.Text = "G";
            this.G.UseVisualStyleBackColor = false;
            this.G.Click += new EventHandler(this.LetterInput_Click);
            // 
            // F
            // 
            this.F.BackColor = SystemColors.ActiveCaption;
            this.F.FlatStyle = FlatStyle.Flat;
            this.F.Font = new Font("Segoe UI", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.F.ForeColor = Color.White;
            this.F.Location = new Point(185, 156);
            this.F.Name = "F";
            this.F.Size = new Size(57, 68);
            this.F.TabIndex = 61;
            this.F.TabStop = false;
            this.F.Tag = "F";
            this.F.Text = "F";
            this.F.UseVisualStyleBackColor = false;
            this.F.Click += new EventHandler(this.LetterInput_Click);
            // 
            // D
            // 
            this.D.BackColor = SystemColors.ActiveCaption;
            this.D.FlatStyle = FlatStyle.Flat;
            this.D.Font = new Font("Segoe UI", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.D.ForeColor = Color.White;
            this.D.Location = new Point(128, 156);
            this.D.Name = "D";
            this.D.Size = new Size(57, 68);
            this.D.TabIndex = 60;
            this.D.TabStop = false;
            this.D.Tag = "D";
            this.D.Text = "D";
            this.D.UseVisualStyleBackColor = false;
            this.D.Click += new EventHandler(this.LetterInput_Click);
            // 
            // S
            // 
            this.S.BackColor = SystemColors.ActiveCaption;
            this.S.FlatStyle = FlatStyle.Flat;
            this.S.Font = new Font("Segoe UI", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.S.ForeColor = Color.White;
            this.S.Location = new Point(71, 156);
            this.S.Name = "S";
            this.S.Size = new Size(57, 68);
            this.S.TabIndex = 59;
            this.S.TabStop = false;
            this.S.Tag = "S";
            this.S.Text = "S";
            this.S.UseVisualStyleBackColor = false;
            this.S.Click += new EventHandler(this.LetterInput_Click);
            // 
            // A
            // 
            this.A.BackColor = SystemColors.ActiveCaption;
            this.A.FlatStyle = FlatStyle.Flat;
            this.A.Font = new Font("Segoe UI", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.A.ForeColor = Color.White;
            this.A.Location = new Point(14, 156);
            this.A.Name = "A";
            this.A.Size = new Size(57, 68);
            this.A.TabIndex = 58;
            this.A.TabStop = false;
            this.A.Tag = "A";
            this.A.Text = "A";
            this.A.UseVisualStyleBackColor = false;
            this.A.Click += new EventHandler(this.LetterInput_Click);
            // 
            // Underscore
            // 
            this.Underscore.BackColor = SystemColors.ActiveCaption;
            this.Underscore.FlatStyle = FlatStyle.Flat;
            this.Underscore.Font = new Font("Segoe UI", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.Underscore.ForeColor = Color.White;
            this.Underscore.Location = new Point(610, 224);
            this.Underscore.Name = "Underscore";
            this.Underscore.Size = new Size(57, 68);
            this.Underscore.TabIndex = 79;
            this.Underscore.TabStop = false;
            this.Underscore.Tag = "_";
            this.Underscore.Text = "_";
            this.Underscore.UseVisualStyleBackColor = false;
            this.Underscore.Click += new EventHandler(this.LetterInput_Click);
            // 
            // Minus
            // 
            this.Minus.BackColor = SystemColors.ActiveCaption;
            this.Minus.FlatStyle = FlatStyle.Flat;
            this.Minus.Font = new Font("Segoe UI", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.Minus.ForeColor = Color.White;
            this.Minus.Location = new Point(553, 224);
            this.Minus.Name = "Minus";
            this.Minus.Size = new Size(57, 68);
            this.Minus.TabIndex = 78;
            this.Minus.TabStop = false;
            this.Minus.Tag = "-";
            this.Minus.Text = "-";
            this.Minus.UseVisualStyleBackColor = false;
            this.Minus.Click += new EventHandler(this.LetterInput_Click);
            // 
            // Comma
            // 
            this.Comma.BackColor = SystemColors.ActiveCaption;
            this.Comma.FlatStyle = FlatStyle.Flat;
            this.Comma.Font = new Font("Segoe UI", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.Comma.ForeColor = Color.White;
            this.Comma.Location = new Point(496, 224);
            this.Comma.Name = "Comma";
            this.Comma.Size = new Size(57, 68);
            this.Comma.TabIndex = 77;
            this.Comma.TabStop = false;
            this.Comma.Tag = ",";
            this.Comma.Text = ",";
            this.Comma.UseVisualStyleBackColor = false;
            this.Comma.Click += new EventHandler(this.LetterInput_Click);
            // 
            // Dot
            // 
            this.Dot.BackColor = SystemColors.ActiveCaption;
            this.Dot.FlatStyle = FlatStyle.Flat;
            this.Dot.Font = new Font("Segoe UI", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.Dot.ForeColor = Color.White;
            this.Dot.Location = new Point(439, 224);
            this.Dot.Name = "Dot";
            this.Dot.Size = new Size(57, 68);
            this.Dot.TabIndex = 76;
            this.Dot.TabStop = false;
            this.Dot.Tag = ".";
            this.Dot.Text = ".";
            this.Dot.UseVisualStyleBackColor = false;
            this.Dot.Click += new EventHandler(this.LetterInput_Click);
            // 
            // M
            // 
            this.M.BackColor = SystemColors.ActiveCaption;
            this.M.FlatStyle = FlatStyle.Flat;
            this.M.Font = new Font("Segoe UI", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.M.ForeColor = Color.White;
            this.M.Location = new Point(381, 224);
            this.M.Name = "M";
            this.M.Size = new Size(57, 68);
            this.M.TabIndex = 75;
            this.M.TabStop = false;
            this.M.Tag = "M";
            this.M.Text = "M";
            this.M.UseVisualStyleBackColor = false;
            this.M.Click += new EventHandler(this.LetterInput_Click);
            // 
            // N
            // 
            this.N.BackColor = SystemColors.ActiveCaption;
            this.N.FlatStyle = FlatStyle.Flat;
            this.N.Font = new Font("Segoe UI", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.N.ForeColor = Color.White;
            this.N.Location = new Point(324, 224);
            this.N.Name = "N";
            this.N.Size = new Size(57, 68);
            this.N.TabIndex = 74;
            this.N.TabStop = false;
            this.N.Tag = "N";
            this.N.Text = "N";
            this.N.UseVisualStyleBackColor = false;
            this.N.Click += new EventHandler(this.LetterInput_Click);
            // 
            // B
            // 
            this.B.BackColor = SystemColors.ActiveCaption;
            this.B.FlatStyle = FlatStyle.Flat;
            this.B.Font = new Font("Segoe UI", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.B.ForeColor = Color.White;
            this.B.Location = new Point(267, 224);
            this.B.Name = "B";
            this.B.Size = new Size(57, 68);
            this.B.TabIndex = 73;
            this.B.TabStop = false;
            this.B.Tag = "B";
            this.B.Text = "B";
            this.B.UseVisualStyleBackColor = false;
            this.B.Click += new EventHandler(this.LetterInput_Click);
            // 
            // V
            // 
            this.V.BackColor = SystemColors.ActiveCaption;
            this.V.FlatStyle = FlatStyle.Flat;
            this.V.Font = new Font("Segoe UI", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.V.ForeColor = Color.White;
            this.V.Location = new Point(210, 224);
            this.V.Name = "V";
            this.V.Size = new Size(57, 68);
            this.V.TabIndex = 72;
            this.V.TabStop = false;
            this.V.Tag = "V";
            this.V.Text = "V";
            this.V.UseVisualStyleBackColor = false;
            this.V.Click += new EventHandler(this.LetterInput_Click);
            // 
            // C
            // 
            this.C.BackColor = SystemColors.ActiveCaption;
            this.C.FlatStyle = FlatStyle.Flat;
            this.C.Font = new Font("Segoe UI", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.C.ForeColor = Color.White;
            this.C.Location = new Point(153, 224);
            this.C.Name = "C";
            this.C.Size = new Size(57, 68);
            this.C.TabIndex = 71;
            this.C.TabStop = false;
            this.C.Tag = "C";
            this.C.Text = "C";
            this.C.UseVisualStyleBackColor = false;
            this.C.Click += new EventHandler(this.LetterInput_Click);
            // 
            // X
            // 
            this.X.BackColor = SystemColors.ActiveCaption;
            this.X.FlatStyle = FlatStyle.Flat;
            this.X.Font = new Font("Segoe UI", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.X.ForeColor = Color.White;
            this.X.Location = new Point(96, 224);
            this.X.Name = "X";
            this.X.Size = new Size(57, 68);
            this.X.TabIndex = 70;
            this.X.TabStop = false;
            this.X.Tag = "X";
            this.X.Text = "X";
            this.X.UseVisualStyleBackColor = false;
            this.X.Click += new EventHandler(this.LetterInput_Click);
            // 
            // Y
            // 
            this.Y.BackColor = SystemColors.ActiveCaption;
            this.Y.FlatStyle = FlatStyle.Flat;
            this.Y.Font = new Font("Segoe UI", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.Y.ForeColor = Color.White;
            this.Y.Location = new Point(14, 224);
            this.Y.Name = "Y";
            this.Y.Size = new Size(80, 68);
            this.Y.TabIndex = 69;
            this.Y.TabStop = false;
            this.Y.Tag = "Y";
            this.Y.Text = "Y";
            this.Y.UseVisualStyleBackColor = false;
            this.Y.Click += new EventHandler(this.LetterInput_Click);
            // 
            // Num3
            // 
            this.Num3.BackColor = Color.FromArgb(128, 128, 255);
            this.Num3.FlatStyle = FlatStyle.Flat;
            this.Num3.Font = new Font("Segoe UI", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.Num3.ForeColor = Color.White;
            this.Num3.Location = new Point(784, 87);
            this.Num3.Name = "Num3";
            this.Num3.Size = new Size(57, 68);
            this.Num3.TabIndex = 80;
            this.Num3.TabStop = false;
            this.Num3.Tag = "3";
            this.Num3.Text = "3";
            this.Num3.UseVisualStyleBackColor = false;
            this.Num3.Click += new EventHandler(this.LetterInput_Click);
            // 
            // MiscProducts
            // 
            this.AutoScaleDimensions = new SizeF(7F, 15F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.BackColor = Color.White;
            this.ClientSize = new Size(906, 368);
            this.ControlBox = false;
            this.Controls.Add(this.Num3);
            this.Controls.Add(this.Underscore);
            this.Controls.Add(this.Minus);
            this.Controls.Add(this.Comma);
            this.Controls.Add(this.Dot);
            this.Controls.Add(this.M);
            this.Controls.Add(this.N);
            this.Controls.Add(this.B);
            this.Controls.Add(this.V);
            this.Controls.Add(this.C);
            this.Controls.Add(this.X);
            this.Controls.Add(this.Y);
            this.Controls.Add(this.Ä);
            this.Controls.Add(this.Ü);
            this.Controls.Add(this.L);
            this.Controls.Add(this.K);
            this.Controls.Add(this.J);
            this.Controls.Add(this.H);
            this.Controls.Add(this.G);
            this.Controls.Add(this.F);
            this.Controls.Add(this.D);
            this.Controls.Add(this.S);
            this.Controls.Add(this.A);
            this.Controls.Add(this.pictureBoxOSK);
            this.Controls.Add(this.Quantity);
            this.Controls.Add(this.Price);
            this.Controls.Add(this.NameField);
            this.Controls.Add(this.TaxesBox);
            this.Controls.Add(this.radioButton1);
            this.Controls.Add(this.radioButton2);
            this.Controls.Add(this.Cancel);
            this.Controls.Add(this.Delimiter);
            this.Controls.Add(this.Num0);
            this.Controls.Add(this.Num9);
            this.Controls.Add(this.Num8);
            this.Controls.Add(this.Num7);
            this.Controls.Add(this.EnterButton);
            this.Controls.Add(this.Num6);
            this.Controls.Add(this.Num5);
            this.Controls.Add(this.Num4);
            this.Controls.Add(this.Backspace);
            this.Controls.Add(this.Num2);
            this.Controls.Add(this.Num1);
            this.Controls.Add(this.Space);
            this.Controls.Add(this.Ö);
            this.Controls.Add(this.P);
            this.Controls.Add(this.O);
            this.Controls.Add(this.I);
            this.Controls.Add(this.U);
            this.Controls.Add(this.Z);
            this.Controls.Add(this.T);
            this.Controls.Add(this.R);
            this.Controls.Add(this.E);
            this.Controls.Add(this.W);
            this.Controls.Add(this.Q);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MiscProducts";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Sonstige";
            ((ISupportInitialize)(this.pictureBoxOSK)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
