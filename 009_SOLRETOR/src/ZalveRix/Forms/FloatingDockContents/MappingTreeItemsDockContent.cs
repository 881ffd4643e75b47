/*
 * Shows the mapping tree for the active position of the layer manager's active state layer, and
 * turns user actions on that tree into calls on that layer. The tree is rebuilt whenever the layer
 * manager raises LayerChangedEvent, and also through UpdateMapping. Right-clicks, double-clicks,
 * the Delete and Return keys, source-field drag-and-drop and menu clicks all start from the
 * selected node: they read its MappingTreeItemsRow from the node's Tag and then call the layer.
 * After adding, deleting, duplicating or clearing items, many paths ask the child form to
 * recalculate column usage counts. Search keeps a list of matching rows and a cursor into it that
 * wraps back to the first match.
 */
using SOLRETOR.Business;
using SOLRETOR.Data.Enums;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

using SOLRETOR.Presentation.SynoLin.Helpers;
using MappingTreeItemsRow = SOLRETOR.Data.RSTranslatorControllerStateDO.MappingTreeItemsRow;

namespace ZalveRix.Forms.FloatingDockContents
{
    /// <summary>
    /// Form to hold: Mapping Tree View
    /// </summary>
    internal partial class MappingTreeItemsDockContent : DockContent
    {
        #region Properties
        
        /// <summary>
        /// Owning MDI child form. It is used to select nodes by mapping item, to recalculate column
        /// usage counts, and to reach the sibling dock windows that are told about selection
        /// changes.
        /// </summary>
        private SOLRETOR.Presentation.SynoLin.Forms.SynoLinMDIChildForm childForm;

        /// <summary>
        /// Source of the active state layer for every operation. Its LayerChangedEvent is
        /// subscribed in the constructor, and it is handed as a whole to the expression
        /// post-process dialog.
        /// </summary>
        private SOLRETOR.Business.RSTranslatorLayerManager layerManager;

        /// <summary>
        /// Rows matched by the last search. It is null when no search has run or when the search
        /// text has changed since.
        /// </summary>
        private List<MappingTreeItemsRow> treeItemRowsToSearchFor;
        /// <summary>
        /// Position in treeItemRowsToSearchFor of the match selected last. It goes back to 0 after
        /// the last match and on every new search.
        /// </summary>
        private int treeItemRowsToSearchForCurrentIndex;

        #endregion

        #region Constructor

        
        /// <summary>
        /// InitializeComponent runs first because the tree view it creates is configured below. The
        /// layer subscription makes every later layer change rebuild this window.
        /// </summary>
        public MappingTreeItemsDockContent(SOLRETOR.Presentation.SynoLin.Forms.SynoLinMDIChildForm childForm, SOLRETOR.Business.RSTranslatorLayerManager layerManager)
        {

            this.InitializeComponent();

            this.childForm = childForm;
            this.layerManager = layerManager;
            this.layerManager.LayerChangedEvent += OnLayerChanged;

            // Setting a sorter makes the TreeView sort its nodes with that comparer, including
            // nodes added later by the helper.
            this.mappingTreeView.TreeViewNodeSorter = new MappingTreeViewNodesSorter();
            this.treeItemRowsToSearchFor = null;
            this.treeItemRowsToSearchForCurrentIndex = 0;

            // Lets nodes show their own ToolTipText when the pointer hovers over them.
            this.mappingTreeView.ShowNodeToolTips = true;
        }



        #endregion

        #region Public Methods

        /// <summary>
        /// Initializes and populated this window with the mapping tree items (from RSTranslatorControllerState) attached to the report id.
        /// </summary>
        public void BindMappingTree(bool needExpandTree, bool selectTopItem = false)
        {
            // Painting is held off while the tree is rebuilt, expanded and reselected. It resumes
            // at the matching EndUpdate below.
            this.mappingTreeView.BeginUpdate();
            SOLRETOR.Business.StateLayers.StateLayer activeLayer = this.GetActiveStateLayer();
            // Rebuilds the nodes from the active layer for its active position. The handlers in
            // this class expect each item node's Tag to hold its MappingTreeItemsRow.
            MappingTreeViewHelper.BuildTreeViewForPositionID(activeLayer, activeLayer.GetActivePositionID(), this.mappingTreeView);
            // SmartExpandMappingTree selects the top node itself. When selectTopItem is false, the
            // restore below can then move the selection to the remembered row.
            if (needExpandTree)
                this.SmartExpandMappingTree();

            // RestoreSelectedMappingTreeItem does something only when a row was remembered
            // earlier, and it clears that row after use.
            if (selectTopItem)
                this.SelectTopTreeItem();
            else
                this.RestoreSelectedMappingTreeItem();
            this.mappingTreeView.EndUpdate();

            // BindName may read Nodes[0], so it is called only when the tree has nodes. An empty
            // tree gets the plain default caption.
            if (this.mappingTreeView.Nodes.Count > 0)
            {
                this.BindName(activeLayer.GetPositionByID(activeLayer.ActivePositionID));
            }
            else
            {
                this.Text = "Mapping Tree Items";
            }
        }
        /// <summary>
        /// Sets the window caption. An empty Description falls back to the first root node's text
        /// with "(...)" appended: a root named "Order" gives "Order(...)". That path needs at least
        /// one node in the tree.
        /// </summary>
        public void BindName(SOLRETOR.Data.RSTranslatorControllerStateDO.WorkingPositionsRow activePositionRow)
        {
            if (activePositionRow.Description == String.Empty)
            {
                this.Text = String.Format("{0}(...)", this.mappingTreeView.Nodes[0] .Text);
            }
            else
            {
               this.Text = activePositionRow.Description;
            }

            return;
        }
        /// <summary>
        /// Finds the node whose row has the same ID and redraws it from the active layer's input
        /// columns, calculated fields, lookup rules and the items of the active position. Each
        /// argument fetches the active layer again.
        /// </summary>
        public void UpdateTreeNodeForMappingItem(SOLRETOR.Data.RSTranslatorControllerStateDO.MappingTreeItemsRow mappingItem)
        {
            SOLRETOR.Presentation.SynoLin.Helpers.MappingTreeViewHelper.UpdateTreeNode(
                    SOLRETOR.Presentation.SynoLin.Helpers.MappingTreeViewHelper.FindTreeNodeByMappingTreeItemID(this.mappingTreeView, mappingItem.ID),
                    mappingItem,
                    this.GetActiveStateLayer().GetInputDatasetColumns(),
                    this.GetActiveStateLayer().GetCalculatedFields(),
                    this.GetActiveStateLayer().GetLookUpRuleRows(),
                    this.GetActiveStateLayer(),
                    this.GetActiveStateLayer().GetMappingTreeItemsByPositionID(this.GetActiveStateLayer().GetActivePositionID()));

        }
        /// <summary>
        /// Retrieves the MappingTreeItemsRow object from the selected TreeItem in the mapping treeview
        /// </summary>
        /// <returns></returns>
        public SOLRETOR.Data.RSTranslatorControllerStateDO.MappingTreeItemsRow GetMappingTreeItemRowForSelectedTreeItem()
        {
            // Returns null when no node is selected. Callers that go on to read row members depend
            // on a row node being selected.
            TreeNode activeNode = this.mappingTreeView.SelectedNode;
            if (activeNode == null)
                return null;

            // Nodes whose Tag is null or holds some other object also give null.
            if(!(activeNode.Tag is  SOLRETOR.Data.RSTranslatorControllerStateDO.MappingTreeItemsRow))
                return null;

            return activeNode.Tag as  SOLRETOR.Data.RSTranslatorControllerStateDO.MappingTreeItemsRow;
           
        }

