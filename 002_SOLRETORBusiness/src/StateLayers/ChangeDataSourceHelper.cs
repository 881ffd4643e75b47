/*
 * Rebinds a state layer to a new input data source while keeping as much of its mapping work as it
 * can. ReloadInputDataSetColumns drives the whole process. It snapshots the layer's tree items and
 * filter items, then rewrites calculated fields, look-up rules and post-processing rules by column
 * name. It records, for each column-mapped tree item, expression tree item and filter item, which
 * column name it should bind to afterwards. It then clears and reloads the input storage, rebuilds
 * the columns and matches the recorded names against the new columns to restore IDs and rewrite
 * expressions; old column IDs are turned into names before the clear, so that order cannot change.
 */
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using SOLRETOR.Data;
using SOLRETOR.Common.Helpers;
using SOLRETOR.Data.Enums;
using SOLRETOR.Business.GlobalCustomBuckets;
using SOLRETOR.Business.Helpers;
using SOLRETOR.Business.Configuration;
using System.Text.RegularExpressions;

namespace SOLRETOR.Business.StateLayers
{
    public class ChangeDataSourceHelper
    {
        /// <summary>
        /// Storage already filled from the new source; only its column names are read, in the
        /// constructor.
        /// </summary>
        RSTranslatorInputDataStorage inputDataStorage;

        /// <summary>
        /// Format string whose {0} receives the old column name; for example, Cost becomes
        /// !!!DELETED (was 'Cost')!!!. It is used wherever an expression refers to a column that
        /// neither exists in the new source nor has a replacement.
        /// </summary>
        string REPLACEMENT_PLACEHOLDER = "!!!DELETED (was '{0}')!!!";

        #region Constructor

        public ChangeDataSourceHelper(StateLayer stateLayer, ConnectionParams newConnectionParams, RSTranslatorInputDataStorage newInputDataStorage)
        {
            inputDataStorage = newInputDataStorage;
            // Column names of the new source, captured up front. The record steps check them to
            // decide which old bindings can be restored after the reload.
            newColumnNames = this.inputDataStorage.GetColumnNames();

            this.newConnectionParams = newConnectionParams;

            this.stateLayer = stateLayer;

            listOfIdAndValuesForTreeItems = new List<IDAndValuesForTreeItems>();
            listOfExpressionsForTreeItems = new List<ExpressionTreeItemData>();
            listOfIDAndValuesForFilterItems = new List<IDAndValuesForFilterItems>();

            filterItems = new List<RSTranslatorControllerStateDO.FilterExpressionItemsRow>();
        }

        #endregion

        StateLayer stateLayer;

        /// <summary>
        /// Snapshot of the mapping tree items of every position, rebuilt on each
        /// MakeListsOfNewValues call.
        /// </summary>
        List<RSTranslatorControllerStateDO.MappingTreeItemsRow> mappedTreeItems;
        /// <summary>
        /// Snapshot of the filter items of every filter expression. These rows are deleted in
        /// SetMappedItemsToNull and recreated in RemapAllItems.
        /// </summary>
        List<RSTranslatorControllerStateDO.FilterExpressionItemsRow> filterItems;

        ConnectionParams newConnectionParams;

        /// <summary>
        /// Restore plans gathered before the storage is cleared and applied by RemapAllItems after
        /// the new columns exist.
        /// </summary>
        List<IDAndValuesForTreeItems> listOfIdAndValuesForTreeItems;
        List<ExpressionTreeItemData> listOfExpressionsForTreeItems;
        List<IDAndValuesForFilterItems> listOfIDAndValuesForFilterItems;
        List<string> newColumnNames;

        /// <summary>
        /// Value holds the column name the tree item should bind to once the new columns are
        /// created.
        /// </summary>
        class IDAndValuesForTreeItems
        {
            public string Value;
            public int TreeItemID;
            public int WorkingPositionID;
        }

        /// <summary>
        /// Positions and lengths refer to the expression text as it was when scanned.
        /// HandleExpressionsInTreeItems replays them in order with a running shift.
        /// </summary>
        class ExpressionColumnReference
        {
            public ExpressionColumnReference(int sourceColumnID, string sourceColumnName, int columnNameStartPosition, int columnNameLength)
            {
                SourceColumnID = sourceColumnID;
                SourceColumnName = sourceColumnName;
                ColumnNameStartPosition = columnNameStartPosition;
                ColumnNameLength = columnNameLength;
            }

