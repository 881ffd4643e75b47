/*
 * Writes one mapping position's section into a Word document body with the Open XML SDK. The
 * section holds a heading, a model type and rule name table, the position's filter table, a model
 * tag map, a post-process rules table and a closing page break. Each Append adds to the end of the
 * body, so the order of the calls is the order in the document. WriteFilterExpression adds one
 * filter group to a table and uses vertical merging so its leading columns span the group's rows.
 * The cell helpers set the font size on both the paragraph mark and the run, and turn newlines in
 * the text into line breaks.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;
using System;
using System.Linq;

namespace SOLRETOR.Business.Reporting.ConcreteGenerators
{
    public partial class DocxReportGenerator : BaseReportGenerator
    {
        /// <summary>
        /// Ends with a page break, so the next position written after this one starts on a new
        /// page.
        /// </summary>
        private void WriteMappingPosition(Body body, ReportingPositionDataModel position)
        {
            body.Append(
                new Paragraph(
                   new ParagraphProperties(
                       new ParagraphStyleId() { Val = "Heading2" }),
                       new Run(
                            new Text(position.RuleName)
                       )
                ));
            body.Append(new Paragraph()); // paragraph break

            // The values in the data row must follow the header order, MODEL_TYPE then RULE_NAME,
            // or they land under the wrong column.
            Table tablePositionInfo = CreateTableWithColumns(new System.Collections.Generic.List<string>() { MODEL_TYPE, RULE_NAME });
            tablePositionInfo.Append(
                CreateTableRowWithContent(TABLE_COMMON_FONT_SIZE, new System.Collections.Generic.List<string>() { position.ModelType, position.RuleName })
                );
            body.Append(tablePositionInfo);
            body.Append(new Paragraph()); // paragraph break

            WritePositionFilterTable(body, position.PositionFilterModel, false);

            body.Append(new Paragraph()); // paragraph break

            body.Append(
                new Paragraph(
                    new ParagraphProperties(
                        new ParagraphStyleId() { Val = "SpecialHeader3" }),
                        new Run(
                            new Text("Model Tag Map")
                        )
                ));

            // An empty mapping list gets a plain notice paragraph instead of a table that has only
            // its header row.
            if (position.MappingRuleItems.Count != 0)
            {
                Table tableModelTag = CreateTableWithColumns(new System.Collections.Generic.List<string>() { "Model Tag (full path)", "Map Type", "Value" });

                foreach (var mapping in position.MappingRuleItems)
                {
                    string value = mapping.RuleValue;
                    // A named item shows its name in brackets before the value, for example
                    // RuleName "Lookup" and RuleValue "X" give "(Lookup) X". A null or empty name
                    // leaves the raw value.
                    if (!string.IsNullOrEmpty(mapping.RuleName))
                    {
                        value = $"({mapping.RuleName}) {mapping.RuleValue}";
                    }
                    tableModelTag.Append(
                        CreateTableRowWithContent(TABLE_COMMON_FONT_SIZE, new System.Collections.Generic.List<string>() { mapping.RulePath, mapping.RuleType, value })
                    );
                }

                body.Append(tableModelTag);
            }
            else
            {
                body.Append(new Paragraph(new Run(new Text("No Model Tags mapped for this Position Item"))));
            }


            // Called before the page break so the post-process rules stay in this position's
            // section.
            WritePostProcessRulesForPosition(body, position);


            InsertPageBreak(body);
        }

        private void WritePostProcessRulesForPosition(Body body, ReportingPositionDataModel position)
        {
            body.Append(new Paragraph()); // paragraph break

            body.Append(
                new Paragraph(
                    new ParagraphProperties(
                        new ParagraphStyleId() { Val = "SpecialHeader3" }),
                        new Run(
                            new Text("Post-process Rules")
                        )
                ));
            // Same fallback as the model tag map: with no rules, a notice paragraph is written and
            // no table is built.
            if (position.PostProcessRules.Count == 0)
            {
                body.Append(new Paragraph(new Run(new Text("No postprocess rules mapped for this Position Item"))));
            }
            else
            {
                // The four cell values in each row below follow this header order.
                Table tablePositionInfo = CreateTableWithColumns(new System.Collections.Generic.List<string>() { "Node path", "Rule Type", "Condition node name", "Expression" });

                foreach (var rule in position.PostProcessRules)
                {
                    tablePositionInfo.Append(
                        CreateTableRowWithContent(TABLE_COMMON_FONT_SIZE, new System.Collections.Generic.List<string>() { rule.ParentNode, rule.PostProcessRuleType, rule.ConditionNode, rule.Expression })
                        );
                }

                body.Append(tablePositionInfo);
            }
        }


        /// <summary>
        /// Adds a header row and then one row per expression item. The first filtersColumnNumber
        /// cells act as indentation columns. For example, with 3 columns and depth 0 the header
        /// row's leading cells are Name, "", Operation. If currentDephLevel is the last column,
        /// Operation overwrites Name, because that check runs second.
        /// </summary>
        private void WriteFilterExpression(Table tablePositionFilter, ReportingFilterExpressionDataModel parentModel, int filtersColumnNumber, int currentDephLevel)
        {
            TableRow tableRow = CreateEmptyTableRow();

            for (int i = 0; i < filtersColumnNumber; i++)
            {
                string text = "";

                if (i == currentDephLevel)
                {
                    text = parentModel.Name;
                }
                if (i == filtersColumnNumber - 1)
                {
                    text = parentModel.Operation;
                }
                TableCell tableCell = CreateCellWithContent(TABLE_COMMON_FONT_SIZE, text);
                // Restart opens a vertical merge in every leading column. The item rows below
                // continue it, so the name and operation read as one cell spanning the whole
                // group.
                tableCell.TableCellProperties.Append(new VerticalMerge() { Val = MergedCellValues.Restart });
                tableRow.Append(tableCell);
            }

            // The group's own column headers come after the leading columns, in white text on the
            // header colour.
            tableRow.Append(CreateColoredCellWithContent(TABLE_HEADER_FONT_SIZE, "Operator", "FFFFFF", TABLE_HEADER_COLOUR, 100));
            tableRow.Append(CreateColoredCellWithContent(TABLE_HEADER_FONT_SIZE, "Source Field", "FFFFFF", TABLE_HEADER_COLOUR, 100));
            tableRow.Append(CreateColoredCellWithContent(TABLE_HEADER_FONT_SIZE, "Operation", "FFFFFF", TABLE_HEADER_COLOUR, 100));
            tableRow.Append(CreateColoredCellWithContent(TABLE_HEADER_FONT_SIZE, "Value", "FFFFFF", TABLE_HEADER_COLOUR, 100));

            tablePositionFilter.Append(tableRow);

            // An expression with no items produces only the header row.
            foreach (var expressionItem in parentModel.ExpressionItems)
            {
                TableRow tableRowData = CreateEmptyTableRow();

                for (int i = 0; i < filtersColumnNumber; i++)
                {
                    TableCell tableCell = CreateCellWithContent(TABLE_COMMON_FONT_SIZE, "");
                    // A VerticalMerge with no Val continues the merge opened by the Restart cell
                    // above, so these empty cells join it.
                    tableCell.TableCellProperties.Append(new VerticalMerge());
                    tableRowData.Append(tableCell);
                }

                // Only the operator cell is shaded, using the operator column colour and alpha.
                tableRowData.Append(
                    CreateColoredCellWithContent(
                        TABLE_COMMON_FONT_SIZE,
                        expressionItem.Operator,
                        "000000",
                        TABLE_OPERATOR_COLUMN_CLOUR,
                        TABLE_OPERATOR_COLUMN_ALPHA)
                    );
                tableRowData.Append(CreateCellWithContent(TABLE_COMMON_FONT_SIZE, expressionItem.SourceField));
                tableRowData.Append(CreateCellWithContent(TABLE_COMMON_FONT_SIZE, expressionItem.Operation));
                tableRowData.Append(CreateCellWithContent(TABLE_COMMON_FONT_SIZE, expressionItem.Value));

                tablePositionFilter.Append(tableRowData);
            }
        }

        private void InsertPageBreak(Body body)
        {
            // A Break of type Page inside its own paragraph forces the following content onto a
            // new page.
            body.Append(new Paragraph(new Run(new Break() { Type = BreakValues.Page })));
        }

        /// <summary>
        /// Returns a cell with properties but no paragraph. Word expects every cell to hold at
        /// least one paragraph, so callers must append one, as CreateCellWithContent does. Callers
        /// also reach this TableCellProperties through tableCell.TableCellProperties to add
        /// VerticalMerge.
        /// </summary>
        private TableCell CreateEmptyCell()
        {
            return new TableCell(
                new TableCellProperties(
                    new ConditionalFormatStyle()
                    {
                        FirstRow = false,
                        LastRow = false,
                        FirstColumn = OnOffValue.FromBoolean(true),
                        LastColumn = OnOffValue.FromBoolean(false),
                        OddVerticalBand = false,
                        EvenVerticalBand = false,
                        OddHorizontalBand = false,
                        EvenHorizontalBand = false,
                        FirstRowFirstColumn = false,
                        FirstRowLastColumn = false,
                        LastRowFirstColumn = false,
                        LastRowLastColumn = false
                    }
                )
            );
        }

        private TableCell CreateCellWithContent(int fontSize, string contentText)
        {
            // OOXML font sizes are in half-points, so a value of 20 renders as 10 pt.
            string fontSzeString = (fontSize).ToString();

            //Create new empty table cell
            TableCell tableNewCell = CreateEmptyCell();

            // Splits only on Environment.NewLine, so on Windows a lone "\n" stays inside one
            // piece. An empty string still yields one empty element, which keeps First() below
            // valid.
            var formatedContentText = contentText.Split(new[] { Environment.NewLine }, StringSplitOptions.None).ToList();

            // Sizing the paragraph mark as well as the run keeps the line height consistent when
            // the cell text is empty.
            Paragraph paragraph = new Paragraph(
                new ParagraphProperties(
                    new ParagraphMarkRunProperties(
                        new FontSize() { Val = fontSzeString },
                        new FontSizeComplexScript() { Val = fontSzeString }
                    )
                )
            );

            Run run = new Run(
                new RunProperties(
                    new FontSize() { Val = fontSzeString },
                    new FontSizeComplexScript() { Val = fontSzeString }
                )
            );
            // For "a" + NewLine + "b" this appends Text a, Break, Text b. A Break with no type is
            // a line break inside the same paragraph, and none follows the last piece.
            if (formatedContentText.Count > 1)
            {
                for (int i = 0; i < formatedContentText.Count; i++)
                {
                    run.Append(new Text { Text = formatedContentText[i] });
                    if (i != formatedContentText.Count - 1)
                    {
                        run.Append(new Break());
                    }
                }
            }
            else
            {
                // Single-line text, including empty text, becomes one Text element with no break.
                run.Append(new Text(formatedContentText.First()));
            }

            paragraph.Append(run);

            //Add cell inner content
            tableNewCell.Append(paragraph);

            return tableNewCell;
        }
    }
}
