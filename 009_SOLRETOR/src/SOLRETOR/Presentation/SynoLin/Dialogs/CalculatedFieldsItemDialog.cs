/*
 * Collects a calculated field's name and expression for one layer. The constructor fills the
 * column list from the layer's input dataset columns and picks the title. Double-clicking a column
 * splices it, bracketed, into the expression at the caret. OK closes only when both trimmed values
 * are non-empty, and callers then read the trimmed FieldName and FieldValue.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SOLRETOR.Business.StateLayers;
using static SOLRETOR.Data.RSTranslatorControllerStateDO;

namespace SOLRETOR.Presentation.SynoLin.Dialogs
{
    /// <summary>
    /// Add or edit a calculated field: its name and its expression over the layer's source columns
    /// (double-clicking a column inserts it as [Column] at the cursor).
    /// </summary>
    public class CalculatedFieldsItemDialog : Form
    {
        private Label nameLabel;
        private TextBox nameTextBox;
        private Label valueLabel;
        private TextBox valueTextBox;
        private Label columnsLabel;
        private ListBox columnsListBox;
        private Button okButton;
        private Button cancelButton;

        public CalculatedFieldsItemDialog(StateLayer stateLayer, string fieldName, string fieldValue)
        {
            InitializeComponent();

            // A null or empty name means a new field is being added; any other name means an
            // existing one is being edited.
            this.Text = string.IsNullOrEmpty(fieldName) ? "Add Calculated Field" : "Edit Calculated Field";
            this.nameTextBox.Text = fieldName;
            this.valueTextBox.Text = fieldValue;
            foreach (InputDatasetColumnsRow column in stateLayer.GetInputDatasetColumns())
            {
                this.columnsListBox.Items.Add(column.ColumnName);
            }
        }

        public string FieldName
        {
            get { return this.nameTextBox.Text.Trim(); }
        }

        /// <summary>
        /// The expression, e.g. "[Quantity] * 2".
        /// </summary>
        public string FieldValue
        {
            get { return this.valueTextBox.Text.Trim(); }
        }

        private void columnsListBox_DoubleClick(object sender, EventArgs e)
        {
            if (this.columnsListBox.SelectedItem == null)
            {
                return;
            }

            string column = "[" + this.columnsListBox.SelectedItem + "]";
            int cursor = this.valueTextBox.SelectionStart;
            // Any selected text is kept, not replaced. For example, with the caret at 4 in "a + "
            // and the column Qty, the text becomes "a + [Qty]" and the caret moves to 4 + 5 = 9.
            // Setting Text resets the caret, so the next line puts it back after the inserted
            // name.
            this.valueTextBox.Text = this.valueTextBox.Text.Insert(cursor, column);
            this.valueTextBox.SelectionStart = cursor + column.Length;
            this.valueTextBox.Focus();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // Both values are checked after trimming, so a name or expression made only of spaces
            // counts as empty and keeps the dialog open.
            if (this.FieldName.Length == 0 || this.FieldValue.Length == 0)
            {
                MessageBox.Show("Enter the name and the expression of the calculated field.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void InitializeComponent()
        {
            this.nameLabel = new Label();
            this.nameTextBox = new TextBox();
            this.valueLabel = new Label();
            this.valueTextBox = new TextBox();
            this.columnsLabel = new Label();
            this.columnsListBox = new ListBox();
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.SuspendLayout();
            // 
            // nameLabel
            // 
            this.nameLabel.Location = new Point(12, 15);
            this.nameLabel.Name = "nameLabel";
            this.nameLabel.Size = new Size(70, 20);
            this.nameLabel.Text = "Name:";
            // 
            // nameTextBox
            // 
            this.nameTextBox.Location = new Point(88, 12);
            this.nameTextBox.Name = "nameTextBox";
            this.nameTextBox.Size = new Size(250, 20);
            // 
            // valueLabel
            // 
            this.valueLabel.Location = new Point(12, 45);
            this.valueLabel.Name = "valueLabel";
            this.valueLabel.Size = new Size(70, 20);
            this.valueLabel.Text = "Expression:";
            // 
            // valueTextBox
            // 
            this.valueTextBox.Location = new Point(88, 42);
            this.valueTextBox.Multiline = true;
            this.valueTextBox.Name = "valueTextBox";
            this.valueTextBox.ScrollBars = ScrollBars.Vertical;
            this.valueTextBox.Size = new Size(250, 150);
            // 
            // columnsLabel
            // 
            this.columnsLabel.Location = new Point(350, 15);
            this.columnsLabel.Name = "columnsLabel";
            this.columnsLabel.Size = new Size(160, 20);
            this.columnsLabel.Text = "Source fields:";
            // 
            // columnsListBox
            // 
            this.columnsListBox.Location = new Point(350, 42);
            this.columnsListBox.Name = "columnsListBox";
            this.columnsListBox.Size = new Size(160, 150);
            this.columnsListBox.DoubleClick += new EventHandler(this.columnsListBox_DoubleClick);
            // 
            // okButton
            // 
            this.okButton.Location = new Point(354, 204);
            this.okButton.Name = "okButton";
            this.okButton.Size = new Size(75, 23);
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new Point(435, 204);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(75, 23);
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // CalculatedFieldsItemDialog
            // 
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new Size(522, 239);
            this.Controls.Add(this.nameLabel);
            this.Controls.Add(this.nameTextBox);
            this.Controls.Add(this.valueLabel);
            this.Controls.Add(this.valueTextBox);
            this.Controls.Add(this.columnsLabel);
            this.Controls.Add(this.columnsListBox);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CalculatedFieldsItemDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