            public int SourceColumnID { get; private set; }
            public string SourceColumnName { get; private set; }
            public int ColumnNameStartPosition { get; private set; }
            public int ColumnNameLength { get; private set; }
        }

        class ExpressionTreeItemData
        {
            public ExpressionTreeItemData(int itemID, int workingPositionID, string expressionName, List<ExpressionColumnReference> expressionReferences)
            {
                ItemID = itemID;
                WorkingPositionID = workingPositionID;
                ExpressionName = expressionName;
                ExpressionReferences = expressionReferences;
            }

            public int ItemID { get; private set; }
            public int WorkingPositionID { get; private set; }
            public string ExpressionName { get; private set; }
            public List<ExpressionColumnReference> ExpressionReferences { get; private set; }
        }

        /// <summary>
        /// FilterValue holds the column name used to find the new column. RealValue holds the
        /// item's own filter value, possibly rewritten for renamed columns.
        /// </summary>
        class IDAndValuesForFilterItems
        {
            public int FilterExpressionItemID;
            public long FilterTypeID;
            public string FilterValue;
            public string RealValue;
            public string FilterOperation;
            public int FilterExpressionID;
            public string FilterExpressionType;
            public bool IsAddQuotes;
        }

        /// <summary>
        /// Order matters. Every step up to SetMappedItemsToNull reads the old column rows to turn
        /// IDs into names, and those rows vanish when the storage is cleared. The custom bucket
        /// reload items are likewise gathered before the clear and applied only after the new
        /// columns exist.
        /// </summary>
        public void ReloadInputDataSetColumns(List<UpdateMappingDescriptor> affectedEntities, Dictionary<string, string> replaceDic)
        {
            MakeListsOfNewValues();

            // Afterwards replaceDic maps an old column name of this layer to its new name.
            replaceDic = SelectItemsForCurrentLayer(replaceDic);

            UpdateCalculatedFields(affectedEntities, replaceDic);
            UpdateLookUpRules(affectedEntities, replaceDic);
            UpdatePostProcessingRules(affectedEntities, replaceDic);

            var customBucketReloadItems = stateLayer.ControllerState.CustomBucketsController.GetInputColumnsRelatedCustomBucketsReloadItemsList(stateLayer, replaceDic, true);
            
            SetMappedItemsToNull(replaceDic);

            this.stateLayer.InputDataStorage.Clear();

            this.stateLayer.LayerConfiguration.ConnectionString = this.newConnectionParams.ConnectionString;
            this.stateLayer.LayerConfiguration.InputSourceDataType = ConnectionParams.GetConnectionTypeName(this.newConnectionParams.ConnectionType);

            // The layer's configuration is pointed at the new connection before loading, and the
            // positions table name is reset to empty.
            this.stateLayer.LayerConfiguration.PositionsTableName = String.Empty;
            this.stateLayer.LayerConfiguration.IsPathToInputSourceFileRelative = RelativePathHelper.IsPathRelative(this.stateLayer.LayerConfiguration.ConnectionString);

            InputDataStorageFillingHelper inputDataStorageFillingHelper = new InputDataStorageFillingHelper();
            inputDataStorageFillingHelper.LoadDataFromInputSource(this.newConnectionParams, string.Empty, RSTranslatorConfiguration.Instance[this.stateLayer.LayerType].RowsLimit, this.stateLayer.InputDataStorage, this.stateLayer.LayerConfiguration);
            
            this.stateLayer.CreateInputDataSetColumns(true);

            // Runs only after CreateInputDataSetColumns, because it looks up the rebuilt column
            // rows by name to get their new IDs.
            RemapAllItems(replaceDic);

            stateLayer.ControllerState.CustomBucketsController.ReloadInputColumnsRelatedCustomBucketItems(stateLayer, customBucketReloadItems);

            // The undo history is cleared once the layer has been rebuilt on the new columns.
            this.stateLayer.ControllerState.UndoRedoManager.Clear();
            this.stateLayer.ControllerState.MarkAsDirtyAndNotifyInputColumnsChanged();
        }

