/*
 * Recomputes, for each input dataset column row, how many mapping tree items, filter expression
 * items and global custom buckets refer to it, and stores the totals in TreeCounter, FilterCounter
 * and CustomBucketsCounter. Each public entry point zeroes its counter on every column, then runs
 * a fixed series of private passes. Each pass covers one kind of reference: a column ID, a column
 * name inside an expression, a calculated field whose expression names the column, or a lookup
 * rule bound to the column name. A pass adds to the shared counter and, when a reference
 * dictionary is given, appends the referring rows under that column.
 */
using System.Data;
using System.Collections.Generic;
using System.Linq;
using static SOLRETOR.Data.RSTranslatorControllerStateDO;
using SOLRETOR.Data.Enums;

namespace SOLRETOR.Common.Helpers
{
    /// <summary>
    /// Stateless: every member is static, and all results are written into the row objects passed
    /// in and the optional reference dictionary.
    /// </summary>
    public class UsedItemsCounterHelper
    {

        /// <summary>
        /// The four passes all add to TreeCounter, so the reset below must come first. Each pass
        /// adds every input column to its result set, so the returned set holds all input columns.
        /// If inputColumnsReferenceDictionary is null, only the counters change. If it is not null,
        /// it is appended to and not cleared, so a caller reusing it across calls gets rows from
        /// earlier runs as well.
        /// </summary>
        public static HashSet<InputDatasetColumnsRow> RecalculateInputDataSetColumnUsageForMappingTreeItems(List<InputDatasetColumnsRow> inputDatasetColumns,
            List<MappingTreeItemsRow> mappingTreeItems,
            List<CalculatedFieldsRow> calculatedFields,
            List<LookUpRulesRow> lookUpRules,
            Dictionary<InputDatasetColumnsRow, List<DataRow>> inputColumnsReferenceDictionary)
        {
            var updatedInputDatasetColumns = new HashSet<InputDatasetColumnsRow>();

            // Zeroing here is what turns the later += in every pass into a full recount. Without
            // it, each call would add on top of the previous totals.
            inputDatasetColumns.ForEach(item => { item.TreeCounter = 0; });

            // Deleted items are dropped once here, so none of the passes has to check RowState
            // again. An item with none of the four references set can match no pass, so it is
            // dropped too. Each pass still filters by its own TreeItemMappingType.
            var validMappingTreeItems = (from mappingTreeItem in mappingTreeItems
                                         where mappingTreeItem.RowState != DataRowState.Deleted
                                               && (!mappingTreeItem.IsInputDatasetColumnIDNull()
                                                   || !mappingTreeItem.IsTreeItemValueNull()
                                                   || !mappingTreeItem.IsCalculatedFieldIDNull()
                                                   || !mappingTreeItem.IsLookUpRuleIDNull())
                                         select mappingTreeItem).ToList();

            // a) column mapping - select mapping tree items that use input column:
            updatedInputDatasetColumns.UnionWith(UpdateDataSetTreeColumnMapping(inputDatasetColumns, validMappingTreeItems, inputColumnsReferenceDictionary));

            // b) free value tree item mapping - search in tree item value column name:
            updatedInputDatasetColumns.UnionWith(UpdateDataSetTreeExpressionMapping(inputDatasetColumns, validMappingTreeItems, inputColumnsReferenceDictionary));

            // c) calculated fields mapping in tree items - search in expressions
            updatedInputDatasetColumns.UnionWith(UpdateDataSetTreeCalculatedFieldsMapping(inputDatasetColumns, validMappingTreeItems, calculatedFields, inputColumnsReferenceDictionary));

            // d) lookup rule mapping in tree items - compare data source binding column names
            updatedInputDatasetColumns.UnionWith(UpdateDataSetTreeLookUpRulesMapping(inputDatasetColumns, validMappingTreeItems, lookUpRules, inputColumnsReferenceDictionary));

            return updatedInputDatasetColumns;
        }

