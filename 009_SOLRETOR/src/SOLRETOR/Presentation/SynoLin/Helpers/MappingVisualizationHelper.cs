using SOLRETOR.Business.StateLayers;
using SOLRETOR.Data;
using SOLRETOR.Data.Enums;
using static SOLRETOR.Data.RSTranslatorControllerStateDO;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace SOLRETOR.Presentation.SynoLin.Helpers
{
    /// <summary>
    /// Used for some custom behavior based on selections made in the GUI
    /// </summary>
    public class MappingVisualizationHelper
    {
        /// <summary>The And constant</summary>
        private const string AND_RULE = "AND";
        /// <summary>The Or constant</summary>
        private const string OR_RULE = "OR";
        /// <summary>Color used for the tree nodes when they are not mapped and they are not mandatory.</summary>
        public static readonly Color DefaultTreeItemColor = SystemColors.ControlText;
        /// <summary>Color used for the tree nodes when they are not mapped and they are not mandatory.</summary>
        public static readonly Color NotObligatoryNotMappedTreeItemColor = SystemColors.ControlText;
        /// <summary>Color used for the tree nodes when they are mapped.</summary>
        public static readonly Color MappedTreeItemColor = Color.DarkGreen;
        /// <summary>Color used for the tree nodes when they are allowed to have multiple instances.</summary>
        public static readonly Color MultipleInstancesTreeItemColor = Color.DarkBlue;
        /// <summary>Color used for the tree nodes when they are not mapped and they are mandatory.</summary>
        public static readonly Color ObligatoryNotMappedTreeItemColor = Color.DarkRed;
        /// <summary>Color used for the tree nodes that represent nodes that are set as recommended</summary>
        public static readonly Color TalsaVelRecommended = Color.FromArgb(13187328);
        /// <summary>Color used for the items that are not used.</summary>
        public static readonly Color NotUsedInputDatasetColumnColor = SystemColors.ControlText;
        /// <summary>Color used for the items that are used.</summary>
        public static readonly Color UsedInputDatasetColumnColor = Color.DarkGreen;
        /// <summary>
        /// Custom visual for the node from the filter expressions property
        /// </summary>
        public static readonly Color ColorForItemsWithoutChildren = Color.DarkRed;
        /// <summary>
        /// Custom visual for the node from the filter expressions property
        /// </summary>
        public static readonly Color ColorForItemsWithChildren = SystemColors.ControlText;
        /// <summary>
        /// Determines the color of the tree node according to the mapping status of the node's ddo data
        /// </summary>
        /// <param name="mappingTreeItem">The mapping tree item.</param>
        /// <returns></returns>
        public static Color GetTreeNodeColor(MappingTreeItemsRow mappingTreeItem)
        {
            // the tree root item has no color
            if (mappingTreeItem.IsParentIDNull())
            {
                // Only the root has a null ParentID. It is checked first, so the root never shows
                // as mapped or mandatory.
                return DefaultTreeItemColor;
            }

            // The order of checks sets priority. A mapped node is green even if it is also
            // multiple-instance or obligatory, and multiple-instance wins over obligatory.
            if (IsMappingTreeItemMapped(mappingTreeItem))
            {
                return MappedTreeItemColor;
            }

            if (mappingTreeItem.IsMultipleInstances)
            {
                return MultipleInstancesTreeItemColor;
            }

            if (mappingTreeItem.IsObligatory)
            {
                return ObligatoryNotMappedTreeItemColor;
            }

            // The recommended colour applies only to nodes that are unmapped, single-instance and
            // not obligatory.
            if (mappingTreeItem.TalsaVelRecommended)
            {
                return TalsaVelRecommended;
            }
            else
            {
                return DefaultTreeItemColor;
            }
        }

        /// <summary>
        /// Determines the color of the tree node according to the mapping status of the node's ddo data
        /// </summary>
        /// <param name="treeItem">The position tree item.</param>
        /// <returns></returns>
        public static Color GetTreeNodeColor(RMLPositionTreeNode treeItem)
        {
            // This overload has no mapping data, so it never returns the mapped colour. Multiple
            // instances still take priority over obligatory.
            if (treeItem.ParentID == null) // the tree root item has no color
            {
                return DefaultTreeItemColor;
            }

            if (treeItem.IsMultipleInstances)
            {
                return MultipleInstancesTreeItemColor;
            }

            if (treeItem.IsObligatory)
            {
                return ObligatoryNotMappedTreeItemColor;
            }
            return DefaultTreeItemColor;
        }

        /// <summary>
        /// Determines the color of the tree node according to the mapping status of the node's ddo data
        /// </summary>
        /// <param name="customBucket">The custom bucket.</param>
        /// <param name="checkKeyNode">if set to <c>true</c> [check key node], if node is BucketName or Value</param>
        /// <returns></returns>
        public static Color GetTreeNodeColor(GlobalCustomBucketsRow customBucket, bool checkKeyNode)
        {
            // A null row gets the default colour instead of the mapped or mandatory one.
            if (customBucket == null)
            {
                return DefaultTreeItemColor;
            }

            // A bucket node that is not mapped always shows the mandatory colour. There is no
            // optional case here.
            if (IsMappingTreeItemMapped(customBucket, checkKeyNode))
            {
                return MappedTreeItemColor;
            }
            else
            {
                return ObligatoryNotMappedTreeItemColor;
            }
        }

        /// <summary>
        /// Determines whether the [is mapping tree item mapped] [the specified mapping tree item].
        /// </summary>
        /// <param name="mappingTreeItem">The mapping tree item.</param>
        /// <returns></returns>
        private static bool IsMappingTreeItemMapped(MappingTreeItemsRow mappingTreeItem)
        {
            // Any one of these checks makes the item mapped. A set ID counts even when
            // TreeItemMappingType names another kind.
            if (!mappingTreeItem.IsCalculatedFieldIDNull()) return true;
            if (!mappingTreeItem.IsLookUpRuleIDNull()) return true;
            if (!mappingTreeItem.IsInputDatasetColumnIDNull()) return true;
            // An Empty mapping counts as mapped only for items that are neither unary nor
            // restricted.
            if (mappingTreeItem.TreeItemMappingType == (int)PositionDataTreeItemMappingType.Empty) if (!mappingTreeItem.IsUnary && !mappingTreeItem.IsRestricted) return true;
            // A TreeItemValue that is not null but empty does not count as mapped.
            if (!mappingTreeItem.IsTreeItemValueNull()) if (!string.IsNullOrEmpty(mappingTreeItem.TreeItemValue)) return true;
            return false;
        }

        /// <summary>
        /// Determines whether the [is mapping tree item mapped] [the specified custom bucket].
        /// </summary>
        /// <param name="customBucket">The custom bucket.</param>
        /// <param name="checkKeyNode">if set to <c>true</c> [check key node].</param>
        /// <returns></returns>
        private static bool IsMappingTreeItemMapped(GlobalCustomBucketsRow customBucket, bool checkKeyNode)
        {
            // checkKeyNode selects the dimension-name columns; otherwise the bucket-value columns
            // are checked. Both branches apply the same rules to their own columns.
            if (checkKeyNode)
            {
                if (!customBucket.IsCustomDimensionColumnIDNull()) return true;
                // Unlike the tree-item overload, Empty alone counts as mapped here.
                // CalculatedField and LookUpRule count only when their ID is also set.
                if (customBucket.CustomDimensionMappingType == (int)PositionDataTreeItemMappingType.Empty) return true;
                if (customBucket.CustomDimensionMappingType == (int)PositionDataTreeItemMappingType.CalculatedField && !customBucket.IsCustomDimensionCalculatedFieldIDNull()) return true;
                if (customBucket.CustomDimensionMappingType == (int)PositionDataTreeItemMappingType.LookUpRule && !customBucket.IsCustomDimensionLookUpRuleIDNull()) return true;
                if (!customBucket.IsCustomDimensionValueNull()) if (!string.IsNullOrEmpty(customBucket.CustomDimensionValue)) return true;
                return false;
            }
            else
            {
                if (!customBucket.IsCustomBucketValueColumnIDNull()) return true;
                if (customBucket.CustomBucketValueMappingType == (int)PositionDataTreeItemMappingType.Empty) return true;
                if (customBucket.CustomBucketValueMappingType == (int)PositionDataTreeItemMappingType.CalculatedField && !customBucket.IsCustomBucketValueCalculatedFieldIDNull()) return true;
                if (customBucket.CustomBucketValueMappingType == (int)PositionDataTreeItemMappingType.LookUpRule && !customBucket.IsCustomBucketValueLookUpRuleIDNull()) return true;
                if (!customBucket.IsCustomBucketValueNull()) if (!string.IsNullOrEmpty(customBucket.CustomBucketValue)) return true;
                return false;
            }
        }

        /// <summary>
        /// Gets the index of the tree icon to use from a data set based on the settings for the data row
        /// </summary>
        /// <param name="mappingTreeItem">The mapping tree item.</param>
        /// <returns>
        /// The index of the tree icon to use
        /// </returns>
        public static int GetTreeIconIndex(MappingTreeItemsRow mappingTreeItem, StateLayer layer, List<MappingTreeItemsRow> mappingTreeRowsForPosition)
        {
            // if has child that is belong to parent
            if (!mappingTreeItem.IsIsBelongToParentNull() && mappingTreeItem.IsBelongToParent) return 13;

            // if restricted is true
            if (mappingTreeItem.IsUnary)
            {
                // Unary items in a unary group use the same icons as restricted items below: 9
                // when inactive, 8 when active. Outside a group they use 7 and 6. Because this
                // check runs first, unary takes priority over restricted.
                if (mappingTreeItem.IsInUnaryGroup)
                {
                    if (!mappingTreeItem.IsActive)
                    {
                        return 9;
                    }
                    else
                    {
                        return 8;
                    }
                }
                else
                {
                    if (!mappingTreeItem.IsActive)
                    {
                        return 7;
                    }
                    else
                    {
                        return 6;
                    }
                }
            }

            if (mappingTreeItem.IsRestricted)
            {
                if (!mappingTreeItem.IsActive)
                {
                    return 9;
                }
                else
                {
                    return 8;
                }
            }

            // the node is mapped or not
            if (layer.HasChildren(mappingTreeItem, mappingTreeRowsForPosition) && layer.HasChildrenIsRestricted(mappingTreeItem, mappingTreeRowsForPosition))
            {
                // Items for which both layer.HasChildren and HasChildrenIsRestricted hold get 19
                // or 18 before mapping is looked at, so their own mapping never changes the icon.
                if (mappingTreeItem.IsObligatory)
                {
                    return 19;
                }
                else
                {
                    return 18;
                }
            }
            // Mapping is tested before the type is read. An item can therefore be mapped through a
            // set ID while its type is some other value; an unmatched type falls to default and
            // gets the unmapped icon, 1 or 2.
            if (IsMappingTreeItemMapped(mappingTreeItem))
            {
                // Each obligatory icon pairs with an optional one: 10/3, 11/4, 12/5, 15/14 and
                // 17/16.
                switch ((PositionDataTreeItemMappingType)mappingTreeItem.TreeItemMappingType)
                {
                    case PositionDataTreeItemMappingType.InputDatasetColumn:
                        if (mappingTreeItem.IsObligatory)
                        {
                            return 10;
                        }
                        else
                        {
                            return 3;
                        }
                    case PositionDataTreeItemMappingType.Constant:
                        if (mappingTreeItem.IsObligatory)
                        {
                            return 11;
                        }
                        else
                        {
                            return 4;
                        }
                    case PositionDataTreeItemMappingType.Expression:
                        // filter mapped
                        if (mappingTreeItem.IsObligatory)
                        {
                            return 12;
                        }
                        else
                        {
                            return 5;
                        }
                    case PositionDataTreeItemMappingType.CalculatedField:
                        if (mappingTreeItem.IsObligatory)
                        {
                            return 15;
                        }
                        else
                        {
                            return 14;
                        }
                    case PositionDataTreeItemMappingType.LookUpRule:
                        if (mappingTreeItem.IsObligatory)
                        {
                            return 17;
                        }
                        else
                        {
                            return 16;
                        }
                    // Empty shares icons 11 and 4 with Constant.
                    case PositionDataTreeItemMappingType.Empty:
                        if (mappingTreeItem.IsObligatory)
                        {
                            return 11;
                        }
                        else
                        {
                            return 4;
                        }
                    default:
                        if (mappingTreeItem.IsObligatory)
                        {
                            return 1;
                        }
                        else
                        {
                            return 2;
                        }
                }
            }
            else
            {
                // no icon
                if (mappingTreeItem.IsObligatory)
                {
                    return 1;
                }
                else
                {
                    return 2;
                }
            }
        }

        /// <summary>
        /// Gets the index of the tree icon to use from a data set based on the settings for the data row
        /// </summary>
        /// <param name="customBucketRow">The custom bucket row.</param>
        /// <returns>
        /// The index of the tree icon to use
        /// </returns>
        public static int GetTreeIconIndex(GlobalCustomBucketsRow customBucketRow, CustomBucketNodeType nodeType)
        {
            // Only the dimension-name node reads the key columns. Every other node type is checked
            // against the bucket-value columns.
            bool checkKeyNode = nodeType == CustomBucketNodeType.CustomBucketDimension;
            // if node is not mapped, there is no icon to use
            if (!IsMappingTreeItemMapped(customBucketRow, checkKeyNode))
            {
                // Unmapped bucket nodes always return 1, with no obligatory or optional split.
                return 1;
            }

            // the node is mapped
            PositionDataTreeItemMappingType mappingType = PositionDataTreeItemMappingType.Constant;
            // Node types other than the two cases keep Constant, so a mapped node
            // of another type shows icon 4.
            switch (nodeType)
            {
                case CustomBucketNodeType.CustomBucketDimension:
                    mappingType = (PositionDataTreeItemMappingType)customBucketRow.CustomDimensionMappingType;
                    break;
                case CustomBucketNodeType.CustomBucketValue:
                    mappingType = (PositionDataTreeItemMappingType)customBucketRow.CustomBucketValueMappingType;
                    break;
            }
            switch (mappingType)
            {
                case PositionDataTreeItemMappingType.InputDatasetColumn:
                    return 3;
                case PositionDataTreeItemMappingType.Constant:
                    return 4;
                case PositionDataTreeItemMappingType.Expression:
                    // filter mapped
                    return 5;
                case PositionDataTreeItemMappingType.CalculatedField:
                    // calc field mapped
                    return 14;
                case PositionDataTreeItemMappingType.LookUpRule:
                    // rule mapped
                    return 16;
                // Empty has no case here and returns 1, the same icon as an unmapped node.
                default:
                    return 1;
            }
        }

        /// <summary>
        /// Gets the index of the tree node for the items from Filter Expressions When No IDML Mapping property
        /// </summary>
        /// <param name="treeItem">The position tree item from RML Viewer.</param>
        /// <returns></returns>
        public static int GetTreeIconIndex(RMLPositionTreeNode treeItem)
        {
            // Unary items use the same icons as in the mapping-row overload. Restricted items here
            // get 7 and 6 instead of 9 and 8, and this overload has no mapped or belong-to-parent
            // icons.
            if (treeItem.IsUnary)
            {
                if (treeItem.IsInUnaryGroup)
                {
                    if (!treeItem.IsActive)
                    {
                        return 9;
                    }
                    else
                    {
                        return 8;
                    }
                }
                else
                {
                    if (!treeItem.IsActive)
                    {
                        return 7;
                    }
                    else
                    {
                        return 6;
                    }
                }
            }

            if (treeItem.IsRestricted)
            {
                if (!treeItem.IsActive)
                {
                    return 7;
                }
                else
                {
                    return 6;
                }
            }

            if (treeItem.IsObligatory)
            {
                return 1;
            }
            else
            {
                return 2;
            }
        }

        /// <summary>
        /// Inputs the data set column color.
        /// </summary>
        /// <param name="currentRow">The current row.</param>
        /// <returns>Color for the current item</returns>
        public static Color InputDataSetColumnColor(InputDatasetColumnsRow currentRow)
        {
            // A column counts as used when any of the tree, filter or custom-bucket counters is
            // non-zero. A null row shows as unused.
            if (currentRow != null && (currentRow.TreeCounter != 0 || currentRow.FilterCounter != 0 || currentRow.CustomBucketsCounter != 0)) return UsedInputDatasetColumnColor;
            else return NotUsedInputDatasetColumnColor;
        }

        /// <summary>
        /// Gets the index of the tree node for the object from the filter expressions property
        /// </summary>
        /// <param name="currentRow">The current row.</param>
        /// <returns></returns>
        public static int GetTreeIconIndexForExpressionNode(FilterExpressionsRow currentRow)
        {
            // This is an exact, case-sensitive match on "OR". Every other rule type, including
            // null, gets icon 0.
            if (currentRow.RuleType == OR_RULE) return 1;
            return 0;
        }

        /// <summary>
        /// Gets the color for the item from the filter expressions property.
        /// </summary>
        /// <param name="currentRow">The current row.</param>
        /// <param name="filterExpressions">The filter expressions.</param>
        /// <param name="filterExpressionsItems">The filter expressions items.</param>
        /// <returns></returns>
        public static Color GetColorForExpressionTreeItem(FilterExpressionsRow currentRow, List<FilterExpressionsRow> filterExpressions, List<FilterExpressionItemsRow> filterExpressionsItems)
        {
            // An expression has children when another expression names it as group parent or when
            // an item points to it. Rows with null links are skipped. Expressions with no children
            // get DarkRed.
            int currentRowId = currentRow.ID;
            if (filterExpressions.Where(items => !items.IsGroupParentIDNull() && items.GroupParentID == currentRowId).Any())
                return ColorForItemsWithChildren;
            else if (filterExpressionsItems.Where(items => !items.IsFilterExpressionIDNull() && items.FilterExpressionID == currentRowId).Any())
                return ColorForItemsWithChildren;
            return ColorForItemsWithoutChildren;
        }
    }
}
