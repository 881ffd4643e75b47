using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Text.RegularExpressions;
using SOLRETOR.Business.GlobalCustomBuckets;
using SOLRETOR.Business.Helpers;
using SOLRETOR.Common.Helpers;
using SOLRETOR.Common.Logger;
using SOLRETOR.Data;
using SOLRETOR.Data.Enums;
using SOLRETOR.Business.Core.UndoRedo;

namespace SOLRETOR.Business
{
    public class ChangeDataSourceHelper
    {
        private RSTranslatorInputDataStorage inputDataStorage;
        private RSTranslatorControllerState controllerState;
        private List<RSTranslatorControllerStateDO.MappingTreeItemsRow> mappedTreeItems;
        private List<RSTranslatorControllerStateDO.FilterExpressionItemsRow> filterItems;
        private ConnectionParams newConnectionParams;
        private List<IDAndValuesForTreeItems> listOfIdAndValuesForTreeItems;
        private List<ExpressionTreeItemData> listOfExpressionsForTreeItems;
        private List<IDAndValuesForFilterItems> listOfIDAndValuesForFilterItems;
        private List<string> newColumnNames;
        private string REPLACEMENT_PLACEHOLDER = "!!!DELETED (was '{0}')!!!";

        private class IDAndValuesForTreeItems
        {
            public string Value;
            public int TreeItemID;
            public int WorkingPositionID;
        }

        private class IDAndValuesForFilterItems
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

        private class ExpressionColumnReference
        {
            public ExpressionColumnReference(int sourceColumnID, string sourceColumnName, int columnNameStartPosition, int columnNameLength)
            {
                SourceColumnID = sourceColumnID;
                SourceColumnName = sourceColumnName;
                ColumnNameStartPosition = columnNameStartPosition;
                ColumnNameLength = columnNameLength;
            }

            public int SourceColumnID
            {
                get;
                private set;
            }

            public string SourceColumnName
            {
                get;
                private set;
            }

            public int ColumnNameStartPosition
            {
                get;
                private set;
            }

            public int ColumnNameLength
            {
                get;
                private set;
            }
        }

        private class ExpressionTreeItemData
        {
            public ExpressionTreeItemData(int itemID, int workingPositionID, string expressionName, List<ExpressionColumnReference> expressionReferences)
            {
                ItemID = itemID;
                WorkingPositionID = workingPositionID;
                ExpressionName = expressionName;
                ExpressionReferences = expressionReferences;
            }

            public int ItemID
            {
                get;
                private set;
            }

            public int WorkingPositionID
            {
                get;
                private set;
            }

            public string ExpressionName
            {
                get;
                private set;
            }

            public List<ExpressionColumnReference> ExpressionReferences
            {
                get;
                private set;
            }
        }

        public ChangeDataSourceHelper(RSTranslatorControllerState controllerState, ConnectionParams newConnectionParams, RSTranslatorInputDataStorage newInputDataStorage)
        {
            inputDataStorage = newInputDataStorage;
            newColumnNames = inputDataStorage.GetColumnNames();
            this.newConnectionParams = newConnectionParams;
            this.controllerState = controllerState;
            listOfIdAndValuesForTreeItems = new List<IDAndValuesForTreeItems>();
            listOfExpressionsForTreeItems = new List<ExpressionTreeItemData>();
            listOfIDAndValuesForFilterItems = new List<IDAndValuesForFilterItems>();
            filterItems = new List<RSTranslatorControllerStateDO.FilterExpressionItemsRow>();
        }

        /// <summary>
        /// Make the lists with mappedItems and FilterItems
        /// </summary>
        private void MakeListsOfNewValues()
        {
            List<int> workingPositionList = new List<int>();
            foreach (RSTranslatorControllerStateDO.WorkingPositionsRow workingPosition in controllerState.StateDO.WorkingPositions)
            {
                workingPositionList.Add(workingPosition.ID);
            }
            mappedTreeItems = new List<RSTranslatorControllerStateDO.MappingTreeItemsRow>();
            foreach (int workingPosidtionID in workingPositionList)
            {
                foreach (RSTranslatorControllerStateDO.MappingTreeItemsRow mappedItems in controllerState.GetAlreadyMappedItemsByPositionID(workingPosidtionID))
                {
                    mappedTreeItems.Add(mappedItems);
                }
            }
            foreach (RSTranslatorControllerStateDO.FilterExpressionsRow filterExpr in controllerState.GetFilterExpressions())
            {
                foreach (RSTranslatorControllerStateDO.FilterExpressionItemsRow filterItem in controllerState.GetFilterItemsByExpressionID(filterExpr.ID).ToList())
                    filterItems.Add(filterItem);
            }
        }

