/*
 * Shows the global custom buckets of the active state layer as a tree and passes every button,
 * context-menu, double-click and drag-drop action on to that layer's StateLayer methods. Each
 * bucket row becomes a name node with two children, a dimension node and a value node, all under
 * one root. Handlers never edit tree nodes themselves; the tree is cleared and rebuilt when
 * layerManager raises LayerChangedEvent or when UpdateMapping is called. Each change first asks
 * AllowCustomBucketModification whether the GlobalCustomBuckets feature is available. Post-process
 * editing chooses between a ReduceIfEmpty dialog and an Expression dialog, and a node that already
 * has a rule of one kind is refused the other.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using WeifenLuo.WinFormsUI.Docking;

using SOLRETOR.Data;
using SOLRETOR.Data.Enums;
using SOLRETOR.Business;
using SOLRETOR.Business.StateLayers;
using SOLRETOR.Presentation.SynoLin.Helpers;
using SOLRETOR.Presentation.SynoLin.Dialogs;

using SOLRETOR.FeatureManager;

namespace SOLRETOR.Presentation.SynoLin.Forms.FloatingDockContents
{
    public class CustomBucketsDockContent : DockContent
    {
        SynoLinMDIChildForm childForm;
        /// <summary>
        /// Exposes the tree control to code outside the panel.
        /// </summary>
        public TreeView CustomBucketsTreeView { get { return this.customBucketsTreeView; } }
        /// <summary>
        /// Gives access to the active StateLayer. Every operation reads ActiveLayer at call time,
        /// so it targets whichever layer is active at that moment.
        /// </summary>
        private RSTranslatorLayerManager layerManager;

        private IContainer components;
        private TreeView customBucketsTreeView;
        private Panel panel1;
        private Button btnDeleteCustomBucket;
        private Button btnNewCustomBucket;
        private ContextMenuStrip popupCustomBuckets;
        private ToolStripMenuItem editMappingToolStripMenuItem;
        private ToolStripMenuItem clearFieldToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem deleteToolStripMenuItem;
        private ToolStripMenuItem editPostProcessRuleToolStripMenuItem;
        private ToolTip postProcessToolTip;
        private ToolStripMenuItem editExpressionPostProcessRuleToolStripMenuItem;

        public CustomBucketsDockContent(SynoLinMDIChildForm childForm, RSTranslatorLayerManager layerManager)
        {
            this.childForm = childForm;
            this.layerManager = layerManager;
            // Any layer change rebinds and expands the whole tree through OnLayerChanged.
            layerManager.LayerChangedEvent += new EventHandler<LayerChangedEventArgs>(OnLayerChanged);
            this.InitializeComponent();

            //set custom buckets functionality enable/disable
            this.btnNewCustomBucket.Enabled = AllowCustomBucketModification(false);
            // The Delete button follows the New button's enabled state. Passing false checks the
            // feature without showing the warning box while the panel is being built.
            this.btnDeleteCustomBucket.Enabled = this.btnNewCustomBucket.Enabled;
        }

        /// <summary>
        /// Rebuilds the tree from scratch, so selection and collapsed state are lost on each call.
        /// With two bucket rows the result is 1 root + 2 name nodes + 4 child nodes = 7 nodes.
        /// Every child node's Tag is a CustomBucketTreeNodeItem, and the handlers depend on that.
        /// </summary>
        public void BindCustomBucketsTree(bool needExpandTree)
        {
            // BeginUpdate/EndUpdate stop the control from repainting for each node added during
            // the rebuild.
            customBucketsTreeView.BeginUpdate();
            customBucketsTreeView.Nodes.Clear();
            TreeNode globalCustomBucketNode = new TreeNode("Global Custom Buckets");
            // The root has ID -1 and a null bucket row. Callers that touch CustomBucket exclude
            // the GlobalCustomBucket node type first.
            globalCustomBucketNode.Tag = new CustomBucketTreeNodeItem(-1, CustomBucketNodeType.GlobalCustomBucket, null);
            customBucketsTreeView.Nodes.Add(globalCustomBucketNode);

            foreach (RSTranslatorControllerStateDO.GlobalCustomBucketsRow customBucket in
                                                                GetActiveStateLayer().GetCustomBuckets())
            {
                // The three nodes are created without text. In this method only the
                // MappingTreeViewHelper.UpdateTreeNode call below touches them after that.
                TreeNode customBucketNode = new TreeNode();
                // All three nodes share one bucket row and ID. NodeType alone decides which half
                // of the bucket (dimension or value) a later edit applies to.
                customBucketNode.Tag = new CustomBucketTreeNodeItem(customBucket.ID, CustomBucketNodeType.CustomBucketName, customBucket);
                globalCustomBucketNode.Nodes.Add(customBucketNode);

                TreeNode customDimensionNode = new TreeNode();
                customDimensionNode.Tag = new CustomBucketTreeNodeItem(customBucket.ID, CustomBucketNodeType.CustomBucketDimension, customBucket);
                customBucketNode.Nodes.Add(customDimensionNode);

                TreeNode customBucketValueNode = new TreeNode();
                customBucketValueNode.Tag = new CustomBucketTreeNodeItem(customBucket.ID, CustomBucketNodeType.CustomBucketValue, customBucket);
                customBucketNode.Nodes.Add(customBucketValueNode);

                // Each GetActiveStateLayer() call reads ActiveLayer again, so all four lookups
                // come from the layer active during this loop pass.
                MappingTreeViewHelper.UpdateTreeNode(customBucketNode, customDimensionNode, customBucketValueNode,
                    customBucket, GetActiveStateLayer().GetInputDatasetColumns(), GetActiveStateLayer().GetCalculatedFields(),
                    GetActiveStateLayer().GetLookUpRuleRows(), GetActiveStateLayer());
            }
            customBucketsTreeView.EndUpdate();
            // Expanding after EndUpdate shows every bucket's dimension and value rows at once.
            if (needExpandTree)
            {
                customBucketsTreeView.ExpandAll();
            }
        }

        #region PopUp Menu

        /// <summary>
        /// Checks the feature gate, loads the current mapping of the clicked half into locals, then
        /// either opens a post-process rule dialog (onlyPostProcess true) or the mapping selection
        /// dialog. ruleType matters only on the post-process path. For a CustomBucketName node only
        /// the rule is fetched, and the mapping locals keep their defaults (Constant, all nulls).
        /// Those defaults are what the mapping dialog receives when a name node is double-clicked.
        /// </summary>
        private void EditCustomBucketMapping(CustomBucketTreeNodeItem customBucketNodeItem, bool onlyPostProcess, PostProcessRuleType ruleType = PostProcessRuleType.ReduceIfEmpty)
        {
            if (!AllowCustomBucketModification(true))
            {
                return;
            }
            // define out parameters explicitly.
            PostProcessRule postProcessRule = null;
            // Constant is the mapping type left in place when the switch below does not assign
            // one.
            PositionDataTreeItemMappingType customBucketMappingType =
                                    PositionDataTreeItemMappingType.Constant;
            int? customBucketColumnID = null;
            int? customBucketCalculatedFielID = null;
            int? customBucketLookUpRuleID = null;
            string customBucketValue = null;

            // A GlobalCustomBucket node matches no case, so postProcessRule stays null.
            switch (customBucketNodeItem.NodeType)
            {
                case CustomBucketNodeType.CustomBucketDimension:
                    postProcessRule = GetPostProcessRuleForKey(customBucketNodeItem, out customBucketMappingType, out customBucketColumnID, out customBucketCalculatedFielID, out customBucketLookUpRuleID, out customBucketValue);
                    break;

                case CustomBucketNodeType.CustomBucketValue:
                    postProcessRule = GetPostProcessRuleForValue(customBucketNodeItem, out customBucketMappingType, out customBucketColumnID, out customBucketCalculatedFielID, out customBucketLookUpRuleID, out customBucketValue);
                    break;

                case CustomBucketNodeType.CustomBucketName:
                    postProcessRule = GetActiveStateLayer().GetPostProcessRuleByCustomBucketName(customBucketNodeItem.CustomBucket);
                    break;
            }

            // This path leaves the mapping unchanged. The column ID is passed on because the
            // Expression dialog takes it.
            if (onlyPostProcess)
            {
                EditPostProcessRuleForItem(customBucketNodeItem, postProcessRule, customBucketColumnID, ruleType);
            }
            else
            {
                // join selected mapping with customBucket
                SelectMappingTreeItemDialog dialog = new SelectMappingTreeItemDialog(
                    GetActiveStateLayer(),
                    customBucketValue, customBucketColumnID, customBucketCalculatedFielID, customBucketLookUpRuleID, customBucketMappingType);
                // On OK, the dialog's selection is written back to the same half of the bucket,
                // chosen by NodeType. Cancel leaves the state unchanged.
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    GetActiveStateLayer().UpdateCustomBucketMapping(customBucketNodeItem.NodeType,
                        customBucketNodeItem.CustomBucket,
                        dialog.TreeItemMappingSourceColumnID,
                        dialog.TreeItemMappingCalculatedFieldID,
                        dialog.TreeItemMappingLookUpRuleID,
                        dialog.TreeItemMappingType,
                        dialog.TreeItemMappingValue);
                }
            }
        }

        /// <summary>
        /// Reads the CustomDimension* columns of the row into the out parameters and returns the
        /// rule attached to the dimension half. Each Is...Null check runs first because a typed
        /// DataSet row's property getter throws when the column holds DBNull, so null columns
        /// become null nullables instead.
        /// </summary>
        private PostProcessRule GetPostProcessRuleForKey(
            CustomBucketTreeNodeItem customBucketNodeItem,
            out PositionDataTreeItemMappingType customBucketMappingType,
            out int? customBucketColumnID,
            out int? customBucketCalculatedFielID,
            out int? customBucketLookUpRuleID,
            out string customBucketValue)
        {
            customBucketColumnID = customBucketNodeItem.CustomBucket.IsCustomDimensionColumnIDNull() ? (int?)null : customBucketNodeItem.CustomBucket.CustomDimensionColumnID;
            customBucketCalculatedFielID = customBucketNodeItem.CustomBucket.IsCustomDimensionCalculatedFieldIDNull() ? (int?)null : customBucketNodeItem.CustomBucket.CustomDimensionCalculatedFieldID;
            customBucketLookUpRuleID = customBucketNodeItem.CustomBucket.IsCustomDimensionLookUpRuleIDNull() ? (int?)null : customBucketNodeItem.CustomBucket.CustomDimensionLookUpRuleID;
            customBucketValue =  customBucketNodeItem.CustomBucket.IsCustomDimensionValueNull() ? null : customBucketNodeItem.CustomBucket.CustomDimensionValue;
            // The mapping type is stored as a number and cast to the enum. It has no null check,
            // so the column is read directly.
            customBucketMappingType = (PositionDataTreeItemMappingType)customBucketNodeItem.CustomBucket.CustomDimensionMappingType;
            return GetActiveStateLayer().GetPostProcessRuleByCustomDimensionItem(customBucketNodeItem.CustomBucket);
        }

        /// <summary>
        /// Mirrors GetPostProcessRuleForKey for the CustomBucketValue* columns and the value half's
        /// rule.
        /// </summary>
        private PostProcessRule GetPostProcessRuleForValue(
            CustomBucketTreeNodeItem customBucketNodeItem,
            out PositionDataTreeItemMappingType customBucketMappingType,
            out int? customBucketColumnID,
            out int? customBucketCalculatedFielID,
            out int? customBucketLookUpRuleID,
            out string customBucketValue)
        {
            customBucketColumnID = customBucketNodeItem.CustomBucket.IsCustomBucketValueColumnIDNull() ? (int?)null : customBucketNodeItem.CustomBucket.CustomBucketValueColumnID;
            customBucketCalculatedFielID = customBucketNodeItem.CustomBucket.IsCustomBucketValueCalculatedFieldIDNull() ? (int?)null : customBucketNodeItem.CustomBucket.CustomBucketValueCalculatedFieldID;
            customBucketLookUpRuleID = customBucketNodeItem.CustomBucket.IsCustomBucketValueLookUpRuleIDNull() ? (int?)null : customBucketNodeItem.CustomBucket.CustomBucketValueLookUpRuleID;
            customBucketValue = customBucketNodeItem.CustomBucket.IsCustomBucketValueNull() ? null : customBucketNodeItem.CustomBucket.CustomBucketValue;
            customBucketMappingType = (PositionDataTreeItemMappingType)customBucketNodeItem.CustomBucket.CustomBucketValueMappingType;
            return GetActiveStateLayer().GetPostProcessRuleByCustomBucketValue(customBucketNodeItem.CustomBucket);
        }

        /// <summary>
        /// Public entry for rule editing. A null item does nothing, and a ruleType other than the
        /// two handled here also does nothing. The XSLT path passed to the dialogs depends only on
        /// the node type.
        /// </summary>
        public void EditPostProcessRuleForItem(CustomBucketTreeNodeItem customBucketNodeItem, PostProcessRule postProcessRule, int? customBucketColumnID, PostProcessRuleType ruleType)
        {
            if (customBucketNodeItem == null)
            {
                return;
            }

            string xsltPath = GetActiveStateLayer().PostProcessRulesManager.GetCustomBucketXSLTPath(customBucketNodeItem.NodeType);
            if (ruleType == PostProcessRuleType.ReduceIfEmpty)
            {
                ShowReduceIfEmptyPostProcessRuleDialog(postProcessRule, xsltPath, customBucketNodeItem);
            }
            else if (ruleType == PostProcessRuleType.Expression)
            {
                ShowSelectExpressionPostProcessDialog(postProcessRule, xsltPath, customBucketNodeItem, customBucketColumnID);
            }
        }

        /// <summary>
        /// A node holds at most one rule kind. If the existing rule is not a ReduceIfEmpty rule,
        /// the 'as' cast gives null while postProcessRule is not null, so only a warning is shown.
        /// With no existing rule, the dialog opens with null and creates a new one.
        /// </summary>
        private void ShowReduceIfEmptyPostProcessRuleDialog(PostProcessRule postProcessRule, string xsltPath, CustomBucketTreeNodeItem customBucketNodeItem)
        {
            ReduceIfEmptyPostProcessRule reduceIfEmptyPostProcessRule = postProcessRule as ReduceIfEmptyPostProcessRule;
            if (postProcessRule != null && reduceIfEmptyPostProcessRule == null)
            {
                System.Windows.Forms.MessageBox.Show("This node has expression rule already.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else
            {                
                ReduceIfEmptyPostProcessRuleDialog selectReduceIfEmptyPostProcessRuleDialog = 
                    new ReduceIfEmptyPostProcessRuleDialog(GetActiveStateLayer(), reduceIfEmptyPostProcessRule, xsltPath);

                if (selectReduceIfEmptyPostProcessRuleDialog.ShowDialog() == DialogResult.OK)
                {
                    // The returned rule is saved against the bucket half named by NodeType. Both
                    // rule dialogs pass true here.
                    ReduceIfEmptyPostProcessRule oneElementForbiddenPostProcessRule = selectReduceIfEmptyPostProcessRuleDialog.PostProcessRule as ReduceIfEmptyPostProcessRule;
                    GetActiveStateLayer().UpdatePostProcessRuleForCustomBucket(
                        customBucketNodeItem.CustomBucket,
                        oneElementForbiddenPostProcessRule, 
                        true, 
                        customBucketNodeItem.NodeType);
                }
            }
        }

        /// <summary>
        /// Mirrors the ReduceIfEmpty flow for Expression rules. This dialog takes layerManager
        /// instead of the state layer, plus the column ID mapped to the edited half, which may be
        /// null.
        /// </summary>
        private void ShowSelectExpressionPostProcessDialog(PostProcessRule postProcessRule, string xsltPath, CustomBucketTreeNodeItem customBucketNodeItem, int? customBucketColumnID)
        {
            ExpressionPostProcessRule expressionPostProcessRule = postProcessRule as ExpressionPostProcessRule;
            if (postProcessRule != null && expressionPostProcessRule == null)
            {
                System.Windows.Forms.MessageBox.Show("This node has ReduceIfEmpty rule already.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else
            {
                SelectExpressionPostProcessDialog selectExpressionPostProcessDialog =
                    new SelectExpressionPostProcessDialog(layerManager, expressionPostProcessRule, xsltPath, customBucketColumnID);
                if (selectExpressionPostProcessDialog.ShowDialog() == DialogResult.OK)
                {
                    ExpressionPostProcessRule oneElementForbiddenPostProcessRule = selectExpressionPostProcessDialog.GetPostProcessRule();

                    GetActiveStateLayer().UpdatePostProcessRuleForCustomBucket(
                        customBucketNodeItem.CustomBucket,
                        oneElementForbiddenPostProcessRule,
                        true,
                        customBucketNodeItem.NodeType);
                }
            }
        }

        /// <summary>
        /// Checks the feature gate, then lets the state layer clear the half of the mapping named
        /// by NodeType.
        /// </summary>
        private void CleanupCustomBucketMapping(CustomBucketTreeNodeItem customBucketNodeItem)
        {
            if (!AllowCustomBucketModification(true))
            {
                return;
            }
            GetActiveStateLayer().CleanupCustomBucketMapping(customBucketNodeItem.NodeType, customBucketNodeItem.CustomBucket);
        }

        /// <summary>
        /// Two checks run in order: the feature gate first, then CanDeleteCustomBucket. Buckets
        /// that the state layer reports as not deletable get a warning and stay in place.
        /// </summary>
        private void DeleteCustomBucket(CustomBucketTreeNodeItem customBucketNodeItem)
        {
            if (!AllowCustomBucketModification(true))
            {
                return;
            }

            if (!GetActiveStateLayer().CanDeleteCustomBucket(customBucketNodeItem.CustomBucket))
            {
                MessageBox.Show("This Global Custom Bucket is pre-defined one and cannot be deleted.",
                    "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            GetActiveStateLayer().DeleteCustomBucket(customBucketNodeItem.CustomBucket);
        }

        #endregion

        #region events

        /// <summary>
        /// Each click adds a bucket with the same literal name. It shows up in the tree only when
        /// the tree is next rebound.
        /// </summary>
        private void btnNewCustomBucket_Click(object sender, EventArgs e)
        {
            if (!AllowCustomBucketModification(true))
            {
                return;
            }
            GetActiveStateLayer().AddCustomBucket("customBucket");
        }

        /// <summary>
        /// Deletes only when a name node is selected. Having the root, a dimension or a value node
        /// selected does nothing, with no message.
        /// </summary>
        private void btnDeleteCustomBucket_Click(object sender, EventArgs e)
        {
            TreeNode selectedNode = this.customBucketsTreeView.SelectedNode;
            if (selectedNode == null)
            {
                return;
            }

            CustomBucketTreeNodeItem customBucketItem = selectedNode.Tag as CustomBucketTreeNodeItem;
            if (customBucketItem == null || customBucketItem.NodeType != CustomBucketNodeType.CustomBucketName)
            {
                return;
            }
            DeleteCustomBucket(customBucketItem);
        }

        #region customBucketsTreeView

        /// <summary>
        /// Maps dragged fields onto a dimension or value node. Drops on the root or a name node are
        /// ignored. Only SourceColumns[0] is used, so dragging three fields maps just the first
        /// one. The mapping type is derived from the drag's field type.
        /// </summary>
        private void customBucketsTreeView_DragDrop(object sender, DragEventArgs e)
        {
            if (!AllowCustomBucketModification(true))
            {
                return;
            }
            //determinate the node where the mouse was released
            Point pt = customBucketsTreeView.PointToClient(new Point(e.X, e.Y));
            TreeNode dropNode = customBucketsTreeView.GetNodeAt(pt);
            if (dropNode == null || dropNode.Tag == null || !(dropNode.Tag is CustomBucketTreeNodeItem))
            {
                return;
            }

            // determinate the datasource column identifier on drag has been made
            MultipleFieldsDraggableItem transferred_fields =
                e.Data.GetData(typeof(MultipleFieldsDraggableItem))
                as MultipleFieldsDraggableItem;

            // set the multimap using the dragged draggable items into dropped custom bucked
            CustomBucketTreeNodeItem customBucketTreeItem = dropNode.Tag as CustomBucketTreeNodeItem;
            // Name and root nodes can take a drop here but are rejected, because a mapping belongs
            // to one half of a bucket.
            if (customBucketTreeItem.NodeType != CustomBucketNodeType.CustomBucketDimension &&
                customBucketTreeItem.NodeType != CustomBucketNodeType.CustomBucketValue)
            {
                return;
            }

            int columnID = transferred_fields.SourceColumns[0];
            PositionDataTreeItemMappingType mappingType =
                            FieldTypeMappingTypeConversionHelper.GetMappingItemEquivalent(transferred_fields.DragFieldType);
            GetActiveStateLayer().MapCustomBucketToTreeItem(
                customBucketTreeItem.NodeType,
                customBucketTreeItem.CustomBucket,
                columnID,
                mappingType);
        }

        /// <summary>
        /// Only MultipleFieldsDraggableItem data gets the Copy effect. Any other data shows the
        /// no-drop cursor and never reaches DragDrop.
        /// </summary>
        private void customBucketsTreeView_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(MultipleFieldsDraggableItem)))
            {
                e.Effect = DragDropEffects.Copy;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Asks the feature validator of the active layer on every call, so availability is never
        /// cached. The warning box appears only when the feature is denied and showNotification is
        /// true, which is the default.
        /// </summary>
        private bool AllowCustomBucketModification(bool showNotification = true)
        {
            Response featureResponse = GetActiveStateLayer().FeatureValidator.IsFeatureAvailable(FeatureType.GlobalCustomBuckets);
            if (!featureResponse.IsAllowed && showNotification)
            {
                MessageBox.Show(featureResponse.Message, "Warning");
            }
            return featureResponse.IsAllowed;
        }

        /// <summary>
        /// A right-click first makes the node under the cursor the selected node, because the menu
        /// and its handlers read SelectedNode. Right-clicking empty space shows no menu.
        /// </summary>
        private void customBucketsTreeView_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                TreeNode clickedNode = customBucketsTreeView.GetNodeAt(e.X, e.Y);
                if (clickedNode != null)
                {
                    customBucketsTreeView.SelectedNode = clickedNode;
                    this.DisplayPopupMenuForCustomBucketsTreeView(e.X, e.Y);
                }
            }
        }

        /// <summary>
        /// Double-clicking opens the mapping dialog for every node except the root, including name
        /// nodes.
        /// </summary>
        private void customBucketsTreeView_DoubleClick(object sender, EventArgs e)
        {
            CustomBucketTreeNodeItem customBucketNodeItem = GetSelectedCustomBucketItem();
            if (customBucketNodeItem == null || customBucketNodeItem.NodeType == CustomBucketNodeType.GlobalCustomBucket)
            {
                return;
            }

            this.EditCustomBucketMapping(customBucketNodeItem, false);
        }

        #endregion

        #region popUpMenu

        /// <summary>
        /// Sets which menu items are enabled from the selected node type. A name node allows only
        /// Delete, while a dimension or value node allows Edit Mapping and Clear Field. A root node
        /// hits default and no menu is shown. Both rule items are then enabled, and turned off
        /// again if post-processing is disabled in the controller state.
        /// </summary>
        private void DisplayPopupMenuForCustomBucketsTreeView(int x, int y)
        {
            CustomBucketTreeNodeItem customBucketNodeItem = GetSelectedCustomBucketItem();
            if (customBucketNodeItem == null)
            {
                return;
            }

            switch (customBucketNodeItem.NodeType)
            {
                case CustomBucketNodeType.CustomBucketName:
                    deleteToolStripMenuItem.Enabled = true;
                    this.editMappingToolStripMenuItem.Enabled = false;
                    this.clearFieldToolStripMenuItem.Enabled = false;
                    break;
                case CustomBucketNodeType.CustomBucketDimension:
                case CustomBucketNodeType.CustomBucketValue:
                    deleteToolStripMenuItem.Enabled = false;
                    this.editMappingToolStripMenuItem.Enabled = true;
                    this.clearFieldToolStripMenuItem.Enabled = true;
                    break;
                default:
                    return;
            }

            this.editPostProcessRuleToolStripMenuItem.Enabled = true;
            this.editExpressionPostProcessRuleToolStripMenuItem.Enabled = true;

            // This reads ControllerState straight from layerManager.ActiveLayer, the same layer
            // GetActiveStateLayer returns.
            bool postProcessingEnabled = this.layerManager.ActiveLayer.ControllerState.PostProcessingEnabled;

            if (!postProcessingEnabled)
            {
                this.editPostProcessRuleToolStripMenuItem.Enabled = false;
                this.editExpressionPostProcessRuleToolStripMenuItem.Enabled = false;
                this.postProcessToolTip.SetToolTip(this.popupCustomBuckets, "Post processing is disabled from settings.");
            }

            // The tooltip is active only while post-processing is disabled, so the explanation
            // shows only then.
            this.postProcessToolTip.Active = !postProcessingEnabled;

            popupCustomBuckets.Show(customBucketsTreeView, x, y);
        }

        private void editMappingToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CustomBucketTreeNodeItem customBucketNodeItem = GetSelectedCustomBucketItem();
            if (customBucketNodeItem == null)
            {
                return;
            }
            this.EditCustomBucketMapping(customBucketNodeItem, false);
        } 

        /// <summary>
        /// The menu disables this item for name nodes, so it is normally reached only for a
        /// dimension or value node.
        /// </summary>
        private void clearFieldToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CustomBucketTreeNodeItem customBucketNodeItem = GetSelectedCustomBucketItem();
            if (customBucketNodeItem == null)
            {
                return;
            }
            this.CleanupCustomBucketMapping(customBucketNodeItem);
        }

        /// <summary>
        /// The menu enables this item only for name nodes.
        /// </summary>
        private void deleteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CustomBucketTreeNodeItem customBucketNodeItem = GetSelectedCustomBucketItem();
            if (customBucketNodeItem == null)
            {
                return;
            }
            this.DeleteCustomBucket(customBucketNodeItem);
        }

        /// <summary>
        /// Returns null when nothing is selected or the Tag is not a CustomBucketTreeNodeItem.
        /// Callers treat null as "do nothing".
        /// </summary>
        private CustomBucketTreeNodeItem GetSelectedCustomBucketItem()
        {
            TreeNode selectedNode = this.customBucketsTreeView.SelectedNode;
            if (selectedNode == null || selectedNode.Tag == null ||
                    !(selectedNode.Tag is CustomBucketTreeNodeItem))
            {
                return null;
            }
            return selectedNode.Tag as CustomBucketTreeNodeItem;
        }

        #endregion

        private void RefreshOutputFileTab()
        {
        }

        /// <summary>
        /// Public refresh that rebuilds and expands the tree.
        /// </summary>
        public void UpdateMapping()
        {
            RefreshOutputFileTab();
            BindCustomBucketsTree(true);
        }

        #endregion

        /// <summary>
        /// Returns ActiveLayer on each call instead of caching it, so a layer switch takes effect
        /// at once.
        /// </summary>
        private StateLayer GetActiveStateLayer()
        {
            return this.layerManager.ActiveLayer;
        }

        /// <summary>
        /// Any layer change rebuilds the whole tree, and expanded state and selection are reset.
        /// </summary>
        private void OnLayerChanged(object sender, EventArgs e)
        {
            this.BindCustomBucketsTree(true);
        }

        /// <summary>
        /// Uses the default ruleType, ReduceIfEmpty.
        /// </summary>
        private void editPostProcessRuleToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CustomBucketTreeNodeItem customBucketNodeItem = this.GetSelectedCustomBucketItem();
            if (customBucketNodeItem == null)
            {
                return;
            }
            this.EditCustomBucketMapping(customBucketNodeItem, true);
        }

        /// <summary>
        /// Same flow as the ReduceIfEmpty item, but asks for the Expression dialog.
        /// </summary>
        private void editExpressionPostProcessRuleToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CustomBucketTreeNodeItem customBucketNodeItem = this.GetSelectedCustomBucketItem();
            if (customBucketNodeItem == null)
            {
                return;
            }
            this.EditCustomBucketMapping(customBucketNodeItem, true, PostProcessRuleType.Expression);
        }

        /// <summary>
        /// The components container owns the context menu and tooltip created with it in
        /// InitializeComponent.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Builds the layout and wires every handler above. AllowDrop on the tree is what lets the
        /// DragEnter and DragDrop events fire. Menu order: Edit Mapping, both rule items, Clear
        /// Field, separator, Delete.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.customBucketsTreeView = new System.Windows.Forms.TreeView();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnDeleteCustomBucket = new System.Windows.Forms.Button();
            this.btnNewCustomBucket = new System.Windows.Forms.Button();
            this.popupCustomBuckets = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.editMappingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editPostProcessRuleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.clearFieldToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.postProcessToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.editExpressionPostProcessRuleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.panel1.SuspendLayout();
            this.popupCustomBuckets.SuspendLayout();
            this.SuspendLayout();
            // 
            // customBucketsTreeView
            // 
            this.customBucketsTreeView.AllowDrop = true;
            this.customBucketsTreeView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.customBucketsTreeView.HideSelection = false;
            this.customBucketsTreeView.HotTracking = true;
            this.customBucketsTreeView.Location = new System.Drawing.Point(3, 3);
            this.customBucketsTreeView.Name = "customBucketsTreeView";
            this.customBucketsTreeView.Size = new System.Drawing.Size(432, 203);
            this.customBucketsTreeView.TabIndex = 26;
            this.customBucketsTreeView.DragDrop += new System.Windows.Forms.DragEventHandler(this.customBucketsTreeView_DragDrop);
            this.customBucketsTreeView.DragEnter += new System.Windows.Forms.DragEventHandler(this.customBucketsTreeView_DragEnter);
            this.customBucketsTreeView.DoubleClick += new System.EventHandler(this.customBucketsTreeView_DoubleClick);
            this.customBucketsTreeView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.customBucketsTreeView_MouseDown);
            // 
            // panel1
            // 
            this.panel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.panel1.Controls.Add(this.btnDeleteCustomBucket);
            this.panel1.Controls.Add(this.btnNewCustomBucket);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 209);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(438, 30);
            this.panel1.TabIndex = 27;
            // 
            // btnDeleteCustomBucket
            // 
            this.btnDeleteCustomBucket.Location = new System.Drawing.Point(146, 3);
            this.btnDeleteCustomBucket.Name = "btnDeleteCustomBucket";
            this.btnDeleteCustomBucket.Size = new System.Drawing.Size(136, 24);
            this.btnDeleteCustomBucket.TabIndex = 30;
            this.btnDeleteCustomBucket.Text = "Delete Custom Bucket";
            this.btnDeleteCustomBucket.UseVisualStyleBackColor = true;
            this.btnDeleteCustomBucket.Click += new System.EventHandler(this.btnDeleteCustomBucket_Click);
            // 
            // btnNewCustomBucket
            // 
            this.btnNewCustomBucket.Location = new System.Drawing.Point(3, 3);
            this.btnNewCustomBucket.Name = "btnNewCustomBucket";
            this.btnNewCustomBucket.Size = new System.Drawing.Size(137, 24);
            this.btnNewCustomBucket.TabIndex = 29;
            this.btnNewCustomBucket.Text = "New Custom Bucket";
            this.btnNewCustomBucket.UseVisualStyleBackColor = true;
            this.btnNewCustomBucket.Click += new System.EventHandler(this.btnNewCustomBucket_Click);
            // 
            // popupCustomBuckets
            // 
            this.popupCustomBuckets.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.editMappingToolStripMenuItem,
            this.editPostProcessRuleToolStripMenuItem,
            this.editExpressionPostProcessRuleToolStripMenuItem,
            this.clearFieldToolStripMenuItem,
            this.toolStripSeparator1,
            this.deleteToolStripMenuItem});
            this.popupCustomBuckets.Name = "popupCustomBuckets";
            this.popupCustomBuckets.Size = new System.Drawing.Size(273, 142);
            // 
            // editMappingToolStripMenuItem
            // 
            this.editMappingToolStripMenuItem.Name = "editMappingToolStripMenuItem";
            this.editMappingToolStripMenuItem.Size = new System.Drawing.Size(272, 22);
            this.editMappingToolStripMenuItem.Text = "Edit Mapping...";
            this.editMappingToolStripMenuItem.Click += new System.EventHandler(this.editMappingToolStripMenuItem_Click);
            // 
            // editPostProcessRuleToolStripMenuItem
            // 
            this.editPostProcessRuleToolStripMenuItem.Name = "editPostProcessRuleToolStripMenuItem";
            this.editPostProcessRuleToolStripMenuItem.Size = new System.Drawing.Size(272, 22);
            this.editPostProcessRuleToolStripMenuItem.Text = "Edit ReduceIfEmpty Post Process Rule";
            this.editPostProcessRuleToolStripMenuItem.Click += new System.EventHandler(this.editPostProcessRuleToolStripMenuItem_Click);
            // 
            // clearFieldToolStripMenuItem
            // 
            this.clearFieldToolStripMenuItem.Name = "clearFieldToolStripMenuItem";
            this.clearFieldToolStripMenuItem.Size = new System.Drawing.Size(272, 22);
            this.clearFieldToolStripMenuItem.Text = "Clear Field";
            this.clearFieldToolStripMenuItem.Click += new System.EventHandler(this.clearFieldToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(269, 6);
            // 
            // deleteToolStripMenuItem
            // 
            this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            this.deleteToolStripMenuItem.Size = new System.Drawing.Size(272, 22);
            this.deleteToolStripMenuItem.Text = "Delete";
            this.deleteToolStripMenuItem.Click += new System.EventHandler(this.deleteToolStripMenuItem_Click);
            // 
            // postProcessToolTip
            // 
            this.postProcessToolTip.ToolTipTitle = "Post processing";
            // 
            // editExpressionPostProcessRuleToolStripMenuItem
            // 
            this.editExpressionPostProcessRuleToolStripMenuItem.Name = "editExpressionPostProcessRuleToolStripMenuItem";
            this.editExpressionPostProcessRuleToolStripMenuItem.Size = new System.Drawing.Size(272, 22);
            this.editExpressionPostProcessRuleToolStripMenuItem.Text = "Edit Expression Post Process Rule";
            this.editExpressionPostProcessRuleToolStripMenuItem.Click += new System.EventHandler(this.editExpressionPostProcessRuleToolStripMenuItem_Click);
            // 
            // CustomBucketsDockContent
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(438, 239);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.customBucketsTreeView);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "CustomBucketsDockContent";
            this.Text = "Global Custom Buckets";
            this.panel1.ResumeLayout(false);
            this.popupCustomBuckets.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
