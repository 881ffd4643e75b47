/*
 * Shows the mapping rules (working positions) of the active state layer in a grid and keeps the
 * grid and the layer in step in both directions. BindPositionTypes rebuilds every row from the
 * layer in PositionInDataGrid order, while controller-state events refresh only the validation
 * icon column, or rebind when the row count no longer matches. User actions go back to the layer:
 * add, edit, delete, enable check boxes, drag-and-drop reordering, sorting, copy, paste, import,
 * export, compare and info. Three boolean flags mute the selection, cell-value and header-check
 * handlers while the code itself writes to the grid, so that filling the grid is not mistaken for
 * user edits. Validation issues are cached in IssuesListForLayer and read by the per-cell status
 * update, so the list must be refreshed before any cell is repainted.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SOLRETOR.Business;
using SOLRETOR.Business.Configuration;
using SOLRETOR.Business.Helpers;
using SOLRETOR.Data;
using SOLRETOR.Data.Enums;
using SOLRETOR.FeatureManager;
using SOLRETOR.Presentation.SynoLin.Controls.SearchControl;
using SOLRETOR.Presentation.SynoLin.Dialogs;
using SOLRETOR.Presentation.SynoLin.Forms;
using SOLRETOR.Presentation.SynoLin.Helpers;
using SOLRETOR.Presentation.SynoLin.Helpers.CopyPasteHelpers;
using SOLRETOR.Presentation.SynoLin.Properties;
using WeifenLuo.WinFormsUI.Docking;
using SOLRETOR.Business.MappingValidation;
using SOLRETOR.Business.StateLayers;
using static SOLRETOR.Data.RSTranslatorControllerStateDO;

namespace RSTranslator.Forms.FloatingDockContents
{
    /// <summary>
    /// Dock panel for the active layer's mapping rules; every layer access goes through
    /// layerManager.ActiveLayer, so the grid follows whichever layer is active at the moment of
    /// each call.
    /// </summary>
    public class PositionTypesDockContent : DockContent
    {
        private DataGridView positionTypeDataGrid;
        private SOLRETOR.Presentation.SynoLin.Controls.SearchControl.SearchControl searchPosTypesTextBox;
        private TableLayoutPanel tableLayoutPanel3;
        private Button removeButton;
        private Button editButton;
        private Button addButton;
        private TableLayoutPanel tableLayoutPanel1;
        private CheckBox headerCheckBox;
        /// <summary>
        /// These three flags gate SelectionChanged, CellValueChanged and the header CheckedChanged;
        /// BindPositionTypes clears them while filling rows so that setting cell values does not
        /// write back to the layer or move the active position.
        /// </summary>
        private bool handlePositionTypeSelectionChanged;
        private bool handlePositionTypeCellValueChanged;
        private bool handlePositionTypeCheckedStateChanged;
        /// <summary>
        /// Matches from the last search and the index of the one now selected;
        /// SearchForPositionContinue steps through them and wraps around.
        /// </summary>
        private List<WorkingPositionsRow> positionTypesToSearchFor;
        private int positionTypesToSearchForCurrentIndex;
        private ContextMenuStrip popupMenuCopyPasteMappingRule;
        private System.ComponentModel.IContainer components;
        private ToolStripMenuItem copyMappingRuleToolStripMenuItem;
        private ToolStripMenuItem pasteMappingRuleToolStripMenuItem;
        private SynoLinMDIChildForm childForm;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem exportMappingRuleToolStripMenuItem;
        private ToolStripMenuItem importMappingRuleToolStripMenuItem;
        private ToolStripMenuItem getInfoToolStripMenuItem;
        /// <summary>
        /// Source of the active StateLayer; its LayerChangedEvent triggers a full rebind.
        /// </summary>
        private RSTranslatorLayerManager layerManager;
        /// <summary>
        /// Mouse-down row and drag threshold box: a drag starts only after the left button leaves
        /// this box; Rectangle.Empty means the press was not on a row.
        /// </summary>
        private Rectangle dragBoxFromMouseDown;
        private int rowIndexFromMouseDown;
        /// <summary>
        /// Target row of the last drop; a drop below all rows is mapped to the last row.
        /// </summary>
        private int rowIndexOfItemUnderMouseToDrop;
        private DataGridViewTextBoxColumn PositionTypeIDColumn;
        private DataGridViewTextBoxColumn PositionTypeTypeIDColumn;
        private DataGridViewTextBoxColumn PositionTypeTypeNameColumn;
        private DataGridViewTextBoxColumn PositionTypeTypeDescriptionColumn;
        private DataGridViewCheckBoxColumn UseUniqProcessingTypeColumn;
        private DataGridViewCheckBoxColumn PositionTypeCheckBoxColumn;
        private DataGridViewImageColumn ApproveStatusColumn;
        /// <summary>
        /// Cached validation issues read by UpdateCellApproveStatus(cell, id); refreshed by
        /// UpdateIssuesListForLayer or UpdateIssuesListForLayerAndPosition before cells are
        /// updated.
        /// </summary>
        private List<MappingValidationIssue> IssuesListForLayer;
        private ToolStripMenuItem compareToolStripMenuItem;
        /// <summary>
        /// Image drawn in the header cell of the status column by
        /// PositionTypeDataGrid_CellPainting.
        /// </summary>
        private Image headerImage;

        public DataGridView PositionTypeDataGrid
        {
            get { return positionTypeDataGrid; }
            private set { positionTypeDataGrid = value; }
        }

        /// <summary>
        /// Wires the grid painter for the status header, loads that header image from the main
        /// form's resources, and subscribes to layer switches and to the controller-state change
        /// events that can alter validation results.
        /// </summary>
        public PositionTypesDockContent(SynoLinMDIChildForm childForm, RSTranslatorLayerManager layerManager)
        {
            InitializeComponent();

            this.PositionTypeDataGrid.CellPainting += PositionTypeDataGrid_CellPainting;
            this.layerManager = layerManager;
            this.childForm = childForm;
            // The image is taken from SynoLinMainForm's resources, not this form's, so that
            // resource name must exist there.
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(SynoLinMainForm));
            this.headerImage = (Image)resources.GetObject("validateStripButton.Image");
            // The status column is kept 4 pixels wider than the header image so the image fits,
            // e.g. a 16-pixel image gives a 20-pixel minimum width.
            ApproveStatusColumn.MinimumWidth = this.headerImage.Width + 4;
            // The header-check flag stays false here and is first set true at the end of a
            // non-empty BindPositionTypes.
            handlePositionTypeSelectionChanged = true;
            handlePositionTypeCellValueChanged = true;
            layerManager.LayerChangedEvent += OnLayerChanged;
            childForm.Controller.ControllerState.OnPositionsListChanged += ControllerState_OnPositionsListChanged;
            childForm.Controller.ControllerState.OnFilteringListChanged += ControllerState_OnFilteringListChanged;
            childForm.Controller.ControllerState.OnFilteringListItemChanged += ControllerState_OnFilteringListItemChanged;
            childForm.Controller.ControllerState.OnFilterExpressionListChanged += ControllerState_OnFilterExpressionListChanged;
            childForm.Controller.ControllerState.OnFilterExpressionChanged += ControllerState_OnFilterExpressionChanged;
            childForm.Controller.ControllerState.OnMappingTreeChanged += ControllerState_OnMappingTreeChanged;
            childForm.Controller.ControllerState.OnMappingTreeItemMappingChanged += ControllerState_OnMappingTreeItemMappingChanged;
            childForm.Controller.ControllerState.OnCustomBucketsTreeItemMappingChanged += ControllerState_OnCustomBucketsTreeItemMappingChanged;
            childForm.Controller.ControllerState.OnLookUpRulesChanged += ControllerState_OnLookUpRulesChanged;
        }

        /// <summary>
        /// Paints the status column's header (row -1) normally, then draws the image over its whole
        /// bounds; every other cell is left to default painting and the second CellPainting
        /// handler.
        /// </summary>
        private void PositionTypeDataGrid_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (e.ColumnIndex == this.ApproveStatusColumn.Index && e.RowIndex == -1)
            {
                e.Paint(e.CellBounds, DataGridViewPaintParts.All);
                e.Graphics.DrawImage(this.headerImage, e.CellBounds);
                e.Handled = true;
            }
            else
            {
                e.Handled = false;
            }
        }

        #region CALLBACKS TO STATE CHANGES

        /// <summary>
        /// Each of these state callbacks recomputes the status icon of every row, because a change
        /// to look-ups, filters, positions or the mapping tree can change issues for any position.
        /// </summary>
        private void ControllerState_OnLookUpRulesChanged()
        {
            UpdateColumnApproveStatus();
        }

        private void ControllerState_OnCustomBucketsTreeItemMappingChanged()
        {
            UpdateColumnApproveStatus();
        }

        private void ControllerState_OnFilterExpressionListChanged()
        {
            UpdateColumnApproveStatus();
        }

        private void ControllerState_OnFilteringListChanged()
        {
            UpdateColumnApproveStatus();
        }

        private void ControllerState_OnPositionsListChanged()
        {
            UpdateColumnApproveStatus();
        }

        /// <summary>
        /// A single mapping-item change re-validates only the active position and updates just its
        /// row's icon.
        /// </summary>
        private void ControllerState_OnMappingTreeItemMappingChanged(MappingTreeItemsRow mappingItem)
        {
            UpdateCellApproveStatus(GetActiveStateLayer().GetActivePositionID(), true);
        }

        private void ControllerState_OnMappingTreeChanged(bool needExpandMappingTree)
        {
            UpdateColumnApproveStatus();
        }

        private void ControllerState_OnFilterExpressionChanged(FilterExpressionsRow expression)
        {
            UpdateColumnApproveStatus();
        }

        private void ControllerState_OnFilteringListItemChanged(FilterExpressionItemsRow filteringItem)
        {
            UpdateColumnApproveStatus();
        }

        #endregion

        #region BIND DATAGRIDVIEW

        /// <summary>
        /// Clears and refills the grid from the active layer, restores check states and the header
        /// check box, selects the active position's row and sets U column visibility. Handlers are
        /// muted during the fill and re-enabled before the final selection, so that selection alone
        /// updates the active position.
        /// </summary>
        public void BindPositionTypes()
        {
            handlePositionTypeSelectionChanged = false;
            handlePositionTypeCellValueChanged = false;
            handlePositionTypeCheckedStateChanged = false;

            // Rows are cleared before the empty check, so an empty layer leaves an empty grid.
            positionTypeDataGrid.Rows.Clear();

            // Sorting by PositionInDataGrid makes row i match the position stored with index i,
            // which UpdateColumnApproveStatus and UpdateCellApproveStatus(int, bool) rely on.
            List<WorkingPositionsRow> workingPositions = GetActiveStateLayer().GetPositions().OrderBy(o => o.PositionInDataGrid)
                .ToList();

            int count = workingPositions.Count;

            // With no positions only the selection flag is turned back on; the cell-value and
            // header-check flags stay off until a later non-empty bind, and the mapping controls
            // are disabled.
            if (count == 0)
            {
                handlePositionTypeSelectionChanged = true;
                childForm.EnableMappingControls(false);
                return;
            }

            // The feature validator is told the current rule count on each bind, the same action
            // AddPositionType reports before checking the rule limit.
            layerManager.ActiveLayer.FeatureValidator.HandleFeatureAction(FeatureAction.OnPositionTypeAdded, count);
            childForm.EnableMappingControls(true);

            RMLSchemaConfiguration schemaConfiguration = GetActiveStateLayer().GetRMLSchemaConfiguration();

            // All rows are added at once and then filled by index; the issue cache is refreshed
            // first because UpdateCellApproveStatus reads it for each row.
            positionTypeDataGrid.Rows.Add(count);
            UpdateIssuesListForLayer();

            int rowInDataGrid = 0;

            // Defaults to row 0, so when the active position ID is not among the rows the first
            // row gets selected.
            int activePositiondRowInDataGrid = 0;

            foreach (WorkingPositionsRow position in workingPositions)
            {
                positionTypeDataGrid.Rows[rowInDataGrid].Cells[PositionTypeIDColumn.Index].Value = position.ID;
                positionTypeDataGrid.Rows[rowInDataGrid].Cells[PositionTypeTypeIDColumn.Index].Value = position.TypeID;
                positionTypeDataGrid.Rows[rowInDataGrid].Cells[PositionTypeTypeNameColumn.Index].Value =
                        schemaConfiguration.GetPositionDisplayName(PostionTypeProxy.Instance.GetPostionTypeByID(position.TypeID));
                positionTypeDataGrid.Rows[rowInDataGrid].Cells[PositionTypeTypeDescriptionColumn.Index].Value = position.Description;
                UpdateCellApproveStatus(positionTypeDataGrid.Rows[rowInDataGrid].Cells[ApproveStatusColumn.Index], position.ID);
                if (position.ID == GetActiveStateLayer().GetActivePositionID())
                {
                    activePositiondRowInDataGrid = rowInDataGrid;
                }
                // A position whose IsChecked is null is shown as enabled.
                if (position.IsIsCheckedNull())
                {
                    positionTypeDataGrid.Rows[rowInDataGrid].Cells[PositionTypeCheckBoxColumn.Index].Value = true;
                }
                else
                {
                    positionTypeDataGrid.Rows[rowInDataGrid].Cells[PositionTypeCheckBoxColumn.Index].Value = position.IsChecked;
                }
                positionTypeDataGrid.Rows[rowInDataGrid].Cells[UseUniqProcessingTypeColumn.Index].Value =
                    GetActiveStateLayer().CheckPositionForUniqProcessing(position);
                // Writes each row index back to its position, so the stored order is compacted to
                // 0..count-1 in display order.
                GetActiveStateLayer().UpdateDataGridPositionIndex(position, rowInDataGrid);
                rowInDataGrid++;
            }

            // The header box is checked only when the layer reports true; null or false leave it
            // unchecked. This is set while the header flag is still false, so ckBox_CheckedChanged
            // ignores the change.
            bool? allChecked = GetActiveStateLayer().GetAllPositionsChecked();
            if (allChecked != null && ((bool)allChecked))
            {
                headerCheckBox.Checked = true;
            }
            else
            {
                headerCheckBox.Checked = false;
            }

            handlePositionTypeSelectionChanged = true;
            handlePositionTypeCellValueChanged = true;
            handlePositionTypeCheckedStateChanged = true;
            // Selection is changed after the flags are restored, so selecting the active row runs
            // UpdateActivePosition and sets that same position active again.
            positionTypeDataGrid.ClearSelection();
            positionTypeDataGrid.Rows[activePositiondRowInDataGrid].Selected = true;

            // Starts from layer type alone: the U column is visible only for the Holdings layer.
            bool isUPFTactive = layerManager.ActiveLayer.LayerType == LayerType.Holdings;

            UseUniqProcessingTypeColumn.Visible = isUPFTactive;

            // The U column is shown only for the Holdings layer, and only when the UPFT
            // feature is allowed.
            if (!GetActiveStateLayer().FeatureValidator.IsFeatureAvailable(FeatureType.UniqueHoldings).IsAllowed)
            {
                UseUniqProcessingTypeColumn.Visible = false;
            }
        }

        /// <summary>
        /// Finds the row whose ID cell equals the item's ID and refreshes only its description and
        /// U cell; the type name and check state are left as they are. No row matches means no
        /// change.
        /// </summary>
        public void UpdatePositionTypesListItem(WorkingPositionsRow positionListItem)
        {
            foreach (DataGridViewRow row in this.positionTypeDataGrid.Rows)
            {
                // The ID cell value is turned to text and parsed back, so every row must have a
                // non-null ID.
                if (int.Parse(row.Cells[this.PositionTypeIDColumn.Index].Value.ToString()) == positionListItem.ID)
                {
                    this.positionTypeDataGrid.Rows[row.Index].Cells[this.PositionTypeTypeDescriptionColumn.Index].Value =
                        positionListItem.Description;
                    this.positionTypeDataGrid.Rows[row.Index].Cells[this.UseUniqProcessingTypeColumn.Index].Value =
                        GetActiveStateLayer().CheckPositionForUniqProcessing(positionListItem);
                    break;
                }
            }
        }

        /// <summary>
        /// A layer switch rebuilds the grid and reruns the current search against the new rows.
        /// </summary>
        private void OnLayerChanged(object sender, EventArgs e)
        {
            BindPositionTypes();
            this.searchPosTypesTextBox.RefreshSearchProcess();
        }

        #endregion

        #region CELL UPDATE METHODs

        /// <summary>
        /// Refreshes the status icon of every row from a fresh whole-layer validation. If the
        /// grid's row count differs from the layer's position count the rows are stale, so a full
        /// BindPositionTypes is done instead.
        /// </summary>
        private void UpdateColumnApproveStatus()
        {
            List<WorkingPositionsRow> workingPositions = GetActiveStateLayer().GetPositions().OrderBy(o => o.PositionInDataGrid)
                .ToList();

            // With no positions there is nothing to update; the grid is left as is.
            if (workingPositions.Count == 0)
            {
                return;
            }

            if (this.positionTypeDataGrid.Rows.Count != workingPositions.Count)
            {
                BindPositionTypes();
                return;
            }

            UpdateIssuesListForLayer();

            int rowInDataGrid = 0;
            foreach (WorkingPositionsRow position in workingPositions)
            {
                // The cell is looked up by the column Name "ApproveStatusColumn", so renaming that
                // column in the designer would break this lookup.
                DataGridViewCell cell = this.positionTypeDataGrid.Rows[rowInDataGrid].Cells["ApproveStatusColumn"];
                UpdateCellApproveStatus(cell, position.ID);
                rowInDataGrid++;
            }
        }

        /// <summary>
        /// Updates the icon of one position's row. The row index is the position's place in
        /// PositionInDataGrid order, e.g. the third position in that order is row 2. The ID must
        /// belong to a listed position for the index to land on a grid row.
        /// </summary>
        private void UpdateCellApproveStatus(int positionID, bool performIssuesUpdate)
        {
            List<WorkingPositionsRow> workingPositions = GetActiveStateLayer().GetPositions().OrderBy(o => o.PositionInDataGrid)
                .ToList();

            if (workingPositions.Count == 0)
            {
                return;
            }

            // When asked, re-validates only this position first so the cache holds current issues.
            if (performIssuesUpdate)
            {
                UpdateIssuesListForLayerAndPosition(positionID);
            }

            int rowIndex = 0;
            foreach (WorkingPositionsRow position in workingPositions)
            {
                if (position.ID == positionID)
                {
                    break;
                }
                rowIndex++;
            }

            DataGridViewCell dataGridViewCell = this.positionTypeDataGrid.Rows[rowIndex].Cells["ApproveStatusColumn"];
            UpdateCellApproveStatus(dataGridViewCell, positionID);
        }


        /// <summary>
        /// Validates the whole active layer and stores the controller's full issue list as
        /// returned, without filtering by layer type.
        /// </summary>
        private void UpdateIssuesListForLayer()
        {
            this.childForm.Controller.ControllerState.ValidateMapping(this.childForm.LayerManager,
                this.childForm.LayerManager.ActiveLayerType);
            List<MappingValidationIssue> allIssues = this.childForm.Controller.GetMappingValidationResult().IssuesList;
            this.IssuesListForLayer = allIssues;
        }

        /// <summary>
        /// Validates only the given position in the active layer, then keeps the issues whose
        /// LayerType is the active layer type.
        /// </summary>
        private void UpdateIssuesListForLayerAndPosition(int positionId)
        {
            this.childForm.Controller.ControllerState.ValidateMapping(this.childForm.LayerManager,
                this.childForm.LayerManager.ActiveLayerType, positionId);
            List<MappingValidationIssue> allIssues = this.childForm.Controller.GetMappingValidationResult().IssuesList;
            this.IssuesListForLayer =
                allIssues.Where(o => o.LayerType == this.childForm.LayerManager.ActiveLayerType).ToList();
        }

        /// <summary>
        /// Chooses the icon by severity among the cached issues that belong to this position or
        /// have no position (layer-wide issues count for every row). Any error gives the error
        /// icon, else any warning gives the warning icon, else the OK icon. For example, one
        /// position-less warning plus no errors makes every row show a warning.
        /// </summary>
        private void UpdateCellApproveStatus(DataGridViewCell dataGridViewCell, int positionID)
        {
            List<MappingValidationIssue> issuesListForPosition = this.IssuesListForLayer.Where(o => (o.WorkingPositionID == positionID) || (o.WorkingPositionID == null)).ToList();

            if (issuesListForPosition.Any(o => o.IssueType == MappingValidationIssueType.Error))
            {
                // The value is compared by reference with the resource object and assigned only
                // when it differs.
                if (dataGridViewCell.Value != Resources.validation_error)
                {
                    dataGridViewCell.Value = Resources.validation_error;
                }
            }
            else if (issuesListForPosition.Any(o => o.IssueType == MappingValidationIssueType.Warning))
            {
                if (dataGridViewCell.Value != Resources.validation_warning)
                {
                    dataGridViewCell.Value = Resources.validation_warning;
                }
            }
            else
            {
                if (dataGridViewCell.Value != Resources.validation_ok)
                {
                    dataGridViewCell.Value = Resources.validation_ok;
                }
            }
        }

        #endregion

        #region INITIALIZE COMPONENT

        /// <summary>
        /// Designer-built layout: grid on top, search control below it, then a row with the add,
        /// edit and remove buttons, plus the context menu and all event wiring.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PositionTypesDockContent));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.removeButton = new System.Windows.Forms.Button();
            this.editButton = new System.Windows.Forms.Button();
            this.addButton = new System.Windows.Forms.Button();
            this.positionTypeDataGrid = new System.Windows.Forms.DataGridView();
            this.PositionTypeIDColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.PositionTypeTypeIDColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.PositionTypeTypeNameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.PositionTypeTypeDescriptionColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.UseUniqProcessingTypeColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.PositionTypeCheckBoxColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.ApproveStatusColumn = new System.Windows.Forms.DataGridViewImageColumn();
            this.searchPosTypesTextBox = new SOLRETOR.Presentation.SynoLin.Controls.SearchControl.SearchControl();
            this.popupMenuCopyPasteMappingRule = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.copyMappingRuleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pasteMappingRuleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.exportMappingRuleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.importMappingRuleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.getInfoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.compareToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.positionTypeDataGrid)).BeginInit();
            this.popupMenuCopyPasteMappingRule.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel3, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.positionTypeDataGrid, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.searchPosTypesTextBox, 0, 1);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 35F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 37F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(334, 342);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // tableLayoutPanel3
            // 
            this.tableLayoutPanel3.ColumnCount = 3;
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel3.Controls.Add(this.removeButton, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.editButton, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.addButton, 0, 0);
            this.tableLayoutPanel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel3.Location = new System.Drawing.Point(3, 308);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.RowCount = 1;
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel3.Size = new System.Drawing.Size(328, 31);
            this.tableLayoutPanel3.TabIndex = 12;
            // 
            // removeButton
            // 
            this.removeButton.Dock = System.Windows.Forms.DockStyle.Fill;
            this.removeButton.Location = new System.Drawing.Point(221, 3);
            this.removeButton.Name = "removeButton";
            this.removeButton.Size = new System.Drawing.Size(104, 25);
            this.removeButton.TabIndex = 5;
            this.removeButton.Text = "Remove";
            this.removeButton.UseVisualStyleBackColor = true;
            this.removeButton.Click += new System.EventHandler(this.removeButton_Click);
            // 
            // editButton
            // 
            this.editButton.Dock = System.Windows.Forms.DockStyle.Fill;
            this.editButton.Location = new System.Drawing.Point(112, 3);
            this.editButton.Name = "editButton";
            this.editButton.Size = new System.Drawing.Size(103, 25);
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
            this.addButton.Size = new System.Drawing.Size(103, 25);
            this.addButton.TabIndex = 3;
            this.addButton.Text = "Add";
            this.addButton.UseVisualStyleBackColor = true;
            this.addButton.Click += new System.EventHandler(this.addButton_Click);
            // 
            // positionTypeDataGrid
            // 
            this.positionTypeDataGrid.AllowDrop = true;
            this.positionTypeDataGrid.AllowUserToAddRows = false;
            this.positionTypeDataGrid.AllowUserToDeleteRows = false;
            this.positionTypeDataGrid.AllowUserToResizeRows = false;
            this.positionTypeDataGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.positionTypeDataGrid.BackgroundColor = System.Drawing.SystemColors.ButtonFace;
            this.positionTypeDataGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.positionTypeDataGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.PositionTypeIDColumn,
            this.PositionTypeTypeIDColumn,
            this.PositionTypeTypeNameColumn,
            this.PositionTypeTypeDescriptionColumn,
            this.UseUniqProcessingTypeColumn,
            this.PositionTypeCheckBoxColumn,
            this.ApproveStatusColumn});
            this.positionTypeDataGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.positionTypeDataGrid.Location = new System.Drawing.Point(8, 8);
            this.positionTypeDataGrid.Margin = new System.Windows.Forms.Padding(8, 8, 8, 0);
            this.positionTypeDataGrid.Name = "positionTypeDataGrid";
            this.positionTypeDataGrid.RowHeadersVisible = false;
            this.positionTypeDataGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.positionTypeDataGrid.Size = new System.Drawing.Size(318, 262);
            this.positionTypeDataGrid.TabIndex = 10;
            this.positionTypeDataGrid.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.positionTypeDataGrid_CellContentClick);
            this.positionTypeDataGrid.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.positionTypeDataGrid_CellPainting);
            this.positionTypeDataGrid.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.positionTypeDataGrid_CellValueChanged);
            this.positionTypeDataGrid.SelectionChanged += new System.EventHandler(this.positionTypeDataGrid_SelectionChanged);
            this.positionTypeDataGrid.Sorted += new System.EventHandler(this.positionTypeDataGrid_Sorted);
            this.positionTypeDataGrid.DragDrop += new System.Windows.Forms.DragEventHandler(this.positionTypeDataGrid_DragDrop);
            this.positionTypeDataGrid.DragOver += new System.Windows.Forms.DragEventHandler(this.positionTypeDataGrid_DragOver);
            this.positionTypeDataGrid.DoubleClick += new System.EventHandler(this.positionTypeDataGrid_DoubleClick);
            this.positionTypeDataGrid.KeyDown += new System.Windows.Forms.KeyEventHandler(this.positionTypeDataGrid_KeyDown);
            this.positionTypeDataGrid.MouseDown += new System.Windows.Forms.MouseEventHandler(this.positionTypeDataGrid_MouseDown);
            this.positionTypeDataGrid.MouseMove += new System.Windows.Forms.MouseEventHandler(this.positionTypeDataGrid_MouseMove);
            // 
            // PositionTypeIDColumn
            // 
            this.PositionTypeIDColumn.HeaderText = "ID";
            this.PositionTypeIDColumn.MinimumWidth = 100;
            this.PositionTypeIDColumn.Name = "PositionTypeIDColumn";
            this.PositionTypeIDColumn.ReadOnly = true;
            this.PositionTypeIDColumn.Visible = false;
            // 
            // PositionTypeTypeIDColumn
            // 
            this.PositionTypeTypeIDColumn.HeaderText = "TypeID";
            this.PositionTypeTypeIDColumn.Name = "PositionTypeTypeIDColumn";
            this.PositionTypeTypeIDColumn.ReadOnly = true;
            this.PositionTypeTypeIDColumn.Visible = false;
            // 
            // PositionTypeTypeNameColumn
            // 
            this.PositionTypeTypeNameColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.PositionTypeTypeNameColumn.FillWeight = 81.21828F;
            this.PositionTypeTypeNameColumn.HeaderText = "Model Type";
            this.PositionTypeTypeNameColumn.Name = "PositionTypeTypeNameColumn";
            this.PositionTypeTypeNameColumn.ReadOnly = true;
            this.PositionTypeTypeNameColumn.Width = 120;
            // 
            // PositionTypeTypeDescriptionColumn
            // 
            this.PositionTypeTypeDescriptionColumn.FillWeight = 171.9208F;
            this.PositionTypeTypeDescriptionColumn.HeaderText = "Rule Name";
            this.PositionTypeTypeDescriptionColumn.Name = "PositionTypeTypeDescriptionColumn";
            this.PositionTypeTypeDescriptionColumn.ReadOnly = true;
            // 
            // UseUniqProcessingTypeColumn
            // 
            this.UseUniqProcessingTypeColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.UseUniqProcessingTypeColumn.HeaderText = "U";
            this.UseUniqProcessingTypeColumn.Name = "UseUniqProcessingTypeColumn";
            this.UseUniqProcessingTypeColumn.ReadOnly = true;
            this.UseUniqProcessingTypeColumn.Width = 21;
            // 
            // PositionTypeCheckBoxColumn
            // 
            this.PositionTypeCheckBoxColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.PositionTypeCheckBoxColumn.FillWeight = 82.65425F;
            this.PositionTypeCheckBoxColumn.HeaderText = "";
            this.PositionTypeCheckBoxColumn.Name = "PositionTypeCheckBoxColumn";
            this.PositionTypeCheckBoxColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.PositionTypeCheckBoxColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.PositionTypeCheckBoxColumn.Width = 25;
            // 
            // ApproveStatusColumn
            // 
            this.ApproveStatusColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.ApproveStatusColumn.HeaderText = " ";
            this.ApproveStatusColumn.Name = "ApproveStatusColumn";
            this.ApproveStatusColumn.ReadOnly = true;
            this.ApproveStatusColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.ApproveStatusColumn.Width = 16;
            // 
            // searchPosTypesTextBox
            // 
            this.searchPosTypesTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.searchPosTypesTextBox.Location = new System.Drawing.Point(3, 273);
            this.searchPosTypesTextBox.Name = "searchPosTypesTextBox";
            this.searchPosTypesTextBox.Size = new System.Drawing.Size(328, 29);
            this.searchPosTypesTextBox.TabIndex = 11;
            this.searchPosTypesTextBox.SearchContinuePressed += new System.EventHandler(this.searchControl_SearchContinuePressed);
            this.searchPosTypesTextBox.SearchTextChanged += new System.EventHandler(this.searchControl_SearchTextChanged);
            // 
            // popupMenuCopyPasteMappingRule
            // 
            this.popupMenuCopyPasteMappingRule.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.copyMappingRuleToolStripMenuItem,
            this.pasteMappingRuleToolStripMenuItem,
            this.toolStripSeparator1,
            this.exportMappingRuleToolStripMenuItem,
            this.importMappingRuleToolStripMenuItem,
            this.getInfoToolStripMenuItem,
            this.compareToolStripMenuItem});
            this.popupMenuCopyPasteMappingRule.Name = "popupMenuCopyPasteMappingRule";
            this.popupMenuCopyPasteMappingRule.Size = new System.Drawing.Size(153, 164);
            // 
            // copyMappingRuleToolStripMenuItem
            // 
            this.copyMappingRuleToolStripMenuItem.Name = "copyMappingRuleToolStripMenuItem";
            this.copyMappingRuleToolStripMenuItem.Size = new System.Drawing.Size(110, 22);
            this.copyMappingRuleToolStripMenuItem.Text = "Copy ";
            this.copyMappingRuleToolStripMenuItem.Click += new System.EventHandler(this.copyMappingRuleToolStripMenuItem_Click);
            // 
            // pasteMappingRuleToolStripMenuItem
            // 
            this.pasteMappingRuleToolStripMenuItem.Name = "pasteMappingRuleToolStripMenuItem";
            this.pasteMappingRuleToolStripMenuItem.Size = new System.Drawing.Size(110, 22);
            this.pasteMappingRuleToolStripMenuItem.Text = "Paste";
            this.pasteMappingRuleToolStripMenuItem.Click += new System.EventHandler(this.pasteMappingRuleToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(107, 6);
            this.toolStripSeparator1.Visible = false;
            // 
            // exportMappingRuleToolStripMenuItem
            // 
            this.exportMappingRuleToolStripMenuItem.Name = "exportMappingRuleToolStripMenuItem";
            this.exportMappingRuleToolStripMenuItem.Size = new System.Drawing.Size(110, 22);
            this.exportMappingRuleToolStripMenuItem.Text = "Export";
            this.exportMappingRuleToolStripMenuItem.Click += new System.EventHandler(this.exportMappingRuleToolStripMenuItem_Click);
            // 
            // importMappingRuleToolStripMenuItem
            // 
            this.importMappingRuleToolStripMenuItem.Name = "importMappingRuleToolStripMenuItem";
            this.importMappingRuleToolStripMenuItem.Size = new System.Drawing.Size(110, 22);
            this.importMappingRuleToolStripMenuItem.Text = "Import";
            this.importMappingRuleToolStripMenuItem.Click += new System.EventHandler(this.importMappingRuleToolStripMenuItem_Click);
            // 
            // getInfoToolStripMenuItem
            // 
            this.getInfoToolStripMenuItem.Name = "getInfoToolStripMenuItem";
            this.getInfoToolStripMenuItem.Size = new System.Drawing.Size(110, 22);
            this.getInfoToolStripMenuItem.Text = "Info";
            this.getInfoToolStripMenuItem.Click += new System.EventHandler(this.getInfoToolStripMenuItem_Click);
            // 
            // compareToolStripMenuItem
            // 
            this.compareToolStripMenuItem.Name = "compareToolStripMenuItem";
            this.compareToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.compareToolStripMenuItem.Text = "Compare";
            this.compareToolStripMenuItem.Click += new System.EventHandler(this.compareToolStripMenuItem_Click);
            // 
            // PositionTypesDockContent
            // 
            this.ClientSize = new System.Drawing.Size(334, 342);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "PositionTypesDockContent";
            this.Text = "Mapping Rules";
            this.Load += new System.EventHandler(this.PositionTypesDockContent_Load);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.positionTypeDataGrid)).EndInit();
            this.popupMenuCopyPasteMappingRule.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        #region BUTTONS CLICK

        private void addButton_Click(object sender, EventArgs e)
        {
            AddPositionType();
        }

        /// <summary>
        /// Adds a new mapping rule after checking the rule limit. The validator is told the count
        /// that adding would give (e.g. 5 rules become 6); if the limit refuses it, the real count
        /// (5) is reported back and a warning is shown.
        /// </summary>
        private void AddPositionType()
        {
            List<WorkingPositionsRow> workingPositions = GetActiveStateLayer().GetPositions();
            GetActiveStateLayer().FeatureValidator.HandleFeatureAction(FeatureAction.OnPositionTypeAdded, workingPositions.Count + 1);
            Response featureMessageNR = GetActiveStateLayer().FeatureValidator.IsFeatureAvailable(FeatureType.MappingRulesLimitation);
            if (!featureMessageNR.IsAllowed)
            {
                GetActiveStateLayer().FeatureValidator.HandleFeatureAction(FeatureAction.OnPositionTypeAdded, workingPositions.Count);
                MessageBox.Show(featureMessageNR.Message, @"Warning");
                return;
            }

            // The UPFT check box in the dialog is enabled only when the UniqueHoldings feature is
            // allowed; model names listed as excluded for this layer type are kept out of the
            // dialog's list.
            Response featureMessageUFT = GetActiveStateLayer().FeatureValidator.IsFeatureAvailable(FeatureType.UniqueHoldings);
            List<string> excludedModels = RSTranslatorConfiguration.Instance[this.GetActiveStateLayer().LayerType].ExcludedFromAddListModelNames;
            EditPositionTypeDialog editPositionTypeDialog = new EditPositionTypeDialog(GetActiveRMLSchemaConfiguration(), @"Add Mapping Rule", String.Empty, String.Empty, true, false, featureMessageUFT.IsAllowed, excludedModels);

            if (editPositionTypeDialog.ShowDialog() == DialogResult.OK)
            {
                this.childForm.EnableMappingControls(true);
                // Processing type comes from the layer type and the dialog's unique check box; the
                // new position is added enabled.
                ProcessingType processingType = ProcessingTypeHelper.CalculateProcessingType(this.layerManager.ActiveLayer.LayerType, editPositionTypeDialog.UniqCheckBoxChecked);
                GetActiveStateLayer().AddPosition(editPositionTypeDialog.PositionType, editPositionTypeDialog.PositionDescription, true, processingType, -1);
                // After the add, the last selected row's check cell is set to true, which runs
                // CellValueChanged for that row when that handler is not muted.
                this.positionTypeDataGrid.SelectedRows[this.positionTypeDataGrid.SelectedRows.Count - 1].Cells[this.PositionTypeCheckBoxColumn.Index].Value = true;
            }
        }

        private void editButton_Click(object sender, EventArgs e)
        {
            EditPositionType();
        }

        /// <summary>
        /// Does nothing without a selection. The dialog opens with the first selected row's name
        /// and type, and the update goes to that row.
        /// </summary>
        private void EditPositionType()
        {
            if ((positionTypeDataGrid.SelectedRows.Count == 0) || (positionTypeDataGrid.Rows.Count == 0))
                return;

            // The U cell is cast to bool directly, so it must hold a bool for the selected row.
            bool uniqProcessing = (bool)positionTypeDataGrid.SelectedRows[0].Cells[this.UseUniqProcessingTypeColumn.Index].Value;
            var enabled = true;

            if (!GetActiveStateLayer().FeatureValidator.IsFeatureAvailable(FeatureType.UniqueHoldings).IsAllowed)
            {
                enabled = false;
            }

            List<string> excludedModels = RSTranslatorConfiguration.Instance[this.GetActiveStateLayer().LayerType].ExcludedFromAddListModelNames;
            EditPositionTypeDialog editPositionTypeDialog = new EditPositionTypeDialog(GetActiveRMLSchemaConfiguration(), @"Edit Mapping Rule",
                positionTypeDataGrid.SelectedRows[0].Cells[this.PositionTypeTypeDescriptionColumn.Index].Value.ToString(), positionTypeDataGrid.SelectedRows[0].Cells[this.PositionTypeTypeNameColumn.Index].Value.ToString(), false, uniqProcessing, enabled, excludedModels);
            if (editPositionTypeDialog.ShowDialog() == DialogResult.OK)
            {
                // The ID cell holds a boxed int, set in BindPositionTypes, so a direct cast is
                // used.
                int index = (int)positionTypeDataGrid.SelectedRows[0].Cells[this.PositionTypeIDColumn.Index].Value;
                string name = (editPositionTypeDialog.PositionDescription);
                ProcessingType defaultValue = ProcessingTypeHelper.CalculateProcessingType(this.layerManager.ActiveLayer.LayerType, editPositionTypeDialog.UniqCheckBoxChecked);
                // The row's current enabled state is passed through unchanged; only the name and
                // processing type come from the dialog.
                GetActiveStateLayer().UpdatePosition(index, name, (bool)positionTypeDataGrid.SelectedRows[0].Cells[this.PositionTypeCheckBoxColumn.Index].Value, defaultValue);
                childForm.NotifyTreeNameChanged(index);
            }
        }

        /// <summary>
        /// Does nothing with no selection or no rows; otherwise the first selected row is deleted
        /// after confirmation.
        /// </summary>
        private void removeButton_Click(object sender, EventArgs e)
        {
            if ((positionTypeDataGrid.SelectedRows.Count == 0) || (positionTypeDataGrid.Rows.Count == 0))
                return;

            DeletePositionType();
        }

        /// <summary>
        /// Asks for confirmation by type name, then deletes the first selected position from the
        /// layer and has the child form recount column usage.
        /// </summary>
        private void DeletePositionType()
        {
            if (MessageBox.Show($@"Are you sure you want to delete Position Type ""{positionTypeDataGrid.SelectedRows[0].Cells[this.PositionTypeTypeNameColumn.Index].Value}""?", @"Delete Position Type", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
            {
                this.childForm.EnableMappingControls(true);
                int positionID = (int)positionTypeDataGrid.SelectedRows[0].Cells[this.PositionTypeIDColumn.Index].Value;
                GetActiveStateLayer().DeletePosition(positionID);
                childForm.RecalculateColumnsUsageCount();
            }
        }

        #endregion

        #region SEARCH IN COLUMN

        /// <summary>
        /// Continue runs a fresh search when no results are held, otherwise it moves to the next
        /// result.
        /// </summary>
        private void searchControl_SearchContinuePressed(object sender, EventArgs e)
        {
            SearchForPositionContinue();
        }

        /// <summary>
        /// Starts a new search for the control's current text.
        /// </summary>
        private void searchControl_SearchPressed(object sender, EventArgs e)
        {
            SearchForPositionAndDescription(this.searchPosTypesTextBox.SearchText);
        }

        /// <summary>
        /// Any text edit drops held results, so the next Continue searches again from the start.
        /// </summary>
        private void searchControl_SearchTextChanged(object sender, EventArgs e)
        {
            positionTypesToSearchFor = null;
            positionTypesToSearchForCurrentIndex = 0;
            positionTypeDataGrid.ClearSelection();
        }

        /// <summary>
        /// Steps through held results and wraps: with 3 results at index 2, the index goes to 3,
        /// which is past the end, so it returns to 0.
        /// </summary>
        private void SearchForPositionContinue()
        {
            if (positionTypesToSearchFor == null || positionTypesToSearchFor.Count == 0)
            {
                SearchForPositionAndDescription(this.searchPosTypesTextBox.SearchText);
                return;
            }

            positionTypesToSearchForCurrentIndex++;

            if (positionTypesToSearchForCurrentIndex >= positionTypesToSearchFor.Count())
            {
                positionTypesToSearchForCurrentIndex = 0;
            }

            SelectPositionTypeInGrid(positionTypesToSearchFor[positionTypesToSearchForCurrentIndex]);
        }

        #endregion

        #region BIND DATAGRID

        /// <summary>
        /// Makes the first selected row's position active in the layer; a row without an ID is
        /// skipped.
        /// </summary>
        public void UpdateActivePosition()
        {
            DataGridViewSelectedRowCollection selectedRows = this.positionTypeDataGrid.SelectedRows;
            if (selectedRows.Count == 0)
            {
                return;
            }

            if (selectedRows[0].Cells[this.PositionTypeIDColumn.Index].Value != null)
            {
                int ID = int.Parse(selectedRows[0].Cells[this.PositionTypeIDColumn.Index].Value.ToString());
                GetActiveStateLayer().SetActivePositionID(ID, true);
            }
        }

        /// <summary>
        /// Keeps at most two rows selected (the compare action needs exactly two) by deselecting
        /// any beyond index 1; in that case the active position is not changed. Otherwise the
        /// active position follows the selection unless selection handling is muted.
        /// </summary>
        private void positionTypeDataGrid_SelectionChanged(object sender, EventArgs e)
        {
            if (positionTypeDataGrid.SelectedRows.Count > 2)
            {
                for (int i = 2; i < positionTypeDataGrid.SelectedRows.Count; i++)
                {
                    positionTypeDataGrid.SelectedRows[i].Selected = false;
                }
                return;
            }

            if (handlePositionTypeSelectionChanged)
            {
                UpdateActivePosition();
            }
        }

        #endregion

        #region SEARCH POSITIONTYPES

        /// <summary>
        /// Clears the current results and selection, then asks the layer for positions matching the
        /// text and selects the first match. Empty text only clears.
        /// </summary>
        private void SearchForPositionAndDescription(string textToSearch)
        {
            positionTypesToSearchFor = null;
            positionTypesToSearchForCurrentIndex = 0;

            positionTypeDataGrid.ClearSelection();

            if (string.IsNullOrEmpty(textToSearch))
            {
                return;
            }

            positionTypesToSearchFor = GetActiveStateLayer().SearchForPositionType(textToSearch);

            if (positionTypesToSearchFor == null || positionTypesToSearchFor.Count == 0)
                return;

            SelectPositionTypeInGrid(positionTypesToSearchFor.First());
        }

        /// <summary>
        /// Selects the grid row whose first cell (the hidden ID column) equals the position's ID,
        /// compared with Equals on the boxed cell value, and makes the name cell current so the row
        /// scrolls into view. The selection is added to, not replaced.
        /// </summary>
        private void SelectPositionTypeInGrid(WorkingPositionsRow row)
        {
            if (row == null)
            {
                return;
            }

            DataGridViewRowCollection rows = positionTypeDataGrid.Rows;

            for (int i = 0; i < rows.Count; i++)
            {
                if (rows[i].Cells[0].Value.Equals(row.ID))
                {
                    rows[i].Selected = true;
                    positionTypeDataGrid.CurrentCell = rows[i].Cells[2];
                    break;
                }
            }
        }

        #endregion

        #region OTHER EVENTS

        /// <summary>
        /// Delete asks to remove the first selected rule when any row is selected.
        /// </summary>
        private void positionTypeDataGrid_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete && positionTypeDataGrid.SelectedRows.Count > 0)
            {
                DeletePositionType();
            }
        }

        /// <summary>
        /// Double-clicking anywhere on the grid opens the edit dialog for the selected row.
        /// </summary>
        private void positionTypeDataGrid_DoubleClick(object sender, EventArgs e)
        {
            EditPositionType();
        }

        #endregion

        #region HEADER CHECKBOX

        /// <summary>
        /// The header check box is only created here; it is placed inside the grid and its handler
        /// attached by positionTypeDataGrid_CellPainting.
        /// </summary>
        private void PositionTypesDockContent_Load(object sender, EventArgs e)
        {
            headerCheckBox = new CheckBox();
        }

        /// <summary>
        /// Applies the header check box to every position when the user toggles it. Nothing happens
        /// when muted or when all positions already have that value; a null from the layer falls
        /// through and is applied.
        /// </summary>
        private void ckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (!handlePositionTypeCheckedStateChanged)
            {
                return;
            }

            bool newValue = headerCheckBox.Checked;
            bool? oldValue = GetActiveStateLayer().GetAllPositionsChecked();

            if (oldValue != null && oldValue == newValue)
            {
                return;
            }

            // Per-row value changes are muted during the bulk update so that any check-cell writes
            // it leads to are not sent back row by row through CellValueChanged.
            handlePositionTypeCellValueChanged = false;

            GetActiveStateLayer().UpdateAllPositionsChecked(newValue);

            handlePositionTypeCellValueChanged = true;
        }

        /// <summary>
        /// Moves the header check box over the check column's header on each paint: a quarter of
        /// the header width in from its left edge and 2 pixels down, e.g. a 25-pixel header puts it
        /// 6 pixels in.
        /// </summary>
        private void positionTypeDataGrid_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (e.RowIndex == -1 && e.ColumnIndex == PositionTypeCheckBoxColumn.Index)
            {
                Rectangle rect = positionTypeDataGrid.GetCellDisplayRectangle(PositionTypeCheckBoxColumn.Index, -1, true);
                rect.X = rect.Location.X + rect.Width / 4;
                rect.Y = rect.Location.Y + 2;

                headerCheckBox.Size = new Size(18, 18);
                headerCheckBox.Location = rect.Location;

                // Added once: adding it again on every header paint made Mono repaint the grid
                // without end (and subscribed the handler once more each time).
                if (headerCheckBox.Parent == positionTypeDataGrid) return;
                headerCheckBox.CheckedChanged += new EventHandler(ckBox_CheckedChanged);
                positionTypeDataGrid.Controls.Add(headerCheckBox);
            }
        }

        #endregion

        /// <summary>
        /// A click on the status column runs a full mapping validation on the parent form; on other
        /// columns the pending edit is committed at once, so a check box click raises
        /// CellValueChanged without waiting for the cell to lose focus.
        /// </summary>
        private void positionTypeDataGrid_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex == this.ApproveStatusColumn.Index)
            {
                this.childForm.GetParentForm().ValidateMapping(this.childForm.Controller, this.childForm, true, false, true);
            }
            else
            {
                positionTypeDataGrid.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        #region POSITION TYPE CHECK CHANGED (enable/disable roles)

        /// <summary>
        /// Handles only the enable check box, and only when not muted. The row it writes is the
        /// edited row. UPFT processing is forced off when that feature is not allowed.
        /// </summary>
        private void positionTypeDataGrid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (!handlePositionTypeCellValueChanged)
            {
                return;
            }

            // Only the enable check column is acted on; other columns are read-only or ignored.
            if (e.ColumnIndex == PositionTypeCheckBoxColumn.Index)
            {
                bool uniqProcessing = (bool)positionTypeDataGrid.Rows[e.RowIndex].Cells[this.UseUniqProcessingTypeColumn.Index].Value;
                if (!GetActiveStateLayer().FeatureValidator.IsFeatureAvailable(FeatureType.UniqueHoldings).IsAllowed)
                {
                    uniqProcessing = false;
                }
                ProcessingType processingType = ProcessingTypeHelper.CalculateProcessingType(this.layerManager.ActiveLayer.LayerType, uniqProcessing);
                // Sends the row's ID, description and new enabled state to the layer, with the
                // processing type recomputed from the U cell.
                GetActiveStateLayer().UpdatePosition((int)positionTypeDataGrid.Rows[e.RowIndex].Cells[PositionTypeIDColumn.Index].Value, (string)positionTypeDataGrid.Rows[e.RowIndex].Cells[PositionTypeTypeDescriptionColumn.Index].Value, (bool)positionTypeDataGrid.Rows[e.RowIndex].Cells[PositionTypeCheckBoxColumn.Index].Value, processingType);
                positionTypeDataGrid.EndEdit();
                // Refreshes the status icon of the active position's row after a per-position
                // re-validation.
                this.UpdateCellApproveStatus(GetActiveStateLayer().GetActivePositionID(), true);
            }
        }

        #endregion

        #region COPY PASTE MAPPING RULE

        /// <summary>
        /// Right-click opens the context menu; any other button records the pressed row and a drag
        /// box of the system drag size centred on the press, e.g. a 4x4 drag size at (100, 50)
        /// gives a box from (98, 48).
        /// </summary>
        private void positionTypeDataGrid_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                DisplayPopupMenuForCopyPasteMappingRule(e.X, e.Y);
            }
            else
            {
                rowIndexFromMouseDown = positionTypeDataGrid.HitTest(e.X, e.Y).RowIndex;
                if (rowIndexFromMouseDown != -1)
                {
                    Size dragSize = SystemInformation.DragSize;
                    dragBoxFromMouseDown = new Rectangle(new Point(e.X - (dragSize.Width / 2), e.Y - (dragSize.Height / 2)), dragSize);
                }
                else
                    dragBoxFromMouseDown = Rectangle.Empty;
            }
        }

        /// <summary>
        /// Enables each menu item for the current selection: copy and export need exactly one row
        /// and copyable layer state, compare needs two rows of the same type, and info needs a
        /// non-empty link for the selected rule.
        /// </summary>
        private void DisplayPopupMenuForCopyPasteMappingRule(int x, int y)
        {
            copyMappingRuleToolStripMenuItem.Enabled = CanCopyMappingRule() && this.positionTypeDataGrid.SelectedRows.Count == 1;
            pasteMappingRuleToolStripMenuItem.Enabled = CanPasteMappingRule();
            compareToolStripMenuItem.Enabled = this.CanCompareMappingRules();
            exportMappingRuleToolStripMenuItem.Enabled = CanCopyMappingRule() && this.positionTypeDataGrid.SelectedRows.Count == 1;
            getInfoToolStripMenuItem.Enabled = !string.IsNullOrEmpty(GetTechInfoForSelectedPostion());
            popupMenuCopyPasteMappingRule.Show(positionTypeDataGrid, x, y);
        }

        private void copyMappingRuleToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CopyMappingRule();
        }

        private void pasteMappingRuleToolStripMenuItem_Click(object sender, EventArgs e)
        {
            PasteMappingRule();
        }

        /// <summary>
        /// True only when the helper allows copying from the active layer and exactly one row is
        /// selected.
        /// </summary>
        public bool CanCopyMappingRule()
        {
            if (!CopyPasteMappingRuleHelper.CanCopyMappingRule(GetActiveStateLayer()))
            {
                return false;
            }

            return this.positionTypeDataGrid.SelectedRows.Count == 1;
        }

        /// <summary>
        /// Copies the single selected rule through the helper, after the selection and CopyPaste
        /// feature checks.
        /// </summary>
        public void CopyMappingRule()
        {
            if (!IsCopyExportAllowed())
            {
                return;
            }

            int positionID = (int)this.positionTypeDataGrid.SelectedRows[0].Cells[this.PositionTypeIDColumn.Index].Value;
            CopyPasteMappingRuleHelper.CopyMappingRule(GetActiveStateLayer(), positionID);
        }

        /// <summary>
        /// Writes the selected rule to an XML file chosen by the user; cancelling the dialog does
        /// nothing, and any exception is shown as an error message.
        /// </summary>
        public void ExportMappingRule()
        {
            if (!IsCopyExportAllowed())
            {
                return;
            }

            try
            {
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.DefaultExt = "xml";
                saveFileDialog.Filter = "XML Files|*.xml";
                saveFileDialog.FilterIndex = 1;
                saveFileDialog.RestoreDirectory = true;

                if (saveFileDialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }

                int positionID = (int)this.positionTypeDataGrid.SelectedRows[0].Cells[this.PositionTypeIDColumn.Index].Value;
                CopyPasteMappingRuleHelper.ExportMappingRule(GetActiveStateLayer(), positionID, saveFileDialog.FileName);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, @"Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Needs a copyable single selection and the CopyPaste feature; only the feature refusal
        /// shows a message.
        /// </summary>
        public bool IsCopyExportAllowed()
        {
            if (!CanCopyMappingRule())
            {
                return false;
            }

            return IsCopyPasteAllowedByFeatureValidator();
        }

        /// <summary>
        /// Shows the validator's message and returns false when CopyPaste is not available.
        /// </summary>
        private bool IsCopyPasteAllowedByFeatureValidator()
        {
            Response featureValidatorResponse = GetActiveStateLayer().FeatureValidator.IsFeatureAvailable(FeatureType.CopyPaste);
            if (!featureValidatorResponse.IsAllowed)
            {
                MessageBox.Show(featureValidatorResponse.Message, @"Warning");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads a rule from an XML file into the active layer; this needs only the CopyPaste
        /// feature, not a selection. Column type discrepancies reported by the import are listed in
        /// a dialog, and exceptions are shown as errors.
        /// </summary>
        public void ImportMappingRule()
        {
            if (!IsCopyPasteAllowedByFeatureValidator())
            {
                return;
            }

            try
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.DefaultExt = "xml";
                openFileDialog.Filter = "XML Files|*.xml";
                openFileDialog.RestoreDirectory = true;

                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    List<ColumnTypeDiscrepancyItem> discrepancies = CopyPasteMappingRuleHelper.ImportMappingRule(GetActiveStateLayer(), openFileDialog.FileName);
                    if (discrepancies != null && discrepancies.Count > 0)
                    {
                        ColumnTypeDiscrepanciesDialog columnTypeDiscrepanciesDialog = new ColumnTypeDiscrepanciesDialog(discrepancies);
                        columnTypeDiscrepanciesDialog.ShowDialog();
                    }
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, @"Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Pasting is decided entirely by the helper for the active layer.
        /// </summary>
        public bool CanPasteMappingRule()
        {
            return CopyPasteMappingRuleHelper.CanPasteMappingRule(GetActiveStateLayer());
        }

        /// <summary>
        /// True only for exactly two selected rows whose positions share the same TypeID.
        /// </summary>
        public bool CanCompareMappingRules()
        {
            if (this.positionTypeDataGrid.SelectedRows.Count != 2)
            {
                return false;
            }

            int firstPositionID = (int)this.positionTypeDataGrid.SelectedRows[0].Cells[this.PositionTypeIDColumn.Index].Value;
            int secondPositionId = (int)this.positionTypeDataGrid.SelectedRows[1].Cells[this.PositionTypeIDColumn.Index].Value;
            var firstPosition = GetActiveStateLayer().GetPositionByID(firstPositionID);
            var secondPosition = GetActiveStateLayer().GetPositionByID(secondPositionId);

            return firstPosition.TypeID == secondPosition.TypeID;
        }

        /// <summary>
        /// Pastes into the active layer; a refusal is shown with the helper's message.
        /// </summary>
        public void PasteMappingRule()
        {
            Response response = CopyPasteMappingRuleHelper.PasteMappingRule(GetActiveStateLayer());
            if (!response.IsAllowed)
            {
                MessageBox.Show(response.Message, @"Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

        }

        #endregion
        /// <summary>
        /// Opens the selected rule's technical notes link with Process.Start, which hands it to the
        /// shell; an empty link does nothing.
        /// </summary>
        private void ShowMappingRuleInfo()
        {
            string url = GetTechInfoForSelectedPostion();
            if (string.IsNullOrEmpty(url))
            {
                return;
            }

            Process.Start(url);
        }

        /// <summary>
        /// Looks up the first selected row's position and model type and returns the schema
        /// configuration's technical notes link for it, or empty when nothing is selected.
        /// </summary>
        private string GetTechInfoForSelectedPostion()
        {
            if (positionTypeDataGrid.SelectedRows.Count == 0)
            {
                return string.Empty;
            }

            var positionID = (int)positionTypeDataGrid.SelectedRows[0].Cells[this.PositionTypeIDColumn.Index].Value;
            WorkingPositionsRow position = GetActiveStateLayer().GetPositionByID(positionID);
            PositionType modelType = PostionTypeProxy.Instance.GetPostionTypeByID(position.TypeID);
            return GetActiveStateLayer().RMLSchemaData.RMLSchemaConfiguration.GetTechnicalNotesLink(modelType);
        }

        /// <summary>
        /// Read on every call, so each operation uses the layer active at that moment.
        /// </summary>
        private StateLayer GetActiveStateLayer()
        {
            return this.layerManager.ActiveLayer;
        }

        private RMLSchemaConfiguration GetActiveRMLSchemaConfiguration()
        {
            return this.GetActiveStateLayer().RMLSchemaData.RMLSchemaConfiguration;
        }

        #region Update DataGridPositions

        /// <summary>
        /// Saves the grid's row order into the layer after a drag or sort. The first pass looks for
        /// any row whose stored index differs from its row; when none does, nothing is saved and no
        /// undo state is recorded. Otherwise the undo state is remembered before all indexes are
        /// rewritten.
        /// </summary>
        private void UpdateDataGridPositions()
        {
            bool listHasChanged = false;
            for (int rowIndex = 0; rowIndex < positionTypeDataGrid.RowCount; rowIndex++)
            {
                WorkingPositionsRow position = GetPositionOfDataGridRow(rowIndex);
                if ((position != null) && (position.PositionInDataGrid != rowIndex))
                {
                    listHasChanged = true;
                    break;
                }
            }

            if (!listHasChanged)
            {
                return;
            }

            this.GetActiveStateLayer().ControllerState.RememberCurrentUndoRedoState(this.GetActiveStateLayer());
            for (int rowIndex = 0; rowIndex < positionTypeDataGrid.RowCount; rowIndex++)
            {
                WorkingPositionsRow position = GetPositionOfDataGridRow(rowIndex);
                if (position != null)
                {
                    GetActiveStateLayer().UpdateDataGridPositionIndex(position, rowIndex);
                }
            }
        }

        #endregion

        #region Get Position Of DataGrid Row

        /// <summary>
        /// Maps a grid row to its position through the hidden ID cell; a row without an ID gives
        /// null.
        /// </summary>
        private WorkingPositionsRow GetPositionOfDataGridRow(int rowIndex)
        {
            DataGridViewRow dataGridViewRow = this.positionTypeDataGrid.Rows[rowIndex];

            if (dataGridViewRow.Cells[PositionTypeIDColumn.Index].Value == null)
            {
                return null;
            }

            int positionId = (int)dataGridViewRow.Cells[PositionTypeIDColumn.Index].Value;
            return GetActiveStateLayer().GetPositionByID(positionId);
        }

        #endregion

        private void getInfoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ShowMappingRuleInfo();
        }

        /// <summary>
        /// These two button handlers call the same export and import actions as the context menu
        /// items below.
        /// </summary>
        private void exportBtn_Click(object sender, EventArgs e)
        {
            ExportMappingRule();
        }

        private void importBtn_Click(object sender, EventArgs e)
        {
            ImportMappingRule();
        }

        private void exportMappingRuleToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ExportMappingRule();
        }

        private void importMappingRuleToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ImportMappingRule();
        }

        /// <summary>
        /// Starts a move drag of the pressed row once the left button leaves the drag box; no drag
        /// starts when the press was not on a row.
        /// </summary>
        private void positionTypeDataGrid_MouseMove(object sender, MouseEventArgs e)
        {
            if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
            {
                if (dragBoxFromMouseDown != Rectangle.Empty &&
                    !dragBoxFromMouseDown.Contains(e.X, e.Y))
                {
                    positionTypeDataGrid.DoDragDrop(positionTypeDataGrid.Rows[rowIndexFromMouseDown], DragDropEffects.Move);
                }
            }
        }

        private void positionTypeDataGrid_DragOver(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.Move;
        }

        /// <summary>
        /// Moves the dragged row to the row under the drop point, or to the last row when dropped
        /// below all rows, then persists the new order. The dropped point arrives in screen
        /// coordinates and is converted to grid coordinates before the hit test.
        /// </summary>
        private void positionTypeDataGrid_DragDrop(object sender, DragEventArgs e)
        {
            Point clientPoint = positionTypeDataGrid.PointToClient(new Point(e.X, e.Y));
            rowIndexOfItemUnderMouseToDrop = positionTypeDataGrid.HitTest(clientPoint.X, clientPoint.Y).RowIndex;

            if (rowIndexOfItemUnderMouseToDrop == -1)
            {
                rowIndexOfItemUnderMouseToDrop = positionTypeDataGrid.Rows.Count - 1;
            }

            if (e.Effect == DragDropEffects.Move)
            {
                DataGridViewRow rowToMove = e.Data.GetData(typeof(DataGridViewRow)) as DataGridViewRow;
                // The row is removed first, then inserted at the target index, so indexes after
                // the source shift down by one before the insert.
                positionTypeDataGrid.Rows.RemoveAt(rowIndexFromMouseDown);
                positionTypeDataGrid.Rows.Insert(rowIndexOfItemUnderMouseToDrop, rowToMove);
                UpdateDataGridPositions();
            }
        }

        /// <summary>
        /// Sorting by a column header changes row order, so the new order is saved to the layer.
        /// </summary>
        private void positionTypeDataGrid_Sorted(object sender, EventArgs e)
        {
            UpdateDataGridPositions();
        }

        /// <summary>
        /// Opens the compare form for the two selected rules; this menu item is enabled only when
        /// CanCompareMappingRules found exactly two rows of the same type.
        /// </summary>
        private void compareToolStripMenuItem_Click(object sender, EventArgs e)
        {
            int firstPositionID = (int)this.positionTypeDataGrid.SelectedRows[0].Cells[this.PositionTypeIDColumn.Index].Value;
            int secondPositionId = (int)this.positionTypeDataGrid.SelectedRows[1].Cells[this.PositionTypeIDColumn.Index].Value;
            var firstPosition = GetActiveStateLayer().GetPositionByID(firstPositionID);
            var secondPosition = GetActiveStateLayer().GetPositionByID(secondPositionId);
            CompareForm form = new CompareForm(this.childForm, firstPosition.ID, secondPosition.ID);
            form.ShowDialog();
        }
    }
}
