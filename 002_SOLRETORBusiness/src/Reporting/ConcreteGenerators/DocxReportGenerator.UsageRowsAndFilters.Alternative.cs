/*
 * Writes parts of a Word report body with Open XML: nested usage tables whose lookup rule and
 * working position cells are merged down across the rows below them, a flat debug table of column
 * usage, and a filter table built from a filter expression tree. WriteLookUpRuleTableRow fills
 * four cells of a row it is given, groups its rows by working position, and hands each group to
 * WriteWorkingPositionsTableRow. That method adds mapping tree item rows, padding every new row
 * with empty merge-continue cells from AddEmptyTableCellToRow so the earlier restart cells span
 * it. WritePositionFilterTable flattens the tree with depth levels, sizes the grid from the
 * deepest level, and passes each node to WriteFilterExpression.
 */
using CoreUtilities;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using System;
using System.Collections.Generic;
using System.Linq;
using Paragraph = DocumentFormat.OpenXml.Wordprocessing.Paragraph;
using Run = DocumentFormat.OpenXml.Wordprocessing.Run;
using Text = DocumentFormat.OpenXml.Wordprocessing.Text;

namespace SOLRETOR.Business.Reporting.ConcreteGenerators
{
    public partial class DocxReportGenerator : BaseReportGenerator
    {
        #region Private Members

        /// <summary>
        /// Writes into a row the caller has already started and may append more rows to the table
        /// after it. It expects at least one input row, because the code reads First() on the
        /// deduped set. When all rows share the same lookup rule, that rule goes into four
        /// merge-restart cells, followed by one block of rows per working position.
        /// </summary>
        private void WriteLookUpRuleTableRow(Table table, TableRow columnTableRow, List<ColumnUsageDataModel> rowsForLookUpRules)
        {
            //Each mapping tree item should have a look up rule, but not every data element with
            //a mapping tree item may have a look up rule itself (ex: initial date). So there will
            //be some n-1 duplicate rows. This resolves to 1.
            var distinctLookupRuleData = (from r in rowsForLookUpRules
                                            select new
                                            {
                                              // Anonymous types compare by the values of all their
                                              // properties, so Distinct here treats two rows with
                                              // equal name, source, key and value as one entry.
                                              // For example, three input rows that differ only in
                                              // working position collapse to a single entry.
                                              r.ColumnNameToAdd,
                                              r.Source,
                                              r.LookUpKey,
                                              r.LookUpValue
                                            }
                                          ).Distinct();

            //Skip writing data if there is more than one data row to differentiate
            if (distinctLookupRuleData.Count() > 1)
            {
                // Returning here leaves the row exactly as the caller passed it, with no lookup,
                // working position or mapping cells added.
                return;
            }

            var columnNameToAddCell = CreateCellWithContent(TABLE_COMMON_FONT_SIZE, distinctLookupRuleData.First().ColumnNameToAdd);
            // Restart opens a vertical merge in this column. Empty cells carrying a bare
            // VerticalMerge in later rows continue it, so the value appears once beside all of its
            // working positions.
            columnNameToAddCell.TableCellProperties.Append(new OpenXmlElement[] { new VerticalMerge() { Val = MergedCellValues.Restart } });
            columnTableRow.Append(columnNameToAddCell);

            var sourceCell = CreateCellWithContent(TABLE_COMMON_FONT_SIZE, distinctLookupRuleData.First().Source);
            sourceCell.TableCellProperties.Append(new OpenXmlElement[] { new VerticalMerge() { Val = MergedCellValues.Restart } });
            columnTableRow.Append(sourceCell);

            var lookupKeyCell = CreateCellWithContent(TABLE_COMMON_FONT_SIZE, distinctLookupRuleData.First().LookUpKey);
            lookupKeyCell.TableCellProperties.Append(new OpenXmlElement[] { new VerticalMerge() { Val = MergedCellValues.Restart } });
            columnTableRow.Append(lookupKeyCell);

            var lookupValueCell = CreateCellWithContent(TABLE_COMMON_FONT_SIZE, distinctLookupRuleData.First().LookUpValue);
            lookupValueCell.TableCellProperties.Append(new OpenXmlElement[] { new VerticalMerge() { Val = MergedCellValues.Restart } });
            columnTableRow.Append(lookupValueCell);

            //We know the Source, column name, etc are all the same. So we dedupe at the mapping tree item level
            var groupedDataByMappingTreeItem = new Dictionary<string, List<ColumnUsageDataModel>>();
            // Groups the original rows, not the deduped ones, so that every mapping tree item
            // under a working position is still written.
            foreach (var rowForPosition in rowsForLookUpRules)
            {
                if (!groupedDataByMappingTreeItem.Keys.Contains(rowForPosition.WorkingPositionDescription))
                {
                    groupedDataByMappingTreeItem[rowForPosition.WorkingPositionDescription] =
                        new List<ColumnUsageDataModel>();
                }

                groupedDataByMappingTreeItem[rowForPosition.WorkingPositionDescription].Add(rowForPosition);
            }

            var currentTableRow = columnTableRow;
            foreach (var p in groupedDataByMappingTreeItem.Keys)
            {
                // False leaves out the filter expression column. Six is the number of empty cells
                // placed before the mapping tree item in continuation rows inside a group: the
                // five padding cells below plus the working position column. This keeps the
                // mapping tree item in the same column on every row.
                WriteWorkingPositionsTableRow(table,
                    currentTableRow,
                    groupedDataByMappingTreeItem[p],
                    false,
                    6);
                //Next row needs to have cells that are written for
                //each, where the rest of the cells are skipped.
                if (p != groupedDataByMappingTreeItem.Keys.Last())
                {
                    // Each group after the first starts on a new row with five continue cells
                    // under the columns to the left of the working position.
                    // WriteWorkingPositionsTableRow then appends the working position cell to this
                    // row.
                    currentTableRow = CreateEmptyTableRow();
                    AddEmptyTableCellToRow(currentTableRow);
                    AddEmptyTableCellToRow(currentTableRow);
                    AddEmptyTableCellToRow(currentTableRow);
                    AddEmptyTableCellToRow(currentTableRow);
                    AddEmptyTableCellToRow(currentTableRow);
                    table.Append(currentTableRow);
                }
            }
        }

