/*
 * Copies one mapping rule of a layer into a standalone state copy, which is either held in a
 * static field for pasting or written to an XML file, and later inserts such a copy into a layer
 * as a new mapping rule. Paste and import both go through InsertMappingRule. It first checks the
 * layer type, resolves every source field the rule uses by column name, and asks the feature
 * validator whether one more rule is allowed, all before changing anything. Only then does it
 * record an undo state and add the position, its tree items, its filter expressions and their
 * items. The copy keeps its own IDs, so every reference is remapped through dictionaries built
 * along the way.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SOLRETOR.Business.StateLayers;
using SOLRETOR.Data;
using SOLRETOR.FeatureManager;
using SOLRETOR.Presentation.SynoLin.Helpers.CopyPasteHelpers;
using static SOLRETOR.Data.RSTranslatorControllerStateDO;

namespace SOLRETOR.Presentation.SynoLin.Helpers
{
    /// <summary>
    /// Copy and paste of one mapping rule within the editor, and its export to and import from an
    /// XML file. A copied rule (CommonCopyPasteHelper's one-rule state copy) is pasted into a layer
    /// of the same type as a new mapping rule: its tree with the mapping, its filter expressions
    /// and criteria and its post-process rules. Source fields are matched by name; calculated
    /// fields and look-up rules the layer lacks are added to it.
    /// </summary>
    public static class CopyPasteMappingRuleHelper
    {
        /// <summary>
        /// The copied rule, until a project window closes.
        /// </summary>
        private static RSTranslatorControllerStateDO copiedMappingRule;

        /// <summary>
        /// After this, CanPasteMappingRule returns false until the next copy.
        /// </summary>
        public static void CleanupMappingRule()
        {
            copiedMappingRule = null;
        }

        /// <summary>
        /// A rule can be copied while the layer has an active mapping rule.
        /// </summary>
        public static bool CanCopyMappingRule(StateLayer stateLayer)
        {
            // The active position ID is looked up among the layer's rules, so this is false when
            // no rule is active.
            return stateLayer.GetPositionByID(stateLayer.GetActivePositionID()) != null;
        }

        public static void CopyMappingRule(StateLayer stateLayer, int positionID)
        {
            // Replaces any earlier copy; if the helper returns null, nothing is left to paste.
            copiedMappingRule = CommonCopyPasteHelper.CreateMappingRuleCopy(stateLayer, positionID);
        }

        public static void ExportMappingRule(StateLayer stateLayer, int positionID, string path)
        {
            // Built like the pasted copy but not stored, so the copied rule is left as it was.
            RSTranslatorControllerStateDO mappingRule = CommonCopyPasteHelper.CreateMappingRuleCopy(stateLayer, positionID);
            if (mappingRule == null)
            {
                throw new ArgumentException(string.Format("No mapping rule with ID {0} exists in this layer.", positionID));
            }

            mappingRule.WriteXml(path);
        }

        /// <summary>
        /// Adds the rule of an exported file to the layer. Returns the source fields whose type in
        /// the file differs from their type in the layer; a rule that cannot be added throws with
        /// the reason.
        /// </summary>
        public static List<ColumnTypeDiscrepancyItem> ImportMappingRule(StateLayer stateLayer, string path)
        {
            RSTranslatorControllerStateDO mappingRule = new RSTranslatorControllerStateDO();
            // Loads into an empty copy, so the file's rows keep their own IDs until
            // InsertMappingRule remaps them.
            mappingRule.ReadXml(path);
            // InsertMappingRule relies on exactly one non-deleted position; files with none or
            // several are refused here before it reads the position.
            if (GetMappingRulePosition(mappingRule) == null)
            {
                throw new InvalidOperationException(string.Format("The file '{0}' holds no single mapping rule.", path));
            }

            List<ColumnTypeDiscrepancyItem> discrepancies;
            // On refusal nothing has been changed in the layer, and the reason becomes the
            // exception message.
            Response response = InsertMappingRule(stateLayer, mappingRule, out discrepancies);
            if (!response.IsAllowed)
            {
                throw new InvalidOperationException(response.Message);
            }

            return discrepancies;
        }

        public static bool CanPasteMappingRule(StateLayer stateLayer)
        {
            // Paste is offered only to a layer whose LayerType matches the copied position's.
            return copiedMappingRule != null && GetMappingRulePosition(copiedMappingRule).LayerType == (int)stateLayer.LayerType;
        }

        public static Response PasteMappingRule(StateLayer stateLayer)
        {
            if (!CanPasteMappingRule(stateLayer))
            {
                // Unlike import, a refusal here is returned as a response, not thrown.
                return new Response(false, "No mapping rule of this layer has been copied.");
            }

            List<ColumnTypeDiscrepancyItem> discrepancies;
            // The type discrepancies are not passed on when pasting.
            return InsertMappingRule(stateLayer, copiedMappingRule, out discrepancies);
        }

        /// <summary>
        /// The single mapping rule of a rule copy, or null when it holds none or several.
        /// </summary>
        private static WorkingPositionsRow GetMappingRulePosition(RSTranslatorControllerStateDO mappingRule)
        {
            // Deleted rows are skipped, as their current values cannot be read and they are no
            // longer part of the rule.
            List<WorkingPositionsRow> positions = mappingRule.WorkingPositions.Where(position => position.RowState != DataRowState.Deleted).ToList();
            return positions.Count == 1 ? positions[0] : null;
        }

        private static Response InsertMappingRule(StateLayer stateLayer, RSTranslatorControllerStateDO mappingRule, out List<ColumnTypeDiscrepancyItem> discrepancies)
        {
            discrepancies = new List<ColumnTypeDiscrepancyItem>();
            WorkingPositionsRow sourcePosition = GetMappingRulePosition(mappingRule);
            // Repeats the paste check so that imported files of another layer type are refused
            // too.
            if (sourcePosition.LayerType != (int)stateLayer.LayerType)
            {
                return new Response(false, "The mapping rule belongs to another layer.");
            }

            // Only the rows of the one position are taken, so the copy may hold other rows without
            // them being pasted.
            List<MappingTreeItemsRow> sourceTreeItems = mappingRule.MappingTreeItems.Where(item => item.RowState != DataRowState.Deleted && item.WorkingPositionID == sourcePosition.ID).ToList();
            // Expressions with no position ID are not part of this rule and are skipped.
            List<FilterExpressionsRow> sourceExpressions = mappingRule.FilterExpressions.Where(expression => expression.RowState != DataRowState.Deleted
                && !expression.IsWorkingPositionIDNull() && expression.WorkingPositionID == sourcePosition.ID).ToList();
            // Items are kept only when their expression was kept above, so every item's
            // FilterExpressionID has an entry in expressionIDs later.
            List<FilterExpressionItemsRow> sourceFilterItems = mappingRule.FilterExpressionItems.Where(item => item.RowState != DataRowState.Deleted
                && !item.IsFilterExpressionIDNull() && sourceExpressions.Any(expression => expression.ID == item.FilterExpressionID)).ToList();

            // Source fields are matched by name.
            Dictionary<int, int> columnIDs = new Dictionary<int, int>();
            List<string> missingColumns = new List<string>();
            // Distinct makes a column used by both a tree item and a filter item, say ID 7,
            // checked and reported once.
            IEnumerable<int> usedColumnIDs = sourceTreeItems.Where(item => !item.IsInputDatasetColumnIDNull()).Select(item => item.InputDatasetColumnID)
                .Concat(sourceFilterItems.Where(item => !item.IsInputDatasetColumnIDNull()).Select(item => item.InputDatasetColumnID))
                .Distinct();
            foreach (int sourceColumnID in usedColumnIDs)
            {
                InputDatasetColumnsRow sourceColumn = mappingRule.InputDatasetColumns.FirstOrDefault(column => column.RowState != DataRowState.Deleted && column.ID == sourceColumnID);
                // A column the copy itself lacks gives a null sourceColumn, so it is reported as
                // missing by its ID.
                InputDatasetColumnsRow column = sourceColumn == null ? null : stateLayer.GetInputDatasetColumns().FirstOrDefault(layerColumn => layerColumn.ColumnName == sourceColumn.ColumnName);
                if (column == null)
                {
                    missingColumns.Add(sourceColumn == null ? sourceColumnID.ToString() : sourceColumn.ColumnName);
                    continue;
                }

                // Columns present in both are mapped even when their types differ; the difference
                // is only reported.
                columnIDs[sourceColumnID] = column.ID;
                string sourceType = sourceColumn.IsColumnTypeNull() ? null : sourceColumn.ColumnType;
                string type = column.IsColumnTypeNull() ? null : column.ColumnType;
                // A type missing on either side is not treated as a difference.
                if (sourceType != null && type != null && sourceType != type)
                {
                    discrepancies.Add(new ColumnTypeDiscrepancyItem(column.ID, column.ColumnName, sourceType, type));
                }
            }

            // Any missing column refuses the whole rule, before the undo state or any row is
            // touched.
            if (missingColumns.Count > 0)
            {
                return new Response(false, string.Format("The mapping rule uses source fields that this layer's data source does not have: {0}.", string.Join(", ", missingColumns)));
            }

            // The rule is one more mapping rule for the licence tier.
            int positionsCount = stateLayer.GetPositions().Count;
            // The validator is told of one rule more before the limit is checked. With 5 rules it
            // is told 6; if the limit refuses, it is told 5 again below.
            stateLayer.FeatureValidator.HandleFeatureAction(FeatureAction.OnPositionTypeAdded, positionsCount + 1);
            Response limitResponse = stateLayer.FeatureValidator.IsFeatureAvailable(FeatureType.MappingRulesLimitation);
            if (!limitResponse.IsAllowed)
            {
                stateLayer.FeatureValidator.HandleFeatureAction(FeatureAction.OnPositionTypeAdded, positionsCount);
                return limitResponse;
            }

            RSTranslatorControllerStateDO state = stateLayer.ControllerState.StateDO;
            // Taken before the first row is added, so one undo removes the position and everything
            // pasted with it.
            stateLayer.ControllerState.RememberCurrentUndoRedoState(stateLayer);

            // Null description becomes empty, a null IsChecked counts as checked and a null
            // processing type becomes 0.
            WorkingPositionsRow position = state.WorkingPositions.AddWorkingPositionsRow((int)stateLayer.LayerType, sourcePosition.TypeID,
                sourcePosition.IsDescriptionNull() ? string.Empty : sourcePosition.Description,
                sourcePosition.IsIsCheckedNull() || sourcePosition.IsChecked,
                sourcePosition.IsProcessingTypeNull() ? 0 : sourcePosition.ProcessingType, -1);
            state.WorkingPositions.AcceptChanges();

            foreach (MappingTreeItemsRow sourceItem in sourceTreeItems)
            {
                MappingTreeItemsRow item = state.MappingTreeItems.NewMappingTreeItemsRow();
                item.ItemArray = sourceItem.ItemArray;
                // The copied values still hold the copy's position and layer, so both are set to
                // the new ones.
                item.WorkingPositionID = position.ID;
                item.LayerType = (int)stateLayer.LayerType;
                if (!sourceItem.IsInputDatasetColumnIDNull())
                    item.InputDatasetColumnID = columnIDs[sourceItem.InputDatasetColumnID];
                if (!sourceItem.IsCalculatedFieldIDNull())
                    SetOrClear(GetCalculatedFieldID(stateLayer, mappingRule, sourceItem.CalculatedFieldID), id => item.CalculatedFieldID = id, item.SetCalculatedFieldIDNull);
                if (!sourceItem.IsLookUpRuleIDNull())
                    SetOrClear(GetLookUpRuleID(stateLayer, mappingRule, sourceItem.LookUpRuleID), id => item.LookUpRuleID = id, item.SetLookUpRuleIDNull);
                if (!sourceItem.IsPostProcessRuleIDNull())
                    SetOrClear(AddPostProcessRule(stateLayer, mappingRule, sourceItem.PostProcessRuleID), id => item.PostProcessRuleID = id, item.SetPostProcessRuleIDNull);
                state.MappingTreeItems.AddMappingTreeItemsRow(item);
            }

            // Expressions get new IDs; parents are added before their children.
            Dictionary<int, int> expressionIDs = new Dictionary<int, int>();
            List<FilterExpressionsRow> expressionsToAdd = new List<FilterExpressionsRow>(sourceExpressions);
            while (expressionsToAdd.Count > 0)
            {
                // Picks the first expression whose parent is absent, already added, or not in the
                // copy. With B (parent A) listed before A, A is added first, then B.
                FilterExpressionsRow sourceExpression = expressionsToAdd.First(expression => expression.IsGroupParentIDNull()
                    || expressionIDs.ContainsKey(expression.GroupParentID) || !sourceExpressions.Any(parent => parent.ID == expression.GroupParentID));
                expressionsToAdd.Remove(sourceExpression);

                FilterExpressionsRow expression = state.FilterExpressions.NewFilterExpressionsRow();
                expression.WorkingPositionID = position.ID;
                expression.LayerType = (int)stateLayer.LayerType;
                expression.RuleName = sourceExpression.RuleName;
                expression.RuleType = sourceExpression.RuleType;
                // A parent outside the copy leaves the new expression at the top level.
                if (!sourceExpression.IsGroupParentIDNull() && expressionIDs.ContainsKey(sourceExpression.GroupParentID))
                    expression.GroupParentID = expressionIDs[sourceExpression.GroupParentID];
                else
                    expression.SetGroupParentIDNull();
                state.FilterExpressions.AddFilterExpressionsRow(expression);
                // Recorded for later children and for the filter items below.
                expressionIDs[sourceExpression.ID] = expression.ID;
            }

            foreach (FilterExpressionItemsRow sourceFilterItem in sourceFilterItems)
            {
                FilterExpressionItemsRow filterItem = state.FilterExpressionItems.NewFilterExpressionItemsRow();
                CopyFieldsButID(sourceFilterItem, filterItem);
                // Filter items take every field but the ID, then their expression, layer and
                // column are remapped.
                filterItem.FilterExpressionID = expressionIDs[sourceFilterItem.FilterExpressionID];
                filterItem.LayerType = (int)stateLayer.LayerType;
                if (!sourceFilterItem.IsInputDatasetColumnIDNull())
                    filterItem.InputDatasetColumnID = columnIDs[sourceFilterItem.InputDatasetColumnID];
                state.FilterExpressionItems.AddFilterExpressionItemsRow(filterItem);
            }

            // Commits all added rows, including calculated fields, look-up rules and post-process
            // rules added on the way.
            state.AcceptChanges();
            // Cleared so later reads of the layer see the rows added here.
            stateLayer.CleanupCaches();
            // The pasted rule becomes the layer's active rule.
            stateLayer.SetActivePositionID(position.ID, false);
            stateLayer.ControllerState.NotifyPositionPasted();

            return new Response();
        }

        /// <summary>
        /// Copies every field but the ID, which the new row's table numbers itself.
        /// </summary>
        private static void CopyFieldsButID(DataRow sourceRow, DataRow row)
        {
            // Walks the source table's columns by name, so the target table needs a column of each
            // name.
            foreach (DataColumn column in sourceRow.Table.Columns)
            {
                if (column.ColumnName != "ID")
                    row[column.ColumnName] = sourceRow[column];
            }
        }

        /// <summary>
        /// A null ID clears the reference; any value sets it.
        /// </summary>
        private static void SetOrClear(int? id, Action<int> set, Action clear)
        {
            if (id.HasValue)
                set(id.Value);
            else
                clear();
        }

        /// <summary>
        /// The layer's calculated field of the same name, added from the copy when it lacks one.
        /// </summary>
        private static int? GetCalculatedFieldID(StateLayer stateLayer, RSTranslatorControllerStateDO mappingRule, int sourceID)
        {
            // Null when the copy has no such field, which makes the caller clear the reference.
            CalculatedFieldsRow sourceField = mappingRule.CalculatedFields.FirstOrDefault(field => field.RowState != DataRowState.Deleted && field.ID == sourceID);
            if (sourceField == null)
                return null;

            // A field of the same name is reused as it stands, even if its expression differs;
            // only otherwise is the copy's field added.
            CalculatedFieldsRow field = stateLayer.GetCalculatedFields().FirstOrDefault(layerField => layerField.ColumnName == sourceField.ColumnName)
                ?? stateLayer.ControllerState.StateDO.CalculatedFields.AddCalculatedFieldsRow((int)stateLayer.LayerType, sourceField.ColumnName, sourceField.Expression);
            return field.ID;
        }

        /// <summary>
        /// The layer's look-up rule adding the same field, added from the copy when it lacks one.
        /// </summary>
        private static int? GetLookUpRuleID(StateLayer stateLayer, RSTranslatorControllerStateDO mappingRule, int sourceID)
        {
            LookUpRulesRow sourceRule = mappingRule.LookUpRules.FirstOrDefault(rule => rule.RowState != DataRowState.Deleted && rule.ID == sourceID);
            if (sourceRule == null)
                return null;

            // Matched by the name of the field the rule adds, reusing the layer's rule and its
            // settings when one exists.
            LookUpRulesRow lookUpRule = stateLayer.GetLookUpRuleRows().FirstOrDefault(layerRule => layerRule.ColumnNameToAdd == sourceRule.ColumnNameToAdd)
                ?? stateLayer.ControllerState.StateDO.LookUpRules.AddLookUpRulesRow((int)stateLayer.LayerType, sourceRule.ColumnNameToAdd,
                    sourceRule.DataSourceBindingColumnName, sourceRule.LookUpKey, sourceRule.LookUpValue, sourceRule.LookUpSource, sourceRule.SourceType);
            return lookUpRule.ID;
        }

        /// <summary>
        /// A copy of the rule's post-process rule in the layer.
        /// </summary>
        private static int? AddPostProcessRule(StateLayer stateLayer, RSTranslatorControllerStateDO mappingRule, int sourceID)
        {
            PostProcessRulesRow sourceRule = mappingRule.PostProcessRules.FirstOrDefault(rule => rule.RowState != DataRowState.Deleted && rule.ID == sourceID);
            if (sourceRule == null)
                return null;

            // Never reused: each call adds a new row with the copy's values and this layer's type.
            PostProcessRulesRow postProcessRule = stateLayer.ControllerState.StateDO.PostProcessRules.NewPostProcessRulesRow();
            CopyFieldsButID(sourceRule, postProcessRule);
            postProcessRule.LayerType = (int)stateLayer.LayerType;
            stateLayer.ControllerState.StateDO.PostProcessRules.AddPostProcessRulesRow(postProcessRule);
            return postProcessRule.ID;
        }
    }
}
