/*
 * Lists how a layer's columns differ from a new data source and which mapping items a dropped
 * column affects, and only returns Yes or No to the caller; nothing here changes the mapping. The
 * constructor fills the three views once from the lists it is given and keeps those lists along
 * with the state and layer manager. The Save and Copy buttons rebuild the same report from these
 * stored values each time they are clicked.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SOLRETOR.Business;
using SOLRETOR.Common.Helpers;
using SOLRETOR.Presentation.SynoLin.Helpers;

namespace SOLRETOR.Presentation.SynoLin.Dialogs
{
    /// <summary>
    /// Change Source Data File / Refresh Data Source when the new source's columns differ: the
    /// columns it adds, the columns it drops and the mapping items that use a dropped column and
    /// will be cleaned. Continue answers Yes, Cancel No. As in the loader's
    /// InconsistencyOfDataResolverDialog, the report of the change can be saved or copied.
    /// </summary>
    public class ShowDataSourceDifferenceDialog : Form
    {
        private readonly List<string> newColumns;
        private readonly List<string> deletedColumns;
        private readonly List<UpdateMappingDescriptor> mappingItems;
        private readonly RSTranslatorControllerState controllerState;
        private readonly RSTranslatorLayerManager layerManager;

        private Label addedLabel;
        private ListBox addedListBox;
        private Label droppedLabel;
        private ListBox droppedListBox;
        private Label mappingLabel;
        private DataGridView mappingGrid;
        private Button saveToFileButton;
        private Button copyToClipboardButton;
        private Button yesButton;
        private Button noButton;

        /// <param name="newColumns">Columns the new source has and the layer does not.</param>
        /// <param name="deletedColumns">Columns of the layer the new source no longer has.</param>
        /// <param name="mappingItems">The mapping that uses the deleted columns.</param>
        public ShowDataSourceDifferenceDialog(List<string> newColumns, List<string> deletedColumns, List<UpdateMappingDescriptor> mappingItems, RSTranslatorControllerState controllerState, RSTranslatorLayerManager layerManager)
        {
            // InitializeComponent must run first because it creates the list boxes and grid that
            // the lines below fill.
            InitializeComponent();

            this.newColumns = newColumns;
            this.deletedColumns = deletedColumns;
            this.mappingItems = mappingItems;
            this.controllerState = controllerState;
            this.layerManager = layerManager;

            // An empty list leaves its box empty, with no placeholder line, so the user sees a
            // blank column list.
            this.addedListBox.Items.AddRange(newColumns.ToArray());
            this.droppedListBox.Items.AddRange(deletedColumns.ToArray());
            foreach (UpdateMappingDescriptor mappingItem in mappingItems)
            {
                // Each descriptor becomes one grid row: Type shows the display name of its
                // cleaning type, and Item shows MappedRow as the grid formats it.
                this.mappingGrid.Rows.Add(SynchronizationHelper.GetSynchronizationMappingTypeNameByType(mappingItem.CleaningType), mappingItem.MappedRow);
            }
        }

        /// <summary>
        /// The report is not cached but rebuilt on every call: deleted items are paired with their
        /// types against whichever layer is active at that moment, so Save and Copy reflect the
        /// current active layer.
        /// </summary>
        private string BuildReport()
        {
            var deletedItemsWithType = SynchronizationHelper.GetItemsWithDeletedList(this.mappingItems, this.layerManager.ActiveLayer);
            return SynchronizationReportBuilder.BuildReport(this.newColumns, this.deletedColumns, deletedItemsWithType, this.controllerState);
        }

        private void saveToFileButton_Click(object sender, EventArgs e)
        {
            SynchronizationReportBuilder.SaveReportToFile(this.controllerState, BuildReport());
        }

        private void copyToClipboardButton_Click(object sender, EventArgs e)
        {
            Clipboard.SetText(BuildReport());
        }

        private void InitializeComponent()
        {
            this.addedLabel = new Label();
            this.addedListBox = new ListBox();
            this.droppedLabel = new Label();
            this.droppedListBox = new ListBox();
            this.mappingLabel = new Label();
            this.mappingGrid = new DataGridView();
            this.saveToFileButton = new Button();
            this.copyToClipboardButton = new Button();
            this.yesButton = new Button();
            this.noButton = new Button();
            ((System.ComponentModel.ISupportInitialize)(this.mappingGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // addedLabel
            // 
            this.addedLabel.Location = new Point(12, 9);
            this.addedLabel.Name = "addedLabel";
            this.addedLabel.Size = new Size(160, 18);
            this.addedLabel.Text = "Columns were added:";
            // 
            // addedListBox
            // 
            this.addedListBox.Location = new Point(12, 30);
            this.addedListBox.Name = "addedListBox";
            this.addedListBox.Size = new Size(160, 160);
            // 
            // droppedLabel
            // 
            this.droppedLabel.Location = new Point(180, 9);
            this.droppedLabel.Name = "droppedLabel";
            this.droppedLabel.Size = new Size(160, 18);
            this.droppedLabel.Text = "Columns were dropped:";
            // 
            // droppedListBox
            // 
            this.droppedListBox.Location = new Point(180, 30);
            this.droppedListBox.Name = "droppedListBox";
            this.droppedListBox.Size = new Size(160, 160);
            // 
            // mappingLabel
            // 
            this.mappingLabel.Location = new Point(348, 9);
            this.mappingLabel.Name = "mappingLabel";
            this.mappingLabel.Size = new Size(300, 18);
            this.mappingLabel.Text = "Mapping items to clean:";
            // 
            // mappingGrid
            // 
            this.mappingGrid.AllowUserToAddRows = false;
            this.mappingGrid.AllowUserToDeleteRows = false;
            this.mappingGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.mappingGrid.ColumnCount = 2;
            this.mappingGrid.Columns[0].HeaderText = "Type";
            this.mappingGrid.Columns[1].HeaderText = "Item";
            this.mappingGrid.Location = new Point(348, 30);
            this.mappingGrid.Name = "mappingGrid";
            this.mappingGrid.ReadOnly = true;
            this.mappingGrid.RowHeadersVisible = false;
            this.mappingGrid.Size = new Size(340, 160);
            // 
            // saveToFileButton
            // 
            this.saveToFileButton.Location = new Point(12, 204);
            this.saveToFileButton.Name = "saveToFileButton";
            this.saveToFileButton.Size = new Size(90, 23);
            this.saveToFileButton.Text = "Save to file";
            this.saveToFileButton.UseVisualStyleBackColor = true;
            this.saveToFileButton.Click += new EventHandler(this.saveToFileButton_Click);
            // 
            // copyToClipboardButton
            // 
            this.copyToClipboardButton.Location = new Point(108, 204);
            this.copyToClipboardButton.Name = "copyToClipboardButton";
            this.copyToClipboardButton.Size = new Size(110, 23);
            this.copyToClipboardButton.Text = "Copy to clipboard";
            this.copyToClipboardButton.UseVisualStyleBackColor = true;
            this.copyToClipboardButton.Click += new EventHandler(this.copyToClipboardButton_Click);
            // 
            // yesButton
            // 
            this.yesButton.DialogResult = DialogResult.Yes;
            this.yesButton.Location = new Point(532, 204);
            this.yesButton.Name = "yesButton";
            this.yesButton.Size = new Size(75, 23);
            this.yesButton.Text = "Continue";
            this.yesButton.UseVisualStyleBackColor = true;
            // 
            // noButton
            // 
            this.noButton.DialogResult = DialogResult.No;
            this.noButton.Location = new Point(613, 204);
            this.noButton.Name = "noButton";
            this.noButton.Size = new Size(75, 23);
            this.noButton.Text = "Cancel";
            this.noButton.UseVisualStyleBackColor = true;
            // 
            // ShowDataSourceDifferenceDialog
            // 
            this.AcceptButton = this.yesButton;
            this.CancelButton = this.noButton;
            this.ClientSize = new Size(700, 239);
            this.Controls.Add(this.addedLabel);
            this.Controls.Add(this.addedListBox);
            this.Controls.Add(this.droppedLabel);
            this.Controls.Add(this.droppedListBox);
            this.Controls.Add(this.mappingLabel);
            this.Controls.Add(this.mappingGrid);
            this.Controls.Add(this.saveToFileButton);
            this.Controls.Add(this.copyToClipboardButton);
            this.Controls.Add(this.yesButton);
            this.Controls.Add(this.noButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ShowDataSourceDifferenceDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Source Data Columns Have Changed";
            ((System.ComponentModel.ISupportInitialize)(this.mappingGrid)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
