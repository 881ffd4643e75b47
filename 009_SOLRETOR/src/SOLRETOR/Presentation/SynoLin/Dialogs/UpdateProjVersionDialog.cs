/*
 * Collects a description for a new project version, showing the last version and the next number
 * before the user types. The constructor fills both labels once from the state, and the caller
 * reads Description after OK.
 */
using System.Drawing;
using System.Windows.Forms;
using SOLRETOR.Business;

namespace SOLRETOR.Presentation.SynoLin.Dialogs
{
    /// <summary>
    /// File > Update SOLRETOR Project Version: shows the project's last version and the number the
    /// new one gets; OK hands the description typed to ControllerState.UpdateProjectVersion.
    /// </summary>
    public class UpdateProjVersionDialog : Form
    {
        private Label lastVersionLabel;
        private Label newVersionLabel;
        private Label descriptionLabel;
        private TextBox descriptionTextBox;
        private Button okButton;
        private Button cancelButton;

        public UpdateProjVersionDialog(RSTranslatorControllerState state)
        {
            InitializeComponent();

            // The next number is the last one plus one, 1 for the first version, as the header counts.
            ProjectVersionDescriptor lastVersion = state.GetLastProjectVersion();
            this.lastVersionLabel.Text = "Current version: " + (lastVersion == null ? "none" : lastVersion.ToString());
            // Example: if the last version is 3 the label reads "New version: #4", and with no
            // version yet it reads "#1".
            this.newVersionLabel.Text = "New version: #" + (lastVersion == null ? 1 : lastVersion.Version + 1);
        }

        /// <summary>
        /// What the new version changes.
        /// </summary>
        public string Description
        {
            // Returns the text exactly as typed, possibly empty; there is no trimming or check
            // here.
            get { return this.descriptionTextBox.Text; }
        }

        private void InitializeComponent()
        {
            this.lastVersionLabel = new Label();
            this.newVersionLabel = new Label();
            this.descriptionLabel = new Label();
            this.descriptionTextBox = new TextBox();
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.SuspendLayout();
            // 
            // lastVersionLabel
            // 
            this.lastVersionLabel.AutoEllipsis = true;
            this.lastVersionLabel.Location = new Point(12, 12);
            this.lastVersionLabel.Name = "lastVersionLabel";
            this.lastVersionLabel.Size = new Size(416, 18);
            // 
            // newVersionLabel
            // 
            this.newVersionLabel.Location = new Point(12, 34);
            this.newVersionLabel.Name = "newVersionLabel";
            this.newVersionLabel.Size = new Size(416, 18);
            // 
            // descriptionLabel
            // 
            this.descriptionLabel.Location = new Point(12, 60);
            this.descriptionLabel.Name = "descriptionLabel";
            this.descriptionLabel.Size = new Size(416, 18);
            this.descriptionLabel.Text = "Description:";
            // 
            // descriptionTextBox
            // 
            this.descriptionTextBox.Location = new Point(12, 80);
            this.descriptionTextBox.Multiline = true;
            this.descriptionTextBox.Name = "descriptionTextBox";
            this.descriptionTextBox.ScrollBars = ScrollBars.Vertical;
            this.descriptionTextBox.Size = new Size(416, 80);
            // 
            // okButton
            // 
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Location = new Point(272, 170);
            this.okButton.Name = "okButton";
            this.okButton.Size = new Size(75, 23);
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new Point(353, 170);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(75, 23);
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // UpdateProjVersionDialog
            // 
            this.CancelButton = this.cancelButton;
            this.ClientSize = new Size(440, 205);
            this.Controls.Add(this.lastVersionLabel);
            this.Controls.Add(this.newVersionLabel);
            this.Controls.Add(this.descriptionLabel);
            this.Controls.Add(this.descriptionTextBox);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UpdateProjVersionDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Update SOLRETOR Project Version";
            this.ResumeLayout(false);
        }
    }
}
