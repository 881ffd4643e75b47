/*
 * Builds the mapping trees of two rules from the active state layer, one into each tree view,
 * pairs the two views with each other, then marks differences in two passes and shows their total.
 * MarkDifferences runs once from each side, and the yellow back colour it sets doubles as the
 * record of what is already counted. The second pass therefore adds only items found solely in the
 * second tree. Example: the first tree has IDs 1 ("x") and 2, the second has 1 ("x2") and 3; the
 * first pass counts IDs 1 and 2 and the second adds 3, so the label shows 3.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SOLRETOR.Business.StateLayers;
using SOLRETOR.Data;
using SOLRETOR.Presentation.SynoLin.Controls;
using SOLRETOR.Presentation.SynoLin.Forms;
using SOLRETOR.Presentation.SynoLin.Helpers;
using static SOLRETOR.Data.RSTranslatorControllerStateDO;

namespace SOLRETOR.Presentation.SynoLin.Dialogs
{
    /// <summary>
    /// Shows the mapping trees of two mapping rules of one model type side by side, scrolling
    /// together, with the items whose mapping differs marked.
    /// </summary>
    public class CompareForm : Form
    {
        /// <summary>
        /// Also read back by MarkDifferences to skip nodes already counted, so changing a node's
        /// colour elsewhere changes the count.
        /// </summary>
        private static readonly Color DifferenceBackColor = Color.LightYellow;

        private TableLayoutPanel tableLayoutPanel;
        private Label firstRuleLabel;
        private Label secondRuleLabel;
        private EnrichedTreeView firstTreeView;
        private EnrichedTreeView secondTreeView;
        private Label differencesLabel;
        private Button closeButton;

        public CompareForm(SynoLinMDIChildForm childForm, int firstPositionID, int secondPositionID)
        {
            InitializeComponent();

            // Both rules are read from the same layer, the child form's active one.
            StateLayer stateLayer = childForm.LayerManager.ActiveLayer;
            this.firstTreeView.ImageList = childForm.GetIconsList();
            this.secondTreeView.ImageList = childForm.GetIconsList();
            // The pairing is set on both views so that each one points at the other.
            this.firstTreeView.PairedTreeView = this.secondTreeView;
            this.secondTreeView.PairedTreeView = this.firstTreeView;

            this.firstRuleLabel.Text = GetRuleTitle(stateLayer, firstPositionID);
            this.secondRuleLabel.Text = GetRuleTitle(stateLayer, secondPositionID);
            this.Text = string.Format("Compare Mapping Rules: {0} - {1}", this.firstRuleLabel.Text, this.secondRuleLabel.Text);

            MappingTreeViewHelper.BuildTreeViewForPositionID(stateLayer, firstPositionID, this.firstTreeView);
            MappingTreeViewHelper.BuildTreeViewForPositionID(stateLayer, secondPositionID, this.secondTreeView);

            // The trees must be built before this line, and the passes rely on running in
            // sequence, since the second skips what the first coloured.
            int differences = MarkDifferences(this.firstTreeView, this.secondTreeView) + MarkDifferences(this.secondTreeView, this.firstTreeView);
            this.differencesLabel.Text = string.Format("Items mapped differently: {0}", differences);

            // Expanding happens after marking, so every marked node is visible.
            this.firstTreeView.ExpandAll();
            this.secondTreeView.ExpandAll();
        }

        /// <summary>
        /// Gives "Description(model name)", for example a rule "Equities" of model "Stock" becomes
        /// "Equities(Stock)".
        /// </summary>
        private static string GetRuleTitle(StateLayer stateLayer, int positionID)
        {
            WorkingPositionsRow position = stateLayer.GetPositionByID(positionID);
            string modelName = stateLayer.GetRMLSchemaConfiguration().GetPositionName(PostionTypeProxy.Instance.GetPostionTypeByID(position.TypeID));
            return string.Format("{0}({1})", position.Description, modelName);
        }

        /// <summary>
        /// Marks the nodes of the tree whose item is missing from the other tree or shows another
        /// mapping there (items are matched by their tree item ID); returns how many it marked
        /// that the other tree has not marked yet.
        /// </summary>
        private static int MarkDifferences(TreeView treeView, TreeView otherTreeView)
        {
            // Only nodes tagged with a mapping item take part; when the other tree holds an ID
            // more than once, only its first node is compared.
            Dictionary<int, TreeNode> otherNodes = otherTreeView.GetAllNodes()
                .Where(node => node.Tag is MappingTreeItemsRow)
                .GroupBy(node => ((MappingTreeItemsRow)node.Tag).ID)
                .ToDictionary(group => group.Key, group => group.First());

            int marked = 0;
            foreach (TreeNode node in treeView.GetAllNodes().Where(node => node.Tag is MappingTreeItemsRow))
            {
                TreeNode otherNode;
                // A match needs the same ID and the same node text; when the lookup fails,
                // otherNode is null.
                if (otherNodes.TryGetValue(((MappingTreeItemsRow)node.Tag).ID, out otherNode) && otherNode.Text == node.Text)
                    continue;

                // A node already coloured by the earlier pass is neither recoloured nor counted
                // again.
                if (node.BackColor == DifferenceBackColor)
                    continue;

                node.BackColor = DifferenceBackColor;
                // Colouring the partner too keeps a changed item marked on both sides while it is
                // counted once.
                if (otherNode != null)
                    otherNode.BackColor = DifferenceBackColor;
                marked++;
            }

            return marked;
        }

        /// <summary>
        /// Three rows: a 24-pixel title row, the trees filling the rest, and a 35-pixel row for the
        /// count and the Close button, which Esc also presses.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel = new TableLayoutPanel();
            this.firstRuleLabel = new Label();
            this.secondRuleLabel = new Label();
            this.firstTreeView = new EnrichedTreeView();
            this.secondTreeView = new EnrichedTreeView();
            this.differencesLabel = new Label();
            this.closeButton = new Button();
            this.tableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.ColumnCount = 2;
            this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.tableLayoutPanel.Controls.Add(this.firstRuleLabel, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.secondRuleLabel, 1, 0);
            this.tableLayoutPanel.Controls.Add(this.firstTreeView, 0, 1);
            this.tableLayoutPanel.Controls.Add(this.secondTreeView, 1, 1);
            this.tableLayoutPanel.Controls.Add(this.differencesLabel, 0, 2);
            this.tableLayoutPanel.Controls.Add(this.closeButton, 1, 2);
            this.tableLayoutPanel.Dock = DockStyle.Fill;
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 3;
            this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
            this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 35F));
            // 
            // firstRuleLabel
            // 
            this.firstRuleLabel.Dock = DockStyle.Fill;
            this.firstRuleLabel.Name = "firstRuleLabel";
            this.firstRuleLabel.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // secondRuleLabel
            // 
            this.secondRuleLabel.Dock = DockStyle.Fill;
            this.secondRuleLabel.Name = "secondRuleLabel";
            this.secondRuleLabel.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // firstTreeView
            // 
            this.firstTreeView.Dock = DockStyle.Fill;
            this.firstTreeView.HideSelection = false;
            this.firstTreeView.Name = "firstTreeView";
            // 
            // secondTreeView
            // 
            this.secondTreeView.Dock = DockStyle.Fill;
            this.secondTreeView.HideSelection = false;
            this.secondTreeView.Name = "secondTreeView";
            // 
            // differencesLabel
            // 
            this.differencesLabel.Dock = DockStyle.Fill;
            this.differencesLabel.Name = "differencesLabel";
            this.differencesLabel.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // closeButton
            // 
            this.closeButton.Anchor = AnchorStyles.Right;
            this.closeButton.DialogResult = DialogResult.Cancel;
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new Size(75, 23);
            this.closeButton.Text = "Close";
            this.closeButton.UseVisualStyleBackColor = true;
            // 
            // CompareForm
            // 
            this.CancelButton = this.closeButton;
            this.ClientSize = new Size(900, 600);
            this.Controls.Add(this.tableLayoutPanel);
            this.MinimizeBox = false;
            this.Name = "CompareForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.tableLayoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