        /// <summary>
        /// UpdateDataSetFiltersColumnMapping assigns FilterCounter rather than adding to it, so it
        /// must run before the expression pass. In the other order, the expression counts would be
        /// overwritten.
        /// </summary>
        public static HashSet<InputDatasetColumnsRow> RecalculateInputDataSetColumnUsageToFilterItems(List<InputDatasetColumnsRow> inputDatasetColumns,
            List<FilterExpressionItemsRow> filterExpressionItems,
            Dictionary<InputDatasetColumnsRow, List<DataRow>> filterExpressionItemsReferenceDictionary)
        {
            var updatedInputDatasetColumns = new HashSet<InputDatasetColumnsRow>();

            // The reset leaves every counter at 0 and not null, so the column pass sees a previous
            // value of 0. That pass then reports a column as changed only when at least one filter
            // item matches it.
            inputDatasetColumns.ForEach(item => { item.FilterCounter = 0; });

            updatedInputDatasetColumns.UnionWith(UpdateDataSetFiltersColumnMapping(inputDatasetColumns, filterExpressionItems, filterExpressionItemsReferenceDictionary));
            // This pass adds every column to its set. The union returned by this method therefore
            // contains all input columns, even though the column pass reports only changed ones.
            updatedInputDatasetColumns.UnionWith(UpdateDataSetFiltersExpressionMapping(inputDatasetColumns, filterExpressionItems, filterExpressionItemsReferenceDictionary));

            return updatedInputDatasetColumns;
        }
        /// <summary>
        /// Custom buckets are checked in four ways, and each way looks at both the bucket's value
        /// side and its dimension side. All four passes add to CustomBucketsCounter after the reset
        /// below. The returned set holds every input column, because each pass adds all of them.
        /// </summary>
        public static HashSet<InputDatasetColumnsRow> RecalculateInputDataSetColumnUsageToCustomBucketsItems(List<InputDatasetColumnsRow> inputDatasetColumns,
            List<GlobalCustomBucketsRow> globalCustomBuckets,
            List<CalculatedFieldsRow> calculatedFields,
            List<LookUpRulesRow> lookUpRules,
            Dictionary<InputDatasetColumnsRow, List<DataRow>> customBucketsReferenceDictionary)
        {
            var updatedInputDatasetColumns = new HashSet<InputDatasetColumnsRow>();

            inputDatasetColumns.ForEach(item => { item.CustomBucketsCounter = 0; });

            // Only this pass skips deleted input columns. The expression, calculated field and
            // lookup rule passes check only the bucket's RowState.
            updatedInputDatasetColumns.UnionWith(UpdateDataSetCustomBucketsColumnMapping(inputDatasetColumns, globalCustomBuckets, customBucketsReferenceDictionary));
            updatedInputDatasetColumns.UnionWith(UpdateDataSetCustomBucketsExpressionMapping(inputDatasetColumns, globalCustomBuckets, customBucketsReferenceDictionary));
            updatedInputDatasetColumns.UnionWith(UpdateDataSetCustomBucketsCalculatedFieldMapping(inputDatasetColumns, globalCustomBuckets, calculatedFields, customBucketsReferenceDictionary));
            updatedInputDatasetColumns.UnionWith(UpdateDataSetCustomBucketsLookUpRuleMapping(inputDatasetColumns, globalCustomBuckets, lookUpRules, customBucketsReferenceDictionary));

            return updatedInputDatasetColumns;
        }