        /// <summary>
        /// Selects the items for current layer. from the original replaceDictionary,
        /// </summary>
        /// <param name="replaceDic">replace dictionary with table and column keys</param>
        Dictionary<string, string> SelectItemsForCurrentLayer(Dictionary<string, string> replaceDic)
        {
            // Keys are "table\column" paths. Only keys whose table part equals this layer's
            // display name are kept. Each kept entry is stored under the last segment of its value
            // and maps to the key's column part; the value's table part is not checked. For
            // example, with the layer named Holdings, "Holdings\Price" → "Sheet\Cost" gives
            // ["Cost"] = "Price". A key without a backslash uses the whole key as both table and
            // column. Two values with the same last segment overwrite each other.
            var newDictionary = new Dictionary<string, string>();

            string currentLayerLayerDisplayName = this.stateLayer.GetLayerDisplayName();
            foreach (var key in replaceDic.Keys)
            {
                var tableName = key.Split('\\').First();
                var columnName = key.Split('\\').Last();

                if (tableName == currentLayerLayerDisplayName)
                {
                    newDictionary[replaceDic[key].Split('\\').Last()] = columnName;
                }
            }
            return newDictionary;
        }

        /// <summary>
        /// Makes the lists of new values -> if there are THE SAME ELEMENTS, REM: The input dataset columns, the Control Output tree, the Filter tree. 
        /// REM: = it so may happen that there are NO THESE ELEMENTS!
        /// </summary>
        void MakeListsOfNewValues()
        {
            List<int> positionIDs = new List<int>();
            foreach (var p in this.stateLayer.GetPositions())
            {
                positionIDs.Add(p.ID);
            }


            this.mappedTreeItems = new List<RSTranslatorControllerStateDO.MappingTreeItemsRow>();
            foreach (int id in positionIDs)
            {
                foreach (RSTranslatorControllerStateDO.MappingTreeItemsRow treeItem in this.stateLayer.GetMappingTreeItemsByPositionID(id))
                {
                    this.mappedTreeItems.Add(treeItem);
                }
            }

            foreach (var filterExpression in this.stateLayer.GetFilterExpressions())
            {
                // ToList copies each batch of filter items, so the later deletions in
                // SetMappedItemsToNull do not disturb this enumeration.
                foreach (var filterItem in this.stateLayer.GetFilterItemsByExpressionID(filterExpression.ID).ToList())
                {
                    this.filterItems.Add(filterItem);
                }
            }


        }

        void SetMappedItemsToNull(Dictionary<string, string> replaceDic)
        {
            foreach (RSTranslatorControllerStateDO.MappingTreeItemsRow mappingTreeItem in this.mappedTreeItems)
            {
                // Only items whose TreeItemMappingType is 0 hold a column ID. Every item, whatever
                // its type, is still checked for an expression below.
                if (mappingTreeItem.TreeItemMappingType == 0)
                {
                    AddColumnMappedTreeItem(mappingTreeItem, replaceDic);

                    //should be set null here! because otherwise we get into trouble... not only we'll get the same value a few times, but 
                    //the combox in which col should be selected will be emty and the update would not be able to find the pos. and tree item
                    mappingTreeItem.SetInputDatasetColumnIDNull();

                }

                CheckExpressionInMappingTreeItem(mappingTreeItem);

            }

            foreach (RSTranslatorControllerStateDO.FilterExpressionItemsRow filterItemRow in this.filterItems)
            {
                // Rows already deleted or detached are skipped, since their field values can no
                // longer be read. Each live item is recorded and then deleted; only recorded items
                // are recreated later.
                if (filterItemRow.RowState != DataRowState.Deleted && filterItemRow.RowState != DataRowState.Detached)
                {
                    MakeListOfFilterItems(filterItemRow, replaceDic);
                    this.stateLayer.ControllerState.DeleteFilterExpressionItem(this.stateLayer, filterItemRow.ID, false);
                }
            }
        }

        /// <summary>
        /// Stores the expression's column references, which were resolved against the old columns,
        /// so HandleExpressionsInTreeItems can rewrite names that are gone after the reload.
        /// </summary>
        void CheckExpressionInMappingTreeItem(RSTranslatorControllerStateDO.MappingTreeItemsRow mappingTreeItem)
        {
            var expressionColumnReferences = GetColumnRefsInMappingTreeItem(mappingTreeItem);
            if (expressionColumnReferences == null)
                return;

            if (expressionColumnReferences.Count == 0)
                return;

            listOfExpressionsForTreeItems.Add(new ExpressionTreeItemData(mappingTreeItem.ID, mappingTreeItem.WorkingPositionID, mappingTreeItem.TreeItemValue, expressionColumnReferences));
        }

