/*
 * Shows the given result lines, read-only and one per line, in a box that grows with the window;
 * Close, Enter and Escape all answer OK.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace SOLRETOR.Presentation.SynoLin.Forms
{
    /// <summary>
    /// Edit > Fill Mapping Rule with Defaults: one line per tree item that has a test-mode value,
    /// saying whether it was filled with it (SUCCESS) or left as it was (FAIL).
    /// </summary>
    public class TestModeForm : Form
    {
        private TextBox linesTextBox;
        private Button closeButton;

        public TestModeForm(List<string> lines)
        {
            InitializeComponent();

            // An empty list is replaced by a single explanatory line so that the box never opens
            // blank.
            this.linesTextBox.Lines = lines.Count > 0 ? lines.ToArray() : new[] { "No item of this mapping rule has a default value." };
        }

        private void InitializeComponent()
        {
            this.linesTextBox = new TextBox();
            this.closeButton = new Button();
            this.SuspendLayout();
            // 
            // linesTextBox
            // 
            this.linesTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.linesTextBox.Location = new Point(12, 12);
            this.linesTextBox.Multiline = true;
            this.linesTextBox.Name = "linesTextBox";
            this.linesTextBox.ReadOnly = true;
            this.linesTextBox.ScrollBars = ScrollBars.Both;
            this.linesTextBox.Size = new Size(576, 300);
            this.linesTextBox.WordWrap = false;
            // 
            // closeButton
            // 
            this.closeButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.closeButton.DialogResult = DialogResult.OK;
            this.closeButton.Location = new Point(513, 321);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new Size(75, 23);
            this.closeButton.Text = "Close";
            this.closeButton.UseVisualStyleBackColor = true;
            // 
            // TestModeForm
            // 
            this.AcceptButton = this.closeButton;
            this.CancelButton = this.closeButton;
            this.ClientSize = new Size(600, 356);
            this.Controls.Add(this.linesTextBox);
            this.Controls.Add(this.closeButton);
            this.MinimizeBox = false;
            this.Name = "TestModeForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Fill Mapping Rule with Defaults";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
