/*
 * A fixed-size form that edits one node's rule. The constructor fills a drop-down of condition
 * nodes and selects the rule's condition node, or the working node if there is none. The
 * PostProcessRule getter builds a new rule from the current fields each time it is read. Remove
 * sets a flag that makes the getter return null, while OK and Cancel close through their own
 * DialogResult.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SOLRETOR.Business;
using SOLRETOR.Business.StateLayers;
using static SOLRETOR.Data.RSTranslatorControllerStateDO;

namespace SOLRETOR.Presentation.SynoLin.Dialogs
{
    /// <summary>
    /// Edit the ReduceIfEmpty post-process rule of a node: the node is removed from the output when
    /// the condition node (the node itself or one below it) has the condition value, empty by
    /// default. Remove closes with OK and no rule, which deletes the node's rule.
    /// </summary>
    public class ReduceIfEmptyPostProcessRuleDialog : Form
    {
        private Label workingNodeLabel;
        private TextBox workingNodeTextBox;
        private Label conditionNodeLabel;
        private ComboBox conditionNodeComboBox;
        private Label conditionValueLabel;
        private TextBox conditionValueTextBox;
        private Button removeButton;
        private Button okButton;
        private Button cancelButton;

        private string xsltPath;
        private bool ruleRemoved;

        public ReduceIfEmptyPostProcessRuleDialog(StateLayer stateLayer, ReduceIfEmptyPostProcessRule postProcessRule, string xsltPath)
        {
            InitializeComponent();

            this.xsltPath = xsltPath;
            this.workingNodeTextBox.Text = xsltPath;

            // The working node and, where it is a node of the active mapping rule's tree, the nodes
            // below it.
            List<MappingTreeItemsRow> treeItems = stateLayer.GetMappingTreeItems();
            // The working node comes first, then its child paths, deduplicated and sorted. For
            // 'a/b', the paths 'a/b/d' and 'a/b/c' become 'a/b', 'a/b/c', 'a/b/d', and 'a/bc' is
            // left out because of the trailing '/'.
            List<string> conditionNodes = new List<string> { xsltPath };
            conditionNodes.AddRange(treeItems
                .Select(item => stateLayer.GetXSLTPathToMappingTreeItemRow(treeItems, item))
                .Where(path => path.StartsWith(xsltPath + "/"))
                .Distinct()
                .OrderBy(path => path));

            // A stored condition node not found in the tree is appended, so the drop-down list can
            // still select it.
            if (postProcessRule != null && !string.IsNullOrEmpty(postProcessRule.ConditionNode) && !conditionNodes.Contains(postProcessRule.ConditionNode))
            {
                conditionNodes.Add(postProcessRule.ConditionNode);
            }
            this.conditionNodeComboBox.Items.AddRange(conditionNodes.ToArray());
            this.conditionNodeComboBox.SelectedItem = postProcessRule != null && !string.IsNullOrEmpty(postProcessRule.ConditionNode) ? postProcessRule.ConditionNode : xsltPath;
            this.conditionValueTextBox.Text = postProcessRule != null ? postProcessRule.ConditionValue : string.Empty;
        }

        /// <summary>
        /// The rule as set, or null after Remove.
        /// </summary>
        public ReduceIfEmptyPostProcessRule PostProcessRule
        {
            get
            {
                if (this.ruleRemoved)
                    return null;

                // The working node always comes from the constructor, because its text box is
                // read-only.
                return new ReduceIfEmptyPostProcessRule(this.xsltPath, (string)this.conditionNodeComboBox.SelectedItem, this.conditionValueTextBox.Text);
            }
        }

        private void removeButton_Click(object sender, EventArgs e)
        {
            // Closing with OK rather than Cancel tells the caller to apply the change, which
            // PostProcessRule then reports as null.
            this.ruleRemoved = true;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void InitializeComponent()
        {
            this.workingNodeLabel = new Label();
            this.workingNodeTextBox = new TextBox();
            this.conditionNodeLabel = new Label();
            this.conditionNodeComboBox = new ComboBox();
            this.conditionValueLabel = new Label();
            this.conditionValueTextBox = new TextBox();
            this.removeButton = new Button();
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.SuspendLayout();
            // 
            // workingNodeLabel
            // 
            this.workingNodeLabel.Location = new Point(12, 15);
            this.workingNodeLabel.Name = "workingNodeLabel";
            this.workingNodeLabel.Size = new Size(110, 20);
            this.workingNodeLabel.Text = "Remove node:";
            // 
            // workingNodeTextBox
            // 
            this.workingNodeTextBox.Location = new Point(128, 12);
            this.workingNodeTextBox.Name = "workingNodeTextBox";
            this.workingNodeTextBox.ReadOnly = true;
            this.workingNodeTextBox.Size = new Size(400, 20);
            // 
            // conditionNodeLabel
            // 
            this.conditionNodeLabel.Location = new Point(12, 45);
            this.conditionNodeLabel.Name = "conditionNodeLabel";
            this.conditionNodeLabel.Size = new Size(110, 20);
            this.conditionNodeLabel.Text = "if node:";
            // 
            // conditionNodeComboBox
            // 
            this.conditionNodeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.conditionNodeComboBox.Location = new Point(128, 42);
            this.conditionNodeComboBox.Name = "conditionNodeComboBox";
            this.conditionNodeComboBox.Size = new Size(400, 21);
            // 
            // conditionValueLabel
            // 
            this.conditionValueLabel.Location = new Point(12, 75);
            this.conditionValueLabel.Name = "conditionValueLabel";
            this.conditionValueLabel.Size = new Size(110, 20);
            this.conditionValueLabel.Text = "has value (empty):";
            // 
            // conditionValueTextBox
            // 
            this.conditionValueTextBox.Location = new Point(128, 72);
            this.conditionValueTextBox.Name = "conditionValueTextBox";
            this.conditionValueTextBox.Size = new Size(400, 20);
            // 
            // removeButton
            // 
            this.removeButton.Location = new Point(12, 108);
            this.removeButton.Name = "removeButton";
            this.removeButton.Size = new Size(75, 23);
            this.removeButton.Text = "Remove";
            this.removeButton.UseVisualStyleBackColor = true;
            this.removeButton.Click += new EventHandler(this.removeButton_Click);
            // 
            // okButton
            // 
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Location = new Point(372, 108);
            this.okButton.Name = "okButton";
            this.okButton.Size = new Size(75, 23);
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new Point(453, 108);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(75, 23);
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // ReduceIfEmptyPostProcessRuleDialog
            // 
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new Size(540, 143);
            this.Controls.Add(this.workingNodeLabel);
            this.Controls.Add(this.workingNodeTextBox);
            this.Controls.Add(this.conditionNodeLabel);
            this.Controls.Add(this.conditionNodeComboBox);
            this.Controls.Add(this.conditionValueLabel);
            this.Controls.Add(this.conditionValueTextBox);
            this.Controls.Add(this.removeButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ReduceIfEmptyPostProcessRuleDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Edit ReduceIfEmpty Post-process Rule";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