        List<ExpressionColumnReference> GetColumnRefsInMappingTreeItem(RSTranslatorControllerStateDO.MappingTreeItemsRow mappingTreeItemsRow)
        {
            if (mappingTreeItemsRow.TreeItemMappingType != (int)PositionDataTreeItemMappingType.Expression || mappingTreeItemsRow.IsTreeItemValueNull())
            {
                return null;
            }

            return GetColumnRefsExpression(mappingTreeItemsRow.TreeItemValue);
        }

        /// <summary>
        /// Scans the expression for each current column name and keeps only occurrences that stand
        /// as whole names. An occurrence is rejected if IsPartOfAnoterName finds it inside another
        /// existing column name. It is also rejected if the character before or after it is a
        /// letter or digit. For example, in "[Price]*2" the name Price at 1 is kept, because '['
        /// and ']' surround it. Underscore is not a letter or digit, so the separate name check
        /// handles cases like ab inside ab_1. An empty column name makes AllIndexesOf throw.
        /// </summary>
        List<ExpressionColumnReference> GetColumnRefsExpression(string expression)
        {
            var expressionColumnReferences = new List<ExpressionColumnReference>();
            var columnList = this.stateLayer.GetInputDatasetColumns();
            var columnNameList = columnList.Select(o => o.ColumnName).ToList();
            foreach (var column in columnList)
            {
                string columnName = column.ColumnName;
                //ex: expression = "ab_1" columnName = "ab". This would match. but here ab_1 is in the expression, not "ab".
                foreach (int columnNameStartPosition in this.AllIndexesOf(expression, columnName))
                {
                    if (IsPartOfAnoterName(columnName, expression, columnNameStartPosition, columnNameList))
                        continue;

                    bool matchedFlag = false;


                    if (columnNameStartPosition == 0 && expression.Length == columnName.Length)
                        matchedFlag = true;
                    //expression begins with columnName followed by a non-alphanumeric character
                    else if (columnNameStartPosition == 0 && expression.Length > columnName.Length && !char.IsLetterOrDigit(expression[columnName.Length]))
                        matchedFlag = true;
                    //expression ends with columnName preceded by a non-alphanumeric character
                    else if (columnNameStartPosition > 0 && expression.Length == columnName.Length + columnNameStartPosition && !char.IsLetterOrDigit(expression[columnNameStartPosition - 1]))
                        matchedFlag = true;
                    //columnName is in the middle of the expression
                    else
                    {
                        // This branch also catches a match at position 0 that is followed by a
                        // letter or digit. There previousCharPosition is 0, which is the name's
                        // own first character, so a name starting with a letter or digit is
                        // rejected here.
                        int columnNameEndPosition = columnNameStartPosition + columnName.Length;
                        int previousCharPosition = columnNameStartPosition == 0 ? 0 : columnNameStartPosition - 1;
                        if (columnNameEndPosition < expression.Length && !char.IsLetterOrDigit(expression[previousCharPosition]) && !char.IsLetterOrDigit(expression[columnNameEndPosition]))
                            matchedFlag = true;
                    }

                    if (matchedFlag)
                    {
                        expressionColumnReferences.Add(new ExpressionColumnReference(column.ID, column.ColumnName, columnNameStartPosition, column.ColumnName.Length));
                    }
                }
            }

            return expressionColumnReferences;
        }

        /// <summary>
        /// Lazy iterator, so the empty-value exception is raised on first enumeration, not when the
        /// method is called. Each search resumes after the previous match, so overlapping matches
        /// are not returned: "aa" in "aaa" yields only 0.
        /// </summary>
        IEnumerable<int> AllIndexesOf(string str, string value)
        {
            if (String.IsNullOrEmpty(value))
                throw new ArgumentException("the string to find may not be empty", "value");
            int index = 0;
            while (true)
            {
                index = str.IndexOf(value, index);
                if (index == -1)
                    break;
                yield return index;
                index += value.Length;
            }
        }

