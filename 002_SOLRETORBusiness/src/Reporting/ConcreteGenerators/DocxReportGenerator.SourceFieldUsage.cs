/*
 * Writes the source-field usage and post-process rule sections of a Word report into an Open XML
 * body. Each section is a styled heading followed by either a fallback message or a table. The
 * usage tables share one path: a Write…Table method selects and sorts the model's ColumnUsageData
 * entries, WriteSourceFieldUsageGeneric groups them by column name, and a Fill… callback appends
 * the rows for one name. Each callback opens with a row whose first cell holds the name and
 * restarts a vertical merge, then starts a new row for each further distinct sub-value, such as a
 * working position, calculated value or lookup rule. Elements are appended to the body or table as
 * soon as they are created, so call order is document order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;
using Body = DocumentFormat.OpenXml.Wordprocessing.Body;

namespace SOLRETOR.Business.Reporting.ConcreteGenerators
{
    public partial class DocxReportGenerator : BaseReportGenerator
    {
        /// <summary>
        /// Adds a blank spacer paragraph and a SpecialHeader3 heading. It then writes either a
        /// fixed message when the model has no post-process rules, or a three-column table with one
        /// row per rule, in list order.
        /// </summary>
        private void WriteGlobalCustomBucketsPostProcessRules(Body body, StateLayerReportingDataModel model)
        {
            body.Append(new Paragraph());
            body.Append(new Paragraph(new Run(new Text("Post-process Rules")))
            {
                ParagraphProperties = new ParagraphProperties
                {
                    ParagraphStyleId = new ParagraphStyleId() { Val = "SpecialHeader3" }
                }
            });

            if (model.PostProcessRules.Count == 0)
            {
                body.Append(new Paragraph(new Run(new Text("No  customBucket postProcess Rules to list."))));
                return;
            }

            Table postProcessRulesTable = CreateTableWithColumns(new List<string> { "Node path", "Rule Type", "Condition node name" });

            foreach (ReportingPostProcessDataModel rule in model.PostProcessRules)
            {
                postProcessRulesTable.Append(CreateTableRowWithContent(TABLE_COMMON_FONT_SIZE, new List<string> { rule.ParentNode, rule.PostProcessRuleType, rule.ConditionNode }));
            }

            body.Append(postProcessRulesTable);
        }

        private void WriteGlobalPositionFilterTable(Body body, ReportingFilterExpressionDataModel globalFilterModel)
        {
            WritePositionFilterTable(body, globalFilterModel, true);
        }

        /// <summary>
        /// Lists each source field once, even when ColumnUsageData holds several entries with the
        /// same name.
        /// </summary>
        private void WriteSourceFieldUsageCounters(Body body, StateLayerReportingDataModel model)
        {
            body.Append(new Paragraph(new Run(new Text("Source Field Counts")))
            {
                ParagraphProperties = new ParagraphProperties
                {
                    ParagraphStyleId = new ParagraphStyleId() { Val = "Heading2" }
                }
            });

            if (model.ColumnUsageData.Count == 0)
            {
                body.Append(new Paragraph(new Run(new Text("No items to list."))));
                return;
            }

            // The spacer paragraph is added only when a table follows; the empty case ends right
            // after the heading.
            body.Append(new Paragraph());
            Table table = CreateTableWithColumns(new List<string>{ "Source Field Name", "Maps", "Filters" });
            foreach (string columnName in model.ColumnUsageData.Select(o => o.ColumnName).Distinct())
            {
                // Only the first entry with this name supplies the counts. For example, entries
                // "A" with TreeItemCount 3 and then 5 produce one row showing 3.
                ColumnUsageDataModel columnDataModel = model.ColumnUsageData.Where(o => o.ColumnName == columnName).First();
                table.Append(CreateTableRowWithContent(TABLE_COMMON_FONT_SIZE, new List<string> { columnName, columnDataModel.TreeItemCount.ToString(), columnDataModel.FilterExpressionCount.ToString() }));
            }

            body.Append(table);
        }

        private void WriteSourceFieldUsageCommonTable(Body body, StateLayerReportingDataModel model)
        {
            // Uses every usage entry, sorted by column name, so the common table covers all
            // fields.
            IOrderedEnumerable<ColumnUsageDataModel> columnsForProcessing = model.ColumnUsageData.Select(column => column).OrderBy(r => r.ColumnName);
            WriteSourceFieldUsageGeneric(body, columnsForProcessing, 
                                         "Source field usage", 
                                         new List<string> { "Source Field Name", "Mapping Rule", "Mapping tree items", "Filter expressions" },
                                         FillSourceFieldsUsageCommon);
        }

        private void WriteSourceFieldUsageInCalculatedFieldsTable(Body body, StateLayerReportingDataModel model)
        {
            // Only entries whose CalculatedFieldDescription is neither null nor empty reach the
            // calculated-field table.
            IOrderedEnumerable<ColumnUsageDataModel> columnsForProcessing = model.ColumnUsageData.Where(column => !String.IsNullOrEmpty(column.CalculatedFieldDescription))
                                                                                                 .OrderBy(r => r.ColumnName);
            WriteSourceFieldUsageGeneric(body, columnsForProcessing, 
                                         "Calculated field usage", 
                                         new List<string> { "Source Field Name", "Calculated Field Value", "Mapping Rule", "Mapping tree items" },
                                         FillSourceFieldsUsageInCalculatedFields);
        }

        private void WriteSourceFieldUsageInLookUpFieldsTable(Body body, StateLayerReportingDataModel model)
        {
            // Only entries with a lookup rule reach this table. The fill method reads
            // LookUpRuleDescription.ColumnNameToAdd, so it relies on this null filter.
            IOrderedEnumerable<ColumnUsageDataModel> columnsForProcessing = model.ColumnUsageData.Where(column => column.LookUpRuleDescription != null)
                                                                                                 .OrderBy(r => r.ColumnName);
            WriteSourceFieldUsageGeneric(body, columnsForProcessing, 
                                         "LookUp rules usage", 
                                         new List<string> { "Source Field Name", "LookUp Additional Name", "LookUp data Source", "LookUp Key", "LookUp Value", "Mapping Rule", "Mapping tree items" }, 
                                         FillSourceFieldsUsageInLookUpRules);
        }

        /// <summary>
        /// Writes the shared heading and spacer, then builds one table. For each distinct column
        /// name, in ordinal sort order, it passes that name's entries to tableFillingMethod, which
        /// appends the rows. The input is enumerated again for the count and for each name, so a
        /// deferred query is re-run each time.
        /// </summary>
        private void WriteSourceFieldUsageGeneric(Body body, IEnumerable<ColumnUsageDataModel> columnsForProcessing, string tableTitle, IEnumerable<string> tableColumnNames, Action<List<ColumnUsageDataModel>, Table> tableFillingMethod)
        {
            body.Append(new Paragraph(new Run(new Text(tableTitle)))
            {
                ParagraphProperties = new ParagraphProperties
                {
                    ParagraphStyleId = new ParagraphStyleId() { Val = "Heading2" }
                }
            });

            body.Append(new Paragraph());

            // With no entries, no table is created and only the message follows the heading.
            if (columnsForProcessing.Count() == 0)
            {
                body.Append(new Paragraph(new Run(new Text("No items to list."))));
                return;
            }

            IOrderedEnumerable<string> columnNames = columnsForProcessing.Select(c => c.ColumnName).Distinct().OrderBy(r => r);
            Table table = CreateTableWithColumns(tableColumnNames);
            foreach (string column in columnNames)
            {
                // Each group holds at least one entry and a single column name, which
                // CreateColumnNameTableRow requires.
                List<ColumnUsageDataModel> columnModelsForColumn = columnsForProcessing.Where(r => r.ColumnName == column).ToList();
                tableFillingMethod(columnModelsForColumn, table);
            }
            body.Append(table);
        }

        /// <summary>
        /// Fills one field's rows in the lookup-rules table, with one block per distinct lookup
        /// rule.
        /// </summary>
        private void FillSourceFieldsUsageInLookUpRules(List<ColumnUsageDataModel> columnModelsForColumn, Table table)
        {
            TableRow firstTableRow = CreateColumnNameTableRow(columnModelsForColumn, table);
            if (firstTableRow == null)
            {
                return;
            }

            LookUpRuleDescriptionComparer comparer = new LookUpRuleDescriptionComparer();
            // Distinctness here comes from LookUpRuleDescriptionComparer. The rows for each rule
            // are then matched on ColumnNameToAdd alone.
            IEnumerable<LookUpRuleDescription> lookUpRules = columnModelsForColumn.Select(r => r.LookUpRuleDescription)
                                                                                  .Distinct(comparer);

            TableRow currentTableRow = firstTableRow;
            foreach (LookUpRuleDescription field in lookUpRules)
            {
                // This is a reference comparison against the first distinct rule. Only that rule
                // reuses the name row; every later rule starts a new row with an empty leading
                // cell under the merged name.
                if (field != lookUpRules.First())
                {
                    currentTableRow = CreateEmptyTableRow();
                    AddEmptyTableCellToRow(currentTableRow);
                    table.Append(currentTableRow);
                }

                List<ColumnUsageDataModel> rowsForLookUpRules = columnModelsForColumn.Where(row => row.LookUpRuleDescription.ColumnNameToAdd == field.ColumnNameToAdd)
                                                                                     .ToList();
                WriteLookUpRuleTableRow(table, currentTableRow, rowsForLookUpRules);
            }
        }

        private void FillSourceFieldsUsageInCalculatedFields(List<ColumnUsageDataModel> columnModelsForColumn, Table table)
        {
            TableRow firstTableRow = CreateColumnNameTableRow(columnModelsForColumn, table);
            if (firstTableRow == null)
            {
                return;
            }

            // The anonymous type gives value equality on both members, so entries with the same
            // description but different values become separate blocks.
            var calculatedValues = columnModelsForColumn.Select(r => new { Description = r.CalculatedFieldDescription, Value = r.CalculatedFieldValue }).Distinct();

            TableRow currentTableRow = firstTableRow;
            foreach (var field in calculatedValues)
            {
                // Description/value pairs are distinct, so only the first iteration equals First(). That
                // pair is written into the row that already holds the field name.
                if (!field.Equals(calculatedValues.First()))
                {
                    currentTableRow = CreateEmptyTableRow();
                    AddEmptyTableCellToRow(currentTableRow);
                    table.Append(currentTableRow);
                }

                // The static Equals also matches two null values, so entries without a calculated
                // value are still grouped.
                List<ColumnUsageDataModel> rowsForCalcFields = columnModelsForColumn.Where(row => row.CalculatedFieldDescription == field.Description && Equals(row.CalculatedFieldValue, field.Value)).ToList();
                WriteCalculatedFieldsTableRow(table, currentTableRow, rowsForCalcFields);
            }
        }

        private void FillSourceFieldsUsageCommon(List<ColumnUsageDataModel> columnModelsForColumn, Table table)
        {
            TableRow firstTableRow = CreateColumnNameTableRow(columnModelsForColumn, table);
            if (firstTableRow == null)
            {
                return;
            }

            // Each distinct working position gets its own block. Strings compare by value, so only
            // the first position shares the name row.
            IEnumerable<string> workingPositions = columnModelsForColumn.Select(r => r.WorkingPositionDescription).Distinct();

            TableRow currentTableRow = firstTableRow;
            foreach (string postion in workingPositions)
            {
                if (postion != workingPositions.First())
                {
                    currentTableRow = CreateEmptyTableRow();
                    AddEmptyTableCellToRow(currentTableRow);
                    table.Append(currentTableRow);
                }

                List<ColumnUsageDataModel> rowsForWorkingPos = columnModelsForColumn.Where(row => row.WorkingPositionDescription == postion).ToList();
                // This table has a Filter expressions column; later rows skip the name and position cells.
                WriteWorkingPositionsTableRow(table, currentTableRow, rowsForWorkingPos, addFilterExpression: true, emptyCellNumber: 2);
            }
        }

        /// <summary>
        /// Appends a new row whose first cell holds the group's column name and returns it. It
        /// returns null, without appending anything, when the list holds more than one distinct
        /// name. An empty list makes First throw after the row has already been added to the table.
        /// </summary>
        private TableRow CreateColumnNameTableRow(List<ColumnUsageDataModel> columnModelsForColumn, Table table)
        {
            IEnumerable<string> columns = columnModelsForColumn.Select(r => r.ColumnName).Distinct();
            if (columns.Count() > 1)
            {
                return null;
            }

            TableRow columnTableRow = CreateEmptyTableRow();
            table.Append(columnTableRow);

            TableCell firstTableCell = CreateCellWithContent(TABLE_COMMON_FONT_SIZE, columns.First());
            // Restart begins a vertical merge region in the first column, which the rows added
            // below for the same field continue.
            firstTableCell.TableCellProperties.Append(new VerticalMerge() { Val = MergedCellValues.Restart });
            columnTableRow.Append(firstTableCell);

            return columnTableRow;
        }

        /// <summary>
        /// Writes one calculated description/value pair into the given row, then that pair's
        /// working-position groups. If the rows hold more than one distinct pair, it returns
        /// without adding any cell.
        /// </summary>
        private void WriteCalculatedFieldsTableRow(Table table, TableRow columnTableRow, List<ColumnUsageDataModel> rowsForCalcFields)
        {
            var calculatedValues = rowsForCalcFields.Select(r => new { Description = r.CalculatedFieldDescription, Value = r.CalculatedFieldValue }).Distinct();
            if (calculatedValues.Count() > 1)
            {
                return;
            }

            var fields = calculatedValues.First();
            // For example, Description "Sum" and Value 5 give the cell text "(Sum) 5".
            string typeAndValue = string.Format("({0}) {1}", fields.Description, fields.Value);
            TableCell calcFieldCell = CreateCellWithContent(TABLE_COMMON_FONT_SIZE, typeAndValue);
            calcFieldCell.TableCellProperties.Append(new VerticalMerge() { Val = MergedCellValues.Restart });
            columnTableRow.Append(calcFieldCell);

            // Groups the rows by WorkingPositionDescription. A null position throws
            // ArgumentNullException when it is used as a dictionary key.
            var posAndRows = new Dictionary<string, List<ColumnUsageDataModel>>();
            foreach (ColumnUsageDataModel row in rowsForCalcFields)
            {
                if (!posAndRows.Keys.Contains(row.WorkingPositionDescription)) { posAndRows[row.WorkingPositionDescription] = new List<ColumnUsageDataModel>(); }
                posAndRows[row.WorkingPositionDescription].Add(row);
            }

            TableRow currentTableRow = columnTableRow;
            foreach (string posType in posAndRows.Keys)
            {
                // The first group goes into the row that already holds the name and value cells.
                // This table has no Filter expressions column, so that column is switched off
                // here.
                WriteWorkingPositionsTableRow(table, currentTableRow, posAndRows[posType], addFilterExpression: false, emptyCellNumber: 3);

                // A new row with two empty cells, under the name and calculated-value columns, is
                // added after every group except the last. The next group therefore has a row to
                // write into, and no trailing blank row is left.
                if (posType != posAndRows.Keys.Last())
                {
                    currentTableRow = CreateEmptyTableRow();
                    AddEmptyTableCellToRow(currentTableRow);
                    AddEmptyTableCellToRow(currentTableRow);
                    table.Append(currentTableRow);
                }
            }
        }
    }
}