        /// <summary>
        /// Matches tree items of mapping type 0 by InputDatasetColumnID equal to the column's ID.
        /// This pass does not check the input column's RowState.
        /// </summary>
        private static HashSet<InputDatasetColumnsRow> UpdateDataSetTreeColumnMapping(List<InputDatasetColumnsRow> inputDatasetColumns,
            List<MappingTreeItemsRow> mappingTreeItems,
            Dictionary<InputDatasetColumnsRow, List<DataRow>> referenceDictionary)
        {
            var updatedInputDatasetColumns = new HashSet<InputDatasetColumnsRow>();

            var columnTypeInt = 0;
            // This query is deferred and never materialised. The Where below therefore re-runs it
            // over the full item list for each input column.
            var mappingTreeItemsUsingColumns = from mappingTreeItem in mappingTreeItems
                                               where mappingTreeItem.TreeItemMappingType == columnTypeInt
                                                     && !mappingTreeItem.IsInputDatasetColumnIDNull()
                                               select mappingTreeItem;

            foreach (var inputColumn in inputDatasetColumns)
            {
                var mappingTreeItemsUsingInputColumn = mappingTreeItemsUsingColumns.Where(row => row.InputDatasetColumnID == inputColumn.ID);

                // Count and the helper call each enumerate the deferred query. A tree item is
                // counted once per column whose ID it holds.
                inputColumn.TreeCounter += mappingTreeItemsUsingInputColumn.Count<MappingTreeItemsRow>();
                ProcessInputColumnAndReferenceDictionary(inputColumn, referenceDictionary, mappingTreeItemsUsingInputColumn);

                updatedInputDatasetColumns.Add(inputColumn);
            }

            return updatedInputDatasetColumns;
        }
        /// <summary>
        /// Counts tree items of type 2 whose TreeItemValue names the column as a parsed token. A
        /// single expression that names three columns adds 1 to each of them.
        /// </summary>
        private static HashSet<InputDatasetColumnsRow> UpdateDataSetTreeExpressionMapping(List<InputDatasetColumnsRow> inputDatasetColumns,
            List<MappingTreeItemsRow> mappingTreeItems,
            Dictionary<InputDatasetColumnsRow, List<DataRow>> referenceDictionary)
        {
            var updatedInputDatasetColumns = new HashSet<InputDatasetColumnsRow>();

            var expressionTypeInt = 2;

            var mappingTreeItemsUsingExpressions = ((from mappingTreeItem in mappingTreeItems
                                                     where mappingTreeItem.TreeItemMappingType == expressionTypeInt
                                                           && !mappingTreeItem.IsTreeItemValueNull()
                                                     select mappingTreeItem)).ToList();

            foreach (var inputColumn in inputDatasetColumns)
            {
                // ExpressionContainsWord parses the expression. Because this query is deferred,
                // the Count below and ProcessInputColumnAndReferenceDictionary each repeat the
                // parse for every item.
                var mappingTreeItemsUsingColumnsAsExpression = mappingTreeItemsUsingExpressions
                    .Where(i => ExpressionContainsWord(inputColumn.ColumnName, i.TreeItemValue));

                inputColumn.TreeCounter += mappingTreeItemsUsingColumnsAsExpression.Count<MappingTreeItemsRow>();
                ProcessInputColumnAndReferenceDictionary(inputColumn, referenceDictionary, mappingTreeItemsUsingColumnsAsExpression);

                updatedInputDatasetColumns.Add(inputColumn);
            }

            return updatedInputDatasetColumns;
        }
        /// <summary>
        /// Groups type 4 tree items by the calculated field they point to, then credits a column
        /// with every tree item in each group whose field expression names it. Example: field F has
        /// an expression containing the token Price and is used by 3 tree items. The Price column's
        /// TreeCounter then grows by 3, and those 3 tree items, not F, go into the reference
        /// dictionary.
        /// </summary>
        private static HashSet<InputDatasetColumnsRow> UpdateDataSetTreeCalculatedFieldsMapping(List<InputDatasetColumnsRow> inputDatasetColumns,
            List<MappingTreeItemsRow> mappingTreeItems,
            List<CalculatedFieldsRow> calculatedFields,
            Dictionary<InputDatasetColumnsRow, List<DataRow>> referenceDictionary)
        {
            var updatedInputDatasetColumns = new HashSet<InputDatasetColumnsRow>();

            var calculatedFieldTypeInt = 4;

            var mappingTreeItemsCalculatedFields = ((from mappingTreeItem in mappingTreeItems
                                                     where mappingTreeItem.TreeItemMappingType == calculatedFieldTypeInt
                                                           && !mappingTreeItem.IsCalculatedFieldIDNull()
                                                     select mappingTreeItem)).ToList();
            var calculatedFieldsAndRelatedMappingItems = new Dictionary<CalculatedFieldsRow, List<MappingTreeItemsRow>>();

            foreach (var mappingItemCalculatedFields in mappingTreeItemsCalculatedFields)
            {
                // The ID is resolved against the calculatedFields list passed in. When no row has
                // that ID, the lookup returns null.
                var calculatedField = GetCalculatedFieldByID(mappingItemCalculatedFields.CalculatedFieldID, calculatedFields);

                // Several tree items that use the same field share one list, so the field's
                // expression is tested once per column instead of once per tree item.
                if (!calculatedFieldsAndRelatedMappingItems.Keys.Contains(calculatedField))
                {
                    calculatedFieldsAndRelatedMappingItems[calculatedField] = new List<MappingTreeItemsRow>();
                }

                calculatedFieldsAndRelatedMappingItems[calculatedField].Add(mappingItemCalculatedFields);
            }

            foreach (var inputColumn in inputDatasetColumns)
            {
                var mappingTreeItemsUsingColumnsAsCalculatedFieldExpressions = ((from pair in calculatedFieldsAndRelatedMappingItems
                                                                                 where ExpressionContainsWord(inputColumn.ColumnName, pair.Key.Expression)
                                                                                 select pair.Value).ToList());

                var listForCounter = new List<MappingTreeItemsRow>();

                // The matching groups are flattened so that each tree item counts once, whatever
                // group it came from.
                mappingTreeItemsUsingColumnsAsCalculatedFieldExpressions.ForEach(l => listForCounter.AddRange(l));

                inputColumn.TreeCounter += listForCounter.Count<MappingTreeItemsRow>();
                ProcessInputColumnAndReferenceDictionary(inputColumn, referenceDictionary, listForCounter);

                updatedInputDatasetColumns.Add(inputColumn);
            }

            return updatedInputDatasetColumns;
        }