        /// <summary>
        /// Edits a unary or restricted item with the switchable dialog. On OK it writes the chosen
        /// mapping type, source column, calculated field, lookup rule, value and activation flag
        /// back through the layer. Cancel leaves the row unchanged.
        /// </summary>
        public void EditSwitchableMappingTreeItem(SOLRETOR.Data.RSTranslatorControllerStateDO.MappingTreeItemsRow currentRow)
        {
            if (currentRow != null)
            {
                List<SOLRETOR.Data.RSTranslatorControllerStateDO.InputDatasetColumnsRow> columns = this.GetActiveStateLayer().GetInputDatasetColumns();
                SOLRETOR.Business.PostProcessRule postProcessRule = this.GetActiveStateLayer().GetPostProcessRuleByMappingItem(currentRow);

                SOLRETOR.Presentation.SynoLin.Dialogs.SelectSwitchableMappingTreeItemDialog dlg = new SOLRETOR.Presentation.SynoLin.Dialogs.SelectSwitchableMappingTreeItemDialog(this.GetActiveStateLayer(), currentRow);
                dlg.ShowDialog();

                if (dlg.DialogResult == DialogResult.OK)
                {
                    // The row to update is read again from the selection after the modal dialog
                    // closes. The callers in this class pass the selected row as currentRow.
                    SOLRETOR.Data.RSTranslatorControllerStateDO.MappingTreeItemsRow activeMappingItem = this.GetMappingTreeItemRowForSelectedTreeItem();

                    // Unlike EditMappingTreeItem, the activation flag comes from the dialog, so
                    // saving can also deactivate the item.
                    this.GetActiveStateLayer().UpdateTreeItemMapping(activeMappingItem, 
                                    dlg.TreeItemMappingType,
                                    dlg.TreeItemMappingSourceColumnID,
                                    dlg.TreeItemMappingCalculatedFieldID,
                                    dlg.TreeItemMappingLookUpRuleID,
                                    dlg.TreeItemMappingValue,
                                    dlg.IsElementActivated);

                }
            }
        }

        /// <summary>
        /// Forwards to the helper and supplies this window's tree view.
        /// </summary>
        internal void SelectTreeNodeByMappingItemRecursive(SOLRETOR.Data.RSTranslatorControllerStateDO.MappingTreeItemsRow mappingItem, TreeNode currentNode)
        {
            SOLRETOR.Presentation.SynoLin.Helpers.MappingTreeViewHelper.SelectTreeNodeByMappingItemRecursive(this.mappingTreeView, mappingItem, currentNode);
        }

        /// <summary>
        /// Edits an ordinary item with SelectMappingTreeItemDialog. A null row or any result other
        /// than OK leaves everything unchanged.
        /// </summary>
        public void EditMappingTreeItem(SOLRETOR.Data.RSTranslatorControllerStateDO.MappingTreeItemsRow currentRow)
        {
            if (currentRow == null)
                return;

            SOLRETOR.Presentation.SynoLin.Dialogs.SelectMappingTreeItemDialog dlg = new SOLRETOR.Presentation.SynoLin.Dialogs.SelectMappingTreeItemDialog(this.GetActiveStateLayer(), currentRow);
            dlg.ShowDialog();

            if (dlg.DialogResult != DialogResult.OK)
                return;

            SOLRETOR.Data.RSTranslatorControllerStateDO.MappingTreeItemsRow activeMappingItem = this.GetMappingTreeItemRowForSelectedTreeItem();

            // The last argument is fixed at true, so saving a mapping here always marks the item
            // active.
            this.GetActiveStateLayer().UpdateTreeItemMapping(activeMappingItem,
                            dlg.TreeItemMappingType,
                            dlg.TreeItemMappingSourceColumnID,
                            dlg.TreeItemMappingCalculatedFieldID,
                            dlg.TreeItemMappingLookUpRuleID,
                            dlg.TreeItemMappingValue,
                            true);
        }

