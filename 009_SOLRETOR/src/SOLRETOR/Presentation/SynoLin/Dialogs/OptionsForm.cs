/*
 * Builds a modal options form: a General page plus one generated page each for Holdings and
 * Securities, all loaded from the RSTranslatorConfiguration singleton in the constructor. Nothing
 * reaches the configuration before OK. OK first checks that a changed schemas folder exists, then
 * writes the General values, then has each layer page write into its own settings object. Cancel
 * leaves the configuration untouched, since until then the pages only hold values in their
 * controls.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SOLRETOR.Business.Configuration;
using SOLRETOR.Data.Enums;
using SOLRETOR.FeatureManager;

namespace SOLRETOR.Presentation.SynoLin.Dialogs
{
    /// <summary>
    /// Tools > Options: the editor's settings (RSTranslatorConfiguration) and, with a project open,
    /// its post-processing flag. General holds the user name the project versions record, the
    /// schemas folder and source-data filtering; one page per layer holds that layer's settings and
    /// the models its Add Mapping Rule leaves out, picked from the open project's models. OK writes
    /// the settings into the configuration, which the caller saves; the caller applies
    /// PostProcessingEnabled to the project. Post-processing can be switched only where the licence
    /// tier allows it.
    /// </summary>
    public class OptionsForm : Form
    {
        /// <summary>
        /// Decides whether the layer pages list the project's models and whether post-processing
        /// can be switched.
        /// </summary>
        private readonly bool activeProject;
        /// <summary>
        /// Keyed by layer, so each layer has one page; adding the same layer twice would throw on
        /// Add.
        /// </summary>
        private readonly Dictionary<LayerType, LayerSettingsPage> layerPages = new Dictionary<LayerType, LayerSettingsPage>();

        private TabControl tabControl;
        private TabPage generalPage;
        private Label userNameLabel;
        private TextBox userNameTextBox;
        private Label schemasFolderLabel;
        private TextBox schemasFolderTextBox;
        private Button schemasFolderButton;
        private CheckBox sourceFilteringCheckBox;
        private CheckBox postProcessingCheckBox;
        private Label postProcessingLabel;
        private Button okButton;
        private Button cancelButton;

        /// <param name="activeProject">Whether a project is open; only then post-processing and the excluded models can be set.</param>
        /// <param name="postProcessingEnabled">The open project's post-processing flag.</param>
        /// <param name="featureValidator">Decides whether post-processing may be switched.</param>
        /// <param name="resultPositions">The Holdings (RML) models of the open project, by displayed name.</param>
        /// <param name="reportPositions">The Securities (report) models of the open project, by displayed name.</param>
        public OptionsForm(bool activeProject, bool postProcessingEnabled, FeatureValidator featureValidator, List<string> resultPositions, List<string> reportPositions)
        {
            InitializeComponent();

            this.activeProject = activeProject;
            RSTranslatorConfiguration configuration = RSTranslatorConfiguration.Instance;
            this.userNameTextBox.Text = configuration.UserName;
            this.schemasFolderTextBox.Text = configuration.SchemasFolder;
            this.sourceFilteringCheckBox.Checked = configuration.EnableSourceFiltering;

            // The box shows the project's flag even when disabled.
            this.postProcessingCheckBox.Checked = postProcessingEnabled;
            Response postProcessingAllowed = featureValidator.IsFeatureAvailable(FeatureType.EnablePostProcessing);
            // Switchable only with a project open and the feature allowed.
            this.postProcessingCheckBox.Enabled = activeProject && postProcessingAllowed.IsAllowed;
            // Without a project the label names that as the block; otherwise it shows the
            // validator's message.
            this.postProcessingLabel.Text = !activeProject ? "Open a project to change it." : postProcessingAllowed.Message;

            // Layer pages follow General in this order, Holdings then Securities.
            AddLayerPage(LayerType.Holdings, resultPositions);
            AddLayerPage(LayerType.Securities, reportPositions);
        }

        /// <summary>
        /// The post-processing flag chosen for the open project.
        /// </summary>
        public bool PostProcessingEnabled
        {
            // Read by the caller after OK. While the box is disabled this is the value passed in.
            get { return this.postProcessingCheckBox.Checked; }
        }

        private void AddLayerPage(LayerType layerType, List<string> positions)
        {
            // The page keeps the configuration's settings object for this layer and writes into it
            // on Apply.
            LayerSettingsPage page = new LayerSettingsPage(layerType, RSTranslatorConfiguration.Instance[layerType], positions, this.activeProject);
            this.tabControl.TabPages.Add(page);
            this.layerPages.Add(layerType, page);
        }

        private void schemasFolderButton_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                // Starts the browser at the current text, which may be an entry not yet applied.
                dialog.SelectedPath = this.schemasFolderTextBox.Text;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    this.schemasFolderTextBox.Text = dialog.SelectedPath;
                }
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            RSTranslatorConfiguration configuration = RSTranslatorConfiguration.Instance;
            // The configuration takes only a folder that exists; nothing is written until it does.
            if (this.schemasFolderTextBox.Text != configuration.SchemasFolder && !Directory.Exists(this.schemasFolderTextBox.Text))
            {
                MessageBox.Show(string.Format("The schemas folder '{0}' does not exist.", this.schemasFolderTextBox.Text), "Options", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Assigned only when changed, so an unchanged folder is not checked or set again.
            if (this.schemasFolderTextBox.Text != configuration.SchemasFolder)
            {
                configuration.SchemasFolder = this.schemasFolderTextBox.Text;
            }

            // The user name and filtering flag are written on every OK; an empty user name is
            // stored as it is.
            configuration.UserName = this.userNameTextBox.Text;
            configuration.EnableSourceFiltering = this.sourceFilteringCheckBox.Checked;
            // Each page writes into its own layer settings. The caller saves the configuration
            // afterwards.
            foreach (LayerSettingsPage page in this.layerPages.Values)
            {
                page.Apply();
            }

            // Setting DialogResult closes the modal form. A failed folder check returns before
            // this line, so the form stays open.
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// One layer's settings. The excluded models are kept as they are while no project is open,
        /// since there are no models to pick them from.
        /// </summary>
        private class LayerSettingsPage : TabPage
        {
            private readonly RSTranslatorConfigurationSettings settings;
            /// <summary>
            /// True when a project is open. Then the list holds the project's models and Apply
            /// replaces the excluded names. Otherwise the stored names are shown disabled and kept
            /// as they are.
            /// </summary>
            private readonly bool modelsListed;
            private readonly TextBox defaultProjectNameTextBox = new TextBox();
            private readonly TextBox commentTextBox = new TextBox();
            private readonly NumericUpDown rowsLimitUpDown = new NumericUpDown();
            private readonly NumericUpDown previewRowsLimitUpDown = new NumericUpDown();
            private readonly NumericUpDown outputRowsLimitUpDown = new NumericUpDown();
            private readonly CheckBox allowDeletingCheckBox = new CheckBox();
            private readonly CheckedListBox excludedModelsListBox = new CheckedListBox();

            public LayerSettingsPage(LayerType layerType, RSTranslatorConfigurationSettings settings, List<string> positions, bool modelsListed)
            {
                this.settings = settings;
                this.modelsListed = modelsListed;
                this.Text = layerType.ToString();
                this.Name = layerType + "Page";

                // Each AddRow places a label and a control at this offset, then moves it down 28
                // pixels.
                int top = 12;
                AddRow("Default project name:", this.defaultProjectNameTextBox, ref top);
                AddRow("Comment for the map file:", this.commentTextBox, ref top);
                AddRow("Rows read from the source:", this.rowsLimitUpDown, ref top);
                AddRow("Rows shown in Source Data:", this.previewRowsLimitUpDown, ref top);
                AddRow("Rows shown of output files:", this.outputRowsLimitUpDown, ref top);
                this.allowDeletingCheckBox.Text = "Allow deleting mapping tree items";
                this.allowDeletingCheckBox.AutoSize = true;
                this.allowDeletingCheckBox.Location = new Point(12, top);
                this.Controls.Add(this.allowDeletingCheckBox);
                top += 28;
                Label modelsLabel = new Label();
                modelsLabel.AutoSize = true;
                modelsLabel.Location = new Point(12, top);
                modelsLabel.Text = modelsListed ? "Models left out of Add Mapping Rule:" : "Models left out of Add Mapping Rule (open a project to change them):";
                this.Controls.Add(modelsLabel);
                this.excludedModelsListBox.CheckOnClick = true;
                this.excludedModelsListBox.Location = new Point(12, top + 20);
                this.excludedModelsListBox.Size = new Size(430, 110);
                this.excludedModelsListBox.Enabled = modelsListed;
                this.Controls.Add(this.excludedModelsListBox);

                this.defaultProjectNameTextBox.Text = settings.DefaultProjectName;
                this.commentTextBox.Text = settings.UserCommentForMapFile;
                // AddRow has already raised Maximum to int.MaxValue, so any limit from 0 upward
                // fits; Minimum stays at the default of 0.
                this.rowsLimitUpDown.Value = settings.RowsLimit;
                this.previewRowsLimitUpDown.Value = settings.RowsLimitForSourceDataScheme;
                this.outputRowsLimitUpDown.Value = settings.RowsLimitForOutputFiles;
                this.allowDeletingCheckBox.Checked = settings.AllowDeletingMappingTreeItemsFromTree;
                // A null list is treated as empty.
                List<string> excluded = settings.ExcludedFromAddListModelNames ?? new List<string>();
                // With a project open, every model is listed and those already excluded are
                // checked. An excluded name the project lacks is not listed, so Apply drops it.
                // Without a project, only the stored exclusions are listed, all checked.
                foreach (string position in modelsListed ? positions : excluded)
                {
                    this.excludedModelsListBox.Items.Add(position, excluded.Contains(position));
                }
            }

            private void AddRow(string caption, Control control, ref int top)
            {
                Label label = new Label();
                label.AutoSize = true;
                label.Location = new Point(12, top + 3);
                label.Text = caption;
                this.Controls.Add(label);
                // Inputs start at x 180, matching the General page's input column.
                control.Location = new Point(180, top);
                control.Width = 262;
                NumericUpDown upDown = control as NumericUpDown;
                if (upDown != null)
                {
                    // Raises the default Maximum of 100, so large row limits can be shown and
                    // entered.
                    upDown.Maximum = int.MaxValue;
                }

                this.Controls.Add(control);
                top += 28;
            }

            public void Apply()
            {
                this.settings.DefaultProjectName = this.defaultProjectNameTextBox.Text;
                this.settings.UserCommentForMapFile = this.commentTextBox.Text;
                // Value is a decimal. The cast stays within int range because it is bounded by 0
                // and int.MaxValue.
                this.settings.RowsLimit = (int)this.rowsLimitUpDown.Value;
                this.settings.RowsLimitForSourceDataScheme = (int)this.previewRowsLimitUpDown.Value;
                this.settings.RowsLimitForOutputFiles = (int)this.outputRowsLimitUpDown.Value;
                this.settings.AllowDeletingMappingTreeItemsFromTree = this.allowDeletingCheckBox.Checked;
                // Without a project the disabled list is not read back, so the stored exclusions
                // stay as they were.
                if (this.modelsListed)
                {
                    this.settings.ExcludedFromAddListModelNames = this.excludedModelsListBox.CheckedItems.Cast<string>().ToList();
                }
            }
        }

        /// <summary>
        /// Builds only the General page and the buttons. The constructor adds the layer pages after
        /// this returns.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabControl = new TabControl();
            this.generalPage = new TabPage();
            this.userNameLabel = new Label();
            this.userNameTextBox = new TextBox();
            this.schemasFolderLabel = new Label();
            this.schemasFolderTextBox = new TextBox();
            this.schemasFolderButton = new Button();
            this.sourceFilteringCheckBox = new CheckBox();
            this.postProcessingCheckBox = new CheckBox();
            this.postProcessingLabel = new Label();
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.tabControl.SuspendLayout();
            this.generalPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.generalPage);
            this.tabControl.Location = new Point(12, 12);
            this.tabControl.Name = "tabControl";
            this.tabControl.Size = new Size(466, 330);
            // 
            // generalPage
            // 
            this.generalPage.Controls.Add(this.userNameLabel);
            this.generalPage.Controls.Add(this.userNameTextBox);
            this.generalPage.Controls.Add(this.schemasFolderLabel);
            this.generalPage.Controls.Add(this.schemasFolderTextBox);
            this.generalPage.Controls.Add(this.schemasFolderButton);
            this.generalPage.Controls.Add(this.sourceFilteringCheckBox);
            this.generalPage.Controls.Add(this.postProcessingCheckBox);
            this.generalPage.Controls.Add(this.postProcessingLabel);
            this.generalPage.Name = "generalPage";
            this.generalPage.Text = "General";
            // 
            // userNameLabel
            // 
            this.userNameLabel.AutoSize = true;
            this.userNameLabel.Location = new Point(12, 15);
            this.userNameLabel.Name = "userNameLabel";
            this.userNameLabel.Text = "User name (project versions):";
            // 
            // userNameTextBox
            // 
            this.userNameTextBox.Location = new Point(180, 12);
            this.userNameTextBox.Name = "userNameTextBox";
            this.userNameTextBox.Size = new Size(262, 20);
            // 
            // schemasFolderLabel
            // 
            this.schemasFolderLabel.AutoSize = true;
            this.schemasFolderLabel.Location = new Point(12, 43);
            this.schemasFolderLabel.Name = "schemasFolderLabel";
            this.schemasFolderLabel.Text = "Schemas folder:";
            // 
            // schemasFolderTextBox
            // 
            this.schemasFolderTextBox.Location = new Point(180, 40);
            this.schemasFolderTextBox.Name = "schemasFolderTextBox";
            this.schemasFolderTextBox.Size = new Size(228, 20);
            // 
            // schemasFolderButton
            // 
            this.schemasFolderButton.Location = new Point(414, 39);
            this.schemasFolderButton.Name = "schemasFolderButton";
            this.schemasFolderButton.Size = new Size(28, 22);
            this.schemasFolderButton.Text = "...";
            this.schemasFolderButton.UseVisualStyleBackColor = true;
            this.schemasFolderButton.Click += new EventHandler(this.schemasFolderButton_Click);
            // 
            // sourceFilteringCheckBox
            // 
            this.sourceFilteringCheckBox.AutoSize = true;
            this.sourceFilteringCheckBox.Location = new Point(12, 72);
            this.sourceFilteringCheckBox.Name = "sourceFilteringCheckBox";
            this.sourceFilteringCheckBox.Text = "Filter Source Data by the mapping rule's filters";
            this.sourceFilteringCheckBox.UseVisualStyleBackColor = true;
            // 
            // postProcessingCheckBox
            // 
            this.postProcessingCheckBox.AutoSize = true;
            this.postProcessingCheckBox.Location = new Point(12, 110);
            this.postProcessingCheckBox.Name = "postProcessingCheckBox";
            this.postProcessingCheckBox.Text = "Enable post-processing rules in this project";
            this.postProcessingCheckBox.UseVisualStyleBackColor = true;
            // 
            // postProcessingLabel
            // 
            this.postProcessingLabel.ForeColor = SystemColors.GrayText;
            this.postProcessingLabel.Location = new Point(30, 132);
            this.postProcessingLabel.Name = "postProcessingLabel";
            this.postProcessingLabel.Size = new Size(412, 18);
            // 
            // okButton
            // 
            this.okButton.Location = new Point(322, 350);
            this.okButton.Name = "okButton";
            this.okButton.Size = new Size(75, 23);
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new Point(403, 350);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(75, 23);
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // OptionsForm
            // 
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new Size(490, 385);
            this.Controls.Add(this.tabControl);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OptionsForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Options";
            this.generalPage.ResumeLayout(false);
            this.generalPage.PerformLayout();
            this.tabControl.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