        /// <summary>
        /// Finds the enclosing word around the match: bracketed text first, then a \W-delimited
        /// word. It reports true only when that word differs from columnName and is itself an
        /// existing column. For columns ab and ab_1 with expression "ab_1+2", the match of ab at 0
        /// sits in the word ab_1, so it is skipped. If neither search finds anything, it throws.
        /// This happens, for example, when a name with a non-word character appears outside
        /// brackets.
        /// </summary>
        bool IsPartOfAnoterName(string columnName, string expression, int expressionIndex, List<string> columnNameList)
        {
            //search between brackets
            string foundColumnName = FindComplexColumnNameWithWord(columnName, expression, expressionIndex);

            //search whole word
            if (foundColumnName == string.Empty)
                foundColumnName = FindSimpleColumnNameWithWord(columnName, expression, expressionIndex);

            if (foundColumnName == string.Empty)
                throw new Exception("Target word should be present.");

            if (foundColumnName == columnName || !columnNameList.Contains(foundColumnName))
                return false;

            return true;
        }

        string FindComplexColumnNameWithWord(string wordToSearch, string expression, int expressionIndex)
        {
            // Takes the text between the nearest '[' at or before the index and the nearest ']' at
            // or after it. These need not form one pair. In "[a]+b+[c]", b yields "a]+b+[c". Such
            // text is not a column name, so the caller treats it as no other name.
            int lastBracketPosition = expression.LastIndexOf('[', expressionIndex);
            int firstBracketPosition = expression.IndexOf(']', expressionIndex);
            // it is considered inside brackets constructions only if brackets are around wordToSearch
            if (lastBracketPosition == -1 || firstBracketPosition == -1)
            {
                return string.Empty;
            }
            else
            {
                var complexColumnNameType = new char[firstBracketPosition - lastBracketPosition - 1];
                expression.CopyTo(lastBracketPosition + 1, complexColumnNameType, 0, firstBracketPosition - lastBracketPosition - 1);
                return new String(complexColumnNameType);
            }
        }

        string FindSimpleColumnNameWithWord(string wordToSearch, string expression, int expressionIndex)
        {
            // \W splits on every character outside letters, digits and underscore, so a name like
            // ab_1 stays one word. The first distinct word containing the target whose occurrence
            // spans the index is returned.
            var words = Regex.Split(expression, @"\W", RegexOptions.IgnoreCase).ToList();
            var wordsContainingTarget = words.Where(o => o.Contains(wordToSearch)).Distinct();
            foreach (string wordContainingTarget in wordsContainingTarget)
            {
                foreach (int wordStartPosition in this.AllIndexesOf(expression, wordContainingTarget))
                {
                    if (wordStartPosition <= expressionIndex && expressionIndex < wordStartPosition + wordContainingTarget.Length)
                    {
                        return wordContainingTarget;
                    }
                }
            }
            return string.Empty;
        }

        void UpdateCalculatedFields(List<UpdateMappingDescriptor> affectedEntities, Dictionary<string, string> replaceDic)
        {
            // Only descriptors of the calculated-field type are handled. Each SourceField is an
            // old column name looked up in the narrowed replaceDic. The change notification is
            // raised at most once.
            var columnChanges = affectedEntities.Where(e => e.CleaningType == SynchronizationMappingCleaningType.CalculatedFieldMapping).ToList();
            bool anyFieldUpdated = false;
            foreach (var changedColumn in columnChanges)
            {
                var columnName = changedColumn.SourceField;
                foreach (var calculatedFieldsRow in this.stateLayer.GetCalculatedFieldsReferredToInputColumn(columnName))
                {
                    RemoveColumnNameFromCalculatedField(calculatedFieldsRow, columnName, replaceDic);
                    anyFieldUpdated = true;
                }
            }

            if (anyFieldUpdated)
            {
                this.stateLayer.ControllerState.NotifyCalculatedFieldsChanged();
            }
        }

