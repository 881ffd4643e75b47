/*
 * Shows a given XML string in a read-only, unwrapped monospace box that grows with the window;
 * Close, Enter and Escape all answer OK.
 */
using System.Drawing;
using System.Windows.Forms;

namespace SOLRETOR.Presentation.SynoLin.Dialogs
{
    /// <summary>
    /// The map XML generated for the project, read-only (SynoLinMainForm.ViewResultsForCurrentPosition,
    /// which no menu calls); the caller sets the title.
    /// </summary>
    public class ViewResultXMLDialog : Form
    {
        private TextBox xmlTextBox;
        private Button closeButton;

        public ViewResultXMLDialog(string xml)
        {
            InitializeComponent();

            this.xmlTextBox.Text = xml;
        }

        private void InitializeComponent()
        {
            this.xmlTextBox = new TextBox();
            this.closeButton = new Button();
            this.SuspendLayout();
            // 
            // xmlTextBox
            // 
            this.xmlTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.xmlTextBox.Font = new Font(FontFamily.GenericMonospace, 9F);
            this.xmlTextBox.Location = new Point(12, 12);
            this.xmlTextBox.Multiline = true;
            this.xmlTextBox.Name = "xmlTextBox";
            this.xmlTextBox.ReadOnly = true;
            this.xmlTextBox.ScrollBars = ScrollBars.Both;
            this.xmlTextBox.Size = new Size(676, 400);
            this.xmlTextBox.WordWrap = false;
            // 
            // closeButton
            // 
            this.closeButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.closeButton.DialogResult = DialogResult.OK;
            this.closeButton.Location = new Point(613, 421);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new Size(75, 23);
            this.closeButton.Text = "Close";
            this.closeButton.UseVisualStyleBackColor = true;
            // 
            // ViewResultXMLDialog
            // 
            this.AcceptButton = this.closeButton;
            this.CancelButton = this.closeButton;
            this.ClientSize = new Size(700, 456);
            this.Controls.Add(this.xmlTextBox);
            this.Controls.Add(this.closeButton);
            this.MinimizeBox = false;
            this.Name = "ViewResultXMLDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
