/*
 * Builds parts of a Word report body with the Open XML SDK: a look-up rule section split into one
 * group per working position, each listing its mapping tree items; a raw debug table of all column
 * usage entries; and a filter table that flattens a filter expression tree into rows with a depth.
 * Grouped cells use vertical merging: the first row of a group gets a restart cell, and each later
 * row in that group gets empty continuation cells in the columns above, so the merged text shows
 * once. The row passed in as columnTableRow is filled in place, and only the extra rows created
 * here are appended to the table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;

namespace SOLRETOR.Business.Reporting.ConcreteGenerators
{
    public partial class DocxReportGenerator : BaseReportGenerator
    {
        /// <summary>
        /// Writes nothing when the rows disagree on any of the four look-up fields, and an empty
        /// list throws InvalidOperationException at First(). The four look-up cells restart a
        /// vertical merge that the empty cells of later rows continue.
        /// </summary>
        private void WriteLookUpRuleTableRow(Table table, TableRow columnTableRow, List<ColumnUsageDataModel> rowsForLookUpRules)
        {
            // Anonymous types compare by field values, so Distinct collapses rows whose four
            // look-up fields are equal.
            var distinctLookUpRulesPart = rowsForLookUpRules.Select(s => new
            {
                s.LookUpRuleDescription.ColumnNameToAdd,
                s.LookUpRuleDescription.Source,
                s.LookUpRuleDescription.LookUpKey,
                s.LookUpRuleDescription.LookUpValue

            }).Distinct();
            if (distinctLookUpRulesPart.Count() > 1) return;
            var tableCellWithName = CreateCellWithContent(
                TABLE_COMMON_FONT_SIZE,
                distinctLookUpRulesPart.First().ColumnNameToAdd);
            tableCellWithName.TableCellProperties.Append(new VerticalMerge() { Val = MergedCellValues.Restart });
            columnTableRow.Append(tableCellWithName);
            var tableCellWithSource = CreateCellWithContent(
                TABLE_COMMON_FONT_SIZE,
                distinctLookUpRulesPart.First().Source);
            tableCellWithSource.TableCellProperties.Append(new VerticalMerge() { Val = MergedCellValues.Restart });
            columnTableRow.Append(tableCellWithSource);
            var tableCellWithKey = CreateCellWithContent(
                TABLE_COMMON_FONT_SIZE,
                distinctLookUpRulesPart.First().LookUpKey);
            tableCellWithKey.TableCellProperties.Append(new VerticalMerge() { Val = MergedCellValues.Restart });
            columnTableRow.Append(tableCellWithKey);
            var tableCellWithValue = CreateCellWithContent(
                TABLE_COMMON_FONT_SIZE,
                distinctLookUpRulesPart.First().LookUpValue);
            tableCellWithValue.TableCellProperties.Append(new VerticalMerge() { Val = MergedCellValues.Restart });
            columnTableRow.Append(tableCellWithValue);
            // Groups the rows by working position. A null description throws, because Dictionary
            // rejects null keys.
            var distinctByWorkingPosition = new Dictionary<string, List<ColumnUsageDataModel>>();
            foreach(var item in rowsForLookUpRules)
            {
                if(!distinctByWorkingPosition.Keys.Contains(item.WorkingPositionDescription))
                {
                    distinctByWorkingPosition[item.WorkingPositionDescription] = new List<ColumnUsageDataModel>();
                }
                distinctByWorkingPosition[item.WorkingPositionDescription].Add(item);
            }
            var currentRow = columnTableRow;
            foreach (var distinctRule in distinctByWorkingPosition.Keys)
            {
                // Each position group fills the current row from the position column on. It is
                // given six empty cells for its later rows, covering the five leading columns plus
                // the position column.
                WriteWorkingPositionsTableRow(table, currentRow, 
                    distinctByWorkingPosition[distinctRule], false ,6);
                
                // Keys are distinct, so only the last group skips this. For example, three
                // positions give two extra rows, each starting with five empty continuation cells
                // so that the next position cell lands in the sixth column.
                if (distinctRule != distinctByWorkingPosition.Keys.Last())
                {
                    currentRow = CreateEmptyTableRow(); ;
                    AddEmptyTableCellToRow(currentRow);
                    AddEmptyTableCellToRow(currentRow);
                    AddEmptyTableCellToRow(currentRow);
                    AddEmptyTableCellToRow(currentRow);
                    AddEmptyTableCellToRow(currentRow);
                    table.Append(currentRow);
                }                
            }
        }

        /// <summary>
        /// Uses the same single-value rule as above: rows with more than one position write
        /// nothing, and an empty list throws at First().
        /// </summary>
        private void WriteWorkingPositionsTableRow(Table table, TableRow columnTableRow, 
            List<ColumnUsageDataModel> rowsForPosition, bool addFilterExpression, int emptyCellNumber)
        {
            var distinctPositions = rowsForPosition.Select(s => s.WorkingPositionDescription).Distinct();
            if (distinctPositions.Count() > 1) return;
            var tableCellWithName = CreateCellWithContent(
                TABLE_COMMON_FONT_SIZE,
                distinctPositions.First());
            tableCellWithName.TableCellProperties.Append(new VerticalMerge() { Val = MergedCellValues.Restart });
            columnTableRow.Append(tableCellWithName);
            var currentRow = columnTableRow;
            foreach (var item in rowsForPosition)
            {
                // This is a reference comparison. The first entry goes on the row passed in, and
                // each later entry goes on a new row whose first emptyCellNumber cells continue
                // the merges above.
                if (item != rowsForPosition.First())
                {
                    currentRow = CreateEmptyTableRow();
                    for (var i = 0; i < emptyCellNumber; i++) AddEmptyTableCellToRow(currentRow);
                    table.Append(currentRow);
                }
                currentRow.Append(CreateCellWithContent(
                    TABLE_COMMON_FONT_SIZE,
                    item.MappingTreeItem));
                // When set, adds a filter expression cell after the mapping tree item, so each row
                // ends one column further right.
                if (addFilterExpression)
                {
                    currentRow.Append(CreateCellWithContent(
                     TABLE_COMMON_FONT_SIZE,
                     item.FilterExpression));
                }
            }
        }

        private void AddEmptyTableCellToRow(TableRow tableRowToProcess)
        {
            var emptyTableCell = CreateCellWithContent(TABLE_COMMON_FONT_SIZE, string.Empty);
            // A VerticalMerge with no Val continues the merge started above, so the cell joins the
            // restarted cell rather than showing as an empty box.
            emptyTableCell.TableCellProperties.Append(new VerticalMerge());
            tableRowToProcess.Append(emptyTableCell);
        }



        /// <summary>
        /// Lists every usage entry unmerged, one row each, with the same five fields. An empty
        /// collection yields a "No items to list." paragraph instead of an empty table.
        /// </summary>
        private void WriteUsageAsRawTable(Body body, StateLayerReportingDataModel model)
        {         
            body.Append(new Paragraph(new ParagraphProperties(new ParagraphStyleId() { Val = "Heading2" }), new Run(new Text("field usage(DEBUG)"))));
            body.Append(new Paragraph());
            if (model.ColumnUsageData.Count() != 0)
            {
                var tableUsage = CreateTableWithColumns(new List<string>()
                {
                    "Source Field Name",
                    "Calculated Field",
                    "Mapping Rule",
                    "Mapping tree items",
                    "Filter expressions"
                });
                foreach (var row in model.ColumnUsageData)
                {
                    tableUsage.Append(
                        CreateTableRowWithContent(
                            TABLE_COMMON_FONT_SIZE,
                            new List<string>()
                            {
                                row.ColumnName,
                                row.CalculatedFieldDescription,
                                row.WorkingPositionDescription,
                                row.MappingTreeItem,
                                row.FilterExpression
                            }));
                }
                body.Append(tableUsage);
            }
            else
            {
                body.Append(new Paragraph(new Run(new Text("No items to list."))));
            }
        }

        /// <summary>
        /// Pre-order walk that appends each node with its depth. A root with no name and no parent
        /// is skipped, and its children stay at the root's depth. An unnamed root at 0 puts its
        /// children at 0 and its grandchildren at 1, while a named root sits at 0 with its children
        /// at 1.
        /// </summary>
        private void GetExpressionDataModelsWithDepthLevelsRecursive(
            ReportingFilterExpressionDataModel parentModel, int depthLevel, 
            List<KeyValuePair<ReportingFilterExpressionDataModel, int>> retList)
        {
            if(parentModel == null)
            {
                return;
            }
            if (!String.IsNullOrEmpty(parentModel.Name) || parentModel.Parent != null)
            {
                retList.Add(new KeyValuePair<ReportingFilterExpressionDataModel, int>(parentModel, depthLevel));
                // depthLevel is a value parameter, so this increment applies only to this node's
                // children, not to its siblings.
                depthLevel++;
            }
            // Null children are skipped by the null check at the top, but a null Children
            // collection would throw here.
            foreach (var child in parentModel.Children)
            {
                GetExpressionDataModelsWithDepthLevelsRecursive(child, depthLevel, retList);
            }
        }

        /// <summary>
        /// Writes a heading, then a table whose left columns hold the tree levels and whose last
        /// four hold the criteria. A global filter is followed by a page break.
        /// </summary>
        private void WritePositionFilterTable(Body body, ReportingFilterExpressionDataModel parentModel, bool forGlobalFilter)
        {
            if(parentModel == null)
            {
                return;
            }
            if (forGlobalFilter)
            {
                body.Append(new Paragraph(new ParagraphProperties(new ParagraphStyleId() { Val = "SpecialHeading1" }), new Run(new Text("Global Filter"))));
            }
            else
            {
                body.Append(new Paragraph(new ParagraphProperties(new ParagraphStyleId() { Val = "SpecialHeader3" }), new Run(new Text("Position Filter"))));
            }

            Table tableTag = new Table(
                new TableProperties(
                    new TableStyle() { Val = "LightList-Accent2" },
                    new TableWidth { Width = "0", Type = TableWidthUnitValues.Auto },
                    new TableLook()
                    {
                        Val = "0080",
                        FirstRow = false,
                        LastRow = false,
                        FirstColumn = true,
                        LastColumn = false,
                        NoHorizontalBand = false,
                        NoVerticalBand = false
                    }));
            var listOfTaggingRules = new List<KeyValuePair<ReportingFilterExpressionDataModel, int>>();
            GetExpressionDataModelsWithDepthLevelsRecursive(parentModel, 0, listOfTaggingRules);
            // The heading is already in the body, so a tree with no recorded nodes leaves just the
            // heading, with no table and no page break.
            if (listOfTaggingRules.Count == 0)
            {
                return;
            }
            // Both branches yield the greatest depth. For example, depths 0, 1 and 2 give a max of
            // 2, four tree columns and an eight-column grid.
            var maxTreeDepthLevel = listOfTaggingRules.Max(m => m.Value) == 0 ? 0 : listOfTaggingRules.Max(m => m.Value);
            var treePartsCollNumber = 2 + maxTreeDepthLevel;       

            var gridColNum = 4 + treePartsCollNumber;
            var tableGrid = new TableGrid();
            for (var i = 0; i < gridColNum; i++)
                tableGrid.Append(new GridColumn());
            tableTag.Append(tableGrid);

            var tableRow = CreateEmptyTableRow();
            var treeHeader = CreateCellWithContent(
                TABLE_HEADER_FONT_SIZE,
                "Filters");
            // Spans all tree columns so the header lines up with the per-depth columns used by the
            // rows below.
            treeHeader.TableCellProperties.Append(new GridSpan() { Val = treePartsCollNumber });
            var tagHeader = CreateCellWithContent(
                TABLE_HEADER_FONT_SIZE,
                "Filter Criteria");
            tagHeader.TableCellProperties.Append(new GridSpan() { Val = 4 });
            tableRow.Append(treeHeader);
            tableRow.Append(tagHeader);
            tableTag.Append(tableRow);

            foreach (var taggingRule in listOfTaggingRules)
            {
                // Each node is written with the tree column count and its own depth, in the
                // pre-order produced above, so children follow their parent.
                WriteFilterExpression(tableTag, taggingRule.Key, treePartsCollNumber, taggingRule.Value);
            }
            body.Append(tableTag);
            if (forGlobalFilter)
            {
                InsertPageBreak(body);
            }
        }
    }
}
