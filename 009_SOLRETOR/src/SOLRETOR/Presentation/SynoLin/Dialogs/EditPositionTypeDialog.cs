using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SOLRETOR.Data;

namespace SOLRETOR.Presentation.SynoLin.Dialogs
{
    /// <summary>
    /// Add or edit a mapping rule: its model type (one of the layer's schema positions, chosen only
    /// when the rule is new) and its name, and whether it is processed as unique holdings ("U").
    /// </summary>
    public class EditPositionTypeDialog : Form
    {
        private readonly List<RMLSchemaNameMappingItem> models;
        private Label modelLabel;
        private ComboBox modelComboBox;
        private Label nameLabel;
        private TextBox nameTextBox;
        private CheckBox uniqCheckBox;
        private Button okButton;
        private Button cancelButton;

        /// <param name="schemaConfiguration">The layer's schema configuration, which lists the models.</param>
        /// <param name="title">The window's title.</param>
        /// <param name="ruleName">The rule's name now (empty for a new rule).</param>
        /// <param name="modelTypeName">The rule's model as displayed (empty for a new rule).</param>
        /// <param name="isNew">True lets the model be chosen; an existing rule keeps its model.</param>
        /// <param name="uniq">Whether the rule is processed as unique holdings now.</param>
        /// <param name="uniqAllowed">False when the licence tier does not allow unique holdings.</param>
        /// <param name="excludedModels">Models (by name or displayed name) not offered for new rules.</param>
        public EditPositionTypeDialog(RMLSchemaConfiguration schemaConfiguration, string title, string ruleName, string modelTypeName, bool isNew, bool uniq, bool uniqAllowed, List<string> excludedModels)
        {
            InitializeComponent();

            this.Text = title;
            this.models = schemaConfiguration.GetAvailablePositionsAlphabetically()
                .Where(item => !isNew || excludedModels == null || !(excludedModels.Contains(item.PositionName) || excludedModels.Contains(item.DisplayedPositionName)))
                .ToList();
            foreach (RMLSchemaNameMappingItem model in this.models)
            {
                this.modelComboBox.Items.Add(model.DisplayedPositionName);
            }

            int selectedIndex = this.models.FindIndex(item => item.DisplayedPositionName == modelTypeName);
            this.modelComboBox.SelectedIndex = selectedIndex >= 0 ? selectedIndex : (this.models.Count > 0 ? 0 : -1);
            this.modelComboBox.Enabled = isNew;
            this.nameTextBox.Text = ruleName;
            this.uniqCheckBox.Checked = uniq;
            this.uniqCheckBox.Enabled = uniqAllowed;
        }

        /// <summary>
        /// The chosen model.
        /// </summary>
        public PositionType PositionType
        {
            get { return PostionTypeProxy.Instance.GetPostionTypeByID(this.models[this.modelComboBox.SelectedIndex].TypeID); }
        }

        /// <summary>
        /// The rule's name.
        /// </summary>
        public string PositionDescription
        {
            get { return this.nameTextBox.Text.Trim(); }
        }

        public bool UniqCheckBoxChecked
        {
            get { return this.uniqCheckBox.Checked; }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            if (this.modelComboBox.SelectedIndex < 0)
            {
                MessageBox.Show("Choose the model type of the mapping rule.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (this.PositionDescription.Length == 0)
            {
                MessageBox.Show("Enter the name of the mapping rule.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void InitializeComponent()
        {
            this.modelLabel = new Label();
            this.modelComboBox = new ComboBox();
            this.nameLabel = new Label();
            this.nameTextBox = new TextBox();
            this.uniqCheckBox = new CheckBox();
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.SuspendLayout();
            // 
            // modelLabel
            // 
            this.modelLabel.Location = new Point(12, 15);
            this.modelLabel.Name = "modelLabel";
            this.modelLabel.Size = new Size(80, 20);
            this.modelLabel.Text = "Model Type:";
            // 
            // modelComboBox
            // 
            this.modelComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.modelComboBox.Location = new Point(98, 12);
            this.modelComboBox.Name = "modelComboBox";
            this.modelComboBox.Size = new Size(280, 21);
            // 
            // nameLabel
            // 
            this.nameLabel.Location = new Point(12, 45);
            this.nameLabel.Name = "nameLabel";
            this.nameLabel.Size = new Size(80, 20);
            this.nameLabel.Text = "Rule Name:";
            // 
            // nameTextBox
            // 
            this.nameTextBox.Location = new Point(98, 42);
            this.nameTextBox.Name = "nameTextBox";
            this.nameTextBox.Size = new Size(280, 20);
            // 
            // uniqCheckBox
            // 
            this.uniqCheckBox.Location = new Point(98, 70);
            this.uniqCheckBox.Name = "uniqCheckBox";
            this.uniqCheckBox.Size = new Size(280, 20);
            this.uniqCheckBox.Text = "Unique holdings processing (U)";
            // 
            // okButton
            // 
            this.okButton.Location = new Point(222, 102);
            this.okButton.Name = "okButton";
            this.okButton.Size = new Size(75, 23);
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new Point(303, 102);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(75, 23);
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // EditPositionTypeDialog
            // 
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new Size(390, 137);
            this.Controls.Add(this.modelLabel);
            this.Controls.Add(this.modelComboBox);
            this.Controls.Add(this.nameLabel);
            this.Controls.Add(this.nameTextBox);
            this.Controls.Add(this.uniqCheckBox);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EditPositionTypeDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
