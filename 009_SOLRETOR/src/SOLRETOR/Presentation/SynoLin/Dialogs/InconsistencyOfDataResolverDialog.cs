/*
 * Shows a data source's added and dropped columns and the mapping rules they affect, and lets the
 * user pair each added column with a dropped one through a combo box column. The constructor fills
 * the lists and grids, then calls InitDataGridView, which seeds the availability map and hooks the
 * grid's editing event. Each committed combo choice runs ComboBox_SelectedIndexChanged, which
 * checks the layer prefix, toggles availability in allowedReplacingDicktionary and calls
 * UpdateDataSource, so a dropped column picked in one row leaves the other rows' lists.
 * ReplacementDictionary reads the final pairings, and both report buttons build the same report
 * text.
 */
using SOLRETOR.Business;
using SOLRETOR.Common.Helpers;
using SOLRETOR.Presentation.SynoLin.Controls.ProgressiveLoader;
using SOLRETOR.Presentation.SynoLin.Helpers;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace SOLRETOR.Presentation.SynoLin.Dialogs
{
    public class InconsistencyOfDataResolverDialog : Form
    {
        /// <summary>
        /// Kept only to pass to the report builder.
        /// </summary>
        private RSTranslatorControllerState controllerState;

        private RSTranslatorLayerManager layerManager;

        /// <summary>
        /// Stored so each report click can rebuild the deleted-items list.
        /// </summary>
        private IEnumerable<UpdateMappingDescriptor> updatedMappingItems;

        /// <summary>
        /// Copy of the added names, used only by the report.
        /// </summary>
        private List<string> newItems;

        private List<string> deletedItems;

        private IContainer components;
        private TableLayoutPanel tableLayoutPanel;
        private Panel panel1;
        private Panel panel5;
        private Panel panel2;
        private Panel panel4;
        private Button btnNo;
        private Button btnYes;
        private Panel panel6;
        private ProgressiveLoaderErrorHeader progressiveLoaderErrorHeader;
        private ListBox lstBoxDropped;
        private Label lblDropped;
        private ListBox lstBoxAdded;
        private Label lblNewInCSV;
        private Label lblMsg;
        private Label lblMappingToDel;
        private DataGridView dataGridMappingToDelete;
        private DataGridViewTextBoxColumn Type;
        private DataGridViewTextBoxColumn Item;
        private Panel panel7;
        private Panel panel3;
        private Button saveToFileButton;
        private Button copyToClipboardButton;
        private Label label1;
        private DataGridView dataGridViewReplacing;
        private DataGridViewTextBoxColumn addedColumn;
        private DataGridViewComboBoxColumn oldColumn;

        /// <summary>
        /// Built fresh on each read: maps each row's added name (cell 0) to its chosen dropped name
        /// (cell 1) and skips rows left at NONE. Rows "L\A"→"L\B" and "L\C"→none give {"L\A":
        /// "L\B"}. If two rows carry the same added name, Add throws ArgumentException.
        /// </summary>
        public Dictionary<string, string> ReplacementDictionary
        {
            get
            {
                Dictionary<string, string> tempDictionary = new Dictionary<string, string>();
                foreach (DataGridViewRow row in dataGridViewReplacing.Rows)
                {
                    // Every row gets NONE in InitDataGridView, so both cells hold a value here.
                    string deletedValue = row.Cells[0].Value.ToString();
                    string updatedValue = row.Cells[1].Value.ToString();
                    if (updatedValue != NONE)
                    {
                        tempDictionary.Add(deletedValue, updatedValue);
                    }
                }

                return tempDictionary;
            }
        }

        /// <summary>
        /// Column-level list that UpdateDataSource clears and refills in place.
        /// </summary>
        List<string> allowedReplacingDataSource = new List<string>();

        /// <summary>
        /// Maps NONE and every dropped name to whether it is still free to pick. Entries are only
        /// toggled, never removed, so the key set stays the one built in InitDataGridView.
        /// </summary>
        Dictionary<string, bool> allowedReplacingDicktionary = new Dictionary<string, bool>();

        /// <summary>
        /// Sentinel for "no replacement"; it sits first in every list, and CheckLayerMatch lets it
        /// pass.
        /// </summary>
        string NONE = "none";

        /// <summary>
        /// Builds the controls only; the data fields stay null, so the report buttons depend on the
        /// other constructor.
        /// </summary>
        public InconsistencyOfDataResolverDialog()
        {
            InitializeComponent();
        }

        public InconsistencyOfDataResolverDialog(IEnumerable<string> newInDataSource, IEnumerable<string> deletedFromDataSource, IEnumerable<UpdateMappingDescriptor> mappingItems, string caption, string textBoxText, RSTranslatorControllerState controllerState, RSTranslatorLayerManager layerManager)
        {
            InitializeComponent();

            newItems = new List<string>();
            deletedItems = new List<string>();
            newItems.AddRange(newInDataSource);
            deletedItems.AddRange(deletedFromDataSource);

            foreach (string item in newInDataSource)
            {
                this.lstBoxAdded.Items.Add(item);
            }
            foreach (string item in deletedFromDataSource)
            {
                this.lstBoxDropped.Items.Add(item);
            }

            // Each affected mapping becomes one row: its type name and the mapped row.
            foreach (var mappingDatum in mappingItems)
            {
                var typeName = SynchronizationHelper.GetSynchronizationMappingTypeNameByType(mappingDatum.CleaningType);
                dataGridMappingToDelete.Rows.Add(new object[] { typeName, mappingDatum.MappedRow });
            }


            // With no affected mappings, the label and grid are hidden.
            var mappingIsNeeded = mappingItems.Count() > 0;
            lblMappingToDel.Visible = mappingIsNeeded;
            dataGridMappingToDelete.Visible = mappingIsNeeded;


            lblMsg.Text = $"Press continue to accept changes, or cancel to break loading";
            this.Text = caption;

            this.progressiveLoaderErrorHeader.TextBoxText = textBoxText;
            this.controllerState = controllerState;
            this.layerManager = layerManager;
            this.updatedMappingItems = mappingItems;

            // Must follow InitializeComponent, because it uses oldColumn and
            // dataGridViewReplacing.
            InitDataGridView(newInDataSource, deletedFromDataSource);
        }

        /// <summary>
        /// NONE goes first, so index 0 of any list is NONE, which the reject branch in
        /// ComboBox_SelectedIndexChanged relies on. Each new row starts at NONE, and its Tag keeps
        /// the last committed choice so a later change can free it.
        /// </summary>
        public void InitDataGridView(IEnumerable<string> newInDataSource, IEnumerable<string> deletedFromDataSource)
        {
            var temp = new List<string>();
            temp.Add(NONE);
            temp.AddRange(deletedFromDataSource);
            allowedReplacingDataSource = temp;
            oldColumn.DataSource = allowedReplacingDataSource;

            foreach (var item in allowedReplacingDataSource)
            {
                allowedReplacingDicktionary[item] = true;
            }


            foreach (var item in newInDataSource)
            {
                this.dataGridViewReplacing.Rows.Add(item);
                var cell = (this.dataGridViewReplacing.Rows[this.dataGridViewReplacing.Rows.Count - 1].Cells[1] as DataGridViewComboBoxCell);
                cell.Value = NONE;
                cell.Tag = NONE;
            }

            // Add an event handler to handle item selection change
            dataGridViewReplacing.EditingControlShowing += DataGridViewReplacing_EditingControlShowing;
        }

        /// <summary>
        /// The grid reuses one ComboBox editor across cells. Removing the handler before adding it
        /// keeps the editor subscribed once, however often it is shown.
        /// </summary>
        private void DataGridViewReplacing_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            var combo = e.Control as ComboBox;
            if (combo != null)
            {
                combo.SelectionChangeCommitted -= new System.EventHandler(this.ComboBox_SelectedIndexChanged);
                combo.SelectionChangeCommitted += new System.EventHandler(this.ComboBox_SelectedIndexChanged);
            }
        }

        /// <summary>
        /// Runs on a committed dropdown choice and finds the edited row through the grid's current
        /// cell.
        /// </summary>
        private void ComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            var cell = this.dataGridViewReplacing.CurrentCellAddress;
            DataGridViewComboBoxCell comboCell = (DataGridViewComboBoxCell)this.dataGridViewReplacing.Rows[cell.Y].Cells[1];
            var newItemCell = this.dataGridViewReplacing.Rows[cell.Y].Cells[0];
            var comboBox = (ComboBox)sender;
            // The editor's Text is read because the new choice is not yet committed to the cell.
            var comboBoxSelectedValue = comboBox.Text;
            var comboBoxPreviousValue = comboCell.Tag.ToString();

            // Check if the selected value is not null and different from the previous value
            if (
                string.IsNullOrEmpty(comboBoxSelectedValue) ||
                comboBoxPreviousValue == comboBoxSelectedValue
                )
            {
                return;
            }

            // Pairs from different layers are refused: for example "Holdings\X" with
            // "Securities\Y".
            var hasSameLayer = CheckLayerMatch(newItemCell.Value.ToString(), comboBoxSelectedValue);

            // Rejected: the editor is set back to NONE (index 0), and the previous choice is freed
            // so other rows can pick it again.
            if (!hasSameLayer)
            {
                comboBox.SelectedIndex = 0;
                comboCell.Tag = NONE;
                allowedReplacingDicktionary[comboBoxPreviousValue] = true;
                allowedReplacingDicktionary[NONE] = true;
                this.UpdateDataSource();
                return;
            }

            // The row's old choice is freed before the new one is taken, so switching from B to C
            // gives B back to the other rows.
            if (!allowedReplacingDicktionary[comboBoxPreviousValue])
            {
                allowedReplacingDicktionary[comboBoxPreviousValue] = true;
            }


            comboCell.Tag = comboBoxSelectedValue;
            // NONE is never marked taken, so every row can keep it.
            if (comboBoxSelectedValue != NONE)
            {
                allowedReplacingDicktionary[comboBoxSelectedValue] = false;
            }


            UpdateDataSource();
        }

        /// <summary>
        /// Rebuilds the shared dropdown list from the availability map. Reassigning DataSource
        /// makes the column pick up the change; each row then gets its own list.
        /// </summary>
        private void UpdateDataSource()
        {
            // A new list resets the edited cell's editor to the cell's value, so the choice is
            // committed first.
            dataGridViewReplacing.CommitEdit(DataGridViewDataErrorContexts.Commit);

            allowedReplacingDataSource.Clear();
            foreach (var item in allowedReplacingDicktionary)
            {
                if (item.Value)
                {
                    allowedReplacingDataSource.Add(item.Key);
                }
            }
            oldColumn.DataSource = allowedReplacingDataSource;

            // Each row's list also keeps that row's own choice, so its current value stays valid.
            foreach (DataGridViewRow row in dataGridViewReplacing.Rows)
            {
                var rowCell = (DataGridViewComboBoxCell)row.Cells[1];
                var rowChoice = rowCell.Tag?.ToString();
                rowCell.DataSource = allowedReplacingDicktionary.Where(x => x.Value || x.Key == rowChoice).Select(x => x.Key).ToList();
            }
        }

        /// <summary>
        /// Returns true for NONE or when both values share the text before the first backslash; a
        /// value with no backslash counts whole as its layer. "Holdings\Price" vs
        /// "Securities\Price" compares "Holdings" with "Securities", shows the message and returns
        /// false.
        /// </summary>
        private bool CheckLayerMatch(string firstValue, string secondValue)
        {
            if (secondValue == NONE)
            {
                return true;
            }

            var firstLayer = firstValue.Split(new char[] { '\\' }).First();
            var secondLayer = secondValue.Split(new char[] { '\\' }).First();

            if (firstLayer == secondLayer)
            {
                return true;
            }

            MessageBox.Show("Mapping Holdings/column<->Securities/columns is not allowed");
            return false;
        }

        /// <summary>
        /// Builds the report from the stored lists and mapping items against the layer active at
        /// click time, then hands it to the builder to save.
        /// </summary>
        private void saveToFileButton_Click(object sender, System.EventArgs e)
        {
            var deletedItemsWithType = SynchronizationHelper.GetItemsWithDeletedList(this.updatedMappingItems, layerManager.ActiveLayer);
            var reportContent = SynchronizationReportBuilder.BuildReport(this.newItems, this.deletedItems, deletedItemsWithType, controllerState);
            SynchronizationReportBuilder.SaveReportToFile(controllerState, reportContent);
        }

        /// <summary>
        /// Same report text as saveToFileButton_Click, put on the clipboard.
        /// </summary>
        private void copyToClipboardButton_Click(object sender, System.EventArgs e)
        {
            var deletedItemsWithType = SynchronizationHelper.GetItemsWithDeletedList(this.updatedMappingItems, layerManager.ActiveLayer);
            var reportContent = SynchronizationReportBuilder.BuildReport(this.newItems, this.deletedItems, deletedItemsWithType, controllerState);
            Clipboard.SetText(reportContent);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out four table rows: header, grids and lists, warning text, and buttons. Continue
        /// and Cancel set DialogResult Yes and No, so when the dialog is shown modally either
        /// button closes it with that result.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel = new TableLayoutPanel();
            this.panel1 = new Panel();
            this.panel5 = new Panel();
            this.dataGridViewReplacing = new DataGridView();
            this.addedColumn = new DataGridViewTextBoxColumn();
            this.oldColumn = new DataGridViewComboBoxColumn();
            this.dataGridMappingToDelete = new DataGridView();
            this.Type = new DataGridViewTextBoxColumn();
            this.Item = new DataGridViewTextBoxColumn();
            this.lblMappingToDel = new Label();
            this.lstBoxDropped = new ListBox();
            this.lblDropped = new Label();
            this.lstBoxAdded = new ListBox();
            this.lblNewInCSV = new Label();
            this.panel2 = new Panel();
            this.lblMsg = new Label();
            this.label1 = new Label();
            this.panel4 = new Panel();
            this.panel7 = new Panel();
            this.saveToFileButton = new Button();
            this.copyToClipboardButton = new Button();
            this.panel3 = new Panel();
            this.btnNo = new Button();
            this.btnYes = new Button();
            this.panel6 = new Panel();
            this.progressiveLoaderErrorHeader = new ProgressiveLoaderErrorHeader();
            this.tableLayoutPanel.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel5.SuspendLayout();
            ((ISupportInitialize)(this.dataGridViewReplacing)).BeginInit();
            ((ISupportInitialize)(this.dataGridMappingToDelete)).BeginInit();
            this.panel2.SuspendLayout();
            this.panel4.SuspendLayout();
            this.panel7.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panel6.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.AutoSize = true;
            this.tableLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel.ColumnCount = 1;
            this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel.Controls.Add(this.panel1, 0, 1);
            this.tableLayoutPanel.Controls.Add(this.panel2, 0, 2);
            this.tableLayoutPanel.Controls.Add(this.panel4, 0, 3);
            this.tableLayoutPanel.Controls.Add(this.panel6, 0, 0);
            this.tableLayoutPanel.Dock = DockStyle.Fill;
            this.tableLayoutPanel.Location = new Point(0, 0);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 4;
            this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 90F));
            this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 150F));
            this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 45F));
            this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            this.tableLayoutPanel.Size = new Size(748, 352);
            this.tableLayoutPanel.TabIndex = 0;
            // 
            // panel1
            // 
            this.panel1.AutoSize = true;
            this.panel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.panel1.Controls.Add(this.panel5);
            this.panel1.Dock = DockStyle.Fill;
            this.panel1.Location = new Point(3, 93);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(742, 144);
            this.panel1.TabIndex = 0;
            // 
            // panel5
            // 
            this.panel5.AutoSize = true;
            this.panel5.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.panel5.Controls.Add(this.dataGridViewReplacing);
            this.panel5.Controls.Add(this.dataGridMappingToDelete);
            this.panel5.Controls.Add(this.lblMappingToDel);
            this.panel5.Controls.Add(this.lstBoxDropped);
            this.panel5.Controls.Add(this.lblDropped);
            this.panel5.Controls.Add(this.lstBoxAdded);
            this.panel5.Controls.Add(this.lblNewInCSV);
            this.panel5.Dock = DockStyle.Fill;
            this.panel5.Location = new Point(0, 0);
            this.panel5.Name = "panel5";
            this.panel5.Size = new Size(742, 144);
            this.panel5.TabIndex = 0;
            // 
            // dataGridViewReplacing
            // 
            this.dataGridViewReplacing.AllowUserToAddRows = false;
            this.dataGridViewReplacing.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewReplacing.Columns.AddRange(new DataGridViewColumn[] {
            this.addedColumn,
            this.oldColumn});
            this.dataGridViewReplacing.Location = new Point(9, 20);
            this.dataGridViewReplacing.Name = "dataGridViewReplacing";
            this.dataGridViewReplacing.RowHeadersVisible = false;
            this.dataGridViewReplacing.Size = new Size(248, 121);
            this.dataGridViewReplacing.TabIndex = 26;
            // 
            // addedColumn
            // 
            this.addedColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.addedColumn.HeaderText = "Added";
            this.addedColumn.Name = "addedColumn";
            this.addedColumn.ReadOnly = true;
            this.addedColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // oldColumn
            // 
            this.oldColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.oldColumn.HeaderText = "Removed";
            this.oldColumn.MaxDropDownItems = 15;
            this.oldColumn.Name = "oldColumn";
            // 
            // dataGridMappingToDelete
            // 
            this.dataGridMappingToDelete.AllowUserToAddRows = false;
            this.dataGridMappingToDelete.AllowUserToDeleteRows = false;
            this.dataGridMappingToDelete.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            this.dataGridMappingToDelete.BackgroundColor = SystemColors.ButtonFace;
            this.dataGridMappingToDelete.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridMappingToDelete.Columns.AddRange(new DataGridViewColumn[] {
            this.Type,
            this.Item});
            this.dataGridMappingToDelete.Location = new Point(400, 23);
            this.dataGridMappingToDelete.Name = "dataGridMappingToDelete";
            this.dataGridMappingToDelete.ReadOnly = true;
            this.dataGridMappingToDelete.RowHeadersVisible = false;
            this.dataGridMappingToDelete.Size = new Size(334, 121);
            this.dataGridMappingToDelete.TabIndex = 25;
            // 
            // Type
            // 
            this.Type.HeaderText = "Type";
            this.Type.Name = "Type";
            this.Type.ReadOnly = true;
            this.Type.Width = 56;
            // 
            // Item
            // 
            this.Item.HeaderText = "Item";
            this.Item.Name = "Item";
            this.Item.ReadOnly = true;
            this.Item.Width = 52;
            // 
            // lblMappingToDel
            // 
            this.lblMappingToDel.AutoSize = true;
            this.lblMappingToDel.Location = new Point(397, 6);
            this.lblMappingToDel.Name = "lblMappingToDel";
            this.lblMappingToDel.Size = new Size(122, 13);
            this.lblMappingToDel.TabIndex = 24;
            this.lblMappingToDel.Text = "Mapping items to delete:";
            // 
            // lstBoxDropped
            // 
            this.lstBoxDropped.FormattingEnabled = true;
            this.lstBoxDropped.Location = new Point(263, 20);
            this.lstBoxDropped.Name = "lstBoxDropped";
            this.lstBoxDropped.Size = new Size(131, 121);
            this.lstBoxDropped.TabIndex = 22;
            // 
            // lblDropped
            // 
            this.lblDropped.AutoSize = true;
            this.lblDropped.Location = new Point(260, 6);
            this.lblDropped.Name = "lblDropped";
            this.lblDropped.Size = new Size(118, 13);
            this.lblDropped.TabIndex = 21;
            this.lblDropped.Text = "Columns were dropped:";
            // 
            // lstBoxAdded
            // 
            this.lstBoxAdded.Enabled = false;
            this.lstBoxAdded.FormattingEnabled = true;
            this.lstBoxAdded.Location = new Point(9, 23);
            this.lstBoxAdded.Name = "lstBoxAdded";
            this.lstBoxAdded.Size = new Size(178, 121);
            this.lstBoxAdded.TabIndex = 20;
            this.lstBoxAdded.Visible = false;
            // 
            // lblNewInCSV
            // 
            this.lblNewInCSV.AutoSize = true;
            this.lblNewInCSV.Location = new Point(6, 6);
            this.lblNewInCSV.Name = "lblNewInCSV";
            this.lblNewInCSV.Size = new Size(109, 13);
            this.lblNewInCSV.TabIndex = 19;
            this.lblNewInCSV.Text = "Columns were added:";
            // 
            // panel2
            // 
            this.panel2.AutoSize = true;
            this.panel2.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.panel2.Controls.Add(this.lblMsg);
            this.panel2.Controls.Add(this.label1);
            this.panel2.Dock = DockStyle.Fill;
            this.panel2.Location = new Point(3, 243);
            this.panel2.Name = "panel2";
            this.panel2.Size = new Size(742, 39);
            this.panel2.TabIndex = 1;
            // 
            // lblMsg
            // 
            this.lblMsg.AutoSize = true;
            this.lblMsg.Dock = DockStyle.Fill;
            this.lblMsg.Enabled = false;
            this.lblMsg.Location = new Point(0, 0);
            this.lblMsg.Name = "lblMsg";
            this.lblMsg.Size = new Size(0, 13);
            this.lblMsg.TabIndex = 0;
            this.lblMsg.Visible = false;
            // 
            // label1
            // 
            this.label1.Dock = DockStyle.Fill;
            this.label1.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new Size(742, 39);
            this.label1.TabIndex = 17;
            this.label1.Text = "By pressing the \"Continue\" button Mapping Rules may be damaged. A copy will be created. Details of affected rules can be viewed by saving report to file or clipboard.";
            // 
            // panel4
            // 
            this.panel4.AutoSize = true;
            this.panel4.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.panel4.Controls.Add(this.panel7);
            this.panel4.Controls.Add(this.panel3);
            this.panel4.Dock = DockStyle.Fill;
            this.panel4.Location = new Point(3, 288);
            this.panel4.Name = "panel4";
            this.panel4.Size = new Size(742, 61);
            this.panel4.TabIndex = 2;
            // 
            // panel7
            // 
            this.panel7.Controls.Add(this.saveToFileButton);
            this.panel7.Controls.Add(this.copyToClipboardButton);
            this.panel7.Dock = DockStyle.Left;
            this.panel7.Location = new Point(0, 0);
            this.panel7.Name = "panel7";
            this.panel7.Size = new Size(207, 61);
            this.panel7.TabIndex = 20;
            // 
            // saveToFileButton
            // 
            this.saveToFileButton.Location = new Point(9, 0);
            this.saveToFileButton.Name = "saveToFileButton";
            this.saveToFileButton.Size = new Size(75, 23);
            this.saveToFileButton.TabIndex = 20;
            this.saveToFileButton.Text = "Save to file";
            this.saveToFileButton.UseVisualStyleBackColor = true;
            this.saveToFileButton.Click += new System.EventHandler(this.saveToFileButton_Click);
            // 
            // copyToClipboardButton
            // 
            this.copyToClipboardButton.Location = new Point(90, 0);
            this.copyToClipboardButton.Name = "copyToClipboardButton";
            this.copyToClipboardButton.Size = new Size(102, 23);
            this.copyToClipboardButton.TabIndex = 19;
            this.copyToClipboardButton.Text = "Copy to clipboard";
            this.copyToClipboardButton.UseVisualStyleBackColor = true;
            this.copyToClipboardButton.Click += new System.EventHandler(this.copyToClipboardButton_Click);
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.btnNo);
            this.panel3.Controls.Add(this.btnYes);
            this.panel3.Dock = DockStyle.Right;
            this.panel3.Location = new Point(577, 0);
            this.panel3.Name = "panel3";
            this.panel3.Size = new Size(165, 61);
            this.panel3.TabIndex = 19;
            // 
            // btnNo
            // 
            this.btnNo.DialogResult = DialogResult.No;
            this.btnNo.Location = new Point(87, 0);
            this.btnNo.Name = "btnNo";
            this.btnNo.Size = new Size(75, 23);
            this.btnNo.TabIndex = 15;
            this.btnNo.Text = "Cancel";
            this.btnNo.UseVisualStyleBackColor = true;
            // 
            // btnYes
            // 
            this.btnYes.DialogResult = DialogResult.Yes;
            this.btnYes.Location = new Point(0, 0);
            this.btnYes.Name = "btnYes";
            this.btnYes.Size = new Size(75, 23);
            this.btnYes.TabIndex = 14;
            this.btnYes.Text = "Continue";
            this.btnYes.UseVisualStyleBackColor = true;
            // 
            // panel6
            // 
            this.panel6.AutoSize = true;
            this.panel6.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.panel6.Controls.Add(this.progressiveLoaderErrorHeader);
            this.panel6.Dock = DockStyle.Fill;
            this.panel6.Location = new Point(3, 3);
            this.panel6.Name = "panel6";
            this.panel6.Size = new Size(742, 84);
            this.panel6.TabIndex = 3;
            // 
            // progressiveLoaderErrorHeader
            // 
            this.progressiveLoaderErrorHeader.AutoSize = true;
            this.progressiveLoaderErrorHeader.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.progressiveLoaderErrorHeader.Dock = DockStyle.Fill;
            this.progressiveLoaderErrorHeader.Location = new Point(0, 0);
            this.progressiveLoaderErrorHeader.Name = "progressiveLoaderErrorHeader";
            this.progressiveLoaderErrorHeader.Size = new Size(742, 84);
            this.progressiveLoaderErrorHeader.TabIndex = 0;
            this.progressiveLoaderErrorHeader.TextBoxText = "";
            // 
            // InconsistencyOfDataResolverDialog
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.ClientSize = new Size(748, 352);
            this.Controls.Add(this.tableLayoutPanel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InconsistencyOfDataResolverDialog";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Error";
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel5.ResumeLayout(false);
            this.panel5.PerformLayout();
            ((ISupportInitialize)(this.dataGridViewReplacing)).EndInit();
            ((ISupportInitialize)(this.dataGridMappingToDelete)).EndInit();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.panel4.ResumeLayout(false);
            this.panel7.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.panel6.ResumeLayout(false);
            this.panel6.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
