/*
 * Shows a failure message beside the system warning icon; the message sits in a borderless,
 * read-only, multi-line text box anchored on all four sides, so it stretches with the control and
 * scrolls vertically when the message is long.
 */
using System.Drawing;
using System.Windows.Forms;

namespace SOLRETOR.Presentation.SynoLin.Controls.ProgressiveLoader
{
    /// <summary>
    /// The head of the progressive loader's dialogs: a warning icon beside the text of what failed
    /// while the project was loading.
    /// </summary>
    public class ProgressiveLoaderErrorHeader : UserControl
    {
        private PictureBox iconPictureBox;
        private TextBox messageTextBox;

        public ProgressiveLoaderErrorHeader()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The text shown beside the icon.
        /// </summary>
        public string TextBoxText
        {
            get { return this.messageTextBox.Text; }
            set { this.messageTextBox.Text = value; }
        }

        private void InitializeComponent()
        {
            this.iconPictureBox = new PictureBox();
            this.messageTextBox = new TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.iconPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // iconPictureBox
            // 
            this.iconPictureBox.Image = SystemIcons.Warning.ToBitmap();
            this.iconPictureBox.Location = new Point(8, 8);
            this.iconPictureBox.Name = "iconPictureBox";
            this.iconPictureBox.Size = new Size(32, 32);
            this.iconPictureBox.SizeMode = PictureBoxSizeMode.CenterImage;
            // 
            // messageTextBox
            // 
            this.messageTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.messageTextBox.BackColor = SystemColors.Control;
            this.messageTextBox.BorderStyle = BorderStyle.None;
            this.messageTextBox.Location = new Point(48, 8);
            this.messageTextBox.Multiline = true;
            this.messageTextBox.Name = "messageTextBox";
            this.messageTextBox.ReadOnly = true;
            this.messageTextBox.ScrollBars = ScrollBars.Vertical;
            this.messageTextBox.Size = new Size(686, 68);
            this.messageTextBox.TabStop = false;
            // 
            // ProgressiveLoaderErrorHeader
            // 
            this.Controls.Add(this.iconPictureBox);
            this.Controls.Add(this.messageTextBox);
            this.Name = "ProgressiveLoaderErrorHeader";
            this.Size = new Size(742, 84);
            ((System.ComponentModel.ISupportInitialize)(this.iconPictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
