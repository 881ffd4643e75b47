/*
 * Runs a project synchronization from a two-stage dialog whose main button first synchronizes and
 * then, relabelled Close, ends it. The report field switches between the stages: the button
 * handler and OnFormClosing both test it for null, and Save and Copy are enabled only after it is
 * set. The static Synchronize does the actual work without touching any control. It takes an undo
 * snapshot, runs the synchronizer, stamps each layer's configuration version and formats the
 * changes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SOLRETOR.Business;
using SOLRETOR.Business.StateLayers;
using SOLRETOR.Business.Synchronization;
using SOLRETOR.Presentation.SynoLin.Forms;
using SOLRETOR.Presentation.SynoLin.Helpers;

namespace SOLRETOR.Presentation.SynoLin.Dialogs
{
    /// <summary>
    /// Run > Synchronize..., and the forced synchronization of a project whose configuration is
    /// outdated: brings every mapping rule's tree in line with the layers' schema configuration.
    /// Synchronize adds the tree items the configuration has and the project lacks, updates their
    /// flags and, when chosen, deletes the items the configuration no longer has; the items added,
    /// updated and deleted are then listed per rule, and the report can be saved or copied. Close
    /// answers OK. Cancel, offered only when needCancel, answers Cancel before anything is changed.
    /// </summary>
    public class SynchronizationForm : Form
    {
        private readonly RSTranslatorController controller;
        private readonly SynoLinMainForm mainForm;
        /// <summary>
        /// Null until a synchronization has run; afterwards it holds the text shown, saved and
        /// copied.
        /// </summary>
        private string report;

        private Label introLabel;
        private CheckBox deleteItemsCheckBox;
        private ProgressBar progressBar;
        private TextBox reportTextBox;
        private Button saveToFileButton;
        private Button copyToClipboardButton;
        private Button synchronizeButton;
        private Button cancelButton;

        public SynchronizationForm(RSTranslatorController controller, bool needCancel, SynoLinMainForm mainForm)
        {
            InitializeComponent();

            this.controller = controller;
            this.mainForm = mainForm;
            this.cancelButton.Visible = needCancel;
            // Without Cancel the project is synchronized or stays closed; the caller closes it.
            this.ControlBox = needCancel;
        }

        private void synchronizeButton_Click(object sender, EventArgs e)
        {
            // The second click, on Close, ends the dialog.
            if (this.report != null)
            {
                // Setting DialogResult on a modal form closes it, and OnFormClosing then keeps OK.
                this.DialogResult = DialogResult.OK;
                return;
            }

            // The layer manager is read from the active MDI child at click time, so the project
            // whose window is active then is the one synchronized.
            RSTranslatorLayerManager layerManager = this.mainForm.GetActiveMDIForm().LayerManager;
            RSTranslatorSynchronizer synchronizer = new RSTranslatorSynchronizer();
            // Maximum is kept at least 1 so a run with no steps still gives a valid range: 0 steps
            // gives Maximum 1.
            synchronizer.SynchronizationStarted += totalSteps => this.progressBar.Maximum = Math.Max(totalSteps, 1);
            // Progress counts the rules of each layer from one again.
            synchronizer.SynchronizationProgress += currentStep => this.progressBar.Value = Math.Min(currentStep, this.progressBar.Maximum);

            // HourGlassHelper is disposed even if Synchronize throws; in that case report stays
            // null and the dialog remains in its first stage, Cancel included.
            using (new HourGlassHelper())
            {
                this.report = Synchronize(this.controller.ControllerState, layerManager, this.deleteItemsCheckBox.Checked, synchronizer);
            }

            this.reportTextBox.Text = this.report;
            // The project has already changed at this point, so the delete option is locked and
            // Cancel hidden; the only way out answers OK.
            this.deleteItemsCheckBox.Enabled = false;
            this.saveToFileButton.Enabled = true;
            this.copyToClipboardButton.Enabled = true;
            this.cancelButton.Visible = false;
            this.synchronizeButton.Text = "Close";
        }

        /// <summary>
        /// Synchronizes the project as one undo step, marks it as following the layers' current
        /// configuration and returns the report of the items added, updated and deleted per rule.
        /// </summary>
        internal static string Synchronize(RSTranslatorControllerState state, RSTranslatorLayerManager layerManager, bool deleteItems, RSTranslatorSynchronizer synchronizer)
        {
            // The undo step also marks the project changed.
            state.RememberCurrentUndoRedoState(layerManager.ActiveLayer);
            // The snapshot must be taken before synchronizing, so that undo brings back the tree
            // as it was before items were added, updated or deleted.
            synchronizer.Synchronize(state, deleteItems, layerManager);
            // Every layer in the manager is stamped, not only the active one.
            foreach (StateLayer layer in layerManager)
            {
                state.UpdateProjectConfigurationVersionToCurrentByType(layer.LayerType, layer.GetCurrentConfigurationVersion());
            }

            // No column lists are passed; the report is built from the changed items the
            // synchronizer collected.
            return SynchronizationReportBuilder.BuildReport(null, null, synchronizer.GetChangedItemsAsList(), state);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Once synchronized, the project has changed whichever way the window is closed.
            if (this.report != null)
            {
                this.DialogResult = DialogResult.OK;
            }

            base.OnFormClosing(e);
        }

        private void saveToFileButton_Click(object sender, EventArgs e)
        {
            SynchronizationReportBuilder.SaveReportToFile(this.controller.ControllerState, this.report);
        }

        private void copyToClipboardButton_Click(object sender, EventArgs e)
        {
            Clipboard.SetText(this.report);
        }

        private void InitializeComponent()
        {
            this.introLabel = new Label();
            this.deleteItemsCheckBox = new CheckBox();
            this.progressBar = new ProgressBar();
            this.reportTextBox = new TextBox();
            this.saveToFileButton = new Button();
            this.copyToClipboardButton = new Button();
            this.synchronizeButton = new Button();
            this.cancelButton = new Button();
            this.SuspendLayout();
            // 
            // introLabel
            // 
            this.introLabel.Location = new Point(12, 9);
            this.introLabel.Name = "introLabel";
            this.introLabel.Size = new Size(576, 32);
            this.introLabel.Text = "The mapping rules' trees will be brought in line with the current configuration: missing items are added and item settings updated.";
            // 
            // deleteItemsCheckBox
            // 
            this.deleteItemsCheckBox.AutoSize = true;
            this.deleteItemsCheckBox.Checked = true;
            this.deleteItemsCheckBox.Location = new Point(12, 44);
            this.deleteItemsCheckBox.Name = "deleteItemsCheckBox";
            this.deleteItemsCheckBox.Text = "Delete the items (and mapping rules) the configuration no longer has";
            this.deleteItemsCheckBox.UseVisualStyleBackColor = true;
            // 
            // progressBar
            // 
            this.progressBar.Location = new Point(12, 70);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new Size(576, 16);
            // 
            // reportTextBox
            // 
            this.reportTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.reportTextBox.Location = new Point(12, 94);
            this.reportTextBox.Multiline = true;
            this.reportTextBox.Name = "reportTextBox";
            this.reportTextBox.ReadOnly = true;
            this.reportTextBox.ScrollBars = ScrollBars.Both;
            this.reportTextBox.Size = new Size(576, 240);
            this.reportTextBox.WordWrap = false;
            // 
            // saveToFileButton
            // 
            this.saveToFileButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.saveToFileButton.Enabled = false;
            this.saveToFileButton.Location = new Point(12, 343);
            this.saveToFileButton.Name = "saveToFileButton";
            this.saveToFileButton.Size = new Size(90, 23);
            this.saveToFileButton.Text = "Save to file";
            this.saveToFileButton.UseVisualStyleBackColor = true;
            this.saveToFileButton.Click += new EventHandler(this.saveToFileButton_Click);
            // 
            // copyToClipboardButton
            // 
            this.copyToClipboardButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.copyToClipboardButton.Enabled = false;
            this.copyToClipboardButton.Location = new Point(108, 343);
            this.copyToClipboardButton.Name = "copyToClipboardButton";
            this.copyToClipboardButton.Size = new Size(110, 23);
            this.copyToClipboardButton.Text = "Copy to clipboard";
            this.copyToClipboardButton.UseVisualStyleBackColor = true;
            this.copyToClipboardButton.Click += new EventHandler(this.copyToClipboardButton_Click);
            // 
            // synchronizeButton
            // 
            this.synchronizeButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.synchronizeButton.Location = new Point(412, 343);
            this.synchronizeButton.Name = "synchronizeButton";
            this.synchronizeButton.Size = new Size(95, 23);
            this.synchronizeButton.Text = "Synchronize";
            this.synchronizeButton.UseVisualStyleBackColor = true;
            this.synchronizeButton.Click += new EventHandler(this.synchronizeButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new Point(513, 343);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(75, 23);
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // SynchronizationForm
            // 
            this.AcceptButton = this.synchronizeButton;
            this.ClientSize = new Size(600, 378);
            this.Controls.Add(this.introLabel);
            this.Controls.Add(this.deleteItemsCheckBox);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.reportTextBox);
            this.Controls.Add(this.saveToFileButton);
            this.Controls.Add(this.copyToClipboardButton);
            this.Controls.Add(this.synchronizeButton);
            this.Controls.Add(this.cancelButton);
            this.MinimizeBox = false;
            this.Name = "SynchronizationForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Synchronize with Configuration";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
