using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SOLRETOR.Presentation.SynoLin.Controls.SearchControl;

namespace ZalveRix.Forms.FloatingDockContents
{
    partial class MappingTreeItemsDockContent
    {
        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MappingTreeItemsDockContent));
            this.mappingTreeView = new System.Windows.Forms.TreeView();
            this.btnMappingTreeHelp = new System.Windows.Forms.Button();
            this.smartExpandCollapseButton = new System.Windows.Forms.Button();
            this.collapseAllButton = new System.Windows.Forms.Button();
            this.expandAllButton = new System.Windows.Forms.Button();
            this.popupMappingTreeItemRoot = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.editPostProcessRuleRootToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editExpressionPostProcessRuleToolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.removeFromListToolStripMenuItemRoot = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
            this.replaceWholeTreeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.popupMappingTreeItem = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.popupMenuEditTreeMappingItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editPostProcessRuleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editExpressionPostProcessRuleToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.popupDeleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
            this.applyMappingToAllPositionTypesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator10 = new System.Windows.Forms.ToolStripSeparator();
            this.removeFromListToolStripMenuItemLeaf = new System.Windows.Forms.ToolStripMenuItem();
            this.popupMenuDuplicate = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.editPopupMenuDuplicate = new System.Windows.Forms.ToolStripMenuItem();
            this.editPostProcessRuleDuplicateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editExpressionPostProcessRuleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deletePopupMenuDuplicate = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator11 = new System.Windows.Forms.ToolStripSeparator();
            this.applyMappingByNameToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator13 = new System.Windows.Forms.ToolStripSeparator();
            this.popupMenuItemDuplicate = new System.Windows.Forms.ToolStripMenuItem();
            this.popupMenuItemDuplicateWithMapping = new System.Windows.Forms.ToolStripMenuItem();
            this.popupMenuItemDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.popupUnaryTag = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.enableToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.disableToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator12 = new System.Windows.Forms.ToolStripSeparator();
            this.removeFromListToolStripMenuItemUnaryTag = new System.Windows.Forms.ToolStripMenuItem();
            this.popupUnaryMappable = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.enableMenuStrip = new System.Windows.Forms.ToolStripMenuItem();
            this.disableMenuStrip = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator15 = new System.Windows.Forms.ToolStripSeparator();
            this.editMappingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deeteMappingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator14 = new System.Windows.Forms.ToolStripSeparator();
            this.removeFromListToolStripMenuItemUnaryMappble = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.postProcessToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.searchControl = new SOLRETOR.Presentation.SynoLin.Controls.SearchControl.SearchControl();

            this.popupMappingTreeItemRoot.SuspendLayout();
            this.popupMappingTreeItem.SuspendLayout();
            this.popupMenuDuplicate.SuspendLayout();
            this.popupUnaryTag.SuspendLayout();
            this.popupUnaryMappable.SuspendLayout();
            this.SuspendLayout();
            // 
            // mappingTreeView
            // 
            this.mappingTreeView.AllowDrop = true;
            this.mappingTreeView.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
            | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.mappingTreeView.HideSelection = false;
            this.mappingTreeView.HotTracking = true;
            this.mappingTreeView.Location = new System.Drawing.Point(3, 3);
            this.mappingTreeView.Name = "mappingTreeView";
            this.mappingTreeView.Size = new System.Drawing.Size(777, 148);
            this.mappingTreeView.TabIndex = 25;
            this.mappingTreeView.Click += new EventHandler(this.mappingTreeView_Click);
            this.mappingTreeView.DragDrop += new DragEventHandler(this.mappingTreeView_DragDrop);
            this.mappingTreeView.DragEnter += new DragEventHandler(this.mappingTreeView_DragEnter);
            this.mappingTreeView.DoubleClick += new EventHandler(mappingTreeView_DoubleClick);
            this.mappingTreeView.KeyDown += new KeyEventHandler(mappingTreeView_KeyDown);
            this.mappingTreeView.MouseDown += new MouseEventHandler(this.mappingTreeView_MouseDown);
            // 
            // btnMappingTreeHelp
            // 
            this.btnMappingTreeHelp.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.btnMappingTreeHelp.Location = new System.Drawing.Point(755, 157);
            this.btnMappingTreeHelp.Name = "btnMappingTreeHelp";
            this.btnMappingTreeHelp.Size = new System.Drawing.Size(25, 25);
            this.btnMappingTreeHelp.TabIndex = 24;
            this.btnMappingTreeHelp.Text = "?";
            this.btnMappingTreeHelp.UseVisualStyleBackColor = true;
            this.btnMappingTreeHelp.Click += new EventHandler(this.btnMappingTreeHelp_Click);
            // 
            // smartExpandCollapseButton
            // 
            this.smartExpandCollapseButton.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.smartExpandCollapseButton.Image = global::SOLRETOR.Presentation.SynoLin.Properties.Resources.smart_expand_collapse;
            this.smartExpandCollapseButton.Location = new System.Drawing.Point(672, 157);
            this.smartExpandCollapseButton.Name = "smartExpandCollapseButton";
            this.smartExpandCollapseButton.Size = new System.Drawing.Size(25, 25);
            this.smartExpandCollapseButton.TabIndex = 29;
            this.smartExpandCollapseButton.UseVisualStyleBackColor = true;
            this.smartExpandCollapseButton.Click += new EventHandler(this.smartExpandCollapseButton_Click);
            // 
            // collapseAllButton
            // 
            this.collapseAllButton.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.collapseAllButton.Image = global::SOLRETOR.Presentation.SynoLin.Properties.Resources.collapse_all_icon;
            this.collapseAllButton.Location = new System.Drawing.Point(700, 157);
            this.collapseAllButton.Name = "collapseAllButton";
            this.collapseAllButton.Size = new System.Drawing.Size(25, 25);
            this.collapseAllButton.TabIndex = 28;
            this.collapseAllButton.Text = "-";
            this.collapseAllButton.UseVisualStyleBackColor = true;
            this.collapseAllButton.Click += new EventHandler(this.collapseAllButton_Click);
            // 
            // expandAllButton
            // 
            this.expandAllButton.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.expandAllButton.Image = global::SOLRETOR.Presentation.SynoLin.Properties.Resources.expand_all_icon;
            this.expandAllButton.Location = new System.Drawing.Point(728, 157);
            this.expandAllButton.Name = "expandAllButton";
            this.expandAllButton.Size = new System.Drawing.Size(25, 25);
            this.expandAllButton.TabIndex = 27;
            this.expandAllButton.UseVisualStyleBackColor = true;
            this.expandAllButton.Click += new EventHandler(this.expandAllButton_Click);
            // 
            // popupMappingTreeItemRoot
            // 
            this.popupMappingTreeItemRoot.Items.AddRange(new ToolStripItem[] {
            this.editPostProcessRuleRootToolStripMenuItem, 
            this.editExpressionPostProcessRuleToolStripMenuItem2, 
            this.removeFromListToolStripMenuItemRoot, 
            this.toolStripSeparator8,
            this.replaceWholeTreeToolStripMenuItem});
            this.popupMappingTreeItemRoot.Name = "popupMappingTreeItemRoot";
            this.popupMappingTreeItemRoot.Size = new System.Drawing.Size(273, 98);
            // 
            // editPostProcessRuleRootToolStripMenuItem
            // 
            this.editPostProcessRuleRootToolStripMenuItem.Name = "editPostProcessRuleRootToolStripMenuItem";
            this.editPostProcessRuleRootToolStripMenuItem.Size = new System.Drawing.Size(272, 22);
            this.editPostProcessRuleRootToolStripMenuItem.Text = "Edit ReduceIfEmpty Post Process Rule";
            this.editPostProcessRuleRootToolStripMenuItem.Click += new EventHandler(this.editPostProcessRuleRootToolStripMenuItem_Click);
            // 
            // removeFromListToolStripMenuItemRoot
            // 
            this.removeFromListToolStripMenuItemRoot.Name = "removeFromListToolStripMenuItemRoot";
            this.removeFromListToolStripMenuItemRoot.Size = new System.Drawing.Size(272, 22);
            this.removeFromListToolStripMenuItemRoot.Text = "Delete";
            this.removeFromListToolStripMenuItemRoot.Click += new EventHandler(this.removeFromListToolStripMenuItemRoot_Click);
            // 
            // toolStripSeparator8
            // 
            this.toolStripSeparator8.Name = "toolStripSeparator8";
            this.toolStripSeparator8.Size = new System.Drawing.Size(269, 6);
            // 
            // replaceWholeTreeToolStripMenuItem
            // 
            this.replaceWholeTreeToolStripMenuItem.Name = "replaceWholeTreeToolStripMenuItem";
            this.replaceWholeTreeToolStripMenuItem.Size = new System.Drawing.Size(272, 22);
            this.replaceWholeTreeToolStripMenuItem.Text = "Apply Tree for all Mapping Rules";
            this.replaceWholeTreeToolStripMenuItem.Click += new EventHandler(this.replaceWholeTreeToolStripMenuItem_Click);
            // 
            // popupMappingTreeItem
            // 
            this.popupMappingTreeItem.Items.AddRange(new ToolStripItem[] {
            this.popupMenuEditTreeMappingItem,
            this.editPostProcessRuleToolStripMenuItem,
            this.editExpressionPostProcessRuleToolStripMenuItem1, 
            this.popupDeleteToolStripMenuItem,
            this.toolStripSeparator9,
            this.applyMappingToAllPositionTypesToolStripMenuItem,
            this.toolStripSeparator10,
            this.removeFromListToolStripMenuItemLeaf});
            this.popupMappingTreeItem.Name = "contextMenuStrip1";
            this.popupMappingTreeItem.Size = new System.Drawing.Size(323, 148);
            // 
            // popupMenuEditTreeMappingItem
            // 
            this.popupMenuEditTreeMappingItem.Name = "popupMenuEditTreeMappingItem";
            this.popupMenuEditTreeMappingItem.Size = new System.Drawing.Size(322, 22);
            this.popupMenuEditTreeMappingItem.Text = "Edit Mapping...";
            this.popupMenuEditTreeMappingItem.Click += new EventHandler(this.editMappingToolStripMenuItem_Click);
            // 
            // editPostProcessRuleToolStripMenuItem
            // 
            this.editPostProcessRuleToolStripMenuItem.Name = "editPostProcessRuleToolStripMenuItem";
            this.editPostProcessRuleToolStripMenuItem.Size = new System.Drawing.Size(322, 22);
            this.editPostProcessRuleToolStripMenuItem.Text = "Edit ReduceIfEmpty Post Process Rule";
            this.editPostProcessRuleToolStripMenuItem.Click += new EventHandler(editPostProcessRuleToolStripMenuItem_Click);
            // 
            // popupDeleteToolStripMenuItem
            // 
            this.popupDeleteToolStripMenuItem.Name = "popupDeleteToolStripMenuItem";
            this.popupDeleteToolStripMenuItem.Size = new System.Drawing.Size(322, 22);
            this.popupDeleteToolStripMenuItem.Text = "Clear Field";
            this.popupDeleteToolStripMenuItem.Click += new EventHandler(this.clearFieldToolStripMenuItem_Click);
            // 
            // toolStripSeparator9
            // 
            this.toolStripSeparator9.Name = "toolStripSeparator9";
            this.toolStripSeparator9.Size = new System.Drawing.Size(319, 6);
            // 
            // applyMappingToAllPositionTypesToolStripMenuItem
            // 
            this.applyMappingToAllPositionTypesToolStripMenuItem.Name = "applyMappingToAllPositionTypesToolStripMenuItem";
            this.applyMappingToAllPositionTypesToolStripMenuItem.Size = new System.Drawing.Size(322, 22);
            this.applyMappingToAllPositionTypesToolStripMenuItem.Text = "Apply Mapping by Name for all Mapping Rules";
            this.applyMappingToAllPositionTypesToolStripMenuItem.Click += new EventHandler(this.applyToAllMappingRulesToolStripMenuItem_Click);
            // 
            // toolStripSeparator10
            // 
            this.toolStripSeparator10.Name = "toolStripSeparator10";
            this.toolStripSeparator10.Size = new System.Drawing.Size(319, 6);
            // 
            // removeFromListToolStripMenuItemLeaf
            // 
            this.removeFromListToolStripMenuItemLeaf.Name = "removeFromListToolStripMenuItemLeaf";
            this.removeFromListToolStripMenuItemLeaf.Size = new System.Drawing.Size(322, 22);
            this.removeFromListToolStripMenuItemLeaf.Text = "Delete";
            this.removeFromListToolStripMenuItemLeaf.Click += new EventHandler(this.deleteToolStripMenuItem_Click);
            // 
            // popupMenuDuplicate
            // 
            this.popupMenuDuplicate.Items.AddRange(new ToolStripItem[] {
            this.editPopupMenuDuplicate,
            this.editPostProcessRuleDuplicateToolStripMenuItem,
            this.editExpressionPostProcessRuleToolStripMenuItem, 
            this.deletePopupMenuDuplicate,
            this.toolStripSeparator11,
            this.applyMappingByNameToolStripMenuItem,
            this.toolStripSeparator13,
            this.popupMenuItemDuplicate,
            this.popupMenuItemDuplicateWithMapping,
            this.popupMenuItemDelete});
            this.popupMenuDuplicate.Name = "contextMenuStrip1";
            this.popupMenuDuplicate.Size = new System.Drawing.Size(323, 214);
            // 
            // editPopupMenuDuplicate
            // 
            this.editPopupMenuDuplicate.Name = "editPopupMenuDuplicate";
            this.editPopupMenuDuplicate.Size = new System.Drawing.Size(322, 22);
            this.editPopupMenuDuplicate.Text = "Edit Mapping...";
            this.editPopupMenuDuplicate.Click += new EventHandler(this.editPopupMenuDuplicate_Click);
            // 
            // editPostProcessRuleDuplicateToolStripMenuItem
            // 
            this.editPostProcessRuleDuplicateToolStripMenuItem.Name = "editPostProcessRuleDuplicateToolStripMenuItem";
            this.editPostProcessRuleDuplicateToolStripMenuItem.Size = new System.Drawing.Size(322, 22);
            this.editPostProcessRuleDuplicateToolStripMenuItem.Text = "Edit ReduceIfEmpty Post Process Rule";
            this.editPostProcessRuleDuplicateToolStripMenuItem.Click += new EventHandler(this.editPostProcessRuleDuplicateToolStripMenuItem_Click);
            // 
            // deletePopupMenuDuplicate
            // 
            this.deletePopupMenuDuplicate.Name = "deletePopupMenuDuplicate";
            this.deletePopupMenuDuplicate.Size = new System.Drawing.Size(322, 22);
            this.deletePopupMenuDuplicate.Text = "Clear Field";
            this.deletePopupMenuDuplicate.Click += new EventHandler(this.deletePopupMenuDuplicate_Click);
            // 
            // toolStripSeparator11
            // 
            this.toolStripSeparator11.Name = "toolStripSeparator11";
            this.toolStripSeparator11.Size = new System.Drawing.Size(319, 6);
            // 
            // applyMappingByNameToolStripMenuItem
            // 
            this.applyMappingByNameToolStripMenuItem.Name = "applyMappingByNameToolStripMenuItem";
            this.applyMappingByNameToolStripMenuItem.Size = new System.Drawing.Size(322, 22);
            this.applyMappingByNameToolStripMenuItem.Text = "Apply Mapping by Name for all Mapping Rules";
            this.applyMappingByNameToolStripMenuItem.Click += new EventHandler(this.applyMappingByNameToolStripMenuItem_Click);
            // 
            // toolStripSeparator13
            // 
            this.toolStripSeparator13.Name = "toolStripSeparator13";
            this.toolStripSeparator13.Size = new System.Drawing.Size(319, 6);
            // 
            // popupMenuItemDuplicate
            // 
            this.popupMenuItemDuplicate.Name = "popupMenuItemDuplicate";
            this.popupMenuItemDuplicate.Size = new System.Drawing.Size(322, 22);
            this.popupMenuItemDuplicate.Text = "Duplicate";
            this.popupMenuItemDuplicate.Click += new EventHandler(this.popupMenuDuplicate_ItemClicked);
            // 
            // popupMenuItemDuplicateWithMapping
            // 
            this.popupMenuItemDuplicateWithMapping.Name = "popupMenuItemDuplicateWithMapping";
            this.popupMenuItemDuplicateWithMapping.Size = new System.Drawing.Size(322, 22);
            this.popupMenuItemDuplicateWithMapping.Text = "Duplicate with mapping";
            this.popupMenuItemDuplicateWithMapping.Click += new EventHandler(this.popupMenuDuplicate_ItemClicked);
            // 
            // popupMenuItemDelete
            // 
            this.popupMenuItemDelete.Name = "popupMenuItemDelete";
            this.popupMenuItemDelete.Size = new System.Drawing.Size(322, 22);
            this.popupMenuItemDelete.Text = "Delete";
            this.popupMenuItemDelete.Click += new EventHandler(this.popupMenuDuplicate_ItemClicked);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(322, 22);
            this.toolStripMenuItem1.Text = "toolStripMenuItem1";
            // 
            // popupUnaryTag
            // 
            this.popupUnaryTag.Items.AddRange(new ToolStripItem[] {
            this.enableToolStripMenuItem,
            this.disableToolStripMenuItem,
            this.toolStripSeparator12,
            this.removeFromListToolStripMenuItemUnaryTag});
            this.popupUnaryTag.Name = "popupUnaryTag";
            this.popupUnaryTag.Size = new System.Drawing.Size(113, 76);
            // 
            // enableToolStripMenuItem
            // 
            this.enableToolStripMenuItem.Name = "enableToolStripMenuItem";
            this.enableToolStripMenuItem.Size = new System.Drawing.Size(112, 22);
            this.enableToolStripMenuItem.Text = "Enable";
            this.enableToolStripMenuItem.Click += new EventHandler(this.enableToolStripMenuItem_Click);
            // 
            // disableToolStripMenuItem
            // 
            this.disableToolStripMenuItem.Name = "disableToolStripMenuItem";
            this.disableToolStripMenuItem.Size = new System.Drawing.Size(112, 22);
            this.disableToolStripMenuItem.Text = "Disable";
            this.disableToolStripMenuItem.Click += new EventHandler(this.disableToolStripMenuItem_Click);
            // 
            // toolStripSeparator12
            // 
            this.toolStripSeparator12.Name = "toolStripSeparator12";
            this.toolStripSeparator12.Size = new System.Drawing.Size(109, 6);
            // 
            // removeFromListToolStripMenuItemUnaryTag
            // 
            this.removeFromListToolStripMenuItemUnaryTag.Name = "removeFromListToolStripMenuItemUnaryTag";
            this.removeFromListToolStripMenuItemUnaryTag.Size = new System.Drawing.Size(112, 22);
            this.removeFromListToolStripMenuItemUnaryTag.Text = "Delete";
            this.removeFromListToolStripMenuItemUnaryTag.Click += new EventHandler(this.removeFromListToolStripMenuItemUnaryTag_Click);
            // 
            // popupUnaryMappable
            // 
            this.popupUnaryMappable.Items.AddRange(new ToolStripItem[] {
            this.enableMenuStrip,
            this.disableMenuStrip,
            this.toolStripSeparator15,
            this.editMappingToolStripMenuItem,
            this.deeteMappingToolStripMenuItem,
            this.toolStripSeparator14,
            this.removeFromListToolStripMenuItemUnaryMappble});
            this.popupUnaryMappable.Name = "popupUnaryMappable";
            this.popupUnaryMappable.Size = new System.Drawing.Size(146, 126);
            // 
            // enableMenuStrip
            // 
            this.enableMenuStrip.Name = "enableMenuStrip";
            this.enableMenuStrip.Size = new System.Drawing.Size(145, 22);
            this.enableMenuStrip.Text = "Enable";
            this.enableMenuStrip.Click += new EventHandler(this.enableMenuStrip_Click);
            // 
            // disableMenuStrip
            // 
            this.disableMenuStrip.Name = "disableMenuStrip";
            this.disableMenuStrip.Size = new System.Drawing.Size(145, 22);
            this.disableMenuStrip.Text = "Disable";
            this.disableMenuStrip.Click += new EventHandler(this.disableMenuStrip_Click);
            // 
            // toolStripSeparator15
            // 
            this.toolStripSeparator15.Name = "toolStripSeparator15";
            this.toolStripSeparator15.Size = new System.Drawing.Size(142, 6);
            // 
            // editMappingToolStripMenuItem
            // 
            this.editMappingToolStripMenuItem.Name = "editMappingToolStripMenuItem";
            this.editMappingToolStripMenuItem.Size = new System.Drawing.Size(145, 22);
            this.editMappingToolStripMenuItem.Text = "Edit Mapping";
            this.editMappingToolStripMenuItem.Click += new EventHandler(this.editMappingToolStripMenuItem_Click);
            // 
            // deeteMappingToolStripMenuItem
            // 
            this.deeteMappingToolStripMenuItem.Name = "deeteMappingToolStripMenuItem";
            this.deeteMappingToolStripMenuItem.Size = new System.Drawing.Size(145, 22);
            this.deeteMappingToolStripMenuItem.Text = "Clear Field";
            this.deeteMappingToolStripMenuItem.Click += new EventHandler(this.deeteMappingToolStripMenuItem_Click);
            // 
            // toolStripSeparator14
            // 
            this.toolStripSeparator14.Name = "toolStripSeparator14";
            this.toolStripSeparator14.Size = new System.Drawing.Size(142, 6);
            // 
            // removeFromListToolStripMenuItemUnaryMappble
            // 
            this.removeFromListToolStripMenuItemUnaryMappble.Name = "removeFromListToolStripMenuItemUnaryMappble";
            this.removeFromListToolStripMenuItemUnaryMappble.Size = new System.Drawing.Size(145, 22);
            this.removeFromListToolStripMenuItemUnaryMappble.Text = "Delete";
            this.removeFromListToolStripMenuItemUnaryMappble.Click += new EventHandler(this.removeFromListToolStripMenuItemUnaryMappble_Click);
            // 
            // deleteToolStripMenuItem1
            // 
            this.deleteToolStripMenuItem1.Name = "deleteToolStripMenuItem1";
            this.deleteToolStripMenuItem1.Size = new System.Drawing.Size(152, 22);
            this.deleteToolStripMenuItem1.Text = "Delete";
            // 
            // postProcessToolTip
            // 
            this.postProcessToolTip.ToolTipTitle = "Post processing";
            // 
            // searchControl
            // 
            this.searchControl.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.searchControl.Location = new System.Drawing.Point(0, 155);
            this.searchControl.Name = "searchControl";
            this.searchControl.Size = new System.Drawing.Size(260, 27);
            this.searchControl.TabIndex = 26;
            ((SearchControl)this.searchControl).SearchContinuePressed += new EventHandler(this.searchControl_SearchContinuePressed);
            ((SearchControl)this.searchControl).SearchTextChanged += new EventHandler(this.searchControl_SearchTextChanged);
            
            // 
            // editExpressionPostProcessRuleToolStripMenuItem
            // 
            this.editExpressionPostProcessRuleToolStripMenuItem.Name = "editExpressionPostProcessRuleToolStripMenuItem";
            this.editExpressionPostProcessRuleToolStripMenuItem.Size = new System.Drawing.Size(322, 22);
            this.editExpressionPostProcessRuleToolStripMenuItem.Text = "Edit Expression Post Process Rule";
            this.editExpressionPostProcessRuleToolStripMenuItem.Click += new EventHandler(this.editExpressionPostProcessRuleToolStripMenuItem_Click);
            // 
            // editExpressionPostProcessRuleToolStripMenuItem1
            // 
            this.editExpressionPostProcessRuleToolStripMenuItem1.Name = "editExpressionPostProcessRuleToolStripMenuItem1";
            this.editExpressionPostProcessRuleToolStripMenuItem1.Size = new System.Drawing.Size(322, 22);
            this.editExpressionPostProcessRuleToolStripMenuItem1.Text = "Edit Expression Post Process Rule";
            this.editExpressionPostProcessRuleToolStripMenuItem1.Click += new EventHandler(this.editExpressionPostProcessRuleToolStripMenuItem1_Click);
            // 
            // editExpressionPostProcessRuleToolStripMenuItem2
            // 
            this.editExpressionPostProcessRuleToolStripMenuItem2.Name = "editExpressionPostProcessRuleToolStripMenuItem2";
            this.editExpressionPostProcessRuleToolStripMenuItem2.Size = new System.Drawing.Size(272, 22);
            this.editExpressionPostProcessRuleToolStripMenuItem2.Text = "Edit Expression Post Process Rule";
            this.editExpressionPostProcessRuleToolStripMenuItem2.Click += new EventHandler(this.editExpressionPostProcessRuleToolStripMenuItem2_Click);

            // 
            // MappingTreeItemsDockContent
            // 
            this.ClientSize = new System.Drawing.Size(783, 185);
            this.Controls.Add(this.smartExpandCollapseButton);
            this.Controls.Add(this.collapseAllButton);
            this.Controls.Add(this.expandAllButton);
            this.Controls.Add(this.searchControl);
            this.Controls.Add(this.mappingTreeView);
            this.Controls.Add(this.btnMappingTreeHelp);
            this.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(204)));
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MappingTreeItemsDockContent";
            this.Text = "Mapping Tree Items";

            this.popupMappingTreeItemRoot.ResumeLayout(false);
            this.popupMappingTreeItem.ResumeLayout(false);
            this.popupMenuDuplicate.ResumeLayout(false);
            this.popupUnaryTag.ResumeLayout(false);
            this.popupUnaryMappable.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.ComponentModel.IContainer components;
        private TreeView mappingTreeView;
        private Button btnMappingTreeHelp;
        private SOLRETOR.Presentation.SynoLin.Controls.SearchControl.SearchControl searchControl;
        private Button expandAllButton;
        private Button collapseAllButton;
        private Button smartExpandCollapseButton;
        private ContextMenuStrip popupMappingTreeItemRoot;
        private ToolStripMenuItem removeFromListToolStripMenuItemRoot;
        private ToolStripSeparator toolStripSeparator8;
        private ToolStripMenuItem replaceWholeTreeToolStripMenuItem;
        private ContextMenuStrip popupMappingTreeItem;
        private ToolStripMenuItem popupMenuEditTreeMappingItem;
        private ToolStripMenuItem popupDeleteToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator9;
        private ToolStripMenuItem applyMappingToAllPositionTypesToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator10;
        private ToolStripMenuItem removeFromListToolStripMenuItemLeaf;
        private ContextMenuStrip popupMenuDuplicate;
        private ToolStripMenuItem editPopupMenuDuplicate;
        private ToolStripMenuItem deletePopupMenuDuplicate;
        private ToolStripMenuItem applyMappingByNameToolStripMenuItem;
        private ToolStripMenuItem popupMenuItemDuplicate;
        private ToolStripMenuItem popupMenuItemDuplicateWithMapping;
        private ToolStripMenuItem popupMenuItemDelete;
        private ToolStripMenuItem toolStripMenuItem1;
        private ToolStripSeparator toolStripSeparator11;
        private ToolStripSeparator toolStripSeparator13;
        private ContextMenuStrip popupUnaryTag;
        private ToolStripMenuItem enableToolStripMenuItem;
        private ToolStripMenuItem disableToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator12;
        private ToolStripMenuItem removeFromListToolStripMenuItemUnaryTag;
        private ContextMenuStrip popupUnaryMappable;
        private ToolStripMenuItem enableMenuStrip;
        private ToolStripMenuItem disableMenuStrip;
        private ToolStripMenuItem editMappingToolStripMenuItem;
        private ToolStripMenuItem deeteMappingToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator15;
        private ToolStripSeparator toolStripSeparator14;
        private ToolStripMenuItem removeFromListToolStripMenuItemUnaryMappble;
        private ToolStripMenuItem deleteToolStripMenuItem1;
        private ToolTip postProcessToolTip;
        private ToolStripMenuItem editPostProcessRuleRootToolStripMenuItem;
        private ToolStripMenuItem editPostProcessRuleToolStripMenuItem;
        private ToolStripMenuItem editPostProcessRuleDuplicateToolStripMenuItem;
        private ToolStripMenuItem editExpressionPostProcessRuleToolStripMenuItem2;
        private ToolStripMenuItem editExpressionPostProcessRuleToolStripMenuItem1;
        private ToolStripMenuItem editExpressionPostProcessRuleToolStripMenuItem;
    }
}
