/*
 * Turns descriptors of mappings removed during synchronization into display data.
 * GetSynchronizationMappingTypeNameByType gives a readable label per cleaning type.
 * GetItemsWithDeletedList first runs the descriptors through PrepareUpdatedItems. That method
 * merges custom-bucket dimension and value descriptors that share a bucket ID into one "dimension
 * - value" label, and fills a missing half from the layer's custom bucket tree. The labels are
 * then grouped by position ID into ChangedSynchronizationItems, where only the deleted list is
 * filled.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SOLRETOR.Business.StateLayers;
using SOLRETOR.Common.Helpers;
using SOLRETOR.Data;
using SOLRETOR.Data.Enums;
using static SOLRETOR.Data.RSTranslatorControllerStateDO;

namespace SOLRETOR.Presentation.SynoLin.Helpers
{
    public class SynchronizationHelper
    {
        /// <summary>
        /// Any cleaning type without a case here is labelled "Unknown".
        /// </summary>
        public static string GetSynchronizationMappingTypeNameByType(SynchronizationMappingCleaningType type)
        {
            switch (type)
            {
                case SynchronizationMappingCleaningType.NodeMapping:
                    return "Mapping tree item";
                case SynchronizationMappingCleaningType.CustomBucketsValueMapping:
                    return "CustomBuckets item (Value)";
                case SynchronizationMappingCleaningType.CustomBucketsDimensionMapping:
                    return "CustomBuckets item (Dimension)";
                case SynchronizationMappingCleaningType.FilterMapping:
                    return "Filter expression (Rule name->Expression)";
                case SynchronizationMappingCleaningType.CalculatedFieldMapping:
                    return "Calculated Field";
                case SynchronizationMappingCleaningType.LookUpRuleMapping:
                    return "LookUp Rule";
                case SynchronizationMappingCleaningType.PostProcessRulesMapping:
                    return "PostProcessing Rule";
                default:
                    return "Unknown";
            }
        }

        public static List<KeyValuePair<int?, ChangedSynchronizationItems>> GetItemsWithDeletedList(IEnumerable<UpdateMappingDescriptor> updatedItems, StateLayer layer)
        {
            List<KeyValuePair<int?, ChangedSynchronizationItems>> result = new List<KeyValuePair<int?, ChangedSynchronizationItems>>();
            foreach (var row in PrepareUpdatedItems(updatedItems, layer))
            {
                // The label is normally "MappedRow - SourceField", e.g. "Amount - COL_A"; custom
                // bucket entries use MappedRow alone because PrepareUpdatedItems already built the
                // pair into it.
                var mappingPositionAndField = (row.MappedRow + " - " + row.SourceField);
                if (row.CleaningType == SynchronizationMappingCleaningType.CustomBucketsDimensionMapping || row.CleaningType == SynchronizationMappingCleaningType.CustomBucketsValueMapping)
                    mappingPositionAndField = row.MappedRow;
                // Linear search for an existing group; a null PositionId groups with other null
                // IDs, since nullable equality treats two nulls as equal.
                var resultItem = result.Where(item => item.Key == row.PositionId);
                if (resultItem == null || resultItem.Count() == 0)
                {
                    // The first label for a position creates empty added and updated lists and a
                    // deleted list holding just this label.
                    var changedSynchronizationItems = new ChangedSynchronizationItems(new List<string>(), new List<string>(), new List<string>() { mappingPositionAndField });
                    result.Add(new KeyValuePair<int?, ChangedSynchronizationItems>(row.PositionId, changedSynchronizationItems));
                }
                else
                {
                    // KeyValuePair is a struct, but Value is a reference, so adding to its list
                    // updates the entry stored in result.
                    resultItem.First().Value.DeletedItemsList.Add(mappingPositionAndField);
                }
            }
            return result;
        }

        private static IEnumerable<UpdateMappingDescriptor> PrepareUpdatedItems(IEnumerable<UpdateMappingDescriptor> updatedItems, StateLayer layer)
        {
            List<UpdateMappingDescriptor> result = new List<UpdateMappingDescriptor>();
            // Selects descriptors with no GlobalCustomBucketID; they pass through unchanged.
            var rowWithCustomBucketsID = updatedItems.Where(o => !o.GlobalCustomBucketID.HasValue);
            result.AddRange(rowWithCustomBucketsID);

            var rowWithoutCustomBucketsID = updatedItems.Where(o => o.GlobalCustomBucketID.HasValue).Distinct();
            // The loop runs once per descriptor, so a bucket with two descriptors is handled twice
            // and yields two identical merged labels; the GroupBy at the end keeps one.
            foreach (var id in rowWithoutCustomBucketsID.Select(o => o.GlobalCustomBucketID))
            {
                var items = rowWithoutCustomBucketsID.Where(o => o.GlobalCustomBucketID == id);

                // Two descriptors are expected to be one dimension and one value; if both have the
                // same type, one lookup is null and nothing is added.
                if (items.Count() == 2)
                {
                    var dimension = items.Where(o => o.CleaningType == SynchronizationMappingCleaningType.CustomBucketsDimensionMapping).FirstOrDefault();
                    var value = items.Where(o => o.CleaningType == SynchronizationMappingCleaningType.CustomBucketsValueMapping).FirstOrDefault();

                    if (value != null && dimension != null)
                    {
                        // Position, source field and bucket ID come from the dimension descriptor,
                        // e.g. dimension "Region" and value "Sales" give "Region - Sales".
                        result.Add(new UpdateMappingDescriptor(dimension.PositionId, dimension.CleaningType, dimension.MappedRow + " - " + value.MappedRow, dimension.SourceField, dimension.GlobalCustomBucketID));
                    }
                }
                else if (items.Count() == 1)
                {
                    var item = items.FirstOrDefault();
                    int customBucketID = item.GlobalCustomBucketID.Value;
                    var customBucketRow = layer.GetCustomBuckets().Where(o => o.ID == customBucketID).FirstOrDefault();
                    // If the layer has no bucket with this ID, the descriptor is dropped from the
                    // result.
                    if (customBucketRow != null)
                    {
                        CustomBucketNodeDescripor nodeTree = layer.GetCustomNodeInfo(string.Empty, string.Empty, true, customBucketRow);
                        string mappingItem = string.Empty;
                        if (item.CleaningType == SynchronizationMappingCleaningType.CustomBucketsDimensionMapping)
                        {
                            // A removed dimension is paired with the current value node, or
                            // "<Empty Field>" when that node is empty.
                            var valueNodeName = string.IsNullOrEmpty(nodeTree.ValueNode) ? "<Empty Field>" : nodeTree.ValueNode;
                            mappingItem = item.MappedRow + " - " + valueNodeName;
                        }
                        else
                        {
                            // A removed value is placed after the current key node, keeping the
                            // same "dimension - value" order as the other cases.
                            mappingItem = (string.IsNullOrEmpty(nodeTree.KeyNode) ? "<Empty Field>" : nodeTree.KeyNode) + " - " + item.MappedRow;
                        }
                        result.Add(new UpdateMappingDescriptor(item.PositionId, item.CleaningType, mappingItem, item.SourceField, item.GlobalCustomBucketID));
                    }
                }
                else
                {
                    // More than two descriptors for one bucket ID throws.
                    throw new NotImplementedException();
                }
            }
            // Keeps the first descriptor per MappedRow label in order, collapsing duplicates even
            // when they belong to different positions.
            return result.GroupBy(p => p.MappedRow).Select(g => g.First()).ToList();
        }
    }
}