        /// <summary>
        /// Same grouping as the calculated field pass, but a type 5 tree item counts for a column
        /// only when its lookup rule's DataSourceBindingColumnName equals the column name exactly.
        /// This is an ordinal, case-sensitive == with no expression parsing.
        /// </summary>
        private static HashSet<InputDatasetColumnsRow> UpdateDataSetTreeLookUpRulesMapping(List<InputDatasetColumnsRow> inputDatasetColumns,
            List<MappingTreeItemsRow> mappingTreeItems,
            List<LookUpRulesRow> lookUpRules,
            Dictionary<InputDatasetColumnsRow, List<DataRow>> referenceDictionary)
        {
            var updatedInputDatasetColumns = new HashSet<InputDatasetColumnsRow>();

            var lookUpRuleTypeInt = 5;

            var mappingTreeItemsLookUpRules = ((from mappingTreeItem in mappingTreeItems
                                                where mappingTreeItem.TreeItemMappingType == lookUpRuleTypeInt
                                                      && !mappingTreeItem.IsLookUpRuleIDNull()
                                                select mappingTreeItem)).ToList();

            var lookUpRulesAndRelatedMappingItems = new Dictionary<LookUpRulesRow, List<MappingTreeItemsRow>>();
            foreach (var mappingItemLookUpRules in mappingTreeItemsLookUpRules)
            {
                // The first rule with a matching ID is used, and null is returned when there is
                // none. This inlines the same lookup that GetLookUpRuleByID performs.
                var lookUpRule = (from rule in lookUpRules
                                  where rule.ID == mappingItemLookUpRules.LookUpRuleID
                                  select rule).FirstOrDefault();

                if (!lookUpRulesAndRelatedMappingItems.Keys.Contains(lookUpRule))
                {
                    lookUpRulesAndRelatedMappingItems[lookUpRule] = new List<MappingTreeItemsRow>();
                }

                lookUpRulesAndRelatedMappingItems[lookUpRule].Add(mappingItemLookUpRules);
            }

            foreach (var inputColumn in inputDatasetColumns)
            {
                var mappingTreeItemsUsingColumnsAsLookUpRuleExpressions = ((from pair in lookUpRulesAndRelatedMappingItems
                                                                            where inputColumn.ColumnName == pair.Key.DataSourceBindingColumnName
                                                                            select pair.Value).ToList());

                var listForCounter = new List<MappingTreeItemsRow>();

                mappingTreeItemsUsingColumnsAsLookUpRuleExpressions.ForEach(l => listForCounter.AddRange(l));

                inputColumn.TreeCounter += listForCounter.Count<MappingTreeItemsRow>();
                ProcessInputColumnAndReferenceDictionary(inputColumn, referenceDictionary, listForCounter);

                updatedInputDatasetColumns.Add(inputColumn);
            }

            return updatedInputDatasetColumns;
        }

