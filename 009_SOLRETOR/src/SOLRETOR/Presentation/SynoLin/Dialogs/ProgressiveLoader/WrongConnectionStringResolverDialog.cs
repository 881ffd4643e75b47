/*
 * A modal form for replacing a layer source that failed to open while loading. The constructor
 * fills in the error text, the stack trace and the current source in a DataSourceControl. The Yes
 * handler validates the edited source, keeps the validated connection string, reads its table name
 * through a DataReader and then closes with Yes. Callers read ConnectionParams and
 * PositionLabelText after the form closes; both reflect a checked source only once Yes has
 * succeeded.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SOLRETOR.Common.DataReader;
using SOLRETOR.Common.Helpers.ConnectionStringValidators;
using SOLRETOR.Data;
using SOLRETOR.Data.Enums;
using SOLRETOR.FeatureManager;
using SOLRETOR.Presentation.SynoLin.Controls.DataSource;
using SOLRETOR.Presentation.SynoLin.Controls.ProgressiveLoader;

namespace SOLRETOR.Presentation.SynoLin.Dialogs.ProgressiveLoader
{
    /// <summary>
    /// Shown while a project loads when a layer's source cannot be read: what failed, and the
    /// source to point the layer at instead. "Use this source" closes with Yes once that source
    /// opens; the table it offers becomes the layer's positions table.
    /// </summary>
    public class WrongConnectionStringResolverDialog : Form
    {
        private ProgressiveLoaderErrorHeader errorHeader;
        private TextBox detailsTextBox;
        private DataSourceControl sourceControl;
        private Label positionCaptionLabel;
        private Label positionLabel;
        private Button yesButton;
        private Button noButton;
        /// <summary>
        /// This is set only after ValidateSource succeeds; until then ConnectionParams falls back
        /// to the control's unchecked value.
        /// </summary>
        private ConnectionParams checkedConnectionParams;

        public WrongConnectionStringResolverDialog(string caption, string message, string stackTrace, string connectionString, string referencePath, DBConnectionType connectionType, FeatureValidator featureValidator)
        {
            InitializeComponent();

            this.Text = caption;
            this.errorHeader.TextBoxText = message;
            this.detailsTextBox.Text = stackTrace;
            this.sourceControl.FeatureValidator = featureValidator;
            this.sourceControl.ReferencePath = referencePath;
            this.sourceControl.ConnectionParams = new ConnectionParams(connectionString, connectionType);
        }

        /// <summary>
        /// The source chosen, once checked with its full path (a CSV path typed relative to the
        /// project's folder comes back absolute).
        /// </summary>
        public ConnectionParams ConnectionParams
        {
            get { return this.checkedConnectionParams ?? this.sourceControl.ConnectionParams; }
        }

        /// <summary>
        /// The table the chosen source offers (for a CSV source, its file), read when it was checked.
        /// </summary>
        public string PositionLabelText
        {
            get { return this.positionLabel.Text; }
        }

        private void yesButton_Click(object sender, EventArgs e)
        {
            // On failure the validator's message replaces the original error in the header, and
            // the form stays open for another try.
            ConnectionStringValidationResult result = this.sourceControl.ValidateSource();
            if (!result.Succeeded)
            {
                this.errorHeader.TextBoxText = result.Message;
                return;
            }

            // The validated string, such as an absolute CSV path, is paired with the type chosen
            // in the control, so the reader below opens exactly what callers will receive.
            this.checkedConnectionParams = new ConnectionParams(result.ConnectionString, this.sourceControl.ConnectionParams.ConnectionType);
            using (DataReader reader = new DataReader())
            {
                reader.Init(this.checkedConnectionParams);
                this.positionLabel.Text = reader.TableName;
            }

            // The result is set here rather than on the button so that a failed check leaves the
            // form open.
            this.DialogResult = DialogResult.Yes;
            this.Close();
        }

        private void InitializeComponent()
        {
            this.errorHeader = new ProgressiveLoaderErrorHeader();
            this.detailsTextBox = new TextBox();
            this.sourceControl = new DataSourceControl();
            this.positionCaptionLabel = new Label();
            this.positionLabel = new Label();
            this.yesButton = new Button();
            this.noButton = new Button();
            this.SuspendLayout();
            // 
            // errorHeader
            // 
            this.errorHeader.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.errorHeader.Location = new Point(0, 0);
            this.errorHeader.Name = "errorHeader";
            this.errorHeader.Size = new Size(600, 84);
            // 
            // detailsTextBox
            // 
            this.detailsTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.detailsTextBox.Location = new Point(12, 90);
            this.detailsTextBox.Multiline = true;
            this.detailsTextBox.Name = "detailsTextBox";
            this.detailsTextBox.ReadOnly = true;
            this.detailsTextBox.ScrollBars = ScrollBars.Both;
            this.detailsTextBox.Size = new Size(576, 90);
            this.detailsTextBox.WordWrap = false;
            // 
            // sourceControl
            // 
            this.sourceControl.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.sourceControl.Caption = "New source:";
            this.sourceControl.Location = new Point(12, 190);
            this.sourceControl.Name = "sourceControl";
            this.sourceControl.Size = new Size(576, 28);
            // 
            // positionCaptionLabel
            // 
            this.positionCaptionLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.positionCaptionLabel.Location = new Point(12, 226);
            this.positionCaptionLabel.Name = "positionCaptionLabel";
            this.positionCaptionLabel.Size = new Size(90, 20);
            this.positionCaptionLabel.Text = "Positions table:";
            // 
            // positionLabel
            // 
            this.positionLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.positionLabel.Location = new Point(104, 226);
            this.positionLabel.Name = "positionLabel";
            this.positionLabel.Size = new Size(300, 20);
            // 
            // yesButton
            // 
            this.yesButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.yesButton.Location = new Point(402, 252);
            this.yesButton.Name = "yesButton";
            this.yesButton.Size = new Size(105, 23);
            this.yesButton.Text = "Use this source";
            this.yesButton.UseVisualStyleBackColor = true;
            this.yesButton.Click += new EventHandler(this.yesButton_Click);
            // 
            // noButton
            // 
            this.noButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.noButton.DialogResult = DialogResult.No;
            this.noButton.Location = new Point(513, 252);
            this.noButton.Name = "noButton";
            this.noButton.Size = new Size(75, 23);
            this.noButton.Text = "Cancel";
            this.noButton.UseVisualStyleBackColor = true;
            // 
            // WrongConnectionStringResolverDialog
            // 
            this.AcceptButton = this.yesButton;
            this.CancelButton = this.noButton;
            this.ClientSize = new Size(600, 287);
            this.Controls.Add(this.errorHeader);
            this.Controls.Add(this.detailsTextBox);
            this.Controls.Add(this.sourceControl);
            this.Controls.Add(this.positionCaptionLabel);
            this.Controls.Add(this.positionLabel);
            this.Controls.Add(this.yesButton);
            this.Controls.Add(this.noButton);
            this.MinimizeBox = false;
            this.Name = "WrongConnectionStringResolverDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
        }
    }
}