        /// <summary>
        /// An item holds at most one post-process rule, either ReduceIfEmpty or Expression. If it
        /// already holds the other kind, a warning is shown and nothing opens. Otherwise the
        /// matching dialog gets the existing rule, or null when there is none, together with the
        /// item's XSLT path. On OK the result replaces the item's rule.
        /// </summary>
        public void EditPostProcessRuleForItem(SOLRETOR.Data.RSTranslatorControllerStateDO.MappingTreeItemsRow currentRow, PostProcessRuleType ruleType)
        {
            if (currentRow == null)
            {
                return;
            }

            SOLRETOR.Business.PostProcessRule postProcessRule = this.GetActiveStateLayer().GetPostProcessRuleByMappingItem(currentRow);
            // The XSLT path is worked out for the active position and this row, and both dialogs
            // use it.
            String xmlFileName = this.GetActiveStateLayer().GetXSLTPathToMappingTreeItemRow(this.GetActiveStateLayer().GetActivePositionID(), currentRow);


            if (ruleType == PostProcessRuleType.ReduceIfEmpty)
            {
                // The cast gives null both when there is no rule and when the rule is an
                // Expression. The non-null check on postProcessRule below tells these two cases
                // apart.
                ReduceIfEmptyPostProcessRule reduceIfEmptyPostProcessRule = postProcessRule as ReduceIfEmptyPostProcessRule;

                if (postProcessRule != null && reduceIfEmptyPostProcessRule == null)
                {
                    MessageBox.Show("This node has expression rule already.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // Gets null when the item has no rule yet, so the dialog starts empty.
                SOLRETOR.Presentation.SynoLin.Dialogs.ReduceIfEmptyPostProcessRuleDialog dlg = new SOLRETOR.Presentation.SynoLin.Dialogs.ReduceIfEmptyPostProcessRuleDialog(
                            this.GetActiveStateLayer(),
                            reduceIfEmptyPostProcessRule,
                            xmlFileName);

                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    ReduceIfEmptyPostProcessRule updatedPostProcessRule = dlg.PostProcessRule;

                    this.GetActiveStateLayer().UpdatePostProcessRuleForMappingRow(currentRow, updatedPostProcessRule, true);
                }
            }
            else if (ruleType == PostProcessRuleType.Expression)
            {
                ExpressionPostProcessRule expressionPostProcessRule = postProcessRule as ExpressionPostProcessRule;

                // The same conflict check as the ReduceIfEmpty branch, with the two kinds swapped.
                if (postProcessRule != null && expressionPostProcessRule == null)
                {
                    MessageBox.Show("This node has ReduceIfEmpty rule already.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                // layerManager.ActiveLayer is the layer GetActiveStateLayer returns, so this reads
                // the same rule found above.
                ExpressionPostProcessRule currentExpressionPostProcessRule = layerManager.ActiveLayer.GetPostProcessRuleByMappingItem(currentRow) as ExpressionPostProcessRule;
                // Stays null when the item has no input dataset column. Otherwise it takes that
                // column's ID and passes it on to the dialog.
                int? destinationTreeItemDataType = null;

                if (!currentRow.IsInputDatasetColumnIDNull())
                {
                    destinationTreeItemDataType = currentRow.InputDatasetColumnID;
                }

                // This dialog gets the whole layer manager, while the ReduceIfEmpty dialog gets
                // only the active layer.
                SOLRETOR.Presentation.SynoLin.Dialogs.SelectExpressionPostProcessDialog dlg =
                   new SOLRETOR.Presentation.SynoLin.Dialogs.SelectExpressionPostProcessDialog(layerManager, currentExpressionPostProcessRule, xmlFileName, destinationTreeItemDataType);

                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    SOLRETOR.Business.ExpressionPostProcessRule postProcessRuleToSet = dlg.GetPostProcessRule();
                    this.GetActiveStateLayer().UpdatePostProcessRuleForMappingRow(currentRow, postProcessRuleToSet, true);
                }
            }
            else
            {
                // Only ReduceIfEmpty and Expression are supported. Any other value throws.
                throw new ArgumentOutOfRangeException("ruleType");
            }
        }

        /// <summary>
        /// Asks the user before clearing the selected item's mapping. Column usage counts are
        /// recalculated afterwards whether the user answers Yes or No.
        /// </summary>
        public void CleanupMappingForTreeItem()
        {
            this.AskUserAndCleanupTreeNodeMapping(this.GetMappingTreeItemRowForSelectedTreeItem());
            this.childForm.RecalculateColumnsUsageCount();
        }

        /// <summary>
        /// Sets the active flag on the layer by the selected row's ID. A row node must be selected,
        /// because activeMappingItem is dereferenced without a check.
        /// </summary>
        public void ActivateMappingTreeItem(bool isActive)
        {
            SOLRETOR.Data.RSTranslatorControllerStateDO.MappingTreeItemsRow activeMappingItem = 
                this.GetMappingTreeItemRowForSelectedTreeItem();

            this.GetActiveStateLayer().ActivateTreeNode(activeMappingItem.ID, isActive);
        }

        /// <summary>
        /// Does a full rebind with smart expand and top selection, then refreshes the search
        /// control, the same path a layer change takes.
        /// </summary>
        public void UpdateMapping()
        {
            this.RebindDockContent();
        }

        #endregion

        #region Private Methods

        #region Mapping Tree View Events

        /// <summary>
        /// Drops are ignored for positions whose type the schema configuration marks as separated.
        /// DragEnter uses the same test, so it normally refuses those drags before they get here.
        /// </summary>
        private void mappingTreeView_DragDrop(object sender, DragEventArgs e)
        {
            SOLRETOR.Data.RSTranslatorControllerStateDO.WorkingPositionsRow activePositionRow =
               this.GetActiveStateLayer().GetPositionByID(
               this.GetActiveStateLayer().GetActivePositionID());
            SOLRETOR.Data.PositionType activePositionType = SOLRETOR.Data.PostionTypeProxy.Instance.GetPostionTypeByID(activePositionRow.TypeID);

            if (this.GetActiveStateLayer().RMLSchemaData.RMLSchemaConfiguration.IsPositionSeparated(activePositionType))
            {
                return;
            }

            // DragEventArgs carries screen coordinates, so they are converted to tree client
            // coordinates before hit-testing.
            Point pt = this.mappingTreeView.PointToClient(new Point(e.X, e.Y));
            TreeNode targetNode = this.mappingTreeView.GetNodeAt(pt);

            // A drop on empty space, or on a node without a Tag, does nothing.
            if (targetNode == null || targetNode.Tag == null)
                return;

            MultipleFieldsDraggableItem draggedItem = e.Data.GetData(typeof(MultipleFieldsDraggableItem)) as MultipleFieldsDraggableItem;
            if (draggedItem == null)
                return;

            // Only nodes tagged with a mapping row accept a mapping. Other tagged nodes ignore the
            // drop.
            if (targetNode.Tag is MappingTreeItemsRow)
            {
                MappingTreeItemsRow targetRow = targetNode.Tag as MappingTreeItemsRow;
                if (!this.AllowProcessing(targetRow))
                {
                    MessageBox.Show("This node can't be used for mapping.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // Only the first dragged source column is mapped. Dragging columns [4, 7] maps
                // column 4.
                int dragColumnIndex = draggedItem.SourceColumns[0];
                // The dragged field's type decides which mapping type is forced on the target
                // item.
                PositionDataTreeItemMappingType forcedMappingType =
                    FieldTypeMappingTypeConversionHelper.GetMappingItemEquivalent(draggedItem.DragFieldType);

                GetActiveStateLayer().MapSourceColumnToTreeItem(dragColumnIndex, targetRow.ID, forcedMappingType);
            }
        }

        /// <summary>
        /// Both branches return the layer's mappability answer, so unary and non-unary rows get the
        /// same result.
        /// </summary>
        private bool AllowProcessing(MappingTreeItemsRow targetRow)
        {
            var allowProcess = GetActiveStateLayer().IsMappingTreeItemMappable(targetRow.ID);
            if (!targetRow.IsUnary)
                return allowProcess;
            else
            {
                if (allowProcess)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// A right-click first selects the node under the cursor. The popup logic and every menu
        /// handler read SelectedNode, so they then act on the clicked node. Clicks on empty space
        /// show no menu.
        /// </summary>
        private void mappingTreeView_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                // Select the clicked node
                TreeNode node = this.mappingTreeView.GetNodeAt(e.X, e.Y);
                if (node != null)
                {
                    this.mappingTreeView.SelectedNode = node;

                    this.DisplayAppopriatePopupMenuForMappingTreeView(e.X, e.Y);
                }
            }
        }

        /// <summary>
        /// Restricted and unary items that are used for mapping open the switchable editor, and
        /// their stored active flag is then applied again. Those not used for mapping just toggle
        /// active: true becomes false. Other items open the normal editor only when used for
        /// mapping.
        /// </summary>
        private void mappingTreeView_DoubleClick(object sender, EventArgs e)
        {
            SOLRETOR.Data.RSTranslatorControllerStateDO.MappingTreeItemsRow activeMappingItem = this.GetMappingTreeItemRowForSelectedTreeItem();
            if (activeMappingItem == null)
                return;

            if (activeMappingItem.IsRestricted || activeMappingItem.IsUnary)
            {
                if (activeMappingItem.IsUsedForMapping)
                {
                    this.EditSwitchableMappingTreeItem(activeMappingItem);
                    this.ActivateMappingTreeItem(activeMappingItem.IsActive);
                }
                else
                {
                    this.ActivateMappingTreeItem(!this.IsCurrentRowActive(activeMappingItem));
                }
            }
            else
            {
                if (activeMappingItem.IsUsedForMapping)
                    this.EditMappingTreeItem(activeMappingItem);    
            }            
        }

        /// <summary>
        /// Return in the tree steps to the next search match; Del follows the deletion rules of
        /// HandleDeleteKeyPressed.
        /// </summary>
        private void mappingTreeView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                this.SearchForTagContinue();

            }
            else if (e.KeyCode == Keys.Delete)
            {
                this.HandleDeleteKeyPressed();
            }
        }

        /// <summary>
        /// Delete key decision tree. A duplicatable item that is mapped and deletable offers
        /// "Remove Item" or "Clean Up Mapping". One that is mapped but not deletable asks to clear
        /// the field. One that is unmapped goes through non-forced deletion. A non-duplicatable
        /// mappable item asks to clear the field, and anything else is ignored.
        /// </summary>
        private void HandleDeleteKeyPressed()
        {
            MappingTreeItemsRow activeMappingItem =
                this.GetMappingTreeItemRowForSelectedTreeItem();

            if (activeMappingItem == null)
                return;

            if (GetActiveStateLayer().IsMappingTreeItemDuplicatable(activeMappingItem.ID))
            {
                if (this.GetActiveStateLayer().IsItemMapped(activeMappingItem))
                {
                    if (this.GetActiveStateLayer().CanDeleteMappingTreeItem(activeMappingItem.ID))
                    {
                        SOLRETOR.Presentation.SynoLin.Dialogs.AskAboutDeleteMappingForMultipleItemsDialog dlg = new SOLRETOR.Presentation.SynoLin.Dialogs.AskAboutDeleteMappingForMultipleItemsDialog();
                        dlg.ShowDialog();

                        // The dialog result is compared as an exact string. Any value other than
                        // the two handled here changes nothing.
                        if (dlg.AskAboutDeleteMappingForMultipleItemsDialogResult == "Remove Item")
                        {
                            this.DeleteSelectedMappingTreeItem(false);
                        }
                        if (dlg.AskAboutDeleteMappingForMultipleItemsDialogResult == "Clean Up Mapping")
                        {
                            // Clears the mapping straight away, with no further confirmation and
                            // no recalculation of column usage.
                            this.GetActiveStateLayer().CleanupMappingForTreeItem(activeMappingItem.ID);
                        }

                    }
                    else
                    {
                        this.AskUserAndCleanupTreeNodeMapping(activeMappingItem);
                    }

                }
                else
                {
                    // With forceDelete false, DeleteSelectedMappingTreeItem checks deletability
                    // again and falls back to the clear-field prompt when the layer refuses.
                    this.DeleteSelectedMappingTreeItem(false);
                }


            }
            else
            {
                if (GetActiveStateLayer().IsMappingTreeItemMappable(activeMappingItem.ID))
                {
                    this.AskUserAndCleanupTreeNodeMapping(activeMappingItem);
                }
            }

        }

        private bool IsCurrentRowActive(SOLRETOR.Data.RSTranslatorControllerStateDO.MappingTreeItemsRow currentRow)
        {
            return currentRow.IsActive;
        }

        /// <summary>
        /// The Copy effect is given only for a MultipleFieldsDraggableItem payload on a
        /// non-separated position. None makes the drop unavailable, so DragDrop is not raised for
        /// refused drags.
        /// </summary>
        private void mappingTreeView_DragEnter(object sender, DragEventArgs e)
        {
            SOLRETOR.Data.RSTranslatorControllerStateDO.WorkingPositionsRow activePositionRow = 
                this.GetActiveStateLayer().GetPositionByID(
                this.GetActiveStateLayer().GetActivePositionID());
            SOLRETOR.Data.PositionType activePositionType = SOLRETOR.Data.PostionTypeProxy.Instance.GetPostionTypeByID(activePositionRow.TypeID);

            if (this.GetActiveStateLayer().RMLSchemaData.RMLSchemaConfiguration.IsPositionSeparated(activePositionType))
            {
                e.Effect = DragDropEffects.None;
                return;
            }


            if (e.Data.GetDataPresent(typeof(MultipleFieldsDraggableItem)))
            {
                e.Effect = DragDropEffects.Copy;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        #endregion

        #region Search Area

        /// <summary>
        /// The continue button and the Return key in the tree share one path.
        /// </summary>
        private void searchControl_SearchContinuePressed(object sender, EventArgs e)
        {
            this.SearchForTagContinue();
        }

        /// <summary>
        /// Starts a fresh search from the control's current text.
        /// </summary>
        private void searchControl_SearchPressed(object sender, EventArgs e)
        {
            this.SearchForTag(this.searchControl.SearchText);
        }

        /// <summary>
        /// Any text edit throws away the cached matches, so the next continue searches again with
        /// the new text rather than stepping through old results.
        /// </summary>
        private void searchControl_SearchTextChanged(object sender, EventArgs e)
        {
            this.treeItemRowsToSearchFor = null;
            this.treeItemRowsToSearchForCurrentIndex = 0;
        }

        /// <summary>
        /// With no cached matches, this runs a full search, which selects the first match.
        /// Otherwise it moves the cursor forward and wraps around. With 3 matches and the index at
        /// 2, the index goes to 3, which equals Count, so it resets to 0.
        /// </summary>
        private void SearchForTagContinue()
        {
            if (this.treeItemRowsToSearchFor == null || this.treeItemRowsToSearchFor.Count == 0)
            {
                this.SearchForTag(this.searchControl.SearchText);
                return;
            }

            this.treeItemRowsToSearchForCurrentIndex++;

            if (this.treeItemRowsToSearchForCurrentIndex >= this.treeItemRowsToSearchFor.Count())
            {
                this.treeItemRowsToSearchForCurrentIndex = 0;
            }

            // Later matches are selected directly through the helper. The first match is selected
            // through the child form in SearchForTag.
            SOLRETOR.Presentation.SynoLin.Helpers.MappingTreeViewHelper.SelectTreeNodeByMappingItemRecursive(this.mappingTreeView, 
                this.treeItemRowsToSearchFor[this.treeItemRowsToSearchForCurrentIndex],
                null);

        }

        /// <summary>
        /// The state is reset before the empty-text check. A blank search therefore leaves no
        /// cached matches, and the next continue tries again.
        /// </summary>
        private void SearchForTag(string textToSearch)
        {
            this.treeItemRowsToSearchFor = null;
            this.treeItemRowsToSearchForCurrentIndex = 0;

            if (string.IsNullOrEmpty(textToSearch))
                return;

            this.treeItemRowsToSearchFor = SOLRETOR.Presentation.SynoLin.Helpers.MappingTreeViewHelper.SearchForMappingTreeItems(
                this.mappingTreeView, textToSearch);

            if (this.treeItemRowsToSearchFor == null || this.treeItemRowsToSearchFor.Count == 0)
                return;

            // The index stays 0 for this first match, so the next continue moves on to the second
            // one.
            this.childForm.SelectTreeNodeByMappingItem(this.treeItemRowsToSearchFor.First());
        }

        #endregion

        #region Button Click

        private void btnMappingTreeHelp_Click(object sender, EventArgs e)
        {
            // Shown modally, and its result is not used.
            SOLRETOR.Presentation.SynoLin.Dialogs.MappingTreeInfoIconColorDialog dlg = new SOLRETOR.Presentation.SynoLin.Dialogs.MappingTreeInfoIconColorDialog();
            dlg.ShowDialog();
        }

        /// <summary>
        /// This solves the following scenario:
        /// 'User wants to keep his position in the tree and it is reloaded (when binded)'
        /// </summary>
        private void RememberSelectedMappingTreeItem()
        {
            // Stores the selected row, or null, for RestoreSelectedMappingTreeItem to pick up
            // after the next bind that does not select the top item.
            this.treeMappingItemPreviouslySelected = this.GetMappingTreeItemRowForSelectedTreeItem();
        }

        /// <summary>
        /// Restores the remembered position in the tree view.
        /// </summary>
        private void RestoreSelectedMappingTreeItem()
        {
            // The remembered row is used once and then cleared, so later binds do not jump back to
            // it.
            if (this.treeMappingItemPreviouslySelected != null)
            {
                this.childForm.SelectTreeNodeByMappingItem(this.treeMappingItemPreviouslySelected);
                this.treeMappingItemPreviouslySelected = null;
            }
        }

        private void mappingTreeView_Click(object sender, EventArgs e)
        {
            this.NotifyTreeMappingSelectionChanged();
        }

        /// <summary>
        /// The three sibling dock windows are fetched from the child form on each call and notified
        /// in a fixed order.
        /// </summary>
        private void NotifyTreeMappingSelectionChanged()
        {
            this.childForm.GetSourceDataSchemeDockContent().OnTreeMappingSelectionChanged();
            this.childForm.GetOutputFileDockContent().OnTreeMappingSelectionChanged();
            this.childForm.GetRML3AndRM3DOutputDockContent().OnTreeMappingSelectionChanged();
        }

        private void expandAllButton_Click(object sender, EventArgs e)
        {
            // Painting is suspended so the whole tree expands in one repaint.
            this.mappingTreeView.BeginUpdate();
            this.mappingTreeView.ExpandAll();
            this.mappingTreeView.EndUpdate();
            this.SelectTopTreeItem();
        }

        private void collapseAllButton_Click(object sender, EventArgs e)
        {
            this.CollapseMappingTreeToLevelOne();
            this.SelectTopTreeItem();
        }

        /// <summary>
        /// Root nodes are ignored. A tree with only its roots expanded counts as collapsed, so the
        /// smart button then expands instead of collapsing.
        /// </summary>
        private bool IsTreeExpandedAtLevelOne()
        {
            // Checks whether any item at the first level (child of root node) or below is expanded.
            foreach (TreeNode rootNode in this.mappingTreeView.Nodes)
            {
                foreach (TreeNode childOfRoot in rootNode.Nodes)
                {
                    if (this.IsTreeNodeExpandedRecursive(childOfRoot))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Also looks inside collapsed nodes, because in WinForms a child keeps its own expanded
        /// state under a collapsed parent.
        /// </summary>
        private bool IsTreeNodeExpandedRecursive(TreeNode parentNode)
        {
            if (parentNode == null)
                return false;

            if (parentNode.IsExpanded)
                return true;

            foreach (TreeNode childNode in parentNode.Nodes)
            {
                if (IsTreeNodeExpandedRecursive(childNode))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Roots keep their state. Every first-level child and everything below it is collapsed,
        /// leaving the roots and their direct children visible.
        /// </summary>
        private void CollapseMappingTreeToLevelOne()
        {
            this.mappingTreeView.BeginUpdate();
            foreach (TreeNode rootNode in this.mappingTreeView.Nodes)
            {
                foreach (TreeNode childOfRoot in rootNode.Nodes)
                {
                    childOfRoot.Collapse(false);  // Collapse the item and all children.
                }
            }
            this.mappingTreeView.EndUpdate();
        }

        /// <summary>
        /// Do smart expand.
        /// If tree is not collapsed, collapse all except level one.
        /// If tree is collapsed, smart expand.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void smartExpandCollapseButton_Click(object sender, EventArgs e)
        {
            // An empty tree has nothing to toggle.
            if (this.mappingTreeView.Nodes == null || this.mappingTreeView.Nodes.Count == 0)
                return;

            // If anything below the roots is expanded, this click collapses. Otherwise it expands
            // the mapped branches, so repeated clicks alternate.
            if (this.IsTreeExpandedAtLevelOne())
            {
                this.CollapseMappingTreeToLevelOne();
                return;
            }

            this.SmartExpandMappingTree();
        }

        /// <summary>
        /// Expand all branches which contain mapped items.
        /// </summary>
        public void SmartExpandMappingTree()
        {
            // Only the first root's subtree is walked. Nodes are gathered first and then expanded
            // inside one update.
            if (this.mappingTreeView.Nodes == null || this.mappingTreeView.Nodes.Count == 0)
                return;

            // The set holds each node once: two mapped leaves under one parent add that parent,
            // and the ancestors above it, a single time.
            HashSet<TreeNode> nodesToExpand = new HashSet<TreeNode>();
            this.SmartExpandItemsRecursive(this.mappingTreeView.Nodes[0], nodesToExpand);

            this.mappingTreeView.BeginUpdate();
            foreach (TreeNode node in nodesToExpand)
            {
                node.Expand();
            }
            this.mappingTreeView.EndUpdate();

            // BindMappingTree may move the selection away from the top node afterwards by
            // restoring a remembered row.
            this.SelectTopTreeItem();
        }

        /// <summary>
        /// A mapped node adds itself and every ancestor up to the root. The walk still goes into
        /// all children, whether or not the node is mapped.
        /// </summary>
        private void SmartExpandItemsRecursive(TreeNode rootNode, HashSet<TreeNode> nodesToExpand)
        {
            if (rootNode == null)
                return;

            if (rootNode.Tag is SOLRETOR.Data.RSTranslatorControllerStateDO.MappingTreeItemsRow)
            {
                SOLRETOR.Data.RSTranslatorControllerStateDO.MappingTreeItemsRow treeItem = rootNode.Tag as SOLRETOR.Data.RSTranslatorControllerStateDO.MappingTreeItemsRow;
                if (this.IsTreeItemMapped(treeItem))
                {
                    nodesToExpand.Add(rootNode);
                    TreeNode parent = rootNode.Parent;
                    while (parent != null)
                    {
                        nodesToExpand.Add(parent);
                        parent = parent.Parent;
                    }
                }
            }

            foreach (TreeNode childNode in rootNode.Nodes)
            {
                SmartExpandItemsRecursive(childNode, nodesToExpand);
            }
        }

        /// <summary>
        /// An item counts as mapped when it has a source column, a literal value or a calculated
        /// field. The lookup rule ID is not among the fields checked.
        /// </summary>
        private bool IsTreeItemMapped(SOLRETOR.Data.RSTranslatorControllerStateDO.MappingTreeItemsRow treeItem)
        {
            return !treeItem.IsInputDatasetColumnIDNull()
                || !treeItem.IsTreeItemValueNull()
                || !treeItem.IsCalculatedFieldIDNull();
               
        }

        /// <summary>
        /// After reloading the tree and expanding the nodes, the first node of the tree is selected.
        /// </summary>
        private void SelectTopTreeItem()
        {
            // After selecting the first root, the tree is scrolled to show it and given focus, so
            // the Return and Delete keys reach the tree's KeyDown handler.
            if (this.mappingTreeView.Nodes != null && this.mappingTreeView.Nodes.Count > 0)
            {
                this.mappingTreeView.SelectedNode = this.mappingTreeView.Nodes[0];
                this.mappingTreeView.SelectedNode.EnsureVisible();
                this.mappingTreeView.Focus();
            }
        }

        #endregion

        private void OnLayerChanged(object sender, EventArgs e)
        {
            // The active layer has changed, so the tree is rebuilt from the new layer.
            RebindDockContent();
        }

        private void RebindDockContent()
        {
            this.BindMappingTree(true, true);
            // The search control is refreshed after the tree is rebuilt.
            this.searchControl.RefreshSearchProcess();          
        }

        /// <summary>
        /// Chooses one menu by classifying the selected row; the first matching branch wins. The
        /// branches are duplicatable and not mappable, then duplicatable and mappable, then plain
        /// mappable, then restricted, then unary and mappable, then unary and not mappable, and
        /// last a row with all the listed flags false. A row that matches none of them gets no
        /// menu.
        /// </summary>
        public void DisplayAppopriatePopupMenuForMappingTreeView(int x, int y)
        {            
            SOLRETOR.Data.RSTranslatorControllerStateDO.MappingTreeItemsRow seletectedItem = this.GetMappingTreeItemRowForSelectedTreeItem();
            if (seletectedItem == null)
                return;

            // The duplicate menu's Delete follows the layer's CanDeleteMappingTreeItem answer.
            this.popupMenuItemDelete.Enabled = GetActiveStateLayer().CanDeleteMappingTreeItem(seletectedItem.ID);

            // Clear Field on the leaf menu is enabled only when the item is mapped.
            this.popupDeleteToolStripMenuItem.Enabled = false;
            if (GetActiveStateLayer().IsItemMapped(seletectedItem))
            {
                this.popupDeleteToolStripMenuItem.Enabled = true;
            }          

            if (GetActiveStateLayer().IsMappingTreeItemDuplicatable(seletectedItem.ID) && !GetActiveStateLayer().IsMappingTreeItemMappable(seletectedItem.ID))
            {
                this.editPopupMenuDuplicate.Enabled = false;
                this.deletePopupMenuDuplicate.Enabled = false;
                // Apply-by-name follows the layer's per-item setting for this branch.
                this.applyMappingByNameToolStripMenuItem.Enabled = GetActiveStateLayer().IsMappingTreeItemApplyMappingToAll(seletectedItem.ID);
                this.CheckObligatoryOfSelecetedItem();
                this.popupMenuDuplicate.Show(this.MappingTreeView, x, y);

                // The post-process items are updated after Show. The tooltip is attached to the
                // menu that was opened.
                this.UpdatePostProcessMenuItem(this.popupMenuDuplicate);

                return;
            }
            else if (GetActiveStateLayer().IsMappingTreeItemDuplicatable(seletectedItem.ID) && GetActiveStateLayer().IsMappingTreeItemMappable(seletectedItem.ID))
            {               
                this.editPopupMenuDuplicate.Enabled = true;
                this.deletePopupMenuDuplicate.Enabled = true;
                this.popupMenuDuplicate.Show(this.MappingTreeView, x, y);
                return;
            }
            else if (GetActiveStateLayer().IsMappingTreeItemMappable(seletectedItem.ID) && !GetActiveStateLayer().IsMappingTreeItemDuplicatable(seletectedItem.ID) && !GetActiveStateLayer().IsMappingTreeItemUnary(seletectedItem.ID) && !GetActiveStateLayer().IsMappingTreeItemRestricted(seletectedItem.ID))
            {
                this.CheckObligatoryOfSelecetedItem();

                bool enableApplyToolWhenMapping = false;

                // A null IsApplyMappingToAll value counts as false.
                if (!seletectedItem.IsIsApplyMappingToAllNull() && seletectedItem.IsApplyMappingToAll == true)
                {
                    enableApplyToolWhenMapping = true;
                }

                this.applyMappingToAllPositionTypesToolStripMenuItem.Enabled = enableApplyToolWhenMapping;

                this.popupMappingTreeItem.Show(this.MappingTreeView, x, y);
                this.UpdatePostProcessMenuItem(this.popupMappingTreeItem);
                return;
            }
            else if (GetActiveStateLayer().IsMappingTreeItemRestricted(seletectedItem.ID))
            {
                this.enableToolStripMenuItem.Checked = seletectedItem.IsActive;
                this.disableToolStripMenuItem.Checked = !seletectedItem.IsActive;
                this.CheckObligatoryOfSelecetedItem();
                // Restricted items reuse the unary menus, choosing between them by mappability.
                if (GetActiveStateLayer().IsMappingTreeItemMappable(seletectedItem.ID))
                {
                    this.popupUnaryMappable.Show(this.MappingTreeView, x, y);
                }
                else
                {
                    this.popupUnaryTag.Show(this.MappingTreeView, x, y);
                }
                return;
            }
            else if (GetActiveStateLayer().IsMappingTreeItemUnary(seletectedItem.ID) && GetActiveStateLayer().IsMappingTreeItemMappable(seletectedItem.ID))
            {
                enableMenuStrip.Checked = seletectedItem.IsActive;
                disableMenuStrip.Checked = !seletectedItem.IsActive;
                this.CheckObligatoryOfSelecetedItem();
                this.popupUnaryMappable.Show(this.MappingTreeView, x, y);
                return;
            }
            else if (GetActiveStateLayer().IsMappingTreeItemUnary(seletectedItem.ID) && !GetActiveStateLayer().IsMappingTreeItemMappable(seletectedItem.ID))
            {
                enableToolStripMenuItem.Checked = seletectedItem.IsActive;
                disableToolStripMenuItem.Checked = !seletectedItem.IsActive;
                this.CheckObligatoryOfSelecetedItem();
                this.popupUnaryTag.Show(this.MappingTreeView, x, y);                
                return;
            }
            else if (!seletectedItem.IsActive && !seletectedItem.IsInUnaryGroup && !seletectedItem.IsMultipleInstances && !seletectedItem.IsObligatory &&
                         !seletectedItem.IsRequireExpansion && !seletectedItem.IsUnary && !seletectedItem.IsUsedForMapping)
            {
                this.CheckObligatoryOfSelecetedItem();
                this.popupMappingTreeItemRoot.Show(this.MappingTreeView, x, y);
                this.UpdatePostProcessMenuItem(this.popupMappingTreeItemRoot);
                // Same rule as the leaf menu: null or false disables Apply Tree for all Mapping
                // Rules.
                if(seletectedItem.IsIsApplyMappingToAllNull() || seletectedItem.IsApplyMappingToAll == false)
                {
                    this.replaceWholeTreeToolStripMenuItem.Enabled = false;
                }
                else
                {
                    this.replaceWholeTreeToolStripMenuItem.Enabled = true;
                }
                return;
            }
        }

        /// <summary>
        /// All six post-process items on the three menus follow the controller-state setting
        /// together. When post-processing is disabled, the given menu gets an explanatory tooltip.
        /// </summary>
        private void UpdatePostProcessMenuItem(Control control)
        {
            bool postProcessingEnabled = this.layerManager.ActiveLayer.ControllerState.PostProcessingEnabled;
            this.editPostProcessRuleDuplicateToolStripMenuItem.Enabled = postProcessingEnabled;
            this.editPostProcessRuleRootToolStripMenuItem.Enabled = postProcessingEnabled;
            this.editPostProcessRuleToolStripMenuItem.Enabled = postProcessingEnabled;
            this.editExpressionPostProcessRuleToolStripMenuItem2.Enabled = postProcessingEnabled;
            this.editExpressionPostProcessRuleToolStripMenuItem1.Enabled = postProcessingEnabled;
            this.editExpressionPostProcessRuleToolStripMenuItem.Enabled = postProcessingEnabled;
                      
            if (!postProcessingEnabled)
            {
                // The text is set only when disabled. When enabled, the tooltip is switched off
                // rather than cleared.
                this.postProcessToolTip.SetToolTip(control, this.POST_PROCESSING_DISABLED_MSG);
            }

            this.postProcessToolTip.Active = !postProcessingEnabled;        
        }

        /// <summary>
        /// If the selected item or any descendant is obligatory, the four Delete items follow the
        /// configuration's AllowDeletingMappingTreeItemsFromTree setting. Otherwise they are always
        /// enabled. For example, a parent with an obligatory grandchild defers to that setting.
        /// </summary>
        private void CheckObligatoryOfSelecetedItem()
        {
           // Children are found by ParentID in the list the layer returns from
           // GetMappingTreeItems.
           List<SOLRETOR.Data.RSTranslatorControllerStateDO.MappingTreeItemsRow> mappingItemForPosition = GetActiveStateLayer().GetMappingTreeItems();
           SOLRETOR.Data.RSTranslatorControllerStateDO.MappingTreeItemsRow seletectedItem = this.GetMappingTreeItemRowForSelectedTreeItem();
           bool canDelete = this.CheckObligatoryRecursive(seletectedItem, mappingItemForPosition);

           if(canDelete)
           {
               bool canDestroyObligatory = GetConfiguration().AllowDeletingMappingTreeItemsFromTree;
             
               this.SetEnabledToRemoveMenuItems(canDestroyObligatory);
           }
           else
           {
               this.SetEnabledToRemoveMenuItems(true);
           }

       }

        /// <summary>
        /// Depth-first search through ParentID links that stops at the first obligatory row. Rows
        /// with a null ParentID are never treated as children. Each level scans the whole list
        /// again.
        /// </summary>
        public bool CheckObligatoryRecursive(SOLRETOR.Data.RSTranslatorControllerStateDO.MappingTreeItemsRow item, List<SOLRETOR.Data.RSTranslatorControllerStateDO.MappingTreeItemsRow> mappingItemForPosition)
        {
            if (item.IsObligatory)
                return true;

            foreach (SOLRETOR.Data.RSTranslatorControllerStateDO.MappingTreeItemsRow child in mappingItemForPosition.Where(di => (!di.IsParentIDNull() && di.ParentID == item.ID)))
            {
                if (CheckObligatoryRecursive(child, mappingItemForPosition))
                    return true;
            }
               
            return false;
        }

        /// <summary>
        /// Covers the Delete items of the root, unary-tag, unary-mappable and leaf menus. The
        /// duplicate menu's Delete is set separately from CanDeleteMappingTreeItem.
        /// </summary>
        private void SetEnabledToRemoveMenuItems(bool enabled)
        {
            this.removeFromListToolStripMenuItemRoot.Enabled = enabled;
            this.removeFromListToolStripMenuItemUnaryTag.Enabled = enabled;
            this.removeFromListToolStripMenuItemUnaryMappble.Enabled = enabled;
            this.removeFromListToolStripMenuItemLeaf.Enabled = enabled;
        }

        #region PopupMenu

        private void removeFromListToolStripMenuItemRoot_Click(object sender, EventArgs e)
        {
            // Forced deletion skips the deletability check and goes straight to the Yes/No
            // confirmation.
            this.DeleteSelectedMappingTreeItem(true);
        }

        private void replaceWholeTreeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The helper is disposed when the block ends, even if the apply throws. Column usage
            // is recalculated once all rules are updated.
            using (new SOLRETOR.Presentation.SynoLin.Helpers.HourGlassHelper())
            {
                GetActiveStateLayer().ApplyMappingToAllPositionTypes(
                                       this.GetMappingTreeItemRowForSelectedTreeItem());
                this.childForm.RecalculateColumnsUsageCount();
            }
        }

        #region Mapping
        

        private void editMappingToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SOLRETOR.Data.RSTranslatorControllerStateDO.MappingTreeItemsRow currentRow = this.GetMappingTreeItemRowForSelectedTreeItem();
            // Picks the editor the same way a double-click does. Unlike double-click, it does not
            // check IsUsedForMapping and does not apply the activation flag again.
            if (currentRow.IsUnary || currentRow.IsRestricted)
                this.EditSwitchableMappingTreeItem(currentRow);
            else
                this.EditMappingTreeItem(currentRow);
        }

        private void clearFieldToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Clear Field on the leaf menu confirms with the user and then recalculates column
            // usage.
            this.CleanupMappingForTreeItem();
        }

        private void applyToAllMappingRulesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The leaf menu and the duplicate menu both route their apply-by-name item here.
            this.ApplyMappingToAllPositionTypes();
        }

        private void deleteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DeleteSelectedMappingTreeItem(true);
        }

        private void editPopupMenuDuplicate_Click(object sender, EventArgs e)
        {
            this.EditMappingTreeItem(this.GetMappingTreeItemRowForSelectedTreeItem());
        }

        private void applyMappingByNameToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.ApplyMappingToAllPositionTypes();
        }

        private void deletePopupMenuDuplicate_Click(object sender, EventArgs e)
        {
            this.CleanupMappingForTreeItem();
        }

        /// <summary>
        /// Three menu items share this handler, and they are told apart by reference comparison
        /// with the sender. Delete here is not forced, so a non-deletable item falls back to the
        /// clear-field prompt.
        /// </summary>
        private void popupMenuDuplicate_ItemClicked(object sender, EventArgs e)
        {
            if (sender == this.popupMenuItemDuplicate)
            {
                DuplicateSelectedMappingTreeItem(false);
            }
            else if (sender == this.popupMenuItemDuplicateWithMapping)
            {
                DuplicateSelectedMappingTreeItem(true);
            }
            else if(sender == this.popupMenuItemDelete)
            {
                DeleteSelectedMappingTreeItem(false);
            }
        }

        #endregion
        #region Unary

        private void enableToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Enable and Disable on the unary-tag menu set the flag directly, without opening a
            // dialog.
            this.ActivateMappingTreeItem(true);
        }

        private void disableToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.ActivateMappingTreeItem(false);
        }

        private void removeFromListToolStripMenuItemUnaryTag_Click(object sender, EventArgs e)
        {
            DeleteSelectedMappingTreeItem(true);
        }

        #endregion

        #region UnaryMappable

        /// <summary>
        /// The unary-mappable menu's Enable and Disable work the same way as the unary-tag ones.
        /// </summary>
        private void enableMenuStrip_Click(object sender, EventArgs e)
        {
            this.ActivateMappingTreeItem(true);
        }

        private void disableMenuStrip_Click(object sender, EventArgs e)
        {
            this.ActivateMappingTreeItem(false);
        }

        /// <summary>
        /// Clear Field on the unary-mappable menu shares the confirm-then-recalculate path.
        /// </summary>
        private void deeteMappingToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.CleanupMappingForTreeItem();
        }