        /// <summary>
        /// Filter items of the InputColumn, AggregatedColumn and Expression types are matched on
        /// InputDatasetColumnID. Deleted filter items and deleted input columns are never counted.
        /// </summary>
        private static HashSet<InputDatasetColumnsRow> UpdateDataSetFiltersColumnMapping(List<InputDatasetColumnsRow> inputDatasetColumns,
            List<FilterExpressionItemsRow> filterExpressionItems,
            Dictionary<InputDatasetColumnsRow, List<DataRow>> referenceDictionary)
        {
            var updatedInputDatasetColumns = new HashSet<InputDatasetColumnsRow>();

            // Deferred query, re-evaluated for each input column below. Filter types other than
            // InputColumn, AggregatedColumn and Expression are never counted by this pass.
            var validFilterExpressionItems = (from row in filterExpressionItems
                                              where row.RowState != DataRowState.Deleted
                                                    && (row.FilterTypeID == (long)PositionDataFilterMappingType.InputColumn
                                                        || row.FilterTypeID == (long)PositionDataFilterMappingType.AggregatedColumn
                                                        || row.FilterTypeID == (long)PositionDataFilterMappingType.Expression)
                                              select row);

            foreach (var inputColumn in inputDatasetColumns)
            {
                var mappingTreeItemsUsingInputColumn = from row in validFilterExpressionItems
                                                       where inputColumn.RowState != DataRowState.Deleted && !row.IsInputDatasetColumnIDNull() && row.InputDatasetColumnID == inputColumn.ID
                                                       select row;

                // The caller has already set FilterCounter to 0, so when called from
                // RecalculateInputDataSetColumnUsageToFilterItems this is 0. The null check covers
                // a counter that was never set.
                var previousCounter = inputColumn.IsFilterCounterNull() ? 0 : inputColumn.FilterCounter;
                var newCouter = mappingTreeItemsUsingInputColumn.Count<FilterExpressionItemsRow>();

                // This is an assignment, not +=, unlike every other pass. Any count made earlier
                // in the same run would be replaced.
                inputColumn.FilterCounter = newCouter;

                // Only columns whose count changed are returned from this pass. After the caller's
                // reset, that means columns with at least one matching filter item.
                if (previousCounter != inputColumn.FilterCounter)
                {
                    updatedInputDatasetColumns.Add(inputColumn);
                }

                // Same behaviour as ProcessInputColumnAndReferenceDictionary: append to the
                // existing list, or create a list for a column seen for the first time.
                if (referenceDictionary != null && newCouter > 0)
                {
                    if (referenceDictionary.Keys.Contains(inputColumn))
                    {
                        referenceDictionary[inputColumn].AddRange(mappingTreeItemsUsingInputColumn);
                    }
                    else
                    {
                        var listToAdd = new List<DataRow>();

                        mappingTreeItemsUsingInputColumn.ToList().ForEach(o => listToAdd.Add(o));

                        referenceDictionary.Add(inputColumn, listToAdd);
                    }
                }
            }

            return updatedInputDatasetColumns;
        }
        /// <summary>
        /// Expression type filter items whose FilterValue names the column are counted on top of
        /// the ID pass. An Expression item that both holds the column's ID and names it in
        /// FilterValue therefore adds 2 to FilterCounter and appears twice in the reference
        /// dictionary.
        /// </summary>
        private static HashSet<InputDatasetColumnsRow> UpdateDataSetFiltersExpressionMapping(List<InputDatasetColumnsRow> inputDatasetColumns,
                                                                                                List<FilterExpressionItemsRow> filterExpressionItems,
                                                                                                Dictionary<InputDatasetColumnsRow, List<DataRow>> referenceDictionary)
        {
            var updatedInputDatasetColumns = new HashSet<InputDatasetColumnsRow>();

            var validFilterExpressionItemsExpressionItems = (from filterItem in filterExpressionItems
                                                             where filterItem.RowState != DataRowState.Deleted
                                                                   && filterItem.FilterTypeID == (long)PositionDataFilterMappingType.Expression
                                                                   && !filterItem.IsFilterValueNull()
                                                             select filterItem).ToList();

            foreach (var inputColumn in inputDatasetColumns)
            {
                var mappingTreeItemsExpressionItemsUsingInputColumnOrigin = from f in validFilterExpressionItemsExpressionItems
                                                                            where ExpressionContainsWord(inputColumn.ColumnName, f.FilterValue)
                                                                            select f;

                // += keeps the count from the ID pass, which must already have run.
                inputColumn.FilterCounter += mappingTreeItemsExpressionItemsUsingInputColumnOrigin.Count<FilterExpressionItemsRow>();
                ProcessInputColumnAndReferenceDictionary(inputColumn, referenceDictionary, mappingTreeItemsExpressionItemsUsingInputColumnOrigin);

                updatedInputDatasetColumns.Add(inputColumn);
            }

            return updatedInputDatasetColumns;
        }

