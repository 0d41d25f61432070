namespace ExpressKasseHandelNet {
    partial class TseSettings {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            MainLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            HeaderLabel = new System.Windows.Forms.Label();
            SettingsLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            ClientIdLabel = new System.Windows.Forms.Label();
            DevicePathLabel = new System.Windows.Forms.Label();
            PinButtonPanel = new System.Windows.Forms.TableLayoutPanel();
            AdminPinButton = new System.Windows.Forms.Button();
            AdminPukButton = new System.Windows.Forms.Button();
            TimeAdminPinButton = new System.Windows.Forms.Button();
            TimeAdminPukButton = new System.Windows.Forms.Button();
            CheckStatus = new System.Windows.Forms.Button();
            ClientIdText = new System.Windows.Forms.TextBox();
            DriveLetterBox = new System.Windows.Forms.ComboBox();
            tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            InitButton = new System.Windows.Forms.Button();
            SaveButton = new System.Windows.Forms.Button();
            CancelButton = new System.Windows.Forms.Button();
            RichStatusBox = new System.Windows.Forms.RichTextBox();
            UseSwissbit = new System.Windows.Forms.CheckBox();
            MainLayoutPanel.SuspendLayout();
            SettingsLayoutPanel.SuspendLayout();
            PinButtonPanel.SuspendLayout();
            tableLayoutPanel1.SuspendLayout();
            SuspendLayout();
            // 
            // MainLayoutPanel
            // 
            MainLayoutPanel.ColumnCount = 1;
            MainLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            MainLayoutPanel.Controls.Add(HeaderLabel, 0, 0);
            MainLayoutPanel.Controls.Add(SettingsLayoutPanel, 0, 2);
            MainLayoutPanel.Controls.Add(tableLayoutPanel1, 0, 4);
            MainLayoutPanel.Controls.Add(RichStatusBox, 0, 3);
            MainLayoutPanel.Controls.Add(UseSwissbit, 0, 1);
            MainLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            MainLayoutPanel.Location = new System.Drawing.Point(0, 0);
            MainLayoutPanel.Name = "MainLayoutPanel";
            MainLayoutPanel.RowCount = 5;
            MainLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            MainLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 17F));
            MainLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            MainLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            MainLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            MainLayoutPanel.Size = new System.Drawing.Size(628, 412);
            MainLayoutPanel.TabIndex = 0;
            // 
            // HeaderLabel
            // 
            HeaderLabel.Anchor = System.Windows.Forms.AnchorStyles.Top;
            HeaderLabel.AutoSize = true;
            HeaderLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            HeaderLabel.Location = new System.Drawing.Point(213, 0);
            HeaderLabel.Name = "HeaderLabel";
            HeaderLabel.Size = new System.Drawing.Size(202, 25);
            HeaderLabel.TabIndex = 0;
            HeaderLabel.Text = "TSE - Einstellungen";
            HeaderLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // SettingsLayoutPanel
            // 
            SettingsLayoutPanel.ColumnCount = 2;
            SettingsLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 36.46497F));
            SettingsLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 63.53503F));
            SettingsLayoutPanel.Controls.Add(ClientIdLabel, 0, 0);
            SettingsLayoutPanel.Controls.Add(DevicePathLabel, 0, 1);
            SettingsLayoutPanel.Controls.Add(PinButtonPanel, 1, 2);
            SettingsLayoutPanel.Controls.Add(CheckStatus, 0, 2);
            SettingsLayoutPanel.Controls.Add(ClientIdText, 1, 0);
            SettingsLayoutPanel.Controls.Add(DriveLetterBox, 1, 1);
            SettingsLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            SettingsLayoutPanel.Location = new System.Drawing.Point(0, 42);
            SettingsLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            SettingsLayoutPanel.Name = "SettingsLayoutPanel";
            SettingsLayoutPanel.RowCount = 3;
            SettingsLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            SettingsLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            SettingsLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            SettingsLayoutPanel.Size = new System.Drawing.Size(628, 101);
            SettingsLayoutPanel.TabIndex = 1;
            // 
            // ClientIdLabel
            // 
            ClientIdLabel.Anchor = System.Windows.Forms.AnchorStyles.Right;
            ClientIdLabel.AutoSize = true;
            ClientIdLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            ClientIdLabel.Location = new System.Drawing.Point(101, 4);
            ClientIdLabel.Name = "ClientIdLabel";
            ClientIdLabel.Size = new System.Drawing.Size(125, 24);
            ClientIdLabel.TabIndex = 0;
            ClientIdLabel.Text = "Kassenname:";
            ClientIdLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // DevicePathLabel
            // 
            DevicePathLabel.Anchor = System.Windows.Forms.AnchorStyles.Right;
            DevicePathLabel.AutoSize = true;
            DevicePathLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            DevicePathLabel.Location = new System.Drawing.Point(136, 37);
            DevicePathLabel.Name = "DevicePathLabel";
            DevicePathLabel.Size = new System.Drawing.Size(90, 24);
            DevicePathLabel.TabIndex = 1;
            DevicePathLabel.Text = "Tse-Pfad:";
            DevicePathLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // PinButtonPanel
            // 
            PinButtonPanel.ColumnCount = 4;
            PinButtonPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            PinButtonPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            PinButtonPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            PinButtonPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            PinButtonPanel.Controls.Add(AdminPinButton, 0, 0);
            PinButtonPanel.Controls.Add(AdminPukButton, 1, 0);
            PinButtonPanel.Controls.Add(TimeAdminPinButton, 2, 0);
            PinButtonPanel.Controls.Add(TimeAdminPukButton, 3, 0);
            PinButtonPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            PinButtonPanel.Location = new System.Drawing.Point(229, 66);
            PinButtonPanel.Margin = new System.Windows.Forms.Padding(0);
            PinButtonPanel.Name = "PinButtonPanel";
            PinButtonPanel.RowCount = 1;
            PinButtonPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            PinButtonPanel.Size = new System.Drawing.Size(399, 35);
            PinButtonPanel.TabIndex = 2;
            // 
            // AdminPinButton
            // 
            AdminPinButton.BackColor = System.Drawing.Color.Goldenrod;
            AdminPinButton.Dock = System.Windows.Forms.DockStyle.Fill;
            AdminPinButton.FlatAppearance.BorderSize = 0;
            AdminPinButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            AdminPinButton.Location = new System.Drawing.Point(0, 0);
            AdminPinButton.Margin = new System.Windows.Forms.Padding(0);
            AdminPinButton.Name = "AdminPinButton";
            AdminPinButton.Size = new System.Drawing.Size(99, 35);
            AdminPinButton.TabIndex = 0;
            AdminPinButton.Text = "AdminPin";
            AdminPinButton.UseVisualStyleBackColor = false;
            AdminPinButton.Click += AdminPinButton_Click;
            // 
            // AdminPukButton
            // 
            AdminPukButton.BackColor = System.Drawing.Color.Goldenrod;
            AdminPukButton.Dock = System.Windows.Forms.DockStyle.Fill;
            AdminPukButton.FlatAppearance.BorderSize = 0;
            AdminPukButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            AdminPukButton.Location = new System.Drawing.Point(99, 0);
            AdminPukButton.Margin = new System.Windows.Forms.Padding(0);
            AdminPukButton.Name = "AdminPukButton";
            AdminPukButton.Size = new System.Drawing.Size(99, 35);
            AdminPukButton.TabIndex = 1;
            AdminPukButton.Text = "AdminPuk";
            AdminPukButton.UseVisualStyleBackColor = false;
            AdminPukButton.Click += AdminPukButton_Click;
            // 
            // TimeAdminPinButton
            // 
            TimeAdminPinButton.BackColor = System.Drawing.Color.OrangeRed;
            TimeAdminPinButton.Dock = System.Windows.Forms.DockStyle.Fill;
            TimeAdminPinButton.FlatAppearance.BorderSize = 0;
            TimeAdminPinButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            TimeAdminPinButton.Location = new System.Drawing.Point(198, 0);
            TimeAdminPinButton.Margin = new System.Windows.Forms.Padding(0);
            TimeAdminPinButton.Name = "TimeAdminPinButton";
            TimeAdminPinButton.Size = new System.Drawing.Size(99, 35);
            TimeAdminPinButton.TabIndex = 2;
            TimeAdminPinButton.Text = "Zeit-Admin Pin";
            TimeAdminPinButton.UseVisualStyleBackColor = false;
            TimeAdminPinButton.Click += TimeAdminPinButton_Click;
            // 
            // TimeAdminPukButton
            // 
            TimeAdminPukButton.BackColor = System.Drawing.Color.OrangeRed;
            TimeAdminPukButton.Dock = System.Windows.Forms.DockStyle.Fill;
            TimeAdminPukButton.FlatAppearance.BorderSize = 0;
            TimeAdminPukButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            TimeAdminPukButton.Location = new System.Drawing.Point(297, 0);
            TimeAdminPukButton.Margin = new System.Windows.Forms.Padding(0);
            TimeAdminPukButton.Name = "TimeAdminPukButton";
            TimeAdminPukButton.Size = new System.Drawing.Size(102, 35);
            TimeAdminPukButton.TabIndex = 3;
            TimeAdminPukButton.Text = "Zeit-Admin Puk";
            TimeAdminPukButton.UseVisualStyleBackColor = false;
            TimeAdminPukButton.Click += TimeAdminPukButton_Click;
            // 
            // CheckStatus
            // 
            CheckStatus.BackColor = System.Drawing.Color.RoyalBlue;
            CheckStatus.Dock = System.Windows.Forms.DockStyle.Right;
            CheckStatus.FlatAppearance.BorderSize = 0;
            CheckStatus.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            CheckStatus.Location = new System.Drawing.Point(108, 66);
            CheckStatus.Margin = new System.Windows.Forms.Padding(0);
            CheckStatus.Name = "CheckStatus";
            CheckStatus.Size = new System.Drawing.Size(121, 35);
            CheckStatus.TabIndex = 3;
            CheckStatus.Text = "Status erfragen";
            CheckStatus.UseVisualStyleBackColor = false;
            CheckStatus.Click += CheckStatus_Click;
            // 
            // ClientIdText
            // 
            ClientIdText.Dock = System.Windows.Forms.DockStyle.Left;
            ClientIdText.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            ClientIdText.Location = new System.Drawing.Point(232, 3);
            ClientIdText.Name = "ClientIdText";
            ClientIdText.Size = new System.Drawing.Size(199, 29);
            ClientIdText.TabIndex = 4;
            // 
            // DriveLetterBox
            // 
            DriveLetterBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            DriveLetterBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            DriveLetterBox.FormattingEnabled = true;
            DriveLetterBox.Location = new System.Drawing.Point(232, 36);
            DriveLetterBox.Name = "DriveLetterBox";
            DriveLetterBox.Size = new System.Drawing.Size(199, 32);
            DriveLetterBox.TabIndex = 5;
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.ColumnCount = 3;
            tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            tableLayoutPanel1.Controls.Add(InitButton, 0, 0);
            tableLayoutPanel1.Controls.Add(SaveButton, 1, 0);
            tableLayoutPanel1.Controls.Add(CancelButton, 2, 0);
            tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Right;
            tableLayoutPanel1.Location = new System.Drawing.Point(328, 379);
            tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 1;
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanel1.Size = new System.Drawing.Size(300, 33);
            tableLayoutPanel1.TabIndex = 2;
            // 
            // InitButton
            // 
            InitButton.BackColor = System.Drawing.Color.Blue;
            InitButton.Dock = System.Windows.Forms.DockStyle.Fill;
            InitButton.FlatAppearance.BorderSize = 0;
            InitButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            InitButton.Location = new System.Drawing.Point(0, 0);
            InitButton.Margin = new System.Windows.Forms.Padding(0);
            InitButton.Name = "InitButton";
            InitButton.Size = new System.Drawing.Size(99, 33);
            InitButton.TabIndex = 0;
            InitButton.Text = "Initialisieren";
            InitButton.UseVisualStyleBackColor = false;
            InitButton.Click += InitButton_Click;
            // 
            // SaveButton
            // 
            SaveButton.BackColor = System.Drawing.Color.Green;
            SaveButton.Dock = System.Windows.Forms.DockStyle.Fill;
            SaveButton.FlatAppearance.BorderSize = 0;
            SaveButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            SaveButton.Location = new System.Drawing.Point(99, 0);
            SaveButton.Margin = new System.Windows.Forms.Padding(0);
            SaveButton.Name = "SaveButton";
            SaveButton.Size = new System.Drawing.Size(99, 33);
            SaveButton.TabIndex = 1;
            SaveButton.Text = "Speichern";
            SaveButton.UseVisualStyleBackColor = false;
            SaveButton.Click += SaveButton_Click;
            // 
            // CancelButton
            // 
            CancelButton.BackColor = System.Drawing.Color.Red;
            CancelButton.Dock = System.Windows.Forms.DockStyle.Fill;
            CancelButton.FlatAppearance.BorderSize = 0;
            CancelButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            CancelButton.Location = new System.Drawing.Point(198, 0);
            CancelButton.Margin = new System.Windows.Forms.Padding(0);
            CancelButton.Name = "CancelButton";
            CancelButton.Size = new System.Drawing.Size(102, 33);
            CancelButton.TabIndex = 2;
            CancelButton.Text = "Schließen";
            CancelButton.UseVisualStyleBackColor = false;
            CancelButton.Click += CancelButton_Click;
            // 
            // RichStatusBox
            // 
            RichStatusBox.Dock = System.Windows.Forms.DockStyle.Fill;
            RichStatusBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            RichStatusBox.Location = new System.Drawing.Point(3, 146);
            RichStatusBox.Name = "RichStatusBox";
            RichStatusBox.ReadOnly = true;
            RichStatusBox.Size = new System.Drawing.Size(622, 230);
            RichStatusBox.TabIndex = 3;
            RichStatusBox.Text = "";
            // 
            // UseSwissbit
            // 
            UseSwissbit.Dock = System.Windows.Forms.DockStyle.Right;
            UseSwissbit.Location = new System.Drawing.Point(479, 25);
            UseSwissbit.Margin = new System.Windows.Forms.Padding(0);
            UseSwissbit.Name = "UseSwissbit";
            UseSwissbit.Size = new System.Drawing.Size(149, 17);
            UseSwissbit.TabIndex = 4;
            UseSwissbit.Text = "Swissbit TSE verwenden";
            UseSwissbit.UseVisualStyleBackColor = true;
            // 
            // TseSettings
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            BackColor = System.Drawing.SystemColors.ControlDark;
            ClientSize = new System.Drawing.Size(628, 412);
            ControlBox = false;
            Controls.Add(MainLayoutPanel);
            ForeColor = System.Drawing.Color.White;
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "TseSettings";
            ShowIcon = false;
            ShowInTaskbar = false;
            SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = "TSE Einstellungen";
            WindowState = System.Windows.Forms.FormWindowState.Maximized;
            Load += TseSettings_Load;
            MainLayoutPanel.ResumeLayout(false);
            MainLayoutPanel.PerformLayout();
            SettingsLayoutPanel.ResumeLayout(false);
            SettingsLayoutPanel.PerformLayout();
            PinButtonPanel.ResumeLayout(false);
            tableLayoutPanel1.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel MainLayoutPanel;
        private System.Windows.Forms.Label HeaderLabel;
        private System.Windows.Forms.TableLayoutPanel SettingsLayoutPanel;
        private System.Windows.Forms.Label ClientIdLabel;
        private System.Windows.Forms.Label DevicePathLabel;
        private System.Windows.Forms.TableLayoutPanel PinButtonPanel;
        private System.Windows.Forms.Button AdminPinButton;
        private System.Windows.Forms.Button AdminPukButton;
        private System.Windows.Forms.Button TimeAdminPinButton;
        private System.Windows.Forms.Button TimeAdminPukButton;
        private System.Windows.Forms.Button CheckStatus;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Button InitButton;
        private System.Windows.Forms.Button SaveButton;
        private System.Windows.Forms.Button CancelButton;
        private System.Windows.Forms.TextBox ClientIdText;
        private System.Windows.Forms.ComboBox DriveLetterBox;
        private System.Windows.Forms.RichTextBox RichStatusBox;
        private System.Windows.Forms.CheckBox UseSwissbit;
    }
}
