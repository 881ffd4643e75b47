/*
 * Read-only report. The constructor adds one grid row per discrepancy, in list order: the field
 * name, its type in the imported rule and its type in this project. The single OK button is both
 * the accept and the cancel button, so Enter and Escape each press OK.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SOLRETOR.Presentation.SynoLin.Helpers.CopyPasteHelpers;

namespace SOLRETOR.Presentation.SynoLin.Dialogs
{
    /// <summary>
    /// Lists the source fields an imported mapping rule uses whose type in the rule's file differs
    /// from their type in this project's data source.
    /// </summary>
    public class ColumnTypeDiscrepanciesDialog : Form
    {
        private Label messageLabel;
        private DataGridView discrepanciesDataGrid;
        private DataGridViewTextBoxColumn ColumnNameColumn;
        private DataGridViewTextBoxColumn SrcTypeColumn;
        private DataGridViewTextBoxColumn DstTypeColumn;
        private Button okButton;

        public ColumnTypeDiscrepanciesDialog(List<ColumnTypeDiscrepancyItem> discrepancies)
        {
            InitializeComponent();

            foreach (ColumnTypeDiscrepancyItem discrepancy in discrepancies)
            {
                // The three values fill the grid's columns in the order those columns were added
                // to it.
                this.discrepanciesDataGrid.Rows.Add(discrepancy.ColumnName, discrepancy.SrcTypeName, discrepancy.DstTypeName);
            }
        }

        private void InitializeComponent()
        {
            this.messageLabel = new Label();
            this.discrepanciesDataGrid = new DataGridView();
            this.ColumnNameColumn = new DataGridViewTextBoxColumn();
            this.SrcTypeColumn = new DataGridViewTextBoxColumn();
            this.DstTypeColumn = new DataGridViewTextBoxColumn();
            this.okButton = new Button();
            ((System.ComponentModel.ISupportInitialize)(this.discrepanciesDataGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // messageLabel
            // 
            this.messageLabel.Location = new Point(12, 9);
            this.messageLabel.Name = "messageLabel";
            this.messageLabel.Size = new Size(460, 32);
            this.messageLabel.Text = "The mapping rule was imported. These source fields have another type in the imported rule than in this project's data source:";
            // 
            // discrepanciesDataGrid
            // 
            this.discrepanciesDataGrid.AllowUserToAddRows = false;
            this.discrepanciesDataGrid.AllowUserToDeleteRows = false;
            this.discrepanciesDataGrid.AllowUserToResizeRows = false;
            this.discrepanciesDataGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.discrepanciesDataGrid.BackgroundColor = SystemColors.ButtonFace;
            this.discrepanciesDataGrid.Columns.AddRange(new DataGridViewColumn[] {
            this.ColumnNameColumn,
            this.SrcTypeColumn,
            this.DstTypeColumn});
            this.discrepanciesDataGrid.Location = new Point(12, 44);
            this.discrepanciesDataGrid.Name = "discrepanciesDataGrid";
            this.discrepanciesDataGrid.ReadOnly = true;
            this.discrepanciesDataGrid.RowHeadersVisible = false;
            this.discrepanciesDataGrid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.discrepanciesDataGrid.Size = new Size(460, 200);
            // 
            // ColumnNameColumn
            // 
            this.ColumnNameColumn.HeaderText = "Source Field";
            this.ColumnNameColumn.Name = "ColumnNameColumn";
            // 
            // SrcTypeColumn
            // 
            this.SrcTypeColumn.HeaderText = "Type in Imported Rule";
            this.SrcTypeColumn.Name = "SrcTypeColumn";
            // 
            // DstTypeColumn
            // 
            this.DstTypeColumn.HeaderText = "Type in This Project";
            this.DstTypeColumn.Name = "DstTypeColumn";
            // 
            // okButton
            // 
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Location = new Point(397, 254);
            this.okButton.Name = "okButton";
            this.okButton.Size = new Size(75, 23);
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // ColumnTypeDiscrepanciesDialog
            // 
            this.AcceptButton = this.okButton;
            this.CancelButton = this.okButton;
            this.ClientSize = new Size(484, 289);
            this.Controls.Add(this.messageLabel);
            this.Controls.Add(this.discrepanciesDataGrid);
            this.Controls.Add(this.okButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ColumnTypeDiscrepanciesDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Column Type Discrepancies";
            ((System.ComponentModel.ISupportInitialize)(this.discrepanciesDataGrid)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