        /// <summary>
        /// Each bucket is checked on two sides, CustomBucketValueColumnID and
        /// CustomDimensionColumnID. A bucket that uses the same column for both sides is counted
        /// twice and listed twice. For example, one bucket with both IDs equal to 7 raises column
        /// 7's counter by 2.
        /// </summary>
        private static HashSet<InputDatasetColumnsRow> UpdateDataSetCustomBucketsColumnMapping(List<InputDatasetColumnsRow> inputDatasetColumns,
            List<GlobalCustomBucketsRow> globalCustomBuckets,
            Dictionary<InputDatasetColumnsRow, List<DataRow>> referenceDictionary)
        {
            var updatedInputDatasetColumns = new HashSet<InputDatasetColumnsRow>();

            foreach (var inputColumn in inputDatasetColumns)
            {
                var customBucketsCount = 0;
                var listToAdd = new List<DataRow>();

                foreach (var customBucket in globalCustomBuckets)
                {
                    // This pass skips deleted rows on both sides: deleted input columns and
                    // deleted buckets.
                    if (inputColumn.RowState != DataRowState.Deleted && customBucket.RowState != DataRowState.Deleted)
                    {
                        if (!customBucket.IsCustomBucketValueColumnIDNull() && customBucket.CustomBucketValueColumnID == inputColumn.ID)
                        {
                            listToAdd.Add(customBucket);
                            customBucketsCount++;
                        }

                        if (!customBucket.IsCustomDimensionColumnIDNull() && customBucket.CustomDimensionColumnID == inputColumn.ID)
                        {
                            listToAdd.Add(customBucket);
                            customBucketsCount++;
                        }
                    }
                }

                // listToAdd belongs to this column alone, so a new dictionary entry can take it
                // directly without copying.
                if (referenceDictionary != null && customBucketsCount > 0)
                {
                    if (referenceDictionary.Keys.Contains(inputColumn))
                    {
                        referenceDictionary[inputColumn].AddRange(listToAdd);
                    }
                    else
                    {
                        referenceDictionary.Add(inputColumn, listToAdd);
                    }
                }

                inputColumn.CustomBucketsCounter += customBucketsCount;

                updatedInputDatasetColumns.Add(inputColumn);
            }

            return updatedInputDatasetColumns;
        }
        /// <summary>
        /// Expression side of custom buckets: a mapping type of 2 on either side marks that side's
        /// value as an expression to search. This is the same number the tree pass uses for
        /// expressions.
        /// </summary>
        private static HashSet<InputDatasetColumnsRow> UpdateDataSetCustomBucketsExpressionMapping(List<InputDatasetColumnsRow> inputDatasetColumns,
                                                                                                   List<GlobalCustomBucketsRow> globalCustomBuckets,
                                                                                                   Dictionary<InputDatasetColumnsRow, List<DataRow>> referenceDictionary)
        {
            var updatedInputDatasetColumns = new HashSet<InputDatasetColumnsRow>();

            // Value and dimension sides are filtered separately, because a bucket can use an
            // expression on one side and something else on the other.
            var expressionCustomBucketValues = (from item in globalCustomBuckets
                                                where item.RowState != DataRowState.Deleted
                                                      && item.CustomBucketValueMappingType == 2
                                                      && !item.IsCustomBucketValueNull()
                                                select item).ToList();
            var expressionCustomBucketDimensions = (from item in globalCustomBuckets
                                                    where item.RowState != DataRowState.Deleted
                                                          && item.CustomDimensionMappingType == 2
                                                          && !item.IsCustomDimensionValueNull()
                                                    select item).ToList();

            foreach (var inputColumn in inputDatasetColumns)
            {
                var customBucketsCount = 0;

                var valueColumnRelatedCustomBuckets = (from o in expressionCustomBucketValues
                                                       where ExpressionContainsWord(inputColumn.ColumnName, o.CustomBucketValue)
                                                       select o);

                var dimensionColumnRelatedCustomBuckets = (from o in expressionCustomBucketDimensions
                                                           where ExpressionContainsWord(inputColumn.ColumnName, o.CustomDimensionValue)
                                                           select o);

                // A bucket whose value and dimension expressions both name the column is counted
                // on each side, adding 2.
                customBucketsCount += valueColumnRelatedCustomBuckets.Count<GlobalCustomBucketsRow>();
                ProcessInputColumnAndReferenceDictionary(inputColumn, referenceDictionary, valueColumnRelatedCustomBuckets);

                customBucketsCount += dimensionColumnRelatedCustomBuckets.Count<GlobalCustomBucketsRow>();
                ProcessInputColumnAndReferenceDictionary(inputColumn, referenceDictionary, dimensionColumnRelatedCustomBuckets);

                inputColumn.CustomBucketsCounter += customBucketsCount;

                updatedInputDatasetColumns.Add(inputColumn);
            }

            return updatedInputDatasetColumns;
        }
        /// <summary>
        /// Buckets whose value or dimension side has mapping type 4 are linked to a calculated
        /// field. The bucket is credited to a column when that field's expression names the column.
        /// </summary>
        private static HashSet<InputDatasetColumnsRow> UpdateDataSetCustomBucketsCalculatedFieldMapping(List<InputDatasetColumnsRow> inputDatasetColumns,
                                                                                                        List<GlobalCustomBucketsRow> globalCustomBuckets,
                                                                                                        List<CalculatedFieldsRow> calculatedFields,
                                                                                                        Dictionary<InputDatasetColumnsRow, List<DataRow>> referenceDictionary)
        {
            var updatedInputDatasetColumns = new HashSet<InputDatasetColumnsRow>();

            var calcFieldCustomBucketValues = (from item in globalCustomBuckets
                                               where item.RowState != DataRowState.Deleted
                                                     && item.CustomBucketValueMappingType == 4
                                                     && !item.IsCustomBucketValueCalculatedFieldIDNull()
                                               select item).ToList();
            var calcFieldCustomBucketDimensions = (from item in globalCustomBuckets
                                                   where item.RowState != DataRowState.Deleted
                                                         && item.CustomDimensionMappingType == 4
                                                         && !item.IsCustomDimensionCalculatedFieldIDNull()
                                                   select item).ToList();

            // The dictionary maps each field to a single bucket. When two buckets use the same
            // calculated field on the value side, the later one replaces the earlier, so that
            // field adds at most one bucket per side for each column.
            var dicCalcFieldToCustomBucketValues = new Dictionary<CalculatedFieldsRow, GlobalCustomBucketsRow>();
            calcFieldCustomBucketValues.ForEach(item =>
            {
                dicCalcFieldToCustomBucketValues[GetCalculatedFieldByID(item.CustomBucketValueCalculatedFieldID, calculatedFields)] = item;
            });

            var dicCalcFieldToCustomBucketDimensions = new Dictionary<CalculatedFieldsRow, GlobalCustomBucketsRow>();
            calcFieldCustomBucketDimensions.ForEach(item =>
            {
                dicCalcFieldToCustomBucketDimensions[GetCalculatedFieldByID(item.CustomDimensionCalculatedFieldID, calculatedFields)] = item;
            });

            foreach (var inputColumn in inputDatasetColumns)
            {
                var relatedCustomBucketValues = (from pair in dicCalcFieldToCustomBucketValues
                                                 where ExpressionContainsWord(inputColumn.ColumnName, pair.Key.Expression)
                                                 select pair.Value);

                var relatedCustomBucketDimensions = (from pair in dicCalcFieldToCustomBucketDimensions
                                                     where ExpressionContainsWord(inputColumn.ColumnName, pair.Key.Expression)
                                                     select pair.Value);

                // The value and dimension sides are counted separately, so one bucket can add 2
                // when both of its fields name the column.
                inputColumn.CustomBucketsCounter += relatedCustomBucketValues.Count<GlobalCustomBucketsRow>();
                ProcessInputColumnAndReferenceDictionary(inputColumn, referenceDictionary, relatedCustomBucketValues);

                inputColumn.CustomBucketsCounter += relatedCustomBucketDimensions.Count<GlobalCustomBucketsRow>();
                ProcessInputColumnAndReferenceDictionary(inputColumn, referenceDictionary, relatedCustomBucketDimensions);

                updatedInputDatasetColumns.Add(inputColumn);
            }

            return updatedInputDatasetColumns;
        }

