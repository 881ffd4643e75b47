/*
 * A dockable panel that lists the active state layer's calculated fields in a grid (hidden ID,
 * name, expression) and lets the user add, edit, delete, search for and drag them. Add, edit and
 * delete open CalculatedFieldsItemDialog or call the active layer directly; within this class the
 * grid is rebuilt only by BindCalculatedFields, which runs through UpdateMapping when the layer
 * manager raises LayerChangedEvent. The search methods share two fields, the last match list and
 * the index of the selected match, and any change of the search text resets them. A single left
 * mouse press hands the grid to the base class's HandleDragDrop, which reads IDs from the hidden
 * column.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using SOLRETOR.Presentation.SynoLin.Forms;
using SOLRETOR.Data;
using SOLRETOR.Presentation.SynoLin.Dialogs;
using SOLRETOR.Data.Enums;
using WeifenLuo.WinFormsUI.Docking;
using SOLRETOR.Presentation.SynoLin.Helpers;
using static SOLRETOR.Data.RSTranslatorControllerStateDO;
using SOLRETOR.Business;
using SOLRETOR.Business.StateLayers;

namespace RSTranslator.Forms.FloatingDockContents
{
    public class CalculatedFieldsDockContent : DataGridDockContentBase
    {
        /// <summary>
        /// Column 0 is the hidden ID column holding the ID as text; edit, delete, drag and search
        /// all read it to find the field a row stands for.
        /// </summary>
        private System.Windows.Forms.DataGridView calcFieldsDataGrid;
        private SOLRETOR.Presentation.SynoLin.Controls.SearchControl.SearchControl calculatedFieldsSearchTextBox;
        private System.Windows.Forms.Button removeButton;
        private System.Windows.Forms.Button editButton;
        private System.Windows.Forms.Button addButton;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;

        public DataGridView CalculatedFieldsDataGrid
        {
            get { return this.calcFieldsDataGrid; }
            private set { this.calcFieldsDataGrid = value; }
        }

        /// <summary>
        /// Matches from the last search, in the order the layer returned them; null until a search
        /// runs, and reset to null whenever the search text changes.
        /// </summary>
        private List<CalculatedFieldsRow> calculatedFieldsToSearchFor;
        /// <summary>
        /// Position of the selected match in calculatedFieldsToSearchFor; it wraps back to 0 after
        /// the last match.
        /// </summary>
        private int calculatedFieldToSearchForCurrentIndex;
        private SynoLinMDIChildForm childForm;
        private System.Windows.Forms.DataGridViewTextBoxColumn FieldExpressionIDColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn FieldExpressionNameColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn FieldExpressionValueColumn;
        /// <summary>
        /// Every read and write goes to ActiveLayer as it is at the moment of the call, so a layer
        /// switch changes what the grid shows and edits.
        /// </summary>
        private RSTranslatorLayerManager layerManager;

        /// <summary>
        /// The grid stays empty until the first LayerChangedEvent or an outside call to
        /// BindCalculatedFields.
        /// </summary>
        public CalculatedFieldsDockContent(SynoLinMDIChildForm childForm, RSTranslatorLayerManager layerManager)
        {
            InitializeComponent();

            this.layerManager = layerManager;
            this.childForm = childForm;
            this.layerManager.LayerChangedEvent += new EventHandler<LayerChangedEventArgs>(LayerManager_LayerChangedEvent);
        }

        /// <summary>
        /// Clears the grid first, so an empty list leaves it empty rather than stale. Each ID is
        /// stored as a string, which SelectCalculatedFieldInGrid compares as text and the edit,
        /// delete and drag code turns back into a number with int.Parse.
        /// </summary>
        public void BindCalculatedFields()
        {
            calcFieldsDataGrid.Rows.Clear();

            List<SOLRETOR.Data.RSTranslatorControllerStateDO.CalculatedFieldsRow> calculatedFieldsRowList = this.GetActiveStateLayer()
                .GetCalculatedFields();

            if (calculatedFieldsRowList.Count == 0) 
                return;

            foreach (CalculatedFieldsRow calculatedFieldsRowListLoop in calculatedFieldsRowList)
            {
                this.calcFieldsDataGrid.Rows
                    .Add(calculatedFieldsRowListLoop.ID.ToString(),
                         calculatedFieldsRowListLoop.ColumnName,
                         calculatedFieldsRowListLoop.Expression);
            }
        }

        public void UpdateMapping()
        {
            BindCalculatedFields();

            //Refresh search text box: current selection is now "STALE"/invalid
            calculatedFieldsSearchTextBox.RefreshSearchProcess();
        }

        /// <summary>
        /// Tells the base class's HandleDragDrop which cell of a row holds the ID.
        /// </summary>
        protected override int GetIDColumnIndex()
        {
            return this.FieldExpressionIDColumn.Index;
        }

        private void LayerManager_LayerChangedEvent(object sender, LayerChangedEventArgs e)
        {
            UpdateMapping();
        }

        #region Designer Generated Code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CalculatedFieldsDockContent));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.removeButton = new System.Windows.Forms.Button();
            this.editButton = new System.Windows.Forms.Button();
            this.addButton = new System.Windows.Forms.Button();
            this.calcFieldsDataGrid = new System.Windows.Forms.DataGridView();
            this.FieldExpressionIDColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.FieldExpressionNameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.FieldExpressionValueColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.calculatedFieldsSearchTextBox = new SOLRETOR.Presentation.SynoLin.Controls.SearchControl.SearchControl();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.calcFieldsDataGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel3, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.calcFieldsDataGrid, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.calculatedFieldsSearchTextBox, 0, 1);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 35F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 37F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(349, 344);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // tableLayoutPanel3
            // 
            this.tableLayoutPanel3.ColumnCount = 3;
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33334F));
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33334F));
            this.tableLayoutPanel3.Controls.Add(this.removeButton, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.editButton, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.addButton, 0, 0);
            this.tableLayoutPanel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel3.Location = new System.Drawing.Point(3, 310);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.RowCount = 1;
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel3.Size = new System.Drawing.Size(343, 31);
            this.tableLayoutPanel3.TabIndex = 12;
            // 
            // removeButton
            // 
            this.removeButton.Dock = System.Windows.Forms.DockStyle.Fill;
            this.removeButton.Location = new System.Drawing.Point(231, 3);
            this.removeButton.Name = "removeButton";
            this.removeButton.Size = new System.Drawing.Size(109, 25);
            this.removeButton.TabIndex = 5;
            this.removeButton.Text = "Remove";
            this.removeButton.UseVisualStyleBackColor = true;
            this.removeButton.Click += new System.EventHandler(this.removeButton_Click);
            // 
            // editButton
            // 
            this.editButton.Dock = System.Windows.Forms.DockStyle.Fill;
            this.editButton.Location = new System.Drawing.Point(117, 3);
            this.editButton.Name = "editButton";
            this.editButton.Size = new System.Drawing.Size(108, 25);
            this.editButton.TabIndex = 4;
            this.editButton.Text = "Edit";
            this.editButton.UseVisualStyleBackColor = true;
            this.editButton.Click += new System.EventHandler(this.editButton_Click);
            // 
            // addButton
            // 
            this.addButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.addButton.Dock = System.Windows.Forms.DockStyle.Fill;
            this.addButton.Location = new System.Drawing.Point(3, 3);
            this.addButton.Name = "addButton";
            this.addButton.Size = new System.Drawing.Size(108, 25);
            this.addButton.TabIndex = 3;
            this.addButton.Text = "Add";
            this.addButton.UseVisualStyleBackColor = true;
            this.addButton.Click += new System.EventHandler(this.addButton_Click);
            // 
            // calcFieldsDataGrid
            // 
            this.calcFieldsDataGrid.AllowUserToAddRows = false;
            this.calcFieldsDataGrid.AllowUserToDeleteRows = false;
            this.calcFieldsDataGrid.AllowUserToResizeRows = false;
            this.calcFieldsDataGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.calcFieldsDataGrid.BackgroundColor = System.Drawing.SystemColors.ButtonFace;
            this.calcFieldsDataGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.calcFieldsDataGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.FieldExpressionIDColumn,
            this.FieldExpressionNameColumn,
            this.FieldExpressionValueColumn});
            this.calcFieldsDataGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.calcFieldsDataGrid.Location = new System.Drawing.Point(8, 8);
            this.calcFieldsDataGrid.Margin = new System.Windows.Forms.Padding(8, 8, 8, 0);
            this.calcFieldsDataGrid.MultiSelect = false;
            this.calcFieldsDataGrid.Name = "calcFieldsDataGrid";
            this.calcFieldsDataGrid.RowHeadersVisible = false;
            this.calcFieldsDataGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.calcFieldsDataGrid.Size = new System.Drawing.Size(333, 264);
            this.calcFieldsDataGrid.TabIndex = 10;
            this.calcFieldsDataGrid.DoubleClick += new System.EventHandler(this.calculatedFieldsDataGrid_DoubleClick);
            this.calcFieldsDataGrid.KeyDown += new System.Windows.Forms.KeyEventHandler(this.calculatedFieldsDataGrid_KeyDown);
            this.calcFieldsDataGrid.MouseDown += new System.Windows.Forms.MouseEventHandler(this.calcFieldsDataGrid_MouseDown);
            // 
            // FieldExpressionIDColumn
            // 
            this.FieldExpressionIDColumn.HeaderText = "ID";
            this.FieldExpressionIDColumn.MinimumWidth = 100;
            this.FieldExpressionIDColumn.Name = "FieldExpressionIDColumn";
            this.FieldExpressionIDColumn.ReadOnly = true;
            this.FieldExpressionIDColumn.Visible = false;
            // 
            // FieldExpressionNameColumn
            // 
            this.FieldExpressionNameColumn.HeaderText = "Expression Name";
            this.FieldExpressionNameColumn.Name = "FieldExpressionNameColumn";
            this.FieldExpressionNameColumn.ReadOnly = true;
            // 
            // FieldExpressionValueColumn
            // 
            this.FieldExpressionValueColumn.FillWeight = 81.21828F;
            this.FieldExpressionValueColumn.HeaderText = "Value";
            this.FieldExpressionValueColumn.Name = "FieldExpressionValueColumn";
            this.FieldExpressionValueColumn.ReadOnly = true;
            // 
            // calculatedFieldsSearchTextBox
            // 
            this.calculatedFieldsSearchTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.calculatedFieldsSearchTextBox.Location = new System.Drawing.Point(3, 275);
            this.calculatedFieldsSearchTextBox.Name = "calculatedFieldsSearchTextBox";
            this.calculatedFieldsSearchTextBox.Size = new System.Drawing.Size(343, 29);
            this.calculatedFieldsSearchTextBox.TabIndex = 11;
            this.calculatedFieldsSearchTextBox.SearchContinuePressed += new System.EventHandler(this.searchControl_SearchContinuePressed);
            this.calculatedFieldsSearchTextBox.SearchTextChanged += new System.EventHandler(this.searchControl_SearchTextChanged);
            // 
            // CalculatedFieldsDockContent
            // 
            this.ClientSize = new System.Drawing.Size(349, 344);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "CalculatedFieldsDockContent";
            this.Text = "Calculated Fields";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.calcFieldsDataGrid)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// The add, edit and delete paths only change the layer; none of them rebinds the grid
        /// here.
        /// </summary>
        private void addButton_Click(object sender, EventArgs e)
        {
            AddCalculatedFieldType();
        }

        /// <summary>
        /// Opens the dialog with an empty name and value; only OK adds the field, and Cancel
        /// changes nothing.
        /// </summary>
        private void AddCalculatedFieldType()
        {
            CalculatedFieldsItemDialog calculatedFieldsItemDialog = 
                new CalculatedFieldsItemDialog(this.GetActiveStateLayer(), string.Empty, string.Empty);

            if (calculatedFieldsItemDialog.ShowDialog() == DialogResult.OK)
            {
                layerManager.ActiveLayer.AddCalculatedField(calculatedFieldsItemDialog.FieldName, calculatedFieldsItemDialog.FieldValue);
            }
        }
        
        private void editButton_Click(object sender, EventArgs e)
        {
            EditCalculatedField();
        }

        /// <summary>
        /// With MultiSelect off at most one row is selected, so SelectedRows.Count - 1 is 0. For
        /// example, with one row selected showing ID "7", the dialog opens prefilled with that
        /// row's name and expression, and OK updates field 7 with whatever the user entered.
        /// </summary>
        private void EditCalculatedField()
        {
            if (this.calcFieldsDataGrid.SelectedRows.Count == 0 || this.calcFieldsDataGrid.Rows.Count == 0)
            {
                return;
            }

            int calculatedFieldID = int.Parse(calcFieldsDataGrid.SelectedRows[calcFieldsDataGrid.SelectedRows.Count - 1]
                .Cells[this.FieldExpressionIDColumn.Index].Value.ToString());
            string fieldExpressionName = calcFieldsDataGrid.SelectedRows[calcFieldsDataGrid.SelectedRows.Count - 1]
                .Cells[this.FieldExpressionNameColumn.Index].Value.ToString();
            string fieldExpressionValue = calcFieldsDataGrid.SelectedRows[calcFieldsDataGrid.SelectedRows.Count - 1]
                .Cells[this.FieldExpressionValueColumn.Index].Value.ToString();

            CalculatedFieldsItemDialog calculatedFieldsItemDialog = 
                new CalculatedFieldsItemDialog(this.GetActiveStateLayer(), fieldExpressionName, fieldExpressionValue);

            if (calculatedFieldsItemDialog.ShowDialog() == DialogResult.OK)
            {
                layerManager.ActiveLayer.UpdateCalculatedField(calculatedFieldID,
                    calculatedFieldsItemDialog.FieldName,
                    calculatedFieldsItemDialog.FieldValue);
            }
        }

        private void removeButton_Click(object sender, EventArgs e)
        {
            if (this.calcFieldsDataGrid.SelectedRows.Count == 0 || this.calcFieldsDataGrid.Rows.Count == 0)
            {
                return;
            }

            DeleteCalculatedField();
        }

        /// <summary>
        /// Reached from the Remove button and from the Delete key, so it repeats the selection
        /// check; nothing here asks the user to confirm.
        /// </summary>
        private void DeleteCalculatedField()
        {
            if (this.calcFieldsDataGrid.SelectedRows.Count == 0 || this.calcFieldsDataGrid.Rows.Count == 0)
            {
                return;
            }

            int calculatedFieldID = int.Parse(calcFieldsDataGrid.SelectedRows[calcFieldsDataGrid.SelectedRows.Count - 1]
                .Cells[this.FieldExpressionIDColumn.Index].Value.ToString());

            layerManager.ActiveLayer.DeleteCalculatedField(calculatedFieldID, true);
        }

        #region Search methods

        private void searchControl_SearchContinuePressed(object sender, EventArgs e)
        {
            SearchForCalculatedFieldContinue();
        }

        private void searchControl_SearchPressed(object sender, EventArgs e)
        {
            SearchForCalculatedFieldAndDescription(calculatedFieldsSearchTextBox.SearchText);
        }

        /// <summary>
        /// Dropping the match list makes the next Continue press run a fresh search for the new
        /// text.
        /// </summary>
        private void searchControl_SearchTextChanged(object sender, EventArgs e)
        {
            calculatedFieldsToSearchFor = null;
            calculatedFieldToSearchForCurrentIndex = 0;
            this.calcFieldsDataGrid.ClearSelection();
        }

        /// <summary>
        /// The first press runs a search; later presses move through the matches in a cycle. For
        /// example, with 3 matches and the index at 2, the index becomes 3, is reset to 0, and the
        /// first match is selected again.
        /// </summary>
        private void SearchForCalculatedFieldContinue()
        {
            //First search? We have to search for it
            if (calculatedFieldsToSearchFor == null || calculatedFieldsToSearchFor.Count == 0)
            {
                SearchForCalculatedFieldAndDescription(calculatedFieldsSearchTextBox.SearchText);
            }
            else
            {
                calculatedFieldToSearchForCurrentIndex++;
                if (calculatedFieldToSearchForCurrentIndex >= calculatedFieldsToSearchFor.Count())
                {
                    calculatedFieldToSearchForCurrentIndex = 0;
                }
                SelectCalculatedFieldInGrid(calculatedFieldsToSearchFor[calculatedFieldToSearchForCurrentIndex]);
            }
        }

        /// <summary>
        /// Selection and search state are cleared before searching, so empty text or no match
        /// leaves nothing selected.
        /// </summary>
        private void SearchForCalculatedFieldAndDescription(string textToSearch)
        {
            calculatedFieldsToSearchFor = null;
            calculatedFieldToSearchForCurrentIndex = 0;
            this.calcFieldsDataGrid.ClearSelection();

            if (string.IsNullOrEmpty(textToSearch))
            {
                return;
            }

            calculatedFieldsToSearchFor = this.GetActiveStateLayer().SearchForCalculatedField(textToSearch);

            if (calculatedFieldsToSearchFor == null || calculatedFieldsToSearchFor.Count == 0)
            {
                return;
            }

            SelectCalculatedFieldInGrid(calculatedFieldsToSearchFor.First());
        }

        /// <summary>
        /// Linear scan comparing the row's ID text with column 0; a match whose ID is not in the
        /// grid selects nothing.
        /// </summary>
        private void SelectCalculatedFieldInGrid(CalculatedFieldsRow row)
        {
            if (row == null)
            {
                return;
            }

            DataGridViewRowCollection rows = this.calcFieldsDataGrid.Rows;

            for (int i = 0; i < rows.Count; i++)
            {
                // Column 2 is made current rather than column 0 because the ID column is hidden,
                // and a hidden cell cannot become the current cell.
                if (rows[i].Cells[0].Value.Equals(row.ID.ToString()))
                {
                    rows[i].Selected = true;
                    //Make the selected row visible
                    this.calcFieldsDataGrid.CurrentCell = rows[i].Cells[2];
                    break;
                }
            }
        }

        #endregion

        /// <summary>
        /// Deletes the selected field on Delete; DeleteCalculatedField returns early when nothing
        /// is selected.
        /// </summary>
        private void calculatedFieldsDataGrid_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                DeleteCalculatedField();
            }
        }

        private void calculatedFieldsDataGrid_DoubleClick(object sender, EventArgs e)
        {
            EditCalculatedField();
        }

        /// <summary>
        /// Reads ActiveLayer anew on each call instead of caching it.
        /// </summary>
        private SOLRETOR.Business.StateLayers.StateLayer GetActiveStateLayer()
        {
            return layerManager.ActiveLayer;
        }

        private void calcFieldsDataGrid_MouseDown(object sender, MouseEventArgs e)
        {
            // Only single clicks start a drag, so a double click still reaches the DoubleClick
            // handler that opens the edit dialog.
            if (e.Button == MouseButtons.Left && e.Clicks == 1)
            {
                HandleDragDrop(calcFieldsDataGrid, e, PositionDataTreeItemMappingType.CalculatedField);
            }
        }
    }
}
