/*
 * Holds one source as a type choice and a text box, and builds a fresh ConnectionParams from them
 * each time it is read. The combo box lists every DBConnectionType by its display name. Its change
 * handler checks OLEDB against FeatureValidator; on refusal it puts back shownConnectionType, and
 * otherwise it records the new type and enables Browse only for CSV. ValidateSource reads that
 * same ConnectionParams and passes it to the validator chosen for its type.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SOLRETOR.Common.Helpers.ConnectionStringValidators;
using SOLRETOR.Data;
using SOLRETOR.Data.Enums;
using SOLRETOR.FeatureManager;

namespace SOLRETOR.Presentation.SynoLin.Controls.DataSource
{
    /// <summary>
    /// One layer's source as the new-project, change-source and loader dialogs let the user pick
    /// it: CSV (a file, with Browse) or OLEDB (a connection string). OLEDB is offered only where the
    /// licence tier allows it; a relative CSV path is read against ReferencePath.
    /// </summary>
    public class DataSourceControl : UserControl
    {
        private Label captionLabel;
        private ComboBox typeComboBox;
        private TextBox connectionTextBox;
        private Button browseButton;

        /// <summary>
        /// The connection type shown before a change that the licence refused.
        /// </summary>
        private DBConnectionType shownConnectionType = DBConnectionType.CSV;

        public DataSourceControl()
        {
            InitializeComponent();

            foreach (DBConnectionType type in Enum.GetValues(typeof(DBConnectionType)))
            {
                this.typeComboBox.Items.Add(ConnectionParams.GetConnectionTypeName(type));
            }
            // Selecting the first entry before the handler is attached means this initial
            // selection runs no licence check and leaves Browse enabled.
            this.typeComboBox.SelectedIndex = 0;
            this.typeComboBox.SelectedIndexChanged += typeComboBox_SelectedIndexChanged;
        }

        public string Caption
        {
            get { return this.captionLabel.Text; }
            set { this.captionLabel.Text = value; }
        }

        /// <summary>
        /// The folder a relative CSV path is read against (the project's folder).
        /// </summary>
        public string ReferencePath { get; set; }

        /// <summary>
        /// Decides whether OLEDB may be chosen; without one any type may.
        /// </summary>
        public FeatureValidator FeatureValidator { get; set; }

        /// <summary>
        /// False keeps the connection type as it was given.
        /// </summary>
        public bool AllowTypeChange
        {
            get { return this.typeComboBox.Enabled; }
            set { this.typeComboBox.Enabled = value; }
        }

        public ConnectionParams ConnectionParams
        {
            // The text is trimmed, and each read makes a new object, so changing the returned
            // value does not change the control.
            get { return new ConnectionParams(this.connectionTextBox.Text.Trim(), GetSelectedConnectionType()); }
            set
            {
                // Recorded before selecting, because the selection raises the change handler,
                // which may fall back to this type.
                this.shownConnectionType = value.ConnectionType;
                this.typeComboBox.SelectedItem = ConnectionParams.GetConnectionTypeName(value.ConnectionType);
                this.connectionTextBox.Text = value.ConnectionString;
            }
        }

        /// <summary>
        /// Checks the source as the loader will: the CSV file exists and reads, or the OLEDB
        /// connection opens.
        /// </summary>
        public ConnectionStringValidationResult ValidateSource()
        {
            // Read once, so the type and the string validated come from the same moment; a null
            // ReferencePath becomes an empty string.
            ConnectionParams connectionParams = this.ConnectionParams;
            return ConnectionStringValidatorsFactory.GetValidatorByDBConnectionType(connectionParams.ConnectionType)
                .Validate(connectionParams.ConnectionString, this.ReferencePath ?? string.Empty);
        }

        private DBConnectionType GetSelectedConnectionType()
        {
            // The combo box holds display names, so the name is mapped back to its enum value
            // here.
            return ConnectionParams.GetConnectionType((string)this.typeComboBox.SelectedItem);
        }

        private void typeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            DBConnectionType selectedType = GetSelectedConnectionType();
            // With no FeatureValidator set, OLEDB passes without a check.
            if (selectedType == DBConnectionType.OLEDB && this.FeatureValidator != null)
            {
                Response response = this.FeatureValidator.IsFeatureAvailable(FeatureType.OleDbConnetion);
                if (!response.IsAllowed)
                {
                    MessageBox.Show(response.Message, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    // Putting back the old name raises this handler again, this time with the old
                    // type, which then sets Browse for it.
                    this.typeComboBox.SelectedItem = ConnectionParams.GetConnectionTypeName(this.shownConnectionType);
                    return;
                }
            }

            this.shownConnectionType = selectedType;
            // OLEDB takes a connection string, so a file picker only makes sense for CSV.
            this.browseButton.Enabled = selectedType == DBConnectionType.CSV;
        }

        private void browseButton_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = "CSV Files|*.csv;*.txt|All Files|*.*";
                // The dialog opens on the current text; the chosen file is written back as the
                // path the dialog returns.
                dialog.FileName = this.connectionTextBox.Text;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    this.connectionTextBox.Text = dialog.FileName;
                }
            }
        }

        private void InitializeComponent()
        {
            this.captionLabel = new Label();
            this.typeComboBox = new ComboBox();
            this.connectionTextBox = new TextBox();
            this.browseButton = new Button();
            this.SuspendLayout();
            // 
            // captionLabel
            // 
            this.captionLabel.Location = new Point(0, 6);
            this.captionLabel.Name = "captionLabel";
            this.captionLabel.Size = new Size(90, 20);
            // 
            // typeComboBox
            // 
            this.typeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.typeComboBox.Location = new Point(92, 3);
            this.typeComboBox.Name = "typeComboBox";
            this.typeComboBox.Size = new Size(70, 21);
            // 
            // connectionTextBox
            // 
            this.connectionTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.connectionTextBox.Location = new Point(168, 3);
            this.connectionTextBox.Name = "connectionTextBox";
            this.connectionTextBox.Size = new Size(300, 20);
            // 
            // browseButton
            // 
            this.browseButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.browseButton.Location = new Point(474, 2);
            this.browseButton.Name = "browseButton";
            this.browseButton.Size = new Size(75, 23);
            this.browseButton.Text = "Browse...";
            this.browseButton.UseVisualStyleBackColor = true;
            this.browseButton.Click += new EventHandler(this.browseButton_Click);
            // 
            // DataSourceControl
            // 
            this.Controls.Add(this.captionLabel);
            this.Controls.Add(this.typeComboBox);
            this.Controls.Add(this.connectionTextBox);
            this.Controls.Add(this.browseButton);
            this.Name = "DataSourceControl";
            this.Size = new Size(552, 28);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