        /// <summary>
        /// Mirrors the calculated field bucket pass for mapping type 5. Instead of parsing an
        /// expression, it compares the lookup rule's DataSourceBindingColumnName to the column name
        /// for exact equality. It is declared as IEnumerable, but it builds and returns a HashSet
        /// like the other passes.
        /// </summary>
        private static IEnumerable<InputDatasetColumnsRow> UpdateDataSetCustomBucketsLookUpRuleMapping(List<InputDatasetColumnsRow> inputDatasetColumns,
            List<GlobalCustomBucketsRow> globalCustomBuckets,
            List<LookUpRulesRow> lookUpRules,
            Dictionary<InputDatasetColumnsRow, List<DataRow>> referenceDictionary)
        {
            var updatedInputDatasetColumns = new HashSet<InputDatasetColumnsRow>();

            var lookupRuleCustomBucketValues = (from item in globalCustomBuckets
                                                where item.RowState != DataRowState.Deleted
                                                      && item.CustomBucketValueMappingType == 5
                                                      && !item.IsCustomBucketValueLookUpRuleIDNull()
                                                select item).ToList();
            var lookupRuleCustomBucketDimensions = (from item in globalCustomBuckets
                                                    where item.RowState != DataRowState.Deleted
                                                          && item.CustomDimensionMappingType == 5
                                                          && !item.IsCustomDimensionLookUpRuleIDNull()
                                                    select item).ToList();

            // Keyed by rule, so buckets that share a lookup rule on the same side collapse to the
            // last one listed.
            var dicLookUpRuleToCustomBucketValues = new Dictionary<LookUpRulesRow, GlobalCustomBucketsRow>();

            lookupRuleCustomBucketValues.ForEach(item =>
                dicLookUpRuleToCustomBucketValues[GetLookUpRuleByID(item.CustomBucketValueLookUpRuleID, lookUpRules)] = item);

            var dicLookUpRuleToCustomBucketDimensions = new Dictionary<LookUpRulesRow, GlobalCustomBucketsRow>();
            lookupRuleCustomBucketDimensions.ForEach(item =>
                dicLookUpRuleToCustomBucketDimensions[GetLookUpRuleByID(item.CustomDimensionLookUpRuleID, lookUpRules)] = item);

            foreach (var inputColumn in inputDatasetColumns)
            {
                // Deferred, so the Count and the dictionary helper below each re-scan the map.
                var relatedCustomBucketValues = (from pair in dicLookUpRuleToCustomBucketValues
                                                 where inputColumn.ColumnName == pair.Key.DataSourceBindingColumnName
                                                 select pair.Value);

                var relatedCustomBucketDimensions = (from pair in dicLookUpRuleToCustomBucketDimensions
                                                     where inputColumn.ColumnName == pair.Key.DataSourceBindingColumnName
                                                     select pair.Value);

                inputColumn.CustomBucketsCounter += relatedCustomBucketValues.Count<GlobalCustomBucketsRow>();
                ProcessInputColumnAndReferenceDictionary(inputColumn, referenceDictionary, relatedCustomBucketValues);

                inputColumn.CustomBucketsCounter += relatedCustomBucketDimensions.Count<GlobalCustomBucketsRow>();
                ProcessInputColumnAndReferenceDictionary(inputColumn, referenceDictionary, relatedCustomBucketDimensions);

                updatedInputDatasetColumns.Add(inputColumn);
            }

            return updatedInputDatasetColumns;
        }

