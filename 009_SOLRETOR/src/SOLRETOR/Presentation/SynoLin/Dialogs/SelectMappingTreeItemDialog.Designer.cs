namespace SOLRETOR.Presentation.SynoLin.Dialogs
{
    partial class SelectMappingTreeItemDialog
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
            this.treeMappingItemSourceColumnData = new System.Windows.Forms.RadioButton();
            this.comboTreeMappingItemSource = new System.Windows.Forms.ComboBox();
            this.sourceTreeMappingItemConstant = new System.Windows.Forms.RadioButton();
            this.textConstant = new System.Windows.Forms.TextBox();
            this.sourceTreeMappingItemExpression = new System.Windows.Forms.RadioButton();
            this.textExpression = new System.Windows.Forms.TextBox();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.comboLookUpRule = new System.Windows.Forms.ComboBox();
            this.lookUpRulesRBtn = new System.Windows.Forms.RadioButton();
            this.calculatedFieldsRBtn = new System.Windows.Forms.RadioButton();
            this.comboCalcExpressions = new System.Windows.Forms.ComboBox();
            this.emptyTextBox = new System.Windows.Forms.TextBox();
            this.sourceTreeMappingItemEmptyField = new System.Windows.Forms.RadioButton();
            this.sourceFieldNameGroupBox = new System.Windows.Forms.GroupBox();
            this.searchControl = new SOLRETOR.Presentation.SynoLin.Controls.SearchControl.SearchControl();
            this.sourceFieldsDataGrid = new System.Windows.Forms.DataGridView();
            this.IDColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.VisibleIDColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.SourceFieldNameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.TreeCountColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.FilterCountColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.label1 = new System.Windows.Forms.Label();
            this.sourceColumnsBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.calculatedFieldsBindSource = new System.Windows.Forms.BindingSource(this.components);
            this.lookUpRulesBindSource = new System.Windows.Forms.BindingSource(this.components);
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.txtXSLTPath = new System.Windows.Forms.TextBox();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.groupBox1.SuspendLayout();
            this.sourceFieldNameGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.sourceFieldsDataGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sourceColumnsBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.calculatedFieldsBindSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lookUpRulesBindSource)).BeginInit();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // treeMappingItemSourceColumnData
            // 
            this.treeMappingItemSourceColumnData.AutoSize = true;
            this.treeMappingItemSourceColumnData.Location = new System.Drawing.Point(9, 19);
            this.treeMappingItemSourceColumnData.Name = "treeMappingItemSourceColumnData";
            this.treeMappingItemSourceColumnData.Size = new System.Drawing.Size(97, 17);
            this.treeMappingItemSourceColumnData.TabIndex = 2;
            this.treeMappingItemSourceColumnData.Text = "A Source Field:";
            this.treeMappingItemSourceColumnData.UseVisualStyleBackColor = true;
            this.treeMappingItemSourceColumnData.CheckedChanged += new System.EventHandler(this.treeMappingItemSourceColumnData_CheckedChanged);
            this.treeMappingItemSourceColumnData.Enter += new System.EventHandler(this.treeMappingItemSourceColumnData_Enter);
            // 
            // comboTreeMappingItemSource
            // 
            this.comboTreeMappingItemSource.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboTreeMappingItemSource.FormattingEnabled = true;
            this.comboTreeMappingItemSource.Location = new System.Drawing.Point(9, 42);
            this.comboTreeMappingItemSource.Name = "comboTreeMappingItemSource";
            this.comboTreeMappingItemSource.Size = new System.Drawing.Size(294, 21);
            this.comboTreeMappingItemSource.TabIndex = 3;
            this.comboTreeMappingItemSource.Enter += new System.EventHandler(this.comboTreeMappingItemSource_Enter);
            // 
            // sourceTreeMappingItemConstant
            // 
            this.sourceTreeMappingItemConstant.AutoSize = true;
            this.sourceTreeMappingItemConstant.Location = new System.Drawing.Point(9, 169);
            this.sourceTreeMappingItemConstant.Name = "sourceTreeMappingItemConstant";
            this.sourceTreeMappingItemConstant.Size = new System.Drawing.Size(79, 17);
            this.sourceTreeMappingItemConstant.TabIndex = 4;
            this.sourceTreeMappingItemConstant.Text = "A constant:";
            this.sourceTreeMappingItemConstant.UseVisualStyleBackColor = true;
            this.sourceTreeMappingItemConstant.CheckedChanged += new System.EventHandler(this.constant_CheckedChanged);
            this.sourceTreeMappingItemConstant.Enter += new System.EventHandler(this.constant_Enter);
            // 
            // textConstant
            // 
            this.textConstant.Location = new System.Drawing.Point(9, 192);
            this.textConstant.Multiline = true;
            this.textConstant.Name = "textConstant";
            this.textConstant.Size = new System.Drawing.Size(294, 73);
            this.textConstant.TabIndex = 5;
            this.textConstant.Enter += new System.EventHandler(this.textConstant_Enter);
            // 
            // sourceTreeMappingItemExpression
            // 
            this.sourceTreeMappingItemExpression.AutoSize = true;
            this.sourceTreeMappingItemExpression.Location = new System.Drawing.Point(9, 271);
            this.sourceTreeMappingItemExpression.Name = "sourceTreeMappingItemExpression";
            this.sourceTreeMappingItemExpression.Size = new System.Drawing.Size(94, 17);
            this.sourceTreeMappingItemExpression.TabIndex = 6;
            this.sourceTreeMappingItemExpression.Text = "An expression:";
            this.sourceTreeMappingItemExpression.UseVisualStyleBackColor = true;
            this.sourceTreeMappingItemExpression.CheckedChanged += new System.EventHandler(this.sourceTreeMappingItemExpression_CheckedChanged);
            this.sourceTreeMappingItemExpression.Enter += new System.EventHandler(this.sourceTreeMappingItemExpression_Enter);
            // 
            // textExpression
            // 
            this.textExpression.Location = new System.Drawing.Point(9, 294);
            this.textExpression.Multiline = true;
            this.textExpression.Name = "textExpression";
            this.textExpression.Size = new System.Drawing.Size(294, 95);
            this.textExpression.TabIndex = 7;
            this.textExpression.Enter += new System.EventHandler(this.textExpression_Enter);
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(9, 421);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 12;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(228, 421);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 13;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.comboLookUpRule);
            this.groupBox1.Controls.Add(this.lookUpRulesRBtn);
            this.groupBox1.Controls.Add(this.calculatedFieldsRBtn);
            this.groupBox1.Controls.Add(this.comboCalcExpressions);
            this.groupBox1.Controls.Add(this.emptyTextBox);
            this.groupBox1.Controls.Add(this.sourceTreeMappingItemEmptyField);
            this.groupBox1.Controls.Add(this.treeMappingItemSourceColumnData);
            this.groupBox1.Controls.Add(this.cancelButton);
            this.groupBox1.Controls.Add(this.comboTreeMappingItemSource);
            this.groupBox1.Controls.Add(this.okButton);
            this.groupBox1.Controls.Add(this.sourceTreeMappingItemConstant);
            this.groupBox1.Controls.Add(this.textExpression);
            this.groupBox1.Controls.Add(this.textConstant);
            this.groupBox1.Controls.Add(this.sourceTreeMappingItemExpression);
            this.groupBox1.Location = new System.Drawing.Point(12, 69);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(309, 455);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Select Mapping Method";
            // 
            // comboLookUpRule
            // 
            this.comboLookUpRule.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboLookUpRule.FormattingEnabled = true;
            this.comboLookUpRule.Location = new System.Drawing.Point(9, 142);
            this.comboLookUpRule.Name = "comboLookUpRule";
            this.comboLookUpRule.Size = new System.Drawing.Size(294, 21);
            this.comboLookUpRule.TabIndex = 17;
            this.comboLookUpRule.Enter += new System.EventHandler(this.comboLookUpRule_Enter);
            // 
            // lookUpRulesRBtn
            // 
            this.lookUpRulesRBtn.AutoSize = true;
            this.lookUpRulesRBtn.Location = new System.Drawing.Point(9, 119);
            this.lookUpRulesRBtn.Name = "lookUpRulesRBtn";
            this.lookUpRulesRBtn.Size = new System.Drawing.Size(101, 17);
            this.lookUpRulesRBtn.TabIndex = 16;
            this.lookUpRulesRBtn.Text = "A LookUp Rule:";
            this.lookUpRulesRBtn.UseVisualStyleBackColor = true;
            this.lookUpRulesRBtn.CheckedChanged += new System.EventHandler(this.lookUpRulesRBtn_CheckedChanged);
            this.lookUpRulesRBtn.Enter += new System.EventHandler(this.lookUpRulesRBtn_Enter);
            // 
            // calculatedFieldsRBtn
            // 
            this.calculatedFieldsRBtn.AutoSize = true;
            this.calculatedFieldsRBtn.Location = new System.Drawing.Point(9, 69);
            this.calculatedFieldsRBtn.Name = "calculatedFieldsRBtn";
            this.calculatedFieldsRBtn.Size = new System.Drawing.Size(113, 17);
            this.calculatedFieldsRBtn.TabIndex = 15;
            this.calculatedFieldsRBtn.Text = "A Calculated Field:";
            this.calculatedFieldsRBtn.UseVisualStyleBackColor = true;
            this.calculatedFieldsRBtn.CheckedChanged += new System.EventHandler(this.calculatedFieldsRBtn_CheckedChanged);
            this.calculatedFieldsRBtn.Enter += new System.EventHandler(this.calculatedFieldsRBtn_Enter);
            // 
            // comboCalcExpressions
            // 
            this.comboCalcExpressions.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboCalcExpressions.FormattingEnabled = true;
            this.comboCalcExpressions.Location = new System.Drawing.Point(9, 92);
            this.comboCalcExpressions.Name = "comboCalcExpressions";
            this.comboCalcExpressions.Size = new System.Drawing.Size(294, 21);
            this.comboCalcExpressions.TabIndex = 14;
            this.comboCalcExpressions.Enter += new System.EventHandler(this.comboCalcExpressions_Enter);
            // 
            // emptyTextBox
            // 
            this.emptyTextBox.Location = new System.Drawing.Point(106, 395);
            this.emptyTextBox.Name = "emptyTextBox";
            this.emptyTextBox.Size = new System.Drawing.Size(197, 20);
            this.emptyTextBox.TabIndex = 9;
            this.emptyTextBox.Visible = false;
            // 
            // sourceTreeMappingItemEmptyField
            // 
            this.sourceTreeMappingItemEmptyField.AutoSize = true;
            this.sourceTreeMappingItemEmptyField.Location = new System.Drawing.Point(6, 395);
            this.sourceTreeMappingItemEmptyField.Name = "sourceTreeMappingItemEmptyField";
            this.sourceTreeMappingItemEmptyField.Size = new System.Drawing.Size(91, 17);
            this.sourceTreeMappingItemEmptyField.TabIndex = 8;
            this.sourceTreeMappingItemEmptyField.TabStop = true;
            this.sourceTreeMappingItemEmptyField.Text = "An empty field";
            this.sourceTreeMappingItemEmptyField.UseVisualStyleBackColor = true;
            this.sourceTreeMappingItemEmptyField.CheckedChanged += new System.EventHandler(this.sourceTreeMappingItemEmptyField_CheckedChanged);
            // 
            // sourceFieldNameGroupBox
            // 
            this.sourceFieldNameGroupBox.Controls.Add(this.searchControl);
            this.sourceFieldNameGroupBox.Controls.Add(this.sourceFieldsDataGrid);
            this.sourceFieldNameGroupBox.Controls.Add(this.label1);
            this.sourceFieldNameGroupBox.Location = new System.Drawing.Point(327, 12);
            this.sourceFieldNameGroupBox.Name = "sourceFieldNameGroupBox";
            this.sourceFieldNameGroupBox.Size = new System.Drawing.Size(355, 512);
            this.sourceFieldNameGroupBox.TabIndex = 10;
            this.sourceFieldNameGroupBox.TabStop = false;
            this.sourceFieldNameGroupBox.Text = "Source Fields";
            // 
            // searchControl
            // 
            this.searchControl.Location = new System.Drawing.Point(12, 474);
            this.searchControl.Name = "searchControl";
            this.searchControl.Size = new System.Drawing.Size(330, 27);
            this.searchControl.TabIndex = 14;
            this.searchControl.SearchContinuePressed += new System.EventHandler(this.searchControl_SearchContinuePressed);
            this.searchControl.SearchTextChanged += new System.EventHandler(this.searchControl_SearchTextChanged);
            this.searchControl.Enter += new System.EventHandler(this.searchControl_Enter);
            this.searchControl.Leave += new System.EventHandler(this.searchControl_Leave);
            // 
            // sourceFieldsDataGrid
            // 
            this.sourceFieldsDataGrid.AllowUserToAddRows = false;
            this.sourceFieldsDataGrid.AllowUserToDeleteRows = false;
            this.sourceFieldsDataGrid.AllowUserToResizeColumns = false;
            this.sourceFieldsDataGrid.AllowUserToResizeRows = false;
            this.sourceFieldsDataGrid.ColumnHeadersHeight = 25;
            this.sourceFieldsDataGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.sourceFieldsDataGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.IDColumn,
            this.VisibleIDColumn,
            this.SourceFieldNameColumn,
            this.TreeCountColumn,
            this.FilterCountColumn});
            this.sourceFieldsDataGrid.Location = new System.Drawing.Point(12, 40);
            this.sourceFieldsDataGrid.MultiSelect = false;
            this.sourceFieldsDataGrid.Name = "sourceFieldsDataGrid";
            this.sourceFieldsDataGrid.ReadOnly = true;
            this.sourceFieldsDataGrid.RowHeadersVisible = false;
            this.sourceFieldsDataGrid.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.sourceFieldsDataGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.sourceFieldsDataGrid.Size = new System.Drawing.Size(329, 429);
            this.sourceFieldsDataGrid.TabIndex = 13;
            this.sourceFieldsDataGrid.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.sourceFieldsDataGrid_CellDoubleClick);
            this.sourceFieldsDataGrid.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.sourceFieldsDataGrid_CellPainting);
            // 
            // IDColumn
            // 
            this.IDColumn.HeaderText = "Hidden ID";
            this.IDColumn.Name = "IDColumn";
            this.IDColumn.ReadOnly = true;
            this.IDColumn.Visible = false;
            this.IDColumn.Width = 21;
            // 
            // VisibleIDColumn
            // 
            this.VisibleIDColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.VisibleIDColumn.HeaderText = "ID";
            this.VisibleIDColumn.Name = "VisibleIDColumn";
            this.VisibleIDColumn.ReadOnly = true;
            this.VisibleIDColumn.Width = 27;
            // 
            // SourceFieldNameColumn
            // 
            this.SourceFieldNameColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.SourceFieldNameColumn.HeaderText = "Field Name";
            this.SourceFieldNameColumn.Name = "SourceFieldNameColumn";
            this.SourceFieldNameColumn.ReadOnly = true;
            // 
            // TreeCountColumn
            // 
            this.TreeCountColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.TreeCountColumn.HeaderText = "TC";
            this.TreeCountColumn.Name = "TreeCountColumn";
            this.TreeCountColumn.ReadOnly = true;
            this.TreeCountColumn.Width = 25;
            // 
            // FilterCountColumn
            // 
            this.FilterCountColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.FilterCountColumn.HeaderText = "FC";
            this.FilterCountColumn.Name = "FilterCountColumn";
            this.FilterCountColumn.ReadOnly = true;
            this.FilterCountColumn.Width = 25;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(7, 19);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(335, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Double-click on the Source Field name to add it to the Mapping Type.";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.txtXSLTPath);
            this.groupBox2.Location = new System.Drawing.Point(12, 12);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(309, 51);
            this.groupBox2.TabIndex = 11;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Tree Item Path";
            // 
            // txtXSLTPath
            // 
            this.txtXSLTPath.Location = new System.Drawing.Point(9, 19);
            this.txtXSLTPath.Name = "txtXSLTPath";
            this.txtXSLTPath.Size = new System.Drawing.Size(294, 20);
            this.txtXSLTPath.TabIndex = 0;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(61, 4);
            // 
            // SelectMappingTreeItemDialog
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(690, 529);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.sourceFieldNameGroupBox);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectMappingTreeItemDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Edit Field Map";
            this.Load += new System.EventHandler(this.SelectMappingTreeItemDialog_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.sourceFieldNameGroupBox.ResumeLayout(false);
            this.sourceFieldNameGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.sourceFieldsDataGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sourceColumnsBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.calculatedFieldsBindSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lookUpRulesBindSource)).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ComboBox comboTreeMappingItemSource;
        private System.Windows.Forms.TextBox textConstant;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.BindingSource sourceColumnsBindingSource;
        private System.Windows.Forms.GroupBox sourceFieldNameGroupBox;
        private System.Windows.Forms.Label label1;
        private SOLRETOR.Presentation.SynoLin.Controls.SearchControl.SearchControl searchControl;
        private System.Windows.Forms.DataGridView sourceFieldsDataGrid;
        private System.Windows.Forms.DataGridViewTextBoxColumn IDColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn VisibleIDColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn SourceFieldNameColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn TreeCountColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn FilterCountColumn;
        private System.Windows.Forms.ComboBox comboCalcExpressions;
        private System.Windows.Forms.BindingSource calculatedFieldsBindSource;
        private System.Windows.Forms.BindingSource lookUpRulesBindSource;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.TextBox txtXSLTPath;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
    }
}
