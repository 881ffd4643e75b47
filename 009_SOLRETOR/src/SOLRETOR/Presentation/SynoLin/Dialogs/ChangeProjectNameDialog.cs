/*
 * Prefilled text box for renaming the project. OK and Cancel close through their DialogResult
 * values, and NewProjectName returns the text untrimmed and unchecked, so an empty or unchanged
 * name comes back exactly as typed.
 */
using System.Drawing;
using System.Windows.Forms;

namespace SOLRETOR.Presentation.SynoLin.Dialogs
{
    /// <summary>
    /// A new name for the project (SynoLinMainForm.RenameProject, which no menu calls).
    /// </summary>
    public class ChangeProjectNameDialog : Form
    {
        private Label nameLabel;
        private TextBox nameTextBox;
        private Button okButton;
        private Button cancelButton;

        public ChangeProjectNameDialog(string projectName)
        {
            InitializeComponent();

            this.nameTextBox.Text = projectName;
        }

        /// <summary>
        /// The name typed.
        /// </summary>
        public string NewProjectName
        {
            get { return this.nameTextBox.Text; }
        }

        private void InitializeComponent()
        {
            this.nameLabel = new Label();
            this.nameTextBox = new TextBox();
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.SuspendLayout();
            // 
            // nameLabel
            // 
            this.nameLabel.AutoSize = true;
            this.nameLabel.Location = new Point(12, 15);
            this.nameLabel.Name = "nameLabel";
            this.nameLabel.Text = "Project name:";
            // 
            // nameTextBox
            // 
            this.nameTextBox.Location = new Point(100, 12);
            this.nameTextBox.Name = "nameTextBox";
            this.nameTextBox.Size = new Size(252, 20);
            // 
            // okButton
            // 
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Location = new Point(196, 44);
            this.okButton.Name = "okButton";
            this.okButton.Size = new Size(75, 23);
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new Point(277, 44);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(75, 23);
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // ChangeProjectNameDialog
            // 
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new Size(364, 79);
            this.Controls.Add(this.nameLabel);
            this.Controls.Add(this.nameTextBox);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ChangeProjectNameDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Change Project Name";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
