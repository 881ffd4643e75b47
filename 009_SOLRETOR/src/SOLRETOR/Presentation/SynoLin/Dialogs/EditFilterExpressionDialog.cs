/*
 * Fills the name box and an AND/OR list from the constructor's arguments, and shows the rule
 * controls only when asked. OK closes the dialog only when the trimmed name is not empty; the
 * caller then reads RuleName and RuleType.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SOLRETOR.Presentation.SynoLin.Dialogs
{
    /// <summary>
    /// Add or edit a filter expression: its name and the rule (AND/OR) that joins it to the
    /// expressions before it on its level. The rule is hidden for the first expression under a
    /// parent, whose rule the tree does not show.
    /// </summary>
    public class EditFilterExpressionDialog : Form
    {
        /// <summary>
        /// AND must stay first: index 0 is the fallback when the given rule type is not in the
        /// list.
        /// </summary>
        private static readonly string[] RULE_TYPES = { "AND", "OR" };

        private Label nameLabel;
        private TextBox nameTextBox;
        private Label ruleTypeLabel;
        private ComboBox ruleTypeComboBox;
        private Button okButton;
        private Button cancelButton;

        public EditFilterExpressionDialog(string ruleName, string ruleType, string title, bool ruleTypeVisible)
        {
            InitializeComponent();

            this.Text = title;
            this.nameTextBox.Text = ruleName;
            this.ruleTypeComboBox.Items.AddRange(RULE_TYPES);
            // An unknown or empty rule type starts as AND, the state's default rule type.
            this.ruleTypeComboBox.SelectedIndex = Math.Max(0, Array.IndexOf(RULE_TYPES, ruleType));
            this.ruleTypeLabel.Visible = ruleTypeVisible;
            this.ruleTypeComboBox.Visible = ruleTypeVisible;
        }

        public string RuleName
        {
            // Trimmed, so a name of spaces only counts as empty and is refused by OK.
            get { return this.nameTextBox.Text.Trim(); }
        }

        /// <summary>
        /// "AND" or "OR".
        /// </summary>
        public string RuleType
        {
            // Never null after construction, because an index of at least 0 is always selected; a
            // hidden combo still reports its value, AND for a new first expression.
            get { return (string)this.ruleTypeComboBox.SelectedItem; }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // Only the name is checked; the rule type cannot be invalid.
            if (this.RuleName.Length == 0)
            {
                MessageBox.Show("Enter the name of the filter expression.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void InitializeComponent()
        {
            this.nameLabel = new Label();
            this.nameTextBox = new TextBox();
            this.ruleTypeLabel = new Label();
            this.ruleTypeComboBox = new ComboBox();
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
            this.nameTextBox.Size = new Size(220, 20);
            // 
            // ruleTypeLabel
            // 
            this.ruleTypeLabel.Location = new Point(12, 45);
            this.ruleTypeLabel.Name = "ruleTypeLabel";
            this.ruleTypeLabel.Size = new Size(70, 20);
            this.ruleTypeLabel.Text = "Rule type:";
            // 
            // ruleTypeComboBox
            // 
            this.ruleTypeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.ruleTypeComboBox.Location = new Point(88, 42);
            this.ruleTypeComboBox.Name = "ruleTypeComboBox";
            this.ruleTypeComboBox.Size = new Size(80, 21);
            // 
            // okButton
            // 
            this.okButton.Location = new Point(152, 76);
            this.okButton.Name = "okButton";
            this.okButton.Size = new Size(75, 23);
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new Point(233, 76);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(75, 23);
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // EditFilterExpressionDialog
            // 
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new Size(320, 111);
            this.Controls.Add(this.nameLabel);
            this.Controls.Add(this.nameTextBox);
            this.Controls.Add(this.ruleTypeLabel);
            this.Controls.Add(this.ruleTypeComboBox);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EditFilterExpressionDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
