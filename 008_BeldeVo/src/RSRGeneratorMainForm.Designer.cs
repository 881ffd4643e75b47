namespace BeldeVo
{
    partial class RSRGeneratorMainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BeldeVo.RSRGeneratorMainForm));
            this.richLogStrings = new System.Windows.Forms.RichTextBox();
            this.btnCopyToClipboard = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.textBoxConfigFileName = new System.Windows.Forms.TextBox();
            this.buttonBrowseConfigFile = new System.Windows.Forms.Button();
            this.buttonRun = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.comboBoxSecuritiesConnectionType = new System.Windows.Forms.ComboBox();
            this.textBoxSecuritiesData = new System.Windows.Forms.TextBox();
            this.textBoxHoldingsData = new System.Windows.Forms.TextBox();
            this.panel2 = new System.Windows.Forms.Panel();
            this.holdingsDataLabel = new System.Windows.Forms.Label();
            this.mapFileLabel = new System.Windows.Forms.Label();
            this.securitiesDataLabel = new System.Windows.Forms.Label();
            this.comboBoxHoldingsConnectionType = new System.Windows.Forms.ComboBox();
            this.buttonBrowseSecuritiesCSVFile = new System.Windows.Forms.Button();
            this.buttonBrowseHoldingsCSVFile = new System.Windows.Forms.Button();
            this.comboBxOutputFormat = new System.Windows.Forms.ComboBox();
            this.label8 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.textBoxResultsFileName = new System.Windows.Forms.TextBox();
            this.textBoxMissingRecordsFile = new System.Windows.Forms.TextBox();
            this.buttonBrowseResultsFile = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.buttonBrowseMissingRecordsFile = new System.Windows.Forms.Button();
            this.buttonBrowseOverlappedRecordsFile = new System.Windows.Forms.Button();
            this.textBoxOverlappedRecordsFile = new System.Windows.Forms.TextBox();
            this.errorProviderCommandLine = new System.Windows.Forms.ErrorProvider(this.components);
            this.checkBoxClearBeforeRun = new System.Windows.Forms.CheckBox();
            this.panel3 = new System.Windows.Forms.Panel();
            this.label4 = new System.Windows.Forms.Label();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.lauchCIBCheckBox = new System.Windows.Forms.CheckBox();
            this.cibDatePicker = new System.Windows.Forms.DateTimePicker();
            this.label9 = new System.Windows.Forms.Label();
            this.checkBoxUseConstrainedHoldings = new System.Windows.Forms.CheckBox();
            this.groupBox1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProviderCommandLine)).BeginInit();
            this.SuspendLayout();
            // 
            // richLogStrings
            // 
            this.richLogStrings.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.richLogStrings.AutoWordSelection = true;
            this.richLogStrings.BackColor = System.Drawing.SystemColors.Window;
            this.richLogStrings.Location = new System.Drawing.Point(17, 391);
            this.richLogStrings.Name = "richLogStrings";
            this.richLogStrings.ReadOnly = true;
            this.richLogStrings.Size = new System.Drawing.Size(805, 179);
            this.richLogStrings.TabIndex = 33;
            this.richLogStrings.Text = "";
            // 
            // btnCopyToClipboard
            // 
            this.btnCopyToClipboard.Location = new System.Drawing.Point(18, 362);
            this.btnCopyToClipboard.Name = "btnCopyToClipboard";
            this.btnCopyToClipboard.Size = new System.Drawing.Size(149, 23);
            this.btnCopyToClipboard.TabIndex = 29;
            this.btnCopyToClipboard.Text = "Copy log to clipboard";
            this.btnCopyToClipboard.UseVisualStyleBackColor = true;
            this.btnCopyToClipboard.Click += new System.EventHandler(this.btnCopyToClipboard_Click);
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(17, 333);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(149, 23);
            this.button1.TabIndex = 26;
            this.button1.Text = "Clear log";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.btnClearLog_Click);
            // 
            // textBoxConfigFileName
            // 
            this.textBoxConfigFileName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxConfigFileName.Location = new System.Drawing.Point(150, 79);
            this.textBoxConfigFileName.Name = "textBoxConfigFileName";
            this.textBoxConfigFileName.Size = new System.Drawing.Size(557, 20);
            this.textBoxConfigFileName.TabIndex = 7;
            // 
            // buttonBrowseConfigFile
            // 
            this.buttonBrowseConfigFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonBrowseConfigFile.Location = new System.Drawing.Point(721, 77);
            this.buttonBrowseConfigFile.Name = "buttonBrowseConfigFile";
            this.buttonBrowseConfigFile.Size = new System.Drawing.Size(75, 23);
            this.buttonBrowseConfigFile.TabIndex = 8;
            this.buttonBrowseConfigFile.Text = "Browse";
            this.buttonBrowseConfigFile.UseVisualStyleBackColor = true;
            this.buttonBrowseConfigFile.Click += new System.EventHandler(this.buttonBrowseConfigFile_Click);
            // 
            // buttonRun
            // 
            this.buttonRun.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonRun.Location = new System.Drawing.Point(690, 333);
            this.buttonRun.Name = "buttonRun";
            this.buttonRun.Size = new System.Drawing.Size(132, 52);
            this.buttonRun.TabIndex = 32;
            this.buttonRun.Text = "RUN";
            this.buttonRun.UseVisualStyleBackColor = true;
            this.buttonRun.Click += new System.EventHandler(this.buttonRun_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.groupBox1.Controls.Add(this.comboBoxSecuritiesConnectionType);
            this.groupBox1.Controls.Add(this.textBoxSecuritiesData);
            this.groupBox1.Controls.Add(this.textBoxHoldingsData);
            this.groupBox1.Controls.Add(this.panel2);
            this.groupBox1.Controls.Add(this.comboBoxHoldingsConnectionType);
            this.groupBox1.Controls.Add(this.buttonBrowseSecuritiesCSVFile);
            this.groupBox1.Controls.Add(this.buttonBrowseHoldingsCSVFile);
            this.groupBox1.Controls.Add(this.buttonBrowseConfigFile);
            this.groupBox1.Controls.Add(this.textBoxConfigFileName);
            this.groupBox1.Location = new System.Drawing.Point(14, 79);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(808, 111);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Source:";
            // 
            // comboBoxSecuritiesConnectionType
            // 
            this.comboBoxSecuritiesConnectionType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSecuritiesConnectionType.FormattingEnabled = true;
            this.comboBoxSecuritiesConnectionType.Items.AddRange(new object[] {
            "CSV",
            "OleDB"});
            this.comboBoxSecuritiesConnectionType.Location = new System.Drawing.Point(150, 48);
            this.comboBoxSecuritiesConnectionType.Name = "comboBoxSecuritiesConnectionType";
            this.comboBoxSecuritiesConnectionType.Size = new System.Drawing.Size(79, 21);
            this.comboBoxSecuritiesConnectionType.TabIndex = 4;
            this.comboBoxSecuritiesConnectionType.SelectedIndexChanged += new System.EventHandler(this.comboBoxSecuritiesConnectionType_SelectedIndexChanged);
            // 
            // textBoxSecuritiesData
            // 
            this.textBoxSecuritiesData.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxSecuritiesData.Location = new System.Drawing.Point(242, 48);
            this.textBoxSecuritiesData.Name = "textBoxSecuritiesData";
            this.textBoxSecuritiesData.Size = new System.Drawing.Size(465, 20);
            this.textBoxSecuritiesData.TabIndex = 5;
            this.textBoxSecuritiesData.TextChanged += new System.EventHandler(this.textBoxSecuritiesData_TextChanged);
            // 
            // textBoxHoldingsData
            // 
            this.textBoxHoldingsData.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxHoldingsData.Location = new System.Drawing.Point(242, 18);
            this.textBoxHoldingsData.Name = "textBoxHoldingsData";
            this.textBoxHoldingsData.Size = new System.Drawing.Size(465, 20);
            this.textBoxHoldingsData.TabIndex = 2;
            this.textBoxHoldingsData.TextChanged += new System.EventHandler(this.textBoxHoldingsData_TextChanged);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.holdingsDataLabel);
            this.panel2.Controls.Add(this.mapFileLabel);
            this.panel2.Controls.Add(this.securitiesDataLabel);
            this.panel2.Location = new System.Drawing.Point(3, 16);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(141, 93);
            this.panel2.TabIndex = 5;
            // 
            // holdingsDataLabel
            // 
            this.holdingsDataLabel.AutoSize = true;
            this.holdingsDataLabel.Location = new System.Drawing.Point(10, 5);
            this.holdingsDataLabel.Name = "holdingsDataLabel";
            this.holdingsDataLabel.Size = new System.Drawing.Size(77, 13);
            this.holdingsDataLabel.TabIndex = 0;
            this.holdingsDataLabel.Text = "Holdings Data:";
            // 
            // mapFileLabel
            // 
            this.mapFileLabel.AutoSize = true;
            this.mapFileLabel.Location = new System.Drawing.Point(10, 66);
            this.mapFileLabel.Name = "mapFileLabel";
            this.mapFileLabel.Size = new System.Drawing.Size(50, 13);
            this.mapFileLabel.TabIndex = 0;
            this.mapFileLabel.Text = "Map File:";
            // 
            // securitiesDataLabel
            // 
            this.securitiesDataLabel.AutoSize = true;
            this.securitiesDataLabel.Location = new System.Drawing.Point(10, 35);
            this.securitiesDataLabel.Name = "securitiesDataLabel";
            this.securitiesDataLabel.Size = new System.Drawing.Size(82, 13);
            this.securitiesDataLabel.TabIndex = 0;
            this.securitiesDataLabel.Text = "Securities Data:";
            // 
            // comboBoxHoldingsConnectionType
            // 
            this.comboBoxHoldingsConnectionType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxHoldingsConnectionType.FormattingEnabled = true;
            this.comboBoxHoldingsConnectionType.Items.AddRange(new object[] {
            "CSV",
            "OleDB"});
            this.comboBoxHoldingsConnectionType.Location = new System.Drawing.Point(150, 18);
            this.comboBoxHoldingsConnectionType.Name = "comboBoxHoldingsConnectionType";
            this.comboBoxHoldingsConnectionType.Size = new System.Drawing.Size(79, 21);
            this.comboBoxHoldingsConnectionType.TabIndex = 1;
            this.comboBoxHoldingsConnectionType.SelectedIndexChanged += new System.EventHandler(this.comboBoxSourceConnectionType_SelectedIndexChanged);
            // 
            // buttonBrowseSecuritiesCSVFile
            // 
            this.buttonBrowseSecuritiesCSVFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonBrowseSecuritiesCSVFile.Location = new System.Drawing.Point(721, 46);
            this.buttonBrowseSecuritiesCSVFile.Name = "buttonBrowseSecuritiesCSVFile";
            this.buttonBrowseSecuritiesCSVFile.Size = new System.Drawing.Size(75, 23);
            this.buttonBrowseSecuritiesCSVFile.TabIndex = 6;
            this.buttonBrowseSecuritiesCSVFile.Text = "Browse";
            this.buttonBrowseSecuritiesCSVFile.UseVisualStyleBackColor = true;
            this.buttonBrowseSecuritiesCSVFile.Click += new System.EventHandler(this.buttonBrowseSecuritiesCSVFile_Click);
            // 
            // buttonBrowseHoldingsCSVFile
            // 
            this.buttonBrowseHoldingsCSVFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonBrowseHoldingsCSVFile.Location = new System.Drawing.Point(721, 14);
            this.buttonBrowseHoldingsCSVFile.Name = "buttonBrowseHoldingsCSVFile";
            this.buttonBrowseHoldingsCSVFile.Size = new System.Drawing.Size(75, 23);
            this.buttonBrowseHoldingsCSVFile.TabIndex = 3;
            this.buttonBrowseHoldingsCSVFile.Text = "Browse";
            this.buttonBrowseHoldingsCSVFile.UseVisualStyleBackColor = true;
            this.buttonBrowseHoldingsCSVFile.Click += new System.EventHandler(this.buttonBrowseHoldingsCSVFile_Click);
            // 
            // comboBxOutputFormat
            // 
            this.comboBxOutputFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBxOutputFormat.Enabled = false;
            this.comboBxOutputFormat.FormattingEnabled = true;
            this.comboBxOutputFormat.Items.AddRange(new object[] {
            "RML4",
            "RM3D"});
            this.comboBxOutputFormat.Location = new System.Drawing.Point(150, 19);
            this.comboBxOutputFormat.Name = "comboBxOutputFormat";
            this.comboBxOutputFormat.Size = new System.Drawing.Size(79, 21);
            this.comboBxOutputFormat.TabIndex = 9;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(10, 6);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(90, 13);
            this.label8.TabIndex = 13;
            this.label8.Text = "Output file format:";
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.groupBox2.Controls.Add(this.comboBxOutputFormat);
            this.groupBox2.Controls.Add(this.textBoxResultsFileName);
            this.groupBox2.Controls.Add(this.textBoxMissingRecordsFile);
            this.groupBox2.Controls.Add(this.buttonBrowseResultsFile);
            this.groupBox2.Controls.Add(this.panel1);
            this.groupBox2.Controls.Add(this.buttonBrowseMissingRecordsFile);
            this.groupBox2.Controls.Add(this.buttonBrowseOverlappedRecordsFile);
            this.groupBox2.Controls.Add(this.textBoxOverlappedRecordsFile);
            this.groupBox2.Location = new System.Drawing.Point(14, 191);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(808, 134);
            this.groupBox2.TabIndex = 7;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Output:";
            // 
            // textBoxResultsFileName
            // 
            this.textBoxResultsFileName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxResultsFileName.Location = new System.Drawing.Point(150, 49);
            this.textBoxResultsFileName.Name = "textBoxResultsFileName";
            this.textBoxResultsFileName.Size = new System.Drawing.Size(557, 20);
            this.textBoxResultsFileName.TabIndex = 10;
            // 
            // textBoxMissingRecordsFile
            // 
            this.textBoxMissingRecordsFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxMissingRecordsFile.Location = new System.Drawing.Point(150, 77);
            this.textBoxMissingRecordsFile.Name = "textBoxMissingRecordsFile";
            this.textBoxMissingRecordsFile.Size = new System.Drawing.Size(557, 20);
            this.textBoxMissingRecordsFile.TabIndex = 12;
            // 
            // buttonBrowseResultsFile
            // 
            this.buttonBrowseResultsFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonBrowseResultsFile.Location = new System.Drawing.Point(721, 47);
            this.buttonBrowseResultsFile.Name = "buttonBrowseResultsFile";
            this.buttonBrowseResultsFile.Size = new System.Drawing.Size(75, 23);
            this.buttonBrowseResultsFile.TabIndex = 11;
            this.buttonBrowseResultsFile.Text = "Browse";
            this.buttonBrowseResultsFile.UseVisualStyleBackColor = true;
            this.buttonBrowseResultsFile.Click += new System.EventHandler(this.buttonBrowseResultsFile_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.label8);
            this.panel1.Controls.Add(this.label5);
            this.panel1.Controls.Add(this.label6);
            this.panel1.Controls.Add(this.label7);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel1.Location = new System.Drawing.Point(3, 16);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(141, 115);
            this.panel1.TabIndex = 5;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(9, 36);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(61, 13);
            this.label5.TabIndex = 0;
            this.label5.Text = "Results file:";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(10, 64);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(127, 13);
            this.label6.TabIndex = 0;
            this.label6.Text = "Unprocessed records file:";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(10, 94);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(119, 13);
            this.label7.TabIndex = 0;
            this.label7.Text = "Overlapped records file:";
            // 
            // buttonBrowseMissingRecordsFile
            // 
            this.buttonBrowseMissingRecordsFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonBrowseMissingRecordsFile.Location = new System.Drawing.Point(721, 75);
            this.buttonBrowseMissingRecordsFile.Name = "buttonBrowseMissingRecordsFile";
            this.buttonBrowseMissingRecordsFile.Size = new System.Drawing.Size(75, 23);
            this.buttonBrowseMissingRecordsFile.TabIndex = 13;
            this.buttonBrowseMissingRecordsFile.Text = "Browse";
            this.buttonBrowseMissingRecordsFile.UseVisualStyleBackColor = true;
            this.buttonBrowseMissingRecordsFile.Click += new System.EventHandler(this.buttonBrowseMissingRecordsFile_Click);
            // 
            // buttonBrowseOverlappedRecordsFile
            // 
            this.buttonBrowseOverlappedRecordsFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonBrowseOverlappedRecordsFile.Location = new System.Drawing.Point(721, 105);
            this.buttonBrowseOverlappedRecordsFile.Name = "buttonBrowseOverlappedRecordsFile";
            this.buttonBrowseOverlappedRecordsFile.Size = new System.Drawing.Size(75, 23);
            this.buttonBrowseOverlappedRecordsFile.TabIndex = 15;
            this.buttonBrowseOverlappedRecordsFile.Text = "Browse";
            this.buttonBrowseOverlappedRecordsFile.UseVisualStyleBackColor = true;
            this.buttonBrowseOverlappedRecordsFile.Click += new System.EventHandler(this.buttonBrowseOverlappedRecordsFile_Click);
            // 
            // textBoxOverlappedRecordsFile
            // 
            this.textBoxOverlappedRecordsFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxOverlappedRecordsFile.Location = new System.Drawing.Point(150, 107);
            this.textBoxOverlappedRecordsFile.Name = "textBoxOverlappedRecordsFile";
            this.textBoxOverlappedRecordsFile.Size = new System.Drawing.Size(557, 20);
            this.textBoxOverlappedRecordsFile.TabIndex = 14;
            // 
            // errorProviderCommandLine
            // 
            this.errorProviderCommandLine.ContainerControl = this;
            // 
            // checkBoxClearBeforeRun
            // 
            this.checkBoxClearBeforeRun.AutoSize = true;
            this.checkBoxClearBeforeRun.Checked = true;
            this.checkBoxClearBeforeRun.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxClearBeforeRun.Location = new System.Drawing.Point(177, 339);
            this.checkBoxClearBeforeRun.Name = "checkBoxClearBeforeRun";
            this.checkBoxClearBeforeRun.Size = new System.Drawing.Size(127, 17);
            this.checkBoxClearBeforeRun.TabIndex = 27;
            this.checkBoxClearBeforeRun.Text = "Clear log on each run";
            this.checkBoxClearBeforeRun.UseVisualStyleBackColor = true;
            // 
            // panel3
            // 
            this.panel3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.panel3.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("panel3.BackgroundImage")));
            this.panel3.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.panel3.Location = new System.Drawing.Point(736, 7);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(78, 55);
            this.panel3.TabIndex = 8;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Arial", 22F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label4.ForeColor = System.Drawing.Color.Firebrick;
            this.label4.Location = new System.Drawing.Point(12, 22);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(399, 35);
            this.label4.TabIndex = 9;
            this.label4.Text = "TalsaVel Translator - RML4";
            // 
            // groupBox3
            // 
            this.groupBox3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox3.Location = new System.Drawing.Point(17, 63);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(805, 10);
            this.groupBox3.TabIndex = 10;
            this.groupBox3.TabStop = false;
            // 
            // lauchCIBCheckBox
            // 
            this.lauchCIBCheckBox.AutoSize = true;
            this.lauchCIBCheckBox.Location = new System.Drawing.Point(177, 367);
            this.lauchCIBCheckBox.Name = "lauchCIBCheckBox";
            this.lauchCIBCheckBox.Size = new System.Drawing.Size(128, 17);
            this.lauchCIBCheckBox.TabIndex = 30;
            this.lauchCIBCheckBox.Text = "Launch Report Batch";
            this.lauchCIBCheckBox.UseVisualStyleBackColor = true;
            this.lauchCIBCheckBox.CheckedChanged += new System.EventHandler(this.lauchCIBCheckBox_CheckedChanged);
            // 
            // cibDatePicker
            // 
            this.cibDatePicker.CustomFormat = "YYYYMMDD";
            this.cibDatePicker.Location = new System.Drawing.Point(409, 365);
            this.cibDatePicker.Name = "cibDatePicker";
            this.cibDatePicker.Size = new System.Drawing.Size(200, 20);
            this.cibDatePicker.TabIndex = 31;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(307, 368);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(96, 13);
            this.label9.TabIndex = 22;
            this.label9.Text = "Report Batch Date";
            // 
            // checkBoxUseConstrainedHoldings
            // 
            this.checkBoxUseConstrainedHoldings.AutoSize = true;
            this.checkBoxUseConstrainedHoldings.Checked = true;
            this.checkBoxUseConstrainedHoldings.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxUseConstrainedHoldings.Location = new System.Drawing.Point(310, 339);
            this.checkBoxUseConstrainedHoldings.Name = "checkBoxUseConstrainedHoldings";
            this.checkBoxUseConstrainedHoldings.Size = new System.Drawing.Size(126, 17);
            this.checkBoxUseConstrainedHoldings.TabIndex = 28;
            this.checkBoxUseConstrainedHoldings.Text = "Constrained Holdings";
            this.checkBoxUseConstrainedHoldings.UseVisualStyleBackColor = true;
            // 
            // RSRGeneratorMainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(834, 576);
            this.Controls.Add(this.checkBoxUseConstrainedHoldings);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.cibDatePicker);
            this.Controls.Add(this.lauchCIBCheckBox);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.checkBoxClearBeforeRun);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.buttonRun);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.btnCopyToClipboard);
            this.Controls.Add(this.richLogStrings);
            this.MinimumSize = new System.Drawing.Size(850, 600);
            this.Name = "RSRGeneratorMainForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "TalsaVel Translator";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProviderCommandLine)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.RichTextBox richLogStrings;
        private System.Windows.Forms.Button btnCopyToClipboard;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.TextBox textBoxConfigFileName;
        private System.Windows.Forms.Button buttonBrowseConfigFile;
        private System.Windows.Forms.Button buttonRun;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TextBox textBoxHoldingsData;
        private System.Windows.Forms.Label mapFileLabel;
        private System.Windows.Forms.Label securitiesDataLabel;
        private System.Windows.Forms.ComboBox comboBoxHoldingsConnectionType;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Button buttonBrowseHoldingsCSVFile;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.TextBox textBoxResultsFileName;
        private System.Windows.Forms.TextBox textBoxMissingRecordsFile;
        private System.Windows.Forms.Button buttonBrowseResultsFile;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Button buttonBrowseMissingRecordsFile;
        private System.Windows.Forms.Button buttonBrowseOverlappedRecordsFile;
        private System.Windows.Forms.TextBox textBoxOverlappedRecordsFile;
        private System.Windows.Forms.ErrorProvider errorProviderCommandLine;
        private System.Windows.Forms.CheckBox checkBoxClearBeforeRun;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ComboBox comboBxOutputFormat;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.CheckBox lauchCIBCheckBox;
        private System.Windows.Forms.TextBox textBoxSecuritiesData;
        private System.Windows.Forms.Label holdingsDataLabel;
        private System.Windows.Forms.Button buttonBrowseSecuritiesCSVFile;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.DateTimePicker cibDatePicker;
        private System.Windows.Forms.ComboBox comboBoxSecuritiesConnectionType;
        private System.Windows.Forms.CheckBox checkBoxUseConstrainedHoldings;
    }
}