        /// <summary>
        /// Sets all the inputdatasetColumnIDs to Null
        /// </summary>
        private void SetMappedItemsToNull(Dictionary<string, string> replaceDic)
        {
            foreach (RSTranslatorControllerStateDO.MappingTreeItemsRow mappingTreeItem in mappedTreeItems)
            {
                if (mappingTreeItem.TreeItemMappingType == (int)PositionDataTreeItemMappingType.InputDatasetColumn)
                {
                    AddColumnMappedTreeItem(mappingTreeItem, replaceDic);
                    mappingTreeItem.SetInputDatasetColumnIDNull();
                }
                CheckExpressionInMappingTreeItem(mappingTreeItem);
            }
            foreach (RSTranslatorControllerStateDO.FilterExpressionItemsRow filterItem in filterItems)
            {
                if (filterItem.RowState != DataRowState.Deleted && filterItem.RowState != DataRowState.Detached)
                {
                    MakeListOfFilterItems(filterItem, replaceDic);
                    controllerState.RemoveFilterExpressionItem(filterItem.ID, false);
                }
            }
        }

        private void CheckExpressionInMappingTreeItem(RSTranslatorControllerStateDO.MappingTreeItemsRow mappingTreeItem)
        {
            List<ExpressionColumnReference> listOfColumnsInExpression = GetColumnRefsInMappingTreeItem(mappingTreeItem);
            if (listOfColumnsInExpression == null)
                return;
            if (listOfColumnsInExpression.Count == 0)
                return;
            listOfExpressionsForTreeItems.Add(new ExpressionTreeItemData(mappingTreeItem.ID, mappingTreeItem.WorkingPositionID, mappingTreeItem.TreeItemValue, listOfColumnsInExpression));
        }

        private List<ExpressionColumnReference> GetColumnRefsInMappingTreeItem(RSTranslatorControllerStateDO.MappingTreeItemsRow mappingTreeItemsRow)
        {
            if (mappingTreeItemsRow.TreeItemMappingType != (int)PositionDataTreeItemMappingType.Expression || mappingTreeItemsRow.IsTreeItemValueNull())
                return null;

            return GetColumnRefsExpression(mappingTreeItemsRow.TreeItemValue);
        }

        private List<ExpressionColumnReference> GetColumnRefsExpression(string expression)
        {
            List<ExpressionColumnReference> opResult = new List<ExpressionColumnReference>();

            EnumerableRowCollection<RSTranslatorControllerStateDO.InputDatasetColumnsRow> listOfInputColumnsInDataSet =
                controllerState.StateDO.InputDatasetColumns.Where(row => row.RowState != DataRowState.Deleted);

            List<string> listOfOldColumnNames = listOfInputColumnsInDataSet.Select(o => o.ColumnName).ToList();

            foreach (RSTranslatorControllerStateDO.InputDatasetColumnsRow columnInDataSet in listOfInputColumnsInDataSet)
            {
                string sourceColumnName = columnInDataSet.ColumnName;
                foreach (int index in AllIndexesOf(expression, sourceColumnName))
                {
                    if (IsPartOfAnoterName(sourceColumnName, expression, index, listOfOldColumnNames))
                        continue;

                    bool recognisedColumnName = false;

                    if (index == 0 && expression.Length == sourceColumnName.Length)
                        recognisedColumnName = true;
                    else if (index == 0 && expression.Length > sourceColumnName.Length 
                        && !char.IsLetterOrDigit(expression[sourceColumnName.Length]))
                        recognisedColumnName = true;
                    else if (index > 0 && expression.Length == sourceColumnName.Length + index
                        && !char.IsLetterOrDigit(expression[index - 1]))
                        recognisedColumnName = true;
                    else
                    {
                        int endIndex = index + sourceColumnName.Length;
                        int initialIndex = index == 0 ? 0 : index - 1;
                        if (!char.IsLetterOrDigit(expression[initialIndex])
                            && (endIndex >= expression.Length || !char.IsLetterOrDigit(expression[endIndex])))
                            recognisedColumnName = true;
                    }

                    if (recognisedColumnName)
                        opResult.Add(new ExpressionColumnReference(columnInDataSet.ID, sourceColumnName, index, sourceColumnName.Length));
                }
            }

            return opResult;
        }

