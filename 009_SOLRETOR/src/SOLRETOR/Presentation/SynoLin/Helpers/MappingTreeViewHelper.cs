/*
 * Builds a WinForms TreeView that mirrors the mapping tree rows of one position, and later finds,
 * searches or selects nodes in it. BuildTreeViewForPositionID clears the view, finds the single
 * parentless row and recurses down through ParentID links, creating each node through
 * CreateTreeViewNode and UpdateTreeNode, which set its text, tag, colour, icon and tooltip. A
 * node's text joins the item's display name with a value chosen by mapping type, plus any
 * post-process rule text. Each node's Tag holds its MappingTreeItemsRow, and the find, search and
 * select methods use that tag to match nodes back to rows. A separate UpdateTreeNode overload
 * formats the name, key and value nodes of a global custom bucket.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using SOLRETOR.Business;
using SOLRETOR.Business.StateLayers;
using SOLRETOR.Business.Helpers;
using SOLRETOR.Data;
using SOLRETOR.Data.Enums;

namespace SOLRETOR.Presentation.SynoLin.Helpers
{
    public class MappingTreeViewHelper
    {
        /// <summary>
        /// Node text pattern when a value exists: display name "Amount" with value "X" becomes
        /// "Amount-&gt;X"; with no value only the display name is shown.
        /// </summary>
        private const string MAPPING_REPRESENTATION = "{0}->{1}";
        private const string EMPTYFIELD = "<Empty Field>";
        /// <summary>
        /// Result slot shared by FindTreeNodeByMappingTreeItemID and its recursive helper; it is
        /// reset to null before each lookup, and once it is set, further recursion stops.
        /// </summary>
        private static TreeNode treeNodeForMappingItem;

        /// <summary>
        /// The view is always cleared first, so a position with no rows leaves it empty. Dataset
        /// columns, calculated fields and lookup rules are fetched once here and passed down, so
        /// the recursion does not fetch them again for each node.
        /// </summary>
        public static void BuildTreeViewForPositionID(StateLayer stateLayer, int positionID, TreeView treeView)
        {
            treeView.Nodes.Clear();

            List<RSTranslatorControllerStateDO.MappingTreeItemsRow> mappingTreeRowsForPosition = stateLayer.GetMappingTreeItemsByPositionID(positionID);
            if (mappingTreeRowsForPosition.Count() == 0)
            {
                return;
            }

            RSTranslatorControllerStateDO.MappingTreeItemsRow rootMappingTreeItem = FindRootMappingItem(positionID, mappingTreeRowsForPosition);
            
            if (rootMappingTreeItem == null)
            {
                throw new Exception(string.Format("No Root Item exists in the tree for Position ID {0}!", positionID));
            }

            //Make the call to the recursive function passing it the root item of the tree
            BuildTreeViewRecursive(rootMappingTreeItem, null, treeView, mappingTreeRowsForPosition, stateLayer.GetInputDatasetColumns(),
                stateLayer.GetCalculatedFields(), stateLayer.GetLookUpRuleRows(), stateLayer);
        }
        
        /// <summary>
        /// The root is the row whose ParentID is null, and exactly one must exist: zero roots or
        /// more than one throws. The Where query is lazy, so each Count() and First() runs the
        /// filter again over the list.
        /// </summary>
        private static RSTranslatorControllerStateDO.MappingTreeItemsRow FindRootMappingItem(int positionID, List<RSTranslatorControllerStateDO.MappingTreeItemsRow> mappingTreeRowsForPosition)
        {
            var rootMappingTreeItems = mappingTreeRowsForPosition.Where(mappingTreeItem => mappingTreeItem.IsParentIDNull());

            if (rootMappingTreeItems.Count() == 0)
            {
                throw new Exception(string.Format("No Root Items found in Mapping Tree for Position ID {0}!", positionID));
            }

            if (rootMappingTreeItems.Count() > 1)
            {
                throw new Exception(string.Format("More than one Root Item found in Mapping Tree for Position ID {0}!", positionID));
            }
                    
            return rootMappingTreeItems.First();
        }

        /// <summary>
        /// Creates a fresh node and fills it through UpdateTreeNode, so new nodes and refreshed
        /// nodes are formatted the same way.
        /// </summary>
        private static TreeNode CreateTreeViewNode(RSTranslatorControllerStateDO.MappingTreeItemsRow mappingTreeItem, StateLayer stateLayer, List<RSTranslatorControllerStateDO.InputDatasetColumnsRow> dataSetColumns,
                                        List<RSTranslatorControllerStateDO.CalculatedFieldsRow> calculatedFields, List<RSTranslatorControllerStateDO.LookUpRulesRow> lookUpRules, List<RSTranslatorControllerStateDO.MappingTreeItemsRow> mappingTreeRowsForPosition)
        {
            TreeNode newTreeNode = new TreeNode();

            UpdateTreeNode(newTreeNode, mappingTreeItem, dataSetColumns, calculatedFields, lookUpRules, stateLayer, mappingTreeRowsForPosition);
            return newTreeNode;
        }

        /// <summary>
        /// Public so an existing node can be refreshed after its row changes. A null node or row is
        /// a silent no-op. The Tag is set to the row here, which the find, search and select
        /// methods depend on.
        /// </summary>
        public static void UpdateTreeNode(TreeNode treeNode, RSTranslatorControllerStateDO.MappingTreeItemsRow mappingTreeItem, List<RSTranslatorControllerStateDO.InputDatasetColumnsRow> dataSetColumns,
                                        List<RSTranslatorControllerStateDO.CalculatedFieldsRow> calculatedFields, List<RSTranslatorControllerStateDO.LookUpRulesRow> lookUpRules, 
                                        StateLayer stateLayer, List<RSTranslatorControllerStateDO.MappingTreeItemsRow> mappingTreeRowsForPosition)
        {
            if (treeNode == null || mappingTreeItem == null)
                return;

            UpdateTreeNodeText(treeNode, mappingTreeItem, stateLayer, dataSetColumns, calculatedFields, lookUpRules);
            treeNode.Tag = mappingTreeItem;
            treeNode.ForeColor = MappingVisualizationHelper.GetTreeNodeColor(mappingTreeItem);
            treeNode.SelectedImageIndex = MappingVisualizationHelper.GetTreeIconIndex(mappingTreeItem, stateLayer, mappingTreeRowsForPosition);
            // The normal icon is set to the selected icon, so the icon does not change when the
            // node is selected.
            treeNode.ImageIndex = treeNode.SelectedImageIndex;

            //Set tool tip text with description of node
            RSTranslatorControllerStateDO.WorkingPositionsRow positionRow = stateLayer.GetPositionByID(mappingTreeItem.WorkingPositionID);
            // The tooltip description is looked up by the position's type ID and the item's
            // TreeItemName, not its display name, then passed to SplitLineToMultiline with a width
            // of 100.
            string nodeDescriptionForPosition = stateLayer.GetNodeDescriptionByTypeIDAndNodeName(positionRow.TypeID, mappingTreeItem.TreeItemName);
            treeNode.ToolTipText = StringHelper.SplitLineToMultiline(nodeDescriptionForPosition, 100);
        }

        /// <summary>
        /// The name node gets the bucket name and a colour requested with a null row, so its colour
        /// does not depend on the bucket. The key and value nodes get text from the state layer's
        /// descriptor, and colours and icons based on the bucket and node type.
        /// </summary>
        public static void UpdateTreeNode(TreeNode nameNode, TreeNode keyNode, TreeNode valueNode, RSTranslatorControllerStateDO.GlobalCustomBucketsRow globalCustomBucket, List<RSTranslatorControllerStateDO.InputDatasetColumnsRow> dataSetColumns,
                                        List<RSTranslatorControllerStateDO.CalculatedFieldsRow> calculatedFields, List<RSTranslatorControllerStateDO.LookUpRulesRow> lookUpRules, StateLayer stateLayer)
        {
            if (nameNode == null || keyNode == null || valueNode == null || globalCustomBucket == null)
                return;

            // Must be set before UpdateTreeNodeText runs, because that method reads nameNode.Text
            // back and appends post-process rule text to it.
            nameNode.Text = globalCustomBucket.CustomBucketName;

            // These two prefixes go to GetDescriptorForDock, which produces the key and value
            // texts.
            UpdateTreeNodeText(nameNode, keyNode, valueNode, stateLayer, "customDimensionName", "customBucketValue", globalCustomBucket, dataSetColumns,
                calculatedFields, lookUpRules);

            nameNode.ForeColor = MappingVisualizationHelper.GetTreeNodeColor((RSTranslatorControllerStateDO.GlobalCustomBucketsRow)null, true);
            
            keyNode.ForeColor = MappingVisualizationHelper.GetTreeNodeColor(globalCustomBucket, true);
            valueNode.ForeColor = MappingVisualizationHelper.GetTreeNodeColor(globalCustomBucket, false);

            keyNode.SelectedImageIndex = MappingVisualizationHelper.GetTreeIconIndex(globalCustomBucket, CustomBucketNodeType.CustomBucketDimension);
            keyNode.ImageIndex = keyNode.SelectedImageIndex;

            valueNode.SelectedImageIndex = MappingVisualizationHelper.GetTreeIconIndex(globalCustomBucket, CustomBucketNodeType.CustomBucketValue);
            valueNode.ImageIndex = valueNode.SelectedImageIndex;
        }


        /// <summary>
        /// Chooses the value text by mapping type. For calculated fields, lookup rules and input
        /// columns, the row is looked up by ID in the passed lists; a null ID or a missing row
        /// leaves the value null. Example: a calculated field with ColumnName "Total" and
        /// Expression "A+B" gives "(Total) A+B ", with a trailing space.
        /// </summary>
        private static void UpdateTreeNodeText(TreeNode treeNode, RSTranslatorControllerStateDO.MappingTreeItemsRow mappingTreeItem, StateLayer stateLayer, List<RSTranslatorControllerStateDO.InputDatasetColumnsRow> dataSetColumns,
                                                        List<RSTranslatorControllerStateDO.CalculatedFieldsRow> calculatedFields, List<RSTranslatorControllerStateDO.LookUpRulesRow> lookUpRules)
        {
            PositionDataTreeItemMappingType positionDataTreeItemMappingType = (PositionDataTreeItemMappingType)mappingTreeItem.TreeItemMappingType;
            String valueText = null;

            switch (positionDataTreeItemMappingType)
            {
                case PositionDataTreeItemMappingType.CalculatedField:
                    if (!mappingTreeItem.IsCalculatedFieldIDNull())
                    {
                        RSTranslatorControllerStateDO.CalculatedFieldsRow calculatedFieldRow = calculatedFields.Where(item => item.ID == mappingTreeItem.CalculatedFieldID).FirstOrDefault();
                        if (calculatedFieldRow != null)
                            valueText = String.Format("({0}) {1} ", calculatedFieldRow.ColumnName, calculatedFieldRow.Expression);
                    }
                    break;

                case PositionDataTreeItemMappingType.LookUpRule:
                    if (!mappingTreeItem.IsLookUpRuleIDNull())
                    {
                        RSTranslatorControllerStateDO.LookUpRulesRow lookUpRulesRow = lookUpRules.Where(item => item.ID == mappingTreeItem.LookUpRuleID).FirstOrDefault();
                        // Shows the lookup value, then the column to add in parentheses, each
                        // passed through EmbraceColumnName.
                        if (lookUpRulesRow != null)
                            valueText = String.Format("{0} ({1})", StringHelper.EmbraceColumnName(lookUpRulesRow.LookUpValue), StringHelper.EmbraceColumnName(lookUpRulesRow.ColumnNameToAdd));
                    }
                    break;

                case PositionDataTreeItemMappingType.InputDatasetColumn:
                    if (!mappingTreeItem.IsInputDatasetColumnIDNull())
                    {
                        RSTranslatorControllerStateDO.InputDatasetColumnsRow inputDataSetColumn = dataSetColumns.Where(item => item.ID == mappingTreeItem.InputDatasetColumnID).FirstOrDefault();
                        if (inputDataSetColumn != null)
                            valueText = StringHelper.EmbraceColumnName(inputDataSetColumn.ColumnName);
                    }
                    break;

                case PositionDataTreeItemMappingType.Empty:
                    // Only an Empty mapping on an item that is neither unary nor restricted is shown as
                    // "<Empty Field>"; otherwise it gets no value text.
                    if (!mappingTreeItem.IsUnary && !mappingTreeItem.IsRestricted)
                    {
                        valueText = EMPTYFIELD;
                    }

                    break;

                // Any other mapping type shows the row's stored TreeItemValue as it is, or no
                // value if that is null.
                default:
                    if (!mappingTreeItem.IsTreeItemValueNull())
                        valueText = mappingTreeItem.TreeItemValue;

                    break;
            }

            // Post-process text is appended after the value is chosen, so a null value can become
            // non-null here, and then the "->" form is used.
            valueText = AddPostProcessRuleExtensionIfNeeded(mappingTreeItem, valueText, stateLayer);

            if (valueText != null)
            {
                treeNode.Text = string.Format(MAPPING_REPRESENTATION, mappingTreeItem.TreeItemDisplayName, valueText);
            }
            else
            {
                treeNode.Text = mappingTreeItem.TreeItemDisplayName;
            }
        }

        /// <summary>
        /// Returns the value unchanged when the item has no rule ID or the rule is not found.
        /// Otherwise a null value becomes an empty string, and the rule's text presentation is
        /// appended; that text is built from the item's XSLT path under the currently active
        /// position ID.
        /// </summary>
        private static string AddPostProcessRuleExtensionIfNeeded(RSTranslatorControllerStateDO.MappingTreeItemsRow mappingTreeItem, string existingValue, StateLayer stateLayer)
        {
            if (mappingTreeItem.IsPostProcessRuleIDNull())
            {
                return existingValue;
            }

            PostProcessRule postProcessRule = stateLayer.GetPostProcessRuleByID(mappingTreeItem.PostProcessRuleID);

            if (postProcessRule == null)
            {
                return existingValue;
            }

            if (existingValue == null)
            {
                existingValue = string.Empty;
            }

            string xpath = stateLayer.GetXSLTPathToMappingTreeItemRow(stateLayer.GetActivePositionID(), mappingTreeItem);
            string ppTextPresentation = stateLayer.PostProcessRulesManager.GetPostProcessTextPresentation(postProcessRule, xpath);
            existingValue += ppTextPresentation;

            return existingValue;
        }

        /// <summary>
        /// The key and value texts come from the descriptor. The name node is done last and extends
        /// its own current text, so running this twice on the same name node would append the rule
        /// text twice.
        /// </summary>
        private static void UpdateTreeNodeText(TreeNode nameNode, TreeNode keyNode, TreeNode valueNode, StateLayer stateLayer, string keyNodePrefix, string valueNodePrefix, RSTranslatorControllerStateDO.GlobalCustomBucketsRow customBucketRow, 
                                               List<RSTranslatorControllerStateDO.InputDatasetColumnsRow> dataSetColumns, List<RSTranslatorControllerStateDO.CalculatedFieldsRow> calculatedFields, List<RSTranslatorControllerStateDO.LookUpRulesRow> lookUpRules)
        {
            CustomBucketNodeDescripor descriptor = stateLayer.GetDescriptorForDock(keyNodePrefix, valueNodePrefix, true, customBucketRow, dataSetColumns, calculatedFields, lookUpRules);
            keyNode.Text = AddPostProcessRuleExtensionIfNeeded(customBucketRow, descriptor.KeyNode, stateLayer, CustomBucketNodeType.CustomBucketDimension);
            valueNode.Text = AddPostProcessRuleExtensionIfNeeded(customBucketRow, descriptor.ValueNode, stateLayer, CustomBucketNodeType.CustomBucketValue);
            nameNode.Text = AddPostProcessRuleExtensionIfNeeded(customBucketRow, nameNode.Text, stateLayer, CustomBucketNodeType.CustomBucketName);
        }

        /// <summary>
        /// The rule is looked up by bucket and node type, and the XSLT path depends only on the
        /// node type. If there is no rule, the text is returned unchanged; otherwise the rule's
        /// presentation is appended.
        /// </summary>
        private static string AddPostProcessRuleExtensionIfNeeded(RSTranslatorControllerStateDO.GlobalCustomBucketsRow customBucketRow, string existingValue, StateLayer stateLayer, CustomBucketNodeType nodeType)
        {
            PostProcessRule postProcessRule = stateLayer.PostProcessRulesManager.GetCustomBucketPostProcessRule(customBucketRow, nodeType);
            if (postProcessRule == null)
            {
                return existingValue;
            }

            string xsltPath = stateLayer.PostProcessRulesManager.GetCustomBucketXSLTPath(nodeType);
            string ppTextPresentation = stateLayer.PostProcessRulesManager.GetPostProcessTextPresentationForCustomBuckets(postProcessRule, xsltPath);
            existingValue += ppTextPresentation;

            return existingValue;
        }

        /// <summary>
        /// The parentMappingTreeItem parameter is the item rendered at this level. Its node goes at
        /// the top level when parentNode is null, or else under parentNode. Children are rows whose
        /// ParentID equals this item's ID, added in list order. A child is added only when
        /// IsVisible is non-null and true, and a hidden child's whole subtree is skipped.
        /// </summary>
        protected static void BuildTreeViewRecursive(RSTranslatorControllerStateDO.MappingTreeItemsRow parentMappingTreeItem, TreeNode parentNode, 
                                                    TreeView treeView, List<RSTranslatorControllerStateDO.MappingTreeItemsRow> mappingTreeRowsForPosition,
                                                    List<RSTranslatorControllerStateDO.InputDatasetColumnsRow> dataSetColumns, List<RSTranslatorControllerStateDO.CalculatedFieldsRow> calculatedFields,
                                                    List<RSTranslatorControllerStateDO.LookUpRulesRow> lookUpRules, StateLayer stateLayer)
        {
            TreeNode treeNode = CreateTreeViewNode(parentMappingTreeItem, stateLayer, dataSetColumns, calculatedFields, lookUpRules, mappingTreeRowsForPosition);
            if (parentNode == null)
                treeView.Nodes.Add(treeNode);
            else
                parentNode.Nodes.Add(treeNode);

            var childItems = mappingTreeRowsForPosition.Where(mappingTreeRow => !mappingTreeRow.IsParentIDNull() && mappingTreeRow.ParentID == parentMappingTreeItem.ID);
            if (childItems.Count() == 0)
            {
                return;
            }
            else
            {
                foreach (RSTranslatorControllerStateDO.MappingTreeItemsRow childMappingTreeItem in childItems)
                {
                    if (!childMappingTreeItem.IsIsVisibleNull() && childMappingTreeItem.IsVisible)
                    {
                        BuildTreeViewRecursive(childMappingTreeItem, treeNode, treeView, mappingTreeRowsForPosition, dataSetColumns, calculatedFields, lookUpRules, stateLayer);
                    }
                }
            }
        }

        /// <summary>
        /// Depth-first search that starts from the first top-level node only. Returns null for an
        /// empty view or when no node's tag has the given ID.
        /// </summary>
        public static TreeNode FindTreeNodeByMappingTreeItemID(TreeView treeView, int mappingTreeItemID)
        {
            if (treeView.Nodes.Count == 0)
                return null;

            treeNodeForMappingItem = null;
            FindTreeNodeByMappingTreeItemIDRecursive(treeView.Nodes[0], mappingTreeItemID);

            return treeNodeForMappingItem;
        }

        private static void FindTreeNodeByMappingTreeItemIDRecursive(TreeNode parentNode, int mappingTreeItemID)
        {
            if (treeNodeForMappingItem != null)
                return;

            // A node whose Tag is not a mapping row cannot match, but its children are still
            // searched. Since later calls return early, the first match in pre-order wins.
            if (parentNode.Tag is RSTranslatorControllerStateDO.MappingTreeItemsRow && (parentNode.Tag as RSTranslatorControllerStateDO.MappingTreeItemsRow).ID == mappingTreeItemID)
            {
                treeNodeForMappingItem = parentNode;
                return;
            }

            foreach (TreeNode childNode in parentNode.Nodes)
            {
                FindTreeNodeByMappingTreeItemIDRecursive(childNode, mappingTreeItemID);
            }
        }

        /// <summary>
        /// Matches node text that contains the search text, ignoring case. The node text includes
        /// the value and any post-process text, not just the display name. Rows are collected in
        /// pre-order from the first top-level node. Returns null for an empty view but an empty
        /// list when nothing matches.
        /// </summary>
        public static List<RSTranslatorControllerStateDO.MappingTreeItemsRow> SearchForMappingTreeItems(TreeView treeView, string textToSearch)
        {
            if (treeView.Nodes == null || treeView.Nodes.Count == 0)
                return null;

            List<RSTranslatorControllerStateDO.MappingTreeItemsRow> list = new List<RSTranslatorControllerStateDO.MappingTreeItemsRow>();
            SearchForMappingTreeItemsRecursive(treeView.Nodes[0], textToSearch, list);

            return list;
        }

        public static void SearchForMappingTreeItemsRecursive(TreeNode parentNode, string textToSearch, List<RSTranslatorControllerStateDO.MappingTreeItemsRow> resultList)
        {
            if (parentNode == null)
                return;

            // The node text must be non-empty and the Tag must be a mapping row, so nodes without
            // a row never appear in the results.
            if (!String.IsNullOrEmpty(parentNode.Text) && (parentNode.Text.ToLower().Contains(textToSearch.ToLower())) && parentNode.Tag is RSTranslatorControllerStateDO.MappingTreeItemsRow)
            {
                resultList.Add(parentNode.Tag as RSTranslatorControllerStateDO.MappingTreeItemsRow);
            }

            foreach(TreeNode childNode in parentNode.Nodes)
            {
                SearchForMappingTreeItemsRecursive(childNode, textToSearch, resultList);
            }
        }

        /// <summary>
        /// Looks recursively for the MappingTreeItem.
        /// If the node exists it will be selected and the method will return true.
        /// If the tree DOESN'T contain the node false will be returned.
        /// </summary>
        /// <param name="treeView">The tree where to search for the node</param>
        /// <param name="mappingItem">The MappingTree Item for which it is searched for</param>
        /// <param name="currentNode">The current node being passed for recursive search (shall be null on the first call)</param>
        /// <returns>True if the MappingTreeItem exists in the tree and false if it doesn't.</returns>
        public static bool SelectTreeNodeByMappingItemRecursive(TreeView treeView, RSTranslatorControllerStateDO.MappingTreeItemsRow mappingItem, TreeNode currentNode)
        {
            if (currentNode != null && currentNode.Tag is RSTranslatorControllerStateDO.MappingTreeItemsRow)
            {
                if
                    ((currentNode.Tag as RSTranslatorControllerStateDO.MappingTreeItemsRow).Equals(mappingItem))
                {
                    treeView.SelectedNode = currentNode;
                    treeView.Select();
                    return true;
                }
            }

            // A null currentNode starts from every top-level node, unlike the find and search
            // methods, which start only from Nodes[0]. The loop stops at the first child branch
            // that reports a match.
            foreach (TreeNode nodeChild in (currentNode == null) ? treeView.Nodes : currentNode.Nodes)
            {
                if
                    (SelectTreeNodeByMappingItemRecursive(treeView, mappingItem, nodeChild))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