        private void removeFromListToolStripMenuItemUnaryMappble_Click(object sender, EventArgs e)
        {
            DeleteSelectedMappingTreeItem(true);
        }
        #endregion

        #region Common Methods

        /// <summary>
        /// Goes through the controller state with the active layer and the selected row. It does
        /// not use the wait helper or recalculate column usage, unlike the root menu's whole-tree
        /// apply.
        /// </summary>
        private void ApplyMappingToAllPositionTypes()
        {
            SOLRETOR.Data.RSTranslatorControllerStateDO.MappingTreeItemsRow activeTreeItem = this.GetMappingTreeItemRowForSelectedTreeItem();
            SOLRETOR.Business.StateLayers.StateLayer mappingLayer = this.GetActiveStateLayer();
            this.GetActiveStateLayer().ControllerState.ApplyMappingToAllPositionTypes(mappingLayer, activeTreeItem);
        }

        /// <summary>
        /// Does nothing when no row is selected. The flag chooses whether the copy keeps the
        /// mapping, and column usage is recalculated afterwards.
        /// </summary>
        private void DuplicateSelectedMappingTreeItem(bool duplicateMapping)
        {
            SOLRETOR.Data.RSTranslatorControllerStateDO.MappingTreeItemsRow activeMappingItem =
                this.GetMappingTreeItemRowForSelectedTreeItem();
            if (activeMappingItem == null)
                return;

            using (new SOLRETOR.Presentation.SynoLin.Helpers.HourGlassHelper())
            {

                this.GetActiveStateLayer().DuplicateMappingTreeItem(activeMappingItem, duplicateMapping);
                this.childForm.RecalculateColumnsUsageCount();
            }
        }