        void UpdateLookUpRules(List<UpdateMappingDescriptor> affectedEntities, Dictionary<string, string> replaceDic)
        {
            var columnChanges = affectedEntities.Where(e => e.CleaningType == SynchronizationMappingCleaningType.LookUpRuleMapping).ToList();
            bool someChange = false;

            foreach (var changedColumn in columnChanges)
            {
                var columnName = changedColumn.SourceField;
                var rules = this.stateLayer.GetLookUpRuleRowsReferredToInputColumn(columnName);
                foreach (var lookUpRulesRow in rules)
                {

                    // A missing or empty replacement deletes the rule. Otherwise the rule is
                    // rebound to the new column name. Either case counts as a change for the
                    // single notification below.
                    string replacement = replaceDic.Keys.Contains(columnName) ? replaceDic[columnName] : string.Empty;
                    if (string.IsNullOrEmpty(replacement))
                    {
                        this.stateLayer.DeleteLookUpRule(lookUpRulesRow.ID, false);
                    }
                    else
                    {
                        lookUpRulesRow.DataSourceBindingColumnName = replacement;
                    }
                    someChange = true;
                }
            }

            if (someChange)
            {
                this.stateLayer.ControllerState.NotifyLookUpRulesChanged();
            }

        }

        void UpdatePostProcessingRules(List<UpdateMappingDescriptor> affectedEntities, Dictionary<string, string> replaceDic)
        {
            var columnChanges = affectedEntities.Where(e => e.CleaningType == SynchronizationMappingCleaningType.PostProcessRulesMapping).ToList();
            bool someChange = false;

            foreach (var changedColumn in columnChanges)
            {
                var columnName = changedColumn.SourceField;
                var rules = this.stateLayer.GetPostProcessingRulesReferredToInputColumn(columnName);
                foreach (var postProcessingRule in rules)
                {

                    // Post-processing rules follow the same choice: delete without a replacement,
                    // otherwise rewrite the column name inside the rule's expression.
                    string replacement = replaceDic.Keys.Contains(columnName) ? replaceDic[columnName] : string.Empty;
                    if (string.IsNullOrEmpty(replacement))
                    {
                        this.stateLayer.PostProcessRulesManager.DeletePostProcessRuleByID(postProcessingRule.ID, false);
                    }
                    else
                    {
                        var parser = new RegexExpressionParser();
                        postProcessingRule.Expression = parser.UpdateExpression(postProcessingRule.Expression, columnName, replacement);
                    }
                    someChange = true;
                }
            }

            if (someChange)
            {
                this.stateLayer.ControllerState.NotifyLookUpRulesChanged();
            }
        }

        void RemoveColumnNameFromCalculatedField(RSTranslatorControllerStateDO.CalculatedFieldsRow field, string columnName, Dictionary<string, string> replaceDic)
        {
            var newColumnName = replaceDic.Keys.Contains(columnName) ? replaceDic[columnName] : string.Empty;
            // Without a replacement the name is swapped for the deleted placeholder. Either way only
            // whole names change, not names inside longer ones.
            if (string.IsNullOrEmpty(newColumnName))
            {
                newColumnName = string.Format(this.REPLACEMENT_PLACEHOLDER, columnName);
            }
            field.Expression = new RegexExpressionParser().UpdateExpression(field.Expression, columnName, newColumnName);
        }

        /// <summary>
        /// Rows with no column ID are left alone. Otherwise the old column's name is resolved now,
        /// while the old columns still exist. The item is recorded only if the new source has the
        /// old name or its replacement, and the replacement wins when both are present. With Cost →
        /// Price and both present, Value is Price. If neither is present, nothing is recorded, and
        /// the item stays unmapped after its ID is nulled.
        /// </summary>
        void AddColumnMappedTreeItem(RSTranslatorControllerStateDO.MappingTreeItemsRow mappingTreeItemsRow, Dictionary<string, string> replaceDic)
        {
            if (mappingTreeItemsRow.IsInputDatasetColumnIDNull())
            {
                return;
            }


            int oldInputDatasetColumnID = mappingTreeItemsRow.InputDatasetColumnID;
            string oldValue = this.stateLayer.GetInputDatasetColumn(oldInputDatasetColumnID).ColumnName;
            string newValue = string.Empty;
            if (replaceDic.Keys.Contains(oldValue))
            {
                newValue = replaceDic[oldValue];
            }

            if (this.newColumnNames.Contains(oldValue) || this.newColumnNames.Contains(newValue))
            {
                IDAndValuesForTreeItems newValueAndID = new IDAndValuesForTreeItems();
                newValueAndID.Value = oldValue;
                if (this.newColumnNames.Contains(newValue))
                {
                    newValueAndID.Value = newValue;
                }
                newValueAndID.TreeItemID = mappingTreeItemsRow.ID;
                newValueAndID.WorkingPositionID = mappingTreeItemsRow.WorkingPositionID;
                listOfIdAndValuesForTreeItems.Add(newValueAndID);
            }
        }

