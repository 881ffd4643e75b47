using SOLRETOR.Data;
using SOLRETOR.Data.Enums;
using SOLRETOR.Presentation.SynoLin.Forms;
using SOLRETOR.Presentation.SynoLin.Helpers;
using SOLRETOR.Presentation.SynoLin.Dialogs;
using SOLRETOR.Business;
using SOLRETOR.Business.StateLayers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SOLRETOR.Common.Helpers;
using SOLRETOR.Business.Helpers;
using SOLRETOR.Presentation.SynoLin.Controls.SearchControl;
using static SOLRETOR.Data.RSTranslatorControllerStateDO;

namespace RSTranslator.Forms.FloatingDockContents
{
    partial class SourceFieldsDockContent
    {
        #region Properties and Fields

        SynoLinMDIChildForm childForm;

        List<InputDatasetColumnsRow> columnsRowsToSearchFor = null;
        int columnsRowsToSearchForCurrentIndex;
        
        SOLRETORCustomDataGridView availableFieldsDataGrid;
        
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;
        private TableLayoutPanel tableLayoutPanel1;
        private Panel panel1;
        private TableLayoutPanel tableLayoutPanel2;
        private Label label1;
        private Button changeCSVFileButton;
        private TextBox txtSourcePath;
        private ToolTip toolTipForSourceField;
        private SearchControl searchControl;
        private RSTranslatorLayerManager layerManager;
        private ContextMenuStrip popupMenuSourceFields;
        private ToolStripMenuItem popupMenuSourceFieldsAddToPositionFilter;
        private ToolStripMenuItem popupMenuSourceFieldsAddToGlobalFilter;
        private DataGridViewTextBoxColumn AvailableFieldsIDColumn;
        private DataGridViewTextBoxColumn AvailableFieldsVisibleIDColumn;
        private DataGridViewTextBoxColumn AvailableFieldsFieldNameColumn;
        private DataGridViewComboBoxColumn FieldTypeColumn;
        private DataGridViewTextBoxColumn AvailableFieldsFieldTreeCount;
        private DataGridViewTextBoxColumn AvailableFieldsFilterCount;
        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// The designer generated code
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SourceFieldsDockContent));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.availableFieldsDataGrid = new SOLRETOR.Presentation.SynoLin.Helpers.SOLRETORCustomDataGridView();
            this.AvailableFieldsIDColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.AvailableFieldsVisibleIDColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.AvailableFieldsFieldNameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.FieldTypeColumn = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.AvailableFieldsFieldTreeCount = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.AvailableFieldsFilterCount = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.changeCSVFileButton = new System.Windows.Forms.Button();
            this.txtSourcePath = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.searchControl = new SOLRETOR.Presentation.SynoLin.Controls.SearchControl.SearchControl();
            this.toolTipForSourceField = new System.Windows.Forms.ToolTip(this.components);
            this.popupMenuSourceFields = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.popupMenuSourceFieldsAddToGlobalFilter = new System.Windows.Forms.ToolStripMenuItem();
            this.popupMenuSourceFieldsAddToPositionFilter = new System.Windows.Forms.ToolStripMenuItem();
            this.tableLayoutPanel1.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.availableFieldsDataGrid)).BeginInit();
            this.tableLayoutPanel2.SuspendLayout();
            this.popupMenuSourceFields.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.panel1, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.searchControl, 0, 2);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 34F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 35F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(433, 378);
            this.tableLayoutPanel1.TabIndex = 1;
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.Controls.Add(this.availableFieldsDataGrid);
            this.panel1.Location = new System.Drawing.Point(3, 37);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(427, 303);
            this.panel1.TabIndex = 12;
            // 
            // availableFieldsDataGrid
            // 
            this.availableFieldsDataGrid.ActiveStateLayer = null;
            this.availableFieldsDataGrid.AllowUserToAddRows = false;
            this.availableFieldsDataGrid.AllowUserToDeleteRows = false;
            this.availableFieldsDataGrid.AllowUserToOrderColumns = true;
            this.availableFieldsDataGrid.AllowUserToResizeRows = false;
            this.availableFieldsDataGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.availableFieldsDataGrid.ColumnHeadersHeight = 25;
            this.availableFieldsDataGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.availableFieldsDataGrid.ColumnNameSource = SOLRETOR.Presentation.SynoLin.Helpers.SOLRETORCustomDataGridView.TypeColumnSource.CellContent;
            this.availableFieldsDataGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.AvailableFieldsIDColumn,
            this.AvailableFieldsVisibleIDColumn,
            this.AvailableFieldsFieldNameColumn,
            this.FieldTypeColumn,
            this.AvailableFieldsFieldTreeCount,
            this.AvailableFieldsFilterCount});
            this.availableFieldsDataGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.availableFieldsDataGrid.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.availableFieldsDataGrid.Location = new System.Drawing.Point(0, 0);
            this.availableFieldsDataGrid.MultiSelect = false;
            this.availableFieldsDataGrid.Name = "availableFieldsDataGrid";
            this.availableFieldsDataGrid.ReadOnly = true;
            this.availableFieldsDataGrid.RowHeadersVisible = false;
            this.availableFieldsDataGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.availableFieldsDataGrid.Size = new System.Drawing.Size(427, 303);
            this.availableFieldsDataGrid.TabIndex = 21;
            this.availableFieldsDataGrid.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.availableFieldsDataGrid_CellPainting);
            this.availableFieldsDataGrid.MouseDown += new System.Windows.Forms.MouseEventHandler(this.availableFieldsDataGrid_MouseDown);
            // 
            // AvailableFieldsIDColumn
            // 
            this.AvailableFieldsIDColumn.HeaderText = "ID";
            this.AvailableFieldsIDColumn.MinimumWidth = 21;
            this.AvailableFieldsIDColumn.Name = "AvailableFieldsIDColumn";
            this.AvailableFieldsIDColumn.ReadOnly = true;
            this.AvailableFieldsIDColumn.Visible = false;
            // 
            // AvailableFieldsVisibleIDColumn
            // 
            this.AvailableFieldsVisibleIDColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.AvailableFieldsVisibleIDColumn.HeaderText = "ID";
            this.AvailableFieldsVisibleIDColumn.Name = "AvailableFieldsVisibleIDColumn";
            this.AvailableFieldsVisibleIDColumn.ReadOnly = true;
            this.AvailableFieldsVisibleIDColumn.Width = 27;
            // 
            // AvailableFieldsFieldNameColumn
            // 
            this.AvailableFieldsFieldNameColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.AvailableFieldsFieldNameColumn.FillWeight = 125.9947F;
            this.AvailableFieldsFieldNameColumn.HeaderText = "Field Name";
            this.AvailableFieldsFieldNameColumn.Name = "AvailableFieldsFieldNameColumn";
            this.AvailableFieldsFieldNameColumn.ReadOnly = true;
            // 
            // FieldTypeColumn
            // 
            this.FieldTypeColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.FieldTypeColumn.DropDownWidth = 5;
            this.FieldTypeColumn.FillWeight = 132.626F;
            this.FieldTypeColumn.HeaderText = "Type";
            this.FieldTypeColumn.MinimumWidth = 40;
            this.FieldTypeColumn.Name = "FieldTypeColumn";
            this.FieldTypeColumn.ReadOnly = true;
            this.FieldTypeColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.FieldTypeColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.FieldTypeColumn.Width = 56;
            // 
            // AvailableFieldsFieldTreeCount
            // 
            this.AvailableFieldsFieldTreeCount.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCellsExceptHeader;
            this.AvailableFieldsFieldTreeCount.HeaderText = "TC";
            this.AvailableFieldsFieldTreeCount.MinimumWidth = 20;
            this.AvailableFieldsFieldTreeCount.Name = "AvailableFieldsFieldTreeCount";
            this.AvailableFieldsFieldTreeCount.ReadOnly = true;
            this.AvailableFieldsFieldTreeCount.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.AvailableFieldsFieldTreeCount.ToolTipText = "Count of uses in Model Map";
            this.AvailableFieldsFieldTreeCount.Width = 20;
            // 
            // AvailableFieldsFilterCount
            // 
            this.AvailableFieldsFilterCount.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCellsExceptHeader;
            this.AvailableFieldsFilterCount.FillWeight = 41.37931F;
            this.AvailableFieldsFilterCount.HeaderText = "FC";
            this.AvailableFieldsFilterCount.MinimumWidth = 20;
            this.AvailableFieldsFilterCount.Name = "AvailableFieldsFilterCount";
            this.AvailableFieldsFilterCount.ReadOnly = true;
            this.AvailableFieldsFilterCount.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.AvailableFieldsFilterCount.ToolTipText = "Count of uses in Filter Criteria";
            this.AvailableFieldsFilterCount.Width = 20;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 3;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 50F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 60F));
            this.tableLayoutPanel2.Controls.Add(this.changeCSVFileButton, 2, 0);
            this.tableLayoutPanel2.Controls.Add(this.txtSourcePath, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(427, 28);
            this.tableLayoutPanel2.TabIndex = 13;
            // 
            // changeCSVFileButton
            // 
            this.changeCSVFileButton.Location = new System.Drawing.Point(370, 3);
            this.changeCSVFileButton.Name = "changeCSVFileButton";
            this.changeCSVFileButton.Size = new System.Drawing.Size(54, 22);
            this.changeCSVFileButton.TabIndex = 1;
            this.changeCSVFileButton.Text = "Change!Fix";
            this.changeCSVFileButton.UseVisualStyleBackColor = true;
            this.changeCSVFileButton.Click += new System.EventHandler(this.changeCSVFileButton_Click);
            // 
            // txtSourcePath
            // 
            this.txtSourcePath.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtSourcePath.Location = new System.Drawing.Point(53, 3);
            this.txtSourcePath.Name = "txtSourcePath";
            this.txtSourcePath.ReadOnly = true;
            this.txtSourcePath.Size = new System.Drawing.Size(311, 20);
            this.txtSourcePath.TabIndex = 2;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(3, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(44, 23);
            this.label1.TabIndex = 0;
            this.label1.Text = "Source:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // searchControl
            // 
            this.searchControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.searchControl.Location = new System.Drawing.Point(3, 346);
            this.searchControl.Name = "searchControl";
            this.searchControl.Size = new System.Drawing.Size(427, 29);
            this.searchControl.TabIndex = 11;
            this.searchControl.SearchContinuePressed += new System.EventHandler(this.searchColumnName_SearchContinuePressed);
            this.searchControl.SearchTextChanged += new System.EventHandler(this.searchColumnName_SearchTextChanged);
            // 
            // toolTipForSourceField
            // 
            this.toolTipForSourceField.AutoPopDelay = 5000;
            this.toolTipForSourceField.InitialDelay = 200;
            this.toolTipForSourceField.ReshowDelay = 100;
            this.toolTipForSourceField.ShowAlways = true;
            // 
            // popupMenuSourceFields
            // 
            this.popupMenuSourceFields.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.popupMenuSourceFieldsAddToGlobalFilter,
            this.popupMenuSourceFieldsAddToPositionFilter});
            this.popupMenuSourceFields.Name = "popupMenuSourceFields";
            this.popupMenuSourceFields.Size = new System.Drawing.Size(181, 48);
            // 
            // popupMenuSourceFieldsAddToGlobalFilter
            // 
            this.popupMenuSourceFieldsAddToGlobalFilter.Name = "popupMenuSourceFieldsAddToGlobalFilter";
            this.popupMenuSourceFieldsAddToGlobalFilter.Size = new System.Drawing.Size(180, 22);
            this.popupMenuSourceFieldsAddToGlobalFilter.Text = "Add to Global Filter";
            this.popupMenuSourceFieldsAddToGlobalFilter.Click += new System.EventHandler(this.popupMenuSourceFieldsAddToGlobalFilter_Click);
            // 
            // popupMenuSourceFieldsAddToPositionFilter
            // 
            this.popupMenuSourceFieldsAddToPositionFilter.Name = "popupMenuSourceFieldsAddToPositionFilter";
            this.popupMenuSourceFieldsAddToPositionFilter.Size = new System.Drawing.Size(180, 22);
            this.popupMenuSourceFieldsAddToPositionFilter.Text = "Add to Filter Criteria";
            this.popupMenuSourceFieldsAddToPositionFilter.Click += new System.EventHandler(this.popupMenuSourceFieldsAddToPositionFilter_Click);
            // 
            // SourceFieldsDockContent
            // 
            this.ClientSize = new System.Drawing.Size(433, 378);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "SourceFieldsDockContent";
            this.Text = "Source Fields";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.availableFieldsDataGrid)).EndInit();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.popupMenuSourceFields.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #region Searching

        private void CheckIfSourceFieldUsed(InputDatasetColumnsRow currentRow, Int32 index)
        {
            availableFieldsDataGrid.Rows[index].DefaultCellStyle.ForeColor = MappingVisualizationHelper.
                InputDataSetColumnColor(currentRow);
        }

        private void SearchForColumnName(String textToSearch)
        {
            columnsRowsToSearchFor = null;
            columnsRowsToSearchForCurrentIndex = 0;
            availableFieldsDataGrid.ClearSelection();

            if (String.IsNullOrEmpty(textToSearch)) return;

            columnsRowsToSearchFor = GetActiveStateLayer().SearchForSubstringInColumnName(textToSearch);

            if (columnsRowsToSearchFor == null || columnsRowsToSearchFor.Count == 0)
                return;

            SourceFieldsGridHelper.SelectColumnNameInGrid(availableFieldsDataGrid, columnsRowsToSearchFor.First());
        }
        

        private void SearchForColumnNameContinue()
        {
            if (columnsRowsToSearchFor == null || columnsRowsToSearchFor.Count == 0)
            {
                SearchForColumnName(searchControl.SearchText);
                return;
            }

            columnsRowsToSearchForCurrentIndex++;

            if (columnsRowsToSearchForCurrentIndex >= columnsRowsToSearchFor.Count())
                columnsRowsToSearchForCurrentIndex = 0;

            SourceFieldsGridHelper.SelectColumnNameInGrid(availableFieldsDataGrid, columnsRowsToSearchFor[columnsRowsToSearchForCurrentIndex]);
        }
        #endregion

        #region Events

        private void availableFieldsDataGrid_MouseDown(object sender, MouseEventArgs e)
        {
            //DragDrop is for column dragging
            HandleDragDrop(availableFieldsDataGrid, e, PositionDataTreeItemMappingType.InputDatasetColumn);

            if ((e.Button & MouseButtons.Right) == MouseButtons.Right && availableFieldsDataGrid.SelectedRows.Count > 0)
            {
                popupMenuSourceFields.Show(availableFieldsDataGrid, e.X, e.Y);
            }
        }

        private void searchColumnName_SearchContinuePressed(object sender, EventArgs e)
        {
            SearchForColumnNameContinue();
        }

        private void searchColumnName_SearchPressed(object sender, EventArgs e)
        {
            SearchForColumnName(searchControl.SearchText);
        }

        private void searchColumnName_SearchTextChanged(object sender, EventArgs e)
        {
            columnsRowsToSearchFor = null;
            columnsRowsToSearchForCurrentIndex = 0;
            availableFieldsDataGrid.ClearSelection();
        }

        private void changeCSVFileButton_Click(object sender, EventArgs e)
        {
            StateLayer activeLayer = GetActiveStateLayer();
            
            ConnectionParams newParams = new ConnectionParams(activeLayer.LayerConfiguration.ConnectionString,
                ConnectionParams.GetConnectionType(activeLayer.LayerConfiguration.InputSourceDataType));

            ChangeDataSourceDialog changeDataSourceDialog = new ChangeDataSourceDialog(newParams, activeLayer.ControllerState.GetReferencePath(), activeLayer.FeatureValidator, true);

            if (changeDataSourceDialog.ShowDialog() == DialogResult.OK)
            {
                childForm.ReloadInputColumns(changeDataSourceDialog.ConnectionParams);
            }
        }

        private void availableFieldsDataGrid_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            SourceFieldsGridHelper.PaintSourceFieldsGridHeader(e, this.AvailableFieldsFieldTreeCount.Index, this.AvailableFieldsFilterCount.Index);
        }

        #endregion

        private void OnLayerChanged(Object sender, EventArgs e)
        {
            BindSourceColumnsList();
            childForm.RecalculateColumnsUsageCount();

            searchControl.RefreshSearchProcess();
        } 

        private StateLayer GetActiveStateLayer()
        {
            return layerManager.ActiveLayer;
        }

        private void popupMenuSourceFieldsAddToPositionFilter_Click(object sender, EventArgs e)
        {
            AddSelectedSourceFieldsToFilter(false);
        }

        private void popupMenuSourceFieldsAddToGlobalFilter_Click(object sender, EventArgs e)
        {
            AddSelectedSourceFieldsToFilter(true);
        }
    }
}
#endregion