        private void DeleteSelectedMappingTreeItem(bool forceDelete)
        {
            // The duplicate menu is hidden first, so it cannot stay open behind the message box
            // that follows.
            this.popupMenuDuplicate.Hide();
            SOLRETOR.Data.RSTranslatorControllerStateDO.MappingTreeItemsRow activeMappingItem =
                this.GetMappingTreeItemRowForSelectedTreeItem();
            if (activeMappingItem == null)
                return;

            // Refused and not forced leads to the clear-field prompt. Forced, or allowed by the
            // layer, leads to the Yes/No removal confirmation. Answering No leaves the tree
            // unchanged.
            if (!GetActiveStateLayer().CanDeleteMappingTreeItem(activeMappingItem.ID) && forceDelete == false)
            {
                this.AskUserAndCleanupTreeNodeMapping(activeMappingItem);
            }
            else
            {
                if (MessageBox.Show(String.Format("Are you sure you want to remove '{0}' from Mapping Tree?", activeMappingItem.TreeItemName), "Information", MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
                {
                    SOLRETOR.Data.RSTranslatorControllerStateDO.MappingTreeItemsRow rowToCleanupMapping = activeMappingItem;
                    // Deletes by ID, and column usage is recalculated only after a confirmed
                    // deletion.
                    this.GetActiveStateLayer().DeleteMappingTreeItem(rowToCleanupMapping.ID, true, true);
                    this.childForm.RecalculateColumnsUsageCount();
                }
            }
        }

        /// <summary>
        /// Yes clears the item's mapping by ID, and No does nothing. Column usage is left to the
        /// callers, and not every caller recalculates it.
        /// </summary>
        private void AskUserAndCleanupTreeNodeMapping(SOLRETOR.Data.RSTranslatorControllerStateDO.MappingTreeItemsRow rowToCleanupMapping)
        {
            if (MessageBox.Show(String.Format("Do you want to clear field for item '{0}'?", rowToCleanupMapping.TreeItemName), "Information", MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
            {
                this.GetActiveStateLayer().CleanupMappingForMappingTreeItem(rowToCleanupMapping.ID);
            }
        }

        #endregion

        #region PostProcess
        /// <summary>
        /// The three ReduceIfEmpty handlers and the three Expression handlers differ only in which
        /// menu holds them. All six act on the selected row.
        /// </summary>
        private void editPostProcessRuleRootToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SOLRETOR.Data.RSTranslatorControllerStateDO.MappingTreeItemsRow currentRow = this.GetMappingTreeItemRowForSelectedTreeItem();
            this.EditPostProcessRuleForItem(currentRow, SOLRETOR.Data.Enums.PostProcessRuleType.ReduceIfEmpty);

        }

        private void editPostProcessRuleToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SOLRETOR.Data.RSTranslatorControllerStateDO.MappingTreeItemsRow currentRow = this.GetMappingTreeItemRowForSelectedTreeItem();
            this.EditPostProcessRuleForItem(currentRow, SOLRETOR.Data.Enums.PostProcessRuleType.ReduceIfEmpty);
        }

        private void editPostProcessRuleDuplicateToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SOLRETOR.Data.RSTranslatorControllerStateDO.MappingTreeItemsRow currentRow = this.GetMappingTreeItemRowForSelectedTreeItem();
            this.EditPostProcessRuleForItem(currentRow, SOLRETOR.Data.Enums.PostProcessRuleType.ReduceIfEmpty);
        }

        private void editExpressionPostProcessRuleToolStripMenuItem2_Click(object sender, EventArgs e)
        {
            SOLRETOR.Data.RSTranslatorControllerStateDO.MappingTreeItemsRow currentRow = this.GetMappingTreeItemRowForSelectedTreeItem();
            this.EditPostProcessRuleForItem(currentRow, SOLRETOR.Data.Enums.PostProcessRuleType.Expression);
        }

        private void editExpressionPostProcessRuleToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            SOLRETOR.Data.RSTranslatorControllerStateDO.MappingTreeItemsRow currentRow = this.GetMappingTreeItemRowForSelectedTreeItem();
            this.EditPostProcessRuleForItem(currentRow, SOLRETOR.Data.Enums.PostProcessRuleType.Expression);
        }

        private void editExpressionPostProcessRuleToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SOLRETOR.Data.RSTranslatorControllerStateDO.MappingTreeItemsRow currentRow = this.GetMappingTreeItemRowForSelectedTreeItem();
            this.EditPostProcessRuleForItem(currentRow, SOLRETOR.Data.Enums.PostProcessRuleType.Expression);
        }
        #endregion

        #endregion

        #endregion

        #region Private Properties

        private SOLRETOR.Business.StateLayers.StateLayer GetActiveStateLayer()
        {
            // The active layer is read again on every call, so operations after a layer switch
            // target the new layer.
            return this.layerManager.ActiveLayer;
        }

        private SOLRETOR.Business.Configuration.RSTranslatorConfigurationSettings GetConfiguration()
        {
            // The configuration is looked up by the active layer's type, so its settings can
            // differ between layer types.
            return SOLRETOR.Business.Configuration.RSTranslatorConfiguration.Instance[this.GetActiveStateLayer().LayerType];
        }

        /// <summary>
        /// Tooltip text shown on a menu when post-processing is disabled.
        /// </summary>
        private String POST_PROCESSING_DISABLED_MSG = "Post processing is disabled from settings.";
        /// <summary>
        /// Row remembered across a rebind. It is set by RememberSelectedMappingTreeItem and cleared
        /// once restored.
        /// </summary>
        private MappingTreeItemsRow treeMappingItemPreviouslySelected;

        /// <summary>
        /// The mapping tree view control that is attached to this window.
        /// </summary>
        public TreeView MappingTreeView
        {
            // Used as the owner control when the popup menus are shown.
            get { return this.mappingTreeView; }
            private set { this.mappingTreeView = value; }
        }

        #endregion

    }
}
