/*
 * Shows an error message, with its detail text below in a read-only scrolling box and one OK
 * button that answers both Enter and Esc.
 */
using System.Drawing;
using System.Windows.Forms;

namespace RSTranslator.Dialogs
{
    /// <summary>
    /// An error message with its details (usually the exception text) in a read-only box below it.
    /// </summary>
    public class ShowErrorDialog : Form
    {
        private Label messageLabel;
        private TextBox detailsTextBox;
        private Button okButton;

        public ShowErrorDialog(string title, string message, string details)
        {
            // Must run first, because the label and text box fields are null until it creates
            // them.
            InitializeComponent();

            this.Text = title;
            this.messageLabel.Text = message;
            this.detailsTextBox.Text = details;
        }

        private void InitializeComponent()
        {
            this.messageLabel = new Label();
            this.detailsTextBox = new TextBox();
            this.okButton = new Button();
            this.SuspendLayout();
            // 
            // messageLabel
            // 
            this.messageLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.messageLabel.Location = new Point(12, 9);
            this.messageLabel.Name = "messageLabel";
            this.messageLabel.Size = new Size(476, 36);
            // 
            // detailsTextBox
            // 
            this.detailsTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.detailsTextBox.Location = new Point(12, 48);
            this.detailsTextBox.Multiline = true;
            this.detailsTextBox.Name = "detailsTextBox";
            this.detailsTextBox.ReadOnly = true;
            this.detailsTextBox.ScrollBars = ScrollBars.Both;
            this.detailsTextBox.Size = new Size(476, 190);
            this.detailsTextBox.WordWrap = false;
            // 
            // okButton
            // 
            this.okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Location = new Point(413, 247);
            this.okButton.Name = "okButton";
            this.okButton.Size = new Size(75, 23);
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // ShowErrorDialog
            // 
            this.AcceptButton = this.okButton;
            this.CancelButton = this.okButton;
            this.ClientSize = new Size(500, 282);
            this.Controls.Add(this.messageLabel);
            this.Controls.Add(this.detailsTextBox);
            this.Controls.Add(this.okButton);
            this.MinimizeBox = false;
            this.Name = "ShowErrorDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
