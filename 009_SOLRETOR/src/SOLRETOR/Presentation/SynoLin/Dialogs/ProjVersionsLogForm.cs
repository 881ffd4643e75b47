/*
 * A read-only list of project versions. The constructor adds one row per descriptor, in the order
 * given, showing the version with a leading '#', its date in the default string form, the user and
 * the description. Close, Enter and Esc all end it with OK.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SOLRETOR.Business;

namespace SOLRETOR.Presentation.SynoLin.Dialogs
{
    /// <summary>
    /// File > SOLRETOR Project Versions Log: every version of the project, newest first, as the
    /// header lists them.
    /// </summary>
    public class ProjVersionsLogForm : Form
    {
        private ListView versionsListView;
        private ColumnHeader versionColumn;
        private ColumnHeader dateColumn;
        private ColumnHeader userColumn;
        private ColumnHeader descriptionColumn;
        private Button closeButton;

        public ProjVersionsLogForm(List<ProjectVersionDescriptor> versionsLog)
        {
            InitializeComponent();

            foreach (ProjectVersionDescriptor version in versionsLog)
            {
                this.versionsListView.Items.Add(new ListViewItem(new[] { "#" + version.Version, version.Date.ToString(), version.UserName, version.Description }));
            }
        }

        private void InitializeComponent()
        {
            this.versionsListView = new ListView();
            this.versionColumn = new ColumnHeader();
            this.dateColumn = new ColumnHeader();
            this.userColumn = new ColumnHeader();
            this.descriptionColumn = new ColumnHeader();
            this.closeButton = new Button();
            this.SuspendLayout();
            // 
            // versionsListView
            // 
            this.versionsListView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.versionsListView.Columns.AddRange(new ColumnHeader[] { this.versionColumn, this.dateColumn, this.userColumn, this.descriptionColumn });
            this.versionsListView.FullRowSelect = true;
            this.versionsListView.Location = new Point(12, 12);
            this.versionsListView.Name = "versionsListView";
            this.versionsListView.Size = new Size(576, 260);
            this.versionsListView.View = View.Details;
            this.versionColumn.Text = "Version";
            this.versionColumn.Width = 60;
            this.dateColumn.Text = "Date";
            this.dateColumn.Width = 130;
            this.userColumn.Text = "User";
            this.userColumn.Width = 100;
            this.descriptionColumn.Text = "Description";
            this.descriptionColumn.Width = 280;
            // 
            // closeButton
            // 
            this.closeButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.closeButton.DialogResult = DialogResult.OK;
            this.closeButton.Location = new Point(513, 281);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new Size(75, 23);
            this.closeButton.Text = "Close";
            this.closeButton.UseVisualStyleBackColor = true;
            // 
            // ProjVersionsLogForm
            // 
            this.AcceptButton = this.closeButton;
            this.CancelButton = this.closeButton;
            this.ClientSize = new Size(600, 316);
            this.Controls.Add(this.versionsListView);
            this.Controls.Add(this.closeButton);
            this.MinimizeBox = false;
            this.Name = "ProjVersionsLogForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "SOLRETOR Project Versions Log";
            this.ResumeLayout(false);
        }
    }
}
