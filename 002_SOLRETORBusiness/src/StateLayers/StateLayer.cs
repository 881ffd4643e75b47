/*
 * Gives one layer a view of the controller's shared StateDO tables: positions, mapping tree items,
 * filter expressions and items, input columns, calculated fields, lookup rules, custom buckets and
 * post-process rules, each keeping only rows whose LayerType matches this layer and whose RowState
 * is not Deleted. Position-scoped reads depend on the active position ID, and two mapping-tree
 * caches speed them up; the methods that add or remove positions or tree nodes invalidate those
 * caches. Many edits are passed to RSTranslatorControllerState with this layer as the first
 * argument. Lookup rules, calculated fields, custom buckets and post-process rules are written
 * here directly, with an optional undo snapshot and a change notification. A set of reference
 * finders collects everything that names an input column, so the column can be listed for
 * remapping or have its references nulled when it goes away.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;
using SOLRETOR.Business;
using SOLRETOR.Business.Configuration;
using SOLRETOR.Business.EnvironmentSettings;
using SOLRETOR.Business.Helpers;
using SOLRETOR.Common.Helpers;
using SOLRETOR.Data;
using SOLRETOR.Data.Enums;
using SOLRETOR.FeatureManager;
using static SOLRETOR.Data.RSTranslatorControllerStateDO;

namespace SOLRETOR.Business.StateLayers
{
    #region Base layer

    /// <summary>
    /// Each concrete subclass supplies the layer display name, the unique-processing checks and the
    /// custom-bucket XPath lookups. It must also assign LayerType, because the base constructor
    /// never sets it and every table filter compares against it.
    /// </summary>
    public abstract class StateLayer
    {
        #region Properties

        /// <summary>
        /// Holds the rows loaded from the layer's input source. LoadDataFromInputSource fills it,
        /// CleanupCurrentState clears it, and CreateInputDataSetColumns reads its column names and
        /// .NET types to rebuild the InputDatasetColumns rows for this layer.
        /// </summary>
        public RSTranslatorInputDataStorage InputDataStorage { get; private set; }
        /// <summary>
        /// Stays null until LayerType is assigned, because only InitializeLayerDependedFields
        /// creates it. GetPathToDataSource and both LoadDataFromInputSource overloads read it, so
        /// they need LayerType to have been set first.
        /// </summary>
        public LayerSpecificEnvironmentSettings LayerConfiguration { get; private set; }
        /// <summary>
        /// Supplies the schema configuration version that IsConfigurationOutdated compares against,
        /// the position names used when building display strings, and the positions tree used for
        /// node descriptions. It has a public setter, so the instance can be replaced from outside.
        /// </summary>
        public RMLSchemaData RMLSchemaData { get; set; }
        private LayerType layerType;
        /// <summary>
        /// Each table query in this class compares a row's LayerType column with (int)LayerType.
        /// Rows saved under another layer value are therefore invisible to every method here.
        /// </summary>
        public LayerType LayerType
        {
            get { return this.layerType; }
            protected set
            {
                this.layerType = value;
                // The layer configuration depends on the layer type. Assigning the type through
                // the setter rebuilds LayerConfiguration, so the two cannot fall out of step.
                this.InitializeLayerDependedFields();
            }
        }

        /// <summary>
        /// Scopes GetMappingTreeItems, GetMappingTreeItem, the active-position filter queries and
        /// the tree-node actions passed to the controller. Change it only through
        /// SetActivePositionID, which also raises the controller's notification.
        /// </summary>
        public int ActivePositionID { get; private set; }
        /// <summary>
        /// Owns StateDO, the undo/redo history, the change notifications and the
        /// CustomBucketsController. Most mutating methods of this layer pass themselves to it.
        /// </summary>
        public RSTranslatorControllerState ControllerState { get; private set; }

        /// <summary>
        /// Receives this layer and the controller state at construction. The post-process rule
        /// wrappers near the end of the class delegate to it for building rule objects and XML
        /// nodes.
        /// </summary>
        public PostProcessRulesManager PostProcessRulesManager { get; private set; }

        public FeatureValidator FeatureValidator { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// ControllerState is assigned before PostProcessRulesManager is created, because the
        /// manager is given that state. LayerType is not set here, so LayerConfiguration is still
        /// null when this constructor returns.
        /// </summary>
        public StateLayer(RSTranslatorControllerState state, FeatureValidator featureValidator)
        {
            this.ControllerState = state;
            // No position is active until one is set: position IDs start at 0, so 0 cannot mean none
            // (the first rule added or loaded would count as already active, and its tree never shown).
            this.ActivePositionID = -1;

            this.InputDataStorage = new RSTranslatorInputDataStorage();
            this.RMLSchemaData = new RMLSchemaData();
            this.PostProcessRulesManager = new PostProcessRulesManager(this, this.ControllerState);

            this.FeatureValidator = featureValidator;
        }

        #endregion

        #region Base Methods

        /// <summary>
        /// Empties only the in-memory input rows and the schema data. The StateDO rows of this
        /// layer, such as input columns, mapping items and filters, are left untouched.
        /// </summary>
        public void CleanupCurrentState()
        {
            this.InputDataStorage.Clear();
            this.RMLSchemaData.Clear();
        }

        /// <summary>
        /// Loads from caller-supplied connection parameters, table name and row limit into
        /// InputDataStorage. The layer configuration is passed along to the helper as well.
        /// </summary>
        public void LoadDataFromInputSource(ConnectionParams connectionParams, string tableName, int rowsLimit, bool isPathToInputDataSourceFileRelative)
        {
            InputDataStorageFillingHelper helper = new InputDataStorageFillingHelper();

            helper.LoadDataFromInputSource(connectionParams, tableName, rowsLimit, this.InputDataStorage, this.LayerConfiguration);
        }

        /// <summary>
        /// Rebuilds this layer's InputDatasetColumns rows from the columns currently held in
        /// InputDataStorage, then tells the controller that the mapping tree, output data and
        /// source column list changed. Pass saveColumnTypes to carry over column types the user had
        /// set on columns whose names survive the reload.
        /// </summary>
        public void CreateInputDataSetColumns(bool saveColumnTypes = false)
        {
            // Save types of the columns.
            var columnWithTypes = GetColumnNamesWithTypesFromStateDO();

            // The old types were read into columnWithTypes on the line above. Reading them has to
            // come first, because this cleanup deletes and commits every input column row of the
            // layer.
            CleanupInputDatasetColumns();

            foreach (KeyValuePair<string, Type> item in this.InputDataStorage.GetColumnNamesWithTypes())
            {
                // Adds one row per storage column, storing the .NET type's short name. For
                // example, a column holding System.Int32 values gets the type "Int32".
                this.ControllerState.StateDO.InputDatasetColumns.AddInputDatasetColumnsRow((int)this.LayerType, item.Key, 0, 0, 0, item.Value.Name);
            }

            // Commits the new rows before the saveColumnTypes pass, so that pass reads them
            // through GetInputDatasetColumns as unchanged rows.
            this.ControllerState.StateDO.InputDatasetColumns.AcceptChanges();
            if (saveColumnTypes)
            {
                foreach (var column in this.GetInputDatasetColumns())
                {
                    if (columnWithTypes.Keys.Contains(column.ColumnName))
                    {
                        // The match is by exact, case-sensitive name through the dictionary's
                        // default comparer. A saved type for "Amount" is not restored onto a
                        // reloaded column named "amount". Reloaded columns with no saved entry
                        // keep the type taken from the storage.
                        column.ColumnType = columnWithTypes[column.ColumnName];
                    }
                }
                this.ControllerState.StateDO.InputDatasetColumns.AcceptChanges();
            }
            

            // Notificate controller about mapping changes.
            this.ControllerState.NotifyMappingTreeChanged(true);
            // These notifications run only after all rows are committed, so listeners that re-read
            // InputDatasetColumns see the final set.
            this.ControllerState.NotifyOutputFileDataChanged();
            this.ControllerState.NotifySourceColumnsListChanged();
        }

        /// <summary>
        /// Marks every live input column row of this layer as deleted. The selection is
        /// materialized with ToList first, so deleting rows does not disturb the sequence being
        /// enumerated.
        /// </summary>
        protected void CleanupInputDatasetColumns()
        {
            foreach (var column in this.ControllerState.StateDO.InputDatasetColumns
                .Where(column => column.RowState!= DataRowState.Deleted && column.LayerType == (int)this.LayerType).ToList())
            {
                column.Delete();
            }

            // AcceptChanges physically removes the rows that were marked deleted, so they are gone
            // before any new column rows are added.
            this.ControllerState.StateDO.InputDatasetColumns.AcceptChanges();
        }

        /// <summary>
        /// Builds the connection from the layer configuration: the resolved data-source path plus
        /// the connection type derived from InputSourceDataType. It reads PositionsTableName as the
        /// table and takes the row limit from the global configuration entry for this layer type.
        /// </summary>
        public void LoadDataFromInputSource()
        {
            InputDataStorageFillingHelper helper = new InputDataStorageFillingHelper();
            string pathToDataSource = this.GetPathToDataSource();

            helper.LoadDataFromInputSource(new ConnectionParams(pathToDataSource,
                    ConnectionParams.GetConnectionType(LayerConfiguration.InputSourceDataType)),
                LayerConfiguration.PositionsTableName,
                RSTranslatorConfiguration.Instance[this.LayerType].RowsLimit,
                this.InputDataStorage,
                this.LayerConfiguration);
        }

        /// <summary>
        /// For relative paths, the folder of the current mapping file is joined to the stored
        /// connection string with a backslash. For example, a mapping file in folder F and a
        /// connection string data.csv give F\data.csv. Absolute paths are returned as stored.
        /// </summary>
        public string GetPathToDataSource()
        {
            return this.LayerConfiguration.IsPathToInputSourceFileRelative ?
                            Path.GetDirectoryName(this.ControllerState.MappingFileName) + "\\" + this.LayerConfiguration.ConnectionString :
                            this.LayerConfiguration.ConnectionString;
        }

        public int GetCurrentConfigurationVersion()
        {
            return RMLSchemaData.ConfigurationVersion;
        }
        /// <summary>
        /// True only when the project's recorded version for this layer is strictly lower than the
        /// loaded schema's version. A project at version 3 with schema version 4 is outdated; a
        /// project at version 4 with schema version 4 is not.
        /// </summary>
        public bool IsConfigurationOutdated()
        {
            return ControllerState.GetProjectConfigurationVersionByType(this.LayerType) < GetCurrentConfigurationVersion();
        }
        /// <summary>
        /// Builds the display location of a filter item for remapping lists. A position-bound item
        /// yields layer/position-name((description)-&gt;rule-name). An item whose expression has no
        /// working position is shown under &lt;global&gt; with only the rule name.
        /// </summary>
        public string FilterExpressionItemToString(FilterExpressionItemsRow filteringItem)
        {
            string ruleString = string.Empty;
            string layerType = GetLayerDisplayName();

            if (!filteringItem.FilterExpressionsRow.IsWorkingPositionIDNull())
            {
                // The position is looked up among this layer's live positions. Its TypeID is
                // resolved through PostionTypeProxy to get the name shown in the location.
                var postion = GetPositionByID(filteringItem.FilterExpressionsRow.WorkingPositionID);

                ruleString = string.Format("{0}/{1}(({2})->{3})",
                    layerType,
                    this.GetRMLSchemaConfiguration().GetPositionName(PostionTypeProxy.Instance.GetPostionTypeByID(postion.TypeID)),
                    postion.Description,
                    filteringItem.FilterExpressionsRow.RuleName);
            }
            else
            {
                ruleString = string.Format("{0}/<global>(({1})",
                    layerType,
                    filteringItem.FilterExpressionsRow.RuleName);
            }

            return ruleString;
        }

        /// <summary>
        /// Used as the first segment of every location string built by FilterExpressionItemToString
        /// and GetAllMappingReferredToColumn.
        /// </summary>
        public abstract string GetLayerDisplayName();

        public abstract bool CheckPositionForUniqProcessing(WorkingPositionsRow position);

        public abstract bool ContainsPositionsWithUniqProcessing();

        internal abstract int GetCustomBucketsPlaces();

        internal abstract string GetCustomBucketsKeyXPath(int placeID);

        internal abstract string GetCustomBucketsValuesXPath(int placeID);

        internal abstract string GetCustomBucketsLastValueXPath(int placeID);

        internal abstract string GetCustomBucketsLastFieldMapValueXPath(int placeID);

        /// <summary>
        /// A calculated field counts as referring to the column when RegexExpressionParser finds
        /// the column name inside its expression text. Only this layer's calculated fields are
        /// scanned.
        /// </summary>
        public List<CalculatedFieldsRow> GetCalculatedFieldsReferredToInputColumn(string columnName)
        {
            var calculatedFieldsReferredToInputColumnName = new List<CalculatedFieldsRow>();

            var regexParser = new RegexExpressionParser();
            foreach (var calculatedField in this.GetCalculatedFields())
            {
                if (regexParser.IsNameInExpression(calculatedField.Expression, columnName))
                    calculatedFieldsReferredToInputColumnName.Add(calculatedField);
            }

            return calculatedFieldsReferredToInputColumnName;
        }
        /// <summary>
        /// Matches with a plain, case-sensitive string comparison on the rule's binding column
        /// name. The column-name searches further down ignore case instead.
        /// </summary>
        public List<LookUpRulesRow> GetLookUpRuleRowsReferredToInputColumn(string columnName)
        {
            var lookUpRulesReferredToInputColumnName = new List<LookUpRulesRow>();
            foreach (var lookUpRule in this.GetLookUpRuleRows())
            {
                if (lookUpRule.DataSourceBindingColumnName == columnName)
                    lookUpRulesReferredToInputColumnName.Add(lookUpRule);
            }

            return lookUpRulesReferredToInputColumnName;
        }

        /// <summary>
        /// Only rules of type Expression are examined. ReduceIfEmpty rules are never reported here,
        /// even if their condition fields contain the column name.
        /// </summary>
        public List<PostProcessRulesRow> GetPostProcessingRulesReferredToInputColumn(string columnName)
        {
            var postProcessingRulesReferredToInputColumnName = new List<PostProcessRulesRow>();
            var regexParser = new RegexExpressionParser();
            foreach (var postProcessRule in GetAllPostProcessRuleRows())
            {
                if ((int)SOLRETOR.Data.Enums.PostProcessRuleType.Expression == postProcessRule.RuleType && regexParser.IsNameInExpression(postProcessRule.Expression, columnName))
                    postProcessingRulesReferredToInputColumnName.Add(postProcessRule);
            }

            return postProcessingRulesReferredToInputColumnName;
        }

        /// <summary>
        /// Collects filter items that depend on the column. InputColumn items are matched by column
        /// ID. Expression items are matched when the column name appears in their filter value.
        /// Items of any other filter type are not considered.
        /// </summary>
        public List<FilterExpressionItemsRow> GetFilterItemsReferredToInputColumn(InputDatasetColumnsRow column)
        {
            var filterItemsReferredToInputColumnName = new List<FilterExpressionItemsRow>();

            var filterExpressionItems = this.GetFilterExpressionItems();

            // Items of type InputColumn are kept only when they are attached to an expression,
            // that is, when FilterExpressionID is set.
            var columnFilters = filterExpressionItems
                .Where(tmp => tmp.FilterTypeID == (long)PositionDataFilterMappingType.InputColumn
                && !tmp.IsFilterExpressionIDNull());

            var filtersByValue = filterExpressionItems
                .Where(item => item.FilterTypeID == (long)PositionDataFilterMappingType.Expression
                && !item.IsFilterValueNull());

            var regexParser = new RegexExpressionParser();

            // Column filters are matched by column ID, while expression filters are matched by
            // the column name appearing in their value text.
            var selected = columnFilters.Where(tmp => tmp.InputDatasetColumnID == column.ID).ToList();
            filterItemsReferredToInputColumnName.AddRange(selected);
            foreach (var filterItemRow in filtersByValue)
            {
                if (regexParser.IsNameInExpression(filterItemRow.FilterValue, column.ColumnName))
                {
                    filterItemsReferredToInputColumnName.Add(filterItemRow);
                }
            }
            return filterItemsReferredToInputColumnName;
        }

        /// <summary>
        /// The result is gathered in four ways: a direct column ID, a column name inside an
        /// expression, a calculated field whose expression names the column, and a lookup rule bound to
        /// the column. An item can appear more than once if it matches more than one way.
        /// </summary>
        public List<MappingTreeItemsRow> GetMappingItemsReferredToInputColumn(InputDatasetColumnsRow column)
        {
            var mappingItemsReferredToInputColumnName = new List<MappingTreeItemsRow>();

            // Scans mapping items of every position in the layer, not only the active one. They
            // come from the layer cache returned by GetMappingTreeItemsForAllPositions.
            var mappingTreeItems = this.GetMappingTreeItemsForAllPositions();

            // Test Mode Column Mapping.
            var treeItemsMapping = mappingTreeItems.Where(tmp =>
                tmp.TreeItemMappingType == (int)PositionDataTreeItemMappingType.InputDatasetColumn
                && !tmp.IsInputDatasetColumnIDNull());

            // Test mode value.
            var treeItemsTestModeValue = mappingTreeItems.Where(mappingTreeItem =>
                mappingTreeItem.TreeItemMappingType == (int)PositionDataTreeItemMappingType.Expression
                && !mappingTreeItem.IsTreeItemValueNull());

            // Calculated field mapping.
            var calculatedFieldTreeItems = mappingTreeItems.Where(calculatedFieldItem =>
                calculatedFieldItem.TreeItemMappingType == (int)PositionDataTreeItemMappingType.CalculatedField
                && !calculatedFieldItem.IsCalculatedFieldIDNull());

            // LookUpRules mapping.
            var LookUpRuleItems = mappingTreeItems.Where(LookUpRuleItem =>
                LookUpRuleItem.TreeItemMappingType == (int)PositionDataTreeItemMappingType.LookUpRule
                && !LookUpRuleItem.IsLookUpRuleIDNull());


            var selected = treeItemsMapping.Where(tmp => tmp.InputDatasetColumnID == column.ID);
            mappingItemsReferredToInputColumnName.AddRange(selected);

            var regexParser = new RegexExpressionParser();
            foreach (var item in treeItemsTestModeValue)
            {
                if (regexParser.IsNameInExpression(item.TreeItemValue, column.ColumnName))
                {
                    mappingItemsReferredToInputColumnName.Add(item);
                }
            }

            // These references are indirect: a tree item mapped to a calculated field is reported
            // when that field's expression mentions the column.
            foreach (var calculatedField in this.GetCalculatedFieldsReferredToInputColumn(column.ColumnName))
            {
                var itemsForField = calculatedFieldTreeItems.Where(item => item.CalculatedFieldID == calculatedField.ID);
                mappingItemsReferredToInputColumnName.AddRange(itemsForField);
            }

            // LookUpRules
            foreach (var lookUpRule in this.GetLookUpRuleRowsReferredToInputColumn(column.ColumnName))
            {
                var itemsForField = LookUpRuleItems.Where(item => item.LookUpRuleID == lookUpRule.ID);
                mappingItemsReferredToInputColumnName.AddRange(itemsForField);
            }

            return mappingItemsReferredToInputColumnName;
        }
        /// <summary>
        /// Finds buckets whose value side depends on the column, either directly or through an
        /// expression, a calculated field or a lookup rule that refers to it. The calculated-field
        /// and lookup-rule matches are computed once, before the loop.
        /// </summary>
        public List<GlobalCustomBucketsRow> GetCustomBucketsValuesReferredToInputColumn(InputDatasetColumnsRow column)
        {
            var customBucketValueReferredToInputColumnName = new List<GlobalCustomBucketsRow>();

            // Drops buckets whose value side has no source of any kind set. Buckets mapped to a
            // plain constant with no stored value are never examined.
            var customBucketsRows = this.GetCustomBuckets()
                .Where(item => !item.IsCustomBucketValueColumnIDNull() || !item.IsCustomBucketValueNull() || !item.IsCustomBucketValueCalculatedFieldIDNull() || !item.IsCustomBucketValueLookUpRuleIDNull());

            RegexExpressionParser parser = new RegexExpressionParser();

            List<CalculatedFieldsRow> calculatedFieldsRows = GetCalculatedFieldsReferredToInputColumn(column.ColumnName);
            List<LookUpRulesRow> lookUpRuleRows = GetLookUpRuleRowsReferredToInputColumn(column.ColumnName);

            foreach (var item in customBucketsRows)
            {
                // The four tests each require a different value of CustomBucketValueMappingType.
                // Since a row has a single mapping type, each bucket is added at most once.
                if (item.CustomBucketValueMappingType == (int)PositionDataTreeItemMappingType.InputDatasetColumn
                    && !item.IsCustomBucketValueColumnIDNull() && item.CustomBucketValueColumnID == column.ID)
                {
                    customBucketValueReferredToInputColumnName.Add(item);
                }
                if (item.CustomBucketValueMappingType == (int)PositionDataTreeItemMappingType.Expression
                    && !item.IsCustomBucketValueNull() && parser.IsNameInExpression(item.CustomBucketValue, column.ColumnName))
                {
                    customBucketValueReferredToInputColumnName.Add(item);
                }
                if (item.CustomBucketValueMappingType == (int)PositionDataTreeItemMappingType.CalculatedField
                    && !item.IsCustomBucketValueCalculatedFieldIDNull() && calculatedFieldsRows.Where(calculatedField => calculatedField.ID == item.CustomBucketValueCalculatedFieldID).Count() > 0)
                {
                    customBucketValueReferredToInputColumnName.Add(item);
                }
                if (item.CustomBucketValueMappingType == (int)PositionDataTreeItemMappingType.LookUpRule
                    && !item.IsCustomBucketValueLookUpRuleIDNull() && lookUpRuleRows.Where(lookUpRule => lookUpRule.ID == item.CustomBucketValueLookUpRuleID).Count() > 0)
                {
                    customBucketValueReferredToInputColumnName.Add(item);
                }
            }

            return customBucketValueReferredToInputColumnName;
        }
        /// <summary>
        /// Mirrors GetCustomBucketsValuesReferredToInputColumn for the dimension (key) side of each
        /// bucket, using the CustomDimension fields in place of the CustomBucketValue fields.
        /// </summary>
        public List<GlobalCustomBucketsRow> GetCustomBucketsDimensionsReferredToInputColumn(InputDatasetColumnsRow column)
        {
            var customBucketDimensionReferredToInputColumnName = new List<GlobalCustomBucketsRow>();

            var customBucketsRows = this.GetCustomBuckets()
                .Where(item => !item.IsCustomDimensionColumnIDNull() || !item.IsCustomDimensionValueNull() || !item.IsCustomDimensionCalculatedFieldIDNull() || !item.IsCustomDimensionLookUpRuleIDNull());

            List<CalculatedFieldsRow> calculatedFieldsRows = GetCalculatedFieldsReferredToInputColumn(column.ColumnName);
            List<LookUpRulesRow> lookUpRuleRows = GetLookUpRuleRowsReferredToInputColumn(column.ColumnName);

            RegexExpressionParser parser = new RegexExpressionParser();

            foreach (var item in customBucketsRows)
            {
                if (item.CustomDimensionMappingType == (int)PositionDataTreeItemMappingType.InputDatasetColumn
                    && !item.IsCustomDimensionColumnIDNull() && item.CustomDimensionColumnID == column.ID)
                {
                    customBucketDimensionReferredToInputColumnName.Add(item);
                }
                if (item.CustomDimensionMappingType == (int)PositionDataTreeItemMappingType.Expression
                    && !item.IsCustomDimensionValueNull() && parser.IsNameInExpression(item.CustomDimensionValue, column.ColumnName))
                {
                    customBucketDimensionReferredToInputColumnName.Add(item);
                }
                if (item.CustomDimensionMappingType == (int)PositionDataTreeItemMappingType.CalculatedField
                    && !item.IsCustomDimensionCalculatedFieldIDNull() && calculatedFieldsRows.Where(calculatedField => calculatedField.ID == item.CustomDimensionCalculatedFieldID).Count() > 0)
                {
                    customBucketDimensionReferredToInputColumnName.Add(item);
                }
                if (item.CustomDimensionMappingType == (int)PositionDataTreeItemMappingType.LookUpRule
                    && !item.IsCustomDimensionLookUpRuleIDNull() && lookUpRuleRows.Where(lookUpRule => lookUpRule.ID == item.CustomDimensionLookUpRuleID).Count() > 0)
                {
                    customBucketDimensionReferredToInputColumnName.Add(item);
                }
            }

            return customBucketDimensionReferredToInputColumnName;
        }

        /// <summary>
        /// Both the ID and the mapping type must agree. A bucket that still holds a
        /// calculated-field ID but whose type was switched to something else is not returned.
        /// </summary>
        public List<GlobalCustomBucketsRow> GetCustomBucketsValuesReferredToCalculatedField(int calculatedFieldID)
        {
            return this.GetCustomBuckets().Where(tmp =>
                !tmp.IsCustomBucketValueCalculatedFieldIDNull()
                && tmp.CustomBucketValueMappingType == (int)PositionDataTreeItemMappingType.CalculatedField
                && tmp.CustomBucketValueCalculatedFieldID == calculatedFieldID).ToList();
        }

        public List<GlobalCustomBucketsRow> GetCustomBucketsDimensionsReferredToCalculatedFieldID(int calculatedFieldID)
        {
            return this.GetCustomBuckets().Where(tmp =>
                !tmp.IsCustomDimensionCalculatedFieldIDNull()
                && tmp.CustomDimensionMappingType == (int)PositionDataTreeItemMappingType.CalculatedField
                && tmp.CustomDimensionCalculatedFieldID == calculatedFieldID).ToList();
        }

        public List<GlobalCustomBucketsRow> GetCustomBucketsDimensionsReferredToLookUpRuleID(int lookUpRuleID)
        {
            return this.GetCustomBuckets().Where(tmp =>
                !tmp.IsCustomDimensionLookUpRuleIDNull()
                && tmp.CustomDimensionMappingType == (int)PositionDataTreeItemMappingType.LookUpRule
                && tmp.CustomDimensionLookUpRuleID == lookUpRuleID).ToList();
        }

        /// <summary>
        /// Detaches everything in this layer that depends on the given column. Mapping items,
        /// buckets and filter items have their column ID and value text nulled. Calculated fields
        /// and lookup rules that mention the column are deleted outright, and their own deletion
        /// resets their users to Constant.
        /// </summary>
        public void SetNullToItemsReferredToColumn(InputDatasetColumnsRow row)
        {
            // Remove mapping.
            foreach (var item in this.GetMappingItemsReferredToInputColumn(row))
            {
                // The mapping type itself is left unchanged here, unlike the lookup and
                // calculated-field cleanups, which reset it to Constant.
                item.SetInputDatasetColumnIDNull();
                item.SetTreeItemValueNull();
            }

            // Remove from buckets.
            foreach (var item in this.GetCustomBucketsValuesReferredToInputColumn(row))
            {
                // Both the column ID and the stored value are cleared, because a bucket can refer
                // to the column either way.
                item.SetCustomBucketValueColumnIDNull();
                item.SetCustomBucketValueNull();
            }
            foreach (var item in this.GetCustomBucketsDimensionsReferredToInputColumn(row))
            {
                item.SetCustomDimensionColumnIDNull();
                item.SetCustomDimensionValueNull();
            }

            // Remove from filter.
            foreach (var item in this.GetFilterItemsReferredToInputColumn(row))
            {
                item.SetFilterExpressionIDNull();
                item.SetFilterValueNull();
            }

            // Remove calculated fields
            foreach (var item in this.GetCalculatedFieldsReferredToInputColumn(row.ColumnName))
            {
                // Uses the default undo setting, so each deleted calculated field records its own
                // undo snapshot through the controller.
                DeleteCalculatedField(item.ID);
            }
            // Remove from LookUpRules
            foreach (var item in this.GetLookUpRuleRowsReferredToInputColumn(row.ColumnName))
            {
                DeleteLookUpRule(item.ID);
            }

        }

        /// <summary>
        /// The column name is matched without regard to case, so every live column of this layer
        /// whose name differs only in case is detached and removed.
        /// </summary>
        public void ClearColumnsInInputDatasetReferredToInputColumn(string item)
        {
            foreach (var row in this.SearchForExactColumnName(item))
            {
                this.SetNullToItemsReferredToColumn(row);
                // Rows.Remove takes the row out of the table at once rather than marking it
                // Deleted. It therefore stops showing up in GetInputDatasetColumns straight away.
                this.ControllerState.StateDO.InputDatasetColumns.Rows.Remove(row);
            }
        }

        /// <summary>
        /// Nulls the column reference on mapping items whose InputDatasetColumnID no longer matches
        /// any live input column of this layer. Returns how many items were cleared; for example,
        /// items pointing at IDs 4 and 9 when only column 4 exists gives 1.
        /// </summary>
        public int CleanBlankColumnRefsInMappingItems()
        {
            IEnumerable<MappingTreeItemsRow> inputDatasetColumnsMapping =
                    from item in this.GetMappingTreeItemsForAllPositions()
                    where !item.IsInputDatasetColumnIDNull()
                    select item;

            // find mapping rows with column id that doest exists in input dataset columns anymore
            int[] columnsIds = (from item in this.GetInputDatasetColumns() select item.ID).ToArray();
            // The column IDs are collected once into an array, so each mapping item is checked
            // against that fixed snapshot.
            MappingTreeItemsRow[] mappingRowsToClear = inputDatasetColumnsMapping.Where(tmp =>
                    !tmp.IsInputDatasetColumnIDNull() &&
                    !columnsIds.Contains(tmp.InputDatasetColumnID)).ToArray();

            // clear column id from mapping rows
            foreach (var itemToClear in mappingRowsToClear)
            {
                itemToClear.SetInputDatasetColumnIDNull();
            }

            return mappingRowsToClear.Count();
        }

        /// <summary>
        /// For each name, and for each live column matching it case-insensitively, emits one
        /// UpdateMappingDescriptor per dependent mapping item, bucket value, bucket dimension,
        /// filter item, lookup rule, post-process rule and calculated field. Each descriptor
        /// carries a category, a display location and the column name.
        /// </summary>
        public List<UpdateMappingDescriptor> GetAllMappingReferredToColumn(IEnumerable<string> rowNames)
        {
            var rowsToRemapList = new List<UpdateMappingDescriptor>();

            var layerType = GetLayerDisplayName();
            foreach (var item in rowNames)
            {
                foreach (var row in this.SearchForExactColumnName(item))
                {
                    // mapping rows
                    foreach (var mappingItem in GetMappingItemsReferredToInputColumn(row))
                    {
                        var position = GetPositionByID(mappingItem.WorkingPositionID);
                        // The path is built from the item's own position rather than the active
                        // one, so items in other positions get correct locations.
                        var xPathToTreeItemRow = GetXSLTPathToMappingTreeItemRow(mappingItem.WorkingPositionID, mappingItem);

                        // Produces layer/position-name(description)/ followed by the item's path,
                        // for example Layer/Type(Desc)/Parent/Child. The root item's name is not
                        // part of the path.
                        var whereToDisplay = string.Format("{0}/{1}({2})/",
                            layerType, this.GetRMLSchemaConfiguration().GetPositionName(PostionTypeProxy.Instance.GetPostionTypeByID(position.TypeID)),
                            position.Description) + xPathToTreeItemRow;

                        UpdateMappingDescriptor mappingDescriptor = new UpdateMappingDescriptor(
                                mappingItem.WorkingPositionID,
                                SynchronizationMappingCleaningType.NodeMapping, whereToDisplay, row.ColumnName, null);
                        rowsToRemapList.Add(mappingDescriptor);
                    }


                    // custom buckets rows
                    foreach (var item2 in GetCustomBucketsValuesReferredToInputColumn(row))
                    {
                        UpdateMappingDescriptor mappingDescriptor = GetDescriptorFromValuePartOfNode(item2, row.ColumnName);
                        rowsToRemapList.Add(mappingDescriptor);
                    }


                    // custom buckets rows
                    foreach (var item2 in GetCustomBucketsDimensionsReferredToInputColumn(row))
                    {
                        UpdateMappingDescriptor mappingDescriptor = GetDescriptorFromDimensionPartOfNode(item2, row.ColumnName);
                        rowsToRemapList.Add(mappingDescriptor);
                    }

                    // filter rows
                    foreach (var item3 in GetFilterItemsReferredToInputColumn(row))
                    {
                        var filterRow = GetFilterExpressionByID(item3.FilterExpressionID);
                        // GetFilterExpressionByID ignores expressions without a working position
                        // by default. Items belonging to global filters therefore get a null
                        // position in their descriptor.
                        int? workingPositionID = (filterRow != null) ? (int?)filterRow.WorkingPositionID : null;

                        UpdateMappingDescriptor mappingDescriptor = new UpdateMappingDescriptor(
                                workingPositionID, SynchronizationMappingCleaningType.FilterMapping,
                                this.FilterExpressionItemToString(item3), row.ColumnName, null);

                        rowsToRemapList.Add(mappingDescriptor);
                    }

                    foreach (var lookUpRule in this.GetLookUpRuleRowsReferredToInputColumn(row.ColumnName))
                    {
                        UpdateMappingDescriptor mappingDescriptor = new UpdateMappingDescriptor(
                            null, SynchronizationMappingCleaningType.LookUpRuleMapping,
                            string.Format("[{0}]->[{1}]", lookUpRule.DataSourceBindingColumnName, lookUpRule.ColumnNameToAdd),
                            row.ColumnName, null);

                        rowsToRemapList.Add(mappingDescriptor);
                    }

                    foreach (var postProcessRuleRow in GetPostProcessingRulesReferredToInputColumn(row.ColumnName))
                    {
                        UpdateMappingDescriptor mappingDescriptor = new UpdateMappingDescriptor(
                            null, SynchronizationMappingCleaningType.PostProcessRulesMapping,
                            postProcessRuleRow.Expression,
                            row.ColumnName, null);

                        rowsToRemapList.Add(mappingDescriptor);
                    }

                    foreach (var calculatedField in GetCalculatedFieldsReferredToInputColumn(row.ColumnName))
                    {
                        UpdateMappingDescriptor mappingDescriptor = new UpdateMappingDescriptor(
                            null, SynchronizationMappingCleaningType.CalculatedFieldMapping,
                            string.Format("[{0}]->[{1}]", calculatedField.ColumnName, calculatedField.Expression),
                            row.ColumnName, null);

                        rowsToRemapList.Add(mappingDescriptor);
                    }
                }
            }

            return rowsToRemapList;

        }

        /// <summary>
        /// Renders a bucket against the layer's current columns, calculated fields and lookup
        /// rules. GetDescriptorForDock can be given other lists instead.
        /// </summary>
        public CustomBucketNodeDescripor GetCustomNodeInfo(string keyNodePrefix, string valueNodePrefix, bool withDetails, GlobalCustomBucketsRow customBucketRow)
        {
            return this.GetDescriptorForDock(keyNodePrefix, valueNodePrefix, withDetails, customBucketRow,
                this.GetInputDatasetColumns(), this.GetCalculatedFields(), this.GetLookUpRuleRows());
        }

        /// <summary>
        /// Builds display texts for both sides of a bucket: KeyNode from the dimension fields and
        /// ValueNode from the value fields. Null database fields are turned into null arguments so
        /// the renderer can tell which source is set.
        /// </summary>
        public CustomBucketNodeDescripor GetDescriptorForDock(string keyNodePrefix, string valueNodePrefix, bool withDetails, GlobalCustomBucketsRow customBucketRow,
            List<InputDatasetColumnsRow> dataSetColumns, List<CalculatedFieldsRow> calculatedFields, List<LookUpRulesRow> lookUpRules)
        {
            var descriptor = new CustomBucketNodeDescripor();

            int? keyColumnID = !customBucketRow.IsCustomDimensionColumnIDNull() ? (int?)customBucketRow.CustomDimensionColumnID : null;
            int? keyCalculatedFieldID = !customBucketRow.IsCustomDimensionCalculatedFieldIDNull() ? (int?)customBucketRow.CustomDimensionCalculatedFieldID : null;
            int? keyLookUpRuleID = !customBucketRow.IsCustomDimensionLookUpRuleIDNull() ? (int?)customBucketRow.CustomDimensionLookUpRuleID : null;
            string keyValue = customBucketRow.IsCustomDimensionValueNull() ? null : customBucketRow.CustomDimensionValue;

            descriptor.KeyNode = GetNodeTextByCustomBucketColumnID(customBucketRow, (PositionDataTreeItemMappingType)customBucketRow.CustomDimensionMappingType,
                keyColumnID, keyCalculatedFieldID, keyLookUpRuleID, keyValue, keyNodePrefix, withDetails, dataSetColumns, calculatedFields, lookUpRules);

            int? valueColumnID = !customBucketRow.IsCustomBucketValueColumnIDNull() ? (int?)customBucketRow.CustomBucketValueColumnID : null;
            int? valueCalculatedFieldID = !customBucketRow.IsCustomBucketValueCalculatedFieldIDNull() ? (int?)customBucketRow.CustomBucketValueCalculatedFieldID : null;
            int? valueLookUpRuleID = !customBucketRow.IsCustomBucketValueLookUpRuleIDNull() ? (int?)customBucketRow.CustomBucketValueLookUpRuleID : null;
            string valueValue = customBucketRow.IsCustomBucketValueNull() ? null : customBucketRow.CustomBucketValue;

            descriptor.ValueNode = GetNodeTextByCustomBucketColumnID(customBucketRow, (PositionDataTreeItemMappingType)customBucketRow.CustomBucketValueMappingType,
                valueColumnID, valueCalculatedFieldID, valueLookUpRuleID, valueValue, valueNodePrefix, withDetails, dataSetColumns, calculatedFields, lookUpRules);

            return descriptor;
        }

        /// <summary>
        /// Turns one side of a bucket into display text, according to its mapping type. Calculated
        /// fields show their name, or "(name) expression" with details. Lookup rules show the
        /// embraced added column, with details also the lookup value. Input columns show the
        /// embraced column name. Empty shows a fixed marker, and any other type shows the stored
        /// value. A missing source leaves the text null.
        /// </summary>
        private static string GetNodeTextByCustomBucketColumnID(GlobalCustomBucketsRow customBucketRow, PositionDataTreeItemMappingType mappingType,
            int? columnID, int? calculatedFieldID, int? lookUpRuleID, string columnValue, string namePrefix, bool withDetails,
            List<InputDatasetColumnsRow> dataSetColumns, List<CalculatedFieldsRow> calculatedFields, List<LookUpRulesRow> lookUpRules)
        {
            string nodeText = null;

            switch (mappingType)
            {
                case PositionDataTreeItemMappingType.CalculatedField:
                    if (calculatedFieldID.HasValue)
                    {
                        var calculatedField = calculatedFields.Where(item => item.ID == calculatedFieldID.Value).FirstOrDefault();
                        if (calculatedField != null)
                        {
                            nodeText = withDetails
                                ? string.Format("({0}) {1}", calculatedField.ColumnName, calculatedField.Expression)
                                : calculatedField.ColumnName;
                        }
                    }
                    break;
                case PositionDataTreeItemMappingType.LookUpRule:
                    if (lookUpRuleID.HasValue)
                    {
                        var lookUpRule = lookUpRules.Where(item => item.ID == lookUpRuleID.Value).FirstOrDefault();
                        if (lookUpRule != null)
                        {
                            nodeText = withDetails
                                ? string.Format("{0} ({1})", StringHelper.EmbraceColumnName(lookUpRule.LookUpValue), StringHelper.EmbraceColumnName(lookUpRule.ColumnNameToAdd))
                                : StringHelper.EmbraceColumnName(lookUpRule.ColumnNameToAdd);
                        }
                    }
                    break;
                case PositionDataTreeItemMappingType.InputDatasetColumn:
                    if (columnID.HasValue)
                    {
                        var column = dataSetColumns.Where(item => item.ID == columnID.Value).FirstOrDefault();
                        if (column != null)
                        {
                            nodeText = StringHelper.EmbraceColumnName(column.ColumnName);
                        }
                    }
                    break;
                case PositionDataTreeItemMappingType.Empty:
                    nodeText = "<Empty Field>";
                    break;
                // Constant and Expression mappings show the stored value text.
                default:
                    if (!string.IsNullOrEmpty(columnValue))
                    {
                        nodeText = columnValue;
                    }
                    break;
            }

            // The prefix is joined to the text as prefix->text. When no text was found, the prefix
            // alone is returned; when there is no prefix, the text alone is returned.
            if (string.IsNullOrEmpty(nodeText))
                return namePrefix;

            if (string.IsNullOrEmpty(namePrefix))
                return nodeText;

            return string.Format("{0}->{1}", namePrefix, nodeText);
        }

        /// <summary>
        /// Builds the remapping descriptor for a bucket's dimension side. The bracketed text names
        /// the source, with calculated fields and lookup rows tagged in the label, and the bucket's
        /// ID is carried along.
        /// </summary>
        private UpdateMappingDescriptor GetDescriptorFromDimensionPartOfNode(GlobalCustomBucketsRow element, string columnName)
        {
            SynchronizationMappingCleaningType mappingType = SynchronizationMappingCleaningType.CustomBucketsDimensionMapping;

            if (element.CustomDimensionMappingType == (int)PositionDataTreeItemMappingType.InputDatasetColumn)
            {
                return new UpdateMappingDescriptor(
                        null, mappingType,
                        string.Format("[{0}]", this.GetInputDatasetColumn(element.CustomDimensionColumnID).ColumnName), columnName, element.ID);
            }
            if (element.CustomDimensionMappingType == (int)PositionDataTreeItemMappingType.Expression)
            {
                return new UpdateMappingDescriptor(
                        null, mappingType,
                        string.Format("[{0}]", element.CustomDimensionValue), columnName, element.ID);
            }
            if (element.CustomDimensionMappingType == (int)PositionDataTreeItemMappingType.CalculatedField)
            {
                return new UpdateMappingDescriptor(
                        null, mappingType,
                        string.Format("[{0}]", (this.GetCalculatedFieldByID(element.CustomDimensionCalculatedFieldID).ColumnName + " (Calculated Field)")), columnName, element.ID);
            }
            if (element.CustomDimensionMappingType == (int)PositionDataTreeItemMappingType.LookUpRule)
            {
                return new UpdateMappingDescriptor(
                        null, mappingType,
                        string.Format("[{0}]", (this.GetLookUpRuleRowByID(element.CustomDimensionLookUpRuleID).ColumnNameToAdd + " (LookUp Row)")), columnName, element.ID);
            }
            // GetAllMappingReferredToColumn passes only buckets that matched one of the four
            // handled mapping types, so this throw is not reached from there.
            throw new NotImplementedException();
        }

        /// <summary>
        /// Same as the dimension version, but reads the value-side fields and marks the descriptor
        /// as CustomBucketsValueMapping.
        /// </summary>
        private UpdateMappingDescriptor GetDescriptorFromValuePartOfNode(GlobalCustomBucketsRow element, string columnName)
        {
            SynchronizationMappingCleaningType mappingType = SynchronizationMappingCleaningType.CustomBucketsValueMapping;
            if (element.CustomBucketValueMappingType == (int)PositionDataTreeItemMappingType.InputDatasetColumn)
            {
                return new UpdateMappingDescriptor(
                        null, mappingType,
                        string.Format("[{0}]", this.GetInputDatasetColumn(element.CustomBucketValueColumnID).ColumnName), columnName, element.ID);
            }
            if (element.CustomBucketValueMappingType == (int)PositionDataTreeItemMappingType.Expression)
            {
                return new UpdateMappingDescriptor(
                        null, mappingType,
                        string.Format("[{0}]", element.CustomBucketValue), columnName, element.ID);
            }
            if (element.CustomBucketValueMappingType == (int)PositionDataTreeItemMappingType.CalculatedField)
            {
                return new UpdateMappingDescriptor(
                        null, mappingType,
                        string.Format("[{0}]", (this.GetCalculatedFieldByID(element.CustomBucketValueCalculatedFieldID).ColumnName + " (Calculated Field)")), columnName, element.ID);
            }
            if (element.CustomBucketValueMappingType == (int)PositionDataTreeItemMappingType.LookUpRule)
            {
                return new UpdateMappingDescriptor(
                        null, mappingType,
                        string.Format("[{0}]", (this.GetLookUpRuleRowByID(element.CustomBucketValueLookUpRuleID).ColumnNameToAdd + " (LookUp Row)")), columnName, element.ID);
            }
            throw new NotImplementedException();
        }

        public RMLSchemaConfiguration GetRMLSchemaConfiguration()
        {
            return this.RMLSchemaData.RMLSchemaConfiguration;
        }

        /// <summary>
        /// Each call builds a new list from StateDO. Rows added or deleted later do not appear in a
        /// list that was already returned.
        /// </summary>
        public List<CalculatedFieldsRow> GetCalculatedFields()
        {
            return this.ControllerState.StateDO.CalculatedFields.Where(row =>
                row.RowState != DataRowState.Deleted && row.LayerType == (int)LayerType).ToList();
        }

        public CalculatedFieldsRow GetCalculatedFieldByID(int calculatedFieldID)
        {
            return this.GetCalculatedFields().Where(field => field.ID == calculatedFieldID).FirstOrDefault();
        }

        public List<LookUpRulesRow> GetLookUpRuleRows()
        {
            return this.ControllerState.StateDO.LookUpRules.Where(row =>
                 row.RowState != DataRowState.Deleted && row.LayerType == (int)LayerType).ToList();
        }

        /// <summary>
        /// Copies each lookup rule row of this layer into a LookUpRule object with the same six
        /// fields. The objects are separate from the rows, so changing them does not change
        /// StateDO.
        /// </summary>
        public List<LookUpRule> GetLookUpRules()
        {
            var rows = this.GetLookUpRuleRows();
            var rulesList = new List<LookUpRule>();
            foreach (var ruleRow in rows)
            {
                LookUpRule rule = new LookUpRule()
                {
                    ColumnNameToAdd = ruleRow.ColumnNameToAdd,
                    DataSourceBindingColumnName = ruleRow.DataSourceBindingColumnName,
                    LookUpKey = ruleRow.LookUpKey,
                    LookUpValue = ruleRow.LookUpValue,
                    LookUpSource = ruleRow.LookUpSource,
                    SourceType = ruleRow.SourceType
                };
                rulesList.Add(rule);
            }
            return rulesList;
        }

        public LookUpRulesRow GetLookUpRuleRowByID(int lookUpRowID)
        {
            return this.GetLookUpRuleRows().Where(field => field.ID == lookUpRowID).FirstOrDefault();
        }

        /// <summary>
        /// Returns null when no live rule of this layer has the ID. Otherwise it returns a new
        /// LookUpRule copied from the row.
        /// </summary>
        public LookUpRule GetLookUpRuleByID(int lookUpRowID)
        {
            LookUpRulesRow row = this.GetLookUpRuleRowByID(lookUpRowID);
            if (row == null)
                return null;
            LookUpRule rule = new LookUpRule()
            {
                ColumnNameToAdd = row.ColumnNameToAdd,
                DataSourceBindingColumnName = row.DataSourceBindingColumnName,
                LookUpKey = row.LookUpKey,
                LookUpValue = row.LookUpValue,
                LookUpSource = row.LookUpSource,
                SourceType = row.SourceType
            };
            return rule;
        }

        /// <summary>
        /// Positions methods
        /// </summary>
        public List<WorkingPositionsRow> GetPositions()
        {
            return this.ControllerState.StateDO.WorkingPositions.Where(row =>
                row.RowState != DataRowState.Deleted && row.LayerType == (int)LayerType).ToList();
        }
        /// <summary>
        /// Returns null when the ID is unknown or belongs to another layer.
        /// </summary>
        public WorkingPositionsRow GetPositionByID(int positionID)
        {
            return this.GetPositions().Where(position => position.ID == positionID).FirstOrDefault();
        }

        /// <summary>
        /// Only position-bound expressions are returned. Global expressions, which have a null
        /// working position, never match a position ID here.
        /// </summary>
        public List<FilterExpressionsRow> GetFilterExpressions(int workingPositionID)
        {
            return this.ControllerState.StateDO.FilterExpressions.Where(row =>
                row.RowState != DataRowState.Deleted &&
                row.LayerType == (int)LayerType &&
                !row.IsWorkingPositionIDNull() &&
                row.WorkingPositionID == workingPositionID).ToList();
        }

        public List<FilterExpressionsRow> GetFilterExpressionsForActivePosition()
        {
            return this.GetFilterExpressions(this.GetActivePositionID());
        }

        public bool CheckColumnContentType(string typeName, string columnName, int rowNumberToInstpect)
        {
            return this.InputDataStorage.CheckColumnContentType(typeName, columnName, rowNumberToInstpect);
        }

        /// <summary>
        /// Keeps every position-bound expression of this layer and leaves out the global ones.
        /// </summary>
        public List<FilterExpressionsRow> GetFilterExpressionsForAllPositions()
        {
            return this.GetFilterExpressions().Where(row => !row.IsWorkingPositionIDNull()).ToList();
        }

        public List<FilterExpressionsRow> GetFilterExpressions()
        {
            return this.ControllerState.StateDO.FilterExpressions.Where(row =>
                row.RowState != DataRowState.Deleted && row.LayerType == (int)LayerType).ToList();
        }

        /// <summary>
        /// Children are looked up only within the active position's expressions, so a child of the
        /// given expression is found only if it belongs to the active position.
        /// </summary>
        public List<FilterExpressionsRow> GetFilterExpressionChildren(FilterExpressionsRow expression)
        {
            return this.GetFilterExpressionsForActivePosition().Where(child => !child.IsGroupParentIDNull()
                && child.GroupParentID == expression.ID).ToList();
        }

        /// <summary>
        /// Filters methods.
        /// </summary>
        public List<FilterExpressionItemsRow> GetFilterExpressionItems()
        {
            return this.ControllerState.StateDO.FilterExpressionItems.Where(row =>
                row.RowState != DataRowState.Deleted && row.LayerType == (int)LayerType).ToList();
        }


        /// <summary>
        /// Looks the item up only under the given expression within the active position. It returns
        /// null if the expression belongs to another position.
        /// </summary>
        public FilterExpressionItemsRow GetFilterExpressionItem(int selectedFilterExpressionID, int selectedFilterItemID)
        {
            return this.GetFilterExpressionItemByFilterExpressionID(selectedFilterExpressionID).Where(item => item.ID == selectedFilterItemID).FirstOrDefault();
        }

        public FilterExpressionItemsRow[] GetFilterItemsByWorkingPositionAndExpressionID(
            int workingPositionID, int filterExpressionID)
        {
            // This pairs each item with its own expression in this layer and keeps those whose
            // position matches.
            return this.GetFilterItemsByExpressionID(filterExpressionID)
                .SelectMany(filterItem => this.ControllerState.StateDO.FilterExpressions,
                (filterItem, filterExpression) => new { filterItem, filterExpression })
                .Where(a => a.filterExpression.RowState != DataRowState.Deleted && a.filterExpression.LayerType == (int)LayerType &&
                    a.filterExpression.ID == a.filterItem.FilterExpressionID &&
                    !a.filterExpression.IsWorkingPositionIDNull() && a.filterExpression.WorkingPositionID == workingPositionID)
                .Select(a => a.filterItem).ToArray();
        }

        /// <summary>
        /// Pairs every filter item with every filter expression and keeps the pairs where the item
        /// belongs to the requested expression of this layer. The result is deferred, so the
        /// pairing is evaluated again each time it is enumerated.
        /// </summary>
        public IEnumerable<FilterExpressionItemsRow> GetFilterItemsByExpressionID(int filterExpressionID)
        {
            return this.ControllerState.StateDO.FilterExpressionItems
                .SelectMany(filterItem => this.ControllerState.StateDO.FilterExpressions,
                (filterItem, filterExpression) => new { filterItem, filterExpression })
                .Where(a => a.filterItem.RowState != DataRowState.Deleted && a.filterExpression.RowState != DataRowState.Deleted &&
                    a.filterItem.FilterExpressionID == a.filterExpression.ID && a.filterItem.FilterExpressionID == filterExpressionID &&
                    !a.filterItem.IsFilterExpressionIDNull() && a.filterExpression.LayerType == (int)LayerType)
                    .Select(a => a.filterItem);
        }

        /// <summary>
        /// Finds a position-bound expression by ID and position. Unlike the other lookups, it
        /// throws rather than returning null when nothing matches, which stops the parent walk in
        /// GetXSLTPathToExpressionTreeItemRow.
        /// </summary>
        private FilterExpressionsRow GetFilterExpressionByWorkingPositionIDAndExpressionID(int workingPositionID, int expressionID)
        {
            FilterExpressionsRow returnValue = null;

            foreach (var allFilter in this.ControllerState.StateDO.FilterExpressions)
            {
                if (allFilter.RowState != DataRowState.Deleted &&
                    allFilter.LayerType == (int)LayerType &&
                    !allFilter.IsWorkingPositionIDNull() &&
                    allFilter.WorkingPositionID == workingPositionID &&
                    allFilter.ID == expressionID)
                {
                    returnValue = allFilter;
                    break;
                }
            }
            if (returnValue == null)
                throw new Exception(string.Format("Unable to find Expression Tree Item ID {0} for Working Position ID {1}",
                    expressionID, workingPositionID));

            return returnValue;
        }

        /// <summary>
        /// Linear scan over this layer's live filter items. It returns null when no item has the
        /// ID.
        /// </summary>
        public FilterExpressionItemsRow GetFilterExpressionItem(int ID)
        {
            foreach (var item in this.GetFilterExpressionItems())
                if (item.ID == ID)
                    return item;

            return null;
        }

        /// <summary>
        /// Restricted to expressions of the active position. An expression ID from another position
        /// yields an empty list.
        /// </summary>
        public List<FilterExpressionItemsRow> GetFilterExpressionItemByFilterExpressionID(int filterExpressionID)
        {
            return this.ControllerState.StateDO.FilterExpressionItems
                .SelectMany(filterItem => this.ControllerState.StateDO.FilterExpressions,
                (filterItem, filterExpression) => new { filterItem, filterExpression })
                .Where(a => a.filterItem.RowState != DataRowState.Deleted && a.filterExpression.RowState != DataRowState.Deleted &&
                    a.filterExpression.LayerType == (int)LayerType && !a.filterExpression.IsWorkingPositionIDNull() &&
                    a.filterExpression.WorkingPositionID == this.GetActivePositionID() && a.filterItem.FilterExpressionID == a.filterExpression.ID &&
                    a.filterItem.FilterExpressionID == filterExpressionID && a.filterItem.LayerType == (int)LayerType
                    && a.filterExpression.LayerType == (int)LayerType)
                    .Select(a => a.filterItem).ToList();
        }

        /// <summary>
        /// Every input column query in the class goes through this layer filter. Rows removed with
        /// Rows.Remove vanish, and rows marked Deleted are skipped.
        /// </summary>
        public List<InputDatasetColumnsRow> GetInputDatasetColumns()
        {
            return this.ControllerState.StateDO.InputDatasetColumns.Where(row =>
                 row.RowState != DataRowState.Deleted && row.LayerType == (int)LayerType).ToList();
        }

         /// <summary>
         /// Keys are column names compared case-sensitively. Dictionary.Add throws if two live
         /// columns of the layer share the exact same name, so callers rely on names being unique
         /// within a layer.
         /// </summary>
         public Dictionary<string, string> GetColumnNamesWithTypesFromStateDO()
         {
             var inputDatasetColumns = this.GetInputDatasetColumns();

             Dictionary<string, string> result = new Dictionary<string, string>();

             foreach (var item in inputDatasetColumns)
             {
                 result.Add(item.ColumnName, item.ColumnType);
             }

             return result;
        }

        public InputDatasetColumnsRow GetInputDatasetColumn(int columnID)
        {
            return this.GetInputDatasetColumns().Where(row => row.ID == columnID).FirstOrDefault();
        }

        /// <summary>
        /// Both sides are lower-cased, so "Amount", "AMOUNT" and "amount" all match one another.
        /// Several columns can be returned.
        /// </summary>
        public List<InputDatasetColumnsRow> SearchForExactColumnName(string name)
        {
            return this.GetInputDatasetColumns().Where(resultItem => resultItem.ColumnName.ToLower() == name.ToLower()).ToList();
        }

        /// <summary>
        /// Case-insensitive substring match. An empty search string matches every column.
        /// </summary>
        public List<InputDatasetColumnsRow> SearchForSubstringInColumnName(string name)
        {
            return this.GetInputDatasetColumns().Where(resultItem => resultItem.ColumnName.ToLower().Contains(name.ToLower())).ToList();
        }

        /// <summary>
        /// Takes the position-bound expression with the ID and keeps it only if it belongs to the
        /// active position, otherwise null.
        /// </summary>
        public FilterExpressionsRow GetFilterExpressionFromActiveWorkingPosition(int filterExpressionID)
        {
            return this.GetFilterExpressionsByID(filterExpressionID)
                .Where(row => row.WorkingPositionID == GetActivePositionID()).FirstOrDefault();
        }

        /// <summary>
        /// Returns early when the index is unchanged, so the row is not written at all in that
        /// case.
        /// </summary>
        public void UpdateDataGridPositionIndex(WorkingPositionsRow postion, int rowIndex)
        {
            if (postion.PositionInDataGrid == rowIndex)
                return;

            postion.PositionInDataGrid = rowIndex;
        }

        /// <summary>
        /// By default only position-bound expressions are found. Pass false to let a global
        /// expression with the ID be returned as well.
        /// </summary>
        public FilterExpressionsRow GetFilterExpressionByID(int filterExpressionID, bool needWorkingPositionNullCheck = true)
        {
            return this.GetFilterExpressionsByID(filterExpressionID, needWorkingPositionNullCheck).FirstOrDefault();
        }

        private IEnumerable<FilterExpressionsRow> GetFilterExpressionsByID(int filterExpressionID, bool needWorkingPositionNullCheck = true)
        {
            var returnValue = this.ControllerState.StateDO.FilterExpressions.Where(row =>
                row.RowState != DataRowState.Deleted && row.LayerType == (int)LayerType
                && row.ID == filterExpressionID);

            if (needWorkingPositionNullCheck)
                returnValue = returnValue.Where(row => !row.IsWorkingPositionIDNull());

            return returnValue;
        }

        /// <summary>
        /// Mapping items methods.
        /// </summary>
        public List<MappingTreeItemsRow> GetMappingTreeItems()
        {
            // Scoped to the active position. While no position is active, the ID is -1 and the
            // result is normally empty.
            return this.GetMappingTreeItemsByPositionID(this.GetActivePositionID());
        }

        /// <summary>
        /// Returns the cached list of all live mapping items in this layer, building it on first
        /// use. Because an empty list counts as not cached, a layer with no items is re-queried on
        /// every call. The cache is cleared by the position methods, InsertMappingTreeNode and the
        /// cleanup methods.
        /// </summary>
        public List<MappingTreeItemsRow> GetMappingTreeItemsForAllPositions()
        {
            if (this.cachedMappingTreeItemsForLayer.Count == 0)
            {
                this.cachedMappingTreeItemsForLayer = this.GetMappingTreeItemsForThisLayer();
            }

            return this.cachedMappingTreeItemsForLayer;
        }

        /// <summary>
        /// Filters the layer cache by position ID. The layer filter was already applied when the
        /// cache was built.
        /// </summary>
        private List<MappingTreeItemsRow> GetMappingTreeItemsByPositionIDInnerImp(int activePositionID)
        {
            return this.GetMappingTreeItemsForAllPositions().Where(row => row.WorkingPositionID == activePositionID).ToList();
        }

        private List<MappingTreeItemsRow> GetMappingTreeItemsForThisLayer()
        {
            return this.ControllerState.StateDO.MappingTreeItems.Where(row =>
                row.RowState != DataRowState.Deleted && row.LayerType == (int)LayerType).ToList();
        }

        /// <summary>
        /// Maps a position ID to the list of its mapping items. Only non-empty lists are stored, so
        /// a position with no items is recomputed on each request.
        /// </summary>
        private Dictionary<int, List<MappingTreeItemsRow>> cachedMappingTreeItemsForLayerAndPosition = new Dictionary<int, List<MappingTreeItemsRow>>();
        /// <summary>
        /// Holds every live mapping item of this layer as it was when last built. Rows deleted
        /// afterwards can still appear until one of the cache-clearing methods runs, which is why
        /// some callers check RowState again.
        /// </summary>
        private List<MappingTreeItemsRow> cachedMappingTreeItemsForLayer = new List<MappingTreeItemsRow>();
        /// <summary>
        /// Returns the cached list itself rather than a copy, so a caller that adds or removes
        /// entries changes what later calls see. The deletion and insertion methods evict the
        /// position's entry so it is rebuilt on the next read.
        /// </summary>
        public List<MappingTreeItemsRow> GetMappingTreeItemsByPositionID(int activePositionID)
        {
            if (this.cachedMappingTreeItemsForLayerAndPosition.Keys.Contains(activePositionID))
            {
                return cachedMappingTreeItemsForLayerAndPosition[activePositionID];
            }

            List<MappingTreeItemsRow> pos = this.GetMappingTreeItemsByPositionIDInnerImp(activePositionID);
            if (pos.Count > 0)
            {
                this.cachedMappingTreeItemsForLayerAndPosition[activePositionID] = pos;
            }

            return pos;
        }

        /// <summary>
        /// Only the active position's items are searched, and the query is deferred, so it runs
        /// when enumerated.
        /// </summary>
        public IEnumerable<MappingTreeItemsRow> GetChildrenOfMappigTreeItemRow(MappingTreeItemsRow mappingTreeItem)
        {
            IEnumerable<MappingTreeItemsRow> children =
                from child in this.GetMappingTreeItems()
                where !child.IsParentIDNull()
                    && child.ParentID == mappingTreeItem.ID
                select child;

            return children;
        }

        /// <summary>
        /// Checks only the supplied group. Children outside it are not seen, so the caller chooses
        /// the scope, for example one position's items.
        /// </summary>
        public bool HasChildren(MappingTreeItemsRow mappingTreeItem, IEnumerable<MappingTreeItemsRow> groupToSearchIn)
        {
            foreach (var item in groupToSearchIn)
            {
                if (!item.IsParentIDNull() && item.ParentID == mappingTreeItem.ID)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True only if some child in the group is itself restricted. Unrestricted children do not
        /// count.
        /// </summary>
        public bool HasChildrenIsRestricted(MappingTreeItemsRow mappingTreeItem, IEnumerable<MappingTreeItemsRow> groupToSearchIn)
        {
            foreach (var item in groupToSearchIn)
            {
                if (!item.IsParentIDNull() && item.ParentID == mappingTreeItem.ID && item.IsRestricted)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Searches all positions of the layer through the layer cache.
        /// </summary>
        public List<MappingTreeItemsRow> GetMappingTreeItemsByCalculatedFieldID(int calculatedFieldID)
        {
            return this.GetMappingTreeItemsForAllPositions().Where(row => !row.IsCalculatedFieldIDNull() &&
                row.CalculatedFieldID == calculatedFieldID).ToList();
        }

        /// <summary>
        /// Writes the row directly into StateDO. Unlike the controller-routed
        /// AddFilterExpressionItem, it takes no undo snapshot, raises no notification and does not
        /// accept changes.
        /// </summary>
        public void AddNewFilterExpressionItemsRow(int inputDatasetColumnID, long filterTypeID, string filterValue,
            int filterExpressionID, bool isAddQuotes, string filterOperation, string filterExpressionType)
        {
            var newRow = this.ControllerState.StateDO.FilterExpressionItems.NewFilterExpressionItemsRow();
            newRow.InputDatasetColumnID = inputDatasetColumnID;
            newRow.FilterTypeID = filterTypeID;
            newRow.FilterValue = filterValue;
            newRow.FilterExpressionID = filterExpressionID;
            newRow.IsAddQuotes = isAddQuotes;
            newRow.FilterOperation = filterOperation;
            newRow.FilterExpressionType = filterExpressionType;
            newRow.LayerType = (int)LayerType;

            this.ControllerState.StateDO.FilterExpressionItems.AddFilterExpressionItemsRow(newRow);
        }
        /// <summary>
        /// Looks only in the active position. The IsMappingTreeItem... queries below build on this,
        /// so they expect an item ID that exists there; otherwise the lookup yields null.
        /// </summary>
        public MappingTreeItemsRow GetMappingTreeItem(int itemID)
        {
            return this.GetMappingTreeItems().Where(item => item.ID == itemID).FirstOrDefault();
        }

        public MappingTreeItemsRow GetMappingTreeItemByPositionIDAndItemID(int workingPositionID, int itemID)
        {
            return this.GetMappingTreeItemsByPositionID(workingPositionID).Where(row => row.ID == itemID).FirstOrDefault();
        }

        /// <summary>
        /// An item counts as mapped when it has a column, calculated field, lookup rule or value
        /// set. Unmapped items are still returned when active and either unary or restricted.
        /// </summary>
        public List<MappingTreeItemsRow> GetAlreadyMappedItemsByPositionID(int activePositionID)
        {
            var filteredRows = this.GetMappingTreeItemsByPositionID(activePositionID).Where(row =>
            {
                // check if item is mapped
                if (row.IsInputDatasetColumnIDNull() && row.IsCalculatedFieldIDNull() &&
                    row.IsLookUpRuleIDNull() && row.IsTreeItemValueNull())
                {
                    // if item is not mapped return false (will not be selected)
                    // only if item is unary && is not active or is restricted && is not active
                    // bacause those items could be removed from mapping tree without unary group selection.
                    return row.IsUnary && row.IsActive || row.IsRestricted && row.IsActive;
                }
                else
                {
                    return true;
                }
            });
            return filteredRows.ToList();
        }

        /// <summary>
        /// Returns the items of the same position whose ParentID equals the given item's ParentID,
        /// the item itself included. Items with a null ParentID are never returned.
        /// </summary>
        public List<MappingTreeItemsRow> GetTreeItemsOnTheSameLevel(MappingTreeItemsRow mappingTreeItem)
        {
            var allMapings = GetMappingTreeItemsForAllPositions();
            var returnValue = (from element in allMapings
                               where element.WorkingPositionID == mappingTreeItem.WorkingPositionID
                               && !element.IsParentIDNull() && ((element.IsParentIDNull() && mappingTreeItem.IsParentIDNull())
                                                             || (!element.IsParentIDNull() && !mappingTreeItem.IsParentIDNull() && element.ParentID == mappingTreeItem.ParentID))
                               select element).ToList();

            return returnValue;
        }

        /// <summary>
        /// This layer's live custom buckets. All the bucket reference finders above work from this
        /// list.
        /// </summary>
        public List<GlobalCustomBucketsRow> GetCustomBuckets()
        {
            return this.ControllerState.StateDO.GlobalCustomBuckets.Where(item =>
                item.RowState != DataRowState.Deleted && item.LayerType == (int)LayerType).ToList();
        }

        /// <summary>
        /// Creates a deletable bucket whose two sides are Constant with no column. AcceptChanges is
        /// called on the whole StateDO, so any other pending row changes in the dataset are
        /// committed too.
        /// </summary>
        public GlobalCustomBucketsRow AddNewGlobalCustomBucket(string customBucketName)
        {
            GlobalCustomBucketsRow newRow = this.ControllerState.StateDO.GlobalCustomBuckets.NewGlobalCustomBucketsRow();

            newRow.LayerType = (int)LayerType;
            newRow.CustomBucketName = customBucketName;
            newRow.SetCustomDimensionColumnIDNull();
            newRow.SetCustomBucketValueColumnIDNull();

            newRow.CanBeDeleted = true;

            newRow.CustomDimensionMappingType = (int)PositionDataTreeItemMappingType.Constant;
            newRow.CustomBucketValueMappingType = (int)PositionDataTreeItemMappingType.Constant;

            this.ControllerState.StateDO.GlobalCustomBuckets.AddGlobalCustomBucketsRow(newRow);
            this.ControllerState.StateDO.AcceptChanges();

            return newRow;
        }

        /// <summary>
        /// Like the single-name overload, but also stores constant key and value texts. It commits
        /// the whole StateDO the same way.
        /// </summary>
        public GlobalCustomBucketsRow AddNewGlobalCustomBucket(string customBucketName, string customBucketKey, string customBucketValue)
        {
            GlobalCustomBucketsRow newRow = this.ControllerState.StateDO.GlobalCustomBuckets.NewGlobalCustomBucketsRow();

            newRow.CustomBucketName = customBucketName;
            newRow.LayerType = (int)LayerType;

            newRow.SetCustomDimensionColumnIDNull();
            newRow.SetCustomBucketValueColumnIDNull();
            newRow.CanBeDeleted = true;

            newRow.CustomDimensionMappingType = (int)PositionDataTreeItemMappingType.Constant;
            newRow.CustomBucketValueMappingType = (int)PositionDataTreeItemMappingType.Constant;

            newRow.CustomDimensionValue = customBucketKey;
            newRow.CustomBucketValue = customBucketValue;

            this.ControllerState.StateDO.GlobalCustomBuckets.AddGlobalCustomBucketsRow(newRow);
            this.ControllerState.StateDO.AcceptChanges();

            return newRow;
        }
        /// <summary>
        /// Builds the bucket through the three-argument overload, then marks it non-deletable and
        /// commits only the buckets table.
        /// </summary>
        public GlobalCustomBucketsRow AddNewGlobalCustomBucket(string customBucketName, string customBucketKey, string customBucketValue, bool CanBeDeleted)
        {
            GlobalCustomBucketsRow newRow = AddNewGlobalCustomBucket(customBucketName, customBucketKey, customBucketValue);
            newRow.CanBeDeleted = false;

            this.ControllerState.StateDO.GlobalCustomBuckets.AcceptChanges();
            return newRow;
        }

        /// <summary>
        /// Tri-state check box value: true when every position is checked, false when none are,
        /// null when they are mixed. A position whose IsChecked is null counts as checked, and an
        /// empty layer returns true. For example, checked, null, checked gives true; checked,
        /// unchecked gives null.
        /// </summary>
        public bool? GetAllPositionsChecked()
        {
            var list = GetPositions();
            if (list.Count == 0)
                return true;

            var value = list[0].IsIsCheckedNull() || list[0].IsChecked;
            foreach (var position in list)
            {
                if ((position.IsIsCheckedNull() || position.IsChecked) != value)
                    return null;
            }

            return value;
        }


        public int GetActivePositionID()
        {
            return this.ActivePositionID;
        }

        /// <summary>
        /// Returns false and raises no notification when the ID is already active. Otherwise it
        /// stores the ID and notifies the controller, passing on whether the tree needs updating.
        /// </summary>
        public bool SetActivePositionID(int activePositionID, bool needUpdateTree)
        {
            if (this.GetActivePositionID() == activePositionID)
            {
                return false;
            }

            this.ActivePositionID = activePositionID;
            this.ControllerState.NotifyActivePositionUpdated(needUpdateTree);

            return true;
        }

        /// <summary>
        /// The layer-wide item cache is cleared before the controller adds the position. The next
        /// GetMappingTreeItemsForAllPositions call then rebuilds it with the new position's items.
        /// </summary>
        public void AddPosition(PositionType positionType, string description, bool isChecked,
            ProcessingType processingType, int positionInDataGrid)
        {
            this.cachedMappingTreeItemsForLayer.Clear();
            this.ControllerState.AddPosition(this, positionType, description, isChecked, processingType, positionInDataGrid);
        }

        public void UpdatePosition(int positionID, string description, bool isChecked, Data.Enums.ProcessingType processingType)
        {
            this.cachedMappingTreeItemsForLayer.Clear();
            this.ControllerState.UpdatePosition(this, positionID, description, isChecked, processingType);
        }

        /// <summary>
        /// Both caches drop their data for the position before the controller deletes it, so no
        /// later read sees its old items.
        /// </summary>
        public void DeletePosition(int positionID)
        {
            this.cachedMappingTreeItemsForLayer.Clear();
            this.cachedMappingTreeItemsForLayerAndPosition.Remove(positionID);
            this.ControllerState.DeletePosition(this, positionID);
        }

        /// <summary>
        /// A position matches when its type's text or its description contains the search text,
        /// ignoring case. Positions with no description can still match by type.
        /// </summary>
        public List<WorkingPositionsRow> SearchForPositionType(string textToSearch)
        {
            return this.ControllerState.StateDO.WorkingPositions.Where(resultItem =>
                resultItem.RowState != DataRowState.Deleted && 
                resultItem.LayerType == (int)layerType &&
                ((PostionTypeProxy.Instance.GetPostionTypeByID(resultItem.TypeID)).ToString().ToLower().Contains(textToSearch.ToLower()) || 
                !resultItem.IsDescriptionNull() && resultItem.Description.ToLower().Contains(textToSearch.ToLower()))).ToList();
        }

        /// <summary>
        /// This wrapper and the filter wrappers below only forward to the controller with this
        /// layer as the first argument. Undo and notifications are left to the controller.
        /// </summary>
        public void UpdateAllPositionsChecked(bool checkedState)
        {
            this.ControllerState.UpdateAllPositionsChecked(this, checkedState);
        }

        public void AddFilterExpression(string ruleName, string ruleType, int? parentItemID, bool needNotify,
            bool needRememberUndoState, bool forGlobalFilter)
        {
            this.ControllerState.AddFilterExpression(this, ruleName, ruleType, parentItemID, needNotify, needRememberUndoState, forGlobalFilter);
        }

        public void UpdateFilterExpression(FilterExpressionsRow expression, string ruleName, string ruleType, bool forGlobalFilter)
        {
            this.ControllerState.UpdateFilterExpression(this, expression, ruleName, ruleType, forGlobalFilter);
        }

        public void DeleteFilterExpression(int filterExpressionID, bool forGlobalFilter)
        {
            this.ControllerState.DeleteFilterExpression(this, filterExpressionID, forGlobalFilter);
        }

        public void AddFilterExpressionItem(int inputDataSetColumnID, PositionDataFilterMappingType filterType,
            string filterOperation, string filterValue, bool needNotify, int filterExpressionID, bool forGlobalFilter)
        {
            this.ControllerState.AddFilterExpressionItem(this, inputDataSetColumnID,
                filterType, filterOperation, filterValue, needNotify, filterExpressionID, forGlobalFilter);
        }

        public void UpdateFilterExpressionItem(int filterExpressionItemID, int inputDatasetColumnID,
            string filterExpressionType, PositionDataFilterMappingType newType,
            string newFilterOperation, string newFilterValue, bool addQuotes)
        {
            this.ControllerState.UpdateFilterExpressionItem(this, filterExpressionItemID, inputDatasetColumnID, filterExpressionType, newType,
                newFilterOperation, newFilterValue, addQuotes);
        }

        public void DeleteFilterExpressionItem(int filterExpressionItemID, bool needNotify)
        {
            this.ControllerState.DeleteFilterExpressionItem(this, filterExpressionItemID, needNotify);
        }

        /// <summary>
        /// Inner-joins filter items to this layer's input columns by column ID and keeps those
        /// whose column name contains the text, ignoring case. Items whose column ID matches no
        /// live column are not returned.
        /// </summary>
        public List<FilterExpressionItemsRow> SearchForFilterExpressionItem(string textToSearch)
        {
            return this.GetFilterExpressionItems().Join(this.GetInputDatasetColumns(), resultItem => resultItem.InputDatasetColumnID,
                column => column.ID, (resultItem, column) => new { resultItem = resultItem, column = column })
                .Where(item => item.column.ColumnName.ToString().ToLower().Contains(textToSearch.ToLower())).Select(item => item.resultItem).ToList();
        }

        /// <summary>
        /// Walks up the parent chain, prefixing each parent's rule name and including the root's.
        /// For example, C under B under root A gives A/B/C. Global filters resolve parents among
        /// global expressions. Position-bound filters need workingPositionID and throw if a parent
        /// cannot be found in that position.
        /// </summary>
        public string GetXSLTPathToExpressionTreeItemRow(int? workingPositionID, FilterExpressionsRow row, bool forGlobalFilter)
        {
            string path = row.RuleName;
            if (row.IsGroupParentIDNull())
            {
                return path;
            }

            do
            {
                if (forGlobalFilter)
                {
                    row = this.GetGlobalFilterExpressionsByID(row.GroupParentID).FirstOrDefault();
                }
                else
                {
                    row = this.GetFilterExpressionByWorkingPositionIDAndExpressionID(workingPositionID.Value, row.GroupParentID);
                }

                path = string.Format("{0}/{1}", row.RuleName, path);

            } while (row != null && !row.IsGroupParentIDNull());

            return path;
        }

        /// <summary>
        /// Compares by TreeItemName, not by ID. Any mapped item of the same name in the row's
        /// position makes this true, so a duplicated node counts as mapped if any of its instances
        /// is.
        /// </summary>
        public bool IsItemMapped(MappingTreeItemsRow rowToSearch)
        {
            return this.GetAlreadyMappedItemsByPositionID(rowToSearch.WorkingPositionID)
                .Where(item => item.RowState != DataRowState.Deleted && item.TreeItemName == rowToSearch.TreeItemName).ToArray().Count() > 0;
        }

        /// <summary>
        /// Forwards to the controller, which applies the change to the tree item. The arguments
        /// after the mapping type name the source: a column ID, calculated field ID, lookup rule ID
        /// or value text.
        /// </summary>
        public void UpdateTreeItemMapping(MappingTreeItemsRow selectedRow, PositionDataTreeItemMappingType treeItemMappingType,
            int? treeItemSourceColumnID, int? treeItemCalculatedFieldID, int? lookUpRuleID, string treeItemValue, bool shouldBeActivated)
        {
            this.ControllerState.UpdateTreeItemMapping(this, selectedRow, treeItemMappingType, treeItemSourceColumnID,
                treeItemCalculatedFieldID, lookUpRuleID, treeItemValue, shouldBeActivated);
        }

        /// <summary>
        /// Always uses the active position. The item ID is interpreted within that position.
        /// </summary>
        public void CleanupMappingForTreeItem(int mappingTreeItemID)
        {
            this.ControllerState.CleanupMappingForTreeItem(this, this.ActivePositionID, mappingTreeItemID);
        }

        public void ActivateTreeNode(int mappingTreeItemRowID, bool isActive)
        {
            this.ControllerState.ActivateTreeNode(this, this.ActivePositionID, mappingTreeItemRowID, isActive);
        }

        public bool IsMappingTreeItemMappable(int mappingTreeItemRowID)
        {
            return this.GetMappingTreeItem(mappingTreeItemRowID).IsUsedForMapping;
        }

        public bool IsTalsaVelRecommended(int mappingTreeItemRowID)
        {
            return this.GetMappingTreeItem(mappingTreeItemRowID).TalsaVelRecommended;
        }

        public string TestModeConstant(int mappingTreeItemRowID)
        {
            return this.GetMappingTreeItem(mappingTreeItemRowID).TestModeConstant;
        }

        public bool IsMappingTreeItemDuplicatable(int mappingTreeItemRowID)
        {
            return this.GetMappingTreeItem(mappingTreeItemRowID).IsMultipleInstances;
        }

        /// <summary>
        /// A null flag counts as false.
        /// </summary>
        public bool IsMappingTreeItemApplyMappingToAll(int mappingTreeItemRowID)
        {
            MappingTreeItemsRow mappingTreeItem = this.GetMappingTreeItem(mappingTreeItemRowID);
            if (mappingTreeItem.IsIsApplyMappingToAllNull())
            {
                return false;
            }
            return mappingTreeItem.IsApplyMappingToAll;
        }

        public bool IsMappingTreeItemMapped(int mappingTreeItemRowID)
        {
            MappingTreeItemsRow mappingTreeItem = this.GetMappingTreeItem(mappingTreeItemRowID);
            return IsMappingTreeItemMapped(mappingTreeItem);
        }

        /// <summary>
        /// The item is mapped when any of its four source references is set. The mapping type value
        /// is not consulted.
        /// </summary>
        public bool IsMappingTreeItemMapped(MappingTreeItemsRow mappingTreeItem)
        {
            return !mappingTreeItem.IsInputDatasetColumnIDNull() ||
                   !mappingTreeItem.IsCalculatedFieldIDNull() ||
                   !mappingTreeItem.IsLookUpRuleIDNull() ||
                   !mappingTreeItem.IsTreeItemValueNull();
        }

        public bool IsMappingTreeItemUnary(int mappingTreeItemRowID)
        {
            return this.GetMappingTreeItem(mappingTreeItemRowID).IsUnary;
        }

        public bool IsMappingTreeItemRestricted(int mappingTreeItemRowID)
        {
            return this.GetMappingTreeItem(mappingTreeItemRowID).IsRestricted;
        }

        public bool IsMappingTreeItemActive(int mappingTreeItemRowID)
        {
            return this.GetMappingTreeItem(mappingTreeItemRowID).IsActive;
        }

        /// <summary>
        /// Only multi-instance items can be deleted, and only while at least one sibling shares
        /// their parent. Two instances on one level give true; a single instance gives false, since
        /// the count includes the item itself.
        /// </summary>
        public bool CanDeleteMappingTreeItem(int mappingTreeItemRowID)
        {
            MappingTreeItemsRow mappingTreeItem = this.GetMappingTreeItemByPositionIDAndItemID(this.ActivePositionID, mappingTreeItemRowID);

            if (!mappingTreeItem.IsMultipleInstances)
            {
                return false;
            }

            return this.GetTreeItemsOnTheSameLevel(mappingTreeItem).Count() > 1;
        }

        /// <summary>
        /// Passes the column to the controller's dock mapping routine, which maps it onto the tree
        /// item with the given mapping type.
        /// </summary>
        public void MapSourceColumnToTreeItem(int sourceColumnID, int mappingTreeItemRowID,
            PositionDataTreeItemMappingType treeItemMappingType)
        {
            this.ControllerState.MapDockColumnToTreeItem(this, sourceColumnID, mappingTreeItemRowID, treeItemMappingType);
        }

        public void ApplyMappingToAllPositionTypes(MappingTreeItemsRow rowToTakeMappingFrom)
        {
            this.ControllerState.ApplyMappingToAllPositionTypes(this, rowToTakeMappingFrom);
        }

        /// <summary>
        /// Evicts the active position's cache entry, since deletion changes its items. The
        /// layer-wide list is not cleared here.
        /// </summary>
        public void DeleteMappingTreeItem(int mappingTreeItemRowID, bool notifyAboutTreeItemRepaint,
            bool notifyAboutDataChanged)
        {
            this.cachedMappingTreeItemsForLayerAndPosition.Remove(this.GetActivePositionID());
            this.ControllerState.DeleteMappingTreeItem(this, mappingTreeItemRowID, notifyAboutTreeItemRepaint, notifyAboutDataChanged);
        }

        /// <summary>
        /// Drops the position's item list and the layer-wide list, so both rebuild from StateDO on
        /// the next read.
        /// </summary>
        public void RemovePositionAndCleanupCache(int posId)
        {
            this.cachedMappingTreeItemsForLayerAndPosition.Remove(posId);
            this.CleanupPositionsCache();
        }

        public void CleanupPositionsCache()
        {
            this.cachedMappingTreeItemsForLayer.Clear();
        }

        /// <summary>
        /// Clears both caches. Call it after changing MappingTreeItems outside this class, for
        /// example after undo or reload, so that reads are rebuilt from StateDO.
        /// </summary>
        public void CleanupCaches()
        {
            this.cachedMappingTreeItemsForLayer.Clear();
            this.cachedMappingTreeItemsForLayerAndPosition.Clear();
        }

        public void CleanupMappingForMappingTreeItem(int mappingTreeItemRowID)
        {
            this.ControllerState.CleanupMappingForTreeItem(this, this.ActivePositionID, mappingTreeItemRowID);
        }

        /// <summary>
        /// Returns silently for items that are not multi-instance; only those are passed to the
        /// controller to duplicate.
        /// </summary>
        public void DuplicateMappingTreeItem(MappingTreeItemsRow item, bool duplicateMapping)
        {
            if (!this.IsMappingTreeItemDuplicatable(item.ID))
            {
                return;
            }

            this.ControllerState.DuplicateTreeNode(this, item.ID, duplicateMapping, true);
        }

        /// <summary>
        /// Decides whether two tree items denote the same node across positions. Both positions
        /// must have the same type and the items the same name; two roots match at once. Otherwise
        /// it walks both ancestor chains together, prepending each parent's name, and returns false
        /// at the first mismatch.
        /// </summary>
        public bool CompareMappingTreeItemsByXSLTPath(MappingTreeItemsRow rowFirst, MappingTreeItemsRow rowSecond)
        {
            var postionFirst = GetPositionByID(rowFirst.WorkingPositionID);
            var postionSecond = GetPositionByID(rowSecond.WorkingPositionID);

            if (postionFirst.TypeID != postionSecond.TypeID)
            {
                // positions type no equal - fail
                return false;
            }

            string xPathFirst = rowFirst.TreeItemName;
            string xPathSecond = rowSecond.TreeItemName;
            if (xPathFirst != xPathSecond)
            {
                // tree item names not equal - fail
                return false;
            }

            if (rowFirst.IsParentIDNull() && rowSecond.IsParentIDNull())
            {
                // both rows have no parents - return result
                return xPathFirst == xPathSecond;
            }

            var firstPositionItems = this.GetMappingTreeItemsByPositionID(rowFirst.WorkingPositionID);
            var secondPositionItems = this.GetMappingTreeItemsByPositionID(rowSecond.WorkingPositionID);

            //find parent items - we will need them for search children items.
            do
            {
                var rowFirstParent = (from changedItem in firstPositionItems
                                      where changedItem.ID == rowFirst.ParentID
                                      select changedItem).FirstOrDefault();
                var rowSecondParent = (from searchedItem in secondPositionItems
                                       where searchedItem.ID == rowSecond.ParentID
                                       select searchedItem).FirstOrDefault();

                //search for two items with the same columname - than comare real indexes.
                var childrenWithTheSameNameFirst = (from item in firstPositionItems
                                                    where !item.IsParentIDNull() && item.ParentID == rowFirstParent.ID
                                                        && item.TreeItemName == rowFirst.TreeItemName
                                                    select item).ToList();

                // Several same-named siblings on the first side mean the name alone cannot
                // identify the node. When both rows also have identical full paths, the decision
                // moves to their sibling indexes instead.
                if (childrenWithTheSameNameFirst.Count > 1)
                {
                    //see if we compare two similar nodes, not same node.
                    var xPathFirstCompare = GetXSLTPathToMappingTreeItemRow(rowFirst.WorkingPositionID, rowFirst);
                    var xPathSecondComare = GetXSLTPathToMappingTreeItemRow(rowSecond.WorkingPositionID, rowSecond);
                    if (xPathFirstCompare == xPathSecondComare)
                    {
                        //we are comparing the same node in the same position, not two similar nodes - compare real index positions.
                        Dictionary<MappingTreeItemsRow, int> indexesForChildrenFirst = new Dictionary<MappingTreeItemsRow, int>();
                        childrenWithTheSameNameFirst.ForEach(o => indexesForChildrenFirst[o] = childrenWithTheSameNameFirst.IndexOf(o));

                        Dictionary<MappingTreeItemsRow, int> indexesForChildrenSecond = new Dictionary<MappingTreeItemsRow, int>();
                        var childrenWithTheSameNameSecond = (from item in secondPositionItems
                                                             where !item.IsParentIDNull() && item.ParentID == rowSecondParent.ID
                                                                   && item.TreeItemName == rowSecond.TreeItemName
                                                             select item).ToList();
                        childrenWithTheSameNameSecond.ForEach(o => indexesForChildrenSecond[o] = childrenWithTheSameNameSecond.IndexOf(o));

                        // Indexes follow the order of the position's item list. The second of two
                        // same-named siblings matches only the second one on the other side.
                        return (indexesForChildrenFirst[rowFirst] == indexesForChildrenSecond[rowSecond]);
                    }
                }
                else
                {
                    rowFirst = rowFirstParent;
                }
                rowSecond = rowSecondParent;

                // Reaching roots on both sides ends the walk before the root names are added, so,
                // as in GetXSLTPathToMappingTreeItemRow, roots are left out of the compared paths.
                if (rowFirst.IsParentIDNull() && rowSecond.IsParentIDNull())
                {
                    // we reach root item in both chain - compare path results.
                    break;
                }

                xPathFirst = string.Format("{0}/{1}", rowFirst.TreeItemName, xPathFirst);
                xPathSecond = string.Format("{0}/{1}", rowSecond.TreeItemName, xPathSecond);

                if (xPathFirst != xPathSecond)
                {
                    // paths are not equal - no need to search more.
                    return false;
                }

            } while (!rowFirst.IsParentIDNull() && !rowSecond.IsParentIDNull());


            // compare results.
            return xPathFirst == xPathSecond;
        }

        /// <summary>
        /// Builds the slash-separated path of tree item names from just below the root down to the
        /// row, with the root's own name left out. For example, B under A under root R gives A/B,
        /// and a root alone gives its own name. Parents are looked up in the given position.
        /// </summary>
        public string GetXSLTPathToMappingTreeItemRow( int activePositionID, MappingTreeItemsRow row)
        {
            string path = row.TreeItemName;
            if (row.IsParentIDNull())
            {
                return path;
            }

            do
            {
                row = this.GetMappingTreeItemByPositionIDAndItemID(activePositionID, row.ParentID);
                // The break comes before the name is added, which is what keeps the root out of
                // the path.
                if (row.IsParentIDNull())
                {
                    break;
                }
                path = string.Format("{0}/{1}", row.TreeItemName, path);

            } while (row.IsParentIDNull() == false);

            return path;
        }

        /// <summary>
        /// Same walk as the position-based overload, but parents are found in the supplied group.
        /// That group has to contain every ancestor of the row.
        /// </summary>
        public string GetXSLTPathToMappingTreeItemRow(IEnumerable<MappingTreeItemsRow> groupToSearchIn , MappingTreeItemsRow row)
        {
            string path = row.TreeItemName;
            if (row.IsParentIDNull())
            {
                return path;
            }

            do
            {
                row =
                    (from item in groupToSearchIn
                     where item.ID == row.ParentID
                     select item).FirstOrDefault<MappingTreeItemsRow>();

                if (row.IsParentIDNull())
                {
                    break;
                }
                path = string.Format("{0}/{1}", row.TreeItemName, path);

            } while (row.IsParentIDNull() == false);

            return path;

        }

        /// <summary>
        /// Groups rows by their path. Rows from different positions that share a path end up in one
        /// list; for example, A/B in two positions gives one key with two rows.
        /// </summary>
        public Dictionary<string, List<MappingTreeItemsRow>> GetXSLTPathToMappingTreeItemRowsList(List<MappingTreeItemsRow> rowsList)
        {
            var xPathDictionary = new Dictionary<string, List<MappingTreeItemsRow>>();
            foreach (var item in rowsList)
            {
                var postionRow = GetXSLTPathToMappingTreeItemRow(item.WorkingPositionID, item);

                if (!xPathDictionary.ContainsKey(postionRow))
                {
                    xPathDictionary.Add(postionRow, new List<MappingTreeItemsRow>());
                }

                xPathDictionary[postionRow].Add(item);
            }

            return xPathDictionary;
        }

        /// <summary>
        /// Creates a mapping item for a schema node in the given position and returns it. The item
        /// starts as a Constant mapping with no column. The new item ID is one above the position's
        /// highest existing ID, and both caches are then invalidated for the position.
        /// </summary>
        public MappingTreeItemsRow InsertMappingTreeNode(RMLPositionTreeNode configRow, int workingPositionID, int parentID)
        {
            // Max throws on an empty sequence, so the position must already contain at least one
            // item. For example, existing IDs 0, 3 and 7 give 8.
            int itemID = this.GetMappingTreeItemsByPositionID(workingPositionID)
                .Where(item => item.RowState != DataRowState.Deleted && item.WorkingPositionID == workingPositionID)
                .Select(item => item.ID)
                .Max() + 1;

            MappingTreeItemsRow newRow = this.ControllerState.StateDO.MappingTreeItems.NewMappingTreeItemsRow();

            newRow.TreeItemMappingType = (int)PositionDataTreeItemMappingType.Constant;

            newRow.WorkingPositionID = workingPositionID;
            newRow.ID = itemID;
            newRow.RMLSchemaItemID = configRow.ID;

            newRow.RelativePositionInTree = configRow.RelativePositionForThisLevel;
            newRow.ValidationLevel = (int)configRow.ValidationLevel;

            newRow.TalsaVelRecommended = configRow.TalsaVelRecommended;
            newRow.TestModeConstant = configRow.TestModeConstant;

            newRow.LayerType = (int)this.layerType;
            newRow.TreeItemName = configRow.NodeType;
            newRow.TreeItemDisplayName = configRow.GetDisplayNameForMappingTree();

            // A node with a schema parent gets the caller's parentID in both ParentID and
            // RMLSchemaParentID. A schema root gets null in both.
            if (configRow.ParentID != null)
            {
                newRow.ParentID = parentID;
                newRow.RMLSchemaParentID = parentID;
            }
            else
            {
                newRow.SetParentIDNull();
                newRow.SetRMLSchemaParentIDNull();
            }

            this.ControllerState.CopyAdditionalTreeItemParameters(configRow, newRow);

            newRow.RelativePositionInTree = itemID;

            if (string.IsNullOrEmpty(configRow.TreeItemValue))
            {
                newRow.SetTreeItemValueNull();
            }

            newRow.SetInputDatasetColumnIDNull();
            // The unary-group check runs before the row is added to the table, so it is computed
            // from the new row's fields alone.
            newRow.IsInUnaryGroup = ControllerState.GetUnaryPositionGroup(this, newRow) != null;

            this.ControllerState.StateDO.MappingTreeItems.AddMappingTreeItemsRow(newRow);

            // Evicting the position entry and clearing the layer list makes the next read include
            // the new row.
            this.cachedMappingTreeItemsForLayerAndPosition.Remove(newRow.WorkingPositionID);
            this.cachedMappingTreeItemsForLayer.Clear();

            return newRow;
        }

        /// <summary>
        /// Moves the new item to its schema order among its tree siblings. Its target index is the
        /// position of configRow among the config nodes sharing its parent, or 0 if it is not found
        /// there. Siblings already at or past that index shift up by one. For example, siblings at
        /// 0, 1 and 2 with target 1 become 0, 2 and 3, and the new item takes 1.
        /// </summary>
        public void RecalculateInsertedMappingTreeNodePosition(
            MappingTreeItemsRow newTreeItem, RMLPositionTreeNode configRow, List<RMLPositionTreeNode> configPositions)
        {
            List<MappingTreeItemsRow> itemsOnTheSameLevel = GetTreeItemsOnTheSameLevel(newTreeItem);
            RMLPositionTreeNode[] itemsOnTheSameConfigLevel = configPositions.Where(
                configItem => configItem.ParentID == configRow.ParentID).ToArray();

            int targetIndex = 0;
            for (int i = 0; i < itemsOnTheSameConfigLevel.Count(); i++)
            {
                // Config nodes are compared by reference, so configRow has to be one of the
                // objects in configPositions.
                if (itemsOnTheSameConfigLevel[i] == configRow)
                {
                    targetIndex = i;
                    break;
                }
            }

            foreach (var itemOnTheSameLevel in itemsOnTheSameLevel)
            {
                if (itemOnTheSameLevel == newTreeItem)
                {
                    newTreeItem.RelativePositionInTree = targetIndex;
                }
                else if (itemOnTheSameLevel.RelativePositionInTree >= targetIndex)
                {
                    itemOnTheSameLevel.RelativePositionInTree++;
                }
            }
        }

        public void CreateDefaultCustomBuckets()
        {
            ControllerState.CreateDefaultCustomBuckets(this);
        }

        public void AddCustomBucket(string customBucketName)
        {
            ControllerState.AddCustomBucket(this, customBucketName);
        }

        public void MapCustomBucketToTreeItem(CustomBucketNodeType customBucketNodeType, GlobalCustomBucketsRow customBucketRow, int sourceID, PositionDataTreeItemMappingType mappingType)
        {
            ControllerState.MapCustomBucketToTreeItem(this, customBucketNodeType, customBucketRow, sourceID, mappingType);
        }

        public void UpdateCustomBucketMapping(CustomBucketNodeType customBucketNodeType, GlobalCustomBucketsRow customBucketRow,
            int? sourceColumnID, int? calculatedFieldID, int? lookUpRuleID, PositionDataTreeItemMappingType mappingType, string mappingValue)
        {
            ControllerState.UpdateCustomBucketMapping(this, customBucketNodeType, customBucketRow, sourceColumnID, calculatedFieldID, lookUpRuleID, mappingType, mappingValue);
        }

        public void CleanupCustomBucketMapping(CustomBucketNodeType customBucketNodeType, GlobalCustomBucketsRow customBucketRow)
        {
            ControllerState.CleanupCustomBucketMapping(this, customBucketNodeType, customBucketRow);
        }

        public bool CanDeleteCustomBucket(GlobalCustomBucketsRow customBucketRow)
        {
            return ControllerState.CanDeleteCustomBucket(this, customBucketRow);
        }

        public void DeleteCustomBucket(GlobalCustomBucketsRow customBucketRow)
        {
            ControllerState.DeleteCustomBucket(this, customBucketRow);
        }

        /// <summary>
        /// Creates the configuration from the layer type and the controller's environment manager.
        /// This needs ControllerState, which the base constructor sets before any subclass can
        /// assign LayerType.
        /// </summary>
        protected void InitializeLayerDependedFields()
        {
            this.LayerConfiguration = new LayerSpecificEnvironmentSettings(this.layerType, ControllerState.EnvironmentManager);
        }

        #region Global Filter

        /// <summary>
        /// Global filter expressions are those with no working position; they apply to the layer
        /// rather than to one position.
        /// </summary>
        public List<FilterExpressionsRow> GetGlobalFilterExpressions()
        {
            return this.ControllerState.StateDO.FilterExpressions.Where(row =>
                row.RowState != DataRowState.Deleted && row.LayerType == (int)LayerType
                && row.IsWorkingPositionIDNull()).ToList();
        }

        /// <summary>
        /// Returns the same list as GetFilterExpressionItems: every live filter item of this layer,
        /// with no filtering by position.
        /// </summary>
        public List<FilterExpressionItemsRow> GetGlobalFilterExpressionItems()
        {
            return GetFilterExpressionItems();
        }

        /// <summary>
        /// Keeps items of the given expression only when that expression has no working position.
        /// </summary>
        public List<FilterExpressionItemsRow> GetGlobalFilterExpressionItemByFilterExpressionID(int filterExpressionID)
        {
            return this.ControllerState.StateDO.FilterExpressionItems
                .SelectMany(filterItem => this.ControllerState.StateDO.FilterExpressions,
                (filterItem, filterExpression) => new { filterItem, filterExpression })
                .Where(a => a.filterItem.RowState != DataRowState.Deleted && a.filterExpression.RowState != DataRowState.Deleted &&
                    a.filterExpression.LayerType == (int)LayerType && a.filterExpression.IsWorkingPositionIDNull() &&
                    a.filterItem.FilterExpressionID == a.filterExpression.ID && a.filterItem.FilterExpressionID == filterExpressionID &&
                    a.filterItem.LayerType == (int)LayerType)
                    .Select(a => a.filterItem).ToList();
        }

        private IEnumerable<FilterExpressionsRow> GetGlobalFilterExpressionsByID(int filterExpressionID)
        {
            var returnValue = this.ControllerState.StateDO.FilterExpressions.Where(row =>
                row.RowState != DataRowState.Deleted && row.LayerType == (int)LayerType
                && row.IsWorkingPositionIDNull() && row.ID == filterExpressionID);

            return returnValue;
        }

        /// <summary>
        /// Looks up a global expression by ID. The active position plays no part in the lookup.
        /// </summary>
        public FilterExpressionsRow GetGlobalFilterExpressionFromActiveWorkingPosition(int filterExpressionID)
        {
            return this.GetGlobalFilterExpressionsByID(filterExpressionID).FirstOrDefault();
        }

        public FilterExpressionItemsRow GetGlobalFilterExpressionItem(int selectedFilterExpressionID, int selectedFilterItemID)
        {
            return this.GetGlobalFilterExpressionItemByFilterExpressionID(selectedFilterExpressionID).Where(item => item.ID == selectedFilterItemID).FirstOrDefault();
        }

        public List<FilterExpressionsRow> GetGlobalFilterExpressionChildren(FilterExpressionsRow expression)
        {
            return this.GetGlobalFilterExpressions().Where(child => !child.IsGroupParentIDNull()
                && child.GroupParentID == expression.ID).ToList();
        }
        #endregion

        /// <summary>
        /// Throws when no live column of this layer has the ID. The new type text is written
        /// without further checks.
        /// </summary>
        public void UpdateTypeInInputColumns(int columnId, string newValue)
        {
            var column = this.ControllerState.StateDO.InputDatasetColumns.Where(row =>
                 row.RowState != DataRowState.Deleted && row.LayerType == (int)LayerType && row.ID == columnId).FirstOrDefault();
            if (column == null)
                throw new NotImplementedException(string.Format("Input column with id = {0} and mentioned layer not found.", columnId));

            column.ColumnType = newValue;
        }

        /// <summary>
        /// Takes an undo snapshot first, then adds and commits the lookup rules table and notifies
        /// listeners. Undo can therefore restore the state from before the rule existed.
        /// </summary>
        public void AddLookUpRule(LookUpRule ruleToAdd)
        {
            this.ControllerState.RememberCurrentUndoRedoState(this);

            var newRow = this.ControllerState.StateDO.LookUpRules.NewLookUpRulesRow();
            newRow.LayerType = (int)this.LayerType;
            newRow.ColumnNameToAdd = ruleToAdd.ColumnNameToAdd;
            newRow.DataSourceBindingColumnName = ruleToAdd.DataSourceBindingColumnName;
            newRow.LookUpKey = ruleToAdd.LookUpKey;
            newRow.LookUpValue = ruleToAdd.LookUpValue;
            newRow.LookUpSource = ruleToAdd.LookUpSource;
            newRow.SourceType = ruleToAdd.SourceType;

            this.ControllerState.StateDO.LookUpRules.AddLookUpRulesRow(newRow);
            this.ControllerState.StateDO.LookUpRules.AcceptChanges();
            this.ControllerState.NotifyLookUpRulesChanged();
        }

        public void UpdateLookUpRule(int ruleID, LookUpRule newRule)
        {
            var selectedRow = this.GetLookUpRuleRowByID(ruleID);
            if (selectedRow == null)
                return;

            // An edit that changes none of the six fields returns before the snapshot, so it
            // leaves no empty entry in the undo history.
            if (selectedRow.ColumnNameToAdd == newRule.ColumnNameToAdd
                && selectedRow.DataSourceBindingColumnName == newRule.DataSourceBindingColumnName
                && selectedRow.LookUpKey == newRule.LookUpKey
                && selectedRow.LookUpValue == newRule.LookUpValue
                && selectedRow.LookUpSource == newRule.LookUpSource
                && selectedRow.SourceType == newRule.SourceType)
            {
                return;
            }

            this.ControllerState.RememberCurrentUndoRedoState(this);

            selectedRow.ColumnNameToAdd = newRule.ColumnNameToAdd;
            selectedRow.DataSourceBindingColumnName = newRule.DataSourceBindingColumnName;
            selectedRow.LookUpKey = newRule.LookUpKey;
            selectedRow.LookUpValue = newRule.LookUpValue;
            selectedRow.LookUpSource = newRule.LookUpSource;
            selectedRow.SourceType = newRule.SourceType;

            this.ControllerState.StateDO.AcceptChanges();

            this.ControllerState.NotifyLookUpRulesChanged();
        }

        /// <summary>
        /// Does nothing when the ID is unknown in this layer. Otherwise it takes an optional undo
        /// snapshot, resets every reference to the rule back to Constant, removes the row, commits
        /// StateDO and notifies listeners. References are reset before removal so the rule ID can
        /// still be matched.
        /// </summary>
        public void DeleteLookUpRule(int ruleID, bool rememberUndoRedoState = true)
        {
            var selectedRow = this.GetLookUpRuleRowByID(ruleID);
            if (!this.ControllerState.StateDO.LookUpRules.Contains(selectedRow))
                return;

            if (rememberUndoRedoState)
                this.ControllerState.RememberCurrentUndoRedoState(this);

            this.SetNullToItemsReferredToLookUpRule(ruleID);
            this.ControllerState.StateDO.LookUpRules.RemoveLookUpRulesRow(selectedRow);
            this.ControllerState.StateDO.AcceptChanges();

            this.ControllerState.NotifyLookUpRulesChanged();

            return;
        }

        /// <summary>
        /// Resets mapping items and both bucket sides that point at the rule to Constant with no
        /// lookup rule ID. Any stored value text is left as it was.
        /// </summary>
        public void SetNullToItemsReferredToLookUpRule(int ruleID)
        {
            // Remove mapping.
            foreach (var item in this.GetMappingTreeItemsByLookUpRuleID(ruleID))
            {
                item.SetLookUpRuleIDNull();
                item.TreeItemMappingType = (int)PositionDataTreeItemMappingType.Constant;
            }

            // Remove from buckets.
            foreach (var item in this.GetCustomBucketsValuesReferredToLookUpRule(ruleID))
            {
                item.SetCustomBucketValueLookUpRuleIDNull();
                item.CustomBucketValueMappingType = (int)PositionDataTreeItemMappingType.Constant;
            }
            foreach (var item in this.GetCustomBucketsDimensionsReferredToLookUpRule(ruleID))
            {
                item.SetCustomDimensionLookUpRuleIDNull();
                item.CustomDimensionMappingType = (int)PositionDataTreeItemMappingType.Constant;
            }
        }

        public List<MappingTreeItemsRow> GetMappingTreeItemsByLookUpRuleID(int ruleID)
        {
            return this.GetMappingTreeItemsForAllPositions().Where(row => !row.IsLookUpRuleIDNull() &&
                row.LookUpRuleID == ruleID).ToList();
        }

        public List<GlobalCustomBucketsRow> GetCustomBucketsValuesReferredToLookUpRule(int ruleID)
        {
            return this.GetCustomBuckets().Where(tmp =>
                !tmp.IsCustomBucketValueLookUpRuleIDNull()
                && tmp.CustomBucketValueMappingType == (int)PositionDataTreeItemMappingType.LookUpRule
                && tmp.CustomBucketValueLookUpRuleID == ruleID).ToList();
        }

        public List<GlobalCustomBucketsRow> GetCustomBucketsDimensionsReferredToLookUpRule(int ruleID)
        {
            return this.GetCustomBuckets().Where(tmp =>
                !tmp.IsCustomDimensionLookUpRuleIDNull()
                && tmp.CustomDimensionMappingType == (int)PositionDataTreeItemMappingType.LookUpRule
                && tmp.CustomDimensionLookUpRuleID == ruleID).ToList();
        }
        /// <summary>
        /// Counterpart of SetNullToItemsReferredToLookUpRule for calculated fields: mapping items
        /// and both bucket sides go back to Constant with the field ID cleared.
        /// </summary>
        public void SetNullToItemsReferredToCalculatedField(int calculatedFieldID)
        {
            // Remove mapping.
            foreach (var item in this.GetMappingTreeItemsByCalculatedFieldID(calculatedFieldID))
            {
                item.SetCalculatedFieldIDNull();
                item.TreeItemMappingType = (int)PositionDataTreeItemMappingType.Constant;
            }

            // Remove from buckets.
            foreach (var item in this.GetCustomBucketsValuesReferredToCalculatedField(calculatedFieldID))
            {
                item.SetCustomBucketValueCalculatedFieldIDNull();
                item.CustomBucketValueMappingType = (int)PositionDataTreeItemMappingType.Constant;
            }
            foreach (var item in this.GetCustomBucketsDimensionsReferredToCalculatedFieldID(calculatedFieldID))
            {
                item.SetCustomDimensionCalculatedFieldIDNull();
                item.CustomDimensionMappingType = (int)PositionDataTreeItemMappingType.Constant;
            }
       }

        /// <summary>
        /// Snapshots undo state before adding, then commits the calculated fields table and
        /// notifies listeners.
        /// </summary>
        public void AddCalculatedField(string columnName, string expression)
        {
            this.ControllerState.RememberCurrentUndoRedoState(this);

            var newRow = this.ControllerState.StateDO.CalculatedFields.NewCalculatedFieldsRow();
            newRow.LayerType = (int)LayerType;
            newRow.ColumnName = columnName;
            newRow.Expression = expression;

            this.ControllerState.StateDO.CalculatedFields.AddCalculatedFieldsRow(newRow);
            this.ControllerState.StateDO.CalculatedFields.AcceptChanges();

            this.ControllerState.NotifyCalculatedFieldsChanged();
        }

        /// <summary>
        /// Unknown IDs and edits that change neither name nor expression return without a snapshot
        /// or notification.
        /// </summary>
        public void UpdateCalculatedField(int fieldID, string columnName, string expression)
        {
            var selectedRow = this.GetCalculatedFieldByID(fieldID);
            if (selectedRow == null)
                return;

            if (selectedRow.ColumnName == columnName && selectedRow.Expression == expression)
            {
                return;
            }

            this.ControllerState.RememberCurrentUndoRedoState(this);
            selectedRow.ColumnName = columnName;
            selectedRow.Expression = expression;

            this.ControllerState.NotifyCalculatedFieldsChanged();
        }

        /// <summary>
        /// Like DeleteLookUpRule: unknown IDs are ignored, and references are reset before the row
        /// is removed. The caller can skip the undo snapshot by passing false.
        /// </summary>
        public void DeleteCalculatedField(int calculatedFieldID, bool rememberUndoRedoState = true)
        {
            var selectedRow = this.GetCalculatedFieldByID(calculatedFieldID);
            if (!this.ControllerState.StateDO.CalculatedFields.Contains(selectedRow))
                return;

            if (rememberUndoRedoState)
                this.ControllerState.RememberCurrentUndoRedoState(this);

            this.SetNullToItemsReferredToCalculatedField(calculatedFieldID);
            this.ControllerState.StateDO.CalculatedFields.RemoveCalculatedFieldsRow(selectedRow);

            this.ControllerState.NotifyCalculatedFieldsChanged();

            return;
        }

        /// <summary>
        /// Matches on either the name or the expression, ignoring case. The search text is
        /// lower-cased once before the scan.
        /// </summary>
        public List<CalculatedFieldsRow> SearchForCalculatedField(string textToSearch)
        {
            textToSearch = textToSearch.ToLower();

            var searchResult = this.ControllerState.StateDO.CalculatedFields.Where(resultItem =>
                resultItem.RowState != DataRowState.Deleted && resultItem.LayerType == (int)this.layerType
                && (resultItem.ColumnName.ToLower().Contains(textToSearch) ||
                    resultItem.Expression.ToLower().Contains(textToSearch))).ToList();

            return searchResult;
        }


        /// <summary>
        /// Hands the remapping over to ChangeDataSourceHelper, together with the new connection,
        /// the new data storage, the affected entities and the old-to-new name map.
        /// </summary>
        public void ReloadInputDataSetColumns(List<UpdateMappingDescriptor> affectedEntities,
            ConnectionParams newConnectionParams, RSTranslatorInputDataStorage newInputDataStorage,
            Dictionary<string, string> replaceDic)
        {
            ChangeDataSourceHelper helper = new ChangeDataSourceHelper(this, newConnectionParams, newInputDataStorage);
            helper.ReloadInputDataSetColumns(affectedEntities, replaceDic);
        }

        public void ReloadInputDataSetColumns(IEnumerable<string> columnNames, Dictionary<string, string> replaceDic)
        {
            // References are collected while the old columns still exist, before the helper
            // reloads them, so every affected mapping is known in advance.
            List<UpdateMappingDescriptor> affectedEntities = this.GetAllMappingReferredToColumn(columnNames);
            ConnectionParams connectionParams = new ConnectionParams(this.GetPathToDataSource(),
                ConnectionParams.GetConnectionType(LayerConfiguration.InputSourceDataType));

            this.ReloadInputDataSetColumns(affectedEntities, connectionParams, InputDataStorage, replaceDic);
        }

#region Post Process

        /// <summary>
        /// Deferred query, so the filter runs again each time the result is enumerated and reflects
        /// the table at that moment.
        /// </summary>
        public IEnumerable<PostProcessRulesRow> GetAllPostProcessRuleRows()
        {
            var returnValue = this.ControllerState.StateDO.PostProcessRules.Where(rule =>
                rule.RowState != DataRowState.Deleted && rule.LayerType == (int)LayerType);

            return returnValue;
        }

        /// <summary>
        /// Returns null for an unknown ID unless throwExceptionIfAbsent is set.
        /// </summary>
        public PostProcessRulesRow GetPostProcessRuleRowByID(int id, bool throwExceptionIfAbsent = false)
        {
            var returnValue = this.GetAllPostProcessRuleRows().Where(rule => rule.ID == id).FirstOrDefault();
            if (throwExceptionIfAbsent && returnValue == null)
            {
                throw new Exception("Wrong postProcessRuleID");
            }

            return returnValue;
        }

        public PostProcessRule GetPostProcessRuleByID(int id)
        {
            return this.PostProcessRulesManager.GetPostProcessRuleByID(id);
        }

        /// <summary>
        /// The manager builds the post-process XML element for one position inside the given
        /// document.
        /// </summary>
        public XmlElement GeneratePostProcessNode(XmlDocument xmlDocument, int workingPositionID)
        {
            return this.PostProcessRulesManager.GeneratePostProcessNode(xmlDocument, workingPositionID);
        }

        /// <summary>
        /// Returns null for items without a post-process rule. Otherwise the rule object is built
        /// by the manager from its ID.
        /// </summary>
        public PostProcessRule GetPostProcessRuleByMappingItem(MappingTreeItemsRow row)
        {
            if (row.IsPostProcessRuleIDNull())
                return null;

            return this.PostProcessRulesManager.GetPostProcessRuleByID(row.PostProcessRuleID);
        }

        public void DuplicateTreeItemPostProcessRule(MappingTreeItemsRow originalTreeItem,
            MappingTreeItemsRow newTreeItem, bool rememberUndoRedoSate)
        {
            this.PostProcessRulesManager.DuplicateTreeItemPostProcessRule(originalTreeItem, newTreeItem, rememberUndoRedoSate);
        }

        public PostProcessRule GetPostProcessRuleByCustomDimensionItem(GlobalCustomBucketsRow row)
        {
            if (row.IsCustomDimensionPostProcessRuleIDNull())
                return null;

            return this.PostProcessRulesManager.GetPostProcessRuleByID(row.CustomDimensionPostProcessRuleID);
        }

        /// <summary>
        /// The row versions of these lookups pass false, so a dangling rule ID yields null instead
        /// of an exception.
        /// </summary>
        public PostProcessRulesRow GetPostProcessRuleRowByCustomDimensionItem(GlobalCustomBucketsRow row)
        {
            if (row.IsCustomDimensionPostProcessRuleIDNull())
                return null;

            return this.GetPostProcessRuleRowByID(row.CustomDimensionPostProcessRuleID, false);
        }

        public PostProcessRule GetPostProcessRuleByCustomBucketValue(GlobalCustomBucketsRow row)
        {
            if (row.IsCustomBucketValuePostProcessRuleIDNull())
                return null;

            return this.PostProcessRulesManager.GetPostProcessRuleByID(row.CustomBucketValuePostProcessRuleID);
        }

        public PostProcessRulesRow GetPostProcessRuleRowByCustomBucketValue(GlobalCustomBucketsRow row)
        {
            if (row.IsCustomBucketValuePostProcessRuleIDNull())
                return null;

            return this.GetPostProcessRuleRowByID(row.CustomBucketValuePostProcessRuleID, false);
        }

        public PostProcessRule GetPostProcessRuleByCustomBucketName(GlobalCustomBucketsRow row)
        {
            if (row.IsCustomBucketNamePostProcessRuleIDNull())
                return null;

            return this.PostProcessRulesManager.GetPostProcessRuleByID(row.CustomBucketNamePostProcessRuleID);
        }

        public PostProcessRulesRow GetPostProcessRuleRowByCustomBucketName(GlobalCustomBucketsRow row)
        {
            if (row.IsCustomBucketNamePostProcessRuleIDNull())
                return null;

            return this.GetPostProcessRuleRowByID(row.CustomBucketNamePostProcessRuleID, false);
        }

        public void UpdatePostProcessRuleForMappingRow(MappingTreeItemsRow selectedRow, PostProcessRule postProcessRule,
                bool rememberUndoRedoSate)
        {
            this.PostProcessRulesManager.UpdatePostProcessRuleForMappingRow(selectedRow, postProcessRule, rememberUndoRedoSate);
        }

        public void UpdatePostProcessRuleForCustomBucket(GlobalCustomBucketsRow selectedRow, PostProcessRule postProcessRule,
                bool rememberUndoRedoSate, CustomBucketNodeType nodeType)
        {
            this.PostProcessRulesManager.UpdatePostProcessRuleForCustomBucket(selectedRow, postProcessRule, rememberUndoRedoSate, nodeType);
        }

        public void DeletePostProcessRuleFromMappingTreeItem(MappingTreeItemsRow item, bool rememberUndoRedoSate)
        {
            this.PostProcessRulesManager.DeletePostProcessRuleFromMappingRow(item, rememberUndoRedoSate);
        }

        public void DeletePostProcessRuleFromCustomBucket(GlobalCustomBucketsRow item, bool rememberUndoRedoSate)
        {
            this.PostProcessRulesManager.DeletePostProcessRuleFromCustomBucket(item, rememberUndoRedoSate);
        }

        /// <summary>
        /// Removes the row and commits the post-process table, with an optional undo snapshot.
        /// Items that still hold the rule's ID are not touched here.
        /// </summary>
        public void DeleteExistingPostProcessRule(PostProcessRulesRow postProcessRuleRow, bool rememberUndoRedoSate)
        {
            if (rememberUndoRedoSate)
                this.ControllerState.RememberCurrentUndoRedoState(this);

            this.ControllerState.StateDO.PostProcessRules.RemovePostProcessRulesRow(postProcessRuleRow);
            this.ControllerState.StateDO.PostProcessRules.AcceptChanges();
        }

        /// <summary>
        /// Writes the new rule into an existing row only when something differs, taking an optional
        /// undo snapshot just before writing. Only the fields relevant to the new rule's type are
        /// compared and written; fields of the other type keep their old values.
        /// </summary>
        public void UpdateExistingPostProcessRule(PostProcessRulesRow postProcessRow,
            PostProcessRule newPostProcessRule, bool rememberUndoRedoSate)
        {
            bool modificationFlag = false;

            // Change detection compares only the fields that apply to the new rule's type.
            modificationFlag |= ((int)newPostProcessRule.RuleType != postProcessRow.RuleType);
            // A change of type or working node alone is enough to count as a modification, even
            // when the type-specific fields are equal.
            modificationFlag |= (newPostProcessRule.WorkingNode != postProcessRow.ParentNode);

            if (SOLRETOR.Data.Enums.PostProcessRuleType.ReduceIfEmpty == newPostProcessRule.RuleType)
            {
                var reduceIfEmptyRule = newPostProcessRule as ReduceIfEmptyPostProcessRule;
                modificationFlag |= (reduceIfEmptyRule.ConditionNode != postProcessRow.ConditionNode);
                modificationFlag |= (reduceIfEmptyRule.ConditionValue != postProcessRow.ConditionValue);
            }
            else
            {
                var expressionRule = newPostProcessRule as ExpressionPostProcessRule;
                modificationFlag |= (expressionRule.Expression != postProcessRow.Expression);
                modificationFlag |= ((int)expressionRule.ExpressionResult != postProcessRow.ExpressionResult);
            }

            // Returning here keeps unchanged saves out of the undo history and leaves the row
            // unmodified.
            if (!modificationFlag)
                return;

            if (rememberUndoRedoSate)
                this.ControllerState.RememberCurrentUndoRedoState(this);

            postProcessRow.RuleType = (short)newPostProcessRule.RuleType;
            postProcessRow.ParentNode = newPostProcessRule.WorkingNode;

            // The branch is chosen from the type just written into the row. Types other than
            // ReduceIfEmpty and Expression throw before anything is committed.
            if (((int)SOLRETOR.Data.Enums.PostProcessRuleType.ReduceIfEmpty) == postProcessRow.RuleType)
            {
                var reduceIfEmptyRule = newPostProcessRule as ReduceIfEmptyPostProcessRule;
                postProcessRow.ConditionNode = reduceIfEmptyRule.ConditionNode;
                postProcessRow.ConditionValue = reduceIfEmptyRule.ConditionValue;
            }
            else if (((int)SOLRETOR.Data.Enums.PostProcessRuleType.Expression) == postProcessRow.RuleType)
            {
                var expressionRule = newPostProcessRule as ExpressionPostProcessRule;
                postProcessRow.Expression = expressionRule.Expression;
                postProcessRow.ExpressionResult = (int)expressionRule.ExpressionResult;
            }
            else
            {
                throw new NotImplementedException();
            }

            this.ControllerState.StateDO.PostProcessRules.AcceptChanges();
        }

        /// <summary>
        /// Adds a row for the rule with an optional undo snapshot, commits the table, and returns
        /// the new row's ID, which callers store on tree items or buckets.
        /// </summary>
        public int AddPostProcessRule(PostProcessRule postProcessRule, bool rememberUndoRedoSate)
        {
            if (rememberUndoRedoSate)
                this.ControllerState.RememberCurrentUndoRedoState(this);

            var newRow = this.ControllerState.StateDO.PostProcessRules.NewPostProcessRulesRow();
            newRow.LayerType = (int)LayerType;
            newRow.RuleType = (short)postProcessRule.RuleType;
            newRow.ParentNode = postProcessRule.WorkingNode;

            if (SOLRETOR.Data.Enums.PostProcessRuleType.ReduceIfEmpty == postProcessRule.RuleType)
            {
                var reduceIfEmptyRule = postProcessRule as ReduceIfEmptyPostProcessRule;
                newRow.ConditionNode = reduceIfEmptyRule.ConditionNode;
                newRow.ConditionValue = reduceIfEmptyRule.ConditionValue;
                // The fields the rule type does not use get neutral values: an empty text and
                // SumValue for ReduceIfEmpty rules, empty condition texts for Expression rules.
                // The row then never holds nulls in them.
                newRow.Expression = string.Empty;
                newRow.ExpressionResult = (int)SOLRETOR.Data.Enums.PostProcessExpressionRuleResult.SumValue;
            }
            else if (SOLRETOR.Data.Enums.PostProcessRuleType.Expression == postProcessRule.RuleType)
            {
                var expressionRule = postProcessRule as ExpressionPostProcessRule;
                newRow.ConditionNode = string.Empty;
                newRow.ConditionValue = string.Empty;
                newRow.Expression = expressionRule.Expression;
                newRow.ExpressionResult = (int)expressionRule.ExpressionResult;
            }
            else
            {
                throw new NotImplementedException();
            }

            this.ControllerState.StateDO.PostProcessRules.AddPostProcessRulesRow(newRow);
            this.ControllerState.StateDO.PostProcessRules.AcceptChanges();

            return newRow.ID;
        }

        /// <summary>
        /// Copies every field into a new row of this layer and returns its ID. The source ID must
        /// exist in this layer, since the lookup does not throw and the copy reads from the result.
        /// </summary>
        public int DuplicatePostProcessRule(int postProcessRuleID)
        {
            var sourcePostProcessRuleRow = this.GetPostProcessRuleRowByID(postProcessRuleID, false);

            var duplicatedRow = this.ControllerState.StateDO.PostProcessRules.NewPostProcessRulesRow();
            duplicatedRow.LayerType = (int)LayerType;
            duplicatedRow.RuleType = sourcePostProcessRuleRow.RuleType;
            duplicatedRow.ParentNode = sourcePostProcessRuleRow.ParentNode;
            duplicatedRow.ConditionNode = sourcePostProcessRuleRow.ConditionNode;
            duplicatedRow.ConditionValue = sourcePostProcessRuleRow.ConditionValue;
            duplicatedRow.Expression = sourcePostProcessRuleRow.Expression;
            duplicatedRow.ExpressionResult = sourcePostProcessRuleRow.ExpressionResult;

            this.ControllerState.StateDO.PostProcessRules.AddPostProcessRulesRow(duplicatedRow);
            this.ControllerState.StateDO.PostProcessRules.AcceptChanges();

            return duplicatedRow.ID;
        }

        /// <summary>
        /// Returns an empty string when the positions tree has no matching node for the type name
        /// and node name.
        /// </summary>
        public string GetNodeDescriptionByTypeIDAndNodeName(int typeID, string nodeName)
        {
            var postitionTypeName = PostionTypeProxy.Instance.GetPostionTypeByID(typeID).TypeName;
            var treeNode = this.RMLSchemaData.PositionsTree.GetNodeDescriptionByTypeIDAndNodeName(postitionTypeName, nodeName);
            if (treeNode == null)
                return string.Empty;

            return treeNode.Description;
        }
#endregion

        public int GetGlobalCustomBucketsMappingCount()
        {
            List<GlobalCustomBucketsRow> globalCustomBuckets = this.GetCustomBuckets();

            int mappedGlobalCustomBuckets = 0;
            foreach (GlobalCustomBucketsRow customBucket in globalCustomBuckets)
            {
                if (this.IsCustomBucketItemMapped(customBucket, SOLRETOR.Data.Enums.CustomBucketNodeType.CustomBucketValue))
                {
                    mappedGlobalCustomBuckets++;
                    break;
                }
                if (this.IsCustomBucketItemMapped(customBucket, SOLRETOR.Data.Enums.CustomBucketNodeType.CustomBucketDimension))
                {
                    mappedGlobalCustomBuckets++;
                    break;
                }
            }
            return mappedGlobalCustomBuckets;
        }

        /// <summary>
        /// Delegates to the controller's custom bucket logic for one side of the bucket, either the
        /// value or the dimension.
        /// </summary>
        public bool IsCustomBucketItemMapped(GlobalCustomBucketsRow customBucket, CustomBucketNodeType nodeType)
        {
            return this.ControllerState.CustomBucketsController.IsCustomBucketItemMapped(customBucket, nodeType);
        }

        /// <summary>
        /// Fills unmapped items of the active position with their test-mode constants and returns
        /// one SUCCESS or FAIL line per item that has a constant. Items without a test-mode
        /// constant are skipped silently.
        /// </summary>
        public List<string> FillActivePositionTypeWithDefaults()
        {
            List<MappingTreeItemsRow> items = GetMappingTreeItemsByPositionID(GetActivePositionID());

            List<string> errors = new List<string>();

            foreach (MappingTreeItemsRow item in items)
            {
                if (!String.IsNullOrEmpty(item.TestModeConstant))
                {
                    string itemMappingName =
                        GetXSLTPathToMappingTreeItemRow(GetActivePositionID(), item);

                    // Only plain, mappable items are filled: not unary, not restricted, used for
                    // mapping and not yet mapped. Every other item with a constant gets a FAIL
                    // line.
                    if (!item.IsUnary && !item.IsRestricted && item.IsUsedForMapping && !IsMappingTreeItemMapped(item))
                    {
                        // The constant is applied as a Constant mapping through the controller,
                        // with activation set to false.
                        UpdateTreeItemMapping(item, Data.Enums.PositionDataTreeItemMappingType.Constant, null, null, null, item.TestModeConstant, false);
                        errors.Add(String.Format("SUCCESS: {0} has beed filled with {1}.", itemMappingName, item.TestModeConstant));
                    }
                    else
                    {
                        errors.Add(String.Format("FAIL: {0} can not be filled with {1} because it's not allowed or is already mapped.", itemMappingName, item.TestModeConstant));
                    }
                }
            }
            return errors;
        }

        #endregion
    }
    #endregion
}