        private IEnumerable<int> AllIndexesOf(string str, string value)
        {
            if (String.IsNullOrEmpty(value))
                throw new ArgumentException("the string to find may not be empty", "value");
            for (int index = 0; ; index += value.Length)
            {
                index = str.IndexOf(value, index);
                if (index == -1)
                    break;
                yield return index;
            }
        }

        private bool IsPartOfAnoterName(string columnName, string expression, int expressionIndex, List<string> columnNameList)
        {
            string targetWord = FindComplexColumnNameWithWord(columnName, expression, expressionIndex);
            if (targetWord == string.Empty)
                targetWord = FindSimpleColumnNameWithWord(columnName, expression, expressionIndex);
            if (targetWord == string.Empty)
                throw new Exception("Target word should be present.");

            if (targetWord == columnName || !columnNameList.Contains(targetWord))
                return false;
            else
                return true;
        }

        private string FindComplexColumnNameWithWord(string wordToSearch, string expression, int expressionIndex)
        {
            int startIndex = expression.LastIndexOf("[", expressionIndex);
            int endIndex = expression.IndexOf("]", expressionIndex);
            if (startIndex == -1 || endIndex == -1)
                return string.Empty;
            char[] cut = new char[endIndex - startIndex - 1];
            expression.CopyTo(startIndex + 1, cut, 0, endIndex - startIndex - 1);
            return new string(cut);
        }

