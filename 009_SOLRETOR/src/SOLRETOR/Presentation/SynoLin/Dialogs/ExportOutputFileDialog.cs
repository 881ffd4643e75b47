/*
 * Edits two output paths that may be relative to the project file's folder, which is taken from
 * mappingFileName. The boxes keep the text as typed. ExportFileName and ReportFileName resolve it
 * against that folder each time they are read, and Browse does the same to open its save dialog at
 * the current entry. The licence flag only hides or shows the warning and enables or disables OK.
 * OK itself requires both boxes to be non-blank.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using SOLRETOR.Common.Helpers;

namespace SOLRETOR.Presentation.SynoLin.Dialogs
{
    /// <summary>
    /// Generate Map File: where to write the map file (.xml) the translator reads and the report
    /// (.docx or .txt) that documents it. Relative names are taken from the project file's folder.
    /// Without the licence's map generator the dialog says so and cannot be confirmed.
    /// </summary>
    public class ExportOutputFileDialog : Form
    {
        private Label exportFileLabel;
        private TextBox exportFileTextBox;
        private Button exportFileBrowseButton;
        private Label reportFileLabel;
        private TextBox reportFileTextBox;
        private Button reportFileBrowseButton;
        private Label licenseLabel;
        private Button okButton;
        private Button cancelButton;

        /// <summary>
        /// The folder of the project file, the base for every relative path in this dialog.
        /// </summary>
        private string projectFolder;

        public ExportOutputFileDialog(string exportFilePath, string mappingFileName, string reportFilePath, bool realGeneratorAllowed)
        {
            InitializeComponent();

            this.projectFolder = Path.GetDirectoryName(mappingFileName);
            this.exportFileTextBox.Text = exportFilePath;
            this.reportFileTextBox.Text = reportFilePath;

            this.licenseLabel.Visible = !realGeneratorAllowed;
            this.okButton.Enabled = realGeneratorAllowed;
        }

        /// <summary>
        /// The map file, with its folder.
        /// </summary>
        public string ExportFileName
        {
            // Resolved on each read, so it reflects the box at that moment; an absolute entry is
            // expected to come back as is.
            get { return RelativePathHelper.RelativeToAbsolute(this.exportFileTextBox.Text.Trim(), this.projectFolder); }
        }

        /// <summary>
        /// The report file, with its folder.
        /// </summary>
        public string ReportFileName
        {
            get { return RelativePathHelper.RelativeToAbsolute(this.reportFileTextBox.Text.Trim(), this.projectFolder); }
        }

        private void exportFileBrowseButton_Click(object sender, EventArgs e)
        {
            Browse(this.exportFileTextBox, "Map files (*.xml)|*.xml", "xml");
        }

        private void reportFileBrowseButton_Click(object sender, EventArgs e)
        {
            // Word documents come first in the filter, so a name typed without an extension gets
            // .docx.
            Browse(this.reportFileTextBox, "Word documents (*.docx)|*.docx|Text files (*.txt)|*.txt", "docx");
        }

        private void Browse(TextBox textBox, string filter, string defaultExtension)
        {
            using (SaveFileDialog saveFileDialog = new SaveFileDialog())
            {
                // The save dialog opens at the folder and file the box currently points to; for an
                // empty box it keeps its own defaults.
                string fileName = RelativePathHelper.RelativeToAbsolute(textBox.Text.Trim(), this.projectFolder);
                saveFileDialog.Filter = filter;
                saveFileDialog.DefaultExt = defaultExtension;
                if (!string.IsNullOrEmpty(fileName))
                {
                    saveFileDialog.InitialDirectory = Path.GetDirectoryName(fileName);
                    saveFileDialog.FileName = Path.GetFileName(fileName);
                }

                if (saveFileDialog.ShowDialog(this) == DialogResult.OK)
                {
                    // The box receives the full path picked, not a relative one.
                    textBox.Text = saveFileDialog.FileName;
                }
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // Trimmed, so entries of spaces only count as missing; the paths themselves are not
            // checked here.
            if (this.exportFileTextBox.Text.Trim().Length == 0 || this.reportFileTextBox.Text.Trim().Length == 0)
            {
                MessageBox.Show("Enter the map file and the report file.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void InitializeComponent()
        {
            this.exportFileLabel = new Label();
            this.exportFileTextBox = new TextBox();
            this.exportFileBrowseButton = new Button();
            this.reportFileLabel = new Label();
            this.reportFileTextBox = new TextBox();
            this.reportFileBrowseButton = new Button();
            this.licenseLabel = new Label();
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.SuspendLayout();
            // 
            // exportFileLabel
            // 
            this.exportFileLabel.Location = new Point(12, 15);
            this.exportFileLabel.Name = "exportFileLabel";
            this.exportFileLabel.Size = new Size(80, 20);
            this.exportFileLabel.Text = "Map file:";
            // 
            // exportFileTextBox
            // 
            this.exportFileTextBox.Location = new Point(98, 12);
            this.exportFileTextBox.Name = "exportFileTextBox";
            this.exportFileTextBox.Size = new Size(380, 20);
            // 
            // exportFileBrowseButton
            // 
            this.exportFileBrowseButton.Location = new Point(484, 10);
            this.exportFileBrowseButton.Name = "exportFileBrowseButton";
            this.exportFileBrowseButton.Size = new Size(75, 23);
            this.exportFileBrowseButton.Text = "Browse...";
            this.exportFileBrowseButton.UseVisualStyleBackColor = true;
            this.exportFileBrowseButton.Click += new EventHandler(this.exportFileBrowseButton_Click);
            // 
            // reportFileLabel
            // 
            this.reportFileLabel.Location = new Point(12, 45);
            this.reportFileLabel.Name = "reportFileLabel";
            this.reportFileLabel.Size = new Size(80, 20);
            this.reportFileLabel.Text = "Report file:";
            // 
            // reportFileTextBox
            // 
            this.reportFileTextBox.Location = new Point(98, 42);
            this.reportFileTextBox.Name = "reportFileTextBox";
            this.reportFileTextBox.Size = new Size(380, 20);
            // 
            // reportFileBrowseButton
            // 
            this.reportFileBrowseButton.Location = new Point(484, 40);
            this.reportFileBrowseButton.Name = "reportFileBrowseButton";
            this.reportFileBrowseButton.Size = new Size(75, 23);
            this.reportFileBrowseButton.Text = "Browse...";
            this.reportFileBrowseButton.UseVisualStyleBackColor = true;
            this.reportFileBrowseButton.Click += new EventHandler(this.reportFileBrowseButton_Click);
            // 
            // licenseLabel
            // 
            this.licenseLabel.ForeColor = Color.Red;
            this.licenseLabel.Location = new Point(12, 76);
            this.licenseLabel.Name = "licenseLabel";
            this.licenseLabel.Size = new Size(380, 20);
            this.licenseLabel.Text = "The current license does not allow generating map files.";
            // 
            // okButton
            // 
            this.okButton.Location = new Point(403, 72);
            this.okButton.Name = "okButton";
            this.okButton.Size = new Size(75, 23);
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new Point(484, 72);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(75, 23);
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // ExportOutputFileDialog
            // 
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new Size(571, 107);
            this.Controls.Add(this.exportFileLabel);
            this.Controls.Add(this.exportFileTextBox);
            this.Controls.Add(this.exportFileBrowseButton);
            this.Controls.Add(this.reportFileLabel);
            this.Controls.Add(this.reportFileTextBox);
            this.Controls.Add(this.reportFileBrowseButton);
            this.Controls.Add(this.licenseLabel);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExportOutputFileDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Generate Map File";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