        /// <summary>
        /// Uses the same old-or-replacement choice as tree items. Unrecorded filter items are gone
        /// for good, because the caller deletes every live row after this.
        /// </summary>
        void MakeListOfFilterItems(RSTranslatorControllerStateDO.FilterExpressionItemsRow filterItemRow, Dictionary<string, string> replaceDic)
        {
            int inputDatasetColumnID = filterItemRow.InputDatasetColumnID;
            string oldValue = this.stateLayer.GetInputDatasetColumn(inputDatasetColumnID).ColumnName;
            string newValue = string.Empty;
            if (replaceDic.Keys.Contains(oldValue))
            {
                newValue = replaceDic[oldValue];
            }

            IDAndValuesForFilterItems currentValueAndID = null;

            if (this.newColumnNames.Contains(oldValue) || this.newColumnNames.Contains(newValue))
            {
                currentValueAndID = new IDAndValuesForFilterItems();
                currentValueAndID.FilterExpressionItemID = filterItemRow.ID;
                currentValueAndID.FilterTypeID = filterItemRow.FilterTypeID;
                currentValueAndID.FilterValue = oldValue;
                if (this.newColumnNames.Contains(newValue))
                {
                    currentValueAndID.FilterValue = newValue;
                }
                currentValueAndID.FilterOperation = filterItemRow.FilterOperation;
                currentValueAndID.FilterExpressionID = filterItemRow.FilterExpressionID;
                currentValueAndID.RealValue = filterItemRow.FilterValue;
                // Optional columns are checked for null before reading. A null IsAddQuotes leaves
                // the default false.
                currentValueAndID.FilterExpressionType = (filterItemRow.IsFilterExpressionTypeNull() ? string.Empty : filterItemRow.FilterExpressionType);
                if (!filterItemRow.IsIsAddQuotesNull())
                {
                    currentValueAndID.IsAddQuotes = filterItemRow.IsAddQuotes;
                }
                CheckExpressionInFilterExpressionItem(filterItemRow, currentValueAndID, replaceDic);
                listOfIDAndValuesForFilterItems.Add(currentValueAndID);
            }
        }

        /// <summary>
        /// Acts only on items whose FilterTypeID equals the constant below. It finds references to
        /// old columns in the filter value and rewrites each one that has a replacement, then
        /// stores the result as RealValue for the recreated row.
        /// </summary>
        void CheckExpressionInFilterExpressionItem(RSTranslatorControllerStateDO.FilterExpressionItemsRow filterItemRow, IDAndValuesForFilterItems currentValueAndID, Dictionary<string, string> replaceDic)
        {
            var parser = new RegexExpressionParser();
            const int expressionWithPlaceholdersFilterTypeID = 2;
            if (filterItemRow.FilterTypeID != expressionWithPlaceholdersFilterTypeID)
                return;

            var expressionColumnReferences = GetColumnRefsExpression(filterItemRow.FilterValue);

            if (expressionColumnReferences == null || expressionColumnReferences.Count == 0)
                return;

            string expression = filterItemRow.FilterValue;
            foreach (var expressionColumnReference in expressionColumnReferences)
            {
                if (replaceDic.Keys.Contains(expressionColumnReference.SourceColumnName))
                {
                    expression = parser.UpdateExpression(expression, expressionColumnReference.SourceColumnName, replaceDic[expressionColumnReference.SourceColumnName]);
                }
            }
            if (currentValueAndID != null)
            {
                currentValueAndID.RealValue = expression;
            }
            else
            {
                var existingColumnName = this.stateLayer.GetInputDatasetColumn(filterItemRow.InputDatasetColumnID).ColumnName;
                currentValueAndID = new IDAndValuesForFilterItems();
                currentValueAndID.FilterExpressionItemID = filterItemRow.ID;
                currentValueAndID.FilterTypeID = filterItemRow.FilterTypeID;
                currentValueAndID.FilterValue = existingColumnName;
                currentValueAndID.FilterOperation = filterItemRow.FilterOperation;
                currentValueAndID.FilterExpressionID = filterItemRow.FilterExpressionID;
                currentValueAndID.RealValue = expression;
                currentValueAndID.FilterExpressionType = (filterItemRow.IsFilterExpressionTypeNull() ? string.Empty : filterItemRow.FilterExpressionType);
                if (!filterItemRow.IsIsAddQuotesNull())
                {
                    currentValueAndID.IsAddQuotes = filterItemRow.IsAddQuotes;
                }
            }
        }