        /// <summary>
        /// Appends a merge-restart working position cell to the given row, then one mapping tree
        /// item cell per input row. The optional filter expression cell follows each mapping tree
        /// item. Nothing is written when the rows carry more than one working position description,
        /// and an empty list makes First() throw.
        /// </summary>
        private void WriteWorkingPositionsTableRow(Table table,
                                    TableRow columnTableRow,
                                    List<ColumnUsageDataModel> rowsForPosition,
                                    bool addFilterExpression,
                                    int emptyCellNumber)
        {
            //We know the Source, column name, etc are all the same. So we dedupe at the mapping tree item level
            var distinctMappingTreeItems = (from r in rowsForPosition
                                            select r.WorkingPositionDescription).Distinct();

            //Skip writing data if there is more than one data row to differentiate
            if (distinctMappingTreeItems.Count() > 1)
            {
                return;
            }

            var workingPositionCell = CreateCellWithContent(TABLE_COMMON_FONT_SIZE, distinctMappingTreeItems.First());
            workingPositionCell.TableCellProperties.Append(new OpenXmlElement[] { new VerticalMerge() { Val = MergedCellValues.Restart } });
            columnTableRow.Append(workingPositionCell);

            var currentTableRow = columnTableRow;
            foreach (var row in rowsForPosition)
            {
                // The first element reuses the row passed in, which already holds the working
                // position cell. Each later element gets its own new row, appended to the table in
                // order.
                if (row != rowsForPosition.First())
                {
                    currentTableRow = CreateEmptyTableRow();
                    // These continue cells extend the merges of every column to the left,
                    // including the working position cell written above.
                    for (var i = 0; i < emptyCellNumber; i++)
                    {
                        AddEmptyTableCellToRow(currentTableRow);
                    }
                    table.Append(currentTableRow);
                }
                currentTableRow.Append(new OpenXmlElement[] { CreateCellWithContent(TABLE_COMMON_FONT_SIZE, row.MappingTreeItem) });
                if (addFilterExpression)
                {
                    currentTableRow.Append(new OpenXmlElement[] { CreateCellWithContent(TABLE_COMMON_FONT_SIZE, row.FilterExpression) });
                }
            }
        }