        /// <summary>
        /// Runs RegexExpressionParser on the expression and keeps only the values of tokens typed
        /// ColumnName. Operators, literals and other token types are dropped.
        /// </summary>
        private static List<string> GetNamesFromExpression(string expression)
        {
            var parser = new RegexExpressionParser();
            return parser.Parse(expression).Where(item => item.Type == TokenData.TokenType.ColumnName).Select(item => item.Value).ToList();
        }
        /// <summary>
        /// Returns how many of the given expressions name itemToFind as a column token, using the
        /// same two-step test as ExpressionContainsWord. Example: for the expressions "A+B", "B"
        /// and "C", the result for B is 2, provided the parser yields B as a ColumnName token in
        /// both expressions.
        /// </summary>
        private static int GetNumberOfMatches(string itemToFind, List<string> expressions)
        {
            var expressionsThatInclude = 0;

            foreach (var expression in expressions)
            {
                if (ExpressionContainsWord(itemToFind, expression))
                {
                    expressionsThatInclude++;
                }
            }

            return expressionsThatInclude;
        }

        /// <summary>
        /// Two steps: a cheap substring test rejects most expressions before the parser runs, and
        /// an exact match among the parsed ColumnName tokens then rules out partial hits. Example:
        /// if the parser returns Amount as a token, a column named Amo passes the substring test
        /// but fails the exact List.Contains match. The match is case-sensitive in both steps.
        /// </summary>
        public static bool ExpressionContainsWord(string itemToFind, string expression)
        {
            if (!expression.Contains(itemToFind))
            {
                return false;
            }

            // List.Contains uses exact string equality, so a column counts only when a parsed
            // token equals its full name.
            return GetNamesFromExpression(expression).Contains(itemToFind);
        }

        /// <summary>
        /// Appends the rows that refer to inputColumn under that column in the dictionary, creating
        /// the list the first time. A null dictionary makes the call a no-op, so callers can skip
        /// reference collection by passing null. Rows are not de-duplicated, so a row matched by
        /// two passes is listed twice.
        /// </summary>
        private static void ProcessInputColumnAndReferenceDictionary(InputDatasetColumnsRow inputColumn, Dictionary<InputDatasetColumnsRow, List<DataRow>> dictionary, IEnumerable<DataRow> itemsWithColumn)
        {
            if (dictionary == null)
            {
                return;
            }

            // No entry is created for a column with no references. A column missing from the
            // dictionary therefore means zero references, not an empty list.
            if (itemsWithColumn.Count() > 0)
            {
                if (dictionary.Keys.Contains(inputColumn))
                {
                    dictionary[inputColumn].AddRange(itemsWithColumn);
                }
                else
                {
                    // ToList copies the rows out of what may be a deferred query. This keeps the
                    // stored list from changing if the query is enumerated again.
                    dictionary.Add(inputColumn, itemsWithColumn.ToList<DataRow>());
                }
            }
        }

        /// <summary>
        /// Returns the first calculated field with the given ID from the passed list, or null when
        /// none matches. Callers use the result as a dictionary key.
        /// </summary>
        private static CalculatedFieldsRow GetCalculatedFieldByID(int calculatedFieldID, List<CalculatedFieldsRow> calculatedFields)
        {
            return (from field in calculatedFields
                    where field.ID == calculatedFieldID
                    select field).FirstOrDefault();
        }
        /// <summary>
        /// Returns the first lookup rule with the given ID from the passed list, or null when none
        /// matches. It is used to key the custom bucket lookup rule maps.
        /// </summary>
        private static LookUpRulesRow GetLookUpRuleByID(int ruleID, List<LookUpRulesRow> lokoUpRules)
        {
            return (from field in lokoUpRules
                    where field.ID == ruleID
                    select field).FirstOrDefault();
        }
    }
}
