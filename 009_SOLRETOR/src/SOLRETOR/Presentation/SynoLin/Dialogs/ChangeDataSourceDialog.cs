/*
 * Wraps one DataSourceControl between OK and Cancel buttons. The constructor passes the caller's
 * feature validator, reference folder, current source and type-change flag into the control, and
 * ConnectionParams reads the control's value back. The dialog itself checks nothing: OK and Cancel
 * close through their DialogResult values alone.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SOLRETOR.Data;
using SOLRETOR.FeatureManager;
using SOLRETOR.Presentation.SynoLin.Controls.DataSource;

namespace SOLRETOR.Presentation.SynoLin.Dialogs
{
    /// <summary>
    /// File > Change Source Data File and the Source Fields "Change!Fix" button: another source for
    /// the active layer. The caller checks the source and compares its columns.
    /// </summary>
    public class ChangeDataSourceDialog : Form
    {
        private DataSourceControl sourceControl;
        private Button okButton;
        private Button cancelButton;

        /// <param name="connectionParams">The layer's source now.</param>
        /// <param name="referencePath">The folder a relative CSV path is read against.</param>
        /// <param name="featureValidator">Decides whether OLEDB may be chosen.</param>
        /// <param name="allowTypeChange">False keeps the source's type (CSV or OLEDB).</param>
        public ChangeDataSourceDialog(ConnectionParams connectionParams, string referencePath, FeatureValidator featureValidator, bool allowTypeChange)
        {
            InitializeComponent();

            this.sourceControl.FeatureValidator = featureValidator;
            this.sourceControl.ReferencePath = referencePath;
            this.sourceControl.ConnectionParams = connectionParams;
            this.sourceControl.AllowTypeChange = allowTypeChange;
        }

        /// <summary>
        /// The source chosen.
        /// </summary>
        public ConnectionParams ConnectionParams
        {
            // Returns the control's current value no matter which button closed the dialog, so
            // callers must check for an OK result before using it.
            get { return this.sourceControl.ConnectionParams; }
        }

        private void InitializeComponent()
        {
            this.sourceControl = new DataSourceControl();
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.SuspendLayout();
            // 
            // sourceControl
            // 
            this.sourceControl.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.sourceControl.Caption = "Source:";
            this.sourceControl.Location = new Point(12, 12);
            this.sourceControl.Name = "sourceControl";
            this.sourceControl.Size = new Size(552, 28);
            // 
            // okButton
            // 
            this.okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Location = new Point(408, 52);
            this.okButton.Name = "okButton";
            this.okButton.Size = new Size(75, 23);
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new Point(489, 52);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(75, 23);
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // ChangeDataSourceDialog
            // 
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new Size(576, 87);
            this.Controls.Add(this.sourceControl);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ChangeDataSourceDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Change Source Data";
            this.ResumeLayout(false);
        }
    }
}