        /// <summary>
        /// A VerticalMerge with no Val means continue in WordprocessingML. The cell therefore joins
        /// the merged cell above it rather than showing as a separate blank cell.
        /// </summary>
        private void AddEmptyTableCellToRow(TableRow tableRowToProcess)
        {
            TableCell emptyTableCell = CreateCellWithContent(TABLE_COMMON_FONT_SIZE, string.Empty);
            emptyTableCell.TableCellProperties.Append(new VerticalMerge());
            tableRowToProcess.Append(new OpenXmlElement[] { emptyTableCell });
        }

        /// <summary>
        /// Debug dump of the usage data. It writes one table row per ColumnUsageData entry as it
        /// stands, without the deduping or merging done by the row writers above.
        /// </summary>
        private void WriteUsageAsRawTable(Body body, StateLayerReportingDataModel model)
        {
            body.Append(new OpenXmlElement[]
            {
                new Paragraph(new OpenXmlElement[]{
                        new ParagraphProperties(new OpenXmlElement[]{ new ParagraphStyleId() { Val = "Heading2" } }),
                        new Run(new OpenXmlElement[] { new Text() { Text = "field usage(DEBUG)" } })
                    })

            });

            body.Append(new OpenXmlElement[] { new Paragraph() });

            // With no entries, a placeholder sentence is written instead of a header-only table.
            if (model.ColumnUsageData.Count() != 0)
            {
                // The order of these five headers must match the order of the five values in each
                // row below.
                var columnUsageTable = CreateTableWithColumns(new List<string>(){
                                                    "Source Field Name",
                                                    "Calculated Field",
                                                    "Mapping Rule",
                                                    "Mapping tree items",
                                                    "Filter expressions"
                                                 });

                foreach (var rowData in model.ColumnUsageData)
                {
                    columnUsageTable.Append(new OpenXmlElement[]{
                            CreateTableRowWithContent(TABLE_COMMON_FONT_SIZE,
                                                     new List<string>()
                                                     {
                                                        rowData.ColumnName,
                                                        rowData.CalculatedFieldDescription,
                                                        rowData.WorkingPositionDescription,
                                                        rowData.MappingTreeItem,
                                                        rowData.FilterExpression
                                                     })
                        });
                }

                body.Append(new OpenXmlElement[] { columnUsageTable });
            }
            else
            {
                body.Append(new OpenXmlElement[]{
                        new Paragraph(new OpenXmlElement[]{
                            new Run(new OpenXmlElement[] { new Text() { Text = "No items to list." } })
                        })
                });
            }
        }

        /// <summary>
        /// Preorder walk that adds each node with its depth to retList, parents before their
        /// children. A root with an empty name and no parent is left out and does not raise the
        /// depth. For example, an unnamed root with child A and grandchild B gives A at 0 and B at
        /// 1, while a named root gives root 0, A 1, B 2.
        /// </summary>
        private void GetExpressionDataModelsWithDepthLevelsRecursive(ReportingFilterExpressionDataModel parentModel, int depthLevel, List<KeyValuePair<ReportingFilterExpressionDataModel, int>> retList)
        {
            if (parentModel == null)
            {
                return;
            }

            //Top most model doesn't have anything associated with it
            if ((!string.IsNullOrEmpty(parentModel.Name)) || (parentModel.Parent != null))
            {
                retList.Add(new KeyValuePair<ReportingFilterExpressionDataModel, int>(parentModel, depthLevel));
                // depthLevel is a value parameter, so this increment reaches only this node's
                // children. Siblings all receive the same level.
                depthLevel++;
            }

            foreach (var model in parentModel.Children)
            {
                GetExpressionDataModelsWithDepthLevelsRecursive(model, depthLevel, retList);
            }
        }

