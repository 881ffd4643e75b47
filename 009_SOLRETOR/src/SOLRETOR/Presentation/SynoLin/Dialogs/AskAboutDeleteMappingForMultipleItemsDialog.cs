/*
 * Modal three-way choice whose answer is read back as text: both answer buttons share one click
 * handler, which copies the pressed button's caption into the result property and closes with OK.
 * Cancel closes through the form's CancelButton and leaves the result empty.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SOLRETOR.Presentation.SynoLin.Dialogs
{
    /// <summary>
    /// Asked when Delete is pressed on a mapped item that may have several instances: remove the
    /// item from the tree, or only clean up its mapping. The answer is the text of the button
    /// pressed ("Remove Item", "Clean Up Mapping"), or empty after Cancel.
    /// </summary>
    public class AskAboutDeleteMappingForMultipleItemsDialog : Form
    {
        private Label questionLabel;
        private Button removeItemButton;
        private Button cleanUpMappingButton;
        private Button cancelButton;

        public AskAboutDeleteMappingForMultipleItemsDialog()
        {
            InitializeComponent();
            // Starts empty, so closing by Cancel, Escape or the window's X reads as no answer.
            AskAboutDeleteMappingForMultipleItemsDialogResult = string.Empty;
        }

        public string AskAboutDeleteMappingForMultipleItemsDialogResult { get; private set; }

        private void answerButton_Click(object sender, EventArgs e)
        {
            // The captions are the answer values, so changing a button's text changes what callers
            // must compare against.
            AskAboutDeleteMappingForMultipleItemsDialogResult = ((Button)sender).Text;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void InitializeComponent()
        {
            this.questionLabel = new Label();
            this.removeItemButton = new Button();
            this.cleanUpMappingButton = new Button();
            this.cancelButton = new Button();
            this.SuspendLayout();
            // 
            // questionLabel
            // 
            this.questionLabel.Location = new Point(12, 12);
            this.questionLabel.Name = "questionLabel";
            this.questionLabel.Size = new Size(356, 40);
            this.questionLabel.Text = "This item is mapped. Do you want to remove the item from the Mapping Tree, or only clean up its mapping?";
            // 
            // removeItemButton
            // 
            this.removeItemButton.Location = new Point(12, 62);
            this.removeItemButton.Name = "removeItemButton";
            this.removeItemButton.Size = new Size(110, 23);
            this.removeItemButton.Text = "Remove Item";
            this.removeItemButton.UseVisualStyleBackColor = true;
            this.removeItemButton.Click += new EventHandler(this.answerButton_Click);
            // 
            // cleanUpMappingButton
            // 
            this.cleanUpMappingButton.Location = new Point(128, 62);
            this.cleanUpMappingButton.Name = "cleanUpMappingButton";
            this.cleanUpMappingButton.Size = new Size(110, 23);
            this.cleanUpMappingButton.Text = "Clean Up Mapping";
            this.cleanUpMappingButton.UseVisualStyleBackColor = true;
            this.cleanUpMappingButton.Click += new EventHandler(this.answerButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new Point(293, 62);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(75, 23);
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // AskAboutDeleteMappingForMultipleItemsDialog
            // 
            this.CancelButton = this.cancelButton;
            this.ClientSize = new Size(380, 97);
            this.Controls.Add(this.questionLabel);
            this.Controls.Add(this.removeItemButton);
            this.Controls.Add(this.cleanUpMappingButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AskAboutDeleteMappingForMultipleItemsDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Delete Mapping";
            this.ResumeLayout(false);
        }
    }
}
