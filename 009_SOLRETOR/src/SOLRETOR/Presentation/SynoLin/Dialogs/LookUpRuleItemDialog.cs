/*
 * Edits one look-up rule in a modal form. The constructor fills the source-type list from the
 * DBConnectionType names and the source-field list from the state layer's input dataset columns.
 * For an existing rule it then loads the rule's values and reads the look-up source's columns, so
 * the key and value lists are offered. ReadSourceColumns runs again whenever the source box loses
 * focus or a file is browsed. The LookUpRule property builds a new rule from the controls on each
 * read, and OK closes with OK only when every checked part is filled.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SOLRETOR.Business.StateLayers;
using SOLRETOR.Common.DataReader;
using SOLRETOR.Common.Helpers;
using SOLRETOR.Data;
using SOLRETOR.Data.Enums;
using static SOLRETOR.Data.RSTranslatorControllerStateDO;

namespace SOLRETOR.Presentation.SynoLin.Dialogs
{
    /// <summary>
    /// Add or edit a look-up rule: the new field it adds, the source field whose value is looked
    /// up, and the look-up source (CSV file or OLE DB connection) with its key and value columns.
    /// The key and value lists are read from the look-up source; they can also be typed.
    /// </summary>
    public class LookUpRuleItemDialog : Form
    {
        private Label nameLabel;
        private TextBox nameTextBox;
        private Label bindingColumnLabel;
        private ComboBox bindingColumnComboBox;
        private Label sourceTypeLabel;
        private ComboBox sourceTypeComboBox;
        private Label sourceLabel;
        private TextBox sourceTextBox;
        private Button browseButton;
        private Label keyLabel;
        private ComboBox keyComboBox;
        private Label valueLabel;
        private ComboBox valueComboBox;
        private Label sourceColumnsLabel;
        private Button okButton;
        private Button cancelButton;

        /// <summary>
        /// Kept for ReadSourceColumns, which needs the controller state's reference path to resolve
        /// a relative look-up source.
        /// </summary>
        private StateLayer stateLayer;

        public LookUpRuleItemDialog(StateLayer stateLayer, LookUpRule lookUpRule)
        {
            InitializeComponent();

            this.stateLayer = stateLayer;
            // The enum names are the list items, so SelectedItem is a string or null; LookUpRule
            // casts it to string.
            this.sourceTypeComboBox.Items.AddRange(Enum.GetNames(typeof(DBConnectionType)));
            // The list is a drop-down list, so only the input dataset's column names can be
            // chosen.
            this.bindingColumnComboBox.Items.AddRange(stateLayer.GetInputDatasetColumns().Select(column => (object)column.ColumnName).ToArray());

            this.Text = lookUpRule == null ? "Add Look-Up Rule" : "Edit Look-Up Rule";
            if (lookUpRule == null)
            {
                // A new rule starts on CSV. No columns are read yet, because the source is still
                // empty.
                this.sourceTypeComboBox.SelectedItem = DBConnectionType.CSV.ToString();
                return;
            }

            this.nameTextBox.Text = lookUpRule.ColumnNameToAdd;
            // A binding column that is not in the dataset is not in the list, so nothing is
            // selected and OK refuses until one is picked.
            this.bindingColumnComboBox.SelectedItem = lookUpRule.DataSourceBindingColumnName;
            // The stored type is matched ignoring case, so "csv" selects "CSV". With no match
            // nothing is selected, and LookUpRule returns a null SourceType.
            this.sourceTypeComboBox.SelectedItem = sourceTypeComboBox.Items.Cast<string>().FirstOrDefault(name => string.Equals(name, lookUpRule.SourceType, StringComparison.OrdinalIgnoreCase));
            this.sourceTextBox.Text = lookUpRule.LookUpSource;
            // Columns are read before the key and value are set. Text is assigned directly, so a
            // key or value the source does not list still shows.
            ReadSourceColumns();
            this.keyComboBox.Text = lookUpRule.LookUpKey;
            this.valueComboBox.Text = lookUpRule.LookUpValue;
        }

        /// <summary>
        /// The rule as entered.
        /// </summary>
        public LookUpRule LookUpRule
        {
            get
            {
                // Builds a new object on each read, from the trimmed texts and the two
                // SelectedItem values, which may be null.
                return new LookUpRule
                {
                    ColumnNameToAdd = this.nameTextBox.Text.Trim(),
                    DataSourceBindingColumnName = (string)this.bindingColumnComboBox.SelectedItem,
                    SourceType = (string)this.sourceTypeComboBox.SelectedItem,
                    LookUpSource = this.sourceTextBox.Text.Trim(),
                    LookUpKey = this.keyComboBox.Text.Trim(),
                    LookUpValue = this.valueComboBox.Text.Trim()
                };
            }
        }

        /// <summary>
        /// Fills the key and value lists with the columns of the look-up source; a source that
        /// cannot be read leaves them empty and says why.
        /// </summary>
        private void ReadSourceColumns()
        {
            // Clears the old lists and message first, so a skipped or failed read never leaves the
            // columns of an earlier source.
            this.keyComboBox.Items.Clear();
            this.valueComboBox.Items.Clear();
            this.sourceColumnsLabel.Text = string.Empty;
            // With no source text or no type there is nothing to open; the lists stay empty and no
            // message is shown.
            if (this.sourceTextBox.Text.Trim().Length == 0 || this.sourceTypeComboBox.SelectedItem == null)
                return;

            try
            {
                // A relative source is made absolute against the reference path before it is
                // opened.
                string source = RelativePathHelper.RelativeToAbsolute(this.sourceTextBox.Text.Trim(), this.stateLayer.ControllerState.GetReferencePath());
                using (DataReader dataReader = new DataReader())
                {
                    dataReader.Init(new ConnectionParams(source, ConnectionParams.GetConnectionType((string)this.sourceTypeComboBox.SelectedItem)));
                    // Only the result's column names are used; no rows are read here.
                    using (IDataReader reader = dataReader.ExecuteReader(string.Empty, " * "))
                    {
                        object[] columnNames = Enumerable.Range(0, reader.FieldCount).Select(index => (object)reader.GetName(index)).ToArray();
                        this.keyComboBox.Items.AddRange(columnNames);
                        this.valueComboBox.Items.AddRange(columnNames);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure in opening or reading ends here. The lists stay empty and the reason
                // shows in red beneath them.
                this.sourceColumnsLabel.Text = "The columns of the look-up source could not be read: " + ex.Message;
            }
        }

        private void browseButton_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog openFileDialog = new OpenFileDialog())
            {
                openFileDialog.Filter = "CSV Files|*.csv;*.txt|All Files|*.*";
                if (openFileDialog.ShowDialog(this) != DialogResult.OK)
                    return;

                // Browsing always picks a file, so the type switches to CSV before the columns are
                // read.
                this.sourceTypeComboBox.SelectedItem = DBConnectionType.CSV.ToString();
                this.sourceTextBox.Text = openFileDialog.FileName;
                ReadSourceColumns();
            }
        }

        /// <summary>
        /// Typing a source leaves the key and value lists unchanged until focus leaves the box.
        /// </summary>
        private void sourceTextBox_Leave(object sender, EventArgs e)
        {
            ReadSourceColumns();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            LookUpRule rule = this.LookUpRule;
            // Five parts are required. The trimmed texts are checked, so whitespace alone counts
            // as empty.
            if (rule.ColumnNameToAdd.Length == 0 || rule.DataSourceBindingColumnName == null || rule.LookUpSource.Length == 0
                || rule.LookUpKey.Length == 0 || rule.LookUpValue.Length == 0)
            {
                MessageBox.Show("Enter the field name, the source field, the look-up source and its key and value columns.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // The OK button has no DialogResult of its own, so it is set only after the checks
            // pass; Cancel closes through its DialogResult.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void InitializeComponent()
        {
            this.nameLabel = new Label();
            this.nameTextBox = new TextBox();
            this.bindingColumnLabel = new Label();
            this.bindingColumnComboBox = new ComboBox();
            this.sourceTypeLabel = new Label();
            this.sourceTypeComboBox = new ComboBox();
            this.sourceLabel = new Label();
            this.sourceTextBox = new TextBox();
            this.browseButton = new Button();
            this.keyLabel = new Label();
            this.keyComboBox = new ComboBox();
            this.valueLabel = new Label();
            this.valueComboBox = new ComboBox();
            this.sourceColumnsLabel = new Label();
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.SuspendLayout();
            // 
            // nameLabel
            // 
            this.nameLabel.Location = new Point(12, 15);
            this.nameLabel.Name = "nameLabel";
            this.nameLabel.Size = new Size(130, 20);
            this.nameLabel.Text = "Field name:";
            // 
            // nameTextBox
            // 
            this.nameTextBox.Location = new Point(148, 12);
            this.nameTextBox.Name = "nameTextBox";
            this.nameTextBox.Size = new Size(300, 20);
            // 
            // bindingColumnLabel
            // 
            this.bindingColumnLabel.Location = new Point(12, 45);
            this.bindingColumnLabel.Name = "bindingColumnLabel";
            this.bindingColumnLabel.Size = new Size(130, 20);
            this.bindingColumnLabel.Text = "Source field (key):";
            // 
            // bindingColumnComboBox
            // 
            this.bindingColumnComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.bindingColumnComboBox.Location = new Point(148, 42);
            this.bindingColumnComboBox.Name = "bindingColumnComboBox";
            this.bindingColumnComboBox.Size = new Size(300, 21);
            // 
            // sourceTypeLabel
            // 
            this.sourceTypeLabel.Location = new Point(12, 75);
            this.sourceTypeLabel.Name = "sourceTypeLabel";
            this.sourceTypeLabel.Size = new Size(130, 20);
            this.sourceTypeLabel.Text = "Look-up source type:";
            // 
            // sourceTypeComboBox
            // 
            this.sourceTypeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.sourceTypeComboBox.Location = new Point(148, 72);
            this.sourceTypeComboBox.Name = "sourceTypeComboBox";
            this.sourceTypeComboBox.Size = new Size(100, 21);
            // 
            // sourceLabel
            // 
            this.sourceLabel.Location = new Point(12, 105);
            this.sourceLabel.Name = "sourceLabel";
            this.sourceLabel.Size = new Size(130, 20);
            this.sourceLabel.Text = "Look-up source:";
            // 
            // sourceTextBox
            // 
            this.sourceTextBox.Location = new Point(148, 102);
            this.sourceTextBox.Name = "sourceTextBox";
            this.sourceTextBox.Size = new Size(219, 20);
            this.sourceTextBox.Leave += new EventHandler(this.sourceTextBox_Leave);
            // 
            // browseButton
            // 
            this.browseButton.Location = new Point(373, 100);
            this.browseButton.Name = "browseButton";
            this.browseButton.Size = new Size(75, 23);
            this.browseButton.Text = "Browse...";
            this.browseButton.UseVisualStyleBackColor = true;
            this.browseButton.Click += new EventHandler(this.browseButton_Click);
            // 
            // keyLabel
            // 
            this.keyLabel.Location = new Point(12, 135);
            this.keyLabel.Name = "keyLabel";
            this.keyLabel.Size = new Size(130, 20);
            this.keyLabel.Text = "Key column:";
            // 
            // keyComboBox
            // 
            this.keyComboBox.Location = new Point(148, 132);
            this.keyComboBox.Name = "keyComboBox";
            this.keyComboBox.Size = new Size(300, 21);
            // 
            // valueLabel
            // 
            this.valueLabel.Location = new Point(12, 165);
            this.valueLabel.Name = "valueLabel";
            this.valueLabel.Size = new Size(130, 20);
            this.valueLabel.Text = "Value column:";
            // 
            // valueComboBox
            // 
            this.valueComboBox.Location = new Point(148, 162);
            this.valueComboBox.Name = "valueComboBox";
            this.valueComboBox.Size = new Size(300, 21);
            // 
            // sourceColumnsLabel
            // 
            this.sourceColumnsLabel.ForeColor = Color.DarkRed;
            this.sourceColumnsLabel.Location = new Point(12, 190);
            this.sourceColumnsLabel.Name = "sourceColumnsLabel";
            this.sourceColumnsLabel.Size = new Size(436, 30);
            // 
            // okButton
            // 
            this.okButton.Location = new Point(292, 226);
            this.okButton.Name = "okButton";
            this.okButton.Size = new Size(75, 23);
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new Point(373, 226);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(75, 23);
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // LookUpRuleItemDialog
            // 
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new Size(460, 261);
            this.Controls.Add(this.nameLabel);
            this.Controls.Add(this.nameTextBox);
            this.Controls.Add(this.bindingColumnLabel);
            this.Controls.Add(this.bindingColumnComboBox);
            this.Controls.Add(this.sourceTypeLabel);
            this.Controls.Add(this.sourceTypeComboBox);
            this.Controls.Add(this.sourceLabel);
            this.Controls.Add(this.sourceTextBox);
            this.Controls.Add(this.browseButton);
            this.Controls.Add(this.keyLabel);
            this.Controls.Add(this.keyComboBox);
            this.Controls.Add(this.valueLabel);
            this.Controls.Add(this.valueComboBox);
            this.Controls.Add(this.sourceColumnsLabel);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LookUpRuleItemDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