        /// <summary>
        /// Writes a heading, then a table with one row per flattened filter node, each indented by
        /// its depth. The global variant uses a different heading style and is followed by a page
        /// break.
        /// </summary>
        private void WritePositionFilterTable(Body body, ReportingFilterExpressionDataModel parentModel, bool forGlobalFilter)
        {
            if (parentModel == null)
            {
                return;
            }

            if (forGlobalFilter)
            {
                body.Append(new OpenXmlElement[]{
                        new Paragraph(new OpenXmlElement[]{
                            new ParagraphProperties(new OpenXmlElement[]{ new ParagraphStyleId() { Val = "SpecialHeading1" } }),
                            new Run(new OpenXmlElement[] { new Text("Global Filter") })
                        })
                });
            }
            else
            {
                body.Append(new OpenXmlElement[]{
                        new Paragraph(new OpenXmlElement[]{
                            new ParagraphProperties(new OpenXmlElement[]{ new ParagraphStyleId() { Val = "SpecialHeader3" } }),
                            new Run(new OpenXmlElement[] { new Text("Position Filter") })
                        })
                });
            }

            //Similar strategy to when we write the table for columns / working positions, etc.
            var table = new Table(new OpenXmlElement[] {
                    new TableProperties(new OpenXmlElement []{
                        new TableStyle { Val = "LightList-Accent2" },
                        new TableWidth { Width = "0", Type = TableWidthUnitValues.Auto },
                        new TableLook { Val="0080", FirstRow=false, LastRow=false, FirstColumn=true, LastColumn=false, NoHorizontalBand=false, NoVerticalBand=false }
                    })
                });

            var filterDataModelsFlattened = new List<KeyValuePair<ReportingFilterExpressionDataModel, int>>();
            GetExpressionDataModelsWithDepthLevelsRecursive(parentModel, 0, filterDataModelsFlattened);

            // The heading has already been appended by this point, so an empty tree leaves the
            // heading in the body without a table.
            if (filterDataModelsFlattened.Count == 0)
            {
                return;
            }

            int maxDepthLevel = filterDataModelsFlattened.Max(elem => elem.Value);
            maxDepthLevel = maxDepthLevel > 0 ? maxDepthLevel : 0;

            // The filter column gets two grid columns plus one per depth level, so the deepest
            // node still has room after its indent cells. For example, a maximum depth of 2 gives
            // a span of 4 and 8 grid columns in total, 4 of them for the criteria.
            var filterCriterionCellSpan = 2 + maxDepthLevel;
            var totalNumberOfCells = 4 + filterCriterionCellSpan;

            //Set the TableGrid default number of cols to be the sum of Filter Criteria + hierarchical marker cells.
            var filterTableGrid = new TableGrid();
            // The grid must declare as many columns as the header's two spans add up to, or the
            // GridSpan values below would not match the grid.
            for (int i = 0; i < totalNumberOfCells; i++)
            {
                filterTableGrid.Append(new GridColumn());
            }

            table.Append(new OpenXmlElement[] { filterTableGrid });

            var filteredHeaderRow = CreateEmptyTableRow();

            var filterColumnHeaderText = CreateCellWithContent(TABLE_HEADER_FONT_SIZE, "Filters");
            filterColumnHeaderText.TableCellProperties.Append(new OpenXmlElement[]{
                        new GridSpan() { Val = filterCriterionCellSpan }
                    });

            var filterCriteriaColumnHeaderText = CreateCellWithContent(TABLE_HEADER_FONT_SIZE, "Filter Criteria");
            filterCriteriaColumnHeaderText.TableCellProperties.Append(new OpenXmlElement[]{
                        new GridSpan() { Val = 4 }
                    });

            filteredHeaderRow.Append(new OpenXmlElement[] { filterColumnHeaderText });
            filteredHeaderRow.Append(new OpenXmlElement[] { filterCriteriaColumnHeaderText });

            table.Append(new OpenXmlElement[] { filteredHeaderRow });

            foreach (var filterDataElem in filterDataModelsFlattened)
            {
                // Each node is passed the shared span and its own depth, so every row covers the
                // same total width whatever its indent.
                WriteFilterExpression(table, filterDataElem.Key, filterCriterionCellSpan, filterDataElem.Value);
            }

            body.Append(new OpenXmlElement[] { table });

            // Only the global filter table ends with a page break, so position filters follow one
            // another on the same page.
            if (forGlobalFilter)
            {
                InsertPageBreak(body);
            }
        }

        #endregion
    }
}
