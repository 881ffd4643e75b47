/*
 * An abstract WinForms dock panel that shows filter expressions as a tree and, in a read-only
 * grid, the criteria items of whichever expression is selected. Derived classes supply and store
 * the expressions through the abstract Control* methods, while item edits, deletions and searches
 * go straight to the active state layer of layerManager. Controller-state events and layer changes
 * rebuild the whole tree through BindFilterExpressions. Selecting a tree node raises AfterSelect,
 * which rebinds the grid from the node's FilterExpressionsRow tag. Two nesting rules are enforced:
 * an expression that already has items cannot get child expressions, and an expression with
 * children cannot take dropped items.
 */
using SOLRETOR.Business;
using SOLRETOR.Business.Helpers;
using SOLRETOR.Business.StateLayers;
using SOLRETOR.Common.Helpers;
using SOLRETOR.Data;
using SOLRETOR.Data.Enums;
using static SOLRETOR.Data.RSTranslatorControllerStateDO;
using SOLRETOR.Presentation.SynoLin.Controls.SearchControl;
using SOLRETOR.Presentation.SynoLin.Dialogs;
using SOLRETOR.Presentation.SynoLin.Forms;
using SOLRETOR.Presentation.SynoLin.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace RSTranslator.Forms.FloatingDockContents
{
    /// <summary>
    /// Tree and grid display, dialogs, drag-drop and search live here, while each derived class
    /// decides which expressions belong to its panel and how they are read and written.
    /// </summary>
    abstract class FilterDockContent : DockContent
    {
        #region Constants
        /// <summary>
        /// Text of the single untagged root node created on every rebuild; because it has no Tag,
        /// GetSelectedFilterExpressionID returns null while it is selected.
        /// </summary>
        private const string ROOT_ELEMENT_NAME = "Filter Expressions";
        /// <summary>
        /// Used for the first sibling at a level, which shows no rule type: rule name N with 3
        /// items gives "N(items: 3)".
        /// </summary>
        private const string FILTER_EXPRESSION_REPRESENTATION_NORULETYPE = "{0}(items: {1})";
        /// <summary>
        /// Used for every later sibling, with the rule type placed first: type T, name N and 2
        /// items give "T N(items: 2)".
        /// </summary>
        private const string FILTER_EXPRESSION_REPRESENTATION_WITHRULETYPE = "{0} {1}(items: {2})";
        /// <summary>
        /// Wraps the type label in double quotes when the item's IsAddQuotes flag is set, so
        /// Constant is shown as "Constant" with quotes.
        /// </summary>
        private const string QUOTED_FILTERING_TYPE_REPRESENTATION = "\"{0}\"";
        #endregion

        private Button deleteFilterRuleButton;
        private Button editFilterRuleButton;
        private Button addFilterRuleButton;
        private TreeView filterExpressionsTreeView;
        private DataGridView filterCriteriaDataGrid;
        private SearchControl searchFilter;

        /// <summary>
        /// Used for its controller-state events and for RecalculateColumnsUsageCount after items or
        /// expressions are removed.
        /// </summary>
        protected SynoLinMDIChildForm childForm;
        /// <summary>
        /// Its ActiveLayer serves all direct item reads and writes, and its LayerChangedEvent
        /// triggers a full rebind.
        /// </summary>
        private RSTranslatorLayerManager layerManager;

        /// <summary>
        /// Recreated on every BindFilterExpressions call; node lookups start from here.
        /// </summary>
        private TreeNode filterExpressionsRootNode;
        /// <summary>
        /// Results of the current search; null means no search is active, and the next continue
        /// request then starts a new one.
        /// </summary>
        private List<FilterExpressionItemsRow> filterToSearchFor;
        private Button addSourceFieldButton;
        private Button editSourceFieldButton;
        private Button removeSourceFieldButton;
        private DataGridViewTextBoxColumn FilterCriteriaColumnID;
        private DataGridViewTextBoxColumn FilterCriteriaColumnGroupID;
        private DataGridViewTextBoxColumn FilterCriteriaOperatorName;
        private DataGridViewTextBoxColumn FilterCriteriaColumnName;
        private DataGridViewTextBoxColumn FilterCriteriaColumnType;
        private DataGridViewTextBoxColumn FilterCriteriaColumnOperation;
        private DataGridViewTextBoxColumn FilterCriteriaColumnValue;
        /// <summary>
        /// Cursor into filterToSearchFor, wrapped back to 0 past the end and reset to 0 whenever
        /// the search text changes.
        /// </summary>
        private int filterToSearchForCurrentIndex;

        public TreeView FilterExpressionsTreeView
        {
            get { return this.filterExpressionsTreeView; }
            private set { this.filterExpressionsTreeView = value; }
        }
        public DataGridView FilterCriteriaDataGrid
        {
            get { return this.filterCriteriaDataGrid; }
            private set { this.filterCriteriaDataGrid = value; }
        }
        #region control state (abstract) methods
        protected abstract List<FilterExpressionsRow> ControlGetFilterExpressions();
        protected abstract List<FilterExpressionItemsRow> ControlGetFilterExpressionItems();
        protected abstract List<FilterExpressionItemsRow> ControlGetFilterExpressionItemByFilterExpressionID(int filterExpressionID);

        /// <summary>
        /// Used after a drop to fetch the row whose node text must be refreshed, and in
        /// AddFilterExpression to look up the rule type of siblings.
        /// </summary>
        protected abstract FilterExpressionsRow ControlGetFilterExpressionFromActiveWorkingPosition(int filterExpressionID);
        protected abstract FilterExpressionItemsRow ControlGetFilterExpressionItem(int selectedFilterExpressionID, int selectedFilterItemID);

        /// <summary>
        /// parentItemID is the selected expression's ID, or null to add at top level when the root
        /// node is selected.
        /// </summary>
        protected abstract void ControlAddFilterExpression(string ruleName, string ruleType, int? parentItemID, bool needNotify, bool needRememberUndoState);
        protected abstract void ControlUpdateFilterExpression(FilterExpressionsRow expression, string ruleName, string ruleType);

        protected abstract void ControlDeleteFilterExpression(int expressionID);
        /// <summary>
        /// Gate used by the public entry points so that rows owned by another panel are ignored.
        /// </summary>
        public abstract bool ControlIsFilterExpressionBelongToUs(FilterExpressionsRow expression);
        protected abstract bool ControlIsAddFilterExceptionAllowed();
        /// <summary>
        /// needNotify lets a batch of adds raise change notifications only once; the drag-drop
        /// handler sets it only for the last column.
        /// </summary>
        public abstract void ControlAddFilterExpressionItem(
            int inputDataSetColumnID,
            PositionDataFilterMappingType filterType,
            string filterOperation,
            string filterValue,
            bool needNotify,
            int filterExpressionID);
        /// <summary>
        /// Supplies the item count shown in each node's text.
        /// </summary>
        protected abstract List<FilterExpressionItemsRow> GetExpressionItemsByRootExpressionID(int id);
        #endregion

        #region trees and grid management routines
        /// <summary>
        /// InitializeComponent runs first so the tree and grid exist before any subscribed event
        /// can reach the handlers.
        /// </summary>
        public FilterDockContent(SynoLinMDIChildForm childForm, RSTranslatorLayerManager layerManager) : base()
        {
            InitializeComponent();
            this.childForm = childForm;
            this.layerManager = layerManager;
            layerManager.LayerChangedEvent += this.OnLayerChanged;

            this.childForm.Controller.ControllerState.OnFilteringListChanged += new RSTranslatorControllerStateEvents.FilteringListChangedHandler(ControllerState_OnFilteringListChanged);
            this.childForm.Controller.ControllerState.OnGlobalFiltersMappingChanged += new RSTranslatorControllerStateEvents.GlobalFiltersMappingChangedHandler(ControllerState_OnGlobalFiltersMappingChanged);
        }

        /// <summary>
        /// Returns null for no selection, for the root node (which has no Tag), or for any node
        /// whose Tag is not a FilterExpressionsRow.
        /// </summary>
        public int? GetSelectedFilterExpressionID()
        {
            TreeNode selectedNode = this.filterExpressionsTreeView.SelectedNode;
            if (selectedNode == null)
                return null;

            FilterExpressionsRow selectedExpression = selectedNode.Tag as FilterExpressionsRow;
            if (selectedExpression == null)
                return null;

            return selectedExpression.ID;
        }

        /// <summary>
        /// Rebuilds the tree from scratch and tries to reselect the previously selected expression
        /// by ID. When it cannot, it falls back to the node chosen by
        /// BindFilterExpressionsRecurcise, or to the root.
        /// </summary>
        public void BindFilterExpressions(bool restoreSelectedNode = false)
        {
            FilterExpressionsRow selectedRow = null;
            if (this.filterExpressionsTreeView.SelectedNode != null)
            {
                selectedRow = this.filterExpressionsTreeView.SelectedNode.Tag as FilterExpressionsRow;
                // fix: set selected row to null because after Recalculate method is called in some cases
                // we have Tag value for a signle TreeNode in a several nodes. I.e. we have 2+ active nodes and one real for a tag value.
                this.filterExpressionsTreeView.SelectedNode.Tag = null;
            }
            // The selected row was captured above, because clearing the nodes drops the old
            // selection.
            this.filterExpressionsTreeView.Nodes.Clear();

            this.filterExpressionsRootNode = new TreeNode(ROOT_ELEMENT_NAME);
            this.filterExpressionsTreeView.Nodes.Add(this.filterExpressionsRootNode);

            TreeNode selectedTreeNode = null;

            int? selectedRowID = null;
            // A detached row has left its table, so its ID is not sought and selection falls back
            // to the recursion's default choice.
            if (selectedRow != null && selectedRow.RowState != System.Data.DataRowState.Detached)
            { //. fix: when drawing node we need to find if current node is selected node or not.
                selectedRowID = selectedRow.ID;
            }
            this.BindFilterExpressionsRecurcise(this.filterExpressionsRootNode, null, selectedRowID, ref selectedTreeNode);

            this.filterExpressionsTreeView.ExpandAll();
            // selectedTreeNode stays null only when there are no expressions at all. Assigning a
            // new SelectedNode raises AfterSelect, which rebinds the grid.
            if (selectedTreeNode == null)
            {
                this.filterExpressionsTreeView.SelectedNode = this.filterExpressionsRootNode;
            }
            else
            {
                this.filterExpressionsTreeView.SelectedNode = selectedTreeNode;
            }
        }

        /// <summary>
        /// Updates one node in place instead of rebuilding the tree; the drag-drop handler uses it
        /// to refresh the item count after adding items.
        /// </summary>
        public void OnFilterExpressionChanged(FilterExpressionsRow expression)
        {
            if (!ControlIsFilterExpressionBelongToUs(expression))
                return;

            TreeNode expressionNode = this.FindFilterExpressionTreeNode(expression);

            // if such node is'nt found that
            if (expressionNode == null)
            { // create it and link by the way
                // A row with no node yet is treated as a new child of the currently selected node,
                // so a node must be selected when this runs.
                expressionNode = new TreeNode();
                filterExpressionsTreeView.SelectedNode.Nodes.Add(expressionNode);
                this.filterExpressionsTreeView.SelectedNode = expressionNode;
            }
            expressionNode.ImageIndex = MappingVisualizationHelper.GetTreeIconIndexForExpressionNode(expression);
            expressionNode.SelectedImageIndex = MappingVisualizationHelper.GetTreeIconIndexForExpressionNode(expression);
            expressionNode.Tag = expression;

            // The first-child flag decides whether the rule type is shown; a freshly appended node
            // counts as first only if its parent had no other children.
            bool isFirstChild = false;
            if (expressionNode.Parent != null && expressionNode.Parent.Nodes.Count > 0)
            {
                isFirstChild = expressionNode.Parent.Nodes[0] == expressionNode;
            }

            expressionNode.Text = GetFilterExpressionTreeNodeText(expression, isFirstChild);
            // The colour is derived from the full expression and item lists, not from this row
            // alone.
            expressionNode.ForeColor = MappingVisualizationHelper.GetColorForExpressionTreeItem(
                expression,
                ControlGetFilterExpressions(),
                ControlGetFilterExpressionItems());

            filterExpressionsTreeView.ExpandAll();
        }

        /// <summary>
        /// Clears the grid first, so the root node or no selection leaves the grid empty. It then
        /// adds one row per item of the selected expression, filling the hidden ID and Group ID
        /// cells that later lookups parse.
        /// </summary>
        public void BindFiteringList()
        {
            filterCriteriaDataGrid.Rows.Clear();

            int? filterExpressionIDToProcess = GetSelectedFilterExpressionID();
            if (filterExpressionIDToProcess == null)
                return;

            List<FilterExpressionItemsRow> expressionItems = ControlGetFilterExpressionItemByFilterExpressionID(
                filterExpressionIDToProcess.Value);
            if (expressionItems.Count() == 0)
                return;

            foreach (FilterExpressionItemsRow filteringItem in expressionItems)
            {
                //. create new row
                int rowIndex = filterCriteriaDataGrid.Rows.Add();
                filterCriteriaDataGrid.Rows[rowIndex].Cells[FilterCriteriaColumnID.Index].Value
                    = filteringItem.ID;
                filterCriteriaDataGrid.Rows[rowIndex].Cells[FilterCriteriaColumnGroupID.Index].Value
                    = filteringItem.FilterExpressionID;
                // The source field name comes from the active layer via the item's
                // InputDatasetColumnID, then passes through StringHelper.EmbraceColumnName.
                filterCriteriaDataGrid.Rows[rowIndex].Cells[FilterCriteriaColumnName.Index].Value =
                    StringHelper.EmbraceColumnName(
                        GetActiveStateLayer().GetInputDatasetColumn(filteringItem.InputDatasetColumnID).ColumnName);

                // The first item has nothing before it to join with, so its operator cell stays
                // blank, while later items show their FilterExpressionType.
                if (filteringItem == expressionItems.First())
                {
                    filterCriteriaDataGrid.Rows[rowIndex].Cells[FilterCriteriaOperatorName.Index].Value = string.Empty;
                }
                else
                {
                    filterCriteriaDataGrid.Rows[rowIndex].Cells[FilterCriteriaOperatorName.Index].Value
                    = GetLogicalOperatorName(filteringItem);
                }

                // Type, operation and value are filled here. This method also rewrites the
                // operator based on rowIndex == 0, which gives the same result because rows are
                // appended to a cleared grid in item order.
                FillFilterCriteriaRowDetails(rowIndex, filteringItem);
            }
        }

        /// <summary>
        /// A null FilterExpressionType is shown as an empty operator instead of throwing from the
        /// typed accessor.
        /// </summary>
        private string GetLogicalOperatorName(FilterExpressionItemsRow filteringItem)
        {
            if (filteringItem.IsFilterExpressionTypeNull())
                return string.Empty;
            return filteringItem.FilterExpressionType;
        }

        /// <summary>
        /// Finds the grid row whose hidden ID cell matches and refreshes its detail cells, leaving
        /// the source field name untouched; it does nothing if the item is not shown.
        /// </summary>
        public void UpdateFilteringListItem(FilterExpressionItemsRow filteringItem)
        {
            foreach (DataGridViewRow gridRow in this.filterCriteriaDataGrid.Rows)
            {
                int itemID = int.Parse(gridRow.Cells[FilterCriteriaColumnID.Index].Value.ToString());
                if (itemID == filteringItem.ID)
                {
                    FillFilterCriteriaRowDetails(gridRow.Index, filteringItem);
                    break;
                }
            }
        }
        #endregion

        /// <summary>
        /// Lays out the expression tree on the left, the read-only full-row-select grid on the
        /// right with hidden ID and Group ID columns, and a button row under each. It wires every
        /// handler below; the source-field Add button starts disabled.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FilterDockContent));
            this.deleteFilterRuleButton = new System.Windows.Forms.Button();
            this.editFilterRuleButton = new System.Windows.Forms.Button();
            this.addFilterRuleButton = new System.Windows.Forms.Button();
            this.filterExpressionsTreeView = new System.Windows.Forms.TreeView();
            this.filterCriteriaDataGrid = new System.Windows.Forms.DataGridView();
            this.FilterCriteriaColumnID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.FilterCriteriaColumnGroupID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.FilterCriteriaOperatorName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.FilterCriteriaColumnName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.FilterCriteriaColumnType = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.FilterCriteriaColumnOperation = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.FilterCriteriaColumnValue = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.addSourceFieldButton = new System.Windows.Forms.Button();
            this.editSourceFieldButton = new System.Windows.Forms.Button();
            this.removeSourceFieldButton = new System.Windows.Forms.Button();
            this.searchFilter = new SOLRETOR.Presentation.SynoLin.Controls.SearchControl.SearchControl();
            ((System.ComponentModel.ISupportInitialize)(this.filterCriteriaDataGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // deleteFilterRuleButton
            // 
            this.deleteFilterRuleButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.deleteFilterRuleButton.Location = new System.Drawing.Point(156, 246);
            this.deleteFilterRuleButton.Name = "deleteFilterRuleButton";
            this.deleteFilterRuleButton.Size = new System.Drawing.Size(70, 23);
            this.deleteFilterRuleButton.TabIndex = 31;
            this.deleteFilterRuleButton.Text = "Remove";
            this.deleteFilterRuleButton.UseVisualStyleBackColor = true;
            this.deleteFilterRuleButton.Click += new System.EventHandler(this.deleteFilterItemGroupButton_Click);
            // 
            // editFilterRuleButton
            // 
            this.editFilterRuleButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.editFilterRuleButton.Location = new System.Drawing.Point(80, 246);
            this.editFilterRuleButton.Name = "editFilterRuleButton";
            this.editFilterRuleButton.Size = new System.Drawing.Size(70, 23);
            this.editFilterRuleButton.TabIndex = 30;
            this.editFilterRuleButton.Text = "Edit...";
            this.editFilterRuleButton.UseVisualStyleBackColor = true;
            this.editFilterRuleButton.Click += new System.EventHandler(this.editFilterItemGroupButton_Click);
            // 
            // addFilterRuleButton
            // 
            this.addFilterRuleButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.addFilterRuleButton.Location = new System.Drawing.Point(3, 246);
            this.addFilterRuleButton.Name = "addFilterRuleButton";
            this.addFilterRuleButton.Size = new System.Drawing.Size(70, 23);
            this.addFilterRuleButton.TabIndex = 29;
            this.addFilterRuleButton.Text = "Add...";
            this.addFilterRuleButton.UseVisualStyleBackColor = true;
            this.addFilterRuleButton.Click += new System.EventHandler(this.addFilterItemGroupButton_Click);
            // 
            // filterExpressionsTreeView
            // 
            this.filterExpressionsTreeView.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left)));
            this.filterExpressionsTreeView.HideSelection = false;
            this.filterExpressionsTreeView.Location = new System.Drawing.Point(3, 2);
            this.filterExpressionsTreeView.Name = "filterExpressionsTreeView";
            this.filterExpressionsTreeView.Size = new System.Drawing.Size(223, 238);
            this.filterExpressionsTreeView.TabIndex = 28;
            this.filterExpressionsTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.filterItemsGroupsTreeView_AfterSelect);
            this.filterExpressionsTreeView.DoubleClick += new System.EventHandler(this.filterItemsGroupsTreeView_DoubleClick);
            this.filterExpressionsTreeView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.filterExpressionsTreeView_KeyDown);
            // 
            // filterCriteriaDataGrid
            // 
            this.filterCriteriaDataGrid.AllowDrop = true;
            this.filterCriteriaDataGrid.AllowUserToAddRows = false;
            this.filterCriteriaDataGrid.AllowUserToDeleteRows = false;
            this.filterCriteriaDataGrid.AllowUserToResizeRows = false;
            this.filterCriteriaDataGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.filterCriteriaDataGrid.BackgroundColor = System.Drawing.SystemColors.ButtonFace;
            this.filterCriteriaDataGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.filterCriteriaDataGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.FilterCriteriaColumnID,
            this.FilterCriteriaColumnGroupID,
            this.FilterCriteriaOperatorName,
            this.FilterCriteriaColumnName,
            this.FilterCriteriaColumnType,
            this.FilterCriteriaColumnOperation,
            this.FilterCriteriaColumnValue});
            this.filterCriteriaDataGrid.GridColor = System.Drawing.SystemColors.AppWorkspace;
            this.filterCriteriaDataGrid.Location = new System.Drawing.Point(232, 2);
            this.filterCriteriaDataGrid.Name = "filterCriteriaDataGrid";
            this.filterCriteriaDataGrid.ReadOnly = true;
            this.filterCriteriaDataGrid.RowHeadersVisible = false;
            this.filterCriteriaDataGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.filterCriteriaDataGrid.Size = new System.Drawing.Size(442, 238);
            this.filterCriteriaDataGrid.TabIndex = 27;
            this.filterCriteriaDataGrid.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.filterCriteriaDataGrid_CellDoubleClick);
            this.filterCriteriaDataGrid.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.filterCriteriaDataGrid_CellFormatting);
            this.filterCriteriaDataGrid.DragDrop += new System.Windows.Forms.DragEventHandler(this.filterCriteriaGrid_DragDrop);
            this.filterCriteriaDataGrid.DragEnter += new System.Windows.Forms.DragEventHandler(this.filterCriteriaGrid_DragEnter);
            this.filterCriteriaDataGrid.KeyDown += new System.Windows.Forms.KeyEventHandler(this.filterCriteriaDataGrid_KeyDown);
            // 
            // FilterCriteriaColumnID
            // 
            this.FilterCriteriaColumnID.HeaderText = "ID";
            this.FilterCriteriaColumnID.Name = "FilterCriteriaColumnID";
            this.FilterCriteriaColumnID.ReadOnly = true;
            this.FilterCriteriaColumnID.Visible = false;
            this.FilterCriteriaColumnID.Width = 5;
            // 
            // FilterCriteriaColumnGroupID
            // 
            this.FilterCriteriaColumnGroupID.HeaderText = "Group ID";
            this.FilterCriteriaColumnGroupID.Name = "FilterCriteriaColumnGroupID";
            this.FilterCriteriaColumnGroupID.ReadOnly = true;
            this.FilterCriteriaColumnGroupID.Visible = false;
            // 
            // FilterCriteriaOperatorName
            // 
            this.FilterCriteriaOperatorName.HeaderText = "Operator";
            this.FilterCriteriaOperatorName.Name = "FilterCriteriaOperatorName";
            this.FilterCriteriaOperatorName.ReadOnly = true;
            this.FilterCriteriaOperatorName.Width = 65;
            // 
            // FilterCriteriaColumnName
            // 
            this.FilterCriteriaColumnName.HeaderText = "Source Field";
            this.FilterCriteriaColumnName.Name = "FilterCriteriaColumnName";
            this.FilterCriteriaColumnName.ReadOnly = true;
            this.FilterCriteriaColumnName.Width = 150;
            // 
            // FilterCriteriaColumnType
            // 
            this.FilterCriteriaColumnType.HeaderText = "Type";
            this.FilterCriteriaColumnType.Name = "FilterCriteriaColumnType";
            this.FilterCriteriaColumnType.ReadOnly = true;
            this.FilterCriteriaColumnType.Width = 90;
            // 
            // FilterCriteriaColumnOperation
            // 
            this.FilterCriteriaColumnOperation.HeaderText = "Operation";
            this.FilterCriteriaColumnOperation.Name = "FilterCriteriaColumnOperation";
            this.FilterCriteriaColumnOperation.ReadOnly = true;
            this.FilterCriteriaColumnOperation.Width = 80;
            // 
            // FilterCriteriaColumnValue
            // 
            this.FilterCriteriaColumnValue.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.FilterCriteriaColumnValue.HeaderText = "Value";
            this.FilterCriteriaColumnValue.Name = "FilterCriteriaColumnValue";
            this.FilterCriteriaColumnValue.ReadOnly = true;
            // 
            // addSourceFieldButton
            // 
            this.addSourceFieldButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.addSourceFieldButton.Enabled = false;
            this.addSourceFieldButton.Location = new System.Drawing.Point(232, 246);
            this.addSourceFieldButton.Name = "addSourceFieldButton";
            this.addSourceFieldButton.Size = new System.Drawing.Size(60, 23);
            this.addSourceFieldButton.TabIndex = 33;
            this.addSourceFieldButton.Text = "Add...";
            this.addSourceFieldButton.UseVisualStyleBackColor = true;
            this.addSourceFieldButton.Click += new System.EventHandler(this.addSourceFieldButton_Click);
            // 
            // editSourceFieldButton
            // 
            this.editSourceFieldButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.editSourceFieldButton.Location = new System.Drawing.Point(293, 246);
            this.editSourceFieldButton.Name = "editSourceFieldButton";
            this.editSourceFieldButton.Size = new System.Drawing.Size(60, 23);
            this.editSourceFieldButton.TabIndex = 34;
            this.editSourceFieldButton.Text = "Edit...";
            this.editSourceFieldButton.UseVisualStyleBackColor = true;
            this.editSourceFieldButton.Click += new System.EventHandler(this.editSourceFieldButton_Click);
            // 
            // removeSourceFieldButton
            // 
            this.removeSourceFieldButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.removeSourceFieldButton.Location = new System.Drawing.Point(354, 246);
            this.removeSourceFieldButton.Name = "removeSourceFieldButton";
            this.removeSourceFieldButton.Size = new System.Drawing.Size(60, 23);
            this.removeSourceFieldButton.TabIndex = 35;
            this.removeSourceFieldButton.Text = "Remove";
            this.removeSourceFieldButton.UseVisualStyleBackColor = true;
            this.removeSourceFieldButton.Click += new System.EventHandler(this.removeSourceFieldButton_Click);
            // 
            // searchFilter
            // 
            this.searchFilter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.searchFilter.Location = new System.Drawing.Point(419, 244);
            this.searchFilter.Name = "searchFilter";
            this.searchFilter.Size = new System.Drawing.Size(255, 27);
            this.searchFilter.TabIndex = 32;
            this.searchFilter.SearchContinuePressed += new System.EventHandler(this.searchFilter_SearchContinuePressed);
            this.searchFilter.SearchTextChanged += new System.EventHandler(this.searchFilter_SearchTextChanged);
            // 
            // FilterDockContent
            // 
            this.ClientSize = new System.Drawing.Size(675, 271);
            this.Controls.Add(this.removeSourceFieldButton);
            this.Controls.Add(this.editSourceFieldButton);
            this.Controls.Add(this.addSourceFieldButton);
            this.Controls.Add(this.searchFilter);
            this.Controls.Add(this.deleteFilterRuleButton);
            this.Controls.Add(this.editFilterRuleButton);
            this.Controls.Add(this.addFilterRuleButton);
            this.Controls.Add(this.filterExpressionsTreeView);
            this.Controls.Add(this.filterCriteriaDataGrid);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FilterDockContent";
            this.Text = "Filter Criteria";
            ((System.ComponentModel.ISupportInitialize)(this.filterCriteriaDataGrid)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// RowIndex -1 is the column header row, so double-clicking a header does not open the
        /// editor.
        /// </summary>
        private void filterCriteriaDataGrid_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex == -1)
                return;

            EditFilterItem();
        }

        private void AddFilterItem()
        {
        }

        /// <summary>
        /// Needs both a selected expression and a selected grid row. The item ID is parsed from the
        /// hidden ID cell of the first selected row; on OK every dialog field is written to the
        /// active layer, and the grid is rebound.
        /// </summary>
        private void EditFilterItem()
        {
            int? filterExpressionID = GetSelectedFilterExpressionID();
            if (filterExpressionID == null)
                return;
            if (filterCriteriaDataGrid.SelectedRows.Count == 0)
                return;

            int filterExpressionItemID = int.Parse(filterCriteriaDataGrid.Rows[filterCriteriaDataGrid.SelectedRows[0].Index].Cells[FilterCriteriaColumnID.Index].Value.ToString());

            SelectFilterTypeDialog dialog = new SelectFilterTypeDialog(
                    this.ControlGetFilterExpressionItem(filterExpressionID.Value, filterExpressionItemID),
                    this.layerManager
                );
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                GetActiveStateLayer().UpdateFilterExpressionItem(
                        filterExpressionItemID,
                        dialog.FilterSourceColumnID,
                        dialog.FilterExpressionType,
                        dialog.FilterType,
                        dialog.FilterOperation,
                        dialog.FilterValue,
                        dialog.AddQuotesWhileExporting
                    );

                RefreshExpressionItemsGrid();
            }
        }

        /// <summary>
        /// Selection is restored by position, not by ID. If the rebind reorders or shortens the
        /// rows, a different row or no row ends up selected.
        /// </summary>
        private void RefreshExpressionItemsGrid()
        {
            DataGridViewSelectedRowCollection selectedCollection = this.filterCriteriaDataGrid.SelectedRows;
            int selectedIndex = -1;
            if (selectedCollection != null && selectedCollection.Count > 0)
            {
                selectedIndex = selectedCollection[0].Index;
            }

            // fill the grid
            this.BindFiteringList();

            // restore selection state
            for (int i = 0; i < this.filterCriteriaDataGrid.Rows.Count; i++)
            {
                // Every other row is set to unselected explicitly, so at most one row stays
                // selected.
                this.filterCriteriaDataGrid.Rows[i].Selected = i == selectedIndex;
            }
        }

        /// <summary>
        /// Deletes each selected item through the active layer. Only the last deletion passes
        /// needNotify, so subscribers react once for the batch, while column usage counts are
        /// recalculated after each deletion.
        /// </summary>
        private void RemoveSelectedFilterExpressionItems()
        {
            int count = filterCriteriaDataGrid.SelectedRows.Count;
            if (count == 0)
                return;

            for (int i = 0; i < count; i++)
            {
                int itemID = int.Parse(filterCriteriaDataGrid.SelectedRows[i].Cells[FilterCriteriaColumnID.Index].Value.ToString());
                bool needNotify = (i == (count - 1));
                GetActiveStateLayer().DeleteFilterExpressionItem(itemID, needNotify);
                childForm.RecalculateColumnsUsageCount();
            }
        }
        #region filtering expression item group management

        /// <summary>
        /// The new expression becomes a child of the selected one, or a top-level expression when
        /// the root is selected. An expression that already holds items cannot get children,
        /// mirroring the drop rule that an expression with children cannot get items.
        /// </summary>
        private void AddFilterExpression()
        {
            int? activeFilterExpressionID = GetSelectedFilterExpressionID();
            if (activeFilterExpressionID != null)
            {
                List<FilterExpressionItemsRow> activeFilterExpresisonItems = ControlGetFilterExpressionItemByFilterExpressionID(
                    activeFilterExpressionID.Value);
                if (activeFilterExpresisonItems.Count() > 0)
                {
                    MessageBox.Show("You can't add a child Filter Expression to the one already contains Filter Expression Items.",
                        "Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
            }
            // The dialog's default rule type is taken from the first existing child of the
            // selected expression, so a new sibling starts with the same type; it stays empty when
            // there are no children.
            List<FilterExpressionsRow> expressionsList = this.ControlGetFilterExpressions();
            string currentRuleType = string.Empty;
            if (activeFilterExpressionID != null)
            {
                FilterExpressionsRow currentExpression = this.ControlGetFilterExpressionFromActiveWorkingPosition(
                        activeFilterExpressionID.Value
                    );
                if (null != currentExpression)
                {
                    IEnumerable<FilterExpressionsRow> currentLevelExpressions = expressionsList.Where(
                        child => !child.IsGroupParentIDNull() && child.GroupParentID == currentExpression.ID
                    );
                    if (currentLevelExpressions != null && currentLevelExpressions.Count() > 0)
                    {
                        currentRuleType = currentLevelExpressions.First().RuleType;
                    }
                }
            }

            // The rule type field is hidden only when the new expression would be the first child,
            // whose node text shows no rule type. Example: selected expression with no children
            // gives false; with one child, or with the root selected, it gives true.
            bool isRuleTypeVisible = true;
            if (activeFilterExpressionID != null)
            {
                isRuleTypeVisible = expressionsList.Where(
                    filterExpression => !filterExpression.IsGroupParentIDNull() &&
                        filterExpression.GroupParentID == activeFilterExpressionID.Value
                    ).Count() > 0;
            }

            EditFilterExpressionDialog expressionEditDialog = new EditFilterExpressionDialog(
                string.Empty,
                currentRuleType,
                "Add Filter Expression",
                isRuleTypeVisible);

            expressionEditDialog.ShowDialog();
            if (expressionEditDialog.DialogResult == DialogResult.OK)
            {
                ControlAddFilterExpression(expressionEditDialog.RuleName,
                    expressionEditDialog.RuleType, activeFilterExpressionID, true, true);
            }
        }

        /// <summary>
        /// The tag is read straight from SelectedNode, so callers must ensure a node is selected.
        /// The rule type is always editable here, and the update itself is left to the derived
        /// class.
        /// </summary>
        private void EditFilterExpression()
        {
            GetSelectedFilterExpressionID();
            FilterExpressionsRow currentExpression = this.filterExpressionsTreeView.SelectedNode.Tag as FilterExpressionsRow;
            if (currentExpression == null)
                return;

            EditFilterExpressionDialog editFilterExpressionDialog = new EditFilterExpressionDialog(
                currentExpression.RuleName,
                currentExpression.RuleType,
                "Edit Filter Expression",
                true);

            editFilterExpressionDialog.ShowDialog();
            if (editFilterExpressionDialog.DialogResult == DialogResult.OK)
            {
                ControlUpdateFilterExpression(currentExpression,
                    editFilterExpressionDialog.RuleName,
                    editFilterExpressionDialog.RuleType);
            }
        }

        /// <summary>
        /// Adds one tree level per call. At each level the expressions and items are fetched again,
        /// so the colour and text reflect the current state. Every first sibling overwrites
        /// selectedTreeNode, and an ID match overwrites it as well. A later first child replaces
        /// an earlier first child but never an ID match.
        /// </summary>
        private void BindFilterExpressionsRecurcise(
            TreeNode parentNode,
            FilterExpressionsRow parentRow,
            int? expressionIDtoSelect,
            ref TreeNode selectedTreeNode)
        {
            // Example with expressionIDtoSelect 7, top-level A(1) and B(7), and C(3) under A. A is
            // first and selectedTreeNode is null, so A is taken. In the recursion C is first and
            // A's ID 1 differs from 7, so C is taken. Back at top level, B matches the ID and
            // wins. With no ID match, the last first-child visited depth-first, here C, would be
            // kept.
            List<FilterExpressionsRow> currentLevelExpressions = null;
            List<FilterExpressionsRow> expressionsList = ControlGetFilterExpressions();
            List<FilterExpressionItemsRow> expressionItemsList = this.ControlGetFilterExpressionItems();
            // A null parent selects the top-level rows, those whose GroupParentID is null.
            if (parentRow == null)
            {
                currentLevelExpressions = expressionsList.Where(
                    expression => expression.IsGroupParentIDNull()
                ).ToList();
            }
            else
            {
                currentLevelExpressions = expressionsList.Where(
                    expression => !expression.IsGroupParentIDNull() &&
                        expression.GroupParentID == parentRow.ID
                    ).ToList();
            }

            foreach (FilterExpressionsRow expression in currentLevelExpressions)
            {
                bool isFirstChild = expression == currentLevelExpressions.First();
                TreeNode childNode = new TreeNode();
                childNode.ImageIndex = MappingVisualizationHelper.GetTreeIconIndexForExpressionNode(expression);
                childNode.SelectedImageIndex = MappingVisualizationHelper.GetTreeIconIndexForExpressionNode(expression);
                childNode.Tag = expression;
                childNode.Text = this.GetFilterExpressionTreeNodeText(expression, isFirstChild);
                childNode.ForeColor = MappingVisualizationHelper.GetColorForExpressionTreeItem(
                    expression, expressionsList, expressionItemsList);
                parentNode.Nodes.Add(childNode);

                // The cast is valid because selectedTreeNode is only ever assigned nodes that
                // carry a FilterExpressionsRow tag.
                if (isFirstChild && (expressionIDtoSelect == null || selectedTreeNode == null ||
                    ((FilterExpressionsRow)selectedTreeNode.Tag).ID != expressionIDtoSelect.Value))
                { selectedTreeNode = childNode; }

                if (expressionIDtoSelect != null && expression.ID == expressionIDtoSelect.Value)
                {
                    selectedTreeNode = childNode;
                }
                // recurcive step
                BindFilterExpressionsRecurcise(childNode, expression, expressionIDtoSelect, ref selectedTreeNode);
            }
        }

        /// <summary>
        /// The count comes from GetExpressionItemsByRootExpressionID, so what it covers is decided
        /// by the derived class.
        /// </summary>
        private string GetFilterExpressionTreeNodeText(FilterExpressionsRow expression, bool isFirstNode)
        {
            List<FilterExpressionItemsRow> childExpressionItems =
                this.GetExpressionItemsByRootExpressionID(expression.ID);

            if (isFirstNode)
            {
                return String.Format(FILTER_EXPRESSION_REPRESENTATION_NORULETYPE,
                    expression.RuleName, childExpressionItems.Count);
            }

            return String.Format(FILTER_EXPRESSION_REPRESENTATION_WITHRULETYPE,
                expression.RuleType, expression.RuleName, childExpressionItems.Count);
        }

        /// <summary>
        /// Searches the whole tree in preorder from the root and returns the first node whose tag
        /// is the same row object, or null.
        /// </summary>
        private TreeNode FindFilterExpressionTreeNode(FilterExpressionsRow expression)
        {
            return this.FindFilterExpressionTreeNodeRecursive(expression, this.filterExpressionsRootNode);
        }

        private TreeNode FindFilterExpressionTreeNodeRecursive(
            FilterExpressionsRow expression,
            TreeNode parentNode)
        {
            FilterExpressionsRow currentItem = parentNode.Tag as FilterExpressionsRow;
            // Uses reference equality on the row object, whereas
            // SelectFilterExpressionTreeNodeRecursive uses Equals.
            if (currentItem != null && currentItem == expression)
            {
                return parentNode;
            }
            foreach (TreeNode childNode in parentNode.Nodes)
            {
                TreeNode foundNode = FindFilterExpressionTreeNodeRecursive(expression, childNode);
                if (foundNode != null)
                    return foundNode;
            }

            return null;
        }

        /// <summary>
        /// FilterTypeID is converted to the enum before it is labelled. The operator cell depends
        /// on grid position: row 0 is always blank whatever the item.
        /// </summary>
        private void FillFilterCriteriaRowDetails(int rowIndex, FilterExpressionItemsRow filteringItem)
        {
            string typeRepresentation = GetFilterTypeName((PositionDataFilterMappingType)(int)filteringItem.FilterTypeID);
            if (!filteringItem.IsIsAddQuotesNull() && filteringItem.IsAddQuotes)
            {
                typeRepresentation = string.Format(QUOTED_FILTERING_TYPE_REPRESENTATION, typeRepresentation);
            }
            filterCriteriaDataGrid.Rows[rowIndex].Cells[FilterCriteriaColumnType.Index].Value = typeRepresentation;
            filterCriteriaDataGrid.Rows[rowIndex].Cells[FilterCriteriaColumnOperation.Index].Value = filteringItem.FilterOperation;
            filterCriteriaDataGrid.Rows[rowIndex].Cells[FilterCriteriaColumnValue.Index].Value = filteringItem.FilterValue;
            filterCriteriaDataGrid.Rows[rowIndex].Cells[FilterCriteriaColumnGroupID.Index].Value = filteringItem.FilterExpressionID;

            if (rowIndex == 0)
            {
                filterCriteriaDataGrid.Rows[rowIndex].Cells[FilterCriteriaOperatorName.Index].Value
                    = string.Empty;
            }
            else
            {
                filterCriteriaDataGrid.Rows[rowIndex].Cells[FilterCriteriaOperatorName.Index].Value
                    = GetLogicalOperatorName(filteringItem);
            }
        }

        /// <summary>
        /// The three known types get display labels; any other value falls back to the enum's own
        /// ToString, which is the numeric text for an undefined value.
        /// </summary>
        private string GetFilterTypeName(PositionDataFilterMappingType filterType)
        {
            switch (filterType)
            {
                case PositionDataFilterMappingType.InputColumn:
                    return "Source Field";
                case PositionDataFilterMappingType.Constant:
                    return "Constant";
                case PositionDataFilterMappingType.Expression:
                    return "Expression";
            }

            return filterType.ToString();
        }

        #endregion

        #region searching support
        /// <summary>
        /// Cells[0] is the hidden ID column, the first one added to the grid. CurrentCell is set to
        /// Cells[2], the first visible column, because a hidden cell cannot be made current. Items
        /// not shown in the current grid are skipped without notice.
        /// </summary>
        public void SelectFilterInGrid(FilterExpressionItemsRow row)
        {
            if (row == null)
                return;
            DataGridViewRowCollection rows = filterCriteriaDataGrid.Rows;
            for (int i = 0; i < rows.Count; i++)
            {
                DataGridViewRow currentRow = rows[i];
                if (currentRow.Cells[0].Value.Equals(row.ID))
                {
                    currentRow.Selected = true;
                    filterCriteriaDataGrid.CurrentCell = currentRow.Cells[2];
                    break;
                }
            }
        }

        /// <summary>
        /// Resets the search state and grid selection first, so empty text simply ends any search.
        /// Otherwise it asks the active layer for matches and selects the first one.
        /// </summary>
        private void SearchForFilter(string textToSearch)
        {
            filterToSearchFor = null;
            filterToSearchForCurrentIndex = 0;
            filterCriteriaDataGrid.ClearSelection();

            if (string.IsNullOrEmpty(textToSearch))
                return;

            filterToSearchFor = this.GetActiveStateLayer().SearchForFilterExpressionItem(textToSearch);
            if (filterToSearchFor == null || filterToSearchFor.Count == 0)
                return;
            SelectFilterInGrid(filterToSearchFor.First());
        }

        /// <summary>
        /// The active layer can be replaced at any time; OnLayerChanged rebinds when that happens.
        /// </summary>
        protected StateLayer GetActiveStateLayer()
        {
            return this.layerManager.ActiveLayer;
        }

        /// <summary>
        /// With no results, this starts a new search on the current text. Otherwise the cursor
        /// moves cyclically: with 3 results, index 2 goes to 3, which wraps to 0.
        /// </summary>
        private void SearchForFilterContinue()
        {
            if (filterToSearchFor == null || filterToSearchFor.Count == 0)
            {
                SearchForFilter(searchFilter.SearchText); // continue searching for filter
            }
            else
            {
                filterToSearchForCurrentIndex++;
                if (filterToSearchForCurrentIndex >= filterToSearchFor.Count())
                    filterToSearchForCurrentIndex = 0;
                SelectFilterInGrid(this.filterToSearchFor[filterToSearchForCurrentIndex]);
            }
        }

        private void searchFilter_SearchContinuePressed(object sender, EventArgs e)
        {
            SearchForFilterContinue();
        }

        private void searchFilter_SearchPressed(object sender, EventArgs e)
        {
            SearchForFilter(this.searchFilter.SearchText);
        }

        /// <summary>
        /// Any edit to the text drops the old results, so the next continue request searches again
        /// on the new text.
        /// </summary>
        private void searchFilter_SearchTextChanged(object sender, EventArgs e)
        {
            filterToSearchFor = null;
            filterToSearchForCurrentIndex = 0;
            filterCriteriaDataGrid.ClearSelection();
        }
        #endregion

        /// <summary>
        /// KeyData includes modifiers, so only a bare Delete removes items, while KeyCode ignores
        /// them, so Enter with any modifier continues the search.
        /// </summary>
        private void filterCriteriaDataGrid_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Delete)
            {
                //. remove item
                if (MessageBox.Show("Are you sure you want to remove these filter items?",
                    "Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)
                {
                    this.RemoveSelectedFilterExpressionItems();
                }
            }
            else if (e.KeyCode == Keys.Return)
            {
                SearchForFilterContinue();
            }
        }

        /// <summary>
        /// A drop needs a selected expression with no child expressions. Rows in Deleted state are
        /// filtered out before their fields are read, because a deleted DataRow throws on field
        /// access.
        /// </summary>
        private void filterCriteriaGrid_DragDrop(object sender, DragEventArgs e)
        {
            int? activeFilterExpressionID = GetSelectedFilterExpressionID();
            if (activeFilterExpressionID == null)
                return;

            int expressionChildsCount = ControlGetFilterExpressions().Where(
                items => ((items.RowState != System.Data.DataRowState.Deleted) &&
                    !items.IsGroupParentIDNull() && (items.GroupParentID == activeFilterExpressionID.Value))).Count();
            if (expressionChildsCount > 0)
            {
                MessageBox.Show("This Filter Expression already contains child expressions. You can add Expression Items to the Filter Exressions without children only.",
                    "Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            if (e.Data.GetDataPresent(typeof(MultipleFieldsDraggableItem)))
            {
                MultipleFieldsDraggableItem dragItem =
                    e.Data.GetData(typeof(MultipleFieldsDraggableItem)) as MultipleFieldsDraggableItem;

                // One criterion is added per dragged column, each as an InputColumn with empty
                // operation and value. Only the last add notifies subscribers.
                for (int columnIndex = 0; columnIndex < dragItem.SourceColumns.Count; columnIndex++)
                {
                    //. figure out a source field name
                    int columnID = dragItem.SourceColumns[columnIndex];
                    // The dropped value is a column ID; the layer's row is fetched and its ID
                    // passed on to the add call.
                    InputDatasetColumnsRow row = this.GetActiveStateLayer().GetInputDatasetColumn(columnID);

                    //. call a method that adds item
                    bool shouldNotifySubscribers = (columnIndex == dragItem.SourceColumns.Count - 1);

                    ControlAddFilterExpressionItem(row.ID, PositionDataFilterMappingType.InputColumn,
                        string.Empty, string.Empty, shouldNotifySubscribers, activeFilterExpressionID.Value);
                }
            }

            //. refresh expression item grid
            FilterExpressionsRow expression = this.ControlGetFilterExpressionFromActiveWorkingPosition(activeFilterExpressionID.Value);

            this.OnFilterExpressionChanged(expression);
        }

        private void addFilterItemGroupButton_Click(object sender, EventArgs e)
        {
            // The derived class can forbid adding expressions, in which case the button does
            // nothing.
            if (ControlIsAddFilterExceptionAllowed())
            {
                AddFilterExpression();
            }
        }

        /// <summary>
        /// Copy is allowed only for multi-field drags. Calculated-field and look-up rule drags return
        /// early and leave the effect at its default.
        /// </summary>
        private void filterCriteriaGrid_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(MultipleFieldsDraggableItem)))
            {
                MultipleFieldsDraggableItem dragItem =
                    e.Data.GetData(typeof(MultipleFieldsDraggableItem)) as MultipleFieldsDraggableItem;

                PositionDataTreeItemMappingType dragItemMappingType = FieldTypeMappingTypeConversionHelper.GetMappingItemEquivalent(dragItem.DragFieldType);
                if (PositionDataTreeItemMappingType.CalculatedField == dragItemMappingType)
                    return;
                if (PositionDataTreeItemMappingType.LookUpRule == dragItemMappingType)
                    return;
                e.Effect = DragDropEffects.Copy;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Every selection change, including those made in code by BindFilterExpressions and
        /// SelectFilterExpression, rebinds the grid here.
        /// </summary>
        private void filterItemsGroupsTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            BindFiteringList();
        }

        /// <summary>
        /// Like the other tree actions, this does nothing while the root node or no node is
        /// selected.
        /// </summary>
        private void editFilterItemGroupButton_Click(object sender, EventArgs e)
        {
            if (GetSelectedFilterExpressionID() == null)
                return;
            EditFilterExpression();
        }

        private void deleteFilterItemGroupButton_Click(object sender, EventArgs e)
        {
            if (GetSelectedFilterExpressionID() == null)
                return;
            DeleteFilterExpression();
        }

        /// <summary>
        /// Public entry point, so it checks the selection itself before asking for confirmation.
        /// Deletion is left to the derived class, and usage counts are recalculated afterwards.
        /// </summary>
        public void DeleteFilterExpression()
        {
            int? filterExpressionIDToProcess = GetSelectedFilterExpressionID();

            if (filterExpressionIDToProcess == null)
                return;

            if (MessageBox.Show("Are you sure you want to delete this Filter Expression? All corresponding filter items will be removed as well.", "Delete Filter Expression", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)
            {
                ControlDeleteFilterExpression(filterExpressionIDToProcess.Value);
                childForm.RecalculateColumnsUsageCount();
            }
        }

        private void filterItemsGroupsTreeView_DoubleClick(object sender, EventArgs e)
        {
            if (GetSelectedFilterExpressionID() == null)
                return;

            EditFilterExpression();
        }

        private void filterExpressionsTreeView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Delete)
            {
                if (GetSelectedFilterExpressionID() == null)
                    return;
                DeleteFilterExpression();
            }
        }

        /// <summary>
        /// Both controller-state events trigger a full rebuild; BindFilterExpressions keeps the
        /// selected expression by ID when its row still exists.
        /// </summary>
        private void ControllerState_OnFilteringListChanged()
        {
            BindFilterExpressions(true);
        }

        private void ControllerState_OnGlobalFiltersMappingChanged()
        {
            BindFilterExpressions(true);
        }

        /// <summary>
        /// Selecting the tree node rebinds the grid through AfterSelect. Then every grid row is set
        /// selected or unselected by comparing its hidden ID with the item's ID.
        /// </summary>
        public void SelectFilterExpressionItem(FilterExpressionsRow filterExpressionsRow, FilterExpressionItemsRow filterExpressionItemsRow)
        {
            if (!ControlIsFilterExpressionBelongToUs(filterExpressionsRow))
                return;

            this.SelectFilterExpression(filterExpressionsRow);

            foreach (DataGridViewRow gridRow in this.filterCriteriaDataGrid.Rows)
            {
                int itemID = int.Parse(gridRow.Cells[FilterCriteriaColumnID.Index].Value.ToString());
                gridRow.Selected = (itemID == filterExpressionItemsRow.ID);
            }
        }

        /// <summary>
        /// A null starting node makes the search begin at the tree's top-level collection.
        /// </summary>
        public void SelectFilterExpression(FilterExpressionsRow filterExpressionsRow)
        {
            if (!ControlIsFilterExpressionBelongToUs(filterExpressionsRow))
                return;

            SelectFilterExpressionTreeNodeRecursive(filterExpressionsRow, null);
        }
        /// <summary>
        /// Matches with Equals, selects the node and focuses the tree, and returns true so that
        /// each recursion level stops at the first match.
        /// </summary>
        public bool SelectFilterExpressionTreeNodeRecursive(FilterExpressionsRow filterExpressionsRow, TreeNode currentNode)
        {
            if ((currentNode != null) &&
                (currentNode.Tag is FilterExpressionsRow) &&
                ((currentNode.Tag as FilterExpressionsRow).Equals(filterExpressionsRow)))
            {
                this.filterExpressionsTreeView.SelectedNode = currentNode;
                this.filterExpressionsTreeView.Select();
                return true;
            }

            TreeNodeCollection nodes = (currentNode == null) ? this.filterExpressionsTreeView.Nodes : currentNode.Nodes;
            foreach (TreeNode childNode in nodes)
            {
                if (SelectFilterExpressionTreeNodeRecursive(filterExpressionsRow, childNode))
                { return true; }
            }
            return false;
        }
        private void addSourceFieldButton_Click(object sender, EventArgs e)
        {
            AddFilterItem();
        }

        /// <summary>
        /// An empty grid means there is nothing to edit; EditFilterItem also checks that a row is
        /// selected.
        /// </summary>
        private void editSourceFieldButton_Click(object sender, EventArgs e)
        {
            if (this.filterCriteriaDataGrid.Rows.Count == 0)
                return;

            EditFilterItem();
        }

        /// <summary>
        /// Confirms before removing, like the Delete key in the grid.
        /// </summary>
        private void removeSourceFieldButton_Click(object sender, EventArgs e)
        {
            if (this.filterCriteriaDataGrid.Rows.Count == 0)
                return;
            //. remove item
            if (MessageBox.Show("Are you sure you want to remove these filter items?",
                "Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)
            {
                this.RemoveSelectedFilterExpressionItems();
            }
        }

        /// <summary>
        /// Changes only what the Value column displays; the cell keeps the stored string, which
        /// MultipleFilterValuesParser converts for display.
        /// </summary>
        private void filterCriteriaDataGrid_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if ((e.ColumnIndex == FilterCriteriaColumnValue.Index) && (e.Value != null))
            {
                e.Value = MultipleFilterValuesParser.MultipleValueToString(e.Value.ToString());
            }
        }
        /// <summary>
        /// The tree is rebuilt from the new active layer's data, and the search control is asked to
        /// refresh its search process.
        /// </summary>
        private void OnLayerChanged(object sender, EventArgs e)
        {
            BindFilterExpressions();
            searchFilter.RefreshSearchProcess();
        }
    }
}