        #region remapping of all items    

        /// <summary>
        /// Runs against the rebuilt columns. Each recorded tree item whose Value equals a column
        /// name gets that column's new ID. Each recorded filter item whose FilterValue matches is
        /// recreated with the new ID and its kept values.
        /// </summary>
        void RemapAllItems(Dictionary<string, string> replaceDic)
        {
            var columnList = this.stateLayer.GetInputDatasetColumns();

            foreach (RSTranslatorControllerStateDO.InputDatasetColumnsRow column in columnList)
            {

                foreach (IDAndValuesForTreeItems currentTreeItem in listOfIdAndValuesForTreeItems)
                {
                    if (column.ColumnName == currentTreeItem.Value)
                    {
                        int treeItemID = column.ID;
                        var treeItem = this.stateLayer.GetMappingTreeItemByPositionIDAndItemID(currentTreeItem.WorkingPositionID, currentTreeItem.TreeItemID);
                        treeItem.InputDatasetColumnID = treeItemID;
                    }
                }

                foreach (IDAndValuesForFilterItems currentFilterItem in listOfIDAndValuesForFilterItems)
                {
                    if (column.ColumnName == currentFilterItem.FilterValue)
                    {
                        this.stateLayer.AddNewFilterExpressionItemsRow(column.ID, currentFilterItem.FilterTypeID, currentFilterItem.RealValue, currentFilterItem.FilterExpressionID, currentFilterItem.IsAddQuotes, currentFilterItem.FilterOperation, currentFilterItem.FilterExpressionType);
                    }
                }
            }

            HandleExpressionsInTreeItems(replaceDic);
        }

        /// <summary>
        /// References are replayed in text order, because each replacement shifts later positions
        /// by the length difference. For example, in "Cost*Qty" with Cost → Price and no
        /// replacement for Qty, Cost at 0 becomes Price and the shift becomes 1. Qty, recorded at
        /// 5, is then replaced at 6 with the placeholder. Names still present among the new columns
        /// are left unchanged.
        /// </summary>
        void HandleExpressionsInTreeItems(Dictionary<string, string> replaceDic)
        {

            var columnList = this.stateLayer.GetInputDatasetColumns();
            foreach (var expressionTreeItemData in this.listOfExpressionsForTreeItems)
            {
                int shiftForReplacedColumnNames = 0;
                string expression = expressionTreeItemData.ExpressionName;
                //we need to resort the columns as they are stored not in the order they appear in expressesson but by column Id;
                foreach (var columnReference in expressionTreeItemData.ExpressionReferences.OrderBy(item => item.ColumnNameStartPosition))
                {
                    var oldColumnName = columnReference.SourceColumnName;
                    if (columnList.Where(item => item.ColumnName == oldColumnName).FirstOrDefault() != null)
                    {
                        continue; //no update needed as the old column exists.
                    }
                    string columnName = string.Format(this.REPLACEMENT_PLACEHOLDER, oldColumnName);
                    if (replaceDic.Keys.Contains(oldColumnName))
                    {
                        columnName = replaceDic[oldColumnName];
                    }

                    expression = expression.Remove(columnReference.ColumnNameStartPosition + shiftForReplacedColumnNames, columnReference.ColumnNameLength).Insert(columnReference.ColumnNameStartPosition + shiftForReplacedColumnNames, columnName);
                    shiftForReplacedColumnNames += columnName.Length - oldColumnName.Length;
                }

                var treeItem = this.stateLayer.GetMappingTreeItemByPositionIDAndItemID(expressionTreeItemData.WorkingPositionID, expressionTreeItemData.ItemID);
                treeItem.TreeItemValue = expression;
            }
        }
        #endregion
    }
}
