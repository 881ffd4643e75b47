/*
 * Writes the post-process rule, source-field count and source-field usage sections of a Word
 * report body with the OpenXML SDK, from a StateLayerReportingDataModel. Each section appends a
 * heading paragraph, then either a "No ... to list" message or a table built with shared helpers.
 * The three usage tables share one path: a writer filters and sorts ColumnUsageData,
 * WriteSourceFieldUsageGeneric splits the entries by column name, and a per-table fill method adds
 * that name's rows. A fill method opens a row whose first cell holds the column name with a
 * vertical merge restart, then adds rows for each distinct description beneath it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using SOLRETOR.Business.Reporting.ConcreteGenerators.Comparers;
using SOLRETOR.Business.Reporting.DataModels;
using SOLRETOR.Business.Reporting.Enums;
using SOLRETOR.Common.Extensions.System;
using SOLRETOR.Common.Extensions.System.Xml.Linq;
using SOLRETOR.Data;
using SOLRETOR.Model;

namespace SOLRETOR.Business.Reporting.ConcreteGenerators
{
    public partial class DocxReportGenerator : BaseReportGenerator
    {
		/// <summary>
		/// Appends a blank spacer paragraph and the header, then either a message or a three-column
		/// table with one row per rule, in model order.
		/// </summary>
		private void WriteGlobalCustomBucketsPostProcessRules(Body body, StateLayerReportingDataModel model)
        {
            body.Append(new Paragraph());
    
            body.Append(new Paragraph(new Run(new Text("Post-process Rules")))
            {
                ParagraphProperties = new ParagraphProperties(new ParagraphStyleId()) { Val = StyleIds.SpecialHeader3.ToString() },
            });

            // Returning here means an empty rule list produces the message only, never an empty
            // table.
            if (model.PostProcessRules.Count == 0)
            {
                body.Append(new Paragraph(new Run(new Text("No  customBucket postProcess Rules to list."))));
                return;
            }

            Table table = CreateTableWithColumns(new List<String> { "Node path", "Rule Type", "Condition node name" });
            foreach (ReportingPostProcessDataModel row in model.PostProcessRules)
            {
                table.Append(CreateTableRowWithContent(TABLE_COMMON_FONT_SIZE, new List<String> { row.ParentNode, row.PostProcessRuleType, row.ConditionNode }));
            }

            body.Append(table);
        }

        private void WriteGlobalPositionFilterTable(Body body, ReportingFilterExpressionDataModel globalFilterModel)
        {
            // Delegates entirely to WritePositionFilterTable, with its flag argument set to true.
            WritePositionFilterTable(body, globalFilterModel, true);
        }

        private void WriteSourceFieldUsageCounters(Body body, StateLayerReportingDataModel model)
        {
            body.Append(new Paragraph(new Run(new Text("Source Field Counts"))) 
            { ParagraphProperties = new ParagraphProperties(new ParagraphStyleId { Val = StyleIds.Heading2.ToString() }) });

            // The heading is written before this check and the spacer paragraph only after it, so
            // an empty model gives heading plus message with no spacer.
            if (model.ColumnUsageData.Count == 0)
            {
                body.Append(new Paragraph(new Run(new Text("No items to list."))));
                return;
            }

            body.Append(new Paragraph());

            Table table = CreateTableWithColumns(new List<String> { "Source Field Name", "Maps", "Filters" });

            // Names are listed in order of first appearance, not sorted, and repeated names
            // collapse to one row.
            foreach (String columnName in model.ColumnUsageData.Select(o => o.ColumnName).Distinct())
            {
                // Only the first entry for a name supplies the counts; two "Amount" entries with
                // TreeItemCount 3 and 5 give a row showing 3.
                ColumnUsageDataModel row = model.ColumnUsageData.Where(o => o.ColumnName == columnName).First();
                table.Append(CreateTableRowWithContent(TABLE_COMMON_FONT_SIZE, new List<String> { columnName, row.TreeItemCount.ToString(), row.FilterExpressionCount.ToString() }));
            }

            body.Append(table);
        }

        private void WriteSourceFieldUsageCommonTable(Body body, StateLayerReportingDataModel model)
        {
            // Common usage - all rules
            IOrderedEnumerable<ColumnUsageDataModel> usageColumnSource = model.ColumnUsageData.Select(column => column).OrderBy(r => r.ColumnName);

            // Every usage entry is included; the identity Select only passes entries through
            // before sorting by name.
            WriteSourceFieldUsageGeneric(
                body,
                usageColumnSource,
                "Source field usage",
                new List<String> { "Source Field Name", "Mapping Rule", "Mapping tree items", "Filter expressions" },
                FillSourceFieldsUsageCommon);
        }

        private void WriteSourceFieldUsageInCalculatedFieldsTable(Body body, StateLayerReportingDataModel model)
        {
            // Calculated fields only
            IOrderedEnumerable<ColumnUsageDataModel> usageColumnSource = model.ColumnUsageData.Where(column => !String.IsNullOrEmpty(column.CalculatedFieldDescription)).OrderBy(r => r.ColumnName);

            // Only entries with a non-empty calculated field description reach the fill method, so
            // it never groups on an empty description.
            WriteSourceFieldUsageGeneric(
                body,
                usageColumnSource,
                "Calculated field usage",
                new List<String> { "Source Field Name", "Calculated Field Value", "Mapping Rule", "Mapping tree items" },
                FillSourceFieldsUsageInCalculatedFields);
        }

        private void WriteSourceFieldUsageInLookUpFieldsTable(Body body, StateLayerReportingDataModel model)
        {
            // LookUp rules only
            IOrderedEnumerable<ColumnUsageDataModel> usageColumnSource = model.ColumnUsageData.Where(column => column.LookUpRuleDescription != null).OrderBy(r => r.ColumnName);

            // Entries with a null LookUpRuleDescription are excluded, which the fill method
            // depends on when it reads ColumnNameToAdd.
            WriteSourceFieldUsageGeneric(
                body,
                usageColumnSource,
                "LookUp rules usage",
                new List<String> { "Source Field Name", "LookUp Additional Name", "LookUp data Source", "LookUp Key", "LookUp Value", "Mapping Rule", "Mapping tree items" },
                FillSourceFieldsUsageInLookUpRules);
        }

        /// <summary>
        /// The source is enumerated again for the count, for the name list and for each per-name
        /// Where, so a lazy query passed in is evaluated several times.
        /// </summary>
        private void WriteSourceFieldUsageGeneric(Body body, IEnumerable<ColumnUsageDataModel> columnsForProcessing, String tableTitle, IEnumerable<String> tableColumnNames, Action<List<ColumnUsageDataModel>, Table> tableFillingMethod)
        {
            body.Append(new Paragraph(new Run(new Text(tableTitle))) { ParagraphProperties = new ParagraphProperties(new ParagraphStyleId { Val = StyleIds.Heading2.ToString() }) });

            body.Append(new Paragraph());

            // Heading and spacer are already appended, so an empty section still shows its title
            // above the message.
            if (columnsForProcessing.Count() == 0)
            {
                body.Append(new Paragraph(new Run(new Text("No items to list."))));
                return;
            }


            // ReSharper disable once CoVariantArrayConversion
            IOrderedEnumerable<String> resultingColumnNames = columnsForProcessing.Select(c => c.ColumnName).Distinct().OrderBy(r => r);

            Table table = CreateTableWithColumns(tableColumnNames);

            // Each name comes from the source itself, so every call gets a non-empty list sharing
            // one name, which passes CreateColumnNameTableRow's single-name check.
            foreach (String columnName in resultingColumnNames)
            {
                List<ColumnUsageDataModel> tableDataSource = columnsForProcessing.Where(r => r.ColumnName == columnName).ToList();

                tableFillingMethod.Invoke(tableDataSource, table);
            }

            // The table enters the body only after every group has been written into it.
            body.Append(table);
        }

        /// <summary>
        /// Splits one column's entries by distinct lookup rule and hands each rule's entries to
        /// WriteLookUpRuleTableRow, reusing the name row for the first rule.
        /// </summary>
        private void FillSourceFieldsUsageInLookUpRules(List<ColumnUsageDataModel> columnModelsForColumn, Table table)
        {
            TableRow columnTableRow = CreateColumnNameTableRow(columnModelsForColumn, table);
            if (columnTableRow == null)
            {
                return;
            }

            // ReSharper disable once AssignNullToNotNullAttribute
            LookUpRuleDescriptionComparer comparer = new LookUpRuleDescriptionComparer();

            // Distinct uses LookUpRuleDescriptionComparer, whose equality rule lives in that
            // class; for each group the first instance from the list is kept.
            IEnumerable<LookUpRuleDescription> rowsForLookUpFields = columnModelsForColumn.Select(r => r.LookUpRuleDescription).Distinct(comparer);

            var lastTableRow = columnTableRow;

            foreach (LookUpRuleDescription fieldDescription in rowsForLookUpFields)
            {
                // First() reruns the distinct query and returns that same first instance, so only
                // the first rule reuses the name row; each later rule gets a new row led by an
                // empty cell under the name column.
                if (fieldDescription != rowsForLookUpFields.First())
                {
                    lastTableRow = CreateEmptyTableRow();
                    AddEmptyTableCellToRow(lastTableRow);

                    table.Append(lastTableRow);
                }

                // ReSharper disable once AssignNullToNotNullAttribute

                List<ColumnUsageDataModel> rowsForOneLookUp = columnModelsForColumn.Where(row => row.LookUpRuleDescription.ColumnNameToAdd == fieldDescription.ColumnNameToAdd).ToList();
                // The entries passed on were matched by ColumnNameToAdd alone, and writing starts
                // in the current row.
                WriteLookUpRuleTableRow(table, lastTableRow, rowsForOneLookUp);
            }
        }

        /// <summary>
        /// Splits one column's entries by distinct calculated field description and writes each
        /// group through WriteCalculatedFieldsTableRow.
        /// </summary>
        private void FillSourceFieldsUsageInCalculatedFields(List<ColumnUsageDataModel> columnModelsForColumn, Table table)
        {
            TableRow columnTableRow = CreateColumnNameTableRow(columnModelsForColumn, table);
            if (columnTableRow == null)
            {
                return;
            }

            IEnumerable<String> rowsForCalcFields = columnModelsForColumn.Select(r => r.CalculatedFieldDescription).Distinct();
            var lastTableRow = columnTableRow;

            foreach (String fieldDescription in rowsForCalcFields)
            {
                // Strings compare by value and the descriptions are distinct, so only the first
                // one writes into the name row.
                if (fieldDescription != rowsForCalcFields.First())
                {
                    lastTableRow = CreateEmptyTableRow();
                    AddEmptyTableCellToRow(lastTableRow);

                    table.Append(lastTableRow);
                }

                List<ColumnUsageDataModel> workingPositions = columnModelsForColumn.Where(row => row.CalculatedFieldDescription == fieldDescription).ToList();

                WriteCalculatedFieldsTableRow(table, lastTableRow, workingPositions);
            }
        }

       /// <summary>
       /// Splits one column's entries by distinct working position description and writes each
       /// group with WriteWorkingPositionsTableRow.
       /// </summary>
       private void FillSourceFieldsUsageCommon(List<ColumnUsageDataModel> columnModelsForColumn, Table table)
        {
            TableRow columnTableRow = CreateColumnNameTableRow(columnModelsForColumn, table);
            if (columnTableRow == null)
            {
                return;
            }

            IEnumerable<String> workingPositionDescriptions = columnModelsForColumn.Select(r => r.WorkingPositionDescription).Distinct();
            var lastTableRow = columnTableRow;

            foreach (String postion in workingPositionDescriptions)
            {
                if (postion != workingPositionDescriptions.First())
                {
                    lastTableRow = CreateEmptyTableRow();
                    AddEmptyTableCellToRow(lastTableRow);

                    table.Append(lastTableRow);
                }

                List<ColumnUsageDataModel> workingPositions = columnModelsForColumn.Where(row => row.WorkingPositionDescription == postion).ToList();

                // The calculated-field path calls the same writer with false and 3 instead of true
                // and 2.
                WriteWorkingPositionsTableRow(table, lastTableRow, workingPositions, true, 2);
            }
        }

        /// <summary>
        /// Returns null without touching the table when the entries carry more than one name; an
        /// empty list reaches First() below and throws InvalidOperationException.
        /// </summary>
        private TableRow CreateColumnNameTableRow(List<ColumnUsageDataModel> columnModelsForColumn, Table table)
        {
            IEnumerable<String> columnNames = columnModelsForColumn.Select(r => r.ColumnName).Distinct();

            if (columnNames.Count() > 1)
            {
                return null;
            }

            TableRow columnTableRow = CreateEmptyTableRow();

            table.Append(columnTableRow);

            TableCell cell1 = CreateCellWithContent(TABLE_COMMON_FONT_SIZE, columnNames.First());
            // Restart opens a vertical merge in the name column, which the empty leading cells of
            // the group's following rows sit under.
            cell1.TableCellProperties.Append(new VerticalMerge { Val = MergedCellValues.Restart });

            columnTableRow.Append(cell1);
            return columnTableRow;
        }

        private void WriteCalculatedFieldsTableRow(Table table, TableRow columnTableRow, List<ColumnUsageDataModel> rowsForCalcFields)
        {
            // Distinct relies on DescriptionValuePair's own equality, defined with that type.
            IEnumerable<DescriptionValuePair<String, String>> calculatedFields = rowsForCalcFields.Select(r => new DescriptionValuePair<String, String>(r.CalculatedFieldDescription, r.CalculatedFieldValue)).Distinct();

            // If the group's entries disagree on description or value, nothing is appended and the
            // row keeps only the cells it already had.
            if (calculatedFields.Count() > 1)
            {
                return;
            }

            DescriptionValuePair<String, String> calculatedFieldsDescr = calculatedFields.First();
            // For description "Total" and value "A+B" the cell reads "(Total) A+B".
            String pairedDescr = String.Format("({0}) {1}", calculatedFieldsDescr.Description, calculatedFieldsDescr.Value);

            TableCell cell2 = CreateCellWithContent(TABLE_COMMON_FONT_SIZE, pairedDescr);
            cell2.TableCellProperties.Append(new VerticalMerge { Val = MergedCellValues.Restart });

            columnTableRow.Append(cell2);

            // Group by working position
            Dictionary<String, List<ColumnUsageDataModel>> lookUpFields = new Dictionary<String, List<ColumnUsageDataModel>>();

            // Entries are grouped by WorkingPositionDescription; a null description would make the
            // dictionary indexer throw ArgumentNullException.
            foreach (ColumnUsageDataModel item in rowsForCalcFields)
            {
                if (!lookUpFields.Keys.Contains(item.WorkingPositionDescription))
                {
                    lookUpFields[item.WorkingPositionDescription] = new List<ColumnUsageDataModel>();
                }

                lookUpFields[item.WorkingPositionDescription].Add(item);
            }

            var lastTableRow = columnTableRow;

            // ReSharper disable once AssignNullToNotNullAttribute
            foreach (String key in lookUpFields.Keys)
            {
                WriteWorkingPositionsTableRow(table, lastTableRow, lookUpFields[key], false, 3);

                // Every group but the last is followed by a new row with two empty cells, under
                // the name and calculated value columns, which the next group then writes into.
                if (key != lookUpFields.Keys.Last())
                {
                    lastTableRow = CreateEmptyTableRow();

                    AddEmptyTableCellToRow(lastTableRow);
                    AddEmptyTableCellToRow(lastTableRow);

                    table.Append(lastTableRow);
                }
            }
        }
    }
}
