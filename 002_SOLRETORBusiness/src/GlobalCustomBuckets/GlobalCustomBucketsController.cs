/*
 * Maintains the global custom buckets of a StateLayer. Each bucket row has two nodes, a dimension
 * and a value, and each node can point at an input dataset column, a calculated field or a lookup
 * rule through separate ID fields, plus a mapping-type code and a text value. The controller seeds
 * a layer with a default mapping-rule bucket, and it writes, clears and tests node mappings.
 * PostprocessCustomBucketValue swaps that bucket's placeholder for a position's description.
 * GetInputColumnsRelatedCustomBucketsReloadItemsList captures column-bound nodes by column name,
 * and ReloadInputColumnsRelatedCustomBucketItems takes that list and rebinds the nodes to columns
 * found by name.
 */
using SOLRETOR.Business.StateLayers;
using SOLRETOR.Data;
using SOLRETOR.Data.Enums;
using static SOLRETOR.Data.RSTranslatorControllerStateDO;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace SOLRETOR.Business.GlobalCustomBuckets
{
    public class GlobalCustomBucketsController
    {
        #region Private constant values

        private const int DEFAULT_CUSTOM_BUCKETS_COUNT = 2;

        private const string SOLRETOR_MAPPING_RULE_CUSTOM_BUCKET_NAME = "customBucket";
        /// <summary>
        /// Placeholder value of the default bucket; PostprocessCustomBucketValue replaces it with
        /// the position description when it appears under the layer's mapping-rule key.
        /// </summary>
        private const string SOLRETOR_MAPPING_RULE_CUSTOM_BUCKET_VALUE = "[MappingRuleName]";

        /// <summary>
        /// One mapping-rule key per layer type, selected by GetSOLRETORMappingRuleKeyName.
        /// </summary>
        private const string SOLRETOR_MAPPING_RULE_HOLDINGS_CUSTOM_BUCKET_KEY = "SOLRETOR_HldMappingRule";
        private const string SOLRETOR_MAPPING_RULE_SECURITIES_CUSTOM_BUCKET_KEY = "SOLRETOR_SecMappingRule";

        #endregion

        /// <summary>
        /// Seeds the mapping-rule bucket only when the layer has no custom buckets at all, so
        /// repeated calls, or a layer that already has any bucket, add nothing.
        /// </summary>
        public void AddDefaultCustomBuckets(StateLayer stateLayer)
        {
            // Leaving early here also avoids the layer-type check, so a layer of another type that
            // already has buckets does not throw.
            if (stateLayer.GetCustomBuckets().Count > 0)
                return;

            //create SOLRETOR mapping rule custom bucket
            stateLayer.AddNewGlobalCustomBucket(
                SOLRETOR_MAPPING_RULE_CUSTOM_BUCKET_NAME,
                GetSOLRETORMappingRuleKeyName(stateLayer.LayerType),
                SOLRETOR_MAPPING_RULE_CUSTOM_BUCKET_VALUE,
                false);
        }

        /// <summary>
        /// Only Holdings and Securities layers have a mapping-rule key; any other type throws. This
        /// makes AddDefaultCustomBuckets on an empty layer and every PostprocessCustomBucketValue
        /// call throw for such layers.
        /// </summary>
        private string GetSOLRETORMappingRuleKeyName(LayerType layerType)
        {
            switch (layerType)
            {
                case LayerType.Holdings:
                    {
                        return SOLRETOR_MAPPING_RULE_HOLDINGS_CUSTOM_BUCKET_KEY;
                    }
                case LayerType.Securities:
                    {
                        return SOLRETOR_MAPPING_RULE_SECURITIES_CUSTOM_BUCKET_KEY;
                    }
                default:
                    throw new Exception(@"No SOLRETORMapping Rule Custom Bucket Key for this layer defined!");
            }
        }

        /// <summary>
        /// A null row is reported as not deletable; otherwise the row's own CanBeDeleted flag
        /// decides.
        /// </summary>
        public bool CanDeleteCustomBucket(GlobalCustomBucketsRow customBucketsRow)
        {
            if (customBucketsRow == null)
                return false;

            return customBucketsRow.CanBeDeleted;
        }

        /// <summary>
        /// Rows that are null or not deletable are left as they are without any error, so callers
        /// get no signal that nothing happened.
        /// </summary>
        public void DeleteCustomBucket(GlobalCustomBucketsRow customBucketsRow)
        {
            if (!CanDeleteCustomBucket(customBucketsRow))
                return;

            customBucketsRow.Delete();
        }

        /// <summary>
        /// Points one node of the bucket at a single source. The mapping type and the display name
        /// are written first. Then sourceID goes into the ID field matching the mapping type, and
        /// the other two ID fields are nulled so only one source stays set.
        /// </summary>
        public void MapCustomBucketToItem(CustomBucketNodeType nodeType,
            GlobalCustomBucketsRow customBucketRow, int sourceID, string columnName, PositionDataTreeItemMappingType mappingType)
        {
            switch (nodeType)
            {
                case CustomBucketNodeType.CustomBucketDimension:
                    {
                        customBucketRow.CustomDimensionMappingType = (int)mappingType;
                        customBucketRow.CustomDimensionValue = columnName;

                        // Example: CalculatedField with sourceID 7 sets the dimension
                        // calculated-field ID to 7 and nulls its column and lookup-rule IDs.
                        if (mappingType == PositionDataTreeItemMappingType.CalculatedField)
                        {
                            customBucketRow.CustomDimensionCalculatedFieldID = sourceID;
                            customBucketRow.SetCustomDimensionColumnIDNull();
                            customBucketRow.SetCustomDimensionLookUpRuleIDNull();
                        }
                        else if (mappingType == PositionDataTreeItemMappingType.InputDatasetColumn)
                        {
                            customBucketRow.SetCustomDimensionCalculatedFieldIDNull();
                            customBucketRow.SetCustomDimensionLookUpRuleIDNull();
                            customBucketRow.CustomDimensionColumnID = sourceID;
                        }
                        else if (mappingType == PositionDataTreeItemMappingType.LookUpRule)
                        {
                            customBucketRow.SetCustomDimensionCalculatedFieldIDNull();
                            customBucketRow.SetCustomDimensionColumnIDNull();
                            customBucketRow.CustomDimensionLookUpRuleID = sourceID;
                        }
                        else
                            return;

                    }
                    break;
                case CustomBucketNodeType.CustomBucketValue:
                    {
                        customBucketRow.CustomBucketValueMappingType = (int)mappingType;
                        customBucketRow.CustomBucketValue = columnName;

                        if (mappingType == PositionDataTreeItemMappingType.CalculatedField)
                        {
                            customBucketRow.CustomBucketValueCalculatedFieldID = sourceID;
                            customBucketRow.SetCustomBucketValueColumnIDNull();
                            customBucketRow.SetCustomBucketValueLookUpRuleIDNull();
                        }
                        else if (mappingType == PositionDataTreeItemMappingType.InputDatasetColumn)
                        {
                            customBucketRow.SetCustomBucketValueCalculatedFieldIDNull();
                            customBucketRow.SetCustomBucketValueLookUpRuleIDNull();
                            customBucketRow.CustomBucketValueColumnID = sourceID;
                        }
                        else if (mappingType == PositionDataTreeItemMappingType.LookUpRule)
                        {
                            customBucketRow.SetCustomBucketValueCalculatedFieldIDNull();
                            customBucketRow.SetCustomBucketValueColumnIDNull();
                            customBucketRow.CustomBucketValueLookUpRuleID = sourceID;
                        }
                        else
                            return;
                    }
                    break;
                default:
                    // Only the dimension and value nodes can be mapped; other node types throw
                    // before anything is written.
                    throw new Exception(@"Unsupported Custom Bucket Node Type for MapCustomBucketToItem()!");
            }
        }

        /// <summary>
        /// Writes the mapping type, then only the first non-null of sourceColumnID,
        /// calculatedFieldID and lookUpRuleID, in that priority, without nulling the other ID
        /// fields. Example: column null, calculated field 3, lookup rule 9 sets only the
        /// calculated-field ID to 3 and leaves the stored lookup-rule ID unchanged.
        /// </summary>
        public void UpdateCustomBucketMapping(CustomBucketNodeType nodeType,
            GlobalCustomBucketsRow customBucketRow, int? sourceColumnID, int? calculatedFieldID,
            int? lookUpRuleID, PositionDataTreeItemMappingType mappingType, string itemValue)
        {
            switch (nodeType)
            {
                case CustomBucketNodeType.CustomBucketDimension:
                    {
                        customBucketRow.CustomDimensionMappingType = (int)mappingType;

                        if (sourceColumnID != null)
                        {
                            customBucketRow.CustomDimensionColumnID = sourceColumnID.Value;
                        }
                        else if (calculatedFieldID != null)
                        {
                            customBucketRow.CustomDimensionCalculatedFieldID = calculatedFieldID.Value;
                        }
                        else if (lookUpRuleID != null)
                        {
                            customBucketRow.CustomDimensionLookUpRuleID = lookUpRuleID.Value;
                        }
                        else
                        {
                            // With no ID given, only the column ID is cleared; calculated-field
                            // and lookup-rule IDs keep their old values.
                            customBucketRow.SetCustomDimensionColumnIDNull();
                        }

                        // Null or empty text is stored as a null value, not as an empty string.
                        if (string.IsNullOrEmpty(itemValue))
                            customBucketRow.SetCustomDimensionValueNull();
                        else
                            customBucketRow.CustomDimensionValue = itemValue;
                    }
                    break;

                case CustomBucketNodeType.CustomBucketValue:
                    {
                        customBucketRow.CustomBucketValueMappingType = (int)mappingType;

                        if (sourceColumnID != null)
                        {
                            customBucketRow.CustomBucketValueColumnID = sourceColumnID.Value;
                        }
                        else if (calculatedFieldID != null)
                        {
                            customBucketRow.CustomBucketValueCalculatedFieldID = calculatedFieldID.Value;
                        }
                        else if (lookUpRuleID != null)
                        {
                            customBucketRow.CustomBucketValueLookUpRuleID = lookUpRuleID.Value;
                        }
                        else
                        {
                            // Same rule as the dimension node: with no ID given, only the column
                            // ID is cleared.
                            customBucketRow.SetCustomBucketValueColumnIDNull();
                        }
                        if (string.IsNullOrEmpty(itemValue))
                            customBucketRow.SetCustomBucketValueNull();
                        else
                            customBucketRow.CustomBucketValue = itemValue;
                    }
                    break;
                default:
                    throw new Exception(@"Unsupported Custom Bucket Node Type for UpdateCustomBucket()!");
            }
        }

        /// <summary>
        /// Clears every source ID and the text value of one node; the mapping-type field is not
        /// touched, so it keeps its last code.
        /// </summary>
        public void CleanupCustomBucketMapping(CustomBucketNodeType nodeType,
            GlobalCustomBucketsRow customBucketRow)
        {
            switch (nodeType)
            {
                case CustomBucketNodeType.CustomBucketDimension:
                    {
                        customBucketRow.SetCustomDimensionColumnIDNull();
                        customBucketRow.SetCustomDimensionValueNull();
                        customBucketRow.SetCustomDimensionCalculatedFieldIDNull();
                        customBucketRow.SetCustomDimensionLookUpRuleIDNull();
                    }
                    break;
                case CustomBucketNodeType.CustomBucketValue:
                    {
                        customBucketRow.SetCustomBucketValueNull();
                        customBucketRow.SetCustomBucketValueColumnIDNull();
                        customBucketRow.SetCustomBucketValueCalculatedFieldIDNull();
                        customBucketRow.SetCustomBucketValueLookUpRuleIDNull();
                    }
                    break;
                default:
                    throw new Exception(@"Unsupported Custom Bucket Node Type for CleanupCustomBucketMapping()!");
            }
        }

        /// <summary>
        /// For each bucket node bound to an input column, records the bucket ID, the column name,
        /// the node type and its calculated-field, lookup-rule and post-process IDs. A bucket can
        /// yield zero, one or two items. With setToNull true, the node's column, value,
        /// calculated-field and lookup-rule fields are cleared afterwards, while the post-process
        /// ID stays.
        /// </summary>
        public List<CustomBucketReloadItem> GetInputColumnsRelatedCustomBucketsReloadItemsList(
            StateLayer stateLayer, Dictionary<string, string> replaceDic, bool setToNull = true)
        {
            var resultList = new List<CustomBucketReloadItem>();
            foreach (var bucket in stateLayer.GetCustomBuckets())
            {
                if (!bucket.IsCustomDimensionColumnIDNull())
                {
                    // The name is looked up now, while the column ID is still set, because the
                    // clearing below removes the only link to the column.
                    var columnName = stateLayer.GetInputDatasetColumn(bucket.CustomDimensionColumnID).ColumnName;
                    // Renames through replaceDic: if the column is "Px" and replaceDic maps "Px"
                    // to "Price", the item stores "Price", so the reload looks for the new name;
                    // names not in the dictionary are kept.
                    columnName = replaceDic.Keys.Contains(columnName) ? replaceDic[columnName] : columnName;

                    var newItem = new CustomBucketReloadItem(bucket.ID, columnName, CustomBucketNodeType.CustomBucketDimension,
                        !bucket.IsCustomDimensionCalculatedFieldIDNull() ? (int?)bucket.CustomDimensionCalculatedFieldID : null,
                        !bucket.IsCustomDimensionLookUpRuleIDNull() ? (int?)bucket.CustomDimensionLookUpRuleID : null,
                        !bucket.IsCustomDimensionPostProcessRuleIDNull() ? (int?)bucket.CustomDimensionPostProcessRuleID : null);

                    resultList.Add(newItem);
                    // Clearing happens after the item is built, so the item holds the IDs as they
                    // were before the call.
                    if (setToNull == true)
                    {
                        bucket.SetCustomDimensionColumnIDNull();
                        bucket.SetCustomDimensionValueNull();
                        bucket.SetCustomDimensionCalculatedFieldIDNull();
                        bucket.SetCustomDimensionLookUpRuleIDNull();
                    }
                }
                // Checked independently of the dimension node, so a bucket with both nodes on
                // columns gives two items with the same bucket ID.
                if (!bucket.IsCustomBucketValueColumnIDNull())
                {
                    var columnName = stateLayer.GetInputDatasetColumn(bucket.CustomBucketValueColumnID).ColumnName;
                    columnName = replaceDic.Keys.Contains(columnName) ? replaceDic[columnName] : columnName;

                    var newItem = new CustomBucketReloadItem(bucket.ID, columnName, CustomBucketNodeType.CustomBucketValue,
                        !bucket.IsCustomBucketValueCalculatedFieldIDNull() ? (int?)bucket.CustomBucketValueCalculatedFieldID : null,
                        !bucket.IsCustomBucketValueLookUpRuleIDNull() ? (int?)bucket.CustomBucketValueLookUpRuleID : null,
                        !bucket.IsCustomBucketValuePostProcessRuleIDNull() ? (int?)bucket.CustomBucketValuePostProcessRuleID : null);

                    resultList.Add(newItem);
                    if (setToNull == true)
                    {
                        bucket.SetCustomBucketValueColumnIDNull();
                        bucket.SetCustomBucketValueNull();
                        bucket.SetCustomBucketValueCalculatedFieldIDNull();
                        bucket.SetCustomBucketValueLookUpRuleIDNull();
                    }
                }
            }
            return resultList;
        }

        /// <summary>
        /// Rebinds each recorded node to a column found by exact name. Items whose column or bucket
        /// row can no longer be found are skipped without error. The column ID is set and the
        /// calculated-field and lookup-rule IDs are restored or nulled from the item. The
        /// post-process ID, the text value and the mapping type are not written here.
        /// </summary>
        public void ReloadInputColumnsRelatedCustomBucketItems(StateLayer stateLayer, List<CustomBucketReloadItem> reloadItems)
        {
            foreach (var reloadItem in reloadItems)
            {
                // Only the first exact match is used when several columns share the name.
                var newColumn = stateLayer.SearchForExactColumnName(reloadItem.MappedColumnName).FirstOrDefault();
                if (newColumn == null)
                    continue;

                int? newColumnID = newColumn.ID;
                if (newColumnID == null)
                    continue;

                // The bucket is found by the ID recorded in the item; a bucket no longer in the
                // layer is skipped.
                var customBucketRow = stateLayer.GetCustomBuckets().Where(row =>
                    row.ID == reloadItem.CustomBucketRowID).FirstOrDefault();
                if (customBucketRow == null)
                    continue;

                // Node types other than dimension and value fall through without changes.
                switch (reloadItem.NodeType)
                {
                    case CustomBucketNodeType.CustomBucketDimension:
                        {
                            customBucketRow.CustomDimensionColumnID = newColumnID.Value;
                            if (reloadItem.CalculatedFieldID != null)
                            {
                                customBucketRow.CustomDimensionCalculatedFieldID = reloadItem.CalculatedFieldID.Value;
                            }
                            else
                            {
                                customBucketRow.SetCustomDimensionCalculatedFieldIDNull();
                            }

                            if (reloadItem.LookUpRuleID != null)
                            {
                                customBucketRow.CustomDimensionLookUpRuleID = reloadItem.LookUpRuleID.Value;
                            }
                            else
                            {
                                customBucketRow.SetCustomDimensionLookUpRuleIDNull();
                            }
                        }
                        break;

                    case CustomBucketNodeType.CustomBucketValue:
                        {
                            customBucketRow.CustomBucketValueColumnID = newColumnID.Value;
                            if (reloadItem.CalculatedFieldID != null)
                            {
                                customBucketRow.CustomBucketValueCalculatedFieldID = reloadItem.CalculatedFieldID.Value;
                            }
                            else
                            {
                                customBucketRow.SetCustomBucketValueCalculatedFieldIDNull();
                            }
                            if (reloadItem.LookUpRuleID != null)
                            {
                                customBucketRow.CustomBucketValueLookUpRuleID = reloadItem.LookUpRuleID.Value;
                            }
                            else
                            {
                                customBucketRow.SetCustomBucketValueLookUpRuleIDNull();
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Key and raw value are compared in lower case after UnquoteString on each. So a Holdings
        /// layer with key SOLRETOR_HldMappingRule and raw value [mappingrulename] yields the
        /// position Description passed through EnquoteString, or an enquoted empty string when
        /// Description is null. Any other pair returns the raw value unchanged.
        /// </summary>
        public string PostprocessCustomBucketValue(StateLayer stateLayer, GlobalCustomBucketsRow rowToAdd,
            string customBucketKeyName, string customBucketRawValue, WorkingPositionsRow positionRow)
        {
            //if the custom bucket is SOLRETOR Mapping Rule Custom Bucket and value is set to MappingRuleName place holder, return the name of the position from row
            if (Helpers.StringHelper.UnquoteString(customBucketKeyName.ToLower()) ==
                    GetSOLRETORMappingRuleKeyName(stateLayer.LayerType).ToLower() &&
                Helpers.StringHelper.UnquoteString(customBucketRawValue.ToLower()) ==
                    SOLRETOR_MAPPING_RULE_CUSTOM_BUCKET_VALUE.ToLower()) // is SOLRETOR Mapping rule bucket
            {
                return Helpers.StringHelper.EnquoteString(positionRow.IsDescriptionNull() ? string.Empty : positionRow.Description);
            }

            // The untouched raw value is returned, not its unquoted or lower-cased form.
            return customBucketRawValue;
        }

        /// <summary>
        /// A node counts as mapped when any of its three source IDs is set, when its mapping type
        /// is Empty, or when it holds non-empty text. Otherwise it is not mapped, and any other
        /// node type is never mapped.
        /// </summary>
        public bool IsCustomBucketItemMapped(GlobalCustomBucketsRow customBucket, CustomBucketNodeType nodeType)
        {
            switch (nodeType)
            {
                case CustomBucketNodeType.CustomBucketDimension:
                    // Any set source ID is enough, whatever the mapping type says.
                    if (!customBucket.IsCustomDimensionColumnIDNull() || !customBucket.IsCustomDimensionCalculatedFieldIDNull() ||
                        !customBucket.IsCustomDimensionLookUpRuleIDNull())
                        return true;
                    
                    else if (customBucket.CustomDimensionMappingType == (int)PositionDataTreeItemMappingType.Empty)
                    {
                        return true;
                    }
                    else if (!customBucket.IsCustomDimensionValueNull() && !string.IsNullOrEmpty(customBucket.CustomDimensionValue))
                        return true;
                    // Reaching here means no ID, no Empty type and no text, so the method falls
                    // through to false.
                    break;
                
                case CustomBucketNodeType.CustomBucketValue:
                    if (!customBucket.IsCustomBucketValueColumnIDNull() || !customBucket.IsCustomBucketValueCalculatedFieldIDNull() ||
                        !customBucket.IsCustomBucketValueLookUpRuleIDNull())
                        return true;
                    else if (customBucket.CustomBucketValueMappingType == (int)PositionDataTreeItemMappingType.Empty)
                    {
                        return true;
                    }
                    else if (!customBucket.IsCustomBucketValueNull() && !string.IsNullOrEmpty(customBucket.CustomBucketValue))
                        return true;
                    break;
                default:
                    return false;
            }
            return false;
        }
    }
}
