/*
 * Builds one DataSourceControl for each value of LayerType, stacked under the intro label, and
 * keeps them by layer. On OK each control gets ReferencePath and validates its source. The first
 * failure shows the layer's name with the message and keeps the dialog open. Only when every
 * source passes is ConfigurationParameters replaced and the dialog closed with OK. Until then it
 * is the empty dictionary set in the constructor, which is also what a cancelled dialog leaves.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SOLRETOR.Business.StateLayers;
using SOLRETOR.Common.Helpers.ConnectionStringValidators;
using SOLRETOR.Data;
using SOLRETOR.Data.Enums;
using SOLRETOR.FeatureManager;
using SOLRETOR.Presentation.SynoLin.Controls.DataSource;

namespace SOLRETOR.Presentation.SynoLin.Dialogs
{
    /// <summary>
    /// File > New: one source per layer (Holdings, Securities), each a CSV file or, where the
    /// licence allows, an OLEDB connection. OK checks every source and closes only when all of
    /// them open; ConfigurationParameters then holds what LayerManager.CreateNewMapping needs.
    /// </summary>
    public class CreateNewConfigurationDialog : Form
    {
        /// <summary>
        /// One control per layer; okButton_Click validates and reads the controls through this map.
        /// </summary>
        private readonly Dictionary<LayerType, DataSourceControl> sourceControls = new Dictionary<LayerType, DataSourceControl>();
        private Label introLabel;
        private Button okButton;
        private Button cancelButton;

        public CreateNewConfigurationDialog(FeatureValidator featureValidator)
        {
            InitializeComponent();

            // The first control starts under the intro label, which spans 9 to 33.
            int top = 40;
            foreach (LayerType layerType in Enum.GetValues(typeof(LayerType)))
            {
                DataSourceControl sourceControl = new DataSourceControl();
                sourceControl.Caption = layerType + ":";
                sourceControl.FeatureValidator = featureValidator;
                sourceControl.Location = new Point(12, top);
                // This leaves a 12-pixel margin on each side: 576 - 24 = 552, the intro label's
                // width.
                sourceControl.Width = this.ClientSize.Width - 24;
                sourceControl.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                sourceControl.Name = layerType + "SourceControl";
                this.Controls.Add(sourceControl);
                this.sourceControls.Add(layerType, sourceControl);
                // Each further layer sits 34 pixels lower, so the second starts at 74.
                top += 34;
            }

            // Stays empty unless OK succeeds.
            ConfigurationParameters = new Dictionary<LayerType, CreateNewConfigurationData>();
        }

        /// <summary>
        /// The folder relative source paths are read against; a new project has none yet.
        /// </summary>
        public string ReferencePath { get; set; }

        /// <summary>
        /// Filled when the dialog closes with OK: the source of every layer.
        /// </summary>
        public Dictionary<LayerType, CreateNewConfigurationData> ConfigurationParameters { get; private set; }

        /// <summary>
        /// The first layer's source (the Holdings file).
        /// </summary>
        public string PathToCSVFile
        {
            // Read straight from the Holdings control, so it gives the current entry whether or
            // not OK passed.
            get { return this.sourceControls[LayerType.Holdings].ConnectionParams.ConnectionString; }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            Dictionary<LayerType, CreateNewConfigurationData> parameters = new Dictionary<LayerType, CreateNewConfigurationData>();
            foreach (KeyValuePair<LayerType, DataSourceControl> source in this.sourceControls)
            {
                // Set just before validating, so relative paths are resolved against the folder in
                // effect when OK is pressed.
                source.Value.ReferencePath = this.ReferencePath;
                ConnectionStringValidationResult result = source.Value.ValidateSource();
                if (!result.Succeeded)
                {
                    MessageBox.Show(string.Format("{0}: {1}", source.Key, result.Message), "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    // Leaves without closing; entries gathered for earlier layers are in a local
                    // dictionary and are dropped.
                    return;
                }

                ConnectionParams connectionParams = source.Value.ConnectionParams;
                parameters.Add(source.Key, new CreateNewConfigurationData(connectionParams.ConnectionString, connectionParams.ConnectionType));
            }

            // Replaced in one step, so callers never see a partly filled set.
            ConfigurationParameters = parameters;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void InitializeComponent()
        {
            this.introLabel = new Label();
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.SuspendLayout();
            // 
            // introLabel
            // 
            this.introLabel.Location = new Point(12, 9);
            this.introLabel.Name = "introLabel";
            this.introLabel.Size = new Size(552, 24);
            this.introLabel.Text = "Choose the source data of each layer of the new project.";
            // 
            // okButton
            // 
            this.okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.okButton.Location = new Point(408, 123);
            this.okButton.Name = "okButton";
            this.okButton.Size = new Size(75, 23);
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new Point(489, 123);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(75, 23);
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // CreateNewConfigurationDialog
            // 
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new Size(576, 158);
            this.Controls.Add(this.introLabel);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CreateNewConfigurationDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "New SOLRETOR Project";
            this.ResumeLayout(false);
        }
    }
}