        private string FindSimpleColumnNameWithWord(string wordToSearch, string expression, int expressionIndex)
        {
            foreach (string word in Regex.Split(expression, @"\W", RegexOptions.IgnoreCase).ToList().Where(o => o.Contains(wordToSearch)).Distinct())
            {
                foreach (int index in AllIndexesOf(expression, word))
                {
                    if (index <= expressionIndex && expressionIndex < index + word.Length)
                        return word;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Reloads the input data set columns,
        /// Replaces the new column names in the listed
        /// </summary>
        /// <param name="affectedEntities">The affected mapping entities.</param>
        /// <param name="replaceDic">The old column names mapped to the new column names.</param>
        public void ReloadInputDataSetColumns(List<UpdateMappingDescriptor> affectedEntities, Dictionary<string, string> replaceDic)
        {
            MakeListsOfNewValues();
            UpdateLookUpRules(affectedEntities, replaceDic);
            UpdateCalculatedFields(affectedEntities, replaceDic);
            UpdatePostProcessingRules(affectedEntities, replaceDic);
            List<CustomBucketReloadItem> customBucketReloadItems
                = controllerState.CustomBucketsController.GetInputColumnsRelatedCustomBucketsReloadItemsList(this.controllerState, replaceDic, true);
            SetMappedItemsToNull(replaceDic);

            controllerState.InputDataStorage.Clear();
            controllerState.StateConfiguration.ConnectionString = newConnectionParams.ConnectionString;
            controllerState.StateConfiguration.IsPathToInputSourceFileRelative = RelativePathHelper.IsPathRelative(controllerState.StateConfiguration.ConnectionString);
            controllerState.StateConfiguration.InputSourceDataType = ConnectionParams.GetConnectionTypeName(newConnectionParams.ConnectionType);
            controllerState.StateConfiguration.PositionsTableName = string.Empty;
            InputDataStorageFillingHelper loadHelper = new InputDataStorageFillingHelper();
            loadHelper.LoadDataFromInputSource(newConnectionParams, "", controllerState.RowsLimit, controllerState.InputDataStorage, controllerState.StateConfiguration);

            controllerState.CreateInputDataSetColumns(true);

            RemapAllItems(replaceDic);
            controllerState.CustomBucketsController.ReloadInputColumnsRelatedCustomBucketItems(this.controllerState, customBucketReloadItems);
            controllerState.UndoRedoManager.Clear();
            controllerState.MarkAsDirtyAndNotifyInputColumnsChanged();
        }

        private void AddColumnMappedTreeItem(RSTranslatorControllerStateDO.MappingTreeItemsRow mappingTreeItemsRow, Dictionary<string, string> replaceDic)
        {
            if (mappingTreeItemsRow.IsInputDatasetColumnIDNull())
                return;
            int oldColumnID = mappingTreeItemsRow.InputDatasetColumnID;
            string currentValue = controllerState.StateDO.InputDatasetColumns.FindByID(oldColumnID).ColumnName;
            string newValue = string.Empty;
            if (replaceDic.Keys.Contains(currentValue))
                newValue = replaceDic[currentValue];
            if (newColumnNames.Contains(currentValue) || newColumnNames.Contains(newValue))
            {
                IDAndValuesForTreeItems newValues = new IDAndValuesForTreeItems();
                newValues.Value = currentValue;
                if (newColumnNames.Contains(newValue))
                    newValues.Value = newValue;
                newValues.TreeItemID = mappingTreeItemsRow.ID;
                newValues.WorkingPositionID = mappingTreeItemsRow.WorkingPositionID;
                listOfIdAndValuesForTreeItems.Add(newValues);
            }
        }
        private void MakeListOfFilterItems(RSTranslatorControllerStateDO.FilterExpressionItemsRow filterItemRow, Dictionary<string, string> replaceDic)
        {
            int oldColumnID = filterItemRow.InputDatasetColumnID;
            string currentValue = controllerState.StateDO.InputDatasetColumns.FindByID(oldColumnID).ColumnName;
            string newValue = string.Empty;
            if (replaceDic.Keys.Contains(currentValue))
                newValue = replaceDic[currentValue];
            
            IDAndValuesForFilterItems temp = null;
            if (newColumnNames.Contains(currentValue) || newColumnNames.Contains(newValue))
            {
                temp = new IDAndValuesForFilterItems();
                temp.FilterExpressionItemID = filterItemRow.ID;
                temp.FilterTypeID = filterItemRow.FilterTypeID;
                temp.FilterValue = currentValue;
                if (newColumnNames.Contains(newValue))
                    temp.FilterValue = newValue;
                temp.FilterOperation = filterItemRow.FilterOperation;
                temp.FilterExpressionID = filterItemRow.FilterExpressionID;
                temp.RealValue = filterItemRow.FilterValue;
                temp.FilterExpressionType = filterItemRow.IsFilterExpressionTypeNull() ? string.Empty : filterItemRow.FilterExpressionType;
                if (!filterItemRow.IsIsAddQuotesNull())
                    temp.IsAddQuotes = filterItemRow.IsAddQuotes;

                CheckExpressionInFilterExpressionItem(filterItemRow, temp, replaceDic);
                listOfIDAndValuesForFilterItems.Add(temp);
            }
        }

        private void CheckExpressionInFilterExpressionItem(RSTranslatorControllerStateDO.FilterExpressionItemsRow filterItemRow,
            IDAndValuesForFilterItems currentValueAndID, Dictionary<string, string> replaceDic)
        {
            RegexExpressionParser regExParser = new RegexExpressionParser();

            if (filterItemRow.FilterTypeID != (int)PositionDataFilterMappingType.Expression)
                return;

            List<ExpressionColumnReference> listOfColumnsInExpression = GetColumnRefsExpression(filterItemRow.FilterValue);

            if (listOfColumnsInExpression == null || listOfColumnsInExpression.Count == 0)
                return;

            string expressionToUpdate = filterItemRow.FilterValue;
            foreach (ExpressionColumnReference columnRef in listOfColumnsInExpression)
            {
                if (replaceDic.Keys.Contains(columnRef.SourceColumnName))
                    expressionToUpdate = regExParser.UpdateExpression(expressionToUpdate, columnRef.SourceColumnName, replaceDic[columnRef.SourceColumnName]);
            }

            if (currentValueAndID != null)
                currentValueAndID.RealValue = expressionToUpdate;
            else
            {
                string expressionColumnName = controllerState.StateDO.InputDatasetColumns.FindByID(filterItemRow.InputDatasetColumnID).ColumnName;

                currentValueAndID = new IDAndValuesForFilterItems();
                currentValueAndID.FilterExpressionItemID = filterItemRow.ID;
                currentValueAndID.FilterTypeID = filterItemRow.FilterTypeID;
                currentValueAndID.FilterValue = expressionColumnName;
                currentValueAndID.FilterOperation = filterItemRow.FilterOperation;
                currentValueAndID.FilterExpressionID = filterItemRow.FilterExpressionID;
                currentValueAndID.RealValue = expressionToUpdate;
                currentValueAndID.FilterExpressionType = filterItemRow.IsFilterExpressionTypeNull() ? string.Empty : filterItemRow.FilterExpressionType;
                if (!filterItemRow.IsIsAddQuotesNull())
                    currentValueAndID.IsAddQuotes = filterItemRow.IsAddQuotes;
            }
        }

        /// <summary>
        /// Places the items in all the new rows
        /// </summary>
        private void RemapAllItems(Dictionary<string, string> replaceDic)
        {
            foreach (RSTranslatorControllerStateDO.InputDatasetColumnsRow newRow in controllerState.StateDO.InputDatasetColumns)
            {
                foreach (IDAndValuesForTreeItems newValue in listOfIdAndValuesForTreeItems)
                {
                    if (newRow.ColumnName == newValue.Value)
                    {
                        
                        int newColumnID = newRow.ID;
                        RSTranslatorControllerStateDO.MappingTreeItemsRow mappingTreeItemRow = controllerState.StateDO.MappingTreeItems.FindByIDWorkingPositionID(newValue.TreeItemID, newValue.WorkingPositionID);
                        mappingTreeItemRow.InputDatasetColumnID = newColumnID;
                    }
                }
                foreach (IDAndValuesForFilterItems newValue in listOfIDAndValuesForFilterItems)
                {
                    if (newRow.ColumnName == newValue.FilterValue)
                    {
                        int newColumnID = newRow.ID;
                        RSTranslatorControllerStateDO.FilterExpressionItemsRow filterItemRow = controllerState.StateDO.FilterExpressionItems.NewFilterExpressionItemsRow();
                        filterItemRow.InputDatasetColumnID = newColumnID;
                        filterItemRow.FilterTypeID = newValue.FilterTypeID;
                        filterItemRow.FilterValue = newValue.RealValue;
                        filterItemRow.FilterExpressionID = newValue.FilterExpressionID;
                        filterItemRow.IsAddQuotes = newValue.IsAddQuotes;
                        filterItemRow.FilterOperation = newValue.FilterOperation;
                        filterItemRow.FilterExpressionType = newValue.FilterExpressionType;
                        controllerState.StateDO.FilterExpressionItems.AddFilterExpressionItemsRow(filterItemRow);
                    }
                }
            }
            HandleExpressionsInTreeItems(replaceDic);
        }

        private void HandleExpressionsInTreeItems(Dictionary<string, string> replaceDic)
        {
            EnumerableRowCollection<RSTranslatorControllerStateDO.InputDatasetColumnsRow> listOfInputColumnsInDataSet =
                controllerState.StateDO.InputDatasetColumns.Where(row => row.RowState != DataRowState.Deleted);

            foreach (ExpressionTreeItemData itemData in listOfExpressionsForTreeItems)
            {
                int offset = 0;
                string placeHolder = "!!!DELETED (was '{0}')!!!";
                string transIdExpressionNameNew = itemData.ExpressionName;
                foreach (ExpressionColumnReference item in itemData.ExpressionReferences.OrderBy(item => item.ColumnNameStartPosition))
                {
                    string oldColumnName = item.SourceColumnName;
                    RSTranslatorControllerStateDO.InputDatasetColumnsRow inputDatasetColumnsRow = listOfInputColumnsInDataSet.Where(item1 => item1.ColumnName == oldColumnName).FirstOrDefault();
                    if (inputDatasetColumnsRow == null)
                    {
                        string nameToset = string.Format(placeHolder, oldColumnName);
                        if (replaceDic.Keys.Contains(oldColumnName))
                            nameToset = replaceDic[oldColumnName];

                        transIdExpressionNameNew = transIdExpressionNameNew.Remove(item.ColumnNameStartPosition + offset, item.ColumnNameLength).Insert(item.ColumnNameStartPosition + offset, nameToset);
                        offset += nameToset.Length - oldColumnName.Length;
                    }
                }

                controllerState.GetMappingTreeItemRowByID(itemData.WorkingPositionID, itemData.ItemID).TreeItemValue = transIdExpressionNameNew;
            }
        }

        private void UpdateCalculatedFields(List<UpdateMappingDescriptor> affectedEntities, Dictionary<string, string> replaceDic)
        {
            List<UpdateMappingDescriptor> updateMappingDescriptors = affectedEntities
                .Where(e => e.CleaningType == SynchronizationMappingCleaningType.CalculatedFieldMapping).ToList();
            bool state_changed = false;
            foreach (UpdateMappingDescriptor updateMappingDescriptor in updateMappingDescriptors)
            {
                string columnName = updateMappingDescriptor.SourceField;
                foreach (RSTranslatorControllerStateDO.CalculatedFieldsRow calculatedFieldRow in controllerState.GetCalculatedFieldsReferredToInputColumn(columnName))
                {
                    RemoveColumnNameFromCalculatedField(calculatedFieldRow, columnName, replaceDic);
                    state_changed = true;
                }
            }
            if (state_changed)
                controllerState.NotifyCalculatedFieldsChanged();
        }

        private void UpdateLookUpRules(List<UpdateMappingDescriptor> affectedEntities, Dictionary<string, string> replaceDic)
        {
            List<UpdateMappingDescriptor> updateMappingDescriptors = affectedEntities
                .Where(e => e.CleaningType == SynchronizationMappingCleaningType.LookUpRuleMapping).ToList();
            bool state_changed = false;
            foreach (UpdateMappingDescriptor updateMappingDescriptor in updateMappingDescriptors)
            {
                string columnName = updateMappingDescriptor.SourceField;
                foreach (RSTranslatorControllerStateDO.LookUpRulesRow lookUpRuleRow in controllerState.GetLookUpRuleRowsReferredToInputColumn(columnName))
                {
                    string columnBindingName = replaceDic.Keys.Contains(columnName) ? replaceDic[columnName] : string.Empty;
                    if (string.IsNullOrEmpty(columnBindingName))
                    {
                        controllerState.DeleteLookUpRule(lookUpRuleRow.ID, false);
                    }
                    else
                    {
                        lookUpRuleRow.DataSourceBindingColumnName = columnBindingName;
                    }
                    state_changed = true;
                }
            }
            if (state_changed)
                controllerState.NotifyLookUpRulesChanged();
        }

        private void UpdatePostProcessingRules(List<UpdateMappingDescriptor> affectedEntities, Dictionary<string, string> replaceDic)
        {
            List<UpdateMappingDescriptor> updateMappingDescriptors = affectedEntities
                .Where(e => e.CleaningType == SynchronizationMappingCleaningType.PostProcessRulesMapping).ToList();
            bool state_changed = false;
            foreach (UpdateMappingDescriptor updateMappingDescriptor in updateMappingDescriptors)
            {
                string oldColumnName = updateMappingDescriptor.SourceField;
                foreach (RSTranslatorControllerStateDO.PostProcessRulesRow postProcessRuleRow in controllerState.GetPostProcessingRulesReferredToInputColumn(oldColumnName))
                {
                    string newColumnName = replaceDic.Keys.Contains(oldColumnName) ? replaceDic[oldColumnName] : string.Empty;
                    if (string.IsNullOrEmpty(newColumnName))
                    {
                        RSTranslatorControllerStateDO.PostProcessRulesRow rowWithIDInController
                            = controllerState.GetPostProcessRuleRowByID(postProcessRuleRow.ID, false);
                        if (rowWithIDInController != null)
                            controllerState.DeleteExistingPostProcessRule(rowWithIDInController, false);
                    }
                    else
                    {
                        RegexExpressionParser regExParser = new RegexExpressionParser();
                        postProcessRuleRow.Expression = regExParser.UpdateExpression(postProcessRuleRow.Expression, oldColumnName, newColumnName);
                    }
                    state_changed = true;
                }
            }
            if (state_changed)
                controllerState.NotifyLookUpRulesChanged();
        }

        private void RemoveColumnNameFromCalculatedField(RSTranslatorControllerStateDO.CalculatedFieldsRow field, string columnName, Dictionary<string, string> replaceDic)
        {
            string newColumnName = replaceDic.Keys.Contains(columnName) ? replaceDic[columnName] : string.Empty;
            if (string.IsNullOrEmpty(newColumnName))
            {
                string columnBindingName = string.Format(REPLACEMENT_PLACEHOLDER, columnName);
                field.Expression = new RegexExpressionParser().UpdateExpression(field.Expression, columnName, columnBindingName);
            }
            else
            {
                RegexExpressionParser regExParser = new RegexExpressionParser();
                field.Expression = regExParser.UpdateExpression(field.Expression, columnName, newColumnName);
            }
        }
    }
}
